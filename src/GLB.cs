/*
 * Holds state shared across scenes as static fields, plus helpers for storage, paths, escaping and
 * text measurement. CheckCmdLine reads launch arguments into filter and calledFromToolkit. For a
 * DirectLoad argument it also writes model paths to PlayerPrefs and loads scene 1. Login and model
 * settings pass through PlayerPrefs: SaveLoginData writes keys and copies them into loginData,
 * while LoadModelData fills modelData and isOnline from stored keys. Server checks compare the
 * stored Server key with BASE_SERVER.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Search parameters and a result flag; every field starts empty, zero or false.
/// </summary>
public class SearchData
{
	public string field = "";

	public string value = "";

	public int count = 0;

	public bool udpSearch = false;

	public bool success = false;
}

/// <summary>
/// Login defaults that hold until SaveLoginData replaces them with the values it has just stored.
/// </summary>
public class LoginData
{
	public string server = GLB.BASE_SERVER;

	public string company = "BRIREREL";

	public string user = "admin";

	public string password = "<password>";
}

/// <summary>
/// LoadModelData overwrites every field here from PlayerPrefs, so these initial values hold only
/// before it runs.
/// </summary>
public class ModelData
{
	public string server = GLB.BASE_SERVER;

	public string company = "Demo";

	public string user = "Demo";

	public string modelName = "";

	public string order_script = "";

	public string order_mail = "";

	public string sender_mail = "";

	public string modelVersion = "";

	public bool requiresMailAddresses = true;

	public string URL = "";

	/// <summary>
	/// Joins the fields as comma-separated name=value pairs; modelVersion and URL are left out.
	/// </summary>
	public override string ToString()
	{
		return string.Concat("server=", server, ", company=", company, ", user=", user, ", modelName=", modelName, ", order_script=", order_script, ", order_mail=", order_mail, ", sender_mail=", sender_mail, ", requiresMailAddresses=", requiresMailAddresses.ToString());
	}
}

public static class GLB
{
	public enum BELVAVAN_RenderMode
	{
		MatCap,
		Legacy,
		PBR,
		DS,
		FLAT
	}

	public const string BASE_SERVER = "http://www.catalog-host.example";

	public static BELVAVAN_RenderMode renderMode = BELVAVAN_RenderMode.PBR;

	public static float listSize = 0f;

	public static bool buildingModel = false;

	public static bool markerFound = false;

	public static string belvavan_guid = "E0BA5D37-EB4D-46A4-AF3E-2BEC93E94103";

	public static bool supportsMenu = true;

	public static bool isOnline = false;

	public static bool calledFromToolkit = false;

	public static bool cachedCleared = false;

	public static bool singleModel = false;

	public static string filter = "";

	public static LoginData loginData = new LoginData();

	public static ModelData modelData = new ModelData();

	public static List<string> folders = new List<string>();

	public static SearchData searchData = new SearchData();

	public static bool useMeshColliders = true;

	/// <summary>
	/// True only when a Server key is stored with a value other than BASE_SERVER. With no key
	/// stored, GetLoginServer falls back to BASE_SERVER and this returns false.
	/// </summary>
	public static bool IsRemoteServer()
	{
		return GetLoginServer() != BASE_SERVER;
	}

	/// <summary>
	/// The first pass sets calledFromToolkit and the Projectname filter. The second pass lets
	/// DirectLoad replace that filter, so DirectLoad wins when both are given. Within a pass, the
	/// last matching argument wins.
	/// </summary>
	public static void CheckCmdLine()
	{
		filter = "";
		// Index 0 holds the executable path, so both loops start at 1.
		string[] commandLineArgs = System.Environment.GetCommandLineArgs();
		if (commandLineArgs.Length > 1)
		{
			for (int i = 1; i < commandLineArgs.Length; i++)
			{
				string arg = commandLineArgs[i];
				try
				{
					// Arguments that aren't valid Base64 throw, are swallowed by the empty catch,
					// and are still checked for the Projectname prefix.
					byte[] bytes = System.Convert.FromBase64String(arg);
					if (Encoding.UTF8.GetString(bytes).ToLower() == "toolkit")
					{
						calledFromToolkit = true;
						continue;
					}
				}
				catch
				{
				}
				if (arg.StartsWith("Projectname="))
				{
					// 12 is the length of "Projectname="; quotes around the value are stripped
					// next.
					filter = arg.Substring(12, arg.Length - 12);
					filter = filter.Trim('"');
				}
			}
		}
		// Inside the editor this counts as a toolkit launch whatever the arguments say.
		if (Application.isEditor)
		{
			calledFromToolkit = true;
			Debug.Log("Upload ALWAYS allowed inside editor!");
		}
		bool directLoad = false;
		if (commandLineArgs.Length > 1)
		{
			for (int j = 1; j < commandLineArgs.Length; j++)
			{
				string arg = commandLineArgs[j];
				if (arg.StartsWith("DirectLoad="))
				{
					// 11 is the length of "DirectLoad=".
					filter = arg.Substring(11, arg.Length - 11);
					filter = filter.Trim('"');
					directLoad = true;
				}
			}
		}
		string prefix = "";
		singleModel = false;
		// A filter without a slash sets no paths and loads no scene, and singleModel stays false.
		if (directLoad && filter.Contains("/"))
		{
			string[] tokens = filter.Split('/');
			int tokenCount = tokens.Length;
			Debug.Log("filter has correct count of tokens");
			// Contains("/") ensures at least two tokens. The last token is the model, the one
			// before it the server, and earlier tokens are rejoined as a prefix. For "a/b/srv/m",
			// path becomes "a/b/srv/m/data" and documentsPath "a/b/srv/m/documents".
			string model = tokens[tokenCount - 1];
			string model_server = tokens[tokenCount - 2];
			for (int k = 0; k < tokenCount - 2; k++)
			{
				prefix = prefix + tokens[k] + "/";
			}
			singleModel = true;
			string path = prefix + model_server + "/" + model + "/data";
			string documentsPath = prefix + model_server + "/" + model + "/documents";
			// Stores the paths and resets the model keys that LoadModelData reads. Save writes
			// them to disk before the scene switch.
			PlayerPrefs.SetString("Path", path);
			PlayerPrefs.SetString("DocumentsPath", documentsPath);
			PlayerPrefs.SetString("ModelName", null);
			PlayerPrefs.SetString("ModelServer", null);
			PlayerPrefs.SetString("ModelCompany", null);
			PlayerPrefs.SetString("ModelOrderScript", null);
			PlayerPrefs.SetString("ModelOrderMail", "[sender]");
			PlayerPrefs.SetInt("ModelAdressesRequired", 0);
			PlayerPrefs.Save();
			SceneManager.LoadScene(1);
		}
	}

	public static string GetBaseServer()
	{
		return BASE_SERVER;
	}

	public static string GetLoginServer()
	{
		return PlayerPrefs.GetString("Server", BASE_SERVER);
	}

	public static void LoadLoginData()
	{
	}

	/// <summary>
	/// Writes the credentials, then reads them back into loginData so the in-memory copy matches
	/// what PlayerPrefs now holds.
	/// </summary>
	public static void SaveLoginData(string catalog, string user, string password, string server)
	{
		PlayerPrefs.SetString("Company", catalog);
		PlayerPrefs.SetString("User", user);
		PlayerPrefs.SetString("Password", password);
		PlayerPrefs.SetString("Server", server);
		PlayerPrefs.Save();
		loginData.company = PlayerPrefs.GetString("Company", "Demo");
		loginData.user = PlayerPrefs.GetString("User", "Demo");
		loginData.password = PlayerPrefs.GetString("Password", "demo");
		loginData.server = PlayerPrefs.GetString("Server", server);
	}

	public static void LoadModelData()
	{
		modelData.server = PlayerPrefs.GetString("ModelServer", "");
		modelData.company = PlayerPrefs.GetString("ModelCompany", "");
		modelData.modelName = PlayerPrefs.GetString("ModelName", "");
		modelData.order_script = PlayerPrefs.GetString("ModelOrderScript", "");
		modelData.order_mail = PlayerPrefs.GetString("ModelOrderMail", "");
		// Addresses count as required only when the stored int is exactly 1; a missing key yields
		// false.
		modelData.requiresMailAddresses = PlayerPrefs.GetInt("ModelAdressesRequired", 0) == 1;
		modelData.sender_mail = PlayerPrefs.GetString("ModelSenderMail", "");
		modelData.user = PlayerPrefs.GetString("ModelUser", "");
		modelData.URL = PlayerPrefs.GetString("ModelURL", "");
		isOnline = PlayerPrefs.GetInt("ModelOnline", 0) == 1;
		// modelVersion falls back to "1" when unset, while the other strings fall back to empty.
		modelData.modelVersion = PlayerPrefs.GetString("ModelVersion", "1");
	}

	public static void SaveModelData()
	{
	}

	public static bool WriteAllBytes(string fileName, byte[] data)
	{
		// Creates any missing parent folders first so the write succeeds on a new path. Returns
		// true whenever no exception is thrown.
		Directory.CreateDirectory(Path.GetDirectoryName(fileName));
		File.WriteAllBytes(fileName, data);
		return true;
	}

	public static byte[] ReadAllBytes(string fileName)
	{
		return File.ReadAllBytes(fileName);
	}

	public static void ReadAllLines()
	{
	}

	public static void ReadAllText()
	{
	}

	public static void WriteAllText()
	{
	}

	public static string CombinePath(string prefix, string postfix)
	{
		// Ensures exactly one slash at the join: CombinePath("a", "/b/") gives "a/b". Extra
		// slashes already at the end of prefix are kept.
		if (!prefix.EndsWith("/"))
		{
			prefix += "/";
		}
		postfix = postfix.Trim('/');
		return prefix + postfix;
	}

	public static bool ContainsBOM(byte[] data)
	{
		// Checks for the UTF-8 byte order mark EF BB BF; arrays shorter than three bytes return
		// false.
		return data.Length >= 3 && data[0] == 239 && data[1] == 187 && data[2] == 191;
	}

	public static string EscapeURL(string url)
	{
		url = UnityWebRequest.EscapeURL(url);
		// EscapeURL turns spaces into '+', so each '+' is rewritten as %20. A literal plus was
		// already escaped as %2B and is left alone.
		url = url.Replace("+", "%20");
		return url;
	}

	public static string UnEscapeURL(string url)
	{
		// Turns each '+' into a space before unescaping, so that an escaped plus (%2B) stays a plus.
		url = url.Replace("+", " ");
		url = UnityWebRequest.UnEscapeURL(url);
		return url;
	}

	public static string EscapeXml(this string s)
	{
		if (!string.IsNullOrEmpty(s))
		{
			// '&' is replaced first so the ampersands in entities added afterwards aren't escaped
			// again. Apostrophes are left as they are.
			s = s.Replace("&", "&amp;");
			s = s.Replace("\"", "&quot;");
			s = s.Replace(">", "&gt;");
			s = s.Replace("<", "&lt;");
		}
		return s;
	}

	public static string UnescapeXml(this string s)
	{
		if (!string.IsNullOrEmpty(s))
		{
			s = s.Replace("&quot;", "\"");
			s = s.Replace("&gt;", ">");
			s = s.Replace("&lt;", "<");
			// '&' goes last so that an escaped entity such as "&amp;lt;" stays "&lt;".
			s = s.Replace("&amp;", "&");
		}
		return s;
	}

	public static float GetTextWidth(Text t)
	{
		int length = t.text.Length;
		float width = 0f;
		// Relies on the cached generator holding the current text; each character has four
		// vertices, upper left first, so character 2 spans vertices 8 and 9.
		UIVertex[] verticesArray = t.cachedTextGenerator.GetVerticesArray();
		for (int i = 0; i < length; i++)
		{
			int firstVertex = i * 4;
			// Adds only each glyph's own quad width, so gaps between characters are not counted.
			// CalculateLengthOfMessage includes them through advances.
			width += verticesArray[firstVertex + 1].position.x - verticesArray[firstVertex].position.x;
		}
		return width;
	}

	public static int CalculateLengthOfMessage(Text t)
	{
		int fontSize = t.fontSize;
		int length = 0;
		CharacterInfo info;
		foreach (char c in t.text)
		{
			// Uses each character's advance at the Text's font size, which includes the spacing
			// after each glyph.
			t.font.GetCharacterInfo(c, out info, fontSize);
			length += info.advance;
		}
		return length;
	}

	public static string GetMemStr(int s)
	{
		// Thresholds are 1024 and 1024*1024. For example, 512 gives "512" and 1536 gives "1.50k".
		if (s < 1024f)
		{
			return s.ToString();
		}
		if (s < 1048576f)
		{
			return (s / 1024f).ToString("f2") + "k";
		}
		return (s / 1048576f).ToString("f2") + "m";
	}
}
