// Stands in for the catalogue server: answers the client's /Unity/*.php calls from the files of a catalogue folder.
//
// Start: Server PORT [CATALOG]. It listens on http://127.0.0.1:PORT/ and serves CATALOG, by default the folder
// "catalog" beside Server.csproj. Layout of the catalogue folder:
//   accounts.json                       [{"Company","User","Password","isAdmin"}], isAdmin "1" or "0"
//   company/<company>/catalog.json      the company's catalogue: a JSON array of entries with the fields that
//                                       ModelEntry.FromJSON reads (description, image, path, order_script,
//                                       order_mail, canPurchase, requiresMailAddresses, server, company, toolkit,
//                                       projectName, category, company_id, node_id, parent_id, node_type, version);
//                                       "admin" is added per reply
//   company/<company>/<model>/          a model: folders.txt, <model>.png, data/info.xml, data/000.gz,
//                                       data/<subfolder>/..., documents/documents.xml and its PDFs
//   orders/order-<time>.json            one file per order received, the form fields as a JSON object
// Company folders are named in lower case; a company from a request is lowercased for its folder, and compared
// with accounts without case. Entry paths are relative to the catalogue folder ("company/demo/GearUnit").
// Endpoints:
//   POST /Unity/check_credentials.php?company&user (password)  [account] when it matches, [] otherwise
//   POST /Unity/sppme.php?company&user (password)              the company's catalogue with "admin", or a text
//   POST /Unity/upload_file.php (CompanyFolder, FilePath, theFile) stores company/<CompanyFolder>/<FilePath>
//   GET  /Unity/publish_model.php?CompanyName&ModelFolder&ModelName&ImageName&UserName&Version
//                                                             adds or updates the flat entry company/<c>/<folder>
//   GET  /Unity/remove_model.php?CompanyName&ModelName&UserName  for an admin, removes the entry with that image
//   GET  /Unity/search_xml.php?model&field&value&udp          paths of the matching info.xml files under model/data
//   POST /Unity/<order script>                                keeps the order form in orders/
//   GET  any other path                                       the file under the catalogue folder, else 404
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml;

