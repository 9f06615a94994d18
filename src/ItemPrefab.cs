/*
 * Drives one row of a SuperTreeView tree: Start wires both the expand and collapse buttons to
 * toggle the TreeViewItem on the same GameObject, and the click button to raise its ItemClicked
 * event. SetItemInfo resets the row through Init, sets the caption and path, and hides the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPrefab : MonoBehaviour {

	public Button expandBtn;
	public Button collapseBtn;
	public Image icon;
	public Image selectImg;
	public Button clickBtn;
	public Text caption;
	public string path = "";

	public string Data	{
		get { return path; }
		set { path = value; }
	}

	void Start () {
		expandBtn.onClick.AddListener (OnExpandBtnClicked);
		// Both buttons share one handler; TreeViewItem decides whether to expand or collapse.
		collapseBtn.onClick.AddListener (OnExpandBtnClicked);
		clickBtn.onClick.AddListener (OnItemClicked);
	}

	public void Init() {
		this.SetExpandBtnVisible(false);
		// Runs after both buttons were hidden, so Init ends with the expand button active and the
		// collapse button hidden.
		this.SetExpandStatus (true);
		this.IsSelected = false;
	}
		

	void OnExpandBtnClicked() {
		this.GetComponent<SuperTreeView.TreeViewItem> ().DoExpandOrCollapse ();

	}

	public void SetItemInfo(string labelTxt, string path = "") {
		this.Init ();
		caption.text = labelTxt;
		this.path = path;
		icon.gameObject.SetActive (false);
	}
		
	void OnItemClicked() {
		this.GetComponent<SuperTreeView.TreeViewItem>().RaiseCustomEvent(SuperTreeView.CustomEvent.ItemClicked, null);
		Debug.Log ("TreeViewItem Clicked " + Data);
	}

	public void SetExpandBtnVisible(bool visible) {
		expandBtn.gameObject.SetActive (visible);
		collapseBtn.gameObject.SetActive (visible);
	}

	/// <summary>
	/// Selection has no field of its own; it is the active state of selectImg.
	/// </summary>
	public bool IsSelected{
		get{return selectImg.gameObject.activeSelf;}
		set{selectImg.gameObject.SetActive(value);}
	}

	public void SetExpandStatus(bool expand)
	{
		expandBtn.gameObject.SetActive (expand);
		collapseBtn.gameObject.SetActive(!expand);
	}
}
