/*
 * Tests that drive the program's model-file readers and writers, its helper classes, and whole
 * scripted runs of the player. The model tests write a text model, turn it into a buffer, save and
 * reload it raw and gzipped, and then build it into a scene. The helper tests call single methods
 * or components directly and step frames with Host.Frame. The remaining tests start a
 * CatalogServer, play command scripts through a PlayerRun and check the dumped scene text together
 * with static state such as DataModule, GLB and BELVAVAN_bin. Host.Reset runs before and after
 * each test so that this static state does not carry over between tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SuperTreeView;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Calls that code can make (model files and helpers), run through the callers of the plug-in
// stand-ins and of the project's own added classes.
public class CallsTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test and disposes it afterwards, so Host.Reset runs on
	/// both sides of every test.
	/// </summary>
	public CallsTests() { Host.Reset(); }
	public void Dispose() { Host.Reset(); }

	/// <summary>
	/// The shared opening script: it opens the cloud catalogue, walks to the Gear Unit, views it
	/// and waits for it to load. The later scripts extend it.
	/// </summary>
	static readonly string[] ViewGearUnit = { "wait 1", "click Cloud", "click \"Demo Products\"", "click \"Gear Unit\"", "click view4", "wait 3" };

	/// <summary>
	/// Concat builds a new array, so the shared static ViewGearUnit script is never changed by the
	/// tests that extend it.
	/// </summary>
	static string[] With(string[] first, params string[] then) { return first.Concat(then).ToArray(); }

	// A run against the server with the saved demo login and the given settings.
	static PlayerRun Run(CatalogServer server, params (string key, int value)[] settings)
	{
		// The settings are written after the PlayerRun is made and before the caller plays
		// anything. Save still runs when no settings are given.
		PlayerRun run = new PlayerRun(server);
		foreach ((string key, int value) in settings)
			PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
		return run;
	}

	// ---- model files ----

	// A text model of that version: a root, two parts (Part1 with one triangle; from version 1 on, Part2 clones its mesh),
	// and under the scaled Part2 a Part3 turned by 90 degrees about x.
	static string TextModel(int version)
	{
		// From version 2 on the material is several lines: a name, two colours and a last value.
		// Earlier versions have a single colour line.
		string material = version >= 2 ? "Red\n1 0 0 1\n1 0 0 1\n1" : "1 0 0 1";
		// The layout is a header line, the version, a comment line, then tagged records. A 't'
		// record holds a parent name, a name, a position, four rotation numbers and a scale. The
		// root's parent line is empty. The 'm' record lists three vertices and the single triangle
		// 0 1 2, followed by the material.
		return "BRIREREL\n" + version + "\n// a comment line\n" +
			"t\n\nModel\n0 0 0\n0 0 0 1\n1 1 1\n" +
			"t\nModel\nPart1\n1 2 3\n0 0 0 1\n1 1 1\n" +
			"m\n3\n1\n1\n0 0 0\n1 0 0\n0 1 0\n0 1 2\n" + material + "\n" +
			"t\nModel\nPart2\n0 0 5\n0 0 0 1\n2 2 2\n" +
			(version > 0 ? "r\nModel\nPart1\n" : "") +
			"t\nPart2\nPart3\n0 0 0\n90 0 0 1\n1 1 1\n";
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void ModelFiles_TextToBufferSavedLoadedAndBuilt(int version)
	{
		// A GUID folder gives each run its own files. The finally block removes the folder even
		// when an assertion fails.
		string folder = Path.Combine(Path.GetTempPath(), "calls-model-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		try
		{
			File.WriteAllText(Path.Combine(folder, "model.txt"), TextModel(version));
			// Factor 2 scales the vertices. Traced for file vertex (1,0,0): scaling gives (2,0,0),
			// which versions 1 and 2 keep and version 0 remaps to (-2,0,0).
			Assert.True(BELVAVAN_txt.Load(Path.Combine(folder, "model.txt"), 2f));
			// Only the bytes pass from the text reader to the binary side. Each save below writes
			// that one buffer.
			BELVAVAN_bin.SetBuffer(BELVAVAN_txt.buffer);
			Assert.True(BELVAVAN_bin.Save3D(Path.Combine(folder, "000")));
			Assert.True(BELVAVAN_bin.SaveGZ(Path.Combine(folder, "000.gz")));
			// 0x1f 0x8b are the two magic bytes that open every gzip stream.
			Assert.Equal(new byte[] { 0x1f, 0x8b }, File.ReadAllBytes(Path.Combine(folder, "000.gz")).Take(2));
			// The buffer is cleared before each load, so the equality check proves that the load
			// itself refilled it.
			BELVAVAN_bin.ClearBuffer();
			Assert.True(BELVAVAN_bin.LoadGZ(Path.Combine(folder, "000.gz")));
			Assert.Equal(BELVAVAN_txt.buffer, BELVAVAN_bin.GetBuffer());
			BELVAVAN_bin.ClearBuffer();
			Assert.True(BELVAVAN_bin.Load3D(Path.Combine(folder, "000")));
			Assert.Equal(BELVAVAN_txt.buffer, BELVAVAN_bin.GetBuffer());

			// Building reads fileVersion from the buffer, so it must match the version written by
			// TextModel.
			Assert.True(BELVAVAN_bin.BufferToScene(Quaternion.identity));
			Assert.Equal(version, BELVAVAN_bin.fileVersion);
			GameObject root = BELVAVAN_bin.rootGameObject;
			Assert.Equal("Model", root.name);
			Transform part1 = root.transform.Find("Part1");
			Mesh mesh = part1.Find("Mesh1").GetComponent<MeshFilter>().sharedMesh;
			Assert.Equal(3, mesh.vertexCount);
			// Factor 2 scales the vertices; from version 1 on y and z swap and the winding turns
			// round; version 0 files are remapped by the reader to (-x, z, y).
			Assert.Equal(new Vector3(0, 0, 2), mesh.vertices[2]);
			Assert.Equal(version == 0 ? new Vector3(-2, 0, 0) : new Vector3(2, 0, 0), mesh.vertices[1]);
			// Swapping y and z mirrors the mesh, so the winding is reversed to keep the faces'
			// front sides. The version 0 remap (-x, z, y) is two mirrorings, which make a turn, so
			// its winding stays as it is.
			Assert.Equal(version == 0 ? new[] { 0, 1, 2 } : new[] { 2, 1, 0 }, mesh.triangles);
			// Positions are not scaled by the factor. The file's (1,2,3) stays as it is for
			// version 0 and becomes (1,3,2) after the swap.
			Assert.Equal(version == 0 ? new Vector3(1, 2, 3) : new Vector3(1, 3, 2), part1.localPosition);
			// No normals in the file: NormalSolver.FastNormals gives each vertex its face's normal.
			Assert.All(mesh.normals, n => Assert.Equal(1f, n.magnitude, 3));
			Assert.Equal(new Color(1, 0, 0, 1), part1.GetComponentInChildren<MeshRenderer>().sharedMaterial.color);
			Assert.Equal("OFF0000", part1.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
			Transform part2 = root.transform.Find("Part2");
			// The file's scale 2 2 2 reaches the transform unchanged by the load factor.
			Assert.Equal(new Vector3(2, 2, 2), part2.localScale);
			if (version > 0)
			{
				// The 'r' record copies Part1's meshes under Part2, sharing mesh and material.
				Assert.Same(mesh, part2.Find("Mesh1R").GetComponent<MeshFilter>().sharedMesh);
				Assert.Equal(Vector3.one, part2.Find("Mesh1R").localScale);
				Assert.Equal(2, BELVAVAN_bin.totalMeshes);
				Assert.Equal(1, BELVAVAN_bin.referenceMeshes);
				Assert.True(BELVAVAN_bin.statistics["Part2"].isReference);
			}
			// Statistics are keyed by part name, and Part1 counts its one triangle.
			Assert.Equal(1, BELVAVAN_bin.statistics["Part1"].triangleCount);
			// A child keeps its own scale under a scaled parent. From version 1 on the turn is mirrored with the axes:
			// the file's y axis, turned onto its z axis, is Unity's z axis turned onto its y axis.
			Transform part3 = part2.Find("Part3");
			Assert.Equal(Vector3.one, part3.localScale);
			if (version > 0)
				Assert.True(Vector3.Distance(new Vector3(0, 1, 0), part3.localRotation * new Vector3(0, 0, 1)) < 0.0001f);
		}
		finally
		{
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void ModelFiles_BrokenFilesAreRefused()
	{
		// Each run gets its own GUID folder here too, deleted in the finally block.
		string folder = Path.Combine(Path.GetTempPath(), "calls-model-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		try
		{
			string txt = Path.Combine(folder, "m.txt");
			File.WriteAllText(txt, TextModel(2));
			Assert.True(BELVAVAN_txt.Load(txt, 1f));
			// This reference is kept so the test can check that failed loads leave the buffer as
			// it was.
			byte[] good = BELVAVAN_txt.buffer;
			// A wrong header, an unknown tag, a record cut short, a missing file: false, buffer kept
			foreach (string text in new[] { "NOTAMODEL\n2\n", "BRIREREL\n2\nq\n", "BRIREREL\n2\nt\nModel\n" })
			{
				File.WriteAllText(txt, text);
				Assert.False(BELVAVAN_txt.Load(txt, 1f));
			}
			Assert.False(BELVAVAN_txt.Load(Path.Combine(folder, "none.txt"), 1f));
			// Same, not Equal: the very same array must still be held, not a copy of it.
			Assert.Same(good, BELVAVAN_txt.buffer);

			string raw = Path.Combine(folder, "000");
			BELVAVAN_bin.SetBuffer(good);
			BELVAVAN_bin.Save3D(raw);
			// The raw file is written first so the gzip and raw readers can each be given the
			// other kind of file.
			Assert.False(BELVAVAN_bin.LoadGZ(raw));				// not gzip
			BELVAVAN_bin.SaveGZ(raw + ".gz");
			Assert.False(BELVAVAN_bin.Load3D(raw + ".gz"));		// no SPP header
			Assert.False(BELVAVAN_bin.Load3D(Path.Combine(folder, "none")));
			byte[] newer = (byte[])good.Clone();
			// Byte 3 is where this test writes a version one higher than the highest one the
			// reader accepts.
			newer[3] = BELVAVAN_bin.maxFileVersion + 1;
			File.WriteAllBytes(raw, newer);
			Assert.False(BELVAVAN_bin.Load3D(raw));				// a version this reader doesn't know
			// Saving an empty buffer fails, and the next check shows that no file is created.
			BELVAVAN_bin.SetBuffer(new byte[0]);
			Assert.False(BELVAVAN_bin.Save3D(Path.Combine(folder, "empty")));
			Assert.False(File.Exists(Path.Combine(folder, "empty")));
		}
		finally
		{
			Directory.Delete(folder, true);
		}
	}

	// ---- helpers offered to callers ----

	[Fact]
	public void Helpers_XmlNodePathLookup()
	{
		// The paths below separate their steps with '>', and a number picks a list entry counting
		// from 0, so "parts>1" is Shaft.
		XMLNode root = new XMLNode();
		XMLNodeList parts = new XMLNodeList();
		foreach (string name in new[] { "Housing", "Shaft", "Bearing" })
		{
			XMLNode part = new XMLNode();
			part["name"] = name;
			// Push returns the list's new count, which is one more than before the push.
			Assert.Equal(parts.Count + 1, parts.Push(part));
		}
		root["parts"] = parts;
		root["title"] = "Gear Unit";
		XMLNode units = new XMLNode();
		units["length"] = "mm";
		root["units"] = units;
		Assert.Equal("Gear Unit", root.GetValue("title"));
		Assert.Equal("Shaft", root.GetValue("parts>1>name"));
		Assert.Same(parts, root.GetNodeList("parts"));
		Assert.Same(parts[2], root.GetNode("parts>2"));
		Assert.Null(root.GetValue("missing"));
		Assert.Equal("mm", root.GetValue("units>length"));
		Assert.Same(units, root.GetNode("units"));
		// A path that goes on through a plain string value gives null rather than an error.
		Assert.Null(root.GetValue("title>length"));
		// A step that is not a number, used on a list, throws FormatException.
		Assert.Throws<FormatException>(() => root.GetValue("parts>x>name"));
		// Pop takes the last pushed entry off, which leaves two entries.
		Assert.Equal("Bearing", (string)parts.Pop()["name"]);
		Assert.Equal(2, parts.Count);
	}

	[Theory]
	[InlineData("orders@demo.example", false)]
	[InlineData("orders@demo.com", true)]
	[InlineData("first.last@mail.demo.de", true)]
	[InlineData("a-b@demo.museum", true)]
	[InlineData("orders@demo", false)]
	[InlineData(".orders@demo.com", false)]
	[InlineData("or ders@demo.com", false)]
	[InlineData("", false)]
	[InlineData(null, false)]
	public void Helpers_ShoppingCartIsValidEmail(string mail, bool valid)
	{
		// The holder is made inactive before AddComponent, so Unity does not run the component's
		// Awake or OnEnable before IsValidEmail is called.
		GameObject holder = new GameObject("Holder");
		holder.SetActive(false);
		ShoppingCart cart = holder.AddComponent<ShoppingCart>();
		Assert.Equal(valid, cart.IsValidEmail(mail));
	}

	[Fact]
	public void Helpers_GlbPathUrlXmlAndSize()
	{
		// Only one slash is kept at the join, and the trailing slash of the second part is
		// dropped.
		Assert.Equal("http://h/a/b", GLB.CombinePath("http://h/a", "/b/"));
		Assert.Equal("a/b", GLB.CombinePath("a/", "b"));
		Assert.Equal("Fish%20%26%20Chips", GLB.EscapeURL("Fish & Chips"));
		Assert.Equal("Demo Products 1", GLB.UnEscapeURL("Demo+Products%201"));
		// An ampersand is escaped even when it already starts an entity, so "&lt;" becomes
		// "&amp;lt;". The round trip on the next line gives the input back.
		Assert.Equal("a &amp;lt; &quot;b&quot; &gt; c", GLB.EscapeXml("a &lt; \"b\" > c"));
		Assert.Equal("Tom & \"Jerry\" <1>", GLB.UnescapeXml(GLB.EscapeXml("Tom & \"Jerry\" <1>")));
		Assert.Null(GLB.EscapeXml(null));
		// EF BB BF is the UTF-8 byte order mark. A two-byte array is too short to hold it.
		Assert.True(GLB.ContainsBOM(new byte[] { 0xEF, 0xBB, 0xBF, 0x3C }));
		Assert.False(GLB.ContainsBOM(new byte[] { 0xEF, 0xBB }));
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The invariant culture makes the decimal separator a point. The original culture is
		// restored in the finally block.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		try
		{
			// 1023 stays below 1024 and is shown plain. 1536 / 1024 = 1.5 gives "1.50k", and
			// 3145728 / 1048576 = 3 gives "3.00m".
			Assert.Equal(new[] { "1023", "1.50k", "3.00m" }, new[] { 1023, 1536, 3145728 }.Select(GLB.GetMemStr));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		// Neither the GUID folder nor "new" exists yet, so WriteAllBytes has to create both. The
		// deletion below removes the GUID folder, which is the file's grandparent.
		string file = Path.Combine(Path.GetTempPath(), "calls-" + Guid.NewGuid().ToString("N"), "new", "x.bin");
		Assert.True(GLB.WriteAllBytes(file, new byte[] { 1, 2 }));
		Assert.Equal(new byte[] { 1, 2 }, GLB.ReadAllBytes(file));
		Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(file)), true);
		// The length of a message: the font's advances at the Text's own size
		Text text = new GameObject("T").AddComponent<Text>();
		text.font = new Font();
		text.fontSize = 20;
		text.text = "abc";
		CharacterInfo character;
		text.font.GetCharacterInfo('a', out character, 20);
		// The expected lengths multiply the advance of 'a' at size 20 by the character count.
		Assert.Equal(3 * character.advance, GLB.CalculateLengthOfMessage(text));
		// The width of a shown text: its characters' widths
		text.text = "abcde";
		Assert.Equal(5 * character.advance, GLB.GetTextWidth(text));
	}

	// A fading image: up from 0.1 to 0.6 in the first half second, back down to 0.1 in the second.
	[Fact]
	public void Helpers_AnimateAlpha()
	{
		AnimateAlpha fade = new GameObject("Fade").AddComponent<AnimateAlpha>();
		fade.img = fade.gameObject.AddComponent<Image>();
		List<float> alphas = new List<float>();
		// The loop adds the frame time until one second has passed, stepping one frame each time
		// and recording the image's alpha.
		for (float time = 0; time < 1; time += Time.deltaTime)
		{
			Host.Frame();
			alphas.Add(fade.img.color.a);
		}
		Assert.All(alphas, a => Assert.InRange(a, 0.1f, 0.6f));
		// The peak above 0.55 shows the rise, the last value below 0.15 shows the fall. On failure
		// the message lists every alpha.
		Assert.True(alphas.Max() > 0.55f && alphas.Last() < 0.15f, string.Join(" ", alphas));
	}

	[Fact]
	public void Helpers_HtmlLinkAndPopupList()
	{
		Assert.Equal("<a href=\"http://h/m\" target=\"_blank\">Model</a>", HtmlHelper.CreateLink("http://h/m", "Model"));

		// The button covers x 10 to 110 and y 10 to 30, so (20,15) lies on it and (200,200) lies
		// outside it.
		Rect button = new Rect(10, 10, 100, 20);
		GUIContent[] entries = { new GUIContent("MatCap"), new GUIContent("PBR") };
		GUIStyle style = new GUIStyle();
		bool show = false;
		int entry = 1;
		// hotControl is cleared so that no control left over from another test takes the mouse
		// events.
		GUIUtility.hotControl = 0;
		// Each pass sets Event.current and calls Popup.List with the same show and entry
		// variables, so the state carries from one pass to the next.
		Func<EventType, int, Vector2, bool> pass = (type, mouseButton, at) =>
		{
			Event.current = new Event { type = type, button = mouseButton, mousePosition = at };
			return Popup.List(button, ref show, ref entry, new GUIContent("Shader"), entries, style);
		};
		Assert.False(pass(EventType.MouseDown, 1, new Vector2(200, 200)));	// right click outside
		Assert.False(show);
		Assert.False(pass(EventType.MouseDown, 1, new Vector2(20, 15)));		// right click on it opens
		Assert.True(show);
		Assert.True(pass(EventType.MouseUp, 1, new Vector2(20, 15)));			// release: done, closed
		Assert.False(show);
		Assert.False(pass(EventType.MouseUp, 1, new Vector2(20, 15)));
		Assert.Equal(1, entry);
		pass(EventType.MouseDown, 0, new Vector2(20, 15));					// a left click clears the choice
		Assert.Equal(-1, entry);
		// The GUI state is cleared again so that later tests do not see this test's last event.
		GUIUtility.hotControl = 0;
		Event.current = null;
	}

	// A tree whose items are made from the three item scripts' prefabs.
	[Fact]
	public void Helpers_TreeItemScripts()
	{
		Camera camera = SceneKit.MainCamera();
		Transform prefabs = SceneKit.PrefabHolder();
		// Three prefabs are made under the prefab holder, each with a TreeViewItem and one of the
		// item scripts.
		GameObject p1 = SceneKit.Node("Item1", prefabs);
		p1.AddComponent<TreeViewItem>();
		ItemScript1 s1 = p1.AddComponent<ItemScript1>();
		s1.mExpandBtn = SceneKit.Button("Expand1", p1.transform, null, null);
		// The click buttons are made with a text argument and their Text child serves as the
		// label. The expand buttons get none.
		s1.mClickBtn = SceneKit.Button("Click1", p1.transform, "", null);
		s1.mLabelText = s1.mClickBtn.transform.Find("Text").GetComponent<Text>();
		s1.mIcon = SceneKit.Picture("Icon", p1.transform);
		s1.mSelectImg = SceneKit.Picture("Select", p1.transform);
		GameObject p2 = SceneKit.Node("ItemP", prefabs);
		p2.AddComponent<TreeViewItem>();
		ItemPrefab s2 = p2.AddComponent<ItemPrefab>();
		s2.expandBtn = SceneKit.Button("ExpandP", p2.transform, null, null);
		s2.collapseBtn = SceneKit.Button("CollapseP", p2.transform, null, null);
		s2.clickBtn = SceneKit.Button("ClickP", p2.transform, "", null);
		s2.caption = s2.clickBtn.transform.Find("Text").GetComponent<Text>();
		s2.icon = SceneKit.Picture("Icon", p2.transform);
		s2.selectImg = SceneKit.Picture("Select", p2.transform);
		GameObject p3 = SceneKit.Node("Item3", prefabs);
		p3.AddComponent<TreeViewItem>();
		ItemScript3 s3 = p3.AddComponent<ItemScript3>();
		s3.mLabelText = SceneKit.Label("Label", p3.transform, "");
		// The ContentSizeFitter lets the label grow to its preferred height, which the row size
		// assertion below depends on.
		s3.mLabelText.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

		TreeView tv = SceneKit.Add<TreeView>("Tree", SceneKit.Canvas().transform);
		foreach (GameObject prefab in new[] { p1, p2, p3 })
			tv.mItemPrefabDataList.Add(new ItemPrefabConfData { mItemPrefab = prefab });
		TreeViewItem first = null, second = null;
		List<string> events = new List<string>();
		// Each item carries only one of the two scripts, so the null-conditional calls touch just
		// the one that is present. The log tells the two items apart by reference.
		Action<TreeViewItem, bool> status = (item, expand) =>
		{
			events.Add((expand ? "expand " : "collapse ") + (item == first ? "first" : "second"));
			item.GetComponent<ItemScript1>()?.SetExpandStatus(expand);
			item.GetComponent<ItemPrefab>()?.SetExpandStatus(expand);
		};
		tv.OnItemExpandBegin = item => status(item, true);
		tv.OnItemCollapseBegin = item => status(item, false);
		tv.OnItemCustomEvent = (item, e, param) => events.Add(e + " " + (item == first ? "first" : "second"));
		// When a child is added, the parent's expand button is shown or its expand state is set,
		// so both items start out expanded.
		tv.OnTreeListAddOneItem = list =>
		{
			list.ParentTreeItem?.GetComponent<ItemScript1>()?.SetExpandBtnVisible(true);
			list.ParentTreeItem?.GetComponent<ItemPrefab>()?.SetExpandStatus(true);
		};
		// InitView runs before any AppendItem call.
		tv.InitView();
		ResManager res = new GameObject("Res").AddComponent<ResManager>();
		Sprite gear = SceneKit.BlankSprite();
		gear.name = "gear";
		// The sprite is named "gear" so that SetItemInfo("gear", ...) below can find it. The next
		// assertions check that it is shown as the icon.
		res.spriteObjArray = new[] { gear };

		first = tv.AppendItem("Item1", null);
		ItemScript1 one = first.GetComponent<ItemScript1>();
		one.SetItemInfo("gear", "Gear Unit", "/");
		second = first.ChildTree.AppendItem("ItemP", null);
		ItemPrefab two = second.GetComponent<ItemPrefab>();
		two.SetItemInfo("Shaft Assembly", "/000002/");
		TreeViewItem third = second.ChildTree.AppendItem("Item3", null);
		third.GetComponent<ItemScript3>().SetText("Line 1\nLine 2");
		Host.Frame();	// Start joins the buttons

		Assert.Same(gear, one.mIcon.sprite);
		Assert.Equal("/", one.Data);
		Assert.False(one.IsSelected);
		Assert.Equal("/000002/", two.Data);
		Assert.False(two.icon.gameObject.activeSelf);
		// ItemScript3 sizes its row to the label: two lines of the font size
		Assert.Equal(2 * s3.mLabelText.fontSize, third.GetComponent<RectTransform>().rect.height);

		// The first click collapses the expanded item and hides its child. The second click
		// expands it again, turning the button 270 degrees about z.
		Host.Execute("click Expand1");
		Assert.False(second.gameObject.activeInHierarchy);
		Assert.Equal(Vector3.zero, one.mExpandBtn.transform.localEulerAngles);
		Host.Execute("click Expand1");
		Assert.Equal(new Vector3(0, 0, 270), one.mExpandBtn.transform.localEulerAngles);
		Host.Execute("click ExpandP");	// ItemPrefab: the collapse button takes the expand button's place
		Assert.False(third.gameObject.activeInHierarchy);
		Assert.False(two.expandBtn.gameObject.activeSelf);
		Assert.True(two.collapseBtn.gameObject.activeSelf);
		Host.Execute("click CollapseP");
		Assert.True(third.gameObject.activeInHierarchy);
		Host.Execute("click \"Shaft Assembly\"");
		Host.Execute("click \"Gear Unit\"");
		// The expected order traces the clicks above: collapse and expand of each item, then the
		// two label clicks reported as custom events.
		Assert.Equal(new[] { "collapse first", "expand first", "collapse second", "expand second", "ItemClicked second", "ItemClicked first" }, events);
	}

	[Fact]
	public void Helpers_ScaleDropdown()
	{
		SceneKit.MainCamera();
		ScaleDropdown menu = SceneKit.Add<ScaleDropdown>("Shader", null);
		menu.rtMenuPanel = menu.GetComponent<RectTransform>();
		// The sizes are set at a 30-unit control height. The frame below scales them by
		// ScreenInfo.GetCtlHeight() / 30; for example, a height of 45 gives factor 1.5, a 450 by
		// 45 panel and Prev at (22.5, 0).
		menu.rtMenuPanel.sizeDelta = new Vector2(300, 30);
		menu.rtMenuPrev = SceneKit.Button("Prev", menu.transform, null, menu.Prev).GetComponent<RectTransform>();
		menu.rtMenuPrev.sizeDelta = new Vector2(30, 30);
		menu.rtMenuPrev.anchoredPosition = new Vector2(15, 0);
		menu.rtMenuNext = SceneKit.Button("Next", menu.transform, null, menu.Next).GetComponent<RectTransform>();
		menu.txtMenuText = SceneKit.Label("Text", menu.transform, "");
		Host.Frame();
		Assert.Equal("MatCap", menu.txtMenuText.text);
		float factor = ScreenInfo.GetCtlHeight() / 30;
		Assert.Equal(new Vector2(300 * factor, 30 * factor), menu.rtMenuPanel.sizeDelta);
		Assert.Equal(new Vector2(15 * factor, 0), menu.rtMenuPrev.anchoredPosition);
		Assert.Equal(ScreenInfo.GetFontSize(), menu.txtMenuText.fontSize);
		// Prev from MatCap gives Physical Based. Next returns to MatCap, and a second Next gives
		// Legacy.
		Host.Execute("click Shader/Prev");
		Assert.Equal("Physical Based", menu.txtMenuText.text);
		Host.Execute("click Shader/Next");
		Host.Execute("click Shader/Next");
		Assert.Equal("Legacy", menu.txtMenuText.text);
	}

	// ---- the plug-in stand-ins through their callers ----

	[Fact]
	public void Plugins_CatalogueAndCredentialsJsonReachDataModule()
	{
		// The using blocks dispose the run before the server.
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Run(server))
		{
			// The script logs in through the login dialog. The assertions then check the
			// credentials, the stored admin flag and the catalogue entries held by DataModule.
			run.Play("wait 1", "click login2", "type LoginDialog/User Admin", "type LoginDialog/Password admin", "click LoginDialog/OK", "wait 2");
			Assert.Equal(new[] { "Demo", "Admin", "admin" }, new[] { DataModule.credentials.company, DataModule.credentials.user, DataModule.credentials.password });
			Assert.True(DataModule.credentials.isAdmin);
			Assert.Equal(1, PlayerPrefs.GetInt("IsAdminAccount", 0));
			Assert.Equal(new[] { "struct", "data", "data", "flat" }, DataModule.onlineItems.Select(e => e.node_type));
			Assert.Equal(new[] { "Demo Products", "Gear Unit", "Pump", "Wall Bracket" }, DataModule.onlineItems.Select(e => e.description));
			ModelEntry pump = DataModule.onlineItems[2];
			// All fields of a ModelEntry are compared as strings.
			Assert.Equal(new[] { "company/demo/Pump", "3", "1", "3" }, new[] { pump.path, pump.version, pump.parent_id, pump.node_id });
			Assert.Equal("1", DataModule.onlineItems[3].admin);	// admin is read for flat entries only
			Assert.Equal("0", DataModule.onlineItems[1].admin);
			Assert.True(DataModule.isAdmin);
		}
	}

	[Fact]
	public void Plugins_TreeItemsExpandCollapseAndReportClick()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Run(server))
		{
			string tree = "/Canvas/Tree/TreeScroll/Viewport/TreeView/ItemPrefab(Clone)";
			// The script opens the tree, dumps it, collapses and expands the first item with a
			// dump after each step, then clicks a child item and dumps the toolbar.
			string output = run.Play(With(ViewGearUnit, "click Tool003", "wait 0.2", "dump Tree",
				"click ExpandBtn", "dump Tree", "click ExpandBtn", "dump Tree",
				"click \"Shaft Assembly\"", "dump Tree/TreeToolbar"));
			// The output is split at "clipboard:", and piece i holds the text of the i-th dump.
			string[] dumps = output.Split("clipboard:");
			Assert.Contains(tree + "/ClickBtn/Text | Text \"Gear Unit", dumps[0]);
			Assert.Contains(tree + "/ChildTree/ItemPrefab(Clone)/ClickBtn/Text | Text \"Shaft Assembly", dumps[0]);
			Assert.DoesNotContain("Shaft Assembly", dumps[1]);	// collapsed
			Assert.Contains("Shaft Assembly", dumps[2]);			// expanded again
			// Before a tree item is clicked, TreeOK's button is not interactable.
			Assert.Matches("TreeOK \\| Image [^|]* \\| Button \\(not interactable\\)", dumps[2]);
			// The click reaches ModelManager.ChangeNodePath, which lets the tree's Load button work
			Assert.Matches("TreeOK \\| Image [^|]* \\| Button\r?\n", dumps[3]);
			// GLB.folders holds the root folder and the clicked item's folder.
			Assert.Equal(new[] { "/", "/000002/" }, GLB.folders);
		}
	}

	// A hit in octree mode is ViewerTests.SelectPart(true); a ray that meets no part's bounds selects nothing.
	[Fact]
	public void Plugins_OctreeRayMissingThePartsSelectsNothing()
	{
		// ColliderSettings 1 chooses octree picking instead of mesh colliders, which the first
		// assertion confirms.
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Run(server, ("ColliderSettings", 1)))
		{
			string output = run.Play(With(ViewGearUnit, "click Housing", "wait 0.5",
				"mouse 20 20 down", "mouse 20 20 up", "mouse 20 20 down", "mouse 20 20 up", "wait 1.5", "dump Statusbar/Text"));
			Assert.False(GLB.useMeshColliders);
			Assert.Contains("Building the octree took", output);
			Assert.Contains("Description: Housing, Order Number: GU-101", output);
		}
	}

	// The page count of a PDF is ViewerTests.Documents; a document the server doesn't have gives a message.
	[Fact]
	public void Plugins_PdfDialogTellsWhenThePdfIsMissing()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Run(server))
		{
			// The PDF is removed from the server folder before the run, so the dialog's request
			// finds nothing.
			File.Delete(Path.Combine(server.Folder, "company", "demo", "GearUnit", "documents", "BB-6204.pdf"));
			string output = run.Play(With(ViewGearUnit, "click Tool005", "click \"BB-6204 - BB-6204.pdf\"", "wait 1", "dump TimedMessage/Window/Text", "dump PageLabel"));
			Assert.Contains("TimedMessage/Window/Text | Text \"Could not load PDF document\"", output);
			Assert.Contains("PageLabel | Text \"\"", output);
		}
	}

	// ---- the project's added classes through their callers ----

	[Fact]
	public void ProjectClasses_RunThroughTheirCallers()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Run(server))
		{
			string info = Path.Combine(server.Folder, "company", "demo", "GearUnit", "data", "info.xml");
			// A RotateTo element is placed before <UDPs> in the served info.xml, so the model is
			// turned when it loads.
			File.WriteAllText(info, File.ReadAllText(info).Replace("<UDPs>", "<RotateTo X=\"90\" Y=\"0\" Z=\"0\" />\n  <UDPs>"));
			string output = run.Play(With(ViewGearUnit, "click Tool005", "click Documents/Close", "dump Canvas",
				"click Housing", "mouse 5 5 down", "wait 1.5", "dump InfoPanel"));
			string[] dumps = output.Split("clipboard:");
			// AttachmentDlg's close button: ModelManager.OnAttachmentClose shows the main view again
			Assert.Contains("/Canvas/Documents | CanvasGroup alpha 0", dumps[0]);
			Assert.Contains("/Canvas/Main | CanvasGroup alpha 1", dumps[0]);
			// VisualTipCanvas.ShowTipAt: the tip stands at the selected part's place on the screen
			Transform part = GameObject.Find("/ModelManager/GearUnit/000001").transform;
			Vector3 tip = GameObject.Find("VisualTipCanvas").GetComponent<VisualTipCanvas>().rtTip.position;
			Vector3 centre = Camera.main.WorldToScreenPoint(part.GetComponentInChildren<MeshRenderer>().bounds.center);
			// Only x and y are compared, because the screen point's z is the depth.
			Assert.Equal(new Vector2(centre.x, centre.y), new Vector2(tip.x, tip.y));
			// BasicRotation: RotateTo turns the whole model (X 90 turns its x axis by -90 degrees)
			Quaternion rotation = BELVAVAN_bin.rootGameObject.transform.rotation;
			// Traced: up maps to (0,0,-1) and forward maps to up. The message shows the Euler
			// angles if the check fails.
			Assert.True((rotation * Vector3.up - new Vector3(0, 0, -1)).magnitude < 1e-4f && (rotation * Vector3.forward - Vector3.up).magnitude < 1e-4f, rotation.eulerAngles.ToString());
			// NormalSolver.FastNormals: the files hold no normals; every vertex gets a unit normal
			Assert.All(BELVAVAN_bin.rootGameObject.GetComponentsInChildren<MeshFilter>(), mf => Assert.All(mf.sharedMesh.normals, n => Assert.Equal(1f, n.magnitude, 3)));
			// Build.GetVersionFull in the info overlay
			Assert.Contains("<b>VERSION:</b> " + Application.version + "\\n", dumps[1]);
		}
	}

	// The editor's normal keys call NormalSolver.RecalculateNormals: faces meeting at more than the
	// angle keep their edge, within it they are smoothed, also across vertices that are split.
	[Theory]
	[InlineData(60f, false)]
	[InlineData(100f, true)]
	public void ProjectClasses_NormalSolverSmoothsWithinAngle(float angle, bool smooth)
	{
		Mesh mesh = new Mesh();
		// Two triangles folded by 90 degrees along the z axis; the edge vertices are split.
		mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(0, 1, 0) };
		mesh.triangles = new[] { 0, 1, 2, 3, 5, 4 };
		// A limit of 60 is below 90, so the edge stays sharp. A limit of 100 is above 90, so
		// vertices 0 and 3 both get (1,1,0) normalized.
		NormalSolver.RecalculateNormals(mesh, angle);
		Vector3 fold = new Vector3(1, 1, 0).normalized;
		Assert.Equal(smooth ? fold : Vector3.up, mesh.normals[0]);
		Assert.Equal(smooth ? fold : Vector3.right, mesh.normals[3]);
		// Vertex 2 belongs to the first face only, so it keeps that face's normal.
		Assert.Equal(Vector3.up, mesh.normals[2]);
		// FastNormals gives each vertex its face normal again, which undoes the smoothing.
		NormalSolver.FastNormals(mesh);
		Assert.Equal(Vector3.up, mesh.normals[0]);
	}

	[Theory]
	[InlineData(0, false)]
	[InlineData(2, true)]
	public void Viewer_LightOffInMatCapOnInPbr(int shaderLevel, bool light)
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Run(server, ("ShaderLevel", shaderLevel)))
		{
			// The mesh node is checked in both cases, so only the light differs between shader
			// levels 0 and 2.
			string output = run.Play(With(ViewGearUnit, "dump"));
			Assert.Contains("/ModelManager/GearUnit/000001/Mesh1 | Mesh", output);
			Assert.Equal(light, output.Contains("\n/Directional Light"));
		}
	}

	[Fact]
	public void Viewer_SearchByUserDefinedPropertyFindsItsParts()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Run(server))
		{
			// Two Next clicks move the search field to Material. The search for c45 then runs as a
			// user-defined property search.
			string output = run.Play(With(ViewGearUnit, "click Tool003", "click SearchField/Next", "click SearchField/Next",
				"dump SearchField/Text", "type SearchInput c45", "click TvSearch/Search", "wait 0.3", "dump TimedMessage/Window/Text"));
			Assert.Contains("SearchField/Text | Text \"Material\"", output);
			Assert.Equal("Material", GLB.searchData.field);
			Assert.True(GLB.searchData.udpSearch);
			Assert.Contains("Text | Text \"1 assemblies found!\"", output);
			// The request's query string carries the field, the value and udp=1.
			Assert.Contains("&field=Material&value=c45&udp=1", output);
			ItemScript found = GameObject.Find("TreeView").GetComponentsInChildren<ItemScript>(true).Single(s => s.Data == "/000002/");
			// The found item's icon is replaced by its foundSprite.
			Assert.Same(found.foundSprite, found.mIcon.sprite);
		}
	}

	[Fact]
	public void Menu_DownloadedVersion3ModelOpensAfterRestart()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Run(server))
		{
			// The Pump is downloaded to the local folder. The menu.xml written there marks it as
			// Version 3.
			run.Play("wait 1", "click Cloud", "click \"Demo Products\"", "click Pump", "click download5", "wait 3");
			string local = DataModule.offlinePath;
			Assert.Contains("Version=\"3\"", File.ReadAllText(Path.Combine(local, "menu.xml")));
			// A version-3 model takes its info from 000.gz; without info.xml a version-1 reading shows no parts
			File.Delete(Path.Combine(local, "Pump", "data", "info.xml"));
			// A second run started with PlayProcess opens the downloaded Pump from Local after its
			// info.xml has been deleted.
			string output = run.PlayProcess(new string[0], "wait 1", "click Local", "click Pump", "click view4", "wait 3", "dump Canvas/Main/List");
			Assert.DoesNotContain("info.xml", output);
			// The whole output is passed as the message, so a failure shows what was dumped.
			Assert.True(output.Contains("Modelname | Text \"Centrifugal Pump CP-50\""), output);
			Assert.Contains("Text | Text \"Pump Casing\"", output);
		}
	}
}
