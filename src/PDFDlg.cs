/*
 * Shows a downloaded PDF one page at a time in a scrollable RawImage, with a button bar for
 * previous, next, close, a fit toggle and a zoom slider. OnPDFDownload opens the document from the
 * downloaded bytes and starts the RenderPage coroutine. NextPage and PreviousPage set wantedPage
 * and restart that coroutine. Each render draws the page into a texture twice the page size, then
 * LayoutPage scales it either to fit the screen height or to fit its width times the slider zoom.
 * OnEnable resets the viewer, and OnDisable or OnHide drop the document and free the texture.
 */
using Paroxe.PdfRenderer;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

/**
 * Zeigt ein PDF Dokument im gegebenen Fenster. Ermöglicht setzen des Vergrösserungs und 
 * anzeige einer Seite im Ganzen, sowie blättern.
 * */
public class PDFDlg : MonoBehaviour
{
    // Position and size of control area
    public RectTransform rtWindow;
    public TimedMessage message;
    public RectTransform rtScrollView;
    public RectTransform rtContent;
    public RectTransform rtButtonBar;
    public RectTransform rtPrev;
    public RectTransform rtNext;
    public RectTransform rtBack;
    public RectTransform rtToggle;
    public RectTransform rtToggleBg;
    public RectTransform rtToggleCheck;
    public RectTransform rtLabel;
    public RectTransform rtImage;
    public RectTransform rtSlider;
    // Windows to hide
    public CanvasGroup cgOther;
    public CanvasGroup cgSelf;
    // Buttons
    public Button prevBtn;
    public Button nextBtn;
    public Slider slider;
    public RawImage rawImage;
    public Text txtPrev;
    public Text txtNext;
    public Text txtClose;
    public Text txtToggle;
    public Text txtLabel;
    private float ctlHeight;
    private int fontSize;
    private int width;
    private int height;
    private PDFDocument document;
    private int pageCount;
    private int pageWidth;
    private int pageHeight;
    private int curPage = -1;
    private Texture2D curTex;
    private PDFPage page;
    private Texture2D renderedPageTexture;
    bool entirePage = true;
    float zoom = 1f;
    float scale = 1;
    int wantedPage;

    // Resize controls according to display size in pixels
    public void CalculateLayout()
    {
        // Every size is a multiple of the control height from ScreenInfo. With ctlHeight 60, the
        // bar controls sit at x = 60, 240, 420, 720, 840 and 1020.
        fontSize = ScreenInfo.GetFontSize();
        txtPrev.fontSize = fontSize;
        txtNext.fontSize = fontSize;
        txtClose.fontSize = fontSize;
        txtToggle.fontSize = fontSize;
        txtLabel.fontSize = fontSize;
        ctlHeight = ScreenInfo.GetCtlHeight();
        width = Camera.main.pixelWidth;
        height = Camera.main.pixelHeight;
        // Buttonbar at the bottom
        rtButtonBar.sizeDelta = new Vector2(width, ctlHeight);
        rtButtonBar.anchoredPosition = new Vector2(0, ctlHeight / 2);
        float pos = 1;
        rtPrev.sizeDelta = new Vector2(3 * ctlHeight, ctlHeight);
        rtPrev.anchoredPosition = new Vector2(pos * ctlHeight, -ctlHeight / 2);
        pos += 3;
        rtNext.sizeDelta = new Vector2(3 * ctlHeight, ctlHeight);
        rtNext.anchoredPosition = new Vector2(pos * ctlHeight, -ctlHeight / 2);
        pos += 3;
        rtBack.sizeDelta = new Vector2(3 * ctlHeight, ctlHeight);
        rtBack.anchoredPosition = new Vector2(pos * ctlHeight, -ctlHeight / 2);
        pos += 5;
        rtToggle.sizeDelta = new Vector2(5 * ctlHeight, ctlHeight);
        rtToggle.anchoredPosition = new Vector2(pos * ctlHeight, -ctlHeight / 2);
        pos += 2;
        rtLabel.sizeDelta = new Vector2(2 * ctlHeight, ctlHeight);
        rtLabel.anchoredPosition = new Vector2(pos * ctlHeight, -ctlHeight / 2);
        pos += 3;
        rtSlider.sizeDelta = new Vector2(5 * ctlHeight, ctlHeight);
        rtSlider.anchoredPosition = new Vector2(pos * ctlHeight, -ctlHeight / 2);
        // Scrollview for the document
        rtScrollView.sizeDelta = new Vector2(width, height - ctlHeight);
        rtScrollView.anchoredPosition = new Vector2(0, ctlHeight * 0.5f);
        rtImage.sizeDelta = Vector2.zero;
        rtContent.sizeDelta = Vector2.zero;
        rtToggleBg.sizeDelta = new Vector2(ctlHeight * 0.5f, ctlHeight * 0.5f);
        rtToggleBg.anchoredPosition = new Vector2(0, -ctlHeight * 0.5f);
        rtToggleCheck.sizeDelta = new Vector2(ctlHeight * 0.5f, ctlHeight * 0.5f);
    }

