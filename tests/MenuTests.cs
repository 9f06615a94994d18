using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PlayerOutput;

// The catalogue menu (scene 0), run through the player against the server stand-in, and the rules they
// rest on: the catalogue JSON and menu.xml in DataModule, the start options, DownloadManagerEx's queue, MenuTree.
public class MenuTests
{
	const string Toolkit = "dG9vbGtpdA==";

	// A player with a login saved for the server stand-in, in English, not in toolkit mode.
	static PlayerRun Start(CatalogServer server, string user = "Demo", string password = "demo", string culture = "en-US")
	{
		PlayerRun run = new PlayerRun();
		CultureInfo.CurrentCulture = new CultureInfo(culture);
		PlayerPrefs.SetString("Company", "Demo");
		PlayerPrefs.SetString("User", user);
		PlayerPrefs.SetString("Password", password);
		PlayerPrefs.SetString("Server", server != null ? server.Url : "http://127.0.0.1:1");
		PlayerPrefs.Save();
		return run;
	}

	// The local folder as the code names it: a first start sets it.
	static string Offline(PlayerRun run)
	{
		if (!DataModule.offlinePath.StartsWith(run.Home))
			run.Play();
		return DataModule.offlinePath;
	}

	// Copies a server model into the local catalogue as folder (its subfolders and thumbnail) and writes menu.xml.
	static void AddLocal(PlayerRun run, CatalogServer server, string model, string folder, params string[] items)
	{
		string from = Path.Combine(server.Folder, "company", "demo", model);
		string to = Path.Combine(Offline(run), folder);
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string relative = Path.GetRelativePath(from, file);
			if (!relative.Contains(Path.DirectorySeparatorChar))
				continue;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(to, relative)));
			File.Copy(file, Path.Combine(to, relative));
		}
		File.Copy(Path.Combine(from, model + ".png"), to + ".png");
		File.WriteAllText(Path.Combine(Offline(run), "menu.xml"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Overview Default=\"0\">\n" + string.Concat(items.Select(i => "\t" + i + "\n")) + "</Overview>\n");
	}

	static string Item(string name, string folder, string more = "")
	{
		return "<Item Name=\"" + name + "\" Image=\"" + folder + ".png\" URL=\"" + folder + "\" company=\"Demo\" " + more + " server=\"\"/>";
	}

	// The captions of the grid items in a dump, with the size of their picture.
	static string Grid(string dump)
	{
		return string.Join("|", Regex.Matches(dump, "Content/Button\\d{3} \\| RawImage \\S+ texture (\\S+) .*\\n.*Text \"(.*)\"").Select(m => m.Groups[2].Value + " " + m.Groups[1].Value));
	}

	static string Prefs(PlayerRun run)
	{
		return File.ReadAllText(Path.Combine(run.Home, ".config", "unity3d", "playerprefs.txt"));
	}

	static string Catalogue(CatalogServer server)
	{
		return File.ReadAllText(Path.Combine(server.Folder, "company", "demo", "catalog.json"));
	}

	// Captions in the system language, the cloud catalogue of the saved login and the local one, thumbnails.
	[Fact]
	public void Start_ShowsCloudAndLocalCatalogue()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server, culture: "de-DE"))
		{
			AddLocal(run, server, "GearUnit", "Mine", Item("My Unit", "Mine"));
			string[] dumps = Dumps(run.Play("wait 1", "dump Toolbar", "dump Grid", "click Cloud", "dump Grid", "click home0", "click Lokal", "dump Grid", "dump TimedMessage/Window/Text"));

			Assert.Equal("Start|Zurück|Anmelden|Optionen|Anzeigen|Download|Entfernen|Beenden", string.Join("|", Texts(dumps[0], "/Text")));
			Assert.Equal("Cloud 1x1|Lokal 1x1", Grid(dumps[1]));
			Assert.Equal("Demo Products 1x1|Wall Bracket 64x48", Grid(dumps[2]));
			Assert.Equal("My Unit 64x48", Grid(dumps[3]));
			Assert.Equal("", Texts(dumps[4], "Text").Single());
			Assert.Equal(4, DataModule.onlineItems.Count);
			Assert.Equal(server.Url, DataModule.onlineItems[0].server);
		}
	}

	// No online data (login refused, local data present), and no data at all (no server, nothing local).
	[Theory]
	[InlineData(true, "No online data available. Please check your online connection and the current credentials!")]
	[InlineData(false, "Failed to load offline and online data!\\nPlease check your internet connection and restart the application!")]
	public void Start_TellsWhenDataIsMissing(bool local, string message)
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(local ? server : null, password: "wrong"))
		{
			if (local)
				AddLocal(run, server, "GearUnit", "Mine", Item("My Unit", "Mine"));
			string output = run.Play("wait 1", "dump TimedMessage/Window/Text");

			Assert.Equal(message, Texts(output, "Text").Single());
			Assert.Empty(DataModule.onlineItems);
		}
	}

	// Toolkit mode shows Upload, Projectname filters the local entries, DirectLoad opens the viewer at once.
	[Fact]
	public void StartOptions()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			AddLocal(run, server, "GearUnit", "Mine", Item("My Unit", "Mine"), Item("Alpha Unit", "Mine", "Projectname=\"Alpha\""));
			string plain = run.PlayProcess(new string[0], "wait 1", "click Local", "dump Canvas");
			string options = run.PlayProcess(new[] { Toolkit, "Projectname=Alpha" }, "wait 1", "click Local", "dump Canvas");
			string direct = run.PlayProcess(new[] { "DirectLoad=" + server.Url + "/company/demo/GearUnit" }, "wait 2", "dump");

			Assert.DoesNotContain("upload7", plain);
			Assert.Equal("My Unit 64x48", Grid(plain));
			Assert.Contains("/Canvas/Toolbar/upload7/Text | Text \"Upload\"", options);
			Assert.Equal("Alpha Unit 64x48", Grid(options));
			Assert.DoesNotContain("/Canvas/Toolbar/home0", direct);
			Assert.Equal("Gear Unit GU-100", Texts(direct, "List/Modelname").Single());
			Assert.Contains("/ModelManager/GearUnit/000001/Mesh1", direct);
		}
	}

	// The start option rules: "toolkit" in any case, quotes around a project name, DirectLoad splits model server and
	// model off its address and replaces the project filter, and a bare name opens no model but the menu; an argument
	// that is Base64 of something else is no option.
	[Fact]
	public void StartOptionRules()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			AddLocal(run, server, "GearUnit", "Mine", Item("My Unit", "Mine"), Item("Alpha Unit", "Mine", "Projectname=\"Alpha\""));
			string upper = run.PlayProcess(new[] { "VE9PTEtJVA==", "Projectname=\"Alpha\"" }, "wait 1", "click Local", "dump Canvas");
			string other = run.PlayProcess(new[] { "dG9vbGtpdHM=" }, "wait 1", "click Local", "dump Canvas");
			string bare = run.PlayProcess(new[] { "DirectLoad=Pump" }, "wait 1", "dump Toolbar");
			string direct = run.PlayProcess(new[] { "Projectname=Alpha", "DirectLoad=\"" + server.Url + "/company/demo/Pump\"" }, "wait 2", "dump");

			Assert.Contains("upload7", upper);
			Assert.Equal("Alpha Unit 64x48", Grid(upper));
			Assert.DoesNotContain("upload7", other);
			Assert.Equal("My Unit 64x48", Grid(other));
			Assert.Contains("/Canvas/Toolbar/home0/Text | Text \"Home\"", bare);
			Assert.DoesNotContain("Exception", bare);
			Assert.Contains("/ModelManager/Pump/000001/Mesh1", direct);
			string prefs = Prefs(run);
			Assert.Contains("s\tPath\t" + server.Url + "/company/demo/Pump/data\n", prefs);
			Assert.Contains("s\tDocumentsPath\t" + server.Url + "/company/demo/Pump/documents\n", prefs);
			Assert.Contains("s\tModelOrderMail\t[sender]\n", prefs);
		}
	}

	// Open a folder, select a model (its picture and name), Back to the grid and up, Home.
	[Fact]
	public void Browse()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			string[] dumps = Dumps(run.Play("wait 1", "click Cloud", "click \"Demo Products\"", "dump Grid", "click Pump", "dump Selected", "dump Toolbar",
				"click back1", "dump Canvas", "click back1", "dump Grid", "click \"Demo Products\"", "click home0", "dump Grid"));

			Assert.Equal("Gear Unit 64x48|Pump 64x48", Grid(dumps[0]));
			Assert.Contains("/Canvas/Selected | CanvasGroup alpha 1", dumps[1]);
			Assert.Equal("Pump", Texts(dumps[1], "Selected/Name").Single());
			Assert.Contains("view4 | Image 100x100 | Button\n", dumps[2]);
			Assert.Contains("/Canvas/Selected | CanvasGroup alpha 0", dumps[3]);
			Assert.Equal("Gear Unit 64x48|Pump 64x48", Grid(dumps[3]));
			Assert.Equal("Demo Products 1x1|Wall Bracket 64x48", Grid(dumps[4]));
			Assert.Equal("Cloud 1x1|Local 1x1", Grid(dumps[5]));
		}
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			run.Play("wait 1", "click Cloud", "click \"Demo Products\"", "click Pump");
			Texture picture = GameObject.Find("/Canvas/Selected/SelectedButton").GetComponent<Image>().overrideSprite.texture;
			Assert.Same(DataModule.onlineItems.First(e => e.description == "Pump").tex, picture);
			Assert.Equal(64, picture.width);
		}
	}

	// The dialog shows the saved login; a wrong password is saved and told, and no address carries it; a valid
	// admin login reloads with its catalogue; Cancel keeps the saved values; Demo saves the demo login (the run ends
	// before its reload).
	[Fact]
	public void LogIn()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			string output = run.Play("wait 1", "click login2", "dump LoginDialog", "type LoginDialog/User Admin", "type LoginDialog/Password wrong",
				"click LoginDialog/OK", "dump TimedMessage/Window/Text", "dump TimedMessage/Window/Text", "wait 1");
			Assert.Equal(new[] { "Demo", "Demo", "demo", server.Url }, Regex.Matches(output, "\\| InputField \"(.*)\"").Select(m => m.Groups[1].Value));
			Assert.Contains("Could not verify current credentials (no data)!", output);
			Assert.Contains("check_credentials.php?company=Demo&user=Admin\n", output);
			Assert.DoesNotContain("password=", output);
			Assert.Equal("wrong", PlayerPrefs.GetString("Password", ""));
			Assert.Null(DataModule.credentials);
			Assert.False(DataModule.isAdmin);

			output = run.Play("wait 1", "click login2", "type LoginDialog/Password admin", "click LoginDialog/OK", "wait 1", "click Cloud", "dump Grid");
			Assert.Equal("Demo Products 1x1|Wall Bracket 64x48", Grid(output));
			Assert.True(DataModule.credentials.isAdmin);
			Assert.True(DataModule.isAdmin);
			Assert.Equal(1, PlayerPrefs.GetInt("IsAdminAccount", 0));

			run.Play("wait 1", "click login2", "type LoginDialog/Company Other", "click LoginDialog/Cancel", "click login2", "dump LoginDialog/Company");
			Assert.Equal("Demo", PlayerPrefs.GetString("Company", ""));
			Assert.Equal("Demo", GameObject.Find("LoginDialog/Company").GetComponent<InputField>().text);

			// The click without the frame that follows it in the player loop: the reload would ask the demo server.
			try
			{
				Assert.True(Host.Execute("click LoginDialog/Demo"));
				Assert.Equal("Demo|Demo|Demo", string.Join("|", new[] { "Company", "User", "Password" }.Select(k => PlayerPrefs.GetString(k, ""))));
				Assert.NotEqual(server.Url, GLB.loginData.server);
				Assert.Equal(PlayerPrefs.GetString("Server", ""), GLB.loginData.server);
			}
			finally
			{
				Host.Reset();
				GLB.SaveLoginData("Demo", "Demo", "demo", server.Url);
			}
		}
	}

	// Each option is kept in the settings and read at the next start; OK applies the resolution; Clear cache
	// empties the download cache and reloads the menu.
	[Fact]
	public void Options()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			run.Play("wait 1", "click options3", "click Shader/Next", "click Resolution/Prev", "click Fullscreen/Next", "click Quality/Next", "click Collider/Next", "click OptionsDialog/OK", "wait 0.5");
			Assert.Equal(new[] { 3, 1024, 768, 1, 1, 1 }, new[] { "ShaderLevel", "ScreenWidth", "ScreenHeight", "Windowed", "QualitySettings", "ColliderSettings" }.Select(k => PlayerPrefs.GetInt(k, -1)));
			Assert.Equal(1024, Screen.width);
			Assert.False(Screen.fullScreen);
			ScreenInfo.Reset();

			GLB.renderMode = GLB.BELVAVAN_RenderMode.PBR;
			GLB.useMeshColliders = true;
			string output = run.Play("wait 1", "dump OptionsDialog");
			Assert.Equal(1024, Screen.width);
			Assert.Equal("Graphics: Double sided|1024x768 (4:3)|Window|Quality: Fast|Collision: Octree", string.Join("|", new[] { "Shader", "Resolution", "Fullscreen", "Quality", "Collider" }.Select(m => Texts(output, "OptionsDialog/" + m + "/Text").Single())));
			Assert.Equal(GLB.BELVAVAN_RenderMode.DS, GLB.renderMode);
			Assert.False(GLB.useMeshColliders);

			string cache = Path.Combine(Offline(run), "cache");
			Assert.Equal(3, Directory.GetFiles(cache).Length);
			output = run.Play("wait 1", "click options3", "click OptionsDialog/ClearCache");
			Assert.Empty(Directory.GetFiles(cache));
			Assert.Equal(2, Regex.Matches(output, "Awake - Screen resolution").Count);
		}
	}

	// folders.txt, info.xml and 000.gz of each folder, documents.xml and its PDF, the thumbnail; the model is
	// listed under Local and in menu.xml.
	[Fact]
	public void DownloadCloudModel()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			string[] dumps = Dumps(run.Play("wait 1", "click Cloud", "click \"Demo Products\"", "click \"Gear Unit\"", "click download5", "wait 2", "dump Grid", "dump Toolbar/download5", "dump TimedMessage/Window/Text"));

			Assert.Equal("Gear Unit 64x48", Grid(dumps[0]));
			Assert.Contains("Button (not interactable)", dumps[1]);
			Assert.Equal("Download complete!", Texts(dumps[2], "Text").Single());
			string model = Path.Combine(server.Folder, "company", "demo", "GearUnit");
			foreach (string file in new[] { "data/info.xml", "data/000.gz", "data/000002/info.xml", "data/000002/000.gz", "documents/documents.xml", "documents/BB-6204.pdf" })
				Assert.Equal(File.ReadAllBytes(Path.Combine(model, file)), File.ReadAllBytes(Path.Combine(Offline(run), "GearUnit", file)));
			Assert.True(File.Exists(Path.Combine(Offline(run), "GearUnit.png")));

			DataModule.offlineItems.Clear();
			DataModule.allOfflineItems.Clear();
			Assert.True(DataModule.ParseOfflineXML(File.ReadAllText(Path.Combine(Offline(run), "menu.xml"))));
			ModelEntry entry = DataModule.offlineItems.Single();
			Assert.Equal("Gear Unit|GearUnit.png|GearUnit|order.php|orders@demo.example|1|1|Demo|" + server.Url,
				string.Join("|", entry.description, entry.image, entry.path, entry.order_script, entry.order_mail, entry.requiresMailAddresses, entry.version, entry.company, entry.server));
		}
	}

	// A local model opens from its files, a cloud one from the server.
	[Fact]
	public void ViewModel()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			AddLocal(run, server, "GearUnit", "Mine", Item("My Unit", "Mine"));
			string output = run.Play("wait 1", "click Local", "click \"My Unit\"", "click view4", "wait 2", "dump");
			Assert.Contains("/ModelManager/GearUnit/000001/Mesh1", output);
			Assert.Equal("Gear Unit GU-100", Texts(output, "List/Modelname").Single());
			Assert.Equal("file:///" + Offline(run) + "/Mine/data", PlayerPrefs.GetString("Path", ""));
			Assert.Equal(0, PlayerPrefs.GetInt("ModelOnline", -1));

			output = run.Play("wait 1", "click Cloud", "click \"Demo Products\"", "click Pump", "click view4", "wait 2", "dump");
			Assert.Contains("/ModelManager/Pump/000001/Mesh1", output);
			Assert.Equal("Centrifugal Pump CP-50", Texts(output, "List/Modelname").Single());
			Assert.Contains(" for " + server.Url + "/company/demo/Pump/data/000.gz", output);
			Assert.Equal("3|1", PlayerPrefs.GetString("ModelVersion", "") + "|" + PlayerPrefs.GetInt("ModelOnline", -1));
			Assert.DoesNotContain("/Canvas/Toolbar/home0", output);
		}
	}

	// A local model goes after a confirmation (Cancel keeps it), with its files and its menu.xml entry, the
	// other entries written back as they were; a cloud model can be removed only as admin, by the server.
	[Fact]
	public void Delete()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			AddLocal(run, server, "GearUnit", "Mine", Item("My Unit", "Mine"), Item("R&amp;D &quot;1&quot;", "Other", "Toolkit=\"1\" Projectname=\"Alpha\" Version=\"3\""));
			string[] dumps = Dumps(run.Play("wait 1", "click Local", "click \"My Unit\"", "click delete6", "dump DeleteDialog", "click DeleteDialog/Cancel", "dump Grid",
				"click delete6", "click DeleteDialog/OK", "wait 0.5", "dump Grid", "dump TimedMessage/Window/Text", "click Cloud", "click \"Wall Bracket\"", "dump Toolbar/delete6"));
			Assert.Contains("/Canvas/DeleteDialog | CanvasGroup alpha 1", dumps[0]);
			// The two buttons stand either side of the centre.
			float ok = GameObject.Find("DeleteDialog/OK").GetComponent<RectTransform>().anchoredPosition.x;
			Assert.True(ok < 0);
			Assert.Equal(-ok, GameObject.Find("DeleteDialog/Cancel").GetComponent<RectTransform>().anchoredPosition.x);
			Assert.Equal("My Unit 64x48", Grid(dumps[1]));
			Assert.Equal("", Grid(dumps[2]));
			Assert.Equal("Model My Unit has been removed!", Texts(dumps[3], "Text").Single());
			Assert.Contains("Button (not interactable)", dumps[4]);
			Assert.False(Directory.Exists(Path.Combine(Offline(run), "Mine")));
			Assert.False(File.Exists(Path.Combine(Offline(run), "Mine.png")));
			DataModule.offlineItems.Clear();
			DataModule.allOfflineItems.Clear();
			GLB.filter = "Alpha";
			Assert.True(DataModule.ParseOfflineXML(File.ReadAllText(Path.Combine(Offline(run), "menu.xml"))));
			GLB.filter = "";
			ModelEntry kept = DataModule.offlineItems.Single();
			Assert.Equal("R&D \"1\"|Other|1|Alpha|3", string.Join("|", kept.description, kept.path, kept.toolkit, kept.projectName, kept.version));

			PlayerPrefs.SetString("User", "Admin");
			PlayerPrefs.SetString("Password", "admin");
			string output = run.Play("wait 1", "click Cloud", "click \"Demo Products\"", "click Pump", "click delete6", "click DeleteDialog/OK", "wait 1", "dump Grid");
			Assert.Equal("Demo Products 1x1|Wall Bracket 64x48", Grid(output));
			Assert.DoesNotContain("company/demo/Pump", Catalogue(server));
			Assert.DoesNotContain(DataModule.onlineItems, e => e.description == "Pump");
		}
	}

	// In toolkit mode an admin uploads a local toolkit model: every file of it and folders.txt reach the
	// server, the model is published and listed under Cloud. A local model that is no toolkit model cannot go up.
	[Fact]
	public void UploadToolkitModel()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server, "Admin", "admin"))
		{
			AddLocal(run, server, "GearUnit", "MyUnit", Item("My Unit", "MyUnit", "Toolkit=\"1\" Version=\"2\""), Item("Plain Unit", "MyUnit"));
			string output = run.PlayProcess(new[] { Toolkit }, "wait 1", "click Local", "click \"Plain Unit\"", "dump Toolbar/upload7",
				"click back1", "click \"My Unit\"", "click upload7", "wait 2", "dump Grid", "dump TimedMessage/Window/Text");
			string[] dumps = Dumps(output);

			Assert.Contains("Button (not interactable)", dumps[0]);
			Assert.Equal("Demo Products 1x1|Wall Bracket 64x48|My Unit 64x48", Grid(dumps[1]));
			Assert.Equal("Upload complete!", Texts(dumps[2], "Text").Single());
			string sent = Path.Combine(server.Folder, "company", "demo", "MyUnit");
			foreach (string file in new[] { "data/info.xml", "data/000.gz", "data/000002/info.xml", "data/000002/000.gz", "documents/documents.xml", "documents/BB-6204.pdf" })
				Assert.Equal(File.ReadAllBytes(Path.Combine(Offline(run), "MyUnit", file)), File.ReadAllBytes(Path.Combine(sent, file)));
			Assert.Equal(File.ReadAllBytes(Path.Combine(Offline(run), "MyUnit.png")), File.ReadAllBytes(Path.Combine(sent, "MyUnit.png")));
			Assert.Equal(new[] { "/", "/000002/" }, File.ReadAllLines(Path.Combine(sent, "folders.txt")));
			Assert.Matches("\"description\": \"My Unit\",\\s+\"image\": \"MyUnit.png\",\\s+\"path\": \"company/demo/MyUnit\"[^}]*\"version\": \"2\"", Catalogue(server));
		}
	}

	// An admin copies the web viewer address of a cloud model; others have no copy button.
	[Theory]
	[InlineData("Admin", "admin", true)]
	[InlineData("Demo", "demo", false)]
	public void CopyWebViewerAddress(string user, string password, bool admin)
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server, user, password))
		{
			GUIUtility.systemCopyBuffer = "";
			string output = run.Play("wait 1", "click Cloud", "click \"Wall Bracket\"", "click CopyPath", "dump Selected");

			Assert.Equal(admin, output.Contains("/Canvas/Selected/CopyPath"));
			string copied = GUIUtility.systemCopyBuffer ?? "";
			Assert.Equal(admin, copied.StartsWith(server.Url + "/threejs/") && copied.EndsWith(".html?company=demo&model=Bracket"));
			Assert.Equal(admin, copied != "");
			GUIUtility.systemCopyBuffer = "";
		}
	}

	// Exit ends the run; what follows is not read.
	[Fact]
	public void Exit()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			string output = run.Play("wait 1", "click quit8", "dump");
			Assert.DoesNotContain("clipboard:", output);
		}
	}

	// A new resolution lays the menu out anew, keeping the shown items.
	[Fact]
	public void ResolutionChangeLaysOutAnew()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			string[] dumps = Dumps(run.Play("wait 1", "click Cloud", "dump Canvas", "click options3", "click Resolution/Prev", "click Resolution/Prev", "click OptionsDialog/OK", "wait 0.5", "dump Canvas"));
			Assert.Equal(800, Camera.main.pixelWidth);
			RestoreScreen();

			string Size(string dump, string path) => Regex.Match(dump, Regex.Escape(path) + " \\| Image (\\S+)").Groups[1].Value;
			foreach (string path in new[] { "/Canvas/Grid/Scrollbar", "/Canvas/Selected/SelectedButton" })
				Assert.NotEqual(Size(dumps[0], path), Size(dumps[1], path));
			Assert.Equal("Demo Products 1x1|Wall Bracket 64x48", Grid(dumps[1]));
		}
	}

	// menu.xml: attributes and their defaults, entries of a project only with that filter, XML entities; no valid XML
	// gives nothing.
	[Fact]
	public void OfflineCatalogueParsing()
	{
		try
		{
			string xml = "<Overview>" + Item("A &amp; &lt;B&gt;", "A").Replace(" company=\"Demo\"", "").Replace(" server=\"\"", "")
				+ "<Item Name=\"B\" Image=\"b.png\" URL=\"B\" company=\"C\" order_script=\"o.php\" order_mail=\"m@c\" requiresMailAddresses=\"0\" purchase=\"1\" Toolkit=\"1\" Version=\"3\" server=\"http://s\"/>"
				+ Item("P", "P", "Projectname=\"Alpha\"") + "</Overview>";
			foreach (string filter in new[] { "", "Alpha" })
			{
				GLB.filter = filter;
				DataModule.offlineItems.Clear();
				DataModule.allOfflineItems.Clear();
				Assert.True(DataModule.ParseOfflineXML(xml));
				Assert.Equal(3, DataModule.allOfflineItems.Count);
				Assert.Equal(filter == "" ? "A & <B>|B" : "P", string.Join("|", DataModule.offlineItems.Select(e => e.description)));
			}
			ModelEntry a = DataModule.allOfflineItems[0], b = DataModule.allOfflineItems[1];
			Assert.Equal("||||1|0|0|1||False", string.Join("|", a.company, a.order_script, a.order_mail, a.server, a.requiresMailAddresses, a.canPurchase, a.toolkit, a.version, a.projectName, a.isOnline));
			Assert.Equal("C|o.php|m@c|http://s|0|1|1|3", string.Join("|", b.company, b.order_script, b.order_mail, b.server, b.requiresMailAddresses, b.canPurchase, b.toolkit, b.version));
			DataModule.allOfflineItems.Clear();
			Assert.False(DataModule.ParseOfflineXML("<Overview><Item Name="));
			Assert.False(DataModule.ParseOfflineXML(""));
			Assert.Empty(DataModule.allOfflineItems);
		}
		finally
		{
			GLB.filter = "";
		}
	}

	// The cloud catalogue: admin only from a flat entry of the cloud, server and company from the login, without
	// entries the admin flag of the last login; credentials: one account or none.
	[Fact]
	public void OnlineCatalogueAndCredentialsParsing()
	{
		using (PlayerRun run = new PlayerRun())
		{
			GLB.loginData.server = "http://s";
			GLB.loginData.company = "Demo";
			string data = "{\"description\":\"D\",\"node_type\":\"data\",\"admin\":\"1\",\"node_id\":\"2\",\"parent_id\":\"1\",\"version\":\"3\",\"company\":\"X\"}";
			string flat = "{\"description\":\"F\",\"node_type\":\"flat\",\"admin\":\"1\",\"requiresMailAddresses\":\"0\"}";
			Assert.True(DataModule.ParseJSON("[" + data + "]", true));
			Assert.False(DataModule.isAdmin);
			Assert.True(DataModule.ParseJSON("[" + data + "," + flat + "]", false));
			Assert.False(DataModule.isAdmin);
			Assert.True(DataModule.ParseJSON("[" + data + "," + flat + "]", true));
			Assert.True(DataModule.isAdmin);
			ModelEntry d = DataModule.onlineItems[0], f = DataModule.onlineItems[1];
			Assert.Equal("D|data|2|1|3|0|http://s|Demo|True", string.Join("|", d.description, d.node_type, d.node_id, d.parent_id, d.version, d.admin, d.server, d.company, d.isOnline));
			Assert.Equal("F|1|0", string.Join("|", f.description, f.admin, f.requiresMailAddresses));

			PlayerPrefs.SetInt("IsAdminAccount", 1);
			Assert.False(DataModule.ParseJSON("[]", true));
			Assert.Empty(DataModule.onlineItems);
			Assert.True(DataModule.isAdmin);

			Assert.True(DataModule.ParseCredentials("[{\"Company\":\"Demo\",\"User\":\"Demo\",\"Password\":\"demo\",\"isAdmin\":\"0\"}]"));
			Assert.Equal("Demo|False", DataModule.credentials.user + "|" + DataModule.credentials.isAdmin);
			Assert.Equal(0, PlayerPrefs.GetInt("IsAdminAccount", -1));
			Assert.False(DataModule.ParseCredentials("[]"));
			Assert.Null(DataModule.credentials);
		}
	}

	// A cloud catalogue of flat entries only: they fill the Cloud folder themselves.
	[Fact]
	public void FlatCloudCatalogue()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			string file = Path.Combine(server.Folder, "company", "demo", "catalog.json");
			File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "\\{[^}]*\"node_type\": \"(struct|data)\"[^}]*\\},", ""));
			string output = run.Play("wait 1", "click Cloud", "dump Grid");
			Assert.Equal("Wall Bracket 64x48", Grid(output));
		}
	}

	// MenuTree: root, Cloud and Local (localized), nodes found by id below a node, a parent online as its last child,
	// thumbnails applied by name below a node.
	[Fact]
	public void MenuTreeFindsNodesAndAppliesThumbnails()
	{
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Texture2D folder = new Texture2D(1, 1);
		MenuTree tree = new MenuTree(folder);
		CultureInfo.CurrentCulture = new CultureInfo("en-US");
		Assert.Equal("root|Cloud|Lokal", string.Join("|", tree.globalItems.Select(n => n.caption)));
		Assert.Same(tree.root, tree.selected);
		Assert.Equal(new[] { tree.cloud, tree.local }, tree.root.items);
		Assert.False(tree.root.isOnline);

		MenuNode a = new MenuNode(tree.cloud, "A", MenuNodeType.structure, 2, folder, "<folder>", null, true);
		MenuNode b = new MenuNode(a, "B", MenuNodeType.data, 3, null, "b.png", new ModelEntry(), true);
		MenuNode c = new MenuNode(tree.local, "C", MenuNodeType.data, -1, null, "b.png", new ModelEntry(), false);
		Assert.Same(b, tree.NodeById(tree.cloud, 3));
		Assert.Same(a, tree.NodeById(tree.cloud, 2));
		Assert.Same(b, tree.NodeById(tree.root, 3));
		Assert.Null(tree.NodeById(tree.local, 3));
		Assert.Equal(2, b.parentId);
		Assert.True(a.isOnline);
		Assert.False(tree.local.isOnline);

		Texture2D picture = new Texture2D(2, 2);
		tree.ApplyTextureOnNodes(tree.cloud, picture, "b.png");
		Assert.Same(picture, b.texture);
		Assert.Same(folder, a.texture);
		Assert.Null(c.texture);
	}

	// DownloadManagerEx: one file at a time in the order asked, uploads after the downloads, an HTTP error handed on
	// with the answer; pictures kept in the cache and read from it next time; Stop empties both queues.
	[Fact]
	public void DownloadQueue()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = new PlayerRun())
		{
			Host.Reset();
			Directory.CreateDirectory(run.Documents);
			GLB.loginData.server = server.Url;
			GameObject go = new GameObject("Queue");
			DownloadManagerEx manager = go.AddComponent<DownloadManagerEx>();
			MenuTestReceiver receiver = go.AddComponent<MenuTestReceiver>();
			string part = Path.Combine(run.Home, "part.txt");
			File.WriteAllText(part, "part");
			string model = server.Url + "/company/demo/Pump/";
			manager.UploadFile(go, "Sent", "Demo", part, "Up/part.txt");
			manager.DownloadFile(go, "Got", model + "folders.txt", false);
			manager.DownloadFile(go, "Got", model + "missing.txt", false);
			manager.DownloadFile(go, "Got", model + "Pump.png", true);
			Assert.Equal(3, manager.GetRemainingFiles());
			Frames(() => receiver.got.Count == 4);

			Assert.Equal(new[] { "Got " + model + "folders.txt", "Got " + model + "missing.txt", "Got " + model + "Pump.png", "Sent " + server.Url + "/Unity/upload_file.php" },
				receiver.names.Select((name, i) => name + " " + receiver.got[i].url));
			Assert.Contains("/000002/", receiver.got[0].text);
			Assert.Equal("HTTP/1.1 404 Not Found|True", receiver.got[1].error + "|" + receiver.got[1].isHttpError);
			Assert.Null(receiver.got[2].error);
			Assert.Equal("part", File.ReadAllText(Path.Combine(server.Folder, "company", "demo", "Up", "part.txt")));
			string cached = Path.Combine(DataModule.offlinePath, "cache", "Pump.png");
			Assert.Equal(receiver.got[2].bytes, File.ReadAllBytes(cached));

			manager.DownloadFile(go, "Got", model + "Pump.png", true);
			Frames(() => receiver.got.Count == 5);
			Assert.Equal("file:///" + cached, receiver.got[4].url);
			Assert.Equal(receiver.got[2].bytes, receiver.got[4].bytes);

			manager.DownloadFile(go, "Got", model + "folders.txt", false);
			manager.UploadFile(go, "Sent", "Demo", part, "Up/again.txt");
			manager.StopDownload();
			Assert.Equal(0, manager.GetRemainingFiles());
			for (int i = 0; i < 10; i++)
				Host.Frame();
			Assert.Equal(5, receiver.got.Count);
			Assert.False(File.Exists(Path.Combine(server.Folder, "company", "demo", "Up", "again.txt")));
			manager.ClearCache();
			Assert.False(File.Exists(cached));
		}
	}

	// The screen and ScreenInfo's measures as a program start has them (ScreenInfo keeps them in static fields).
	static void RestoreScreen()
	{
		Screen.SetResolution(1280, 720, false);
		ScreenInfo.Reset();
	}

	static void Frames(Func<bool> done)
	{
		for (int i = 0; i < 100 && !done(); i++)
			Host.Frame();
		Assert.True(done());
	}
}

// Receives DownloadManagerEx's answers as the menu does, by SendMessage.
public class MenuTestReceiver : MonoBehaviour
{
	public List<WebData> got = new List<WebData>();
	public List<string> names = new List<string>();

	void Got(WebData wd)
	{
		names.Add("Got");
		got.Add(wd);
	}

	void Sent(WebData wd)
	{
		names.Add("Sent");
		got.Add(wd);
	}
}
