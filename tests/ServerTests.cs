/*
 * Exercises the catalogue server process over HTTP the way the client does, sending each request
 * with UnityWebRequest and WWWForm and reading the answer straight away. Every test starts its own
 * CatalogServer over a fresh copy of the sample catalogue and stops it on dispose, so uploads,
 * publishes, removals and order files never carry over between tests. Tests whose answers go
 * through DataModule's parsers also open a PlayerRun first, because those parsers fill static
 * lists and flags that ReadCatalogue and Listed then read back.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The catalogue server stand-in, called as the client calls it (UnityWebRequest, WWWForm).
public class ServerTests
{
	/// <summary>
	/// Callers read error and downloadHandler right after this returns, without waiting, so they
	/// rely on SendWebRequest having finished the exchange by then.
	/// </summary>
	static UnityWebRequest Call(CatalogServer server, string pathAndQuery, WWWForm form = null)
	{
		// A null form means GET and any form means POST; pathAndQuery is appended unescaped, so
		// callers escape their own query values.
		UnityWebRequest web = form == null ? UnityWebRequest.Get(server.Url + pathAndQuery) : UnityWebRequest.Post(server.Url + pathAndQuery, form);
		web.SendWebRequest();
		return web;
	}

	// A login call as the menu makes it: company and user in the query, the password in the form.
	static UnityWebRequest Login(CatalogServer server, string script, string company, string user, string password)
	{
		WWWForm form = new WWWForm();
		form.AddField("password", password);
		// Company and user are escaped into the query string, while the password is only sent in
		// the POST body.
		return Call(server, "/Unity/" + script + "?company=" + UnityWebRequest.EscapeURL(company) + "&user=" + UnityWebRequest.EscapeURL(user), form);
	}

	// The catalogue as the menu reads it; true when the account is an admin.
	static bool ReadCatalogue(CatalogServer server, string user, string password)
	{
		UnityWebRequest web = Login(server, "sppme.php", "Demo", user, password);
		Assert.Null(web.error);
		// The parsed catalogue lands in DataModule.onlineItems, which Listed searches; isAdmin is
		// static too, so the result reports the account of the most recent parse.
		Assert.True(DataModule.ParseJSON(web.downloadHandler.text, true));
		return DataModule.isAdmin;
	}

	static ModelEntry Listed(string description)
	{
		// List.Find gives null when no entry matches, which the removal test asserts on; with
		// duplicate descriptions only the first is returned.
		return DataModule.onlineItems.Find(e => e.description == description);
	}

	[Fact]
	public void LoginsAndCatalogues()
	{
		using (PlayerRun run = new PlayerRun())
		using (CatalogServer server = new CatalogServer())
		{
			// The company is sent in lower case yet the credentials come back as "Demo", so the
			// server matches the company regardless of case and answers with its stored spelling.
			Assert.True(DataModule.ParseCredentials(Login(server, "check_credentials.php", "demo", "Demo", "demo").downloadHandler.text));
			Assert.Equal("Demo", DataModule.credentials.company);
			Assert.False(DataModule.credentials.isAdmin);
			Assert.True(DataModule.ParseCredentials(Login(server, "check_credentials.php", "Demo", "Admin", "admin").downloadHandler.text));
			Assert.True(DataModule.credentials.isAdmin);
			// A wrong password is not an HTTP failure: the request succeeds and the body is an
			// empty JSON array.
			UnityWebRequest refused = Login(server, "check_credentials.php", "Demo", "Demo", "wrong");
			Assert.Null(refused.error);
			Assert.Equal("[]", refused.downloadHandler.text);

			Assert.False(ReadCatalogue(server, "Demo", "demo"));
			// The expected array fixes the order the catalogue comes back in, folder node first,
			// so a change in the server's ordering fails here.
			Assert.Equal(new[] { "Demo Products", "Gear Unit", "Pump", "Wall Bracket" }, DataModule.onlineItems.ConvertAll(e => e.description));
			Assert.Equal("flat", Listed("Wall Bracket").node_type);
			// The pump hangs under the folder node through a parent_id equal to the folder's
			// node_id.
			Assert.Equal(Listed("Demo Products").node_id, Listed("Pump").parent_id);
			Assert.Equal("company/demo/GearUnit", Listed("Gear Unit").path);
			Assert.True(ReadCatalogue(server, "Admin", "admin"));
			// A refused catalogue login must not answer with anything that starts like a JSON
			// array.
			Assert.False(Login(server, "sppme.php", "Demo", "Demo", "wrong").downloadHandler.text.StartsWith("["));
		}
	}

	[Fact]
	public void UploadPublishAndRemoveAModel()
	{
		using (PlayerRun run = new PlayerRun())
		using (CatalogServer server = new CatalogServer())
		{
			// The bytes hold CR LF, dashes and a zero, as a gzip file may, beside the form's boundary lines.
			byte[] data = Encoding.ASCII.GetBytes("\r\n--\r\n\u0000\u00ff-- x\r\n");
			data[data.Length - 1] = 0xff;
			WWWForm form = new WWWForm();
			form.AddField("CompanyFolder", "demo");
			form.AddField("FilePath", "NewModel/NewModel.png");
			form.AddBinaryData("theFile", data, "NewModel/NewModel.png", "application/zip");
			Assert.Null(Call(server, "/Unity/upload_file.php", form).error);
			// The upload must land byte for byte at FilePath below the company folder, so the
			// multipart parser must not cut the payload at its CR LF and dash sequences.
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(server.Folder, "company", "demo", "NewModel", "NewModel.png")));
			WWWForm escape = new WWWForm();
			escape.AddField("CompanyFolder", "demo");
			// From company/demo, three ../ steps climb to company, to the catalogue root and then
			// to its parent, which is why both places are checked below.
			escape.AddField("FilePath", "../../../escaped.txt");
			escape.AddBinaryData("theFile", data, "escaped.txt", "application/zip");
			Assert.True(Call(server, "/Unity/upload_file.php", escape).isHttpError);
			Assert.False(File.Exists(Path.Combine(server.Folder, "escaped.txt")));
			Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(server.Folder), "escaped.txt")));

			string publish = "/Unity/publish_model.php?CompanyName=demo&ModelFolder=NewModel&ModelName=" + UnityWebRequest.EscapeURL("New Model") + "&ImageName=NewModel.png&UserName=Admin&Version=";
			// Publishing twice, as versions 2 and 3, must leave a single catalogue entry carrying
			// the later version.
			Assert.Null(Call(server, publish + "2").error);
			Assert.Null(Call(server, publish + "3").error);
			ReadCatalogue(server, "Demo", "demo");
			Assert.Single(DataModule.onlineItems.FindAll(e => e.description == "New Model"));
			ModelEntry added = Listed("New Model");
			Assert.Equal("company/demo/NewModel", added.path);
			Assert.Equal("NewModel.png", added.image);
			Assert.Equal("3", added.version);
			Assert.Equal("flat", added.node_type);
			// The image is fetched back through the entry's path and image name, tying the
			// published record to the uploaded file.
			Assert.Equal(data, Call(server, "/" + added.path + "/" + added.image).downloadHandler.data);

			string remove = "/Unity/remove_model.php?CompanyName=Demo&ModelName=NewModel.png&UserName=";
			// A non-admin user is refused with an HTTP error and the model stays listed; the admin
			// call then removes it while other entries remain.
			Assert.True(Call(server, remove + "Demo").isHttpError);
			ReadCatalogue(server, "Demo", "demo");
			Assert.NotNull(Listed("New Model"));
			Assert.Null(Call(server, remove + "Admin").error);
			ReadCatalogue(server, "Demo", "demo");
			Assert.Null(Listed("New Model"));
			Assert.NotNull(Listed("Wall Bracket"));
		}
	}

	/// <summary>
	/// udp=1 searches user-defined properties and udp=0 ordinary ones; hits are a JSON array of
	/// info.xml paths, the model's own or a sub-assembly's, and Material c45 is found only as a
	/// user-defined property, so the ordinary search returns an empty array.
	/// </summary>
	[Theory]
	[InlineData("Order Number", "6204", "0", "[\"company/demo/GearUnit/data/info.xml\"]")]
	[InlineData("Material", "c45", "1", "[\"company/demo/GearUnit/data/000002/info.xml\"]")]
	[InlineData("Material", "c45", "0", "[]")]
	public void SearchByPropertyAndUserDefinedProperty(string field, string value, string udp, string expected)
	{
		using (CatalogServer server = new CatalogServer())
		{
			// The model path is escaped as a whole, so its slashes are escaped too.
			UnityWebRequest web = Call(server, "/Unity/search_xml.php?model=" + UnityWebRequest.EscapeURL("company/demo/GearUnit") + "&field=" + UnityWebRequest.EscapeURL(field) + "&value=" + UnityWebRequest.EscapeURL(value) + "&udp=" + udp);
			Assert.Null(web.error);
			Assert.Equal(expected, web.downloadHandler.text);
		}
	}

	[Fact]
	public void AnOrderIsKeptAsAFile()
	{
		using (CatalogServer server = new CatalogServer())
		{
			WWWForm form = new WWWForm();
			form.AddField("action", "send_order");
			form.AddField("to", "orders@demo.example");
			form.AddField("number[]", "BB-6204");
			form.AddField("quantity[]", 2);
			form.AddField("number[]", "GU-100");
			form.AddField("quantity[]", 1);
			// Both order scripts get the same form, and each must write one JSON file into the
			// orders folder.
			Assert.Null(Call(server, "/Unity/order.php", form).error);
			Assert.Null(Call(server, "/Unity/shop_order.php", form).error);
			string[] files = Directory.GetFiles(Path.Combine(server.Folder, "orders"));
			// GetFiles gives no set order; after sorting, the order.php file is expected first, so
			// the test relies on file names sorting in the order the orders were written.
			Array.Sort(files);
			Assert.Equal(2, files.Length);
			JsonNode order = JsonNode.Parse(File.ReadAllText(files[0]));
			Assert.Equal("order.php", (string)order["script"]);
			Assert.Equal("orders@demo.example", (string)order["to"]);
			// Repeated "number[]" and "quantity[]" fields are kept as arrays in send order, and
			// the integer quantities come back as strings.
			Assert.Equal("[\"BB-6204\",\"GU-100\"]", order["number[]"].ToJsonString());
			Assert.Equal("[\"2\",\"1\"]", order["quantity[]"].ToJsonString());
			Assert.Equal("shop_order.php", (string)JsonNode.Parse(File.ReadAllText(files[1]))["script"]);
		}
	}

	[Fact]
	public void FilesAreServedFromTheCatalogueOnly()
	{
		using (CatalogServer server = new CatalogServer())
		{
			string documents = "/company/demo/GearUnit/documents/documents.xml";
			UnityWebRequest file = Call(server, documents);
			Assert.Null(file.error);
			Assert.Equal(File.ReadAllBytes(server.Folder + documents), file.downloadHandler.data);

			// A missing file gives a 404 status, which UnityWebRequest reports as this error text.
			Assert.Equal("HTTP/1.1 404 Not Found", Call(server, "/company/demo/GearUnit/none.pdf").error);
			// A file beside the catalogue folder, whose name starts like the folder's: "..%2f" reaches the server unresolved.
			string outside = server.Folder + "-secret.txt";
			File.WriteAllText(outside, "secret");
			// The sibling file lies outside Folder, which Dispose deletes, so it is removed here
			// even when an assertion fails.
			try
			{
				// The server receives "/..%2f" plus the sibling's name; resolved against the
				// catalogue folder, that names the sibling file, which must still answer 404
				// without its content.
				UnityWebRequest web = Call(server, "/..%2f" + Path.GetFileName(outside));
				Assert.Equal("HTTP/1.1 404 Not Found", web.error);
				Assert.DoesNotContain("secret", web.downloadHandler.text);
			}
			finally { File.Delete(outside); }
		}
	}
}