    // Initialization of language, screen info and layout
    void Start()
    {
        // Start is also called from OnPDFDownload, so the language, screen info and layout are
        // refreshed each time a document arrives.
        LNG.Init();
        ScreenInfo.Init();
        CalculateLayout();
    }

    // Zoom entire page to window or 100% into page
    public void ChangeZoom()
    {
        // The slider is shown only in width-fit mode. Going back to the whole-page view sets the
        // zoom and slider back to 1.
        entirePage = !entirePage;
        LayoutPage();
        if (entirePage)
        {
            zoom = 1;
            slider.value = zoom;
        }
        slider.gameObject.SetActive(!entirePage);
    }

    // destroy texture and clear (memory)
    private void ReleaseTexture()
    {
        // Destroys the current page texture at once and forces a garbage collection with
        // finalizers, so memory is freed before the next page texture is allocated.
        DestroyImmediate(curTex);
        Resources.UnloadAsset(curTex);
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }

    // close pdf
    public void OnDisable()
    {
        page = null;
        document = null;
        ReleaseTexture();
    }
    public void OnEnable()
    {
        // Resets the viewer to having no document. Both page buttons stay disabled and greyed
        // until RenderPage enables them.
        document = null;
        pageCount = 0;
        pageWidth = 0;
        pageHeight = 0;
        curTex = null;
        curPage = -1;
        page = null;
        prevBtn.interactable = false;
        nextBtn.interactable = false;
        txtPrev.color = Color.grey;
        txtNext.color = Color.grey;
        txtLabel.text = "";
    }
    // New pdf document is available, initialize viewer, renders asynchronously
    public IEnumerator OnPDFDownload(WebData wd)
    {
        Start();
        slider.gameObject.SetActive(!entirePage);
        // A null error means the download succeeded. Both an error and an unreadable document show
        // the same message for 3 seconds.
        if (wd.error == null)
        {
            document = new PDFDocument(wd.bytes);
            if (document.IsValid)
            {
                pageCount = document.GetPageCount();
                wantedPage = 0;
                StartCoroutine("RenderPage");
                yield return null;
            }
            else
            {
                message.Show(LNG.Get("PDF_ERROR", "Could not load PDF document"), 3.0f);
            }
        }
        else
        {
            message.Show(LNG.Get("PDF_ERROR", "Could not load PDF document"), 3.0f);
        }
    }

