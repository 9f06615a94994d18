/*
 * Searches the model's assembly tree for items whose property text contains the typed value, then
 * marks, expands and counts the matching items. Search stores the criteria in GLB.searchData and
 * either asks the server, which calls back OnlineResult, or schedules DoOffline to read each
 * folder's info.xml. Both paths refresh scripts, clear old icons, mark items whose Data equals a
 * result path, and end in FinalizeSearch, with the shared match count driving both the collapse
 * and the final message.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using SuperTreeView;
using SimpleJSON;

public class TvSearch : MonoBehaviour {
	public InputField inputField;
	public Text inputText;
	public TimedMessage msgDlg;
	public DownloadManagerEx downloadManager;
	public GameObject spinner;
	public TreeView tv;
	public Button searchBtn;
	public Scrollbar sBar;

	/// <summary>
	/// Dropdown index set by MenuChanged: 0 searches Description, 1 searches Order Number, and any
	/// other index searches the user-defined property named by searchFieldText.
	/// </summary>
	int searchField;
	string searchFieldText;
	ItemScript[] scripts;
	string modelName;


	public void Start() {
		inputField.onValueChanged.AddListener((string v) => { ValueChangeCheck(); });
		ScreenInfo.SetInteractable(searchBtn, false);
	}

	public void ValueChangeCheck() {
		ScreenInfo.SetInteractable(searchBtn, inputField.text != "");
	}

	public void MenuChanged(int idx) {
		searchField = idx;
	}

	public void MenuChangedText(string txt) {
		searchFieldText = txt;
	}

	public void Search() {
		string field = "Description";
		switch (searchField) {
		case 0:
			GLB.searchData.udpSearch = false;
			field = "Description";
			break;
		case 1:
			field = "Order Number";
			GLB.searchData.udpSearch = false;
			break;
		default:
			field = searchFieldText;
			GLB.searchData.udpSearch = true;
			break;
		}

		modelName = GLB.modelData.URL;
		GLB.searchData.field = field;
		// Lowercased here while file values are lowercased in SearchInFile, which makes the
		// offline substring test case-insensitive.
		GLB.searchData.value = inputText.text.ToLower();
		// Reset before each search; ExpandParents relies on the count being 0 to collapse the tree
		// before the first match.
		GLB.searchData.count = 0;

		if (GLB.isOnline) {
			string options = GLB.loginData.server + "/Unity/search_xml.php";
			options += "?model=" + GLB.EscapeURL(modelName);
			options += "&field=" + GLB.EscapeURL(GLB.searchData.field);
			options += "&value=" + GLB.EscapeURL(GLB.searchData.value);
			if (GLB.searchData.udpSearch) {
				options += "&udp=1";
			} else {
				options += "&udp=0";
			}
			downloadManager.DownloadFile(gameObject, "OnlineResult", options, false);
		} else {
			spinner.SetActive(true);
			// The scan runs synchronously, so the short delay lets the spinner appear before the
			// frame is blocked.
			Invoke("DoOffline", 0.2f);
		}
	}

	public void DoOffline() {
		spinner.SetActive(true);
		// Results line up by index with folders; entry 0 reads data/info.xml itself instead of a
		// subfolder.
		string[] folders = GLB.folders.ToArray();
		bool[] res = SearchOffline(modelName, folders, GLB.searchData.field, GLB.searchData.value);
		GetTreeNodeItemData();
		ClearIcons();

		for (int i = 0; i < res.Length; i++) {
			if (res[i]) {
				// Only the first tree item whose Data equals the folder is marked and counted.
				for (int j = 0; j < scripts.Length; j++) {
					if (scripts[j].Data == folders[i]) {
						scripts[j].ShowIcon(true);
						ExpandParents(scripts[j].gameObject.transform);
						GLB.searchData.count++;
						break;
					}
				}
			}
		}

		spinner.SetActive(false);

		FinalizeSearch();
	}

	public void OnlineResult(WebData wd) {
		List<string> res = new List<string>();
		string txt = wd.text;
		if (string.IsNullOrEmpty(wd.error)) {
			GetTreeNodeItemData();
			ClearIcons();
			// Only a JSON array is read; any other reply leaves every icon cleared and
			// FinalizeSearch reports none found.
			if (txt.StartsWith("[")) {
				Debug.Log(txt);
				JSONNode results = JSON.Parse(txt);
				int count = results.Count;
				if (count > 0) {
					for (int i = 0; i < count; i++) {
						string path = results[i].ToJSON(0);
						path = path.Replace("\"", "");
						int startIdx = path.IndexOf("/data/");
						if (startIdx != -1) {
							// Moves to the last slash of "/data/", so "/srv/m/data/a/b/info.xml"
							// becomes "/a/b/", keeping both slashes for the comparison with Data;
							// a path lacking either marker is kept whole.
							startIdx += 5;
							int endIdx = path.IndexOf("info.xml");
							if (endIdx != -1) {
								path = path.Substring(startIdx, endIdx - startIdx);
							}
						}
						res.Add(path);
					}
				}

				for (int i = 0; i < res.Count; i++) {
					for (int j = 0; j < scripts.Length; j++) {
						if (scripts[j].Data == res[i]) {
							scripts[j].ShowIcon(true);
							ExpandParents(scripts[j].gameObject.transform);
							GLB.searchData.count++;
							break;
						}
					}
				}
			}
			FinalizeSearch();
		} else {
			// On a download error only the error is shown, and searchData.success and the tree
			// icons stay as they were.
			msgDlg.Show(wd.error);
		}
	}

	//----- local data search -----//
	bool[] SearchOffline(string modelName, string[] folders, string attribute, string value) {
		bool[] found = new bool[folders.Length];
		string baseDir = BuildPath();
		baseDir = CombinePath(baseDir, modelName);
		string dataDir = CombinePath(baseDir, "data");
		for (int i = 0; i < folders.Length; i++) {
			string dir = null;
			if (i == 0) {
				dir = CombinePath(dataDir, "info.xml");
			} else {
				dir = CombinePath(dataDir, folders[i]);
				dir = CombinePath(dir, "info.xml");
			}

			found[i] = SearchInFile(dir, attribute, value);
		}

		return found;
	}
	
	bool SearchInFile(string fileName, string attribute, string value) {
		bool found = false;
		bool isOccurence = false;
		XmlTextReader reader = new XmlTextReader(fileName);
		// Keeps the reader from fetching external resources such as a DTD that the file
		// references.
		reader.XmlResolver = null;
		while (reader.Read()) {
			if (isOccurence) {
				if (reader.Name.ToLower() == "occurrence") {
					isOccurence = false;
				}
				continue;
			}

			// Plain searches read Property elements and UDP searches read UDP elements;
			// DisplayName must equal the field exactly, case included, and the first hit closes
			// the file and returns.
			if (reader.NodeType == XmlNodeType.Element && ((reader.Name == "Property" && !GLB.searchData.udpSearch) || (reader.Name == "UDP" && GLB.searchData.udpSearch))) {
				string displayName = reader.GetAttribute("DisplayName");
				if (!string.IsNullOrEmpty(displayName) && displayName.Equals(attribute)) {
					string displayValue = reader.GetAttribute("Value");
					if (!string.IsNullOrEmpty(displayValue) && CompareAttribute(displayValue.ToLower(), value)) {
						Debug.Log(reader.Name + "/" + displayName + "/" + displayValue);
						found = true;
						reader.Close();
						return found;
					}
				}
			}
		}
		reader.Close();

		return found;
	}

	static bool CompareAttribute(string current, string compareTo) {
		// Substring test: "steel bolt" matches "bolt", and an empty value matches any non-empty
		// Value.
		return current.Contains(compareTo);
	}
	
	static string BuildPath() {
		string dataDir;
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			dataDir = Application.persistentDataPath;
		} else {
			dataDir = Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
			dataDir = CombinePath(dataDir, "SolmeVia");
			dataDir = CombinePath(dataDir, "BELVAVAN");
		}
		return dataDir;
	}

	/// <summary>
	/// Adds one slash and trims slashes off both ends of postfix, so ("a", "/b/") and ("a/", "b")
	/// both give "a/b".
	/// </summary>
	static string CombinePath(string prefix, string postfix) {
		if (!prefix.EndsWith("/")) {
			prefix += "/";
		}
		postfix = postfix.Trim("/".ToCharArray());
		return prefix + postfix;
	}


	//treeview components
	public void GetTreeNodeItemData() {
		// Includes inactive items, so entries inside collapsed branches are found too.
		scripts = tv.GetComponentsInChildren<ItemScript>(true);
	}

	public void ClearIcons() {
		for (int i = 0; i < scripts.Length; i++) {
			scripts[i].ShowIcon(false);
		}
	}

	void FinalizeSearch() {
		GLB.searchData.success = GLB.searchData.count > 0;
		string msg = LNG.Get("MSG_SEARCH_NOT_FOUND", "No assembly found that contains this text");
		if (GLB.searchData.count > 0) {
			msg = string.Format(LNG.Get("MSG_SEARCH_FOUND", "{0} assemblies found that contains this text!"), GLB.searchData.count);
		}
		if (GLB.searchData.success) {
			Invoke("ScrollToTop", 0.5f);
		}
		msgDlg.Show(msg);
	}

	public void OnExpandAllBtnClicked() {
		tv.ExpandAllItem(false);
	}

	public void OnCollapseAllBtnClicked() {
		tv.CollapseAllItem(false);
	}

	void ExpandParents(Transform c) {
		if (GLB.searchData.count == 0) {
			OnCollapseAllBtnClicked();
		}

		//expand the parents
		Transform p;
		// Walks every ancestor up to the root, briefly activating each so its expand call runs on
		// an active object, then restores that object's own active state.
		for(p = c.parent; p != null; p = p.parent) {
			bool active = p.gameObject.activeSelf;
			p.gameObject.SetActive(true);
			TreeViewItem tvi = p.gameObject.GetComponent<TreeViewItem>();
			if (tvi != null && tvi.IsCollapse) {
				tvi.DoExpandOrCollapse();
			}
			p.gameObject.SetActive(active);
			c = p;
		}
	}

	void ScrollToTop() {
		// Setting 0 first makes the assignment of 1 a real change, so the scrollbar updates even
		// when it already reads 1.
		sBar.value = 0;
		//somehow following line will scroll the bar to the very top
		sBar.value = 1;
	}
}
