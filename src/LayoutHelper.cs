/*
 * Sizes and positions the main screen and tree-view UI once at start from the camera's pixel size
 * and ScreenInfo's control height and font size, then fills in localized captions through LNG.
 * Bars are one control height tall and span the width. The left list width, shared through
 * GLB.listSize, is a third of the width capped at ten control heights. ScreenInfo.Init and
 * LNG.Init run first because every later size and caption depends on them, and ResizeList can
 * later widen the list to fit the model name.
 */
using UnityEngine;
using UnityEngine.UI;

public class LayoutHelper : MonoBehaviour {

	[Header("Main Settings")]
	public RectTransform rtToolbar;
	public RectTransform rtStatusbar;
	public RectTransform rtList;
	public RectTransform rtModelname;
	public Text txtModelname;
	public Text txtStatusbar;
	public GridLayoutGroup glgList;
	public RectTransform rtListContent;
	public RectTransform rtScrollView;
	public RectTransform rtMenu;
	public RectTransform[] rtButtons;
	public Text txtMainmenu;

	[Header("Misc Settings")]
	public Text txtInfo;
	public RectTransform rtInfoPanel;

	[Header("TreeView Settings")]
	public RectTransform rtTvSearchbar;
	public RectTransform rtTvToolbar;
	public RectTransform rtTvScrollView;
	public RectTransform rtTvPrefab;
	public RectTransform rtTvClickButton;
	public RectTransform rtTvSelectImage;
	public RectTransform rtTvExpandButton;
	public RectTransform rtTvExpandButtonImage;
	public RectTransform rtTvIconText;
	public RectTransform rtTvIcon;
	public Text txtTvIconText;
	public SuperTreeView.TreeView superTv;
	public RectTransform rtTvOK;
	public RectTransform rtTvCancel;
	public RectTransform rtTvSearch;
	public RectTransform rtTvHide;
	public RectTransform rtTvShow;
	public Text txtOk;
	public Text txtCancel;
	public Text txtSearch;
	public Text txtHide;
	public Text txtShow;
	public RectTransform rtTvMenu;
	public RectTransform rtSearchInput;
	public Text txtSearchInput;
	public Text txtSearchPrompt;

	[Header("Property View")]
	public RectTransform rtPropertyListScrollView;
	public RectTransform rtPropertyListContent;
	public GridLayoutGroup glgProperty;

	/// <summary>
	/// ctlHeight is the unit for bar heights and button sizes; width and height are camera pixels.
	/// </summary>
	float ctlHeight,width, height;
	int fontSize;