    // enable buttons, show new page
    private IEnumerator RenderPage()
    {
        // The buttons follow the requested page. For example, with 5 pages, page 0 disables
        // previous and page 4 disables next.
        prevBtn.interactable = wantedPage > 0 && pageCount > 0;
        nextBtn.interactable = wantedPage < pageCount - 1 && pageCount > 0;
        txtPrev.color = prevBtn.interactable ? Color.white : Color.grey;
        txtNext.color = nextBtn.interactable ? Color.white : Color.grey;
        // A request outside 0 to pageCount-1 keeps the current page and texture.
        if (wantedPage >= 0 && wantedPage < pageCount)
        {
            ReleaseTexture();
            curPage = wantedPage;
            page = document.GetPage(curPage);
            Vector2 asize = page.GetPageSize();
            pageWidth = Mathf.RoundToInt(asize.x);
            pageHeight = Mathf.RoundToInt(asize.y);
            Debug.Log("Page size: " + page.GetPageSize().ToString());
            if (rawImage != null)
            {
                PDFRenderer pr = new PDFRenderer();
                try
                {
                    // Renders at twice the page size for sharper zooming, so a 595x842 page gives
                    // a 1190x1684 texture. If that allocation throws, it falls back to the page's
                    // own size.
                    curTex = new Texture2D(Mathf.RoundToInt(pageWidth * 2), Mathf.RoundToInt(pageHeight * 2), TextureFormat.RGBA32, false);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    curTex = new Texture2D(Mathf.RoundToInt(pageWidth), Mathf.RoundToInt(pageHeight), TextureFormat.RGBA32, false);
                }
                pr.RenderPageToExistingTexture(page, curTex);
                rawImage.texture = curTex;
                LayoutPage();
            }
            // Shows a 1-based page number, such as "1/5" for the first of five pages.
            txtLabel.text = (curPage + 1) + "/" + pageCount;
            yield return null;
        }
    }

    // hide dialog and show scene
    public void OnHide()
    {
        // Hides this dialog, shows the other canvas group again, then releases the document and
        // texture the same way disabling the component does.
        ChangeCanvasGroup(cgSelf, false);
        ChangeCanvasGroup(cgOther, true);
        OnDisable();
    }

    // Change canvas group to activate or deactivate group
    public void ChangeCanvasGroup(CanvasGroup cg, bool value)
    {
        // Visibility, input and raycast blocking are switched together, so a hidden group neither
        // shows nor catches clicks.
        cg.alpha = value ? 1 : 0;
        cg.interactable = value;
        cg.blocksRaycasts = value;
    }

    // next page of pdf document
    public void NextPage()
    {
        // The step is taken from the page currently shown. RenderPage ignores a result outside the
        // document.
        wantedPage = curPage + 1;
        StartCoroutine("RenderPage");
    }

    // previous page of pdf document
    public void PreviousPage()
    {
        wantedPage = curPage - 1;
        StartCoroutine("RenderPage");
    }

    // zoom document
    public void OnZoomChange(float value)
    {
        zoom = value;
        LayoutPage();
    }

    // define scale and size of canvas rendering the document
    private void LayoutPage()
    {
        if (curTex != null)
        {
            if (entirePage)
            {
                // Whole-page mode fits the height above the bar. For example, (1080 - 60) / 842 ≈
                // 1.21, so a 595 wide page becomes about 720 px wide and is centred at x = (1920 -
                // 720) / 2 = 600.
                scale = (Camera.main.pixelHeight - ctlHeight * 1) / (pageHeight * 1f);
            }
            else
            {
                // Width-fit mode scales the page to the screen width, for example 1920 / 595 ≈
                // 3.23, times the slider zoom. The image is placed at the origin so the scroll
                // view can pan it.
                scale = Camera.main.pixelWidth * 1f / (pageWidth * 1f);
            }
            scale *= zoom;
            // The content is given the same size as the image so the scroll range matches the
            // scaled page.
            rtContent.sizeDelta = new Vector2(pageWidth * scale, pageHeight * scale);
            rtImage.sizeDelta = new Vector2(pageWidth * scale, pageHeight * scale);
            if (entirePage)
            {
                rtImage.anchoredPosition = new Vector2((Camera.main.pixelWidth - rtImage.sizeDelta.x) * 0.5f, 0);
            }
            else
            {
                rtImage.anchoredPosition = Vector2.zero;
            }
        }
    }

}
