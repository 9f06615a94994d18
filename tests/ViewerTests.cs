/*
 * Runs the player in this process on typed commands such as click, type, wait, mouse, wheel and
 * dump against a CatalogServer, then checks both the printed dump lines, through
 * PlayerOutput.Dumps and Texts, and live scene objects found with GameObject.Find. Open puts the
 * menu steps that load a cloud model in front of a test's own commands, and Do continues in the
 * scene a Play left behind, since only PlayerRun's Dispose resets the host. The server is created
 * before the PlayerRun because the run saves a login with the server's URL, and the using blocks
 * dispose the run first. One test starts the built player as a separate process because it needs a
 * start option.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using SuperTreeView;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PlayerOutput;

// The model viewer (scene 1), run through the player against the server stand-in.
public class ViewerTests
{
	/// <summary>
	/// Path prefix of the list rows; row i is a child named Button plus i in six digits, for
	/// example Button000002 for row 2.
	/// </summary>
	const string Rows = "Canvas/Main/List/ScrollView/Viewport/Content/";

	// A player with the demo login on the server stand-in saved, and the search state of a program start.
	static PlayerRun Start(CatalogServer server)
	{
		return new PlayerRun(server);
	}

	// Opens a model of the cloud catalogue from the menu with view4, then runs the commands.
	static string[] Open(string model, params string[] commands)
	{
		// Model names are quoted because they hold spaces; the waits give downloads and scene
		// loads time to finish before the next click.
		string[] open = { "wait 1", "click Cloud", "wait 1", "click \"Demo Products\"", "wait 1", "click \"" + model + "\"", "wait 0.5", "click view4", "wait 2" };
		return open.Concat(commands).ToArray();
	}

	// Runs more commands in the scene that a Play left, as the player loop does: each, then a frame.
	static string Do(params string[] commands)
	{
		// Console output is captured as Play captures it and restored in finally, so a failing
		// command does not leave the test runner's output redirected.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			foreach (string command in commands)
			{
				Host.Execute(command);
				Host.Frame();
			}
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	static Color IconColor(int row)
	{
		// Reads the icon tint of a list row, which the search tests compare with white to see
		// which row blinks.
		return GameObject.Find(Rows + "Button" + row.ToString("d6") + "/Toggle").GetComponent<Image>().color;
	}

	static ItemScript TreeItem(string data)
	{
		// Inactive tree items are searched too, so collapsed branches are found; First throws when
		// no item has that Data.
		return GameObject.Find("ModelManager").GetComponent<ModelManager>().tv.GetComponentsInChildren<ItemScript>(true).First(s => s.Data == data);
	}

	static bool Marked(ItemScript item)
	{
		// A tree item counts as marked only while its icon is that very foundSprite object.
		return ReferenceEquals(item.mIcon.sprite, item.foundSprite);
	}

	static JsonElement TheOrder(CatalogServer server)
	{
		string[] orders = Directory.GetFiles(Path.Combine(server.Folder, "orders"));
		// Exactly one order may have been written, otherwise the test fails before parsing.
		Assert.Single(orders);
		return JsonDocument.Parse(File.ReadAllText(orders[0])).RootElement;
	}

	static string Field(JsonElement order, string name)
	{
		JsonElement value = order.GetProperty(name);
		// Array fields are joined with commas, so a one-element array gives just its value;
		// anything else must be a JSON string or GetString throws.
		return value.ValueKind == JsonValueKind.Array ? string.Join(",", value.EnumerateArray().Select(v => v.GetString())) : value.GetString();
	}

	static string ModelFile(CatalogServer server, string model, string file)
	{
		return Path.Combine(server.Folder, "company", "demo", model, file);
	}

	// info.xml, 000.gz gzipped or raw, documents.xml; version 3 reads its info from inside 000.gz.
	[Theory]
	[InlineData("Gear Unit", "GearUnit", false, "Gear Unit GU-100", "Housing|Shaft Assembly|Ball Bearing 6204")]
	[InlineData("Gear Unit", "GearUnit", true, "Gear Unit GU-100", "Housing|Shaft Assembly|Ball Bearing 6204")]
	[InlineData("Pump", "Pump", false, "Centrifugal Pump CP-50", "Pump Casing|Impeller Assembly|Mechanical Shaft Seal")]
	public void LoadModel(string model, string folder, bool raw, string name, string rows)
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			// The raw case decompresses 000.gz in place under the same name, so the viewer must
			// also read an uncompressed file there.
			string gz = ModelFile(server, folder, "data/000.gz");
			if (raw)
			{
				using (GZipStream unzip = new GZipStream(new MemoryStream(File.ReadAllBytes(gz)), CompressionMode.Decompress))
				using (MemoryStream plain = new MemoryStream())
				{
					unzip.CopyTo(plain);
					File.WriteAllBytes(gz, plain.ToArray());
				}
			}
			// Without info.xml the Pump's name and rows must come from 000.gz alone, and the last
			// assertion checks that no info.xml download was logged.
			if (model == "Pump")
				File.Delete(ModelFile(server, folder, "data/info.xml"));
			string output = run.Play(Open(model, "dump ModelManager", "dump Canvas/Main"));

			// Each of the three parts 000001 to 000003 must carry a Mesh1 of 8 vertices and 12
			// triangles.
			Assert.Equal(3, Regex.Matches(output, "^/ModelManager/" + folder + "/00000[123]/Mesh1 \\| Mesh 8 vertices 12 triangles", RegexOptions.Multiline).Count);
			Assert.Equal(name, Texts(output, "List/Modelname").Single());
			Assert.Equal(rows, string.Join("|", Regex.Matches(output, "List/ScrollView/Viewport/Content/Button00000[012]/Text \\| Text \"(.*)\"").Select(m => m.Groups[1].Value)));
			Assert.StartsWith("Description: " + name + ", Order Number: ", Texts(output, "Statusbar/Text").Single());
			// Icons: part (3), assembly (2), buy part (1)
			ModelManager manager = GameObject.Find("ModelManager").GetComponent<ModelManager>();
			// For rows 0 to 2 this finds each row icon's index in assemblyPartImage, -1 when the
			// sprite is not in the array.
			int[] icons = Enumerable.Range(0, 3).Select(i => Array.IndexOf(manager.assemblyPartImage, GameObject.Find(Rows + "Button" + i.ToString("d6") + "/Toggle").GetComponent<Image>().overrideSprite)).ToArray();
			Assert.Equal(new[] { 3, 2, 1 }, icons);
			Assert.Equal(model == "Pump" ? 0 : 1, Regex.Matches(output, "Download took .* for .*/data/info.xml").Count);
		}
	}

	// Select in the list or by double-clicking in 3D (mesh collision, or the octree set in the options).
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SelectPart(bool octree)
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			// With the octree, the options dialog's Collider setting is stepped once and
			// confirmed, which is later found saved as ColliderSettings 1 with no MeshCollider
			// left on the model.
			string[] options = octree ? new[] { "wait 1", "click options3", "click Collider/Next", "click OptionsDialog/OK" } : new string[0];
			// Two down-up pairs at 640,360 form a double click; the assertions expect part 000002
			// to be hit there.
			string[] doubleClick = { "mouse 640 360 down", "mouse 640 360 up", "mouse 640 360 down", "mouse 640 360 up" };
			string output = run.Play(options.Concat(Open("Gear Unit",
				"click \"Ball Bearing 6204\"", "dump Statusbar/Text", "dump Properties", "dump VisualTipCanvas",
				"click \"Ball Bearing 6204\"", "dump Statusbar/Text")).Concat(doubleClick).Concat(new[] { "dump Statusbar/Text" }).ToArray());

			// dumps[0] to [4] are, in order: the status after the first click, the properties, the
			// tip canvas, the status after the second click and the status after the double click.
			string[] dumps = Dumps(output);
			Assert.Equal("Description: Ball Bearing 6204, Order Number: BB-6204, Dimension: 47 x 47 x 14mm, Weight: 0.11kg", Texts(dumps[0], "Statusbar/Text").Single());
			Assert.Equal(new[] { "<b>Material: </b><i><color=grey>Chrome steel</color></i>", "<b>Supplier: </b><i><color=grey>Demo Bearings</color></i>" }, Texts(dumps[1], "/Text"));
			// The tip only needs to be fading in: any alpha from 0.1 up to 1 passes.
			Assert.Matches("Tip \\| CanvasGroup alpha 0\\.[1-9]|Tip \\| CanvasGroup alpha 1", dumps[2]);
			// Clicking the selected row again unselects it, and the status falls back to the whole
			// model.
			Assert.StartsWith("Description: Gear Unit GU-100", Texts(dumps[3], "Statusbar/Text").Single());
			Assert.StartsWith("Description: Shaft Assembly, Order Number: GU-200", Texts(dumps[4], "Statusbar/Text").Single());
			Assert.Equal(octree ? 1 : 0, PlayerPrefs.GetInt("ColliderSettings", 0));
			Assert.Equal(octree, GameObject.Find("ModelManager/GearUnit").GetComponentsInChildren<MeshCollider>().Length == 0);
			// The part picked in 3D is highlighted and its row marked; the one unselected in the list is not
			Assert.NotNull(GameObject.Find("ModelManager/GearUnit/000002").GetComponent<OutlinedObject>());
			Assert.Null(GameObject.Find("ModelManager/GearUnit/000003").GetComponent<OutlinedObject>());
			// Row 1 is Shaft Assembly, whose select image is fully shown; row 2, the bearing
			// unselected in the list, shows none.
			Assert.Equal(1f, GameObject.Find(Rows + "Button000001/Select").GetComponent<Image>().color.a);
			Assert.Equal(0f, GameObject.Find(Rows + "Button000002/Select").GetComponent<Image>().color.a);

			// Picking it again unselects it
			string again = Do(new[] { "wait 0.5" }.Concat(doubleClick).Concat(new[] { "dump Statusbar/Text" }).ToArray());
			Assert.StartsWith("Description: Gear Unit GU-100", Texts(again, "Statusbar/Text").Single());
			Assert.Null(GameObject.Find("ModelManager/GearUnit/000002").GetComponent<OutlinedObject>());
		}
	}

	// Hide and show one part with its toggle, or all with a double click on the model name.
	[Fact]
	public void HideAndShowParts()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			string output = run.Play(Open("Gear Unit",
				"click Button000000/Toggle", "dump ModelManager", "click Button000000/Toggle", "dump ModelManager",
				"click Modelname", "click Modelname", "dump ModelManager", "wait 1", "click Modelname", "click Modelname", "dump ModelManager"));

			// Counts the part objects listed in each of the first four dumps: hiding row 0 leaves
			// 2, its toggle again gives 3, a double click on the name hides all 3 and a second one
			// after a wait shows them again.
			int[] shown = Dumps(output).Take(4).Select(d => Regex.Matches(d, "^/ModelManager/GearUnit/00000[123]\r?$", RegexOptions.Multiline).Count).ToArray();
			Assert.Equal(new[] { 2, 3, 0, 3 }, shown);
		}
	}

	// Into a sub-assembly, up, through the navigation tree, back to the main folder.
	[Fact]
	public void Navigate()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			// The dumps come in this order: the list in the sub-assembly, Tool000 there, the list
			// after going up, the list after choosing Shaft Assembly in the tree, the list back at
			// the top and Tool000 at the top.
			string output = run.Play(Open("Gear Unit",
				"click \"Shaft Assembly\"", "click Tool002", "wait 1", "dump Canvas/Main/List", "dump Tool000",
				"click Tool001", "wait 1", "dump Canvas/Main/List",
				"click Tool003", "click \"Shaft Assembly\"", "click TreeOK", "wait 1", "dump Canvas/Main/List",
				"click Tool000", "wait 1", "dump Canvas/Main/List", "dump Tool000"));

			Assert.Equal(new[] { "Shaft Assembly", "Gear Unit GU-100", "Shaft Assembly", "Gear Unit GU-100" }, Texts(output, "List/Modelname"));
			Assert.Equal(new[] { "Drive Shaft", "Housing", "Drive Shaft", "Housing" }, Texts(output, "Content/Button000000/Text"));
			// Inside a sub-assembly the Tool000 button is interactable; at the top level it is
			// not.
			Assert.Matches("Tool000 \\| Image [^|]* \\| Button\r?\n", Dumps(output)[1]);
			Assert.Contains("(not interactable)", Dumps(output)[5]);
			// The sub-assembly was loaded from its own 000.gz.
			Assert.Contains("/000002/000.gz", output);
		}
	}

	// Search online by description or order number: the tree item is marked, the matching part blinks after loading.
	[Theory]
	[InlineData(0, "BEARING")]
	[InlineData(1, "6204")]
	public void Search(int field, string value)
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			// Tool003 opens the search, and each SearchField/Next steps one field, so 0 steps keep
			// Description and 1 step gives Order Number.
			string[] search = new[] { "click Tool003" }.Concat(Enumerable.Repeat("click SearchField/Next", field))
				.Concat(new[] { "type SearchInput " + value, "click TvSearch/Search", "wait 1", "dump TimedMessage/Window/Text" }).ToArray();
			string output = run.Play(Open("Gear Unit", search));

			// The request log shows the value sent in lower case, BEARING as bearing, and udp=0
			// for these ordinary fields.
			Assert.Contains("search_xml.php?model=company%2fdemo%2fGearUnit&field=" + (field == 0 ? "Description" : "Order%20Number") + "&value=" + value.ToLower() + "&udp=0", output);
			Assert.Equal("1 assemblies found!", Texts(output, "TimedMessage/Window/Text").Single());
			// The hit is marked on the root tree item and not on sub-assembly 000002.
			Assert.True(Marked(TreeItem("/")));
			Assert.False(Marked(TreeItem("/000002/")));

			// After the root is opened through the tree, the matching row 2 is tinted during its
			// blink while rows 0 and 1 stay white.
			Do("click \"Gear Unit\"", "click TreeOK", "wait 1.1");
			Assert.NotEqual(Color.white, IconColor(2));
			Assert.Equal(Color.white, IconColor(0));
			Assert.Equal(Color.white, IconColor(1));
		}
	}

	// Offline search in the downloaded files by a user-defined property; a search without hits clears the marks.
	[Fact]
	public void SearchOffline()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			// download5 stores the model locally, home0 returns to the menu, and the model is then
			// opened from Local, so the search has only downloaded files to read.
			string output = run.Play("wait 1", "click Cloud", "wait 1", "click \"Demo Products\"", "wait 1", "click \"Gear Unit\"", "wait 0.5", "click download5", "wait 3",
				"click home0", "wait 1", "click Local", "wait 1", "click \"Gear Unit\"", "wait 0.5", "click view4", "wait 2",
				"click Tool003", "click SearchField/Next", "click SearchField/Next", "dump SearchField/Text", "type SearchInput C45", "click TvSearch/Search", "wait 1");

			// Two Next steps reach Material, a user-defined property.
			Assert.Equal("Material", Texts(output, "SearchField/Text").Single());
			// No search_xml request appears, because the offline search never calls the server.
			Assert.DoesNotContain("search_xml", output);
			Assert.False(Marked(TreeItem("/")));
			Assert.True(Marked(TreeItem("/000002/")));
			// The branch holding the hit is shown, not just marked.
			Assert.True(TreeItem("/000002/").gameObject.activeInHierarchy);

			Do("click \"Shaft Assembly\"", "click TreeOK", "wait 1.1");
			Assert.Equal("Shaft Assembly", GameObject.Find("Canvas/Main/List/Modelname").GetComponent<Text>().text);
			// Inside Shaft Assembly the matching part, row 0, blinks.
			Assert.NotEqual(Color.white, IconColor(0));
			Assert.Equal(Color.white, IconColor(1));

			string none = Do("click Tool003", "type SearchInput nothing", "click TvSearch/Search", "wait 1", "dump TimedMessage/Window/Text");
			Assert.Equal("No assembly found!", Texts(none, "TimedMessage/Window/Text").Single());
			// A search without hits clears success and removes the earlier mark.
			Assert.False(GLB.searchData.success);
			Assert.False(Marked(TreeItem("/000002/")));
		}
	}

	// The documents list, a PDF with its page count and size, next and previous page, zoom, close.
	[Fact]
	public void Documents()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			// The dumps come in this order: the documents list, Tool005 with Housing selected, the
			// PDF dialog, the page label after Next and after Prev, the zoomed page, then the PDF
			// dialog and the documents window after closing.
			string output = run.Play(Open("Gear Unit",
				"click Tool005", "dump Documents/ScrollView", "click Documents/Close", "click Housing", "dump Tool005",
				"click \"Ball Bearing 6204\"", "click Tool005", "click \"BB-6204 - BB-6204.pdf\"", "wait 1", "dump PDFDialog",
				"click ButtonBar/Next", "dump PageLabel", "click ButtonBar/Prev", "dump PageLabel",
				"click Zoom", "slide Slider 2", "dump Content/Page", "click ButtonBar/Close", "dump Canvas/PDFDialog", "dump Canvas/Documents"));

			string[] dumps = Dumps(output);
			// Only BB-6204 has a document, listed as its order number and file name.
			Assert.Equal(new[] { "BB-6204 - BB-6204.pdf" }, Texts(dumps[0], "/Text"));
			Assert.Contains("(not interactable)", dumps[1]);
			// An A4 page of 595 by 842 points is rendered to a 1190x1684 texture, twice each side.
			Assert.Contains("Page size: (595.00, 842.00)", dumps[2]);
			Assert.Matches("Page \\| RawImage [^|]* texture 1190x1684", dumps[2]);
			// The document has two pages, and Next and Prev move between them.
			Assert.Equal(new[] { "1/2", "2/2", "1/2" }, Texts(output, "ButtonBar/PageLabel").Take(3));
			Assert.Contains("Page | RawImage 2560", dumps[5]);
			// Closing the PDF returns to the documents window, which is still open.
			Assert.Contains("/Canvas/PDFDialog | CanvasGroup alpha 0", dumps[6]);
			Assert.Contains("/Canvas/Documents | CanvasGroup alpha 1", dumps[7]);
		}
	}

	// The documents of documents.xml that have a file and an order number; for a selected part only its own.
	[Fact]
	public void DocumentsOfSelectedPart()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			File.Copy(ModelFile(server, "GearUnit", "documents/BB-6204.pdf"), ModelFile(server, "GearUnit", "documents/GU-101.pdf"));
			// The replaced documents.xml lists one valid row, a GU-101 row whose DrawingFile ends
			// in .pdf.pdf, a row with an empty order number and one without a file; only the first
			// two are expected, and the GU-101 entry opens the copied two-page GU-101.pdf.
			File.WriteAllText(ModelFile(server, "GearUnit", "documents/documents.xml"), "<Documents><Document OrderNumber=\"BB-6204\" DrawingFile=\"BB-6204.pdf\" />"
				+ "<Document OrderNumber=\"GU-101\" DrawingFile=\"GU-101.pdf.pdf\" /><Document OrderNumber=\"\" DrawingFile=\"none.pdf\" /><Document OrderNumber=\"GU-100\" /></Documents>");
			string output = run.Play(Open("Gear Unit",
				"click Tool005", "dump Documents/ScrollView", "click Documents/Close",
				"click Housing", "click Tool005", "dump Documents/ScrollView", "click \"GU-101 - GU-101.pdf\"", "wait 1", "dump PageLabel", "click ButtonBar/Close", "click Documents/Close",
				"click \"Shaft Assembly\"", "dump Tool005", "click \"Shaft Assembly\"", "dump Tool005"));

			string[] dumps = Dumps(output);
			Assert.Equal(new[] { "BB-6204 - BB-6204.pdf", "GU-101 - GU-101.pdf" }, Texts(dumps[0], "/Text"));
			// With Housing (GU-101) selected, only its own document is listed.
			Assert.Equal(new[] { "GU-101 - GU-101.pdf" }, Texts(dumps[1], "/Text"));
			Assert.Equal("1/2", Texts(dumps[2], "PageLabel").Single());
			// Selecting Shaft Assembly disables Tool005, and clicking it again unselects it and
			// enables the button for the whole model.
			Assert.Contains("(not interactable)", dumps[3]);
			Assert.DoesNotContain("(not interactable)", dumps[4]);
		}
	}

	// Add the buy part twice, change the amount, order with the sender's mail address the model requires.
	[Fact]
	public void ShoppingCart()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			// Tool008 twice puts the bearing in the cart with amount 2, Tool009 opens the cart,
			// and ordering asks for a mail address because the model requires one.
			string output = run.Play(Open("Gear Unit",
				"click \"Ball Bearing 6204\"", "click Tool008", "dump TimedMessage/Window/Text", "click Tool008", "click Tool009", "dump Amount",
				"type Amount 3", "submit Amount", "click Cart/Footer/Order", "dump Cart/MailPrompt",
				"type MailPrompt/Mail buyer@demo.example", "click MailPrompt/OK", "wait 1", "dump Cart/ScrollView", "dump Tool009"));

			string[] dumps = Dumps(output);
			Assert.Equal("Ball Bearing 6204 added to shopping cart!", Texts(dumps[0], "Text").Single());
			Assert.Matches("Amount \\| Image [^|]* \\| InputField \"2\"", dumps[1]);
			Assert.Contains("MailPrompt | CanvasGroup alpha 1", dumps[2]);
			// After the order is sent the cart is empty and its button disabled.
			Assert.DoesNotContain("BB-6204", dumps[3]);
			Assert.Contains("(not interactable)", dumps[4]);
			JsonElement order = TheOrder(server);
			// The copy and subject use the sender address typed in the prompt, and the recipient
			// comes from the model.
			Assert.Equal("order.php|yes|Gear Unit|BB-6204|3|orders@demo.example|buyer@demo.example|Order from buyer@demo.example",
				string.Join("|", new[] { "script", "requiresMailAddresses", "modelName", "number[]", "quantity[]", "to", "cc", "subject" }.Select(f => Field(order, f))));
			// The typed address is kept in PlayerPrefs.
			Assert.Equal("buyer@demo.example", PlayerPrefs.GetString("ModelSenderMail", ""));
		}
	}

	// Removing after a confirmation (Cancel keeps the row), deleting all, an amount that is no number,
	// and an order sent at once to the sender when the model requires no mail address.
	[Fact]
	public void ShoppingCartRemoveAndOrderWithoutMail()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			// A sender address is saved before the run; the Pump's order later goes to it without
			// a prompt.
			PlayerPrefs.SetString("ModelSenderMail", "me@demo.example");
			string output = run.Play(Open("Pump",
				"click \"Mechanical Shaft Seal\"", "click Tool008", "click Tool009",
				"click RemoveBtn", "click ConfirmDialog/Cancel", "dump Cart/ScrollView",
				"click RemoveBtn", "click ConfirmDialog/OK", "dump Canvas/Cart", "dump Tool009",
				"click Tool008", "click Tool009", "click DeleteAll", "click ConfirmDialog/OK", "wait 0.1", "dump Cart/ScrollView",
				"click Tool008", "click Tool008", "click Tool009", "type Amount x", "submit Amount", "click Cart/Footer/Order", "wait 1", "dump Cart/MailPrompt"));

			string[] dumps = Dumps(output);
			// Cancel in the confirmation keeps the SE-2030 row.
			Assert.Contains("Content/SE-2030/Number | Text \"SE-2030\"", dumps[0]);
			// Removing the only row hides the cart and disables its button.
			Assert.Contains("/Canvas/Cart | CanvasGroup alpha 0", dumps[1]);
			Assert.DoesNotContain("SE-2030", dumps[1]);
			Assert.Contains("(not interactable)", dumps[2]);
			Assert.DoesNotContain("SE-2030", dumps[3]);
			// The amount x is no number, so the quantity stays 2 from the two Tool008 clicks, and
			// the order is sent without showing the mail prompt.
			Assert.Contains("MailPrompt | CanvasGroup alpha 0", dumps[4]);
			JsonElement order = TheOrder(server);
			// requiresMailAddresses is empty for the Pump, and both to and cc are the saved sender
			// address.
			Assert.Equal("order.php||Pump|SE-2030|2|me@demo.example|me@demo.example",
				string.Join("|", new[] { "script", "requiresMailAddresses", "modelName", "number[]", "quantity[]", "to", "cc" }.Select(f => Field(order, f))));
		}
	}

	// Rotate with the mouse, zoom with the wheel, explode with shift and the wheel, a zoom box, centre on the
	// part, on the model.
	[Fact]
	public void Camera()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			// The model is loaded first; the steps below then work on the live camera and parts
			// through Do.
			run.Play(Open("Gear Unit"));
			MultiTouchCameraEx camera = UnityEngine.Camera.main.GetComponent<MultiTouchCameraEx>();
			Transform bb = GameObject.Find("bb").transform;
			Transform[] parts = Enumerable.Range(1, 3).Select(i => GameObject.Find("ModelManager/GearUnit/00000" + i).transform).ToArray();
			float distance = Vector3.Distance(camera.transform.position, bb.position);
			float left = parts[0].position.x;
			// The camera starts at a rotation of -45, which centring on the model restores at the
			// end.
			Assert.Equal(-45f, camera.curRotY);

			Do("mouse 600 300 down", "mouse 700 300", "mouse 700 300 up");
			Assert.NotEqual(-45f, camera.curRotY);
			Do("wheel -1");
			// A wheel step of -1 zooms out, moving the camera more than 0.1 further from bb.
			Assert.True(Vector3.Distance(camera.transform.position, bb.position) > distance + 0.1f);
			Do("key left shift down", "wheel -3", "key left shift up");
			// Shift with the wheel explodes the model: part 000001 moves left by more than 0.1.
			Assert.True(parts[0].position.x < left - 0.1f);
			// A zoom box that hits nothing leaves the zoom range as it was.
			Do("key left shift down", "mouse 1100 150 down", "mouse 1200 100", "mouse 1200 100 up", "key left shift up");
			// The distance is measured again after the zoom box, so the next step only checks that
			// the wheel still zooms in.
			distance = Vector3.Distance(camera.transform.position, bb.position);
			Do("wheel 1");
			Assert.True(Vector3.Distance(camera.transform.position, bb.position) < distance - 0.1f);

			Do("click \"Ball Bearing 6204\"", "click Tool012");
			// Tool012 centres bb on the selected bearing, part 000003, within 0.001.
			Assert.True(Vector3.Distance(bb.position, parts[2].GetComponentInChildren<MeshRenderer>().bounds.center) < 0.001f);
			Do("click Tool011");
			// The model bounds start from part 000001 and take in every part's corners; Tool011
			// must put bb at their centre.
			Bounds model = parts[0].GetComponentInChildren<MeshRenderer>().bounds;
			foreach (Transform part in parts)
			{
				model.Encapsulate(part.GetComponentInChildren<MeshRenderer>().bounds.min);
				model.Encapsulate(part.GetComponentInChildren<MeshRenderer>().bounds.max);
			}
			Assert.True(Vector3.Distance(bb.position, model.center) < 0.001f, bb.position + " " + model.center);
			Assert.Equal(-45f, camera.curRotY);
		}
	}

	// With the DirectLoad start option: render mode normal and transparent, the list and the properties on and off.
	[Fact]
	public void RenderModeListAndProperties()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			// DirectLoad is a start option, so the built player runs as its own process; it finds
			// the saved login through the HOME set for this run, and quit ends it so its output
			// can be read to the end.
			string output = run.PlayProcess(new[] { "DirectLoad=" + server.Url + "/company/demo/GearUnit" }, "wait 2", "dump ModelManager",
				"click RenderMode/Next", "dump ModelManager", "dump RenderMode/Text", "click RenderMode/Prev", "dump ModelManager",
				"click Tool006", "dump Canvas/Main", "click Tool006", "click Tool007", "dump Canvas/Main", "click Tool007", "dump Canvas/Main", "quit");

			string[] dumps = Dumps(output);
			// Materials are named O or T before the colour: normal mode gives opaque #CC4C26FF,
			// and transparent mode gives the same colour with alpha 40 hex.
			Assert.Contains("000001/Mesh1 | Mesh 8 vertices 12 triangles | Material \"OCC4C26\" #CC4C26FF", dumps[0]);
			Assert.Contains("000001/Mesh1 | Mesh 8 vertices 12 triangles | Material \"TCC4C2640\" #CC4C2640", dumps[1]);
			Assert.Equal("Transparent", Texts(dumps[2], "Text").Single());
			Assert.Contains("Material \"OCC4C26\" #CC4C26FF", dumps[3]);
			// Tool006 hides the list and leaves the properties; a second click shows the list
			// again, and Tool007 then hides the properties until it is clicked once more.
			Assert.DoesNotContain("/Canvas/Main/List", dumps[4]);
			Assert.Contains("/Canvas/Main/Properties", dumps[4]);
			Assert.Contains("/Canvas/Main/List", dumps[5]);
			Assert.DoesNotContain("/Canvas/Main/Properties", dumps[5]);
			Assert.Contains("/Canvas/Main/Properties", dumps[6]);
		}
	}

	// Pressing and holding shows version, device, draw calls, vertices, triangles and frames per second.
	[Fact]
	public void InfoOverlay()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			// Holding the mouse at 5,5 for 1.5 seconds opens the info panel, and releasing it
			// empties the text.
			string output = run.Play(Open("Gear Unit",
				"mouse 5 5 down", "wait 1.5", "dump InfoPanel", "mouse 5 5 up", "dump InfoPanel",
				"click \"Ball Bearing 6204\"", "mouse 5 5 down", "wait 1.5", "dump InfoPanel", "mouse 5 5 up"));

			List<string> info = Texts(output, "InfoPanel/Info");
			// The dump prints line breaks as a backslash followed by n, which the pattern matches
			// literally; the whole model counts 3 draw calls, 24 vertices and 36 triangles, three
			// parts of 8 and 12.
			Assert.Matches("^<b>VERSION:</b> .+\\\\n<b>GPU:</b> .+ 1280x720\\\\n<b>CPU:</b> .+\\\\n<b>DRAWCALLS:</b> 3 \\(0\\)\\\\n<b>VERTS:</b> 24 \\(0\\)\\\\n<b>TRIS:</b> 36 \\(0\\)\\\\n<b>FPS:</b> 30", info[0]);
			Assert.Equal("", info[1]);
			// With a part selected, the counts cover only that part: one draw call, 8 vertices and
			// 12 triangles.
			Assert.Contains("<b>DRAWCALLS:</b> 1\\n<b>VERTS:</b> 8\\n<b>TRIS:</b> 12\\n<b>FPS:</b>", info[2]);
		}
	}

	// A message box closes with OK; Home goes back to the menu.
	[Fact]
	public void MessageBoxAndHome()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			run.Play(Open("Gear Unit"));
			// ShowMessage is called directly on the loaded ModelManager, and Do then dumps and
			// closes the dialog.
			GameObject.Find("ModelManager").GetComponent<ModelManager>().ShowMessage("Hello");
			string shown = Do("dump Canvas/MessageDialog", "click MessageDialog/OK", "dump Canvas/MessageDialog");
			Assert.Contains("/Canvas/MessageDialog | CanvasGroup alpha 1", Dumps(shown)[0]);
			Assert.Equal("Hello", Texts(shown, "Window/Message").First());
			Assert.Contains("/Canvas/MessageDialog | CanvasGroup alpha 0", Dumps(shown)[1]);

			string home = Do("click Tool015", "wait 1", "dump Canvas/Grid");
			// Tool015 leaves the viewer: the ModelManager is gone and the menu grid shows Cloud
			// and Local.
			Assert.Null(GameObject.Find("ModelManager"));
			Assert.Equal(new[] { "Cloud", "Local" }, Texts(home, "/Text"));
		}
	}

	// info.xml with a byte order mark: units, a value without unit, RotateTo, user-defined properties of the
	// model and of a part, which also fill the search menu.
	[Fact]
	public void InfoXmlParsing()
	{
		using (CatalogServer server = new CatalogServer())
		using (PlayerRun run = Start(server))
		{
			string info = ModelFile(server, "GearUnit", "data/info.xml");
			// Drops the Units of the Weight property and adds a RotateTo turning Z by 90 before
			// the UDPs; both replacements only work if these exact strings are in the sample
			// info.xml.
			string xml = File.ReadAllText(info).Replace("<Property DisplayName=\"Weight\" Value=\"8.2\" Units=\"kg\" />", "<Property DisplayName=\"Weight\" Value=\"8.2\" />")
				.Replace("<UDPs>", "<RotateTo X=\"0\" Y=\"0\" Z=\"90\" /><UDPs>");
			// The file is written as UTF-8 with a byte order mark, which the parser must accept.
			File.WriteAllText(info, xml, new UTF8Encoding(true));
			string output = run.Play(Open("Gear Unit", "dump Properties", "click Housing", "dump Statusbar/Text", "dump Properties",
				"click Tool003", "click SearchField/Next", "click SearchField/Next", "click SearchField/Next", "click SearchField/Next", "dump SearchField/Text"));

			string[] dumps = Dumps(output);
			Assert.Equal(new[] { "<b>Material: </b><i><color=grey>Cast iron</color></i>", "<b>Supplier: </b><i><color=grey>Demo Works</color></i>" }, Texts(dumps[0], "/Text"));
			// The Weight without a unit is shown as 8.2g.
			Assert.Equal("Description: Housing, Order Number: GU-101, Dimension: 300 x 200 x 100mm, Weight: 8.2g", Texts(dumps[1], "Text").Single());
			Assert.Equal(new[] { "<b>Material: </b><i><color=grey>Cast iron</color></i>", "<b>Finish: </b><i><color=grey>Painted RAL 5015</color></i>" }, Texts(dumps[2], "/Text"));
			// Four Next steps reach Finish, which only the Housing's properties hold, so part
			// properties also fill the search menu.
			Assert.Equal("Finish", Texts(dumps[3], "Text").Single());
			// Part 000001 ends at (0, 0, -1.5), the position it takes in the rotated model.
			Assert.True(Vector3.Distance(new Vector3(0, 0, -1.5f), GameObject.Find("ModelManager/GearUnit/000001").transform.position) < 0.001f);
		}
	}
}
