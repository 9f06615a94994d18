/*
 * Keeps the model catalogue in shared static lists that are filled from two sources.
 * ReadOfflineXML reads an XML file from disk and drops a leading BOM. ParseOfflineXML then turns
 * each child of the root into a ModelEntry, putting every entry in allOfflineItems and a filtered
 * subset in offlineItems, and thumbnails are then loaded for that subset. ParseJSON rebuilds
 * onlineItems and the isAdmin flag, falling back to the IsAdminAccount preference that
 * ParseCredentials stores. Path lookups search either list, and entries can be added under the
 * local or cloud branch of menuTree.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SimpleJSON;
using System.Xml.Linq;
using System;

/// <summary>
/// One catalogue entry, with its flags kept as the strings "0" and "1"; the defaults here apply
/// only to fields that neither FromJSON nor ParseOfflineXML overwrite.
/// </summary>
public class ModelEntry : ICloneable
{
	// fields read from text xml
	public string description;
	public string image;
	public string path;
	public string order_script = "";
	public string order_mail = "";
	public string canPurchase = "0";
	public string requiresMailAddresses = "1";
	public string version = "1";
	public string admin = "0";
	public string toolkit = "0";
	public string projectName = "";
	public string category = "";

	// fields not read from text
	public Texture2D tex;
	public string server;
	public string company;
	public string company_id;
	public string node_id;
	public string parent_id;
	public string node_type;
	public bool isOnline;

	// fill from JSON string
	public void FromJSON(string jsonText, bool onlineMode)
	{
		var json = JSON.Parse(jsonText);
		description         = json["description"];
		image               = json["image"];
		path                = json["path"];
		order_script        = json["order_script"];
		order_mail          = json["order_mail"];
		canPurchase         = json["canPurchase"];
		requiresMailAddresses = json["requiresMailAddresses"];
		server              = json["server"];
		company             = json["company"];
		toolkit             = json["toolkit"];
		projectName         = json["projectName"];
		category            = json["category"];
		company_id          = json["company_id"];
		node_id             = json["node_id"];
		parent_id           = json["parent_id"];
		node_type           = json["node_type"];
		version             = json["version"];

		isOnline = onlineMode;
		// The admin flag is read only for online entries whose node_type is "flat"; every other
		// entry is forced to "0", so ParseJSON can only turn isAdmin on through such entries.
		if (isOnline && node_type == "flat")
		{
			admin = json["admin"];
		}
		else
		{
			admin = "0";
		}
	}

	// shallow copy
	public object Clone()
	{
		// MemberwiseClone copies references, so a clone shares the same Texture2D and string
		// instances as the original.
		return this.MemberwiseClone();
	}
} // ModelEntry

public class DataModule
{
	public static string offlineXML = "";
	public static string onlineXML = "";
	/// <summary>
	/// allOfflineItems receives every parsed XML entry, while offlineItems receives only those
	/// passing the project filter.
	/// </summary>
	public static List<ModelEntry> allOfflineItems = new List<ModelEntry>();
	public static List<ModelEntry> offlineItems = new List<ModelEntry>();
	public static List<ModelEntry> onlineItems = new List<ModelEntry>();

	public static string offlinePath;
	public static string onlinePath;

	public static bool isOnline = false;
	public static bool isOffline = false;
	public static bool validLogin = false;
	public static string lastBuild = "";
	public static int lastIndex = 0;
	public static bool isAdmin = false;

	public static bool filterRequired = false;
	public static string onlineFilter = "";
	public static string offlineFilter = "";

	public static List<ModelEntry> items;
	public static MenuTree menuTree;

	public static LoginData loginData;
	public static Credentials credentials;


	// read xml file in form of text and fill items[]
	public static void ReadOfflineXML(string fileName)
	{
		offlineXML = "";
		allOfflineItems.Clear();
		offlineItems.Clear();

		offlineXML = File.ReadAllText(fileName);

		// detect and remove BOM
		var b = new byte[offlineXML.Length * 2];
		Buffer.BlockCopy(offlineXML.ToCharArray(), 0, b, 0, b.Length);
		if (GLB.ContainsBOM(b))
		{
			offlineXML = offlineXML.Substring(1, offlineXML.Length - 1);
		}

		if (ParseOfflineXML(offlineXML))
		{
			// read thumbnails (still in cache)
			for (int i = 0; i < offlineItems.Count; i++)
			{
				// Each image name is resolved against offlinePath; a missing file throws from
				// ReadAllBytes, which is not caught in this method.
				var texData = System.IO.File.ReadAllBytes( GLB.CombinePath( offlinePath, offlineItems[i].image) );
				// LoadImage replaces the 1x1 placeholder with the decoded image at its real size.
				offlineItems[i].tex = new Texture2D(1, 1);
				offlineItems[i].tex.LoadImage(texData);
			}
		}
	} // ReadOfflineXML

	/// <summary>
	/// Returns true only when the text parses and has a root element. Any exception is swallowed
	/// and yields false, including one from reading Value of a missing Name, Image or URL
	/// attribute, since Attribute returns null for that.
	/// </summary>
	public static bool ParseOfflineXML(string txt)
	{
		bool isValid = false;
		if (txt.Length > 0)
		{
			try
			{
				XDocument xdoc = XDocument.Parse(txt);
				if (xdoc != null)
				{
					XElement projectElement = xdoc.Root;
					if (projectElement != null)
					{
						foreach (XElement x in projectElement.Elements())
						{
							ModelEntry e = new ModelEntry();
							e.isOnline    = false;
							e.description = GLB.UnescapeXml( x.Attribute("Name").Value );
							e.image       = GLB.UnescapeXml( x.Attribute("Image").Value );
							e.path        = GLB.UnescapeXml( x.Attribute("URL").Value );
							if (x.Attribute("company") != null)
							{
								e.company = GLB.UnescapeXml(x.Attribute("company").Value);
							}
							else
							{
								e.company = "";
							}

							if (x.Attribute("order_script") != null)
							{
								e.order_script = GLB.UnescapeXml(x.Attribute("order_script").Value);
							}
							else
							{
								e.order_script = "";
							}

							if (x.Attribute("order_mail") != null)
							{
								e.order_mail = GLB.UnescapeXml(x.Attribute("order_mail").Value);
							}
							else
							{
								e.order_mail = "";
							}

							if (x.Attribute("requiresMailAddresses") != null)
							{
								e.requiresMailAddresses = GLB.UnescapeXml(x.Attribute("requiresMailAddresses").Value);
							}
							else
							{
								e.requiresMailAddresses = "1";
							}

							// The XML attribute is named purchase but fills canPurchase; attribute
							// names are case-sensitive, so Toolkit, Version and Projectname must
							// match exactly.
							if (x.Attribute("purchase") != null)
							{
								e.canPurchase = GLB.UnescapeXml(x.Attribute("purchase").Value);
							}
							else
							{
								e.canPurchase = "0";
							}

							if (x.Attribute("Toolkit") != null)
							{
								e.toolkit = GLB.UnescapeXml(x.Attribute("Toolkit").Value);
							}
							else
							{
								e.toolkit = "0";
							}

							if (x.Attribute("Version") != null)
							{
								e.version = GLB.UnescapeXml(x.Attribute("Version").Value);
							}
							else
							{
								e.version = "1";
							}

							if (x.Attribute("Projectname") != null)
							{
								e.projectName = GLB.UnescapeXml(x.Attribute("Projectname").Value);
							}
							else
							{
								e.projectName = "";
							}

							if (x.Attribute("server") != null)
							{
								e.server = GLB.UnescapeXml(x.Attribute("server").Value);
							}
							else
							{
								e.server = "";
							}

							// filter entries:
							// if a filter was provided, filter list on filter
							// otherwise take all entries without project name in xml entry
							// (all items are filled into allOfflineItems[])
							if (GLB.filter.Length > 0)
							{
								// Example: with GLB.filter "A", an entry with Projectname "A" is
								// listed and one without Projectname is not.
								if (e.projectName.Equals(GLB.filter))
								{
									offlineItems.Add(e);
								}
							}
							else
							{
								if (e.projectName.Length == 0)
								{
									offlineItems.Add(e);
								}
							}
							// Added regardless of the filter, so FindAllOffline can still locate
							// entries hidden from offlineItems.
							allOfflineItems.Add(e);
						}
						isValid = true;
					}
				}
			}
			catch
			{
			}
		}
		return isValid;
	} // ParseOfflineXML

	/// <summary>
	/// Expects an array. Each element is serialised back to text and parsed again by
	/// ModelEntry.FromJSON, and onlineItems is cleared first, so an empty reply leaves it empty.
	/// </summary>
	static public bool ParseJSON(string json, bool online)
	{
		isAdmin = false;
		onlineItems.Clear();
		var N = JSON.Parse(json);
		if (N.Count > 0)
		{
			// populate the array
			for (int i = 0; i < N.Count; i++)
			{
				// add entry
				var e = new ModelEntry();
				string txt = N[i].ToJSON(0);
				e.FromJSON(txt, online);
				// These overwrite the server and company values that FromJSON just read from the
				// entry itself.
				e.server = GLB.loginData.server;
				e.company = GLB.loginData.company;

				onlineItems.Add(e);
				// isAdmin ends up true if any single entry carries admin "1".
				if (e.admin == "1")
				{
					isAdmin = true;
				}
			}
			return true;
		}

		//# No online data - read isadmin from profile (last login) 
		isAdmin = PlayerPrefs.GetInt("IsAdminAccount", 0) == 1;
		Debug.Log("No data - read isAdmin from profile");
		return false; 

	} // ParseJSON

	/// <summary>
	/// Succeeds only when the parsed JSON holds exactly one element; credentials is reset to null
	/// first, so any other count leaves it null.
	/// </summary>
	static public bool ParseCredentials(string json)
	{
		credentials = null;
		var N = JSON.Parse(json);
		if (N.Count == 1)
		{
			credentials = new Credentials();
			credentials.FromJSON(N[0].ToJSON(0));

            // store response for using in next startup
            PlayerPrefs.SetInt("IsAdminAccount", Convert.ToInt32(credentials.isAdmin));
            // Persisting the flag as 1 or 0 lets ParseJSON fall back to it on a later start when
            // no online data arrives.
            PlayerPrefs.Save();

            return true;
		}
		return false;
	}

	// find according element in allOfflineItems (to get the extension)
	public static int FindAllOffline(string path)
	{
		// Matches paths ignoring case and returns the first matching index, or -1 when none
		// matches.
		var index = -1;
		for (int i = 0; i < allOfflineItems.Count; i++)
		{
			if (allOfflineItems[i].path.ToLower() == path.ToLower())
			{
				index = i;
				break;
			}
		}
		return index;
	} // FindAllOffline

	// find element in onlineItems (to be able to copy to clipboard next time)
	public static int FindOnline(string path)
	{
		var index = -1;
		for (int i = 0; i < onlineItems.Count; i++)
		{
			if (onlineItems[i].path.ToLower() == path.ToLower())
			{
				index = i;
				break;
			}
		}
		return index;
	} // FindOnline

	public static void AddLocalEntry(ModelEntry entry)
	{
		// The created MenuNode is not stored here; it is handed menuTree.local as its first
		// argument, along with the fixed text "<offline>" and a false last flag.
		new MenuNode(menuTree.local, entry.description, MenuNodeType.data, -1, entry.tex, "<offline>", entry, false);
	}

    public static void AddCloudEntry(ModelEntry entry)
    {
        // Unlike AddLocalEntry, this reads entry.tex.name, so the entry must already have a
        // texture assigned.
        new MenuNode(menuTree.cloud, entry.description, MenuNodeType.data, -1, entry.tex, entry.tex.name, entry, true);
    }
}
