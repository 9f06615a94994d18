/*
 * Builds the catalogue menu in code and wires it to one MenuUI. MenuUI, DownloadManagerEx,
 * TimedMessage and spinner share the MenuUI object, which is also the message receiver of the
 * download manager and of every options scaler. The toolbar, grid, selected-model panel and four
 * dialogs are made under one canvas, and their parts are stored in MenuUI fields. Each dialog gets
 * a DlgLayoutHelper and a LocalizeUI whose text and key arrays match index for index. The six
 * panels go into canvasGroups, where only the grid stays visible, and a ScreenResoltionChanged
 * object is given the objects to notify.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// Scene 0, the catalogue menu, as its scene file would hold it: MenuUI with DownloadManagerEx, TimedMessage and
// the spinner, the toolbar, the grid with its item prefab, the selected model panel and the four dialogs.
public static class MenuScene
{
	/// <summary>
	/// Registered as scene 0 by Program.Main; the order of sections matters only where a later step
	/// reads an earlier object, as the final receiver list does.
	/// </summary>
	public static void Build()
	{
		SceneKit.MainCamera();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		Canvas canvas = SceneKit.Canvas();
		Transform root = canvas.transform;

		// One object holds the menu's script components, so MenuUI and the scalers created below
		// both address menuObject wherever a receiver is needed.
		GameObject menuObject = new GameObject("MenuUI");
		MenuUI menu = menuObject.AddComponent<MenuUI>();
		DownloadManagerEx downloadManager = menuObject.AddComponent<DownloadManagerEx>();
		TimedMessage timedMessage = menuObject.AddComponent<TimedMessage>();
		spinner spin = menuObject.AddComponent<spinner>();

		menu.downloadManager = downloadManager;
		menu.timedMessage = timedMessage;
		// Both textures are 1×1 and differ only in their names; see NamedTexture.
		menu.folderTexture = NamedTexture("Folder");
		menu.emptyTexture = NamedTexture("Empty");

		// toolbar
		RectTransform toolbar = SceneKit.Node("Toolbar", root).GetComponent<RectTransform>();
		menu.rtToolbar = toolbar;
		// Nine tools; each name ends with its own index in the array, from home0 to quit8.
		string[] toolNames = { "home0", "back1", "login2", "options3", "view4", "download5", "delete6", "upload7", "quit8" };
		menu.actionButtons = new Button[toolNames.Length];
		menu.actionCaptions = new Text[toolNames.Length];
		for (int i = 0; i < toolNames.Length; i++)
		{
			Button tool = SceneKit.Button(toolNames[i], toolbar, "", null);
			// tool is declared inside the loop, so each listener captures its own button; a
			// variable declared outside the loop would leave every listener with the last button.
			tool.onClick.AddListener(() => menu.ToolbarButtonClick(tool.gameObject));
			menu.actionButtons[i] = tool;
			// Transform.Find searches only direct children, so this needs the button to have a
			// child named Text; otherwise Find returns null and GetComponent throws.
			menu.actionCaptions[i] = tool.transform.Find("Text").GetComponent<Text>();
		}

		// 0: grid of the current node's items
		CanvasGroup grid = SceneKit.Group("Grid", root);
		// The group itself is the scroll panel; the ScrollRect, its Content and the Scrollbar are
		// made inside it.
		menu.rtScrollPanel = grid.GetComponent<RectTransform>();
		ScrollRect scroll = SceneKit.Add<ScrollRect>("ScrollRect", grid.transform);
		menu.scroll = scroll;
		menu.rtScrollRect = scroll.GetComponent<RectTransform>();
		GridLayoutGroup gridLayout = SceneKit.Add<GridLayoutGroup>("Content", scroll.transform);
		menu.gridLayout = gridLayout;
		menu.rtScrollContentPanel = gridLayout.GetComponent<RectTransform>();
		Scrollbar bar = SceneKit.Picture("Scrollbar", grid.transform).gameObject.AddComponent<Scrollbar>();
		menu.sBar = bar;
		menu.rtScrollbar = bar.GetComponent<RectTransform>();

		// grid item prefab: Button and RawImage with a Text child
		GameObject item = SceneKit.Node("GridItem", SceneKit.PrefabHolder());
		RawImage itemImage = item.AddComponent<RawImage>();
		Button itemButton = item.AddComponent<Button>();
		// With the RawImage as target graphic, the button tints the item image on hover and press.
		itemButton.targetGraphic = itemImage;
		SceneKit.Label("Text", item.transform, "");
		menu.btnPrefab = item;

		// 1: the selected model
		CanvasGroup selected = SceneKit.Group("Selected", root);
		menu.rtSelectedPanel = selected.GetComponent<RectTransform>();
		Button selectedButton = SceneKit.Button("SelectedButton", selected.transform, null, null);
		// selectedImage is the button's own Image, so the picture shown is also the clickable
		// area.
		menu.selectedImage = selectedButton.image;
		menu.rtSelectedButton = selectedButton.GetComponent<RectTransform>();
		menu.selectedText = SceneKit.Label("Name", selected.transform, "");
		Button copyPath = SceneKit.Button("CopyPath", selected.transform, "", menu.CopyToClipboard);
		menu.rtCopyPath = copyPath.GetComponent<RectTransform>();
		menu.txtCopyPath = copyPath.transform.Find("Text").GetComponent<Text>();
		// The copy button starts inactive and is reachable only through rtCopyPath and
		// txtCopyPath.
		copyPath.gameObject.SetActive(false);

		// 2: login
		CanvasGroup login = SceneKit.Group("LoginDialog", root);
		// Dialog starts the layout with empty arrays; the label and field arrays are replaced
		// below with four entries each.
		DlgLayoutHelper loginLayout = Dialog(login, out Text loginTitle);
		string[] fieldNames = { "Company", "User", "Password", "Server" };
		string[] fieldKeys = { "MNU_COMPANY", "MNU_USER", "MNU_PASSWORD", "MNU_SERVER" };
		menu.loginFields = new InputField[fieldNames.Length];
		Text[] loginLabels = new Text[fieldNames.Length];
		loginLayout.rtLabel = new RectTransform[fieldNames.Length];
		loginLayout.rtText = new RectTransform[fieldNames.Length];
		// Index i links one label, its input field and their two layout rects, in the order
		// company, user, password, server.
		for (int i = 0; i < fieldNames.Length; i++)
		{
			loginLabels[i] = SceneKit.Label(fieldNames[i] + "Label", login.transform, "");
			menu.loginFields[i] = SceneKit.Input(fieldNames[i], login.transform);
			loginLayout.rtLabel[i] = loginLabels[i].GetComponent<RectTransform>();
			loginLayout.rtText[i] = menu.loginFields[i].GetComponent<RectTransform>();
		}
		// The prompt array holds the same Text objects that the LocalizeUI below receives.
		menu.loginPrompt = loginLabels;
		Button loginOk = SceneKit.Button("OK", login.transform, "", menu.ChangeLogin);
		Button loginCancel = SceneKit.Button("Cancel", login.transform, "", menu.CancelLogin);
		Button loginDemo = SceneKit.Button("Demo", login.transform, "", menu.UseDemoLogin);
		loginLayout.rtButtons = Rects(loginOk, loginCancel, loginDemo);
		// Texts and keys are matched by position: the title gets MNU_LOGIN, the four labels get
		// the field keys, and the three buttons get OK, cancel and demo.
		Localize(login.gameObject,
			new Text[] { loginTitle, loginLabels[0], loginLabels[1], loginLabels[2], loginLabels[3], Caption(loginOk), Caption(loginCancel), Caption(loginDemo) },
			new string[] { "MNU_LOGIN", "MNU_COMPANY", "MNU_USER", "MNU_PASSWORD", "MNU_SERVER", "MNU_OK", "GUI_CANCEL", "MNU_DEMO" });

		// 3: delete confirmation
		CanvasGroup delete = SceneKit.Group("DeleteDialog", root);
		DlgLayoutHelper deleteLayout = Dialog(delete, out Text deleteTitle);
		// The message label is a child of the Window, while OK and Cancel are children of the
		// dialog itself.
		Text deleteMessage = SceneKit.Label("Message", deleteLayout.rtWindow, "");
		deleteLayout.rtMessage = deleteMessage.GetComponent<RectTransform>();
		Button deleteOk = SceneKit.Button("OK", delete.transform, "", menu.DialogOk);
		Button deleteCancel = SceneKit.Button("Cancel", delete.transform, "", menu.DialogCancel);
		deleteLayout.rtButtons = Rects(deleteOk, deleteCancel);
		Localize(delete.gameObject,
			new Text[] { deleteTitle, deleteMessage, Caption(deleteOk), Caption(deleteCancel) },
			new string[] { "MSG_HINT", "MSG_DELETE", "MNU_OK", "GUI_CANCEL" });

		// 4: message, its text at Window/Message
		CanvasGroup message = SceneKit.Group("MessageDialog", root);
		DlgLayoutHelper messageLayout = Dialog(message, out Text messageTitle);
		// This message label is not passed to Localize, unlike the delete dialog's message.
		messageLayout.rtMessage = SceneKit.Label("Message", messageLayout.rtWindow, "").GetComponent<RectTransform>();
		Button messageOk = SceneKit.Button("OK", message.transform, "", menu.CloseMessage);
		messageLayout.rtButtons = Rects(messageOk);
		Localize(message.gameObject,
			new Text[] { messageTitle, Caption(messageOk) },
			new string[] { "MSG_HINT", "MNU_OK" });

		// 5: options
		CanvasGroup options = SceneKit.Group("OptionsDialog", root);
		DlgLayoutHelper optionsLayout = Dialog(options, out Text optionsTitle);
		// Each scaler sends to menuObject with its own method prefix and player-prefs key; the
		// five quality keys give five steps.
		MenuScaler shader = Scaler("Shader", options.transform, menuObject, "MenuChanged", "ShaderLevel",
			new string[] { "MNU_QUALITY1", "MNU_QUALITY2", "MNU_QUALITY3", "MNU_QUALITY4", "MNU_QUALITY5" });
		// Resolution gets neither a player-prefs key nor keys of its own here.
		MenuScaler resolution = Scaler("Resolution", options.transform, menuObject, "Menu2Changed", "", null);
		MenuScaler fullscreen = Scaler("Fullscreen", options.transform, menuObject, "Menu3Changed", "Windowed",
			new string[] { "MNU_FULLSCREEN", "MNU_WINDOW" });
		MenuScaler quality = Scaler("Quality", options.transform, menuObject, "Menu4Changed", "QualitySettings",
			new string[] { "MNU_QUALITYLEVEL1", "MNU_QUALITYLEVEL2", "MNU_QUALITYLEVEL3", "MNU_QUALITYLEVEL4", "MNU_QUALITYLEVEL5" });
		MenuScaler collider = Scaler("Collider", options.transform, menuObject, "Menu5Changed", "ColliderSettings",
			new string[] { "MNU_COLLISION_MESH", "MNU_COLLISION_OCTREE" });
		menu.resolutionMenu = resolution;
		menu.fullscreenMenu = fullscreen;
		menu.qualityMenu = quality;
		menu.colliderMenu = collider;
		// The shader scaler is not kept in a MenuUI field; it is reached only through
		// optionsLayout and the receiver list below.
		optionsLayout.rtMenu = shader.rtMenuPanel;
		optionsLayout.rtMenu2 = resolution.rtMenuPanel;
		optionsLayout.rtMenu3 = fullscreen.rtMenuPanel;
		optionsLayout.rtMenu4 = quality.rtMenuPanel;
		optionsLayout.rtMenu5 = collider.rtMenuPanel;
		Button clearCache = SceneKit.Button("ClearCache", options.transform, "", menu.ClearCache);
		// The options OK button uses CloseMessage, the same handler as the message dialog's OK.
		Button optionsOk = SceneKit.Button("OK", options.transform, "", menu.CloseMessage);
		optionsLayout.rtButtons = Rects(clearCache, optionsOk);
		Localize(options.gameObject,
			new Text[] { optionsTitle, Caption(clearCache), Caption(optionsOk) },
			new string[] { "MNU_CONFIG", "MNU_CLEAR_CACHE", "MNU_OK" });

		// The array index is the panel number of the section comments: 0 grid, 1 selected, 2
		// login, 3 delete, 4 message, 5 options.
		menu.canvasGroups = new CanvasGroup[] { grid, selected, login, delete, message, options };
		// Starting at 1 leaves only the grid visible; interactivity and raycasts are turned off
		// too, so hidden panels take no clicks.
		for (int i = 1; i < menu.canvasGroups.Length; i++)
		{
			menu.canvasGroups[i].alpha = 0;
			menu.canvasGroups[i].interactable = false;
			menu.canvasGroups[i].blocksRaycasts = false;
		}

		// timed message
		CanvasGroup timed = SceneKit.Group("TimedMessage", root);
		timed.alpha = 0;
		timed.interactable = false;
		timed.blocksRaycasts = false;
		Image timedWindow = SceneKit.Picture("Window", timed.transform);
		timedMessage.rtWindow = timedWindow.GetComponent<RectTransform>();
		timedMessage.cg = timed;
		timedMessage.txt = SceneKit.Label("Text", timedWindow.transform, "");
		timedMessage.rtProgress = SceneKit.Picture("Progress", timedWindow.transform).GetComponent<RectTransform>();

		// spinner shown while files download
		Image spinnerImage = SceneKit.Picture("Spinner", root);
		// The same spinner image is moved by the spinner component and handed to the download
		// manager as its spinner object.
		spin.rt = spinnerImage.GetComponent<RectTransform>();
		downloadManager.spinner = spinnerImage.gameObject;
		// Download results go to menuObject, where MenuUI lives.
		downloadManager.messageReceiver = menuObject;

		// Ten receivers: menuObject, the four dialogs and the five scalers; the grid and selected
		// panels are not included.
		ScreenResoltionChanged resolutionWatch = new GameObject("ScreenResolution").AddComponent<ScreenResoltionChanged>();
		resolutionWatch.receiver = new GameObject[] {
			menuObject, login.gameObject, delete.gameObject, message.gameObject, options.gameObject,
			shader.gameObject, resolution.gameObject, fullscreen.gameObject, quality.gameObject, collider.gameObject };
	}

	/// <summary>
	/// A 1×1 texture that carries only a name.
	/// </summary>
	static Texture2D NamedTexture(string name)
	{
		Texture2D texture = new Texture2D(1, 1);
		texture.name = name;
		return texture;
	}

	// A dialog's Window with its Title, laid out by DlgLayoutHelper; its controls are the dialog's children.
	static DlgLayoutHelper Dialog(CanvasGroup dialog, out Text title)
	{
		// The layout component sits on the dialog object; Window and Title are created here, and
		// the caller adds everything else.
		DlgLayoutHelper layout = dialog.gameObject.AddComponent<DlgLayoutHelper>();
		layout.rtWindow = SceneKit.Picture("Window", dialog.transform).GetComponent<RectTransform>();
		title = SceneKit.Label("Title", layout.rtWindow, "");
		layout.rtTitle = title.GetComponent<RectTransform>();
		// Empty arrays, not null, so a dialog that adds no labels, fields or buttons still hands
		// the layout valid arrays.
		layout.rtLabel = new RectTransform[0];
		layout.rtText = new RectTransform[0];
		layout.rtButtons = new RectTransform[0];
		return layout;
	}

	// A MenuScaler with its Prev and Next buttons and its Text; without menuKeys it keeps its own (MenuUI fills them).
	static MenuScaler Scaler(string name, Transform parent, GameObject receiver, string methodPrefix, string playerPrefsKey, string[] menuKeys)
	{
		GameObject panel = SceneKit.Node(name, parent);
		MenuScaler scaler = panel.AddComponent<MenuScaler>();
		scaler.rtMenuPanel = panel.GetComponent<RectTransform>();
		// Prev and Next call the scaler's own methods directly.
		scaler.rtMenuPrev = SceneKit.Button("Prev", panel.transform, "<", scaler.Prev).GetComponent<RectTransform>();
		scaler.rtMenuNext = SceneKit.Button("Next", panel.transform, ">", scaler.Next).GetComponent<RectTransform>();
		scaler.txtMenuText = SceneKit.Label("Text", panel.transform, "");
		scaler.messageReceiver = receiver;
		scaler.methodPrefix = methodPrefix;
		scaler.playerPrefsKey = playerPrefsKey;
		// menuKeys is overwritten only when keys are given.
		if (menuKeys != null)
			scaler.menuKeys = menuKeys;
		return scaler;
	}

	/// <summary>
	/// Adds a LocalizeUI to go with parallel arrays, where txt[i] pairs with key[i]; both arrays
	/// must have the same length.
	/// </summary>
	static void Localize(GameObject go, Text[] txt, string[] key)
	{
		LocalizeUI localize = go.AddComponent<LocalizeUI>();
		localize.txt = txt;
		localize.key = key;
	}

	/// <summary>
	/// Same lookup as in the toolbar loop: the direct child named Text.
	/// </summary>
	static Text Caption(Button button)
	{
		return button.transform.Find("Text").GetComponent<Text>();
	}

	/// <summary>
	/// Keeps argument order, so Rects(ok, cancel, demo) returns their three rects as elements 0, 1
	/// and 2.
	/// </summary>
	static RectTransform[] Rects(params Button[] buttons)
	{
		RectTransform[] rects = new RectTransform[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			rects[i] = buttons[i].GetComponent<RectTransform>();
		}
		return rects;
	}
}
