/*
 * Builds the model viewer in code: the camera, a light, the target object bb and the ModelManager
 * object with its download manager, then one canvas holding six panels (main, tree, cart, message,
 * confirm, documents) plus the PDF dialog and overlays. Every panel except main starts hidden.
 * Parts are created first and kept in locals; the references section then hands them to
 * ModelManager, the camera script, the tree search and handler, the attachment and PDF dialogs,
 * and LayoutHelper. Captions that never change are gathered into two parallel lists of texts and
 * keys, and one LocalizeUI on the canvas receives them at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SuperTreeView;

// Scene 1, the model viewer: the objects that its scene file would hold, built in code.
public static class ModelScene
{
	/// <summary>
	/// Registered as scene 1 by Program.Main.
	/// </summary>
	public static void Build()
	{
		// Prefabs for list rows, property entries, tree items, cart rows and document buttons are
		// all placed under this holder.
		Transform prefabs = SceneKit.PrefabHolder();

		// 3D: camera, light, the bounding box the camera looks at, the model manager
		Camera camera = SceneKit.MainCamera();
		// The camera is set ten units back on z; MultiTouchCameraEx gets bb as its target further
		// down.
		camera.transform.position = new Vector3(0, 0, -10);
		GameObject light = new GameObject("Directional Light");
		light.AddComponent<Light>();
		// bb is shared: it becomes modelManager.bb and also the camera script's cameraTarget.
		GameObject bb = new GameObject("bb");
		GameObject mm = new GameObject("ModelManager");
		ModelManager modelManager = mm.AddComponent<ModelManager>();
		// The download manager shares the ModelManager object, which is also set as its
		// messageReceiver below.
		DownloadManagerEx downloadManager = mm.AddComponent<DownloadManagerEx>();
		new GameObject("CPUSaver").AddComponent<CPUSaver>();

		// The shopping cart's preview: its own camera and the container of the copied parts
		Camera cartCamera = new GameObject("CartCamera").AddComponent<Camera>();
		// Disabled, so Unity does not render it each frame; it is handed to the shopping cart as
		// shoppingCart.cam.
		cartCamera.enabled = false;
		GameObject cartContainer = new GameObject("CartContainer");

		Canvas canvas = SceneKit.Canvas();
		// Here the EventSystem shares the canvas object with the LocalizeUI that collects the
		// fixed captions.
		canvas.gameObject.AddComponent<EventSystem>();
		Transform ui = canvas.transform;
		LocalizeUI localize = canvas.gameObject.AddComponent<LocalizeUI>();
		// Fixed appends to both lists at once, so texts and keys stay matched by index until they
		// are turned into arrays at the end.
		List<Text> fixedTexts = new List<Text>();
		List<string> fixedKeys = new List<string>();

		// ---- 0: main view: toolbar, list, properties, status line, info ----
		CanvasGroup cgMain = SceneKit.Group("Main", ui);
		Transform toolbar = SceneKit.Node("Toolbar", cgMain.transform).transform;
		// Eighteen tools named Tool000 to Tool017; only Tool015 gets an empty caption instead of
		// null, and its Text is later read with Caption as the main menu label.
		Button[] toolbarButtons = new Button[18];
		for (int cnt = 0; cnt < toolbarButtons.Length; cnt++)
		{
			// ModelManager.CalcLayout joins each button to OnToolbarClick itself
			toolbarButtons[cnt] = SceneKit.Button("Tool" + cnt.ToString("d3"), toolbar, cnt == 15 ? "" : null, null);
		}
		// The render mode scaler sits in the toolbar and reports to the ModelManager object;
		// LayoutHelper positions it through rtMenu.
		MenuScaler renderMenu = Scaler("RenderMode", toolbar, mm, new string[] { "RENDERMODE_0", "RENDERMODE_1" });

		GameObject theList = SceneKit.Node("List", cgMain.transform);
		Text modelText = SceneKit.Label("Modelname", theList.transform, "");
		// The model name label carries a DoubleClick component.
		modelText.gameObject.AddComponent<DoubleClick>();
		ScrollRect listScroll = SceneKit.Add<ScrollRect>("ScrollView", theList.transform);
		// Rows go into Content inside Viewport inside the ScrollView; the same grid is passed on
		// below as glgList, rtContent and rtListContent.
		GridLayoutGroup glgList = SceneKit.Add<GridLayoutGroup>("Content", SceneKit.Node("Viewport", listScroll.transform).transform);
		Scrollbar listScrollbar = SceneKit.Add<Scrollbar>("Scrollbar", listScroll.transform);

		GameObject propertyView = SceneKit.Node("Properties", cgMain.transform);
		// The property ScrollRect is not stored; only the view object and its grid are passed on.
		propertyView.AddComponent<ScrollRect>();
		GridLayoutGroup glgProperty = SceneKit.Add<GridLayoutGroup>("Content", SceneKit.Node("Viewport", propertyView.transform).transform);

		Image statusbar = SceneKit.Picture("Statusbar", cgMain.transform);
		Text sbText = SceneKit.Label("Text", statusbar.transform, "");
		GameObject infoPanel = SceneKit.Node("InfoPanel", cgMain.transform);
		Text infoText = SceneKit.Label("Info", infoPanel.transform, "");
		// The zoom area picture goes to the camera script as both rtZoomArea and imgZoomArea.
		Image zoomArea = SceneKit.Picture("ZoomArea", cgMain.transform);

		// A row of the parts list: Select (the whole row), Toggle (icon, visibility) and the description
		GameObject listButton = SceneKit.Node("ListButton", prefabs);
		Image select = SceneKit.Picture("Select", listButton.transform);
		select.color = new Color(1, 1, 1, 0);	// alpha 0: not selected (ModelManager.OnSelectClick)
		// Select and Toggle are each a button whose own image is its target graphic.
		select.gameObject.AddComponent<Button>().targetGraphic = select;
		Image toggle = SceneKit.Picture("Toggle", listButton.transform);
		toggle.gameObject.AddComponent<Button>().targetGraphic = toggle;
		// The overlay and attachment icons are children of Toggle, so their ListButtonLayout
		// offsets are measured from the toggle.
		Image overlay = SceneKit.Picture("OverlayVisible", toggle.transform);
		Image attachment = SceneKit.Picture("Attachment", toggle.transform);
		// ListButtonLayout gets the four rects and the label, and lays them out in its Start.
		ListButtonLayout listButtonLayout = listButton.AddComponent<ListButtonLayout>();
		listButtonLayout.rtToggle = Rt(toggle);
		listButtonLayout.rtSelect = Rt(select);
		listButtonLayout.rtOverlay = Rt(overlay);
		listButtonLayout.rtAttachment = Rt(attachment);
		listButtonLayout.txt = SceneKit.Label("Text", listButton.transform, "");

		// A property entry is only a node with a Text child.
		GameObject propertyButton = SceneKit.Node("PropertyButton", prefabs);
		SceneKit.Label("Text", propertyButton.transform, "");

		// ---- 1: navigation tree with search ----
		CanvasGroup cgTree = Hidden(SceneKit.Group("Tree", ui));
		// TvSearch carries the search-mode scaler, the input field and the search button, and it
		// is the scaler's receiver.
		TvSearch tvSearch = SceneKit.Add<TvSearch>("TvSearch", cgTree.transform);
		MenuScaler searchMenu = Scaler("SearchField", tvSearch.transform, tvSearch.gameObject, new string[] { "MNU_SEARCH0", "MNU_SEARCH1" });
		InputField searchInput = SceneKit.Input("SearchInput", tvSearch.transform);
		Button search = SceneKit.Button("Search", tvSearch.transform, "", tvSearch.Search);
		ScrollRect treeScroll = SceneKit.Add<ScrollRect>("TreeScroll", cgTree.transform);
		// The TreeView lives in the tree scroll's Viewport, and a TreeViewHandler is added to the
		// same object.
		TreeView treeView = SceneKit.Add<TreeView>("TreeView", SceneKit.Node("Viewport", treeScroll.transform).transform);
		Scrollbar treeScrollbar = SceneKit.Add<Scrollbar>("Scrollbar", treeScroll.transform);
		TreeViewHandler treeHandler = treeView.gameObject.AddComponent<TreeViewHandler>();
		GameObject treeToolbar = SceneKit.Node("TreeToolbar", cgTree.transform);
		Button treeOK = SceneKit.Button("TreeOK", treeToolbar.transform, "", null);	// joined by ModelManager.Start
		// Cancel is also created without a listener.
		Button treeCancel = SceneKit.Button("TreeCancel", treeToolbar.transform, "", null);
		// HideAll and ShowAll call TvSearch's collapse-all and expand-all handlers.
		Button hideAll = SceneKit.Button("HideAll", treeToolbar.transform, "", tvSearch.OnCollapseAllBtnClicked);
		Button showAll = SceneKit.Button("ShowAll", treeToolbar.transform, "", tvSearch.OnExpandAllBtnClicked);

		// A tree item: click button with the label, selection mark, expand button, search icon
		GameObject itemPrefab = SceneKit.Node("ItemPrefab", prefabs);
		Button itemClick = SceneKit.Button("ClickBtn", itemPrefab.transform, "", null);
		Image itemSelect = SceneKit.Picture("SelectImg", itemPrefab.transform);
		// The expand button gets a null caption and an Image child instead; LayoutHelper sizes
		// both.
		Button itemExpand = SceneKit.Button("ExpandBtn", itemPrefab.transform, null, null);
		Image itemExpandImage = SceneKit.Picture("Image", itemExpand.transform);
		Image itemIcon = SceneKit.Picture("Icon", itemPrefab.transform);
		itemPrefab.AddComponent<TreeViewItem>();
		// ItemScript receives the item's parts, and its label is the click button's caption.
		ItemScript itemScript = itemPrefab.AddComponent<ItemScript>();
		itemScript.mExpandBtn = itemExpand;
		itemScript.mIcon = itemIcon;
		itemScript.mSelectImg = itemSelect;
		itemScript.mClickBtn = itemClick;
		itemScript.mLabelText = Caption(itemClick);
		itemScript.defaultSprite = SceneKit.BlankSprite();
		itemScript.foundSprite = SceneKit.BlankSprite();
		// Registers the item prefab with the TreeView through its prefab data list.
		ItemPrefabConfData itemConf = new ItemPrefabConfData();
		itemConf.mItemPrefab = itemPrefab;
		treeView.mItemPrefabDataList.Add(itemConf);

		// ---- 2: shopping cart ----
		CanvasGroup cgCart = Hidden(SceneKit.Group("Cart", ui));
		// ShoppingCart and its layout share the cart group object.
		ShoppingCart shoppingCart = cgCart.gameObject.AddComponent<ShoppingCart>();
		ShoppingCartLayout cartLayout = cgCart.gameObject.AddComponent<ShoppingCartLayout>();
		GameObject header = SceneKit.Node("Header", cgCart.transform);
		// Headers and keys are parallel arrays of five each, and rtHead keeps the same order for
		// ShoppingCartLayout.
		string[] heads = { "Count", "Number", "Description", "Dimension", "Weight" };
		string[] headKeys = { "BASKET_CNT", "BASKET_NUM", "BASKET_DESC", "BASKET_VOL", "BASKET_WGT" };
		RectTransform[] rtHead = new RectTransform[heads.Length];
		for (int cnt = 0; cnt < heads.Length; cnt++)
		{
			Text head = SceneKit.Label(heads[cnt], header.transform, "");
			Fixed(fixedTexts, fixedKeys, head, headKeys[cnt]);
			rtHead[cnt] = Rt(head);
		}
		ScrollRect cartScroll = SceneKit.Add<ScrollRect>("ScrollView", cgCart.transform);
		GridLayoutGroup cartList = SceneKit.Add<GridLayoutGroup>("Content", SceneKit.Node("Viewport", cartScroll.transform).transform);
		RawImage preview = SceneKit.Add<RawImage>("Preview", cgCart.transform);
		preview.texture = SceneKit.BlankTexture();
		GameObject footer = SceneKit.Node("Footer", cgCart.transform);
		// Order goes to the cart, while Delete all and Close go to ModelManager.
		Button order = SceneKit.Button("Order", footer.transform, "", shoppingCart.Order);
		Button deleteAll = SceneKit.Button("DeleteAll", footer.transform, "", modelManager.ShoppingCartDeleteAll);
		Button close = SceneKit.Button("Close", footer.transform, "", modelManager.ShoppingCartClose);
		Fixed(fixedTexts, fixedKeys, Caption(order), "BASKET_ORDER");
		Fixed(fixedTexts, fixedKeys, Caption(deleteAll), "BASKET_DELETE");
		Fixed(fixedTexts, fixedKeys, Caption(close), "GUI_BACK");
		// The mail prompt is a group nested inside the cart group; Unity multiplies a nested
		// group's alpha with its parents', so the prompt shows only while the cart also shows.
		CanvasGroup cgPrompt = Hidden(SceneKit.Group("MailPrompt", cgCart.transform));
		Fixed(fixedTexts, fixedKeys, SceneKit.Label("Message", cgPrompt.transform, ""), "BASKET_MAIL_CC");
		// The mail input is not stored in any field here.
		SceneKit.Input("Mail", cgPrompt.transform);
		Fixed(fixedTexts, fixedKeys, Caption(SceneKit.Button("OK", cgPrompt.transform, "", shoppingCart.DialogOk)), "MNU_OK");
		Fixed(fixedTexts, fixedKeys, Caption(SceneKit.Button("Cancel", cgPrompt.transform, "", shoppingCart.DialogCancel)), "GUI_CANCEL");

		// A row of the cart: the row is a button; remove button, amount, number, description, dimension, weight
		GameObject rowPrefab = SceneKit.Picture("CartRow", prefabs).gameObject;
		// The row's Image is its button target, so the whole row reacts to clicks.
		rowPrefab.AddComponent<Button>().targetGraphic = rowPrefab.GetComponent<Image>();
		SceneKit.Button("RemoveBtn", rowPrefab.transform, null, null);
		// Every row copied from this prefab starts with an amount of 1.
		SceneKit.Input("Amount", rowPrefab.transform).text = "1";
		SceneKit.Label("Number", rowPrefab.transform, "");
		SceneKit.Label("Description", rowPrefab.transform, "");
		SceneKit.Label("Dimension", rowPrefab.transform, "");
		SceneKit.Label("Weight", rowPrefab.transform, "");

		// The cart receives its camera and container, plus the grid as glgList and the grid's
		// transform as listContainer.
		shoppingCart.cam = cartCamera;
		shoppingCart.container = cartContainer;
		shoppingCart.modelManager = modelManager;
		shoppingCart.orderBtn = order;
		shoppingCart.orderText = Caption(order);
		shoppingCart.downloadManager = downloadManager;
		shoppingCart.cgPrompt = cgPrompt;
		shoppingCart.rowPrefab = rowPrefab;
		shoppingCart.glgList = cartList;
		shoppingCart.listContainer = cartList.transform;
		cartLayout.rtHeader = Rt(header);
		cartLayout.rtHead = rtHead;
		cartLayout.rtFooter = Rt(footer);
		// Footer button rects in order: order, delete all, close.
		cartLayout.tbButtons = new RectTransform[] { Rt(order), Rt(deleteAll), Rt(close) };
		cartLayout.rtScrollView = Rt(cartScroll);
		cartLayout.glg = cartList;
		cartLayout.rtPreview = Rt(preview);

		// ---- 3: message box ----
		CanvasGroup cgMessage = Hidden(SceneKit.Group("MessageDialog", ui));
		SceneKit.Label("Message", SceneKit.Picture("Window", cgMessage.transform).transform, "");
		// The message text itself is not in the fixed list; only its OK caption is.
		Fixed(fixedTexts, fixedKeys, Caption(SceneKit.Button("OK", cgMessage.transform, "", modelManager.MessageOK)), "MNU_OK");

		// ---- 4: confirmation of removing cart items ----
		CanvasGroup cgConfirm = Hidden(SceneKit.Group("ConfirmDialog", ui));
		Fixed(fixedTexts, fixedKeys, SceneKit.Label("Message", SceneKit.Picture("Window", cgConfirm.transform).transform, ""), "BASKET_DLG");
		Fixed(fixedTexts, fixedKeys, Caption(SceneKit.Button("OK", cgConfirm.transform, "", modelManager.DialogOk)), "MNU_OK");
		Fixed(fixedTexts, fixedKeys, Caption(SceneKit.Button("Cancel", cgConfirm.transform, "", modelManager.DialogCancel)), "GUI_CANCEL");

		// ---- 5: documents, beside them the PDF viewer ----
		CanvasGroup cgDocuments = Hidden(SceneKit.Group("Documents", ui));
		AttachmentDlg attachmentDlg = cgDocuments.gameObject.AddComponent<AttachmentDlg>();
		Text title = SceneKit.Label("Title", cgDocuments.transform, "");
		ScrollRect documentScroll = SceneKit.Add<ScrollRect>("ScrollView", cgDocuments.transform);
		GridLayoutGroup documentList = SceneKit.Add<GridLayoutGroup>("Content", SceneKit.Node("Viewport", documentScroll.transform).transform);
		Button documentsClose = SceneKit.Button("Close", cgDocuments.transform, "", modelManager.OnAttachmentClose);
		// AttachmentDlg copies this prefab once per document and reads its Button and the Text in
		// its children, so the prefab needs both.
		GameObject documentButton = SceneKit.Button("DocumentButton", prefabs, "", null).gameObject;

		// The PDF dialog is not in modelManager.canvasGroups; it is switched against the documents
		// group through cgOther and cgSelf.
		CanvasGroup cgPdf = Hidden(SceneKit.Group("PDFDialog", ui));
		PDFDlg pdfDlg = cgPdf.gameObject.AddComponent<PDFDlg>();
		ScrollRect pdfScroll = SceneKit.Add<ScrollRect>("ScrollView", cgPdf.transform);
		GameObject pdfContent = SceneKit.Node("Content", SceneKit.Node("Viewport", pdfScroll.transform).transform);
		RawImage page = SceneKit.Add<RawImage>("Page", pdfContent.transform);
		GameObject buttonBar = SceneKit.Node("ButtonBar", cgPdf.transform);
		Button prev = SceneKit.Button("Prev", buttonBar.transform, "", pdfDlg.PreviousPage);
		Button next = SceneKit.Button("Next", buttonBar.transform, "", pdfDlg.NextPage);
		Button pdfClose = SceneKit.Button("Close", buttonBar.transform, "", pdfDlg.OnHide);
		Toggle zoom = SceneKit.Add<Toggle>("Zoom", buttonBar.transform);
		Image zoomBg = SceneKit.Picture("Background", zoom.transform);
		Image zoomCheck = SceneKit.Picture("Checkmark", zoomBg.transform);
		Text zoomLabel = SceneKit.Label("Label", zoom.transform, "");
		zoom.targetGraphic = zoomBg;
		// isOn is set before the listener is added, so building the scene does not call
		// ChangeZoom.
		zoom.isOn = true;
		zoom.onValueChanged.AddListener(delegate (bool on) { pdfDlg.ChangeZoom(); });
		Text pageLabel = SceneKit.Label("PageLabel", buttonBar.transform, "");
		Slider slider = SceneKit.Add<Slider>("Slider", buttonBar.transform);
		// The range is 1 to 4, starting at 1; as with the toggle, the value is set before
		// AddListener, so OnZoomChange is not called here.
		slider.minValue = 1;
		slider.maxValue = 4;
		slider.value = 1;
		slider.onValueChanged.AddListener(pdfDlg.OnZoomChange);
		Fixed(fixedTexts, fixedKeys, Caption(prev), "PDF_PREV");
		Fixed(fixedTexts, fixedKeys, Caption(next), "PDF_NEXT");
		Fixed(fixedTexts, fixedKeys, Caption(pdfClose), "GUI_BACK");
		Fixed(fixedTexts, fixedKeys, zoomLabel, "PDF_ENTIRE_PAGE");

		// ---- overlays: timed message, spinner, visual tip ----
		CanvasGroup cgTimed = Hidden(SceneKit.Group("TimedMessage", ui));
		TimedMessage timedMessage = cgTimed.gameObject.AddComponent<TimedMessage>();
		Image timedWindow = SceneKit.Picture("Window", cgTimed.transform);
		timedMessage.rtWindow = Rt(timedWindow);
		timedMessage.cg = cgTimed;
		timedMessage.txt = SceneKit.Label("Text", timedWindow.transform, "");
		timedMessage.rtProgress = Rt(SceneKit.Picture("Progress", timedWindow.transform));

		Image spinnerImage = SceneKit.Picture("Spinner", ui);
		spinner spin = spinnerImage.gameObject.AddComponent<spinner>();
		spin.rt = Rt(spinnerImage);
		// Starts inactive; the same object serves as the spinner of the download manager,
		// ModelManager and TvSearch.
		spinnerImage.gameObject.SetActive(false);

		GameObject visualTipCanvas = SceneKit.Node("VisualTipCanvas", ui);
		VisualTipCanvas visualTip = visualTipCanvas.AddComponent<VisualTipCanvas>();
		// The tip group gets an Image with a blank sprite, and VisualTipCanvas gets the group and
		// its rect.
		CanvasGroup cgTip = Hidden(SceneKit.Group("Tip", visualTipCanvas.transform));
		cgTip.gameObject.AddComponent<Image>().sprite = SceneKit.BlankSprite();
		visualTip.rtTip = Rt(cgTip);
		visualTip.cgTip = cgTip;

		// ---- references ----
		downloadManager.spinner = spinnerImage.gameObject;
		// Download results go to the ModelManager object.
		downloadManager.messageReceiver = mm;

		MultiTouchCameraEx camScript = camera.gameObject.AddComponent<MultiTouchCameraEx>();
		camScript.cameraTarget = bb.transform;
		// sceneHandler and modelManager both point at the ModelManager object.
		camScript.sceneHandler = mm;
		camScript.modelManager = mm;
		camScript.canvas = canvas.gameObject;
		camScript.light = light;
		camScript.rtZoomArea = Rt(zoomArea);
		camScript.imgZoomArea = zoomArea;

		Sprite[] assemblyPartImage = new Sprite[4];
		for (int cnt = 0; cnt < assemblyPartImage.Length; cnt++)
		{
			assemblyPartImage[cnt] = SceneKit.BlankSprite();
		}
		modelManager.downloadManager = downloadManager;
		modelManager.bb = bb;
		modelManager.visualTip = visualTip;
		modelManager.glgList = glgList;
		modelManager.listButton = listButton;
		modelManager.assemblyPartImage = assemblyPartImage;
		modelManager.sbText = sbText;
		modelManager.modelText = modelText;
		modelManager.toolbarButtons = toolbarButtons;
		modelManager.tv = treeView;
		// Index order: 0 main, 1 tree, 2 cart, 3 message, 4 confirm, 5 documents, matching the
		// section numbers; the PDF dialog and the overlays are not included.
		modelManager.canvasGroups = new CanvasGroup[] { cgMain, cgTree, cgCart, cgMessage, cgConfirm, cgDocuments };
		modelManager.menuScaler = renderMenu;
		modelManager.searchMenu = searchMenu;
		modelManager.scriptSearch = tvSearch;
		modelManager.spinner = spinnerImage.gameObject;
		modelManager.tvOK = treeOK;
		modelManager.tvCancel = treeCancel;
		modelManager.scrollRect = listScroll;
		modelManager.scrollbar = listScrollbar;
		modelManager.rtContent = Rt(glgList);
		modelManager.theList = theList;
		modelManager.infoText = infoText;
		modelManager.shoppingCart = shoppingCart;
		modelManager.timedMessage = timedMessage;
		modelManager.listIcons = new Sprite[] { SceneKit.BlankSprite(), SceneKit.BlankSprite() };
		modelManager.attachmentDlg = attachmentDlg;
		modelManager.tvScript = treeHandler;
		modelManager.camScript = camScript;
		modelManager.glgProperty = glgProperty;
		modelManager.propertyButton = propertyButton;
		modelManager.propertyView = propertyView;

		tvSearch.inputField = searchInput;
		// inputText is the field's own text component, the same one LayoutHelper gets as
		// txtSearchInput.
		tvSearch.inputText = searchInput.textComponent;
		tvSearch.msgDlg = timedMessage;
		tvSearch.downloadManager = downloadManager;
		tvSearch.spinner = spinnerImage.gameObject;
		tvSearch.tv = treeView;
		tvSearch.searchBtn = search;
		tvSearch.sBar = treeScrollbar;

		treeHandler.superTv = treeView;
		treeHandler.modelManager = modelManager;
		// The handler receives the item prefab's rects, the same ones LayoutHelper receives in its
		// rtTv fields.
		treeHandler.rtPrefab = Rt(itemPrefab);
		treeHandler.rtClick = Rt(itemClick);
		treeHandler.rtSelect = Rt(itemSelect);
		treeHandler.rtExpand = Rt(itemExpand);
		treeHandler.rtIcon = Rt(itemIcon);
		treeHandler.text = itemScript.mLabelText;

		attachmentDlg.rtTitle = Rt(title);
		attachmentDlg.txtTitle = title;
		attachmentDlg.rtScrollView = Rt(documentScroll);
		attachmentDlg.glgList = documentList;
		attachmentDlg.rtClose = Rt(documentsClose);
		attachmentDlg.txtClose = Caption(documentsClose);
		// AttachmentDlg uses the shared download manager to fetch documents for pdfDlg.
		attachmentDlg.buttonPrefab = documentButton;
		attachmentDlg.pdfDlg = pdfDlg;
		attachmentDlg.downloadManager = downloadManager;

		pdfDlg.rtWindow = Rt(cgPdf);
		pdfDlg.message = timedMessage;
		pdfDlg.rtScrollView = Rt(pdfScroll);
		pdfDlg.rtContent = Rt(pdfContent);
		pdfDlg.rtButtonBar = Rt(buttonBar);
		pdfDlg.rtPrev = Rt(prev);
		pdfDlg.rtNext = Rt(next);
		pdfDlg.rtBack = Rt(pdfClose);
		pdfDlg.rtToggle = Rt(zoom);
		pdfDlg.rtToggleBg = Rt(zoomBg);
		pdfDlg.rtToggleCheck = Rt(zoomCheck);
		pdfDlg.rtLabel = Rt(pageLabel);
		pdfDlg.rtImage = Rt(page);
		pdfDlg.rtSlider = Rt(slider);
		// cgOther is the documents group and cgSelf is the PDF group, so
		// AttachmentDlg.OnDocumentClick hides the list and shows the PDF dialog.
		pdfDlg.cgOther = cgDocuments;
		pdfDlg.cgSelf = cgPdf;
		pdfDlg.prevBtn = prev;
		pdfDlg.nextBtn = next;
		pdfDlg.slider = slider;
		pdfDlg.rawImage = page;
		pdfDlg.txtPrev = Caption(prev);
		pdfDlg.txtNext = Caption(next);
		pdfDlg.txtClose = Caption(pdfClose);
		pdfDlg.txtToggle = zoomLabel;
		pdfDlg.txtLabel = pageLabel;

		// The Home button (Tool015) is the last one laid out: the main menu button at the right
		RectTransform[] rtButtons = new RectTransform[toolbarButtons.Length];
		int idx = 0;
		for (int cnt = 0; cnt < toolbarButtons.Length; cnt++)
		{
			if (cnt != 15)
			{
				rtButtons[idx++] = Rt(toolbarButtons[cnt]);
			}
		}
		rtButtons[idx] = Rt(toolbarButtons[15]);

		// LayoutHelper sits on the canvas and gets the rects of the main view, the tree panel and
		// the tree item prefab together.
		LayoutHelper layout = canvas.gameObject.AddComponent<LayoutHelper>();
		layout.rtToolbar = Rt(toolbar);
		layout.rtStatusbar = Rt(statusbar);
		layout.rtList = Rt(theList);
		layout.rtModelname = Rt(modelText);
		layout.txtModelname = modelText;
		layout.txtStatusbar = sbText;
		layout.glgList = glgList;
		layout.rtListContent = Rt(glgList);
		layout.rtScrollView = Rt(listScroll);
		layout.rtMenu = Rt(renderMenu);
		layout.rtButtons = rtButtons;
		layout.txtMainmenu = Caption(toolbarButtons[15]);
		layout.txtInfo = infoText;
		layout.rtInfoPanel = Rt(infoPanel);
		layout.rtTvSearchbar = Rt(tvSearch);
		layout.rtTvToolbar = Rt(treeToolbar);
		layout.rtTvScrollView = Rt(treeScroll);
		layout.rtTvPrefab = Rt(itemPrefab);
		layout.rtTvClickButton = Rt(itemClick);
		layout.rtTvSelectImage = Rt(itemSelect);
		layout.rtTvExpandButton = Rt(itemExpand);
		layout.rtTvExpandButtonImage = Rt(itemExpandImage);
		layout.rtTvIconText = Rt(itemScript.mLabelText);
		layout.rtTvIcon = Rt(itemIcon);
		layout.txtTvIconText = itemScript.mLabelText;
		layout.superTv = treeView;
		layout.rtTvOK = Rt(treeOK);
		layout.rtTvCancel = Rt(treeCancel);
		layout.rtTvSearch = Rt(search);
		layout.rtTvHide = Rt(hideAll);
		layout.rtTvShow = Rt(showAll);
		layout.txtOk = Caption(treeOK);
		layout.txtCancel = Caption(treeCancel);
		layout.txtSearch = Caption(search);
		layout.txtHide = Caption(hideAll);
		layout.txtShow = Caption(showAll);
		layout.rtTvMenu = Rt(searchMenu);
		layout.rtSearchInput = Rt(searchInput);
		layout.txtSearchInput = searchInput.textComponent;
		// The placeholder is typed as Graphic; the cast throws if it is not a Text.
		layout.txtSearchPrompt = (Text)searchInput.placeholder;
		layout.rtPropertyListScrollView = Rt(propertyView);
		layout.rtPropertyListContent = Rt(glgProperty);
		layout.glgProperty = glgProperty;
		// ModelManager gets the layout helper only after all of its fields are linked.
		modelManager.layoutHelper = layout;

		// ToArray copies the lists, so a Fixed call after these two lines would not reach
		// LocalizeUI.
		localize.txt = fixedTexts.ToArray();
		localize.key = fixedKeys.ToArray();
	}

	// A MenuScaler panel with its Prev and Next buttons and its text, sending methodPrefix to receiver
	static MenuScaler Scaler(string name, Transform parent, GameObject receiver, string[] keys)
	{
		// The panel is created by SceneKit.Add; Prev and Next get null captions, unlike the menu
		// scene's "<" and ">".
		MenuScaler scaler = SceneKit.Add<MenuScaler>(name, parent);
		scaler.rtMenuPanel = Rt(scaler);
		scaler.rtMenuPrev = Rt(SceneKit.Button("Prev", scaler.transform, null, scaler.Prev));
		scaler.rtMenuNext = Rt(SceneKit.Button("Next", scaler.transform, null, scaler.Next));
		scaler.txtMenuText = SceneKit.Label("Text", scaler.transform, "");
		scaler.messageReceiver = receiver;
		scaler.menuKeys = keys;
		return scaler;
	}

	/// <summary>
	/// Alpha 0 only hides the group; turning off interactable and blocksRaycasts stops it taking
	/// input. The group is returned so this can wrap the call that creates it.
	/// </summary>
	static CanvasGroup Hidden(CanvasGroup cg)
	{
		cg.alpha = 0;
		cg.interactable = false;
		cg.blocksRaycasts = false;
		return cg;
	}

	/// <summary>
	/// Keeps texts and keys aligned by adding to both lists.
	/// </summary>
	static void Fixed(List<Text> texts, List<string> keys, Text text, string key)
	{
		texts.Add(text);
		keys.Add(key);
	}

	/// <summary>
	/// Returns the direct child named Text; Find returns null if there is none, and GetComponent
	/// then throws.
	/// </summary>
	static Text Caption(Button button)
	{
		return button.transform.Find("Text").GetComponent<Text>();
	}

	/// <summary>
	/// For UI objects the RectTransform is the transform itself; for an object with a plain
	/// Transform this returns null.
	/// </summary>
	static RectTransform Rt(Component component)
	{
		return component.GetComponent<RectTransform>();
	}

	/// <summary>
	/// Same lookup as above, for a GameObject.
	/// </summary>
	static RectTransform Rt(GameObject go)
	{
		return go.GetComponent<RectTransform>();
	}
}
