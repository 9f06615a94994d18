/*
 * Drives the model-browser menu scene: it lays out the toolbar and a four-column grid of model
 * tiles, fills them from a locally saved menu.xml and from an online JSON list, and moves between
 * overlaid canvas groups. Server calls go through downloadManager, which is given this GameObject
 * and the name of a public method taking a WebData to receive each result, so most flows are
 * callback chains. Downloading runs folders.txt, then info.xml and 000.gz per folder, then
 * documents.xml, then each listed drawing. Uploading sends every local model file, then a publish
 * request. The `inputAllowed` flag, `curModelEntry` and `okAction` are shared across these steps
 * and decide which toolbar buttons are enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using System.Xml.Linq;

public class MenuUI:MonoBehaviour
{
    /// <summary>
    /// Indexes into DataModule.onlineItems whose images were requested, in request order;
    /// GetOnlineImages reads it by position through curImg.
    /// </summary>
    private List<int> itemsWithImages = new List<int>();
    public RectTransform rtToolbar;
    public RectTransform rtStatusbar;
    public RectTransform rtScrollPanel;
    public RectTransform rtSelectedPanel;
    public RectTransform rtSelectedButton;
    public RectTransform rtCopyPath;
    public Text txtCopyPath;
    public RectTransform rtScrollRect;
    public RectTransform rtScrollContentPanel;
    public GridLayoutGroup gridLayout;
    public ScrollRect scroll;
    public Scrollbar sBar;
    public RectTransform rtScrollbar;
    /// <summary>
    /// actionButtons and actionCaptions are parallel arrays by index: 0 Home, 1 Back, 2 Login, 3
    /// Options, 4 View, 5 Download, 6 Remove, 7 Upload, 8 Exit, as captioned in InitButtons and
    /// enabled in SetToolbarButtons.
    /// </summary>
    public Button[] actionButtons;
    public Text[] actionCaptions;
    public DownloadManagerEx downloadManager;
    public GameObject btnPrefab;
    /// <summary>
    /// Index into ScreenInfo.resolutions chosen in Awake; -1 while no entry matches the camera
    /// size.
    /// </summary>
    private int currentResolution;
    /// <summary>
    /// Name of the subfolder under each model folder that holds its asset folders; Load, Upload and
    /// GetFolders all append it.
    /// </summary>
    private string assetFolder="data";
    private float ctlSize;
    private float width;
    private float height;
    /// <summary>
    /// Position in itemsWithImages of the next image response; GetOnlineData resets it to 0 and
    /// GetOnlineImages advances it once per response.
    /// </summary>
    private int curImg;
    /// <summary>
    /// buttons, captions and preview are rebuilt together by ShowNodeItems and always have one
    /// entry per item of the node shown.
    /// </summary>
    private Button[] buttons;
    private Text[] captions;
    private RawImage[] preview;
    /// <summary>
    /// When false, SetToolbarButtons disables every toolbar button and Load and Download return at
    /// once; AllowInput is the only setter.
    /// </summary>
    private bool inputAllowed = false;
    /// <summary>
    /// The model tile last clicked; null while a folder node is shown or after Home, Back or a
    /// delete.
    /// </summary>
    private ModelEntry curModelEntry;
    public Texture2D folderTexture;
    public Texture2D emptyTexture;
    /// <summary>
    /// srcFiles and dstFiles are parallel: entry i is a local absolute path and its upload target
    /// relative to the offline folder.
    /// </summary>
    private List<string> srcFiles = new List<string>();
    private List<string> dstFiles = new List<string>();
    /// <summary>
    /// Folder paths found by DirSearch, relative to the offline folder, later rewritten in place to
    /// the "/sub/" form written to folders.txt.
    /// </summary>
    private List<string> dstFolders = new List<string>();
    public CanvasGroup[] canvasGroups;
    /// <summary>
    /// Index of the canvas group shown: 0 tile grid, 1 selected model, 2 login, 4 message, 5
    /// options; group 3 is the confirm dialog shown over others by ShowDialog.
    /// </summary>
    private int currentGroup;
    public Image selectedImage;
    public Text selectedText;
    public Dropdown dropDown;
    /// <summary>
    /// Group shown before the last ShowCanvasGroup call; ChangeLogin, CloseMessage and ClearCache
    /// return to it.
    /// </summary>
    private int previousCanvasGroup;
    public MenuScaler resolutionMenu;
    public MenuScaler fullscreenMenu;
    public MenuScaler qualityMenu;
    public MenuScaler colliderMenu;
    /// <summary>
    /// Folder names read from the downloaded folders.txt, trimmed; null when that file came back
    /// empty.
    /// </summary>
    string[] folders;
    int folderId;
    string curOnlineFolder;
    public Text[] loginText;
    public Text[] loginPrompt;
    /// <summary>
    /// Pending meaning of the dialog or message: 0 none, 1 online delete done, 2 local list
    /// changed, 3 confirm local delete, 4 confirm online delete. ShowMessage and DialogOk branch on
    /// it.
    /// </summary>
    int okAction = 0;
    /// <summary>
    /// Viewer link for the selected online model, built in OnButtonClick and copied by
    /// CopyToClipboard.
    /// </summary>
    string loadPath = "";
    public InputField[] loginFields;
    /// <summary>
    /// Length of the offline path including its trailing slash; DirSearch cuts this many characters
    /// to make relative paths.
    /// </summary>
    int offlinePathLength;
    /// <summary>
    /// Upload callbacks still expected; FileUploaded sends the publish request when it reaches
    /// zero.
    /// </summary>
    int filesToUpload;
    string uploadModelFolder;
    string uploadImageName;
    string uploadModelName;
    string uploadModelVersion;
    /// <summary>
    /// Set when started from the toolkit, so Awake keeps the fixed 1024x768 window and skips the
    /// saved resolution.
    /// </summary>
    bool skipResolutionChange = false;
    // recredentialing hack
    bool reloadIfCredentialsAreValid = false;
    public TimedMessage timedMessage;

    /// <summary>
    /// Runs before Start: loads resolutions and command-line flags, picks and applies a screen
    /// resolution, then sets captions and button colours. Any exception in the resolution block is
    /// logged and the buttons are still initialised.
    /// </summary>
    void Awake()
    {
        ScreenInfo.InitResolutions();
        GLB.CheckCmdLine();
        // In toolkit mode the window is set to 1024x768 windowed, and with skipResolutionChange
        // set the resolution menus are hidden in the else branch below.
        if (GLB.calledFromToolkit)
        {
            skipResolutionChange = true;
            SetScreenResolution(1024, 768, false);
        }
        try
        {
            // Resolution matching is by exact pixel size; e.g. a 1280x720 camera picks the entry
            // whose width is 1280 and height 720.
            currentResolution = -1;
            if (ScreenInfo.resolutions.Count > 0 && !skipResolutionChange)
            {
                bool Windowed = (PlayerPrefs.GetInt("Windowed", 1) == 1);
                int wp = PlayerPrefs.GetInt("ScreenWidth", 1024);
                int hp = PlayerPrefs.GetInt("ScreenHeight", 768);
                resolutionMenu.menuKeys = new string[ScreenInfo.resolutions.Count];
                for (int i = 0; i < ScreenInfo.resolutions.Count; i++)
                {
                    string str = ScreenInfo.resolutions[i].text;
                    resolutionMenu.menuKeys[i] = str;
                    // If several entries match, the last matching index is kept because the loop
                    // does not break.
                    if (Camera.main.pixelWidth == ScreenInfo.resolutions[i].width && Camera.main.pixelHeight == ScreenInfo.resolutions[i].height)
                    {
                        currentResolution = i;
                    }
                }
                if (currentResolution != -1)
                {
                    resolutionMenu.SetIndex(currentResolution);
                    if (!Application.isEditor)
                    {
                        Debug.Log("Awake - Screen resolution changed - found");
                        SetScreenResolution(ScreenInfo.resolutions[currentResolution].width, ScreenInfo.resolutions[currentResolution].height, !Windowed);
                    }
                }
                else
                {
                    // With no match, the last list entry is used; SetScreenResolution treats that
                    // entry as the largest size.
                    currentResolution = ScreenInfo.resolutions.Count - 1;
                    resolutionMenu.SetIndex(currentResolution);
                    if (!Application.isEditor)
                    {
                        Debug.Log("Awake - Screen resolution changed - not found");
                        SetScreenResolution(ScreenInfo.resolutions[currentResolution].width, ScreenInfo.resolutions[currentResolution].height, !Windowed);
                    }
                }
                // The chosen index is saved so the value survives into later scenes and restarts.
                PlayerPrefs.SetInt("Resolution", currentResolution);
                PlayerPrefs.Save();
            }
            else
            {
                // With an empty resolution list, resolution and fullscreen options cannot be
                // offered, so both menus are hidden.
                resolutionMenu.gameObject.SetActive(false);
                fullscreenMenu.gameObject.SetActive(false);
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
        // InitButtons calls LNG.Init, so captions are localised before SetToolbarButtons greys
        // them.
        InitButtons();
        SetToolbarButtons();
    }

    /// <summary>
    /// Input stays off until the online list or a download completes; layout must be computed
    /// before InitData, since BuildTree draws tiles with the width set here.
    /// </summary>
    void Start()
    {
        AllowInput(false);
        CalculateLayout();
        InitData();
    }

    public void Update()
    {

    }

    /// <summary>
    /// Stores where the chosen model's assets and documents live, plus its metadata, in
    /// PlayerPrefs, then opens scene 1, which reads them. Does nothing while input is off or no
    /// model is selected.
    /// </summary>
    public void Load()
    {
        if (!inputAllowed) return;
        if (curModelEntry == null) return;
        string path = "";
        string dpath = "";
        if (DataModule.menuTree.selected.isOnline)
        {
            path = GLB.CombinePath(DataModule.onlinePath, curModelEntry.path);
            dpath = GLB.CombinePath(path, "documents");
            path = GLB.CombinePath(path, assetFolder);
            GLB.isOnline = true;
        }
        else
        {
            path = GLB.CombinePath(DataModule.offlinePath, curModelEntry.path);
            dpath = GLB.CombinePath(path, "documents");
            path = GLB.CombinePath(path, assetFolder);
            path = "file:///" + path;
            dpath = "file:///" + dpath;
            GLB.isOnline = false;
        }
        // Every value passes to scene 1 only through PlayerPrefs, so each key name must match what
        // that scene reads.
        PlayerPrefs.SetString("Path", path);
        PlayerPrefs.SetString("DocumentsPath", dpath);
        PlayerPrefs.SetString("ModelName", curModelEntry.description);
        PlayerPrefs.SetString("ModelServer", curModelEntry.server);
        PlayerPrefs.SetString("ModelCompany", curModelEntry.company);
        PlayerPrefs.SetString("ModelUser", GLB.loginData.user);
        PlayerPrefs.SetString("ModelURL", curModelEntry.path);
        PlayerPrefs.SetString("ModelVersion", curModelEntry.version);
        PlayerPrefs.SetInt("ModelOnline", GLB.isOnline ? 1 : 0);
        PlayerPrefs.SetString("ModelOrderScript", curModelEntry.order_script);
        PlayerPrefs.SetString("ModelOrderMail", curModelEntry.order_mail);

        // Only the string "1" counts as required; any other value, including null, stores 0.
        if (curModelEntry.requiresMailAddresses == "1")
        {
            PlayerPrefs.SetInt("ModelAdressesRequired", 1);
        }
        else
        {
            PlayerPrefs.SetInt("ModelAdressesRequired", 0);
        }

        PlayerPrefs.Save();
        AllowInput(false);
        // Input is turned off first so no further clicks act while the scene changes.
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Sizes panels from the camera pixel size and the control height from ScreenInfo;
    /// ScreenResolutionChanged calls it again after a resize.
    /// </summary>
    private void CalculateLayout()
    {
        ctlSize = ScreenInfo.GetCtlHeight();
        width = Camera.main.pixelWidth;
        height = Camera.main.pixelHeight;

        rtToolbar.sizeDelta = new Vector2(width, ctlSize);
        rtToolbar.anchoredPosition = new Vector2(0f, -(rtToolbar.sizeDelta.y / 2));

        // The scroll and selected panels fill the height below the one toolbar row and are shifted
        // down by half a row to sit under it.
        rtScrollPanel.sizeDelta = new Vector2(width, height - 1 * ctlSize);
        rtScrollPanel.anchoredPosition = new Vector2(0f, -ctlSize / 2);

        rtSelectedPanel.sizeDelta = new Vector2(width, height - 1 * ctlSize);
        rtSelectedPanel.anchoredPosition = new Vector2(0f, -ctlSize / 2);

        rtCopyPath.sizeDelta = new Vector2(ctlSize * 4, ctlSize);
        rtCopyPath.anchoredPosition = new Vector2(0f, ctlSize / 2);
        txtCopyPath.fontSize = ScreenInfo.GetFontSize();
        txtCopyPath.text = LNG.Get("COPY_TO_CLIPBOARD", "Copy");

        // The selected preview keeps a 4:3 shape at 75% of panel height; e.g. height 768 and
        // control height 40 give a 728 panel and a 728x546 button.
        rtSelectedButton.sizeDelta = new Vector2(rtSelectedPanel.sizeDelta.y / 3 * 4 * 0.75f, rtSelectedPanel.sizeDelta.y * 0.75f);

        // The scrollbar is half a control wide and two rows shorter than the screen; a negative x
        // places it inside the right edge.
        rtScrollbar.sizeDelta = new Vector2(ctlSize / 2, height - 2 * ctlSize);
        rtScrollbar.anchoredPosition = new Vector2(-(rtScrollbar.sizeDelta.x / 2f), 0f);

        for (int i = 0; i < actionCaptions.Length; i++)
        {
            actionCaptions[i].fontSize =ScreenInfo.GetFontSize();
        }
        selectedText.fontSize = ScreenInfo.GetFontSize()*2;
    }

    /// <summary>
    /// Sets a fixed four-column grid sized from the screen width and sizes the scroll content for
    /// the node's items; e.g. width 1024 gives cells 248 wide and 178 high.
    /// </summary>
    private void CalculateGridFromNode(MenuNode node)
    {
        float cellWidth = width / 4 - 8;
        float cellHeight = cellWidth / 4 * 3 - 8;
        gridLayout.cellSize = new Vector2(cellWidth, cellHeight);
        gridLayout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        gridLayout.constraintCount = 4;
        gridLayout.spacing = new Vector2(8f, 8f);

        // Row count is items/4 truncated plus one, so 8 items give 3 rows and a content height of
        // 3*178 + 8*3 = 558.
        int lines = (int)(node.items.Count / 4f) + 1;
        rtScrollContentPanel.sizeDelta = new Vector2(4f * cellWidth + 32f, lines * cellHeight + 8f * lines);
        rtScrollContentPanel.anchoredPosition = new Vector2(0f, 0f);
        // Fewer than four tiles are centred by left padding; e.g. 2 tiles with 248-wide cells give
        // (4-2)/2*248 = 248 pixels.
        if (node.items.Count < 4)
        {
            gridLayout.padding.left = (int)((4 - node.items.Count) / 2f * cellWidth);
        }
        else
        {
            gridLayout.padding.left = 0;
        }
        gridLayout.padding.top = 0;

        // The scrollbar sits inside the panel only when content is taller than the panel;
        // otherwise the positive x moves it past the right edge.
        if (rtScrollContentPanel.sizeDelta.y > rtScrollPanel.sizeDelta.y)
        {
            rtScrollbar.anchoredPosition = new Vector2(-(rtScrollbar.sizeDelta.x / 2f), 0f);
        }
        else
        {
            rtScrollbar.anchoredPosition = new Vector2((rtScrollbar.sizeDelta.x / 2f), 0f);
        }
        // The short delay lets the new content size apply before the view is scrolled to its
        // start.
        Invoke("ScrollToTop", 0.01f);
    }

    /// <summary>
    /// Sets localised captions, gives all toolbar buttons the same colour block and hides Upload
    /// outside toolkit mode. LNG.Get takes a key and a fallback caption.
    /// </summary>
    private void InitButtons()
    {
        LNG.Init();
        actionCaptions[0].text = LNG.Get("MNU_HOME", "Home");
        actionCaptions[1].text = LNG.Get("MNU_BACK", "Back");
        actionCaptions[2].text = LNG.Get("MNU_LOGIN", "Login");
        actionCaptions[3].text = LNG.Get("MNU_CONFIG", "Options");
        actionCaptions[4].text = LNG.Get("MNU_VIEW", "View");
        actionCaptions[5].text = LNG.Get("MNU_DOWNLOAD", "Download");
        actionCaptions[6].text = LNG.Get("MNU_REMOVE", "Remove");
        actionCaptions[7].text = LNG.Get("MNU_UPLOAD", "Upload");
        actionCaptions[8].text = LNG.Get("MNU_EXIT", "Exit");
        // Clearing the selected object keeps no toolbar button in a selected state at startup.
        EventSystem.current.SetSelectedGameObject(null);
        // setup colors
        ColorBlock cb = new ColorBlock();
        cb.normalColor = Color.black;
        cb.highlightedColor = Color.black;
        cb.pressedColor = new Color(0.5f, 1f, 0.5f);
        cb.disabledColor = Color.black;
        cb.colorMultiplier = 1f;
        cb.fadeDuration = 0.1f;

        for (int i = 0; i < actionButtons.Length; i++)
        {
            actionButtons[i].interactable = true;
            actionButtons[i].colors = cb;
        }
        // Upload is only offered when started from the toolkit; SetToolbarButtons also requires
        // calledFromToolkit for it.
        if (!GLB.calledFromToolkit)
        {
            actionButtons[7].gameObject.SetActive(false);
        }
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Reads stored login and render settings into GLB, sets the online and offline roots, reads
    /// the local menu.xml if present and then asks the server for the online list.
    /// </summary>
    private void InitData()
    {
        GLB.loginData.company = PlayerPrefs.GetString("Company", "Demo");
        GLB.loginData.user = PlayerPrefs.GetString("User", "Demo");
        GLB.loginData.password = PlayerPrefs.GetString("Password", "demo");
        int shaderLevel = PlayerPrefs.GetInt("ShaderLevel", 2);   // PBR is the default for SPPME
        // A stored collider setting of 0, the default, turns mesh colliders on.
        GLB.useMeshColliders = PlayerPrefs.GetInt("ColliderSettings", 0) == 0;
        // Shader levels 0 to 4 map to the render modes; any other stored value leaves
        // GLB.renderMode unchanged.
        switch (shaderLevel)
        {
            case 0:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.MatCap;
                break;
            case 1:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.Legacy;
                break;
            case 2:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.PBR;
                break;
            case 3:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.DS;
                break;
            case 4:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.FLAT;
                break;
        }
        // The server falls back to GLB.GetBaseServer when none is stored, and it becomes the
        // online root below.
        GLB.loginData.server = PlayerPrefs.GetString("Server", GLB.GetBaseServer());

        DataModule.loginData = GLB.loginData;
        AllowInput(false);
        DataModule.onlinePath = GLB.loginData.server;

        // On Android and ARM store builds the app's persistent data folder is the offline root;
        // elsewhere a two-level folder under the user's Personal folder is used, with slashes
        // normalised to forward.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            DataModule.offlinePath = Application.persistentDataPath;
        }
        else
        {
            DataModule.offlinePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            DataModule.offlinePath = GLB.CombinePath(DataModule.offlinePath, "SolmeVia");
            DataModule.offlinePath = GLB.CombinePath(DataModule.offlinePath, "BELVAVAN");
            DataModule.offlinePath = DataModule.offlinePath.Replace("\\", "/");
        }

        // Creates the offline root if missing so later reads and writes of menu.xml and model
        // folders have a parent folder.
        Directory.CreateDirectory(DataModule.offlinePath);
        if (File.Exists(GLB.CombinePath(DataModule.offlinePath, "menu.xml")))
        {
            try
            {
                DataModule.ReadOfflineXML(GLB.CombinePath(DataModule.offlinePath, "menu.xml"));
            }
            catch (Exception ex)
            {
                timedMessage.Show(ex.Message, 3f);
            }
        }
        else
        {
            // Without a local menu.xml the app starts in online mode with no offline text.
            DataModule.offlineXML = "";
            DataModule.isOnline = true;
        }
        // Control continues in GetOnlineData when the server answers.
        GetOnlineJSON();
    }

    /// <summary>
    /// Collects the selected local model's image, every file in its subfolders and a generated
    /// folders.txt, then starts one upload per file; FileUploaded counts the replies.
    /// </summary>
    private void Upload()
    {
        AllowInput(false);
        downloadManager.StopDownload();
        srcFiles.Clear();
        dstFiles.Clear();
        dstFolders.Clear();

        string path = DataModule.offlinePath;
        // A trailing slash makes offlinePathLength cut the separator too, so relative paths do not
        // start with "/".
        if (!path.EndsWith("/"))
        {
            path += "/";
        }
        offlinePathLength = path.Length;
        string folder = curModelEntry.path;
        // The preview image lies beside the model folder as "<folder>.png" and is uploaded to
        // "<folder>/<folder>.png".
        string imgName = path + folder + ".png";
        uploadImageName = folder + ".png";
        uploadModelFolder = folder;
        uploadModelName = curModelEntry.description;
        uploadModelVersion = curModelEntry.version;

        if (File.Exists(imgName))
        {
            string sFile = imgName.Replace("\\", "/");
            srcFiles.Add(sFile);
            dstFiles.Add(folder + "/" + folder + ".png");
        }
        // DirSearch collects files in the subfolders of the model folder, not files lying directly
        // in it.
        DirSearch(path + folder);
        // Asset folders are turned from "m1/data/sub" into "/sub/": with folder "m1", startIndex
        // is the length of "m1/data", which is 7. The data folder itself becomes "/".
        int startIndex = (folder + "/" + assetFolder).Length;
        for (int i = 0; i < dstFolders.Count; i++)
        {
            string st = dstFolders[i];
            // Any folder whose path ends in "documents" is mapped to "/documents/" and left out of
            // folders.txt below.
            if (st.ToLower().EndsWith("documents"))
            {
                st = "/documents";
            }
            else
            {
                st = st.Substring(startIndex, st.Length - startIndex);
            }
            st += "/";
            dstFolders[i] = st;
        }

        // folders.txt is deleted and rebuilt each time so it only lists the current model's asset
        // folders.
        string fn = path + "folders.txt";
        if (File.Exists(fn))
        {
            File.Delete(fn);
        }
        List<string> lst = new List<string>();
        // Line breaks are stripped so each folder takes exactly one line; GetFolders splits on
        // '\n' when it reads the file back.
        for (int i = 0; i < dstFolders.Count; i++)
        {
            if (!dstFolders[i].ToLower().Equals("/documents/"))
            {
                string s = dstFolders[i];
                s = s.Replace("\r", "");
                s = s.Replace("\n", "");
                lst.Add(s);
            }
        }
        // The file is written as ASCII, so any character outside ASCII in a folder name is
        // replaced during encoding.
        File.WriteAllLines(fn, lst.ToArray(), Encoding.ASCII);

        string foldersFilePath = fn.Replace("\\", "/");
        srcFiles.Add(foldersFilePath);
        dstFiles.Add(folder + "/" + "folders.txt");
        Debug.Log("source=" + foldersFilePath);
        Debug.Log("dest=" + folder + "/" + "folders.txt");
        AllowInput(false);
        // Set before the uploads start, since each FileUploaded reply decrements it.
        filesToUpload = srcFiles.Count;
        if (!canUpload())
        {
            timedMessage.Show(LNG.Get("MSG_MAX_FILESIZE", "Max. file size exceeded."), 3f);
        }
        else
        {
            // srcFiles and dstFiles are read by the same index, so both must have been filled in
            // the same order.
            for (int i = 0; i < srcFiles.Count; i++)
            {
                downloadManager.UploadFile(this.gameObject, "FileUploaded", GLB.loginData.company, srcFiles[i], dstFiles[i]);
            }
        }
    }

    /// <summary>
    /// Returns false as soon as one file exceeds 128 MiB (134,217,728 bytes); FileInfo.Length
    /// throws if a listed file is missing.
    /// </summary>
    private bool canUpload()
    {
        long maxFileSize = 128 * 1024 * 1024;
        bool result = true;
        for (int i = 0; i < srcFiles.Count; i++)
        {
            long fileSize = new System.IO.FileInfo(srcFiles[i]).Length;
            if (fileSize > maxFileSize)
            {
                result = false;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Callback for each uploaded file. An error stops the manager and re-enables input; the last
    /// success sends the publish request with the company name lowercased and all values
    /// URL-escaped.
    /// </summary>
    public void FileUploaded(WebData wd)
    {
        if (!string.IsNullOrEmpty(wd.error))
        {
            Debug.Log(wd.text);
            downloadManager.StopDownload();
            AllowInput(true);
        }
        else
        {
            // Each success counts down; only the reply that brings the count to zero triggers the
            // publish call, whatever order replies come in.
            filesToUpload--;
            if (filesToUpload == 0)
            {
                string url = GLB.loginData.server + "/Unity/publish_model.php";
                url += "?CompanyName=" + GLB.EscapeURL(GLB.loginData.company.ToLower());
                url += "&ModelFolder=" + GLB.EscapeURL(uploadModelFolder);
                url += "&ModelName=" + GLB.EscapeURL(uploadModelName);
                url += "&ImageName=" + GLB.EscapeURL(uploadImageName);
                url += "&UserName=" + GLB.EscapeURL(GLB.loginData.user);
                url += "&Version=" + GLB.EscapeURL(uploadModelVersion);
                downloadManager.DownloadFile(this.gameObject, "ModelUpdated", url, false);
                Debug.Log(url);
            }
        }
    }

    /// <summary>
    /// Callback of the publish request: shows an error box on failure, otherwise a timed notice and
    /// a cloud tile for the model through AddCloud. okAction is cleared first so ShowMessage takes
    /// no follow-up action.
    /// </summary>
    public void ModelUpdated(WebData wd)
    {
        Debug.Log(wd.error);
        Debug.Log(wd.text);
        okAction = 0;
        if (!string.IsNullOrEmpty(wd.error))
        {
            ShowMessage(wd.error);
            AllowInput(true);
            return;
        }
        timedMessage.Show(LNG.Get("MNU_UPLOAD_COMPLETE", ""), 3f);
        AllowInput(true);
        AddCloud();
    }

    /// <summary>
    /// Recursively adds each subfolder of sDir to dstFolders and every file in it to srcFiles and
    /// dstFiles, relative to the offline root. An exception ends that level's walk, and it is only
    /// logged.
    /// </summary>
    private void DirSearch(string sDir)
    {
        try
        {
            foreach (string d in Directory.GetDirectories(sDir))
            {
                string sd = d;
                sd = sd.Replace("\\", "/");
                // Paths are cut by offlinePathLength after slash normalisation, so they must lie
                // under DataModule.offlinePath.
                sd = sd.Substring(offlinePathLength, sd.Length - offlinePathLength);
                dstFolders.Add(sd);
                foreach (string sFile in Directory.GetFiles(d))
                {
                    string srcPath = sFile.Replace("\\", "/");
                    srcFiles.Add(srcPath);
                    string dstPath = srcPath.Substring(offlinePathLength, srcPath.Length - offlinePathLength);
                    dstFiles.Add(dstPath);
                }
                DirSearch(d);
            }
        }
        catch (Exception excpt)
        {
            Debug.Log(excpt.Message);
        }
    }

    /// <summary>
    /// Records whether a confirmed delete removes a local copy (3) or an online model (4) and shows
    /// the confirm dialog; DialogOk runs Delete.
    /// </summary>
    private void AskDelete()
    {
        if (!curModelEntry.isOnline)
        {
            okAction = 3;
        }
        else
        {
            okAction = 4;
        }
        ShowDialog(3, true);
    }

    /// <summary>
    /// A local model is deleted on disk, removed from the lists and menu.xml and the local node is
    /// shown. An online model is only removed by an admin through a server request answered in
    /// DeleteModel.
    /// </summary>
    private void Delete()
    {
        if (!curModelEntry.isOnline)
        {
            string name = curModelEntry.description;
            string fn = GLB.CombinePath(DataModule.offlinePath, curModelEntry.path);
            string ifn = GLB.CombinePath(DataModule.offlinePath, curModelEntry.image);
            if (File.Exists(ifn))
            {
                File.Delete(ifn);
            }
            // Deletes the model folder recursively; the image file sits beside it, so it is
            // removed separately above.
            Directory.Delete(fn, true);

            int idx = DataModule.FindAllOffline(curModelEntry.path);
            if (idx != -1)
            {
                DataModule.allOfflineItems.RemoveAt(idx);
                UpdateLocal();
                // Removes the first tile of the shown node whose caption equals the description,
                // ignoring case.
                for (int i = 0; i < DataModule.menuTree.selected.items.Count; i++)
                {
                    if (DataModule.menuTree.selected.items[i].caption.ToLower() == curModelEntry.description.ToLower())
                    {
                        DataModule.menuTree.selected.items.RemoveAt(i);
                        break;
                    }
                }
                // After a local delete the view always returns to the local node, whichever node
                // was shown.
                DataModule.menuTree.selected = DataModule.menuTree.local;
                ShowNodeItems(DataModule.menuTree.selected);
                curModelEntry = null;
                okAction = 2; // ALL_OFFLINE_FOUND
                string st = string.Format(LNG.Get("MNU_LOCAL_DELETE", ""), name);
                timedMessage.Show(st, 3f);
                ShowCanvasGroup(0);
            }
            else
            {
                Debug.Log("allOfflineItems entry nor found!");
                // Debug.Break pauses the editor so the missing entry can be inspected.
                Debug.Break();
            }
        }
        else
        {
            // Non-admin users get no action for an online delete.
            if (DataModule.isAdmin)
            {
                downloadManager.StopDownload();
                string url = GLB.loginData.server + "/Unity/remove_model.php";
                url += "?CompanyName=" + GLB.EscapeURL(GLB.loginData.company);
                url += "&ModelName=" + GLB.EscapeURL(curModelEntry.image);
                url += "&UserName=" + GLB.EscapeURL(GLB.loginData.user);
                Debug.Log(url);
                downloadManager.DownloadFile(this.gameObject, "DeleteModel", url, false);
            }
        }
    }

    /// <summary>
    /// Writes the current model's preview texture as PNG into the offline root and adds a local
    /// menu entry named after the last path segment; returns false and does nothing when there is
    /// no texture.
    /// </summary>
    private bool SaveModelImage()
    {
        bool result = false;
        if (curModelEntry.tex != null)
        {
            string fn = GLB.CombinePath(DataModule.offlinePath, curModelEntry.image);
            byte[] bytes = curModelEntry.tex.EncodeToPNG();
            File.WriteAllBytes(fn, bytes);
            AddLocal(FileFromURL(curModelEntry.path));
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Copies the current model's metadata into a new local entry whose path is the given folder
    /// name, adds it to both offline lists, rewrites menu.xml and shows the local node. The result
    /// is always true.
    /// </summary>
    private bool AddLocal(string onlineURL)
    {
        ModelEntry me = new ModelEntry();
        me.image = curModelEntry.image;
        me.description = curModelEntry.description;
        me.path = onlineURL;
        me.tex = curModelEntry.tex;
        me.company = curModelEntry.company;
        me.server = DataModule.loginData.server;
        me.order_script = curModelEntry.order_script;
        me.order_mail = curModelEntry.order_mail;
        me.version = curModelEntry.version;
        me.requiresMailAddresses = curModelEntry.requiresMailAddresses;
        DataModule.offlineItems.Add(me);
        DataModule.allOfflineItems.Add(me);
        bool result = true;
        UpdateLocal();

        DataModule.AddLocalEntry(me);
        DataModule.menuTree.selected = DataModule.menuTree.local;
        ShowNodeItems(DataModule.menuTree.selected);
        ShowCanvasGroup(0);
        return result;
    }

    /// <summary>
    /// Adds a cloud tile for an uploaded model unless one with the same image already exists, then
    /// shows the cloud node.
    /// </summary>
    private void AddCloud()
    {
        if (!OnlineItemExists())
        {
            ModelEntry me = new ModelEntry();
            me.image = curModelEntry.image;
            me.description = curModelEntry.description;
            // Online paths have the form "company/<company in lowercase>/<folder>", the form
            // OnButtonClick splits to find the folder.
            me.path = "company/" + DataModule.loginData.company.ToLower() + "/" + curModelEntry.path;
            me.tex = curModelEntry.tex;
            me.company = curModelEntry.company;
            me.server = DataModule.loginData.server;
            me.order_script = curModelEntry.order_script;
            me.order_mail = curModelEntry.order_mail;
            me.requiresMailAddresses = curModelEntry.requiresMailAddresses;

            DataModule.onlineItems.Add(me);
            DataModule.AddCloudEntry(me);
            Debug.Log("Modell " + curModelEntry.path + " added!");
        }
        else
        {
            Debug.Log("Modell " + curModelEntry.path + " reuploaded!");
        }
        DataModule.menuTree.selected = DataModule.menuTree.cloud;
        ShowNodeItems(DataModule.menuTree.selected);
        ShowCanvasGroup(0);
    }

    /// <summary>
    /// Matches by image file name, compared exactly and case-sensitive.
    /// </summary>
    private bool OnlineItemExists()
    {
        if (DataModule.onlineItems.Count > 0)
        {
            for (int i = 0; i < DataModule.onlineItems.Count; i++)
            {
                if (curModelEntry.image.Equals(DataModule.onlineItems[i].image))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Rewrites menu.xml from DataModule.allOfflineItems, one Item element per entry, replacing the
    /// whole file each time.
    /// </summary>
    private bool UpdateLocal()
    {
        bool result = false;
        if (DataModule.allOfflineItems.Count >= 0)
        {
            StreamWriter local = new StreamWriter(GLB.CombinePath(DataModule.offlinePath, "menu.xml"), false, Encoding.UTF8);
            local.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            local.WriteLine("<Overview Default=\"0\">");
            for (int i = 0; i < DataModule.allOfflineItems.Count; i++)
            {
                string ws = "\t<Item Name=" + EmbedStr(DataModule.allOfflineItems[i].description) + " Image=" + EmbedStr(DataModule.allOfflineItems[i].image) + " URL=" + EmbedStr(DataModule.allOfflineItems[i].path);
                ws += " order_script=" + EmbedStr(DataModule.allOfflineItems[i].order_script);
                ws += " order_mail=" + EmbedStr(DataModule.allOfflineItems[i].order_mail);
                ws += " requiresMailAddresses=" + EmbedStr(DataModule.allOfflineItems[i].requiresMailAddresses);
                ws += " company=" + EmbedStr(DataModule.allOfflineItems[i].company);
                ws += " purchase=" + EmbedStr(DataModule.allOfflineItems[i].canPurchase);
                ws += " Version=" + EmbedStr(DataModule.allOfflineItems[i].version);
                // Toolkit and Projectname attributes are written only when set; projectName must
                // not be null here since its Length is read.
                if (DataModule.allOfflineItems[i].toolkit == "1")
                {
                    ws += " Toolkit=" + EmbedStr("1");
                }
                if (DataModule.allOfflineItems[i].projectName.Length > 0)
                {
                    ws += " Projectname=" + EmbedStr(DataModule.allOfflineItems[i].projectName);
                }
                ws += " server=" + EmbedStr(DataModule.allOfflineItems[i].server) + "/>";
                local.WriteLine(ws);
            }
            local.WriteLine("</Overview>");
            local.Close();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Returns the text after the last '/', e.g. "company/acme/m1" gives "m1"; with no slash the
    /// whole string, with a trailing slash an empty string.
    /// </summary>
    private string FileFromURL(string f)
    {
        string r = "";
        for (int i = f.Length - 1; i >= 0; i--)
        {
            if (f[i] == '/')
            {
                break;
            }
            r = f[i] + r;
        }
        return r;
    }

    /// <summary>
    /// Null becomes empty, the text is XML-escaped, trimmed and wrapped in double quotes for use as
    /// an attribute value.
    /// </summary>
    private string EmbedStr(string s)
    {
        if (s == null) s = "";
        s = GLB.EscapeXml(s);
        return "\"" + s.Trim() + "\"";
    }

    private void DownloadsCompleted()
    {
        AllowInput(true);
        SetToolbarButtons();
    }

    /// <summary>
    /// Sets the online and offline flags from the item counts and shows a notice when no data, or
    /// no online data, is available.
    /// </summary>
    private void TestData()
    {
        DataModule.isOnline = (DataModule.onlineItems.Count > 0);
        DataModule.isOffline = (DataModule.offlineItems.Count > 0);
        if (!DataModule.isOnline && !DataModule.isOffline)
        {
            okAction = 0; // NO_DATA
            timedMessage.Show(LNG.Get("MNU_NO_DATA", ""), 10f);
        }
        else
        {
            if (!DataModule.isOnline)
            {
                okAction = 0; // NO_ONLINE_DATA
                timedMessage.Show(LNG.Get("MNU_NO_ONLINE_DATA", ""), 3f);
            }
        }
    }

    /// <summary>
    /// Sends company and user in the query and the password as a POST field; GetCredentials
    /// receives the reply.
    /// </summary>
    private void CheckCredentials()
    {
        string url = GLB.loginData.server + "/Unity/check_credentials.php";
        url += "?company=" + GLB.EscapeURL(GLB.loginData.company);
        url += "&user=" + GLB.EscapeURL(GLB.loginData.user);
        WWWForm form = new WWWForm();
        form.AddField("password", GLB.loginData.password);
        downloadManager.DownloadFile(this.gameObject, "GetCredentials", url, form);
    }

    /// <summary>
    /// Handles the credentials reply. A JSON array that parses to credentials reloads scene 0 only
    /// when a login change asked for it; an invalid reply shows a notice and reloads scene 0
    /// anyway. Each path clears reloadIfCredentialsAreValid.
    /// </summary>
    public void GetCredentials(WebData wd)
    {
        if (string.IsNullOrEmpty(wd.error))
        {
            try
            {
                // A reply is taken as valid JSON only if it starts with "["; any other text counts
                // as rejected credentials.
                if (wd.text.StartsWith("["))
                {
                    DataModule.ParseCredentials(wd.text);
                    // A null result from ParseCredentials is treated as rejected credentials.
                    if( DataModule.credentials != null)
                    {
                        // login data is OK, so reload
                        if (reloadIfCredentialsAreValid)
                        {
                            reloadIfCredentialsAreValid = false;    // recredentialing hack
                            SceneManager.LoadScene(0);
                        }
                        else
                        {
                            reloadIfCredentialsAreValid = false;    // recredentialing hack
                        }
                    }
                    else
                    {
                        // The message is started just before the scene reload.
                        timedMessage.Show(LNG.Get("MNU_CREDENTIALS", ""), 3f);
                        reloadIfCredentialsAreValid = false;    // recredentialing hack
                        SceneManager.LoadScene(0);
                    }
                }
                else
                {
                    timedMessage.Show(LNG.Get("MNU_CREDENTIALS", ""), 3f);
                    reloadIfCredentialsAreValid = false;    // recredentialing hack
                    SceneManager.LoadScene(0);
                }
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);
                reloadIfCredentialsAreValid = false;    // recredentialing hack
            }
        }
        else
        {
            ShowMessage(wd.error);
            reloadIfCredentialsAreValid = false;    // recredentialing hack
        }
    }

    /// <summary>
    /// Requests the online model list with the same credential scheme as CheckCredentials;
    /// GetOnlineData receives the reply.
    /// </summary>
    private void GetOnlineJSON()
    {
        string url = GLB.loginData.server + "/Unity/sppme.php";
        url += "?company=" + GLB.EscapeURL(GLB.loginData.company);
        url += "&user=" + GLB.EscapeURL(GLB.loginData.user);
        WWWForm form = new WWWForm();
        form.AddField("password", GLB.loginData.password);
        downloadManager.DownloadFile(this.gameObject, "GetOnlineData", url, form);
    }

    /// <summary>
    /// Server reply to an online delete: on success the entry is dropped from onlineItems and from
    /// the shown node and the cloud node is shown.
    /// </summary>
    public void DeleteModel(WebData wd)
    {
        if (!string.IsNullOrEmpty(wd.error))
        {
            okAction = 0;
            ShowMessage(wd.error);
        }
        else
        {
            okAction = 1; // ONLINE_DELETE
            timedMessage.Show(LNG.Get("MNU_ONLINE_DELETE", ""), 3f);
            // FindOnline looks up by path; when it returns -1 only the notice above is shown and
            // the tree is unchanged.
            int idx = DataModule.FindOnline(curModelEntry.path);
            if (idx != -1)
            {
                string name = curModelEntry.description;
                DataModule.onlineItems.RemoveAt(idx);
                // Only online tiles are matched, so a local copy with the same caption stays
                // listed.
                for (int i = 0; i < DataModule.menuTree.selected.items.Count; i++)
                {
                    if (DataModule.menuTree.selected.items[i].isOnline && DataModule.menuTree.selected.items[i].caption.ToLower() == curModelEntry.description.ToLower())
                    {
                        DataModule.menuTree.selected.items.RemoveAt(i);
                        break;
                    }
                }

                DataModule.menuTree.selected = DataModule.menuTree.cloud;
                ShowNodeItems(DataModule.menuTree.selected);
                curModelEntry = null;
                okAction = 2; // ALL_OFFLINE_FOUND
                string st = string.Format(LNG.Get("MNU_LOCAL_DELETE", ""), name);
                timedMessage.Show(st, 3f);
                ShowCanvasGroup(0);
            }
        }
    }

    /// <summary>
    /// Parses the online list, rebuilds the whole menu tree and starts one image download per
    /// online item that has an image. Any failed or non-array reply clears the online items and
    /// builds a tree from local items only. TestData runs in every case.
    /// </summary>
    public void GetOnlineData(WebData wd)
    {
        if (string.IsNullOrEmpty(wd.error))
        {
            if (wd.text.StartsWith("["))
            {
                DataModule.ParseJSON(wd.text, true);
                for (int i = 0; i < DataModule.onlineItems.Count; i++)
                {
                    // Every item gets a placeholder texture first, so BuildTree has a texture for
                    // each tile before its image arrives.
                    DataModule.onlineItems[i].tex = emptyTexture;
                }
                // BuildTree also shows the home node, so tiles appear before any image is loaded.
                BuildTree();
                itemsWithImages.Clear();
                // trigger image downloads
                if (DataModule.onlineItems.Count > 0)
                {
                    curImg = 0;
                    for (int i = 0; i < DataModule.onlineItems.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(DataModule.onlineItems[i].image))
                        {
                            string imgPath = GLB.CombinePath(DataModule.onlinePath, DataModule.onlineItems[i].path);
                            imgPath = GLB.CombinePath(imgPath, DataModule.onlineItems[i].image);
                            itemsWithImages.Add(i);
                            // Indices are queued in the order the requests are made, the order
                            // GetOnlineImages reads them back.
                            downloadManager.DownloadFile(this.gameObject, "GetOnlineImages", imgPath, true);
                        }
                        else
                        {
                            // Items without an image use the folder icon.
                            DataModule.onlineItems[i].tex = folderTexture;
                        }
                    }
                }
            }
            else
            {
                Debug.Log("Failed to read online data (" + wd.error + ")");
                DataModule.onlineXML = "";
                DataModule.onlineItems.Clear();
                BuildTree();
            }
        }
        else
        {
            Debug.Log("Failed to read online data");
            DataModule.onlineXML = "";
            DataModule.onlineItems.Clear();
            BuildTree();
        }
        TestData();
    }

    /// <summary>
    /// Applies each downloaded image to the item at itemsWithImages[curImg], so replies are paired
    /// with requests by count. The texture is pushed to every cloud node with that image name and
    /// the shown tiles are refreshed; a failed download only logs and still advances curImg.
    /// </summary>
    public void GetOnlineImages(WebData wd)
    {
        int idx = itemsWithImages[curImg];
        if (string.IsNullOrEmpty(wd.error))
        {
            byte[] encodedBytes = wd.bytes;
            // LoadImage resizes the 1x1 texture to the decoded image.
            DataModule.onlineItems[idx].tex = new Texture2D(1, 1);
            DataModule.onlineItems[idx].tex.LoadImage(encodedBytes);
            DataModule.onlineItems[idx].tex.mipMapBias = -2;    // better look for small menu icons

            // update tree
            DataModule.menuTree.ApplyTextureOnNodes(DataModule.menuTree.cloud, DataModule.onlineItems[idx].tex, DataModule.onlineItems[idx].image);
            UpdateNodeTextures(DataModule.menuTree.selected);
        }
        else
        {
            Debug.Log(wd.url + " not found!");
        }
        curImg++;
    }



    /// <summary>
    /// Starts downloading the selected online model by fetching its folders.txt; GetFolders
    /// continues. Does nothing for local nodes or while input is off.
    /// </summary>
    private void Download()
    {
        if (!inputAllowed) return;
        if (DataModule.menuTree.selected.isOnline)
        {
            AllowInput(false);
            string url = GLB.CombinePath(GLB.loginData.server, curModelEntry.path);
            url = GLB.CombinePath(url, "folders.txt");
            downloadManager.StopDownload();
            downloadManager.DownloadFile(this.gameObject, "GetFolders", url, false);
        }
    }

    /// <summary>
    /// Reads folders.txt and requests info.xml and 000.gz for each listed asset folder, then stores
    /// the preview image and a local menu entry at once. Errors are only logged.
    /// </summary>
    public void GetFolders(WebData wd)
    {
        try
        {
            if (wd.text.Length > 0)
            {
                // A UTF-8 byte order mark is dropped by re-decoding the bytes after the first
                // three.
                if (wd.bytes.Length >= 3 && wd.bytes[0] == 0xef && wd.bytes[1] == 0xbb && wd.bytes[2] == 0xbf)
                {
                    wd.text = System.Text.Encoding.UTF8.GetString(wd.bytes, 3, wd.bytes.Length - 3);
                }
                // Splitting on '\n' leaves '\r' on Windows line ends; Trim below removes it, and
                // empty lines are skipped.
                folders = wd.text.Split('\n');
                for (int i = 0; i < folders.Length; i++)
                {
                    if (folders[i].Length > 0)
                    {
                        folders[i] = folders[i].Trim();
                        // Each request targets "<server>/<model path>/data/<folder>/".
                        string path = GLB.CombinePath(GLB.CombinePath(GLB.CombinePath(GLB.loginData.server, curModelEntry.path), assetFolder), folders[i]);
                        string infoPath = GLB.CombinePath(path, "info.xml");
                        downloadManager.DownloadFile(this.gameObject, "StoreDownloadedFiles", infoPath, false);
                        string packedFilePath = GLB.CombinePath(path, "000.gz");
                        downloadManager.DownloadFile(this.gameObject, "StoreDownloadedFiles", packedFilePath, false);
                    }
                }
                // The local entry is written before the asset downloads have finished.
                SaveModelImage();
            }
            else
            {
                folders = null;
            }
        }
        catch (Exception ex)
        {
            if (ex != null) Debug.Log(ex.Message);
            Debug.Log("FAILED");
        }
    }

    private string GetDocumentsPath()
    {
        return GLB.CombinePath(GLB.CombinePath(GLB.loginData.server, curModelEntry.path), "documents");
    }

    /// <summary>
    /// Maps a downloaded URL to a local path by dropping the
    /// "&lt;server&gt;/company/&lt;company&gt;" prefix by length and appending the rest to the
    /// offline root. The url must start with that prefix; e.g. a 20-character prefix on a
    /// 45-character URL keeps the last 25 characters.
    /// </summary>
    private string URL2Local(string url)
    {
        string sv = GLB.CombinePath(GLB.CombinePath(GLB.loginData.server, "company"), GLB.loginData.company);
        int n = sv.Length;
        string pf = url.Substring(n, url.Length - n);
        string local = GLB.CombinePath(DataModule.offlinePath, pf);
        // Both paths are made absolute and the result must begin with the offline root plus a
        // separator, otherwise an IOException stops the write.
        string baseDir = Path.GetFullPath(DataModule.offlinePath).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(local);
        if (!fullPath.StartsWith(baseDir, StringComparison.Ordinal))
        {
            throw new IOException("Path is outside of the offline folder: " + pf);
        }
        return local;
    }

    /// <summary>
    /// Saves an info.xml or 000.gz under the offline root. When the manager reports one remaining
    /// file it requests documents.xml. Any failure stops all downloads and re-enables input.
    /// </summary>
    public void StoreDownloadedFiles(WebData wd)
    {
        try
        {
            string fn = URL2Local(wd.url);
            GLB.WriteAllBytes(fn, wd.bytes);
            // The check runs inside the callback, so one remaining file is taken to mean the file
            // being handled is the last.
            if (downloadManager.GetRemainingFiles() == 1)
            {
                string url = GLB.CombinePath(GetDocumentsPath(), "documents.xml");
                downloadManager.DownloadFile(this.gameObject, "GetDocumentsXML", url, false);
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex);
            downloadManager.StopDownload();
            AllowInput(true);
        }
    }

    /// <summary>
    /// Saves one drawing; when the manager reports one remaining file the download counts as
    /// complete and input is re-enabled.
    /// </summary>
    public void StoreDownloadedDocuments(WebData wd)
    {
        try
        {
            string fn = URL2Local(wd.url);
            GLB.WriteAllBytes(fn, wd.bytes);
            if (downloadManager.GetRemainingFiles() == 1)
            {
                AllowInput(true);
                timedMessage.Show(LNG.Get("MNU_DOWNLOAD_COMPLETE", ""), 3f);
            }
        }
        catch(Exception ex)
        {
            Debug.LogWarning(ex);
            downloadManager.StopDownload();
            AllowInput(true);
        }
    }

    /// <summary>
    /// Saves documents.xml, then requests each drawing it lists from the documents folder. An error
    /// reply only shows the completion notice, and XML that fails to parse ends the handler without
    /// further requests.
    /// </summary>
    public void GetDocumentsXML(WebData wd)
    {
        try
        {
            if (wd.error == null)
            {
                string fn = URL2Local(wd.url);
                GLB.WriteAllBytes(fn, wd.bytes);
                string text;
                // When the bytes begin with a byte order mark, the first character of the decoded
                // text is dropped before parsing.
                if (ContainsBOM(wd.bytes))
                {
                    text = wd.text.Substring(1, wd.text.Length - 1);
                }
                else
                {
                    text = wd.text;
                }
                XDocument doc = null;
                try
                {
                    doc = XDocument.Parse(text);
                }
                catch
                {
                    return;
                }
                if (doc != null)
                {
                    XElement root = doc.Root;
                    if (root != null)
                    {
                        foreach (XElement el in root.Descendants())
                        {
                            CadDocument cd = new CadDocument();
                            if (el.Name == "Document")
                            {
                                string df;
                                try
                                {
                                    // Attribute returns null for a missing attribute, so reading
                                    // Value throws and the catch sets the value to "".
                                    if (el.Attribute("DrawingFile").Value != null)
                                    {
                                        df = el.Attribute("DrawingFile").Value;
                                    }
                                    else
                                    {
                                        df = "";
                                    }
                                }
                                catch
                                {
                                    df = "";
                                }
                                string on;
                                try
                                {
                                    if (el.Attribute("OrderNumber").Value != null)
                                    {
                                        on = el.Attribute("OrderNumber").Value;
                                    }
                                    else
                                    {
                                        on = "";
                                    }
                                }
                                catch
                                {
                                    on = "";
                                }
                                // Only Document elements with both a drawing file and an order
                                // number are downloaded; a doubled ".pdf.pdf" extension is reduced
                                // to one ".pdf".
                                if (df != "" && on != "")
                                {
                                    cd.drawingFile = df.Replace(".pdf.pdf", ".pdf");
                                    cd.orderNumber = on;
                                    string url = GLB.CombinePath(GetDocumentsPath(), cd.drawingFile);
                                    downloadManager.DownloadFile(this.gameObject, "StoreDownloadedDocuments", url, false);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // An error reply for documents.xml is reported as a finished download.
                timedMessage.Show(LNG.Get("MNU_DOWNLOAD_COMPLETE", ""), 3f);
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex);
            downloadManager.StopDownload();
            AllowInput(true);
        }
    }

    /// <summary>
    /// True when the asset's bytes start with the UTF-8 byte order mark EF BB BF.
    /// </summary>
    private bool ContainsBOM(TextAsset ta)
    {
        bool result = false;
        if (ta.bytes.Length >= 3 && ta.bytes[0] == 0xef && ta.bytes[1] == 0xbb && ta.bytes[2] == 0xbf)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// True when the array starts with the UTF-8 byte order mark EF BB BF; arrays shorter than
    /// three bytes give false.
    /// </summary>
    private bool ContainsBOM(byte[] b)
    {
        bool result = false;
        if (b.Length >= 3 && b[0] == 0xef && b[1] == 0xbb && b[2] == 0xbf)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Clears the download manager's cache and reloads scene 0 so the menu starts again from Awake.
    /// </summary>
    public void ClearCache()
    {
        downloadManager.ClearCache();
        ShowCanvasGroup(previousCanvasGroup);
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Every input change also refreshes button states, so callers need no separate
    /// SetToolbarButtons call.
    /// </summary>
    private void AllowInput(bool state)
    {
        inputAllowed = state;
        SetToolbarButtons();
    }

    /// <summary>
    /// Dispatches on the lower-cased name of the toolbar button that was clicked, whose digit
    /// suffix matches its index in actionButtons; button states are refreshed after every click.
    /// </summary>
    public void ToolbarButtonClick(GameObject sender)
    {
        if (sender.name.ToLower().Equals("home0"))
        {
            DataModule.menuTree.selected = GetHomeNode();
            ShowNodeItems(DataModule.menuTree.selected);
            curModelEntry = null;
            ShowCanvasGroup(0);
        }
        else if (sender.name.ToLower().Equals("back1"))
        {
            curModelEntry = null;
            if (currentGroup != 0)
            {
                ShowCanvasGroup(0);
            }
            else
            {
                // Back moves to the parent node only from the tile grid; from any other group it
                // just returns to the grid.
                DataModule.menuTree.selected = DataModule.menuTree.selected.parent;
                ShowNodeItems(DataModule.menuTree.selected);
            }
        }
        else if (sender.name.ToLower().Equals("login2"))
        {
            // The login fields are filled with the current values and focus goes to the first
            // field, company.
            ShowCanvasGroup(2);
            SetLoginData();
            loginFields[0].ActivateInputField();
        }
        else if (sender.name.ToLower().Equals("options3"))
        {
            ShowCanvasGroup(5);
        }
        else if (sender.name.ToLower().Equals("download5"))
        {
            Download();
        }
        else if (sender.name.ToLower().Equals("upload7"))
        {
            Upload();
        }
        else if (sender.name.ToLower().Equals("delete6"))
        {
            AskDelete();
        }
        else if (sender.name.ToLower().Equals("options2"))
        {
        }
        else if (sender.name.ToLower().Equals("view4"))
        {
            if (curModelEntry != null)
            {
                Load();
            }
        }
        else if (sender.name.ToLower().Equals("quit8"))
        {
            Application.Quit();
        }
        // Runs even for unknown names, keeping button states in step with any change above.
        SetToolbarButtons();
    }

    /// <summary>
    /// Destroys the previous tiles and creates one tile per item of the node in the grid content.
    /// Each tile gets the item's texture and caption and a click handler that passes the tile
    /// itself to OnButtonClick.
    /// </summary>
    private void ShowNodeItems(MenuNode node)
    {
        if (buttons != null)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                Destroy(buttons[i].gameObject);
            }
        }
        buttons = new Button[node.items.Count];
        captions = new Text[node.items.Count];
        preview = new RawImage[node.items.Count];

        CalculateGridFromNode(node);

        for (int i = 0; i < node.items.Count; i++)
        {
            GameObject bo = GameObject.Instantiate(btnPrefab);
            // The three-digit suffix, e.g. "Button007", is the item index OnButtonClick reads back
            // from the name.
            bo.name = "Button" + i.ToString("d3");
            buttons[i] = bo.GetComponent<Button>();
            preview[i] = bo.GetComponent<RawImage>();
            preview[i].texture = node.items[i].texture;
            Text[] txt = bo.GetComponentsInChildren<Text>();
            captions[i] = txt[0];
            captions[i].text = node.items[i].caption;
            captions[i].fontSize = ScreenInfo.GetFontSize();
            bo.transform.SetParent(rtScrollContentPanel.transform);
            // A fresh local per loop pass gives each click handler its own button instead of the
            // loop's last value.
            Button btn = buttons[i];
            buttons[i].onClick.RemoveAllListeners();
            buttons[i].onClick.AddListener(() => { OnButtonClick(btn); });
        }
    }

    /// <summary>
    /// Copies item textures onto the existing tiles; the node must be the one ShowNodeItems last
    /// built, so the preview array has the same count.
    /// </summary>
    private void UpdateNodeTextures(MenuNode node)
    {
        for (int i = 0; i < node.items.Count; i++)
        {
            preview[i].texture = node.items[i].texture;
        }
    }

    /// <summary>
    /// Setting 0 before 1 makes the final assignment a change even when the bar was already at 1.
    /// </summary>
    void ScrollToTop()
    {
        sBar.value = 0;
        sBar.value = 1;
    }

    /// <summary>
    /// Rebuilds the whole menu tree: local items under the local node, structured online items
    /// under their parents in the cloud node, then flat online items. The home node is shown at the
    /// end.
    /// </summary>
    private void BuildTree()
    {
        DataModule.menuTree = new MenuTree(folderTexture);
        if (DataModule.offlineItems.Count > 0)
        {
            for (int i = 0; i < DataModule.offlineItems.Count; i++)
            {
                // Creating a MenuNode with a parent is enough to add it; the new object is not
                // kept here.
                new MenuNode(DataModule.menuTree.local, DataModule.offlineItems[i].description, MenuNodeType.data, -1, DataModule.offlineItems[i].tex, "<offline>", DataModule.offlineItems[i], false);
            }
        }
        if (DataModule.onlineItems.Count > 0)
        {
            Texture2D nodeTex;
            for (int i = 0; i < DataModule.onlineItems.Count; i++)
            {
                // Non-flat items are placed by id: node_id and parent_id are shifted by one, and
                // only items with node_id 1 or higher are added, under the cloud node found by
                // NodeById.
                if (DataModule.onlineItems[i].node_type != "flat")
                {
                    MenuNodeType nt = MenuNodeType.data;
                    nodeTex = DataModule.onlineItems[i].tex;
                    if (DataModule.onlineItems[i].node_type == "struct")
                    {
                        nt = MenuNodeType.structure;
                        nodeTex = folderTexture;
                    }
                    // int.Parse throws on a missing or non-numeric id, which ends the tree build.
                    int pos = int.Parse(DataModule.onlineItems[i].node_id) + 1;
                    int parentId = int.Parse(DataModule.onlineItems[i].parent_id) + 1;
                    if (pos > 1)
                    {
                        new MenuNode(DataModule.menuTree.NodeById(DataModule.menuTree.cloud, parentId), DataModule.onlineItems[i].description, nt, pos, nodeTex, DataModule.onlineItems[i].image, DataModule.onlineItems[i], true);
                    }
                }
            }
            // Flat items are appended at the position equal to the count of structured cloud
            // items.
            int cnt = DataModule.menuTree.cloud.items.Count;
            if (DataModule.menuTree.cloud.items.Count > 0)
            {
                for (int i = 0; i < DataModule.onlineItems.Count; i++)
                {
                    if (DataModule.onlineItems[i].node_type == "flat")
                    {
                        nodeTex = DataModule.onlineItems[i].tex;
                        int pos = int.Parse(DataModule.onlineItems[i].node_id) + 1;
                        int parentId = int.Parse(DataModule.onlineItems[i].parent_id) + 1;

                        // Both ids equal to -1 give pos 0 and parentId 0, which marks a flat item
                        // for the top cloud level.
                        if (pos == 0 && parentId == 0)
                        {
                            new MenuNode(DataModule.menuTree.cloud, DataModule.onlineItems[i].description, MenuNodeType.data, cnt, nodeTex, DataModule.onlineItems[i].image, DataModule.onlineItems[i], true);
                        }
                    }
                }
            }
            // When no structured items exist, every flat item is added to the cloud node
            // regardless of its ids.
            if (DataModule.menuTree.cloud.items.Count == 0)
            {
                for (int i = 0; i < DataModule.onlineItems.Count; i++)
                {
                    if (DataModule.onlineItems[i].node_type == "flat")
                    {
                        new MenuNode(DataModule.menuTree.cloud, DataModule.onlineItems[i].description, MenuNodeType.data, -1, DataModule.onlineItems[i].tex, DataModule.onlineItems[i].image, DataModule.onlineItems[i], true);
                    }
                }
            }
        }
        DataModule.menuTree.selected = GetHomeNode();
        ShowNodeItems(DataModule.menuTree.selected);
    }

    /// <summary>
    /// When the root has exactly one child, that child is treated as home so a single top folder is
    /// not shown on its own.
    /// </summary>
    private MenuNode GetHomeNode()
    {
        if (DataModule.menuTree.root.items.Count == 1)
        {
            return DataModule.menuTree.root.items[0];
        }
        return DataModule.menuTree.root;
    }

    /// <summary>
    /// Reads the item index from the tile name's last three characters. A folder item opens that
    /// node; a model item becomes curModelEntry and shows the selected view with its preview and
    /// caption.
    /// </summary>
    public void OnButtonClick(Button btn)
    {
        int index = System.Convert.ToInt32(btn.name.Substring(btn.name.Length - 3, 3));
        if (index >= 0)
        {
            if (DataModule.menuTree.selected.items[index].nodeType == MenuNodeType.structure)
            {
                curModelEntry = null;
                DataModule.menuTree.selected = DataModule.menuTree.selected.items[index];
                ShowNodeItems(DataModule.menuTree.selected);
                SetToolbarButtons();
            }
            else
            {
                curModelEntry = DataModule.menuTree.selected.items[index].modelEntry;
                RawImage preview = btn.GetComponent<RawImage>();
                // Assumes the tile's texture is a Texture2D; the sprite covers the whole texture.
                selectedImage.overrideSprite = Sprite.Create((Texture2D)preview.texture, new Rect(0f, 0f, preview.texture.width, preview.texture.height), Vector2.zero);
                selectedText.text = curModelEntry.description;
                if (DataModule.menuTree.selected.isOnline)
                {
                    // Online paths have the form "company/<company>/<folder>", so segment 2 is the
                    // model folder used in the viewer link.
                    string modelFolder = curModelEntry.path.Split('/')[2];
                    loadPath = GLB.GetLoginServer();
                    loadPath = GLB.CombinePath(loadPath, "threejs/native_brirerel.html?company=" + curModelEntry.company.ToLower() + "&model=" + modelFolder);
                }
                // The copy-link button is only shown to admins viewing an online model.
                rtCopyPath.gameObject.SetActive(DataModule.isAdmin && DataModule.menuTree.selected.isOnline);
                ShowCanvasGroup(1);
            }
        }
    }

    /// <summary>
    /// Sets each toolbar button's interactable state from the input flag, the shown node, the
    /// selected model and the user's rights, then greys captions of disabled buttons.
    /// </summary>
    public void SetToolbarButtons()
    {
        bool loadPossible = false;
        if (!inputAllowed)
        {
            for (int i = 0; i < actionButtons.Length; i++)
            {
                actionButtons[i].interactable = false;
                actionCaptions[i].color = Color.grey;
            }
        }
        else
        {
            // A model counts as selected only if curModelEntry is set and the shown node has
            // items.
            bool isModelSelected = (curModelEntry != null) && (DataModule.menuTree.selected.items.Count > 0);
            try
            {
                actionButtons[0].interactable = (DataModule.menuTree.selected.parent != null);
                actionButtons[1].interactable = (DataModule.menuTree.selected.parent != null);
                actionButtons[2].interactable = currentGroup <= 0;
                actionButtons[3].interactable = true;
                actionButtons[4].interactable = isModelSelected;
                bool isOfflineAvailable = IsOfflineAvailable();
                // Download needs an online model that has no local copy yet, matched by
                // description in IsOfflineAvailable.
                actionButtons[5].interactable = isModelSelected && (curModelEntry.isOnline == true) && !loadPossible && !isOfflineAvailable;
                actionButtons[6].interactable = isModelSelected && ((curModelEntry.isOnline == false) || (curModelEntry.isOnline == true && DataModule.isAdmin)) && !loadPossible;

                // Upload needs toolkit mode, admin rights, local data and a local model flagged as
                // a toolkit model.
                actionButtons[7].interactable = isModelSelected && GLB.calledFromToolkit && !loadPossible && DataModule.isAdmin && DataModule.isOffline && !curModelEntry.isOnline && curModelEntry.toolkit == "1";
                actionButtons[8].interactable = true;
            }
            catch
            {
                // When the menu tree or its selected node is not built yet, the accesses above
                // throw and only Home and Back are disabled; the other buttons keep their previous
                // states.
                actionButtons[0].interactable = false;
                actionButtons[1].interactable = false;
            }
            for (int i = 0; i < actionButtons.Length; i++)
            {
                if (actionButtons[i].interactable)
                {
                    actionCaptions[i].color = Color.white;
                }
                else
                {
                    actionCaptions[i].color = Color.grey;
                }
            }
        }
        // Forces canvases to update so the new colours show in this frame.
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Shows or hides one canvas group on top of the others without changing currentGroup or
    /// previousCanvasGroup.
    /// </summary>
    private void ShowDialog(int i, bool visible)
    {
        if (visible)
        {
            canvasGroups[i].alpha = 1;
            canvasGroups[i].interactable = true;
            canvasGroups[i].blocksRaycasts = true;
        }
        else
        {
            canvasGroups[i].alpha = 0;
            canvasGroups[i].interactable = false;
            canvasGroups[i].blocksRaycasts = false;
        }
        SetToolbarButtons();
    }

    /// <summary>
    /// Hides every canvas group, shows the one at idx and records the previous group for later
    /// return.
    /// </summary>
    private void ShowCanvasGroup(int idx)
    {
        for (int i = 0; i < canvasGroups.Length; i++)
        {
            canvasGroups[i].alpha = 0;
            canvasGroups[i].interactable = false;
            canvasGroups[i].blocksRaycasts = false;
        }
        canvasGroups[idx].alpha = 1;
        canvasGroups[idx].interactable = true;
        canvasGroups[idx].blocksRaycasts = true;
        // A currentGroup of -1 would not overwrite the previous group; currentGroup starts at 0,
        // so the first call records 0.
        if (currentGroup != -1)
        {
            previousCanvasGroup = currentGroup;
        }
        currentGroup = idx;
        SetToolbarButtons();
    }

    /// <summary>
    /// Matches the selected model against local entries by description text, not by path.
    /// </summary>
    private bool IsOfflineAvailable()
    {
        if (curModelEntry != null)
        {
            for (int i = 0; i < DataModule.allOfflineItems.Count; i++)
            {
                if (DataModule.allOfflineItems[i].description == curModelEntry.description)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns to the previous group, saves the four login fields and checks them with the server;
    /// reloadIfCredentialsAreValid makes GetCredentials reload the scene when they are accepted.
    /// </summary>
    public void ChangeLogin()
    {
        ShowCanvasGroup(previousCanvasGroup);
        GLB.SaveLoginData(loginFields[0].text, loginFields[1].text, loginFields[2].text, loginFields[3].text);
        reloadIfCredentialsAreValid = true; // signal reload on callback response
        CheckCredentials();
    }

    public void CancelLogin()
    {
        ShowCanvasGroup(0);
    }

    /// <summary>
    /// Saves fixed demo login values and reloads scene 0 so the menu starts over.
    /// </summary>
    public void UseDemoLogin()
    {
        GLB.SaveLoginData("Demo", "Demo", "Demo", "http://solmevia.com");
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// A time scale of 0 stops time-driven updates until it is set back.
    /// </summary>
    public void Pause()
    {
        Time.timeScale = 0;
    }

    public void SetLoginData()
    {
        loginFields[0].text = GLB.loginData.company;
        loginFields[1].text = GLB.loginData.user;
        loginFields[2].text = GLB.loginData.password;
        loginFields[3].text = GLB.loginData.server;
    }

    /// <summary>
    /// Puts the text into the message box of group 4 and shows it, then follows okAction: 1 reloads
    /// scene 0 and 2 replaces the box at once with the tile grid.
    /// </summary>
    public void ShowMessage(string msg)
    {
        Text txt = canvasGroups[4].transform.Find("Window/Message").GetComponent<Text>();
        txt.text = msg;
        ShowCanvasGroup(4);
        switch (okAction)
        {
            case 1:     // ONLINE_DELETE
                SceneManager.LoadScene(0);
                break;
            case 2:     // ALL_OFFLINE_FOUND
                ShowCanvasGroup(0);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns to the previous group and reapplies the saved width, height and windowed mode, so
    /// resolution changes from the options take effect here.
    /// </summary>
    public void CloseMessage()
    {
        ShowCanvasGroup(previousCanvasGroup);
        if (ScreenInfo.resolutions.Count > 0)
        {
            bool Windowed = (PlayerPrefs.GetInt("Windowed", 1) == 1);
            int wp = PlayerPrefs.GetInt("ScreenWidth", 1024);
            int hp = PlayerPrefs.GetInt("ScreenHeight", 768);
            SetScreenResolution(wp, hp, !Windowed);
        }
    }

    /// <summary>
    /// Saves the shader level and maps 0 to 3 to render modes; other values are saved but leave the
    /// render mode unchanged.
    /// </summary>
    public void ShaderChanged(Dropdown target)
    {
        PlayerPrefs.SetInt("ShaderLevel", target.value);
        PlayerPrefs.Save();
        switch (target.value)
        {
            case 0:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.MatCap;
                break;
            case 1:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.Legacy;
                break;
            case 2:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.PBR;
                break;
            case 3:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.DS;
                break;
        }
    }

    /// <summary>
    /// Saves the shader level and maps 0 to 4 to render modes, the same mapping InitData uses at
    /// startup.
    /// </summary>
    public void MenuChanged(int value)
    {
        PlayerPrefs.SetInt("ShaderLevel", value);
        PlayerPrefs.Save();
        switch (value)
        {
            case 0:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.MatCap;
                break;
            case 1:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.Legacy;
                break;
            case 2:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.PBR;
                break;
            case 3:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.DS;
                break;
            case 4:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.FLAT;
                break;
        }
    }

    /// <summary>
    /// Saves the chosen resolution's size only; it is applied later by CloseMessage. The value must
    /// be a valid index into ScreenInfo.resolutions.
    /// </summary>
    public void Menu2Changed(int value)
    {
        PlayerPrefs.SetInt("ScreenWidth", ScreenInfo.resolutions[value].width);
        PlayerPrefs.SetInt("ScreenHeight", ScreenInfo.resolutions[value].height);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 1 means windowed, as Awake and CloseMessage read it; the mode is applied later by
    /// CloseMessage.
    /// </summary>
    public void Menu3Changed(int value)
    {
        PlayerPrefs.SetInt("Windowed", value);
        PlayerPrefs.Save();
        Debug.Log("Windowed " + value.ToString());
    }

    /// <summary>
    /// Applies the quality level at once and saves it.
    /// </summary>
    public void Menu4Changed(int value)
    {
        QualitySettings.SetQualityLevel(value);
        PlayerPrefs.SetInt("QualitySettings", value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Value 0 turns mesh colliders on, the same meaning InitData reads at startup.
    /// </summary>
    public void Menu5Changed(int value)
    {
        GLB.useMeshColliders = (value == 0);
        PlayerPrefs.SetInt("ColliderSettings", value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Runs Delete for either pending delete kind, then hides the confirm dialog; other okAction
    /// values only hide it.
    /// </summary>
    public void DialogOk()
    {
        if (okAction == 3)
        {
            Delete();
        }
        else if (okAction == 4)
        {
            Delete();
        }
        ShowDialog(3, false);
    }

    /// <summary>
    /// Clearing okAction keeps a later message from acting on the cancelled request.
    /// </summary>
    public void DialogCancel()
    {
        okAction = 0;
        ShowDialog(3, false);
    }

    /// <summary>
    /// Recomputes the layout and rebuilds the tiles for the new size, ignoring the exception thrown
    /// when no tree exists yet, then re-enables input.
    /// </summary>
    public void ScreenResolutionChanged()
    {
        CalculateLayout();
        try
        {
            ShowNodeItems(DataModule.menuTree.selected);
        }
        catch (Exception)
        {

        }
        AllowInput(true);
    }

    /// <summary>
    /// Clamps the size to the last entry of ScreenInfo.resolutions, taken as the largest, and
    /// forces fullscreen at that size; e.g. with 1920x1080 last, a 2560x1440 request becomes
    /// 1920x1080 fullscreen.
    /// </summary>
    public void SetScreenResolution(int width, int height, bool fullscreen)
    {
        Debug.Log(width.ToString() + "/" + height.ToString() + "/" + fullscreen.ToString());
        int maxWidth = ScreenInfo.resolutions[ScreenInfo.resolutions.Count - 1].width;
        int maxHeight = ScreenInfo.resolutions[ScreenInfo.resolutions.Count - 1].height;
        if (width > maxWidth || height > maxHeight)
        {
            width = maxWidth;
            height = maxHeight;
        }
        // A request equal to the largest size is always fullscreen, even when windowed was asked
        // for.
        if (width == maxWidth && height == maxHeight)
        {
            fullscreen = true;
        }
        Debug.Log(width.ToString() + "/" + height.ToString() + "/" + fullscreen.ToString());
        Screen.SetResolution(width, height, fullscreen);
    }

    /// <summary>
    /// Spaces are encoded as %20 so the copied link stays one URL when pasted.
    /// </summary>
    public void CopyToClipboard()
    {
        GUIUtility.systemCopyBuffer = loadPath.Replace(" ", "%20");
        timedMessage.Show(LNG.Get("MSG_COPY_TO_CLIPBOARD", "Url copied to clipboard"), 1f);
    }
}
