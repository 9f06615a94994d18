using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * Lists the documents available for the model or the selected part, one button per document
 * showing its order number and drawing file. A click downloads the document and shows it in
 * the PDF dialog; PDFDlg.OnHide comes back here. The close button calls
 * ModelManager.OnAttachmentClose.
 * */
public class AttachmentDlg : MonoBehaviour
{
    // Title bar at the top, document list in between, close button at the bottom
    public RectTransform rtTitle;
    public Text txtTitle;
    public RectTransform rtScrollView;
    public GridLayoutGroup glgList;
    public RectTransform rtClose;
    public Text txtClose;
    // One row per document: a Button with a Text child
    public GameObject buttonPrefab;
    public PDFDlg pdfDlg;
    public DownloadManagerEx downloadManager;
    private List<GameObject> documentBtns = new List<GameObject>();

    // Resize controls according to display size in pixels
    public void CalculateLayout()
    {
        int fontSize = ScreenInfo.GetFontSize();
        float ctlHeight = ScreenInfo.GetCtlHeight();
        float width = Camera.main.pixelWidth;
        float height = Camera.main.pixelHeight;
        rtTitle.sizeDelta = new Vector2(width, ctlHeight);
        rtTitle.anchoredPosition = new Vector2(0, -ctlHeight / 2);
        txtTitle.fontSize = fontSize;
        txtTitle.text = LNG.Get("GUI_ATTACHMENT", "Available documents");
        rtScrollView.sizeDelta = new Vector2(width, height - 2 * ctlHeight);
        rtScrollView.anchoredPosition = Vector2.zero;
        glgList.cellSize = new Vector2(width, ctlHeight);
        rtClose.sizeDelta = new Vector2(3 * ctlHeight, ctlHeight);
        rtClose.anchoredPosition = new Vector2(0, ctlHeight / 2);
        txtClose.fontSize = fontSize;
        txtClose.text = LNG.Get("GUI_BACK", "Back");
    }

    // One button per CadDocument of documents; docPath is the folder (URL) holding the files
    public void PopulateList(string docPath, ArrayList documents)
    {
        for (int cnt = 0; cnt < documentBtns.Count; cnt++)
        {
            Destroy(documentBtns[cnt]);
        }
        documentBtns.Clear();
        for (int cnt = 0; cnt < documents.Count; cnt++)
        {
            CadDocument cd = documents[cnt] as CadDocument;
            GameObject go = Instantiate(buttonPrefab);
            go.name = "Button" + cnt.ToString("d6");
            Text txt = go.GetComponentInChildren<Text>();
            txt.text = cd.orderNumber + " - " + cd.drawingFile;
            txt.fontSize = ScreenInfo.GetFontSize();
            go.transform.SetParent(glgList.transform);
            string url = GLB.CombinePath(docPath, cd.drawingFile);
            go.GetComponent<Button>().onClick.AddListener(delegate () { OnDocumentClick(url); });
            documentBtns.Add(go);
        }
    }

    // Load the document into the PDF dialog and show it in place of this one
    void OnDocumentClick(string url)
    {
        downloadManager.DownloadFile(pdfDlg.gameObject, "OnPDFDownload", url);
        pdfDlg.ChangeCanvasGroup(pdfDlg.cgOther, false);
        pdfDlg.ChangeCanvasGroup(pdfDlg.cgSelf, true);
    }
}
