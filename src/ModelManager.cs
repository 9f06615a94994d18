/*
 * Loads a CAD assembly from a folder path and shows it as a scene with a part list, selection
 * highlighting, documents, properties, a navigation tree and a shopping cart. Start runs
 * InitDownload, which requests an info XML, a model buffer and, on the first load only, a
 * documents XML; the download manager reports each result by calling back into this component
 * through the method name given with the request. ProcessModel streams the buffer into scene
 * objects through BELVAVAN_bin, yielding frames while it builds. It then pairs each parsed child
 * occurrence with the scene node named by its one-based six-digit id and creates one list button
 * for it. cadChildren, elements, the per-child UI arrays and selectedId share one index, and
 * selection, highlighting, toolbar enabling and the properties panel all read them. Folder changes
 * rewrite path and the folders stack, then RemoveBundleAndLoad tears down the model and starts the
 * download cycle again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using SuperTreeView;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ModelManager : MonoBehaviour
{
    /// <summary>
    /// Receives file requests from InitDownload; each result comes back as a WebData argument to
    /// the callback named in the DownloadFile call.
    /// </summary>
    public DownloadManagerEx downloadManager;
    /// <summary>
    /// Box object that CenterModel and CenterElement move and scale to the current bounds; the main
    /// camera looks at its position.
    /// </summary>
    public GameObject bb;
    public float alphaColor = 0.1f;
    public VisualTipCanvas visualTip;
    public Texture2D[] attachmentImg;
    public Texture2D[] itemStates;
    public GridLayoutGroup glgList;
    public GameObject listButton;
    public Sprite[] assemblyPartImage;
    public Text sbText;
    public Text modelText;
    public Button[] toolbarButtons;
    public SuperTreeView.TreeView tv;
    public Font font;
    public Text buildText;
    public CanvasGroup[] canvasGroups;
    public MenuScaler menuScaler;
    public MenuScaler searchMenu;
    public TvSearch scriptSearch;
    public GameObject spinner;
    /// <summary>
    /// Found by name in Awake and may be null, so each use checks it before sending messages.
    /// </summary>
    private GameObject detailCam;
    private string _description;
    private string _orderNumber;
    private string _dimension;
    private string _weight;
    /// <summary>
    /// Stack of folder paths. Entry 0 is the main folder and the last entry matches path after any
    /// navigation. A count of 1 means top level, which is the only case where LoadXML rebuilds the
    /// navigation text.
    /// </summary>
    private ArrayList folders = new ArrayList();
    /// <summary>
    /// Current model folder. It ends with "/" because Awake, PathFromId and Navigate all append
    /// one.
    /// </summary>
    private string path;
    private string docPath;
    /// <summary>
    /// Model buffer file name, appended to path on each load.
    /// </summary>
    private static string modelFileName = "000.gz";
    /// <summary>
    /// Properties of the loaded root, read from the info XML; LoadXML replaces it with a new
    /// instance on every parse.
    /// </summary>
    private CadRoot cadRoot = new CadRoot();
    /// <summary>
    /// One CadChild per Occurrence element, in document order. Index i matches elements[i], the
    /// list button named "Button" plus i in six digits, and the scene node NameFromId(i + 1).
    /// </summary>
    private ArrayList cadChildren = new ArrayList();
    /// <summary>
    /// Uniform scale applied to the built root object.
    /// </summary>
    private float modelScale = 1f;
    /// <summary>
    /// Documents for the current selection: all of them when nothing is selected, otherwise those
    /// with the selected order number. Its count gates toolbar button 5, and the documents dialog
    /// receives it.
    /// </summary>
    private ArrayList availDocuments = new ArrayList();
    /// <summary>
    /// Every Document entry parsed from documents.xml. It is only filled on the first load, so it
    /// is kept across folder changes.
    /// </summary>
    private ArrayList cadDocuments = new ArrayList();
    private Material diffuseMaterial;
    private Material transparentMaterial;
    private Material selectedMaterial;
    /// <summary>
    /// Per-child scene data (object, renderers, three material sets, bounds, explode offset),
    /// created in ProcessModel.
    /// </summary>
    private ElementInfo[] elements;
    private float maxCameraDistance = 10f;
    /// <summary>
    /// Index into cadChildren and elements; -1 means no child is selected and the root's data is
    /// shown.
    /// </summary>
    private int selectedId = -1;
    /// <summary>
    /// Navigation tree text, one "folder&lt;TAB&gt;name" line per entry, passed to the tree view.
    /// </summary>
    private string navTxt = "";
    private bool[] listStates;
    private bool hasNavigationData = false;
    private GameObject instanced;
    private Bounds modelBounds;
    private Bounds elementBounds;
    /// <summary>
    /// Index last passed to HighLight, -1 for the root. HighLight uses it to restore that element's
    /// materials before highlighting the next one.
    /// </summary>
    private int lastHilight = -1;
    /// <summary>
    /// True for the normal shading mode (menu value 0). False for the transparent mode, where
    /// unselected elements use their transparent materials and the highlighted one is drawn opaque.
    /// </summary>
    private bool renderNormal = true;
    /// <summary>
    /// InitDownload clears this right after requesting documents.xml, so later loads reuse the
    /// documents parsed on the first load.
    /// </summary>
    private bool bFirst = true; // First document loading, mainfolder
    private string fpsInfo;
    /// <summary>
    /// Background image of the last clicked select button. An alpha of 1 marks that row as selected
    /// and 0 as not selected.
    /// </summary>
    private Image prevSelectedImg;
    Button[] selectedBtns;
    GameObject[] listBtns;
    /// <summary>
    /// Per-child flag set when the last search in GLB.searchData matched that child. blinkCount
    /// counts the matches, and Update only calls DoBlink when it is above zero.
    /// </summary>
    bool[] blink;
    int blinkCount = 0;
    public Button tvOK;
    public Button tvCancel;
    public ScrollRect scrollRect;
    public Scrollbar scrollbar;
    public RectTransform rtContent;
    public GameObject theList;
    public Text infoText;
    /// <summary>
    /// Time of the last left button press. Holding the button longer than one second shows fpsInfo.
    /// </summary>
    private float mouseDowntime;
    private int frames = 0;
    private float elapsedTime = 0;
    /// <summary>
    /// Seconds per FPS sample.
    /// </summary>
    private float updateFrequency = 1;
    private string fpsText = "";
    public LayoutHelper layoutHelper;
    /// <summary>
    /// Flipped by ToggleAll; it decides whether every element is hidden or shown.
    /// </summary>
    bool hideAll = false;
    Image[] attachments;
    Image[] overlays;
    Image[] icons;
    //
    // Shopping cart
    //
    public ShoppingCart shoppingCart;
    /// <summary>
    /// Tree path chosen in the navigation view. ChangeNodePath sets it and Navigate consumes it.
    /// </summary>
    private string nodePath = "";
    /// <summary>
    /// Parent object name of the clicked delete button, passed to ShoppingCart.RemoveItem when the
    /// dialog is confirmed.
    /// </summary>
    string removeItemNumber;
    bool inputAllowed = false;
    public TimedMessage timedMessage;
    public Sprite[] listIcons;
    public GameObject goMenu;
    public AttachmentDlg attachmentDlg;
    public SuperTreeView.TreeViewHandler tvScript;
    public MultiTouchCameraEx camScript;
    public GridLayoutGroup glgProperty;
    public GameObject propertyButton;
    public GameObject propertyView;
    /// <summary>
    /// Property rows currently shown. UpdateProperties destroys them before building new ones.
    /// </summary>
    private GameObject[] propertyButtons = new GameObject[0];

    /// <summary>
    /// Resets per-scene state, clears the cache folder, loads global data and localisation, reads
    /// the saved folder paths and picks the render mode from saved preferences.
    /// </summary>
    void Awake()
    {
        // A value of -1 lets the platform use its default frame rate.
        Application.targetFrameRate = -1;
        AllowInput(false);
        frames = 0;
        elapsedTime = 0;
        GLB.buildingModel = false;
        string tempPath = Application.persistentDataPath;
        if (!tempPath.EndsWith("/"))
        {
            tempPath += "/";
        }
        // Cache folder under persistent data, deleted recursively on every scene start. Any
        // failure, such as the folder not existing, is dropped by the empty catch.
        tempPath += "@@@cache@@@/";
        try
        {
            Directory.Delete(tempPath, true);
        }
        catch { }

        GLB.LoadModelData();
        LNG.Init();
        // DetailCamera
        detailCam = GameObject.Find("DetailCamera");
        _description = LNG.Get("BASKET_DESC", "Description");
        _orderNumber = LNG.Get("BASKET_NUM", "Order Number"); 
        _dimension = LNG.Get("BASKET_VOL", "Dimension"); 
        _weight = LNG.Get("BASKET_WGT", "Weight");
        // A missing preference gives "/" as the path.
        path = PlayerPrefs.GetString("Path", "") + "/";
        docPath = PlayerPrefs.GetString("DocumentsPath", "");
        // The folder stack starts with the main folder only, so the main-folder and folder-up
        // buttons stay disabled.
        folders.Add(path);
        // Render mode
        switch (PlayerPrefs.GetInt("ShaderLevel", 2))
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
    /// Listeners are attached here and not in Awake, so ScreenInfo is set up before the first
    /// download starts. The low-memory handler added here is removed in OnDestroy.
    /// </summary>
    void Start ()
    {
        ScreenInfo.Init();
        CalcLayout();
        Camera.main.SendMessage("SetISO");
        InitDownload();
        tvOK.onClick.AddListener(delegate () { OnTvOK(); });
        tvCancel.onClick.AddListener(delegate () { OnTvCancel(); });
        Application.lowMemory += OnLowMemory;
    }

    /// <summary>
    /// Releases the shared material cache through CleanUp when the system reports low memory.
    /// </summary>
    public void OnLowMemory()
    {
        CleanUp();
        Debug.Log("LowMemory at " + Time.time);
    }

    /// <summary>
    /// Per frame: editor-only keys that recompute normals, an FPS sample once per updateFrequency
    /// seconds, the long-press info text, and the blinking of search matches.
    /// </summary>
    void Update()
    {
        if (Application.isEditor == true)
        {
            // Keys 1, 2 and 3 smooth normals with NormalSolver at 30, 60 and 90 degrees. Key 0
            // uses Unity's own RecalculateNormals. Only meshes under this object are affected,
            // which the model is only after ProcessModel reparents it.
            if (Input.GetKeyDown("2") == true)
            {
                MeshFilter[] xmf = gameObject.GetComponentsInChildren<MeshFilter>();
                for (int cnt = 0; cnt < xmf.Length; cnt++)
                {
                    NormalSolver.RecalculateNormals(xmf[cnt].mesh, 60.0f);
                }
            }
            if (Input.GetKeyDown("0") == true)
            {
                MeshFilter[] xmf = gameObject.GetComponentsInChildren<MeshFilter>();
                for (int cnt = 0; cnt < xmf.Length; cnt++)
                {
                    xmf[cnt].mesh.RecalculateNormals();
                }
            }
            if (Input.GetKeyDown("1") == true)
            {
                MeshFilter[] xmf = gameObject.GetComponentsInChildren<MeshFilter>();
                for (int cnt = 0; cnt < xmf.Length; cnt++)
                {
                    NormalSolver.RecalculateNormals(xmf[cnt].mesh, 30.0f);
                }
            }
            if (Input.GetKeyDown("3") == true)
            {
                MeshFilter[] xmf = gameObject.GetComponentsInChildren<MeshFilter>();
                for (int cnt = 0; cnt < xmf.Length; cnt++)
                {
                    NormalSolver.RecalculateNormals(xmf[cnt].mesh, 90.0f);
                }
            }
        }
        frames++;
        elapsedTime += Time.deltaTime;
        // FPS is frames divided by the sample length. With updateFrequency 1 and 58 frames
        // counted, the text reads "58.00". SetInfo then rebuilds fpsInfo so the new value appears.
        if (elapsedTime >= updateFrequency)
        {
            fpsText = "<b>FPS:</b> " + ((frames / updateFrequency).ToString("f2"));
            elapsedTime = 0;
            frames = 0;
            SetInfo();
        }
        if (Input.GetMouseButtonDown(0) == true)
        {
            mouseDowntime = Time.time;
        }
        // The info text shows only while the button is held past one second and clears on every
        // other frame.
        if ((Input.GetMouseButton(0) == true) && (Time.time - mouseDowntime > 1.0f))
        {
            infoText.text = fpsInfo;
        }
        else
        {
            infoText.text = "";
        }
        if (blinkCount > 0)
        {
            DoBlink();
        }
    }

    void CalcLayout()
    {
        // Wires OnToolbarClick to every toolbar button except the last two. RemoveAllListeners
        // prevents duplicate handlers if this runs again. btn is declared inside the loop, so each
        // delegate captures its own button.
        for (int cnt = 0; cnt < toolbarButtons.Length - 2; cnt++)
        {
            Button btn = toolbarButtons[cnt];
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(delegate() { OnToolbarClick(btn); });
        }
    }

    /// <summary>
    /// Rebuilds the property panel from the user-defined properties of the root (selectedId -1) or
    /// of the selected child, after destroying the previous rows.
    /// </summary>
    void UpdateProperties()
    {
        int cnt = 0;
        for (cnt = 0; cnt < propertyButtons.Length; cnt++)
        {
            Destroy(propertyButtons[cnt]);
        }
        Dictionary<string, string> map;
        if (selectedId == -1)
        {
            map = cadRoot.userDefined;
        }
        else
        {
            // A selected index must point into cadChildren, which ProcessModel sizes together with
            // the list buttons.
            map = (cadChildren[selectedId] as CadChild).userDefined;
        }
        propertyButtons = new GameObject[map.Count];
        cnt = 0;
        foreach (KeyValuePair<string, string> kvp in map)
        {
            GameObject go = Instantiate(propertyButton);
            // Rows are named "Button" plus a six-digit counter. The first Text receives rich text
            // with a bold key and a grey italic value.
            go.name = "Button" + cnt.ToString("d6");
            Text[] x = go.GetComponentsInChildren<Text>();
            x[0].text = "<b>" + kvp.Key + ": </b><i><color=grey>" + kvp.Value + "</color></i>";
            x[0].fontSize = ScreenInfo.GetFontSize();
            go.transform.SetParent(glgProperty.transform);
            propertyButtons[cnt] = go;
            cnt++;
        }
    }

    /// <summary>
    /// Starts a model load. It resets the rotation and the detail view, stops pending downloads and
    /// queues the requests, each with the callback name the download manager will invoke.
    /// </summary>
    void InitDownload()
    {
        //
        // Clear info panel
        //
        BasicRotation.rotation = Quaternion.identity;
        if (detailCam)
        {
            detailCam.SendMessage("Delete");
            detailCam.SendMessage("SetVisible", false);
        }
        //
        // STOP
        //
        GLB.buildingModel = true;
        Application.targetFrameRate = -1;
        downloadManager.StopDownload();
        // For model version "3" the info XML is stored inside the model buffer, so no info.xml is
        // requested and ProcessModel calls InfoFromGZ instead.
        if (GLB.modelData.modelVersion != "3")
        {
            // info.xml
            downloadManager.DownloadFile(gameObject, "InfoDownloaded", path + "info.xml", true);
        }
        // 000.gz
        downloadManager.DownloadFile(gameObject, "ModelDownloaded", path + modelFileName, true);
        // documents.xml
        if (bFirst && (GLB.modelData.modelVersion != "3"))
        {
            // documents.xml is resolved against docPath, not against the model folder.
            string tempPath = GLB.CombinePath(docPath, "documents.xml");
            downloadManager.DownloadFile(gameObject, "AttachmentsDownloaded", tempPath, true);
            bFirst = false;
        }
        // Each new load starts in the normal shading mode.
        renderNormal = true;
    }

    /// <summary>
    /// Parses the info XML into cadRoot, cadChildren, the global list of user-defined property
    /// names and the navigation text. All of these are reset first. checkVersion is true only at
    /// top level (folders.Count == 1); it clears navTxt and reads FoldersAndNames, so deeper
    /// folders keep the navigation text from the top-level load.
    /// </summary>
    void LoadXML(string txt, bool hasBOM, bool checkVersion)
    {
        UserDefinedProperties.items.Clear();
        cadRoot = new CadRoot();
        cadChildren = new ArrayList();
        modelScale = 1f;
        if (checkVersion) navTxt = "";
        if (txt.Length > 0)
        {
            // Check files BOM
            string atr;
            string cont;
            string units;
            string tempTxt;
            // When the bytes start with a UTF-8 BOM, the first character of the decoded text is
            // dropped before parsing.
            if (hasBOM == true)
            {
                tempTxt = txt.Substring(1, txt.Length - 1);
            }
            else
            {
                tempTxt = txt;
            }
            XDocument xSetup = XDocument.Parse(tempTxt);
            if (xSetup != null)
            {
                XElement xRoot = xSetup.Root;
                if (xRoot != null)
                {
                    // The root's DisplayName attribute is required. If it is missing, the Value
                    // access throws, and both callers catch and log the exception.
                    cadRoot.displayName = GLB.UnescapeXml(xRoot.Attribute("DisplayName").Value);
                    cadRoot.isBuyPart = "";
                    if (xRoot.Attribute("IsBuyPart") != null)
                    {
                        cadRoot.isBuyPart = xRoot.Attribute("IsBuyPart").Value;
                    }
                    cadRoot.dataType = "";
                    if (xRoot.Attribute("DataType") != null)
                    {
                        cadRoot.dataType = xRoot.Attribute("DataType").Value;
                    }
                    XAttribute xatr = null;
                    // Direct children handled: Property, RotateTo, Occurrence, FoldersAndNames and
                    // UDPs. Any other element name is ignored.
                    foreach (XElement xNode in xRoot.Elements())
                    {
                        if (xNode.Name == "Property")
                        {
                            cont = GLB.UnescapeXml(xNode.Attribute("DisplayName").Value);
                            atr = GLB.UnescapeXml(xNode.Attribute("Value").Value);
                            xatr = xNode.Attribute("Units");
                            if (xatr != null)
                            {
                                units = xatr.Value;
                            }
                            else
                            {
                                units = "";
                            }
                            // Properties with an empty name or value are skipped. Dimension and
                            // Weight take their units only when a Units attribute is non-empty.
                            if ((cont != "") && (atr != ""))
                            {
                                if (cont == "Description")
                                {
                                    cadRoot.description = atr;
                                }
                                else if (cont == "Order Number")
                                {
                                    cadRoot.orderNumber = atr;
                                }
                                else if (cont == "Dimension")
                                {
                                    cadRoot.dimension = atr;
                                    if (units != "") { cadRoot.dimensionUnit = units; }
                                    cadRoot.dimensionFormated = atr;
                                }
                                else if (cont == "Weight")
                                {
                                    cadRoot.weight = atr;
                                    if (units != "") { cadRoot.weightUnit = units; }
                                    cadRoot.weightFormated = atr;
                                }
                                else if (cont == "")
                                {
                                    try
                                    {
                                        modelScale = float.Parse(atr);
                                    }
                                    catch
                                    {
                                        modelScale = 1f;
                                    }
                                }
                            }
                        }
                        // The rotation negates the values and swaps Y and Z. X=10, Y=20, Z=30
                        // gives Euler(-10, -30, -20). ProcessModel passes BasicRotation.rotation
                        // to BufferToSceneBegin.
                        if (xNode.Name == "RotateTo")
                        {
                            Vector3 v3 = new Vector3();
                            v3.x = -float.Parse(xNode.Attribute("X").Value);
                            v3.y = -float.Parse(xNode.Attribute("Z").Value);
                            v3.z = -float.Parse(xNode.Attribute("Y").Value);
                            BasicRotation.rotation = Quaternion.Euler(v3);
                        }
                        else if (xNode.Name == "Occurrence")
                        {
                            CadChild tempChild = new CadChild();
                            tempChild.displayName = GLB.UnescapeXml(xNode.Attribute("DisplayName").Value);
                            tempChild.dataType = GLB.UnescapeXml(xNode.Attribute("DataType").Value);
                            tempChild.isBuyPart = xNode.Attribute("IsBuyPart").Value;
                            // If there is no display name, provide one!
                            if (tempChild.displayName.Length == 0)
                            {
                                // For example, the third occurrence (Count 2) with an empty name
                                // and DataType "Part" becomes "#2 Part".
                                tempChild.displayName = "#" + cadChildren.Count.ToString() + " " + tempChild.dataType;
                            }
                            try
                            {
                                tempChild.guid = xNode.Attribute("GUID").Value;
                            }
                            catch
                            {
                                tempChild.guid ="";
                            }
                            // A child reads only the four named properties, plus its UDPs, which
                            // go into its own userDefined map.
                            foreach (XElement xNode2 in xNode.Elements())
                            {
                                if (xNode2.Name == "Property")
                                {
                                    cont = GLB.UnescapeXml(xNode2.Attribute("DisplayName").Value);
                                    atr = GLB.UnescapeXml(xNode2.Attribute("Value").Value);
                                    xatr = xNode2.Attribute("Units");
                                    if (xatr != null)
                                    {
                                        units = xNode2.Attribute("Units").Value;
                                    }
                                    else
                                    {
                                        units = "";
                                    }
                                    if ((cont != "") && (atr != ""))
                                    {
                                        if (cont == "Description")
                                        {
                                            tempChild.description = atr;
                                        }
                                        else if (cont == "Order Number")
                                        {
                                            tempChild.orderNumber = atr;
                                        }
                                        else if (cont == "Dimension")
                                        {
                                            tempChild.dimension = atr;
                                            if (units != "") { tempChild.dimensionUnit = units; }
                                        }
                                        else if (cont == "Weight")
                                        {
                                            tempChild.weight = atr;
                                            if (units != "") { tempChild.weightUnit = units; }
                                        }
                                    }
                                }
                                else if (xNode2.Name == "UDPs")
                                {
                                    foreach (XElement xNode3 in xNode2.Elements())
                                    {
                                        if (xNode3.Name == "UDP")
                                        {
                                            cont = GLB.UnescapeXml(xNode3.Attribute("DisplayName").Value);
                                            atr = GLB.UnescapeXml(xNode3.Attribute("Value").Value);
                                            if (cont != "")
                                            {
                                                // UserDefinedProperties.items keeps each property
                                                // name once, in first-seen order; ProcessModel
                                                // appends these names to the search menu.
                                                // Dictionary.Add throws on a name repeated within
                                                // one occurrence, which ends the parse in the
                                                // caller's catch.
                                                if (!UserDefinedProperties.items.Contains(cont))
                                                {
                                                    UserDefinedProperties.items.Add(cont);
                                                }
                                                tempChild.userDefined.Add(cont, atr);
                                            }
                                        }
                                    }
                                }
                            }
                            cadChildren.Add(tempChild);
                        }
                        else if (xNode.Name == "FoldersAndNames")
                        {
                            // Backslashes become slashes. Folder "a\b" with DisplayName "Pump"
                            // adds the line "a/b<TAB>Pump<CR><LF>".
                            if (checkVersion == true)
                            {
                                cont = GLB.UnescapeXml(xNode.Attribute("DisplayName").Value);
                                atr = xNode.Attribute("Folder").Value;
                                atr = atr.Replace("\\", "/");
                                if ((cont != "") && (atr != ""))
                                {
                                    navTxt = navTxt + atr + "\t" + cont + "\r\n";
                                }
                            }
                        }
                        else if (xNode.Name == "UDPs")
                        {
                            foreach (XElement xNode3 in xNode.Elements())
                            {
                                if (xNode3.Name == "UDP")
                                {
                                    cont = GLB.UnescapeXml(xNode3.Attribute("DisplayName").Value);
                                    atr = GLB.UnescapeXml(xNode3.Attribute("Value").Value);
                                    if (cont != "")
                                    {
                                        if (!UserDefinedProperties.items.Contains(cont))
                                        {
                                            UserDefinedProperties.items.Add(cont);
                                        }
                                        cadRoot.userDefined.Add(cont, atr);
                                    }
                                }
                            }
                        }
                    }
                }
                // hasNavigationData gates toolbar button 3. The tree view is given navTxt on every
                // parse, including the text kept from the top-level load.
                hasNavigationData = (navTxt.Length > 0);
                tvScript.SetSuperData(navTxt);
            }
        }
        else
        {
            Debug.Log("Missing XML file!");
        }
    }

    /// <summary>
    /// Parses documents.xml into cadDocuments, then makes every document available and refreshes
    /// the toolbar. A parse failure returns with the list already cleared.
    /// </summary>
    void LoadDocXML(WebData wd)
    {
        cadDocuments.Clear();
        string tempTxt;
        if (ContainsBOM(wd.bytes) == true)
        {
            tempTxt = wd.text.Substring(1, wd.text.Length - 1);
        }
        else
        {
            tempTxt = wd.text;
        }

        string drawingFile;
        string orderNumber;
        XDocument xSetup = null;
        try
        {
            xSetup = XDocument.Parse(tempTxt); 
        }
        catch
        {
            return;
        }

        if (xSetup != null)
        {
            XElement xRoot = xSetup.Root;
            if (xRoot != null)
            {
                // Descendants() visits every depth, so Document elements nested anywhere are
                // found. The CadDocument made on each pass is only kept for Document nodes.
                foreach (XElement xNode in xRoot.Descendants())
                {
                    CadDocument cd = new CadDocument();
                    if (xNode.Name == "Document")
                    {
                        // A missing attribute throws on Value, and the catch turns it into "". An
                        // entry is kept only when both DrawingFile and OrderNumber are non-empty.
                        try
                        {
                            if (xNode.Attribute("DrawingFile").Value != null)
                            {
                                drawingFile = xNode.Attribute("DrawingFile").Value;
                            }
                            else
                            {
                                drawingFile = "";
                            }
                        }
                        catch
                        {
                            drawingFile = "";
                        }
                        try
                        {
                            if (xNode.Attribute("OrderNumber").Value != null)
                            {
                                orderNumber = xNode.Attribute("OrderNumber").Value;
                            }
                            else
                            {
                                orderNumber = "";
                            }
                        }
                        catch
                        {
                            orderNumber = "";
                        }

                        if ((drawingFile != "") && (orderNumber != ""))
                        {
                            // A doubled extension is collapsed, so "A1.pdf.pdf" is stored as
                            // "A1.pdf".
                            cd.drawingFile = drawingFile.Replace(".pdf.pdf", ".pdf");
                            cd.orderNumber = orderNumber;
                            cadDocuments.Add(cd);
                        }
                    }
                }
            }
        }
        // All attachment in list
        GetAllDocuments();
        SetToolbarButtons();
    }

    /// <summary>
    /// Constant true; it remains part of every documents-button condition.
    /// </summary>
    private bool PDFAllowed
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// True only when the first three bytes are the UTF-8 BOM EF BB BF; fewer than three bytes give
    /// false.
    /// </summary>
    private bool ContainsBOM(TextAsset ta)
    {
        bool result = false;
        if (ta.bytes.Length >= 3)
        {
            if ((ta.bytes[0] == 0xEF) && (ta.bytes[1] == 0xBB) && (ta.bytes[2] == 0xBF))
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Same BOM test on raw bytes; the download callbacks use this overload.
    /// </summary>
    private bool ContainsBOM(byte[] b)
    {
        bool result = false;
        if (b.Length >= 3)
        {

            if ((b[0] == 0xEF) && (b[1] == 0xBB) && (b[2] == 0xBF))
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Download callback for info.xml. It parses with navigation rebuilding only at top level, and
    /// logs any exception.
    /// </summary>
    public void InfoDownloaded(WebData wd)
    {
        try
        {
            LoadXML(wd.text, ContainsBOM(wd.bytes), (folders.Count == 1));
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    /// <summary>
    /// Model version "3" path: parses the XML carried inside the model buffer, without BOM
    /// handling. ProcessModel calls this after the scene build and before it sizes the per-child
    /// arrays.
    /// </summary>
    public void InfoFromGZ()
    {
        try
        {
            LoadXML(BELVAVAN_bin.fileXML, false, (folders.Count == 1));
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    /// <summary>
    /// Makes every parsed document available and updates the documents button.
    /// </summary>
    void GetAllDocuments()
    {
        availDocuments.Clear();
        if (cadDocuments.Count > 0)
        {
            for (int cnt = 0; cnt < cadDocuments.Count; cnt++)
            {
                CadDocument cd = cadDocuments[cnt] as CadDocument;
                availDocuments.Add(cd);
            }
        }
        toolbarButtons[5].interactable = ((availDocuments.Count > 0) && inputAllowed && PDFAllowed);
    }

    /// <summary>
    /// Keeps only documents with exactly this order number. An empty order number gives an empty
    /// list, which disables button 5.
    /// </summary>
    void GetDocuments(string orderNumber)
    {
        availDocuments.Clear();
        if (cadDocuments.Count > 0)
        {
            if (orderNumber.Length > 0)
            {
                for (int cnt = 0; cnt < cadDocuments.Count; cnt++)
                {
                    CadDocument cd = cadDocuments[cnt] as CadDocument;
                    if (cd.orderNumber == orderNumber)
                    {
                        availDocuments.Add(cd);
                    }
                }
            }
        }
        toolbarButtons[5].interactable = ((availDocuments.Count > 0) && inputAllowed && PDFAllowed);
    }

    #region Model related
    //
    // Model related
    //
    public void ModelDownloaded(WebData wd)
    {
        StartCoroutine(ProcessModel(wd));
    }

    /// <summary>
    /// Detects the buffer format by its leading bytes (gzip 1F 8B, or raw "SPP") and builds the
    /// scene record by record. It then links each child to its node, creates the list UI, marks
    /// search matches, collects statistics, and finally reparents the model and re-enables input.
    /// </summary>
    IEnumerator ProcessModel(WebData wd)
    {
        byte[] b = wd.bytes;
        int tick = Environment.TickCount;
        if (b != null)
        {
            if (b.Length > 0)
            {
                if ((b[0] == 0x1f) && (b[1] == 0x8b))
                {
                    BELVAVAN_bin.SetBufferFromGZ(b);
                    Debug.Log("Uncompress at " + (Environment.TickCount - tick).ToString());
                }
                else if ((b[0] == 'S') && (b[1] == 'P') && (b[2] == 'P'))
                {
                    BELVAVAN_bin.SetBuffer(b);
                }
                BELVAVAN_bin.BufferToSceneBegin(BasicRotation.rotation);
                Debug.Log("Scene begin at " + (Environment.TickCount - tick).ToString());
                char recordTag;
                int ticks = Environment.TickCount;
                // Only mesh-type records ('m' or 'r') check the clock. After more than 200 ms
                // since the last pause, the coroutine recenters the camera, frees cached materials
                // and yields two frames with the spinner visible. A build lasting one second
                // therefore pauses about five times.
                while (BELVAVAN_bin.BufferToSceneIterate(out recordTag) == true)
                {
                    instanced = BELVAVAN_bin.rootGameObject;
                    if (recordTag == 'm' || recordTag == 'r')
                    {
                        if ((Environment.TickCount - ticks) > 200)
                        {
                            ticks = Environment.TickCount;
                            CenterModel(false);
                            CleanUp();
                            yield return new WaitForEndOfFrame();
                            if (!spinner.activeSelf)
                            {
                                spinner.SetActive(true);
                            }
                            yield return new WaitForEndOfFrame();
                        }
                    }
                }
                BELVAVAN_bin.BufferToSceneEnd();
                Debug.Log("Read at " + (Environment.TickCount - tick).ToString());
                // The finished root is tagged "root" and scaled uniformly by modelScale.
                instanced = BELVAVAN_bin.rootGameObject;
                SetToolbarButtons();
                instanced.tag = "root";
                instanced.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f) * modelScale;
                CenterModel(false);
                BELVAVAN_mat.Init();
                // For version "3", cadChildren is only filled at this point, so this call must
                // come before the arrays below are sized from its count.
                if (GLB.modelData.modelVersion == "3")
                {
                    InfoFromGZ();
                }
                // Every per-child array gets the same length, so one index addresses a child's
                // data, element and UI.
                elements = new ElementInfo[cadChildren.Count];
                listStates = new bool[cadChildren.Count];
                selectedBtns = new Button[cadChildren.Count];
                blink = new bool[cadChildren.Count];
                blinkCount = 0;
                listBtns = new GameObject[cadChildren.Count];
                cadRoot.drawCalls = 0;
                cadRoot.verts = 0;
                cadRoot.tris = 0;
                overlays = new Image[cadChildren.Count];
                icons = new Image[cadChildren.Count];
                attachments = new Image[cadChildren.Count];
                for (int cnt = 0; cnt < cadChildren.Count; cnt++)
                {
                    string id = "";
                    try
                    {
                        // Child 0 maps to node "000001". A missing node or a failed lookup is
                        // swallowed so the list button is still created, and elements[cnt] then
                        // stays null or only partly filled.
                        id = NameFromId(cnt + 1);
                        Transform t = instanced.transform.Find(id);
                        InitializeElement(cnt, t.gameObject);
                        listStates[cnt] = true;
                        elements[cnt].bounds = GetBoundingBox(elements[cnt].gameObject.transform);
                        elements[cnt].originalPosition = elements[cnt].gameObject.transform.position;
                        // Offset from the model centre to the element centre; ExplodeModel scales
                        // it to push the part outwards.
                        elements[cnt].explode = elements[cnt].bounds.center - modelBounds.center;
                        // Statistics are keyed by node name. A child without an entry gets zero
                        // counts.
                        try
                        {
                            (cadChildren[cnt] as CadChild).drawCalls = BELVAVAN_bin.statistics[id].meshCount;
                            (cadChildren[cnt] as CadChild).tris = BELVAVAN_bin.statistics[id].triangleCount;
                            (cadChildren[cnt] as CadChild).verts = BELVAVAN_bin.statistics[id].vertexCount;
                        }
                        catch (Exception)
                        {
                            (cadChildren[cnt] as CadChild).drawCalls = 0;
                            (cadChildren[cnt] as CadChild).tris = 0;
                            (cadChildren[cnt] as CadChild).verts = 0;
                        }                        
                    }
                    catch (Exception)
                    {
                    }
                    //
                    // Create Ui
                    //
                    GameObject go = Instantiate(listButton);
                    // The name ends with the six-digit index, which OnToggleClick and
                    // OnSelectClick read back: "Button000012" refers to child 12.
                    go.name = "Button" + cnt.ToString("d6");
                    Button toggle = go.transform.Find("Toggle").gameObject.GetComponent<Button>();
                    Button select = go.transform.Find("Select").gameObject.GetComponent<Button>();
                    Image ovl = toggle.transform.Find("OverlayVisible").gameObject.GetComponent<Image>();
                    Image att = toggle.transform.Find("Attachment").gameObject.GetComponent<Image>();
                    overlays[cnt] = ovl;
                    ovl.enabled = false;
                    attachments[cnt] = att;
                    att.enabled = false;
                    // Does this item have any documents
                    GetDocuments((cadChildren[cnt] as CadChild).orderNumber);
                    att.enabled = ((availDocuments.Count > 0) && PDFAllowed);
                    //
                    // Is it an Assembly???
                    //
                    int imgIdx = 0;
                    if ((cadChildren[cnt] as CadChild).dataType == "Assembly")
                    {
                        imgIdx = 0;
                    }
                    else
                    {
                        imgIdx = 1;
                    }
                    if ((cadChildren[cnt] as CadChild).isBuyPart != "Yes")
                    {
                        imgIdx = imgIdx + 2;
                    }
                    toggle.GetComponent<Image>().overrideSprite = assemblyPartImage[imgIdx];
                    icons[cnt] = toggle.GetComponent<Image>();
                    Text[] txt = go.GetComponentsInChildren<Text>();
                    txt[0].text = (cadChildren[cnt] as CadChild).description;
                    txt[0].fontSize = ScreenInfo.GetFontSize();
                    go.transform.SetParent(glgList.transform);
                    toggle.onClick.AddListener(delegate() { OnToggleClick(toggle); });
                    select.onClick.AddListener(delegate () { OnSelectClick(select); });
                    selectedBtns[cnt] = select;
                    // After a successful search, a child blinks when the searched value appears,
                    // ignoring case, in its description or order number, or in the named
                    // user-defined property for property searches. A child without that property
                    // does not blink.
                    if (GLB.searchData.success == true)
                    {
                        if (GLB.searchData.udpSearch == false)
                        {
                            switch (GLB.searchData.field)
                            {
                                case "Description":
                                    if ((cadChildren[cnt] as CadChild).description.ToLower().Contains(GLB.searchData.value.ToLower()) == true)
                                    {
                                        blink[cnt] = true;
                                        blinkCount++;
                                    }
                                    else
                                    {
                                        blink[cnt] = false;
                                    }
                                    break;
                                case "Order Number":
                                    if ((cadChildren[cnt] as CadChild).orderNumber.ToLower().Contains(GLB.searchData.value.ToLower()) == true)
                                    {
                                        blink[cnt] = true;
                                        blinkCount++;
                                    }
                                    else
                                    {
                                        blink[cnt] = false;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            CadChild tempChild = cadChildren[cnt] as CadChild;
                            if (tempChild.userDefined.ContainsKey(GLB.searchData.field) == true)
                            {
                                if (tempChild.userDefined[GLB.searchData.field].ToLower().Contains(GLB.searchData.value.ToLower()) == true)
                                {
                                    blink[cnt] = true;
                                    blinkCount++;
                                }
                                else
                                {
                                    blink[cnt] = false;
                                }
                            }
                            else
                            {
                                blink[cnt] = false;
                            }
                        }
                    }
                    else
                    {
                        blink[cnt] = false;
                    }
                    listBtns[cnt] = go.gameObject;
                }
                //
                // Content size
                //
                rtContent.sizeDelta = new Vector2(rtContent.sizeDelta.x, selectedBtns.Length * ScreenInfo.GetCtlHeight());
                //
                // Add-up binary loaded
                //
                cadRoot.drawCalls = BELVAVAN_bin.totalMeshes;
                cadRoot.verts = BELVAVAN_bin.totalVerts;
                cadRoot.tris = BELVAVAN_bin.totalTris;
                BELVAVAN_bin.ClearBuffer();
                // Reparenting places the model under this object, where Update's normal keys and
                // the teardown find it.
                instanced.transform.parent = transform;
                // The camera octree is built only when mesh colliders are not used; ExplodeModel
                // rebuilds it after moving parts.
                if (!GLB.useMeshColliders)
                {
                    camScript.BuildOctree(instanced);
                }
                Debug.Log("Parent moved at " + (Environment.TickCount - tick).ToString());
                CleanUp();
                CenterModel(false);
                MapDocuments();
                theList.SetActive(true);
                SetInfo();
                UpdateProperties();
                // Highlight root item
                if (cadRoot != null)
                {
                    // Highlighting -1 restores any previous highlight and writes the root's data
                    // to the status bar.
                    HighLight(-1);
                    modelText.text = cadRoot.description;
                    Canvas.ForceUpdateCanvases();
                }
                GLB.buildingModel = false;
            }
        }
        if (GLB.searchData.success == true)
        {
            menuScaler.SetIndex(1);
        }
        else
        {
            menuScaler.SetIndex(0);
        }

        // The search menu keeps its first two keys and appends each user-defined property name.
        // Two keys plus "Color" and "Material" give four keys.
        if (UserDefinedProperties.items.Count > 0)
        {
            string key1 = searchMenu.menuKeys[0];
            string key2 = searchMenu.menuKeys[1];
            searchMenu.menuKeys = new string[UserDefinedProperties.items.Count + 2];
            searchMenu.menuKeys[0] = key1;
            searchMenu.menuKeys[1] = key2;
            for (int cnt = 0; cnt < UserDefinedProperties.items.Count; cnt++)
            {
                searchMenu.menuKeys[cnt + 2] = UserDefinedProperties.items[cnt];
            }
        }
        // Input is re-enabled and the spinner hidden even when the buffer was null or empty and
        // nothing was built.
        AllowInput(true);
        GetAllDocuments();
        spinner.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Download callback for documents.xml. Non-empty content is parsed and the current selection
    /// cleared; an error only logs a warning.
    /// </summary>
    public void AttachmentsDownloaded(WebData wd)
    {
        string error = wd.error;
        if (String.IsNullOrEmpty(error) == true)
        {
            if (wd.bytes.Length > 0)
            {
                LoadDocXML(wd);
                RemoveSelection();
            }
        }
        else
        {
            Debug.LogWarning("AttachmentsDownloaded(): " + error);
        }
    }

    /// <summary>
    /// Destroys the model and list buttons, drops the selection and starts a new load. Callers set
    /// path and folders before calling.
    /// </summary>
    void RemoveBundleAndLoad()
    {
        if (detailCam)
        {
            detailCam.SendMessage("Delete");
            detailCam.SendMessage("SetVisible", false);
        }
        selectedId = -1;
        Destroy(instanced);
        elements = null;
        listStates = null;
        elements = null;
        for (int cnt = 0; cnt < listBtns.Length; cnt++)
        {
            if (listBtns[cnt] != null)
            {
                Destroy(listBtns[cnt].gameObject);
            }
        }
        CleanUp();
        InitDownload();
    }

    string RemoveLastDataFromPath(string path)
    {
        if (path.EndsWith("/") == true)
        {
            path = path.Substring(0, path.Length - 1);
        }
        path = path.Substring(0, path.Length - 4);
        return path;
    }

    /// <summary>
    /// Frees cached materials in BELVAVAN_mat. It runs during build pauses, after the build, on
    /// teardown and on low memory.
    /// </summary>
    void CleanUp()
    {
        BELVAVAN_mat.CleanUp();
    }

    CadDocument AttachmentAvail(string orderNumber)
    {
        if (cadDocuments.Count > 0)
        {
            for (int cnt = 0; cnt < cadDocuments.Count; cnt++)
            {
                CadDocument cd = (CadDocument)cadDocuments[cnt];
                if (cd.orderNumber == orderNumber)
                {
                    return cd;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// True when any document has exactly this order number.
    /// </summary>
    bool FindDocument(string orderNumber)
    {
        if (cadDocuments.Count > 0)
        {
            for (int cnt = 0; cnt < cadDocuments.Count; cnt++)
            {
                CadDocument cd = (CadDocument)cadDocuments[cnt];
                if (cd.orderNumber == orderNumber)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Zero-pads to six digits and adds a slash: 7 gives "000007/". Larger ids keep only the last
    /// six digits, so 1234567 gives "234567/". This is the subfolder used to descend into an
    /// assembly.
    /// </summary>
    string PathFromId(int id)
    {
        string tempTxt = "00000" + id.ToString();
        return tempTxt.Substring(tempTxt.Length - 6, 6) + "/";
    }

    /// <summary>
    /// Same padding without the slash: 1 gives "000001", the scene node name of child 0.
    /// </summary>
    string NameFromId(int id)
    {
        string tempTxt = "00000" + id.ToString();
        return tempTxt.Substring(tempTxt.Length - 6, 6);
    }

    /// <summary>
    /// Collects the element's renderers and, for each one, three materials from the BELVAVAN_mat
    /// cache, keyed by a prefix plus a hex colour. An opaque original uses "O" plus RGB; one with
    /// alpha below 1 uses "T" plus RGBA. The transparent copy has alpha 0.25 and a "T" key, and the
    /// greenish copy has a "G" key. Equal colours share one cached material.
    /// </summary>
    void InitializeElement(int id, GameObject go)
    {
        string name = "";
        elements[id] = new ElementInfo();
        elements[id].gameObject = go;
        elements[id].renderers = go.GetComponentsInChildren<MeshRenderer>();
        elements[id].materials = new MaterialInfo[elements[id].renderers.Length];
        for (int subId = 0; subId < elements[id].renderers.Length; subId++)
        {
            elements[id].materials[subId] = new MaterialInfo();
            Material m = elements[id].renderers[subId].material;
            Color normalColor = m.color;
            if (normalColor.a < 1f)
            {
                name = "T" + ColorUtility.ToHtmlStringRGBA(normalColor);
            }
            else
            {
                name = "O" + ColorUtility.ToHtmlStringRGB(normalColor);
            }
            elements[id].materials[subId].materialORG = BELVAVAN_mat.GetMaterial(name, normalColor);
            Color transparentColor = new Color(normalColor.r, normalColor.g, normalColor.b, 0.25f);
            name = "T" + ColorUtility.ToHtmlStringRGBA(transparentColor);
            elements[id].materials[subId].materialTransparent = BELVAVAN_mat.GetMaterial(name, transparentColor);
            Color greenishColor = CalculateGreenish(normalColor);
            name = "G" + ColorUtility.ToHtmlStringRGB(greenishColor);
            elements[id].materials[subId].materialGreenish = BELVAVAN_mat.GetMaterial(name, greenishColor);
        }
    }

    /// <summary>
    /// Greenish tint: the channel average, at least 0.25, becomes green, and red and blue get a
    /// quarter of it. Black gives (0.0625, 0.25, 0.0625). Pure red averages 0.333 and gives (0.083,
    /// 0.333, 0.083). Alpha is kept.
    /// </summary>
    Color CalculateGreenish(Color color)
    {
        float avarage = (color.r + color.g + color.b) / 3.0f;
        if (avarage < 0.25f)
        {
            avarage = 0.25f;
        }
        return new Color(avarage / 4, avarage, avarage / 4, color.a);
    }

    /// <summary>
    /// Frames the whole model. Distance is the largest extent, divided by the aspect ratio when the
    /// model is wider or deeper than it is tall, plus the distance of the bounds centre from the
    /// origin. Size (4, 2, 1) centred at (0, 0, 3) with aspect 2 gives 4 / 2 + 3 = 5. Errors are
    /// logged, not thrown.
    /// </summary>
    void CenterModel(bool setRotation)
    {
        try
        {
            if (instanced != null)
            {
                //
                // Get bounding box for everything
                //
                modelBounds = GetBoundingBox(instanced.transform);
                bb.transform.position = modelBounds.center;
                bb.transform.localScale = modelBounds.size;
                bb.transform.localRotation = Quaternion.identity;
                Camera.main.transform.LookAt(bb.transform.position);
                float distance = 10.0f;
                float origoDistance = Vector3.Distance(new Vector3(0, 0, 0), bb.transform.position);
                float aspect = Camera.main.pixelWidth / (float)Camera.main.pixelHeight;
                float maxScale = Mathf.Max(modelBounds.size.x, modelBounds.size.y);
                maxScale = Mathf.Max(maxScale, modelBounds.size.z);
                if ((modelBounds.size.x > modelBounds.size.y) || (modelBounds.size.z > modelBounds.size.y))
                {
                    distance = (maxScale / aspect) + origoDistance;
                    Camera.main.SendMessage("CamDistance", distance);
                }
                else
                {
                    distance = maxScale + origoDistance;
                    Camera.main.SendMessage("CamDistance", distance);
                }
                if (distance > maxCameraDistance)
                {
                    maxCameraDistance = distance;
                }
                if (setRotation == true)
                {
                    Camera.main.SendMessage("SetISO");
                }
                Camera.main.SendMessage("SetDistanceMinMax");
            }
        }
        catch (Exception ex)
        {
            Debug.Log("ERROR: CenterModel=> " + ex.Message);
        }
    }

    private void SetStatic(Transform parent)
    {
        parent.gameObject.isStatic = true;
        foreach (Transform child in parent)
        {
            SetStatic(child);
        }
    }

    /// <summary>
    /// Union of the world-space bounds of every MeshRenderer below t. The first renderer seeds the
    /// box. With no renderers, a zero-size box at the origin is returned.
    /// </summary>
    Bounds GetBoundingBox(Transform t)
    {
        Bounds inBounds = new Bounds();
        Bounds outBounds = new Bounds();
        bool hasBounds = false;
        foreach (MeshRenderer renderer in t.GetComponentsInChildren<MeshRenderer>())
        {
            inBounds = renderer.bounds;
            if (hasBounds == true)
            {
                outBounds.Encapsulate(inBounds.min);
                outBounds.Encapsulate(inBounds.max);
            }
            else
            {
                outBounds.min = new Vector3(inBounds.min.x, inBounds.min.y, inBounds.min.z);
                outBounds.max = new Vector3(inBounds.max.x, inBounds.max.y, inBounds.max.z);
                hasBounds = true;
            }
        }
        return outBounds;
    }

    void CreateMeshBoundingBox(Transform t)
    {
        Bounds inBounds = new Bounds();
        foreach (MeshFilter mf in t.GetComponentsInChildren<MeshFilter>())
        {
            inBounds = mf.mesh.bounds;
            BoxCollider bc = mf.gameObject.AddComponent<BoxCollider>();
            bc.center = inBounds.center;
            bc.size = inBounds.size;
        }
    }

    /// <summary>
    /// Frames the selected element, or the whole model when nothing is selected. The element's
    /// largest extent becomes the camera's minimum distance. The element box is stored in
    /// modelBounds.
    /// </summary>
    void CenterElement()
    {
        if (selectedId == -1)
        {
            CenterModel(false);
            return;
        }
        modelBounds = GetBoundingBox(elements[selectedId].gameObject.transform);
        bb.transform.position = modelBounds.center;
        bb.transform.localScale = modelBounds.size;
        bb.transform.localRotation = Quaternion.identity;
        Camera.main.transform.LookAt(bb.transform.position);
        float maxScale = Mathf.Max(modelBounds.size.x, modelBounds.size.y);
        maxScale = Mathf.Max(maxScale, modelBounds.size.z);
        Camera.main.SendMessage("SetDistanceMin", maxScale);
    }

    /// <summary>
    /// Sets hasDocuments on the root and on each child by order-number lookup. It does nothing when
    /// no documents were parsed.
    /// </summary>
    void MapDocuments()
    {
        if (cadDocuments.Count > 0)
        {
            if (cadRoot != null)
            {
                cadRoot.hasDocuments = FindDocument(cadRoot.orderNumber);
            }
            if (cadChildren != null)
            {
                for (int cnt = 0; cnt < cadChildren.Count; cnt++)
                {
                    (cadChildren[cnt] as CadChild).hasDocuments = FindDocument((cadChildren[cnt] as CadChild).orderNumber);
                }
            }
        }
    }

    /// <summary>
    /// Outside FLAT mode, the highlight is an OutlinedObject component added to the element. In
    /// FLAT mode every renderer switches to its greenish material instead.
    /// </summary>
    void SetGreenish(int id)
    {
        if (GLB.renderMode != GLB.BELVAVAN_RenderMode.FLAT)
        {
            elements[id].gameObject.AddComponent<OutlinedObject>();
        }
        else
        {
            GreenishForAll(id);
        }
    }

    void GreenishForAll(int id)
    {
        MeshRenderer[] mra = elements[id].renderers;
        MaterialInfo[] mia = elements[id].materials;
        for (int cnt = 0; cnt < mra.Length; cnt++)
        {
            mra[cnt].sharedMaterial = mia[cnt].materialGreenish;
            // Highlighted renderers move to layer 11; SetOpaque and SetTransparent put them back
            // on layer 0.
            mra[cnt].gameObject.layer = 11;
        }
    }

    /// <summary>
    /// Removes any outline and restores the original materials on layer 0. Errors, such as a null
    /// element, are swallowed.
    /// </summary>
    void SetOpaque(int id)
    {
        try
        {
            OutlinedObject tempObj = elements[id].gameObject.GetComponent<OutlinedObject>();
            if (tempObj != null)
            {
                Destroy(tempObj);
            }
            MeshRenderer[] mra = elements[id].renderers;
            MaterialInfo[] mia = elements[id].materials;
            for (int cnt = 0; cnt < mra.Length; cnt++)
            {
                mra[cnt].sharedMaterial = mia[cnt].materialORG;
                mra[cnt].gameObject.layer = 0;
            }
        }
        catch
        {

        }
    }

    void SetSelection(int id)
    {
        MeshRenderer[] mra = elements[id].renderers;
        MaterialInfo[] mia = elements[id].materials;
        for (int cnt = 0; cnt < mra.Length; cnt++)
        {
            mra[cnt].sharedMaterial = mia[cnt].materialTransparent;
            mra[cnt].gameObject.layer = 11;
        }
    }

    /// <summary>
    /// Base look of an unselected element in transparent mode.
    /// </summary>
    void SetTransparent(int id)
    {
        MeshRenderer[] mra = elements[id].renderers;
        MaterialInfo[] mia = elements[id].materials;
        for (int cnt = 0; cnt < mra.Length; cnt++)
        {
            mra[cnt].sharedMaterial = mia[cnt].materialTransparent;
            mra[cnt].gameObject.layer = 0;
        }
    }

    /// <summary>
    /// Restores the previous highlight in the current mode's base look. The tip is shown at the
    /// element's screen position only when the id changes. In normal mode the new element becomes
    /// greenish or outlined; in transparent mode it is drawn opaque so it stands out. The status
    /// bar then shows localised description, order number, dimension and weight, for example
    /// "Description: Pump, Order Number: 12, Dimension: 10mm, Weight: 2kg".
    /// </summary>
    void HighLight(int id)
    {
        if (lastHilight != -1)
        {
            if (renderNormal == true)
            {
                SetOpaque(lastHilight);
            }
            else
            {
                SetTransparent(lastHilight);
            }
        }
        if (id != lastHilight)
        {
            if (id != -1)
            {
                try
                {
                    elementBounds = GetBoundingBox(elements[id].gameObject.transform);
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(elementBounds.center);
                    visualTip.ShowTipAt(screenPos);
                }
                catch
                {
                }
            }
        }
        lastHilight = id;
        if (id != -1)
        {
            if (renderNormal == true)
            {
                SetGreenish(id);
            }
            else
            {
                SetOpaque(id);
            }
            CadChild tempChild = cadChildren[id] as CadChild;
            sbText.text = _description + ": " + tempChild.description + ", " + _orderNumber + ": " + tempChild.orderNumber + ", " + _dimension + ": " + tempChild.dimension + tempChild.dimensionUnit +  ", " + _weight + ": " + tempChild.weight + tempChild.weightUnit;
        }
        else
        {
            sbText.text = _description + ": " + cadRoot.description + ", " + _orderNumber + ": " + cadRoot.orderNumber + ", " + _dimension + ": " + cadRoot.dimension + cadRoot.dimensionUnit + ", " + _weight + ": " + cadRoot.weight + cadRoot.weightUnit;
        }
    }

    /// <summary>
    /// Resets the selected element's renderers to layer 0; materials are left as they are.
    /// </summary>
    void UnSelect()
    {
        if (selectedId != -1)
        {
            foreach (MeshRenderer mr in elements[selectedId].renderers)
            {
                mr.gameObject.layer = 0;
            }
        }
    }

    /// <summary>
    /// Restores the selected element's base look, clears selectedId and the row highlight, and
    /// clears the detail view. SetInfo runs before selectedId is reset, so the info text still
    /// reflects the old selection until the next FPS sample.
    /// </summary>
    void RemoveSelection()
    {
        try
        {
            SetInfo();
            if (elements != null)
            {
                if (selectedId != -1)
                {
                    if (renderNormal == true)
                    {
                        SetOpaque(selectedId);
                    }
                    else
                    {
                        SetTransparent(selectedId);
                    }
                }
                UnSelect();
                selectedId = -1;
                if (prevSelectedImg != null)
                {
                    Color c = prevSelectedImg.color;
                    c.a = 0;
                    prevSelectedImg.color = c;
                }
            }
            if (detailCam)
            {
                detailCam.SendMessage("Delete");
            }
        }
        catch (Exception ex)
        {
            Debug.Log("RemoveSelection: " + ex.Message);
        }
    }

    /// <summary>
    /// Selects the element whose root object is t.
    /// </summary>
    void ChangeSelectionExternal(Transform t)
    {
        ChangeSelection(t, true);
    }

    /// <summary>
    /// Finds the element whose root object is t and clicks its select button, then scrolls the list
    /// to it. With 10 elements and index 3, the scrollbar value is 1 - 0.1 * 3 = 0.7. If no element
    /// matches, findId stays -1 and is still stored in selectedId.
    /// </summary>
    void ChangeSelection(Transform t, bool externalCall)
    {
        try
        {
            UnSelect();
            if (elements != null)
            {
                int cnt;
                int findId = -1;
                for (cnt = 0; cnt < elements.Length; cnt++)
                {
                    if (elements[cnt].gameObject.GetInstanceID() == t.gameObject.GetInstanceID())
                    {
                        findId = cnt;
                        OnSelectClick(selectedBtns[cnt]);
                        break;
                    }
                }
                //
                // Update scrollbar
                //
                try
                {
                    selectedId = findId;
                    scrollbar.value = 1f - (1f / elements.Length) * selectedId;
                }
                catch
                {
                    // no need to report this error
                }
            }
        } catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }
    #endregion

    #region Info update
    //
    // Info update
    //
    void SetInfo()
    {
        // Builds the long-press info text. For the root it shows totals followed by the loader's
        // shared or reference counts in parentheses; for a selected child it shows only that
        // child's counts. The latest FPS text is appended.
        if (selectedId == -1)
        {
            fpsInfo = "<b>VERSION:</b> " + Build.GetVersionFull() + "\n<b>GPU:</b> " + ScreenInfo.GetDeviceName() + " " + Camera.main.pixelWidth + "x" + Camera.main.pixelHeight + "\n<b>CPU:</b> " + SystemInfo.processorType + "(" + SystemInfo.processorCount + ") " + SystemInfo.processorFrequency + "Hz" +
                "\n<b>DRAWCALLS:</b> " + cadRoot.drawCalls.ToString() + " (" + BELVAVAN_bin.sharedCount + ")" +
                "\n<b>VERTS:</b> " + GLB.GetMemStr(cadRoot.verts) + " (" + GLB.GetMemStr(BELVAVAN_bin.referenceVerts) + ")" +
                "\n<b>TRIS:</b> " + GLB.GetMemStr(cadRoot.tris) + " (" + GLB.GetMemStr(BELVAVAN_bin.referenceTris) + ")" +
                "\n" + fpsText;
        }
        else
        {
            CadChild tempChild = cadChildren[selectedId] as CadChild;
            // FPS
            fpsInfo = "<b>VERSION:</b> " + Build.GetVersionFull() + "\n<b>GPU:</b> " + ScreenInfo.GetDeviceName() + " " + Camera.main.pixelWidth + "x" + Camera.main.pixelHeight + "\n<b>CPU:</b> " + SystemInfo.processorType + "(" + SystemInfo.processorCount + ") " + SystemInfo.processorFrequency + "Hz" +
                "\n<b>DRAWCALLS:</b> " + tempChild.drawCalls.ToString() +
                "\n<b>VERTS:</b> " + GLB.GetMemStr(tempChild.verts) +
                "\n<b>TRIS:</b> " + GLB.GetMemStr(tempChild.tris) +
                "\n" + fpsText;
        }
    }
    #endregion

    #region Shader manager
    //
    // Shader manager
    //
    void ToggleShader()
    {
        for (int cnt = 0; cnt < elements.Length; cnt++)
        {
            if (renderNormal == true)
            {
                SetOpaque(cnt);
            }
            else
            {
                SetTransparent(cnt);
            }
        }
        if (selectedId != -1)
        {
            HighLight(selectedId);
        }
    }
    #endregion

    #region Event handlers
    //
    // Event handlers
    //
    void DoBlink()
    {
        Color c = Color.white;
        for (int cnt = 0; cnt < blink.Length; cnt++)
        {
            if (blink[cnt])
            {
                if (icons[cnt] != null)
                {
                    c = Color.Lerp(Color.white, Color.black, Mathf.PingPong(Time.time, 0.5f));
                    icons[cnt].color = c;
                }
            }
        }
    }

    /// <summary>
    /// Hides or shows every element and sets every row's hidden overlay to match, whatever the
    /// rows' individual states were.
    /// </summary>
    public void ToggleAll()
    {
        hideAll = !hideAll;
        for (int cnt = 0; cnt < selectedBtns.Length; cnt++)
        {
            overlays[cnt].enabled = hideAll;
            if (hideAll)
            {
                elements[cnt].gameObject.SetActive(false);
            }
            else
            {
                elements[cnt].gameObject.SetActive(true);
            }
        }
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// The enabled overlay means the element is hidden. If the toggled element is the selected one,
    /// clicking its select button again deselects it.
    /// </summary>
    public void OnToggleClick(Button btn)
    {
        string tempTxt = btn.transform.parent.name;
        int id = Convert.ToInt32(tempTxt.Substring(tempTxt.Length - 6, 6));
        Image img = btn.transform.Find("OverlayVisible").gameObject.GetComponent<Image>();
        img.enabled = !img.enabled;
        if (img.enabled == true)
        {
            elements[id].gameObject.SetActive(false);
        }
        else
        {
            elements[id].gameObject.SetActive(true);
        }
        // Now we need to update selection
        if (id == selectedId)
        {
            OnSelectClick(selectedBtns[id]);
        }
    }

    /// <summary>
    /// Clicking the selected row deselects it (alpha 1 to 0, selectedId -1). Clicking another row
    /// clears the previous row's highlight and selects the new one. HighLight runs with the new id
    /// and again with the final selectedId. The second call either restores the old highlight for
    /// -1 or reapplies it without showing the tip again. Documents, toolbar, info and properties
    /// then follow the new selection.
    /// </summary>
    public void OnSelectClick(Button btn)
    {
        string tempTxt = btn.transform.parent.name;
        int id = Convert.ToInt32(tempTxt.Substring(tempTxt.Length - 6, 6));
        // Select previous
        Color c;
        if ((selectedId != -1) && (selectedId != id))
        {
            if (prevSelectedImg != null)
            {
                c = prevSelectedImg.color;
                c.a = 0;
                prevSelectedImg.color = c;
            }
        }
        UnSelect();
        prevSelectedImg = btn.gameObject.GetComponent<Image>();
        c = prevSelectedImg.color;
        if (c.a == 0)
        {
            c.a = 1;
            HighLight(id);
            selectedId = id;
        }
        else
        {
            c.a = 0;
            selectedId = -1;
        }
        prevSelectedImg.color = c;
        HighLight(selectedId);
        if (selectedId == -1)
        {
            GetAllDocuments();
        }
        else
        {
            CadChild tempChild = cadChildren[selectedId] as CadChild;
            GetDocuments(tempChild.orderNumber);
        }
        SetToolbarButtons();
        SetInfo();
        UpdateProperties();
    }
    #endregion

    #region Toolbar
    
    public void OnToolbarClick(Button btn)
    {
        // The case number comes from the last three characters of the button name: "Btn005" gives
        // 5.
        int value = Convert.ToInt32(btn.name.Substring(btn.name.Length - 3, 3));
        switch (value)
        {
            case 0:
                // Returns to the main folder: the stack shrinks to its first entry and the model
                // reloads.
                AllowInput(false);
                SetToolbarButtons();
                path = folders[0].ToString();
                folders.Clear();
                folders.Add(path);
                theList.SetActive(false);
                RemoveBundleAndLoad();
                break;
            case 1:
                // Goes up one level. The button is enabled only when more than one folder is
                // stacked, so an entry always remains to load.
                AllowInput(false);
                SetToolbarButtons();
                folders.RemoveAt(folders.Count - 1);
                path = folders[folders.Count - 1].ToString();
                theList.SetActive(false);
                RemoveBundleAndLoad();
                break;
            case 2:
                // Descends into the selected assembly's subfolder, named by its one-based id:
                // selectedId 4 gives "000005/". The button is enabled only for a selected
                // Assembly.
                AllowInput(false);
                SetToolbarButtons();
                path += PathFromId(selectedId + 1);
                folders.Add(path);
                theList.SetActive(false);
                RemoveBundleAndLoad();
                break;
            case 3:
                // Opens the navigation tree with OK disabled until ChangeNodePath receives a
                // non-empty path.
                ScreenInfo.SetInteractable(tvOK, false);
                ShowCanvasGroup(1);
                break;
            case 4:// Calculator
                break;
            case 5:// Documents
                attachmentDlg.CalculateLayout();
                attachmentDlg.PopulateList(docPath, availDocuments);
                ShowCanvasGroup(5);
                break;
            case 6:// List
                theList.SetActive(!theList.activeSelf);
                if (theList.activeSelf == true)
                {
                    toolbarButtons[6].image.sprite = listIcons[1];
                }
                else
                {
                    toolbarButtons[6].image.sprite = listIcons[0];
                }
                break;
            case 7:// Properties
                propertyView.SetActive(!propertyView.activeSelf);
                break;
            case 8:// Add to cart
                // The button is enabled only with a selection, so tempId is a valid index. The
                // first click deselects, so in normal mode the element is back in its original
                // materials without an outline while the cart takes it. The second click restores
                // the selection. The localised message gets the description in place of {0}.
                int tempId = selectedId;
                OnSelectClick(selectedBtns[tempId]);
                CadChild tempChild = cadChildren[tempId] as CadChild;
                shoppingCart.AddItem(tempChild.displayName, tempChild.orderNumber, tempChild.description, tempChild.dimension, tempChild.weight, elements[tempId]);
                OnSelectClick(selectedBtns[tempId]);
                string s = LNG.Get("GUI_ADDED_TO_BASKET", "");
                s = string.Format(s, tempChild.description);
                timedMessage.Show(s, 3);
                break;
            case 9:// Shopping cart
                ShowCanvasGroup(2);
                break;
            case 11:// Center model
                CenterModel(true);
                break;
            case 12:// Center element
                CenterElement();
                break;
            case 13:// Help
                break;
            case 14:// Tutorial
                break;
            case 15:// Home
                SceneManager.LoadScene(0);
                break;
            case 16:// Full screen
                break;
        }
    }
    #endregion

    /// <summary>
    /// Every toolbar enable condition includes this flag, so it is refreshed right after it
    /// changes.
    /// </summary>
    void AllowInput(bool state)
    {
        inputAllowed = state;
        SetToolbarButtons();
    }

    /// <summary>
    /// Enables toolbar buttons from folder depth, selection, documents, navigation data,
    /// user-defined properties and cart contents. toolbarButtons needs at least 18 entries, and a
    /// selectedId other than -1 must index cadChildren. The cart test lower-cases IsBuyPart.
    /// </summary>
    void SetToolbarButtons()
    {
        //
        // Main folder
        //
        toolbarButtons[0].interactable = ((folders.Count > 1) && inputAllowed);
        //
        // Folder up
        //
        toolbarButtons[1].interactable = ((folders.Count > 1) && inputAllowed);
        //
        // Go down
        //
        toolbarButtons[2].interactable = ((selectedId != -1) && (cadChildren[selectedId] as CadChild).dataType.Equals("Assembly")) && inputAllowed;
        //
        // Navigation (Menu)
        //
        toolbarButtons[3].interactable = (hasNavigationData && inputAllowed);
        //
        // Attachments
        //
        toolbarButtons[5].interactable = ((availDocuments.Count > 0) && inputAllowed && PDFAllowed);
        //
        // List
        //
        toolbarButtons[6].interactable = inputAllowed;
        // The properties view is offered only when at least one user-defined property name was
        // parsed.
        toolbarButtons[7].interactable = (inputAllowed && (UserDefinedProperties.items.Count > 0));
        //
        // shopping cart
        //
        toolbarButtons[8].interactable = ((selectedId != -1) && ((cadChildren[selectedId] as CadChild).isBuyPart.ToLower() == "yes")) && inputAllowed;
        toolbarButtons[9].interactable = ((shoppingCart.items.Count > 0) && inputAllowed);
        //
        // Center model
        //
        toolbarButtons[11].interactable = inputAllowed;
        //
        // Center node
        //
        toolbarButtons[12].interactable = inputAllowed;
        //
        // NormalVectors
        //
        toolbarButtons[14].interactable = false;
        //
        // Home
        //
        toolbarButtons[15].interactable = inputAllowed;
        //
        // Full screen
        //
        toolbarButtons[16].interactable = inputAllowed;
        //
        // Language change
        //
        toolbarButtons[17].interactable = inputAllowed;
    }

    /// <summary>
    /// Shows or hides a single group without touching the others; the message and confirmation
    /// dialogs (groups 3 and 4) open over the current view this way.
    /// </summary>
    void ToggleCanvasGroup(CanvasGroup cg, bool enabled)
    {
        if (enabled)
        {
            cg.alpha = 1;
            cg.interactable = true;
            cg.blocksRaycasts = true;
        } else
        {
            cg.alpha = 0;
            cg.interactable = false;
            cg.blocksRaycasts = false;
        }
    }

    /// <summary>
    /// Shows one group exclusively. Camera control is enabled only for group 0, the main view; the
    /// tree (1), cart (2) and documents (5) block it.
    /// </summary>
    void ShowCanvasGroup(int idx)
    {
        //
        // Hide all - > show selected
        //
        for (int cnt = 0; cnt < canvasGroups.Length; cnt++)
        {
            canvasGroups[cnt].alpha = 0;
            canvasGroups[cnt].interactable = false;
            canvasGroups[cnt].blocksRaycasts = false;
        }
        canvasGroups[idx].alpha = 1;
        canvasGroups[idx].interactable = true;
        canvasGroups[idx].blocksRaycasts = true;
        currentGroup = idx;
        camScript.enabled = (idx == 0) ? true : false;
    }

    private int currentGroup = -1;
    
    /// <summary>
    /// Value 0 selects normal shading; any other value selects transparent mode. The selection is
    /// saved, cleared and re-applied through ChangeSelection. Because RemoveSelection cleared the
    /// row highlight, the simulated click selects the element again.
    /// </summary>
    public void MenuChanged(int value)
    {
        renderNormal = (value == 0) ? true : false;
        int tempId = selectedId;
        RemoveSelection();
        ToggleShader();
        if (tempId != -1)
        {
            selectedId = tempId;
            ChangeSelection(elements[selectedId].gameObject.transform, false);
        }
    }

    /// <summary>
    /// Writes into the "Window/Message" text of group 3 and shows it over the current view.
    /// </summary>
    public void ShowMessage(string msg)
    {
        canvasGroups[3].transform.Find("Window/Message").GetComponent<Text>().text = msg;
        ToggleCanvasGroup(canvasGroups[3], true);
    }

    public void MessageOK()
    {
        ToggleCanvasGroup(canvasGroups[3], false);
    }

    /// <summary>
    /// Moves each element from its original position by its offset times twice the value. A value
    /// of 0 restores the layout; 0.5 moves each element by its full offset from the model centre.
    /// The octree is rebuilt so picking follows the moved parts.
    /// </summary>
    public void ExplodeModel(float explosionValue)
    {
        for (int cnt = 0; cnt < elements.Length; cnt++)
        {
            elements[cnt].gameObject.transform.position = elements[cnt].originalPosition + elements[cnt].explode * explosionValue * 2; 
        }
        camScript.BuildOctree(instanced);
    }
    #region TreeView control
    //
    // TreeView control
    //
    void OnDestroy()
    {
        // Removes the static low-memory handler so it no longer points at this destroyed
        // component.
        Application.lowMemory -= OnLowMemory;
    }

    void OnTvOK()
    {
        // The main view is shown before navigating, so camera control is back on when the reload
        // starts.
        ShowCanvasGroup(0);
        Navigate();
    }

    void SelectRoot()
    {
    }

    void OnTvCancel()
    {
        // Cancelling clears the search result and resets the tree view's data and icons.
        GLB.searchData.success = false;
        scriptSearch.GetTreeNodeItemData();
        scriptSearch.ClearIcons();
        ShowCanvasGroup(0);
    }
    #endregion

    public void OnAttachmentClose()
    {
        ShowCanvasGroup(0);
    }

    /// <summary>
    /// Ignored while input is disabled, so tree selections during a load don't change the pending
    /// path.
    /// </summary>
    public void ChangeNodePath(string newPath)
    {
        if (inputAllowed == true)
        {
            nodePath = newPath;
            ScreenInfo.SetInteractable(tvOK, (nodePath != ""));
        }
        else
        {
            Debug.Log("OnSelectionChanged() skipped at " + Time.time);
        }
    }

    /// <summary>
    /// Rebuilds the folder stack from the main folder plus one entry per tree segment, then loads
    /// the last entry. One leading and one trailing slash are removed first. Main "/m/" with
    /// "/a/b/" gives folders "/m/", "/m/a/", "/m/a/b/", so folder-up steps back one segment. An
    /// empty segment would produce "//", which is collapsed to a single slash. An empty path loads
    /// the main folder.
    /// </summary>
    public void Navigate()
    {
        string tempPath = (string)folders[0];
        string newPath = "";
        if (nodePath.StartsWith("/") == true)
        {
            nodePath = nodePath.Substring(1, nodePath.Length - 1);
        }
        if (nodePath.EndsWith("/") == true)
        {
            nodePath = nodePath.Substring(0, nodePath.Length - 1);
        }
        if (nodePath.Length > 0)
        {
            var source = nodePath.Split('/');
            newPath = tempPath;
            folders.Clear();
            folders.Add(newPath);
            for (int i = 0; i < source.Length; i++)
            {
                newPath = newPath + source[i] + "/";
                if (newPath.EndsWith("//") == true)
                {
                    newPath = newPath.Substring(0, newPath.Length - 1);
                }
                folders.Add(newPath);
            }
        }
        else
        {
            folders.Clear();
            folders.Add(tempPath);
            newPath = tempPath;


        }
        path = newPath;
        Input.ResetInputAxes();
        RemoveBundleAndLoad();
    }
    #region Shopping Cart

    /// <summary>
    /// Applies the action chosen when the dialog was opened: 1 removes the single stored item and 2
    /// empties the cart. Both paths then hide the dialog.
    /// </summary>
    public void DialogOk()
    {
        if (okAction == 1)
        {
            shoppingCart.RemoveItem(removeItemNumber);
        }
        else if (okAction == 2)
        {
            shoppingCart.RemoveAll();
        }
        ToggleCanvasGroup(canvasGroups[4], false);
    }

    public void DialogCancel()
    {
        ToggleCanvasGroup(canvasGroups[4], false);
    }

    /// <summary>
    /// The toolbar is refreshed so the cart button reflects the current item count.
    /// </summary>
    public void ShoppingCartClose()
    {
        ShowCanvasGroup(0);
        SetToolbarButtons();
    }

    /// <summary>
    /// Ordering only closes the cart view.
    /// </summary>
    public void ShoppingCartOrder()
    {
        ShoppingCartClose();
    }

    public void ShoppingCartDelete(Button btn)
    {
        // The item is identified by the name of the delete button's parent object.
        removeItemNumber = btn.transform.parent.name;
        okAction = 1;
        ToggleCanvasGroup(canvasGroups[4], true);
    }

    public void ShoppingCartDeleteAll()
    {
        okAction = 2;
        ToggleCanvasGroup(canvasGroups[4], true);
    }
    /// <summary>
    /// Pending confirmation action: 0 none, 1 remove one item, 2 remove all.
    /// </summary>
    int okAction = 0;
    #endregion
}