	// Use this for initialization
	void Start () {
		ScreenInfo.Init ();
		LNG.Init ();
		ctlHeight = ScreenInfo.GetCtlHeight();
		fontSize = ScreenInfo.GetFontSize ();
		width = Camera.main.pixelWidth;
		height = Camera.main.pixelHeight;
		rtToolbar.sizeDelta = new Vector2 (width, ctlHeight);
		// Shifted down by half its own height; the status bar is shifted up by the same amount.
		rtToolbar.anchoredPosition = new Vector2 (0,-rtToolbar.sizeDelta.y/2);
		rtStatusbar.sizeDelta = new Vector2 (width, ctlHeight);
		rtStatusbar.anchoredPosition = new Vector2 (0,rtStatusbar.sizeDelta.y / 2);
		txtStatusbar.fontSize = fontSize;
		// For example, width 1920 and ctlHeight 60 give min(640, 600) = 600.
		GLB.listSize = Mathf.Min (width / 3,ctlHeight*10);
		// Fills the height left between the toolbar and the status bar.
		rtList.sizeDelta = new Vector2 (GLB.listSize,height - 2*ctlHeight);
		// A centre at half the width puts the list's left edge on its anchor.
		rtList.anchoredPosition = new Vector2 (GLB.listSize/2 ,0);
		rtModelname.sizeDelta = new Vector2 (GLB.listSize, ctlHeight);
		rtModelname.anchoredPosition = new Vector2 (0,-ctlHeight/2);
		txtModelname.fontSize = fontSize *2;
		// Leaves one control height at the top for the model name row.
		rtScrollView.offsetMax = new Vector2(0,-ctlHeight);
		rtPropertyListScrollView.offsetMax = new Vector2(0,-ctlHeight);
		// The left offset of width minus listSize leaves the property view listSize wide at the
		// right, for example 1920 - 600 = 1320.
		rtPropertyListScrollView.offsetMin = new Vector2(width - GLB.listSize,ctlHeight);
		glgList.cellSize = new Vector2 (GLB.listSize, ctlHeight);
		glgProperty.cellSize = new Vector2 (GLB.listSize, fontSize * 1.5f);
		// Initial content height of ten rows.
		rtListContent.sizeDelta = new Vector2 (GLB.listSize,ctlHeight * 10);
		rtPropertyListContent.sizeDelta = new Vector2 (GLB.listSize,ctlHeight * 10);

		// info

		rtInfoPanel.sizeDelta = new Vector2(width - GLB.listSize,height - 2 * ctlHeight);
		// Fills the area right of the list between the two bars, centred by half its size and
		// pushed below the toolbar.
		rtInfoPanel.anchoredPosition = new Vector2 (-rtInfoPanel.sizeDelta.x / 2,-(rtInfoPanel.sizeDelta.y/2 + ctlHeight));

		// buttons
		float bx = ctlHeight/2;
		// Square buttons sit side by side from the left; with ctlHeight 60 their centres are 30,
		// 90, 150 and so on.
		for (int i = 0; i < rtButtons.Length; i++) {
			rtButtons [i].sizeDelta = new Vector2 (ctlHeight, ctlHeight);
			rtButtons [i].anchoredPosition = new Vector2 (bx,-ctlHeight / 2);
			bx += ctlHeight;
		}
		// Steps back to the last button's centre, where the menu is placed.
		bx -= ctlHeight;
		rtMenu.anchoredPosition = new Vector2 (bx,-ctlHeight / 2);
		rtMenu.sizeDelta = new Vector2 (5 * ctlHeight, ctlHeight);
		txtMainmenu.fontSize = fontSize;
		txtInfo.fontSize = (int)(fontSize * 0.6f);
		txtMainmenu.text = LNG.Get("GUI_MENU", "Main menu ");
		// The last button becomes three control heights wide, and its centre at width - 1.5 ×
		// ctlHeight puts its right edge on the screen edge.
		rtButtons [rtButtons.Length - 1].sizeDelta = new Vector2 (ctlHeight * 3, ctlHeight);
		rtButtons [rtButtons.Length - 1].anchoredPosition = new Vector2 (width - ctlHeight * 1.5f,-ctlHeight / 2);

		// treeview
		rtTvSearchbar.sizeDelta = new Vector2 (width, ctlHeight);
		rtTvSearchbar.anchoredPosition = new Vector2 (0,-rtTvSearchbar.sizeDelta.y/2);
		rtTvToolbar.sizeDelta = new Vector2 (width, ctlHeight);
		rtTvToolbar.anchoredPosition = new Vector2 (0,rtTvToolbar.sizeDelta.y / 2);
		rtTvScrollView.offsetMin = new Vector2(0, ctlHeight);
		rtTvScrollView.offsetMax = new Vector2(0,-ctlHeight);
		rtTvPrefab.sizeDelta = new Vector2(width, ctlHeight);
		rtTvClickButton.sizeDelta = new Vector2(width/2, ctlHeight);
		rtTvSelectImage.sizeDelta = new Vector2(width/2, ctlHeight);
		rtTvExpandButton.sizeDelta = new Vector2(ctlHeight, ctlHeight);
		rtTvExpandButtonImage.sizeDelta = new Vector2(ctlHeight/2, ctlHeight/2);
		rtTvIcon.sizeDelta = new Vector2(ctlHeight, ctlHeight);
		rtTvIconText.sizeDelta = new Vector2(width/2, ctlHeight);
		rtTvIconText.anchoredPosition = new Vector2(ctlHeight, 0);
		txtTvIconText.fontSize = fontSize;
		superTv.ItemIndent = ctlHeight;
		// Tree-view buttons are three control heights wide; px holds each centre, starting at half
		// a button.
		float dx = ctlHeight * 3, px = dx / 2;
		rtTvOK.sizeDelta = new Vector2 (dx,ctlHeight);
		rtTvOK.anchoredPosition = new Vector2 (px,-ctlHeight / 2);
		px += dx;
		rtTvCancel.sizeDelta = new Vector2 (dx,ctlHeight);
		rtTvCancel.anchoredPosition = new Vector2 (px,-ctlHeight / 2);
		px += dx;
		rtTvHide.sizeDelta = new Vector2 (dx,ctlHeight);
		rtTvHide.anchoredPosition = new Vector2 (px,-ctlHeight / 2);
		px += dx;
		rtTvShow.sizeDelta = new Vector2 (dx,ctlHeight);
		rtTvShow.anchoredPosition = new Vector2 (px,-ctlHeight / 2);
		px += dx;
		// Menu width is fixed at eight control heights and centred at half of that.
		px = ctlHeight * 8;
		rtTvMenu.anchoredPosition = new Vector2(px / 2,-ctlHeight/2);
		rtTvMenu.sizeDelta = new Vector2(px, rtTvMenu.sizeDelta.y);
		// With the menu 8 control heights wide, the search input is centred at 8 + 4.8 = 12.8
		// control heights and the search button at 18.8.
		px += rtTvMenu.sizeDelta.x * 1.2f / 2;
		rtSearchInput.sizeDelta = new Vector2(dx * 2, ctlHeight);
		rtSearchInput.anchoredPosition = new Vector2(px, -ctlHeight / 2);
		px += rtSearchInput.sizeDelta.x;
		rtTvSearch.sizeDelta = new Vector2(dx, ctlHeight);
		rtTvSearch.anchoredPosition = new Vector2(px,-ctlHeight / 2);
		txtOk.text = LNG.Get("GUI_LOAD", "Load");
		txtOk.fontSize = fontSize;
		txtCancel.text = LNG.Get("GUI_BACK", "Back");
		txtCancel.fontSize = fontSize;
		txtHide.text = LNG.Get("GUI_HIDE", "Hide");
		txtHide.fontSize = fontSize;
		txtShow.text = LNG.Get("GUI_SHOW", "Show");
		txtShow.fontSize = fontSize;
		txtSearch.text = LNG.Get("GUI_SEARCH", "Search");
		txtSearch.fontSize = fontSize;
		txtSearchInput.fontSize = fontSize;
		txtSearchPrompt.fontSize = fontSize;
		txtSearchPrompt.text = LNG.Get("SEARCH_PROMPT", "Search value");

		// disable the MainMenu Button for single models
		if (GLB.singleModel) {
			rtButtons [rtButtons.Length - 1].gameObject.SetActive (false);
		}
	}

	// this one is called whenever the model name or server versions or build are updated
	public void ResizeList(float width) {
		// Only ever grows the list: a requested width below the current one is ignored.
		if (width < rtList.sizeDelta.x)
			return;
		float w = ScreenInfo.GetTextWidth (txtModelname.font, txtModelname.text);
		// For example, current 600, request 650 and text width 700 give 700.
		if (w > width)
			width = w;
		rtList.sizeDelta = new Vector2 (width,rtList.sizeDelta.y);
		rtList.anchoredPosition = new Vector2 (rtList.sizeDelta.x / 2, 0);
		rtModelname.sizeDelta = new Vector2 (width, rtModelname.sizeDelta.y);
	}
}