/// <summary>
/// Serves one request at a time: the loop in Main calls Handle before it takes the next context,
/// and Main sets root before the first request. Handle picks a handler from the unescaped path;
/// upload and order replies need POST, while the other named endpoints answer any method. Each
/// handler returns a Reply that Handle writes out, and any exception becomes a 500 with its
/// message. The accounts and catalogue files are read from disk again for every request, and
/// changes are written straight back. The password and upload fields come from ReadForm, which
/// reads url-encoded or multipart bodies.
/// </summary>
public static class Program
{
	static string root;
	static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	static readonly JsonSerializerOptions fileOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };

	public static int Main(string[] args)
	{
		if (args.Length < 1)
		{
			Console.WriteLine("usage: Server PORT [CATALOG]");
			return 1;
		}
		int port = int.Parse(args[0]);
		root = Path.GetFullPath(args.Length > 1 ? args[1] : DefaultCatalog());
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("Listening on http://127.0.0.1:" + port + "/ serving " + root);
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			Handle(context);
		}
	}

	static string DefaultCatalog()
	{
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Server.csproj")))
		{
			dir = dir.Parent;
		}
		return Path.Combine(dir != null ? dir.FullName : Directory.GetCurrentDirectory(), "catalog");
	}

	static void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		int status;
		string note;
		try
		{
			string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
			NameValueCollection q = request.QueryString;
			Reply reply;
			if (path == "/Unity/check_credentials.php")
			{
				reply = CheckCredentials(q["company"], q["user"], ReadForm(request).Get("password"));
			}
			else if (path == "/Unity/sppme.php")
			{
				reply = Catalogue(q["company"], q["user"], ReadForm(request).Get("password"));
			}
			else if (path == "/Unity/upload_file.php" && request.HttpMethod == "POST")
			{
				reply = Upload(ReadForm(request));
			}
			else if (path == "/Unity/publish_model.php")
			{
				reply = Publish(q["CompanyName"], q["ModelFolder"], q["ModelName"], q["ImageName"], q["Version"]);
			}
			else if (path == "/Unity/remove_model.php")
			{
				reply = Remove(q["CompanyName"], q["ModelName"], q["UserName"]);
			}
			else if (path == "/Unity/search_xml.php")
			{
				reply = Search(q["model"], q["field"], q["value"], q["udp"]);
			}
			else if (path.StartsWith("/Unity/") && request.HttpMethod == "POST")
			{
				reply = Order(path.Substring(7), ReadForm(request));
			}
			else
			{
				reply = ServeFile(path);
			}
			status = reply.status;
			note = reply.note;
			context.Response.StatusCode = status;
			if (reply.contentType != null)
			{
				context.Response.ContentType = reply.contentType;
			}
			context.Response.ContentLength64 = reply.body.Length;
			context.Response.OutputStream.Write(reply.body, 0, reply.body.Length);
		}
		catch (Exception ex)
		{
			status = 500;
			note = ex.Message;
			try
			{
				byte[] body = Encoding.UTF8.GetBytes("500 " + ex.Message);
				context.Response.StatusCode = 500;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
			}
			catch
			{
			}
		}
		context.Response.Close();
		Console.WriteLine(request.HttpMethod + " " + request.RawUrl + " -> " + status + (string.IsNullOrEmpty(note) ? "" : " (" + note + ")"));
	}

	class Reply
	{
		public int status;
		public byte[] body;
		public string contentType;
		public string note;
	}

	static Reply Text(int status, string text, string note = null)
	{
		return new Reply { status = status, body = Encoding.UTF8.GetBytes(text), contentType = "text/plain; charset=utf-8", note = note };
	}

	static Reply Json(JsonNode node, string note = null)
	{
		return new Reply { status = 200, body = Encoding.UTF8.GetBytes(node.ToJsonString(jsonOptions)), contentType = "application/json; charset=utf-8", note = note };
	}

	// ----- accounts and catalogues -----

	static JsonArray ReadArray(string fileName)
	{
		if (!File.Exists(fileName))
		{
			return new JsonArray();
		}
		return JsonNode.Parse(File.ReadAllText(fileName)).AsArray();
	}

	static void WriteArray(string fileName, JsonArray array)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(fileName));
		File.WriteAllText(fileName, array.ToJsonString(fileOptions) + "\n");
	}

	static string Str(JsonNode node, string name)
	{
		JsonNode value = node[name];
		return value == null ? "" : value.ToString();
	}

	static JsonObject FindAccount(string company, string user, string password)
	{
		foreach (JsonNode account in ReadArray(Path.Combine(root, "accounts.json")))
		{
			if (string.Equals(Str(account, "Company"), company ?? "", StringComparison.OrdinalIgnoreCase) && Str(account, "User") == (user ?? "") && (password == null || Str(account, "Password") == password))
			{
				return account.AsObject();
			}
		}
		return null;
	}

	static string CompanyFolder(string company)
	{
		return "company/" + (company ?? "").ToLowerInvariant();
	}

	static string CatalogueFile(string company)
	{
		return Inside(CompanyFolder(company) + "/catalog.json");
	}

	// The full path of a relative path, or null when it leaves the catalogue folder.
	static string Inside(string relative)
	{
		string full = Path.GetFullPath(Path.Combine(root, relative.TrimStart('/')));
		if (!full.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
		{
			return null;
		}
		return full;
	}

	static Reply CheckCredentials(string company, string user, string password)
	{
		JsonArray result = new JsonArray();
		JsonObject account = FindAccount(company, user, password ?? "");
		if (account != null)
		{
			result.Add(account.DeepClone());
		}
		return Json(result, account != null ? "valid" : "invalid");
	}

	static Reply Catalogue(string company, string user, string password)
	{
		JsonObject account = FindAccount(company, user, password ?? "");
		if (account == null)
		{
			return Text(200, "Invalid login", "invalid");
		}
		string admin = Str(account, "isAdmin") == "1" ? "1" : "0";
		JsonArray result = new JsonArray();
		foreach (JsonNode entry in ReadArray(CatalogueFile(company)))
		{
			JsonObject e = entry.DeepClone().AsObject();
			e["admin"] = admin;
			result.Add(e);
		}
		return Json(result, result.Count + " entries");
	}

	static Reply Upload(Form form)
	{
		string folder = form.Get("CompanyFolder");
		string filePath = form.Get("FilePath");
		byte[] data;
		if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(filePath) || !form.files.TryGetValue("theFile", out data))
		{
			return Text(400, "CompanyFolder, FilePath and theFile are needed");
		}
		string companyDir = Inside(CompanyFolder(folder));
		string fileName = companyDir == null ? null : Path.GetFullPath(Path.Combine(companyDir, filePath.TrimStart('/')));
		if (fileName == null || !fileName.StartsWith(companyDir + Path.DirectorySeparatorChar, StringComparison.Ordinal))
		{
			return Text(403, "path outside the company folder");
		}
		Directory.CreateDirectory(Path.GetDirectoryName(fileName));
		File.WriteAllBytes(fileName, data);
		string stored = Path.GetRelativePath(root, fileName).Replace('\\', '/');
		return Text(200, "OK " + stored, stored + ", " + data.Length + " bytes");
	}

	static Reply Publish(string company, string folder, string name, string image, string version)
	{
		if (string.IsNullOrEmpty(company) || string.IsNullOrEmpty(folder))
		{
			return Text(400, "CompanyName and ModelFolder are needed");
		}
		string fileName = CatalogueFile(company);
		if (fileName == null)
		{
			return Text(403, "path outside the catalogue");
		}
		string path = CompanyFolder(company) + "/" + folder;
		JsonArray catalogue = ReadArray(fileName);
		JsonObject entry = null;
		foreach (JsonNode e in catalogue)
		{
			if (Str(e, "node_type") == "flat" && Str(e, "path") == path)
			{
				entry = e.AsObject();
			}
		}
		bool added = entry == null;
		if (added)
		{
			entry = new JsonObject
			{
				["description"] = "",
				["image"] = "",
				["path"] = path,
				["order_script"] = "",
				["order_mail"] = "",
				["canPurchase"] = "0",
				["requiresMailAddresses"] = "1",
				["server"] = "",
				["company"] = company,
				["toolkit"] = "0",
				["projectName"] = "",
				["category"] = "",
				["company_id"] = company.ToLowerInvariant(),
				["node_id"] = "-1",
				["parent_id"] = "-1",
				["node_type"] = "flat",
				["version"] = "1"
			};
			catalogue.Add(entry);
		}
		entry["description"] = name ?? "";
		entry["image"] = image ?? "";
		entry["version"] = string.IsNullOrEmpty(version) ? "1" : version;
		WriteArray(fileName, catalogue);
		return Text(200, (added ? "added " : "updated ") + path, (added ? "added " : "updated ") + path);
	}

	static Reply Remove(string company, string image, string user)
	{
		JsonObject account = FindAccount(company, user, null);
		if (account == null || Str(account, "isAdmin") != "1")
		{
			return Text(403, "not an admin account", "refused");
		}
		string fileName = CatalogueFile(company);
		if (fileName == null)
		{
			return Text(403, "path outside the catalogue");
		}
		JsonArray catalogue = ReadArray(fileName);
		for (int i = 0; i < catalogue.Count; i++)
		{
			if (Str(catalogue[i], "image") == (image ?? ""))
			{
				string path = Str(catalogue[i], "path");
				catalogue.RemoveAt(i);
				WriteArray(fileName, catalogue);
				return Text(200, "removed " + path, "removed " + path);
			}
		}
		return Text(404, "no model with image " + image, "not found");
	}

	// ----- search: as TvSearch.SearchInFile matches offline -----

	static Reply Search(string model, string field, string value, string udp)
	{
		JsonArray result = new JsonArray();
		string dataDir = Inside((model ?? "") + "/data");
		if (dataDir != null && Directory.Exists(dataDir))
		{
			List<string> files = new List<string>(Directory.GetFiles(dataDir, "info.xml", SearchOption.AllDirectories));
			files.Sort(StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (SearchInFile(file, field ?? "", (value ?? "").ToLowerInvariant(), udp == "1"))
				{
					result.Add(Path.GetRelativePath(root, file).Replace('\\', '/'));
				}
			}
		}
		return Json(result, result.Count + " found");
	}

	static bool SearchInFile(string fileName, string field, string value, bool udpSearch)
	{
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.XmlResolver = null;
		settings.DtdProcessing = DtdProcessing.Ignore;
		using (XmlReader reader = XmlReader.Create(fileName, settings))
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element && reader.Name == (udpSearch ? "UDP" : "Property"))
				{
					string displayName = reader.GetAttribute("DisplayName");
					string displayValue = reader.GetAttribute("Value");
					if (!string.IsNullOrEmpty(displayName) && displayName == field && !string.IsNullOrEmpty(displayValue) && displayValue.ToLowerInvariant().Contains(value))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	// ----- orders -----

	static Reply Order(string script, Form form)
	{
		JsonObject order = new JsonObject();
		order["script"] = script;
		foreach (KeyValuePair<string, string> field in form.fields)
		{
			if (field.Key.EndsWith("[]"))
			{
				if (order[field.Key] == null)
				{
					order[field.Key] = new JsonArray();
				}
				order[field.Key].AsArray().Add(field.Value);
			}
			else
			{
				order[field.Key] = field.Value;
			}
		}
		string dir = Path.Combine(root, "orders");
		Directory.CreateDirectory(dir);
		string stamp = "order-" + DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff");
		string fileName = Path.Combine(dir, stamp + ".json");
		for (int n = 2; File.Exists(fileName); n++)
		{
			fileName = Path.Combine(dir, stamp + "-" + n + ".json");
		}
		File.WriteAllText(fileName, order.ToJsonString(fileOptions) + "\n");
		string stored = "orders/" + Path.GetFileName(fileName);
		return Text(200, "OK " + stored, stored);
	}

	// ----- files -----

	static Reply ServeFile(string path)
	{
		string fileName = Inside(path);
		if (fileName == null || !File.Exists(fileName))
		{
			return Text(404, "404 Not Found");
		}
		return new Reply { status = 200, body = File.ReadAllBytes(fileName) };
	}

	// ----- forms: url-encoded or multipart -----

	class Form
	{
		public List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

		public string Get(string name)
		{
			foreach (KeyValuePair<string, string> field in fields)
			{
				if (field.Key == name)
				{
					return field.Value;
				}
			}
			return null;
		}
	}

	static Form ReadForm(HttpListenerRequest request)
	{
		Form form = new Form();
		MemoryStream ms = new MemoryStream();
		request.InputStream.CopyTo(ms);
		byte[] body = ms.ToArray();
		string type = request.ContentType ?? "";
		if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
		{
			string boundary = type.Substring(type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + 9).Split(';')[0].Trim().Trim('"');
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
			int pos = IndexOf(body, delimiter, 0);
			while (pos >= 0)
			{
				int start = pos + delimiter.Length;
				if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
				{
					break;
				}
				start += 2;
				int next = IndexOf(body, delimiter, start);
				int dataStart = IndexOf(body, headerEnd, start);
				if (next < 0 || dataStart < 0)
				{
					break;
				}
				string headers = Encoding.UTF8.GetString(body, start, dataStart - start);
				dataStart += 4;
				byte[] data = new byte[Math.Max(0, next - 2 - dataStart)];
				Array.Copy(body, dataStart, data, 0, data.Length);
				Match name = Regex.Match(headers, "\\bname=\"?([^\";\\r\\n]*)\"?");
				if (Regex.IsMatch(headers, "\\bfilename="))
				{
					form.files[name.Groups[1].Value] = data;
				}
				else
				{
					form.fields.Add(new KeyValuePair<string, string>(name.Groups[1].Value, Encoding.UTF8.GetString(data)));
				}
				pos = next;
			}
		}
		else
		{
			foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
			{
				if (pair.Length == 0)
				{
					continue;
				}
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? "" : pair.Substring(eq + 1);
				form.fields.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(key), WebUtility.UrlDecode(value)));
			}
		}
		return form;
	}

	static int IndexOf(byte[] data, byte[] pattern, int start)
	{
		for (int i = start; i <= data.Length - pattern.Length; i++)
		{
			int j = 0;
			while (j < pattern.Length && data[i + j] == pattern[j])
			{
				j++;
			}
			if (j == pattern.Length)
			{
				return i;
			}
		}
		return -1;
	}
}
