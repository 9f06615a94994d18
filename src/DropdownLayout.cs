using UnityEngine;

/// <summary>
/// Only holds inspector references; Start and Update are empty.
/// </summary>
public class DropdownLayout : MonoBehaviour
{
    public RectTransform rtDropdown;
    public RectTransform rtDropdownContent;
    public RectTransform rtDropdownContentItem;

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
