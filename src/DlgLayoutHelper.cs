/*
 * Sizes and stacks a dialog's UI elements from ScreenInfo's control height and font size, moving a
 * cursor down from the top. The window is capped at 50 font sizes wide and at a row count chosen
 * from which elements are assigned: name/value pairs, a five- or two-entry menu, or a message with
 * optional dropdown and input. Each section placed lowers the cursor, and the button row is
 * centred at its final value. ScreenResolutionChanged reruns the whole layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class DlgLayoutHelper : MonoBehaviour
{
	public RectTransform rtWindow;
	public RectTransform rtTitle;
    public RectTransform[] rtLabel;
    public RectTransform[] rtText;
	public RectTransform[] rtButtons;
    public RectTransform rtMessage;
    public RectTransform rtDropdown;
	public RectTransform rtDropdownTemplate;
	public RectTransform rtDropdownContentItem;
	public RectTransform rtMenu;
	public RectTransform rtMenu2;
	public RectTransform rtMenu3;
	public RectTransform rtMenu4;
	public RectTransform rtMenu5;
    public RectTransform rtInput;
    public Text inputPlaceholder;
    public Text inputText;
    public InputField inputField;

	float ctlHeight;
	int fontSize;
	float width;
	float height;
	float windowWidth;

	// Start is called before the first frame update
	void Start()
    {
		ScreenInfo.Init();
		ctlHeight = ScreenInfo.GetCtlHeight();
		fontSize = ScreenInfo.GetFontSize();

		// Example: with fontSize 20 the dialog is at most 1000 pixels wide, or the camera width if
		// that is smaller.
		width = Mathf.Min(Camera.main.pixelWidth, 50 * fontSize);

		// Example: two name/value pairs give 3 + 4 + 1 = 8 rows, so with ctlHeight 40 the window
		// is 320 pixels high unless the camera is shorter.
		float rows = 3; // title
		if (rtText.Length != 0)
		{
			rows += rtText.Length * 2; // labels and texts
			rows++; // extra row
		}
		else
		{
			// All five menu references must be set for nine rows; if only some are set, the
			// two-menu test below applies instead.
			if ((rtMenu != null) && (rtMenu2 != null) && (rtMenu3 != null) && (rtMenu4 != null) && (rtMenu5 != null))
			{
				rows += 9; // menu
				rows++; // extra row
			}
			else
			{
				if ((rtMenu != null) && (rtMenu2 != null))
				{
					rows += 5; // menu
					rows++; // extra row
				}
				else
				{
					rows += 3; // message
					rows++; // extra row
					if (rtDropdown != null)
					{
						rows++; // dropdown
					}
					if (rtInput != null)
					{
						rows++; // input
					}
				}
			}
		}
		height = Mathf.Min(Camera.main.pixelHeight, rows * ctlHeight);
		rtWindow.sizeDelta = new Vector2(width, height);
		// One control height is taken off each side as a horizontal margin for the contents.
		width = width - (ctlHeight * 2);
		windowWidth = width;

		//title
		rtTitle.GetComponent<Text>().fontSize = fontSize*2;
		// The cursor starts one control height below half the window height, which is the centre
		// of the two-row title when positions are measured from the window centre.
		float cursor = height / 2 - ctlHeight * 1;
		rtTitle.sizeDelta    = new Vector2(width, ctlHeight*2);
		rtTitle.anchoredPosition = new Vector2(0, cursor);

		// list of name value pairs
		if (rtText.Length != 0)
		{
			for (int i = 0; i < rtText.Length; i++)
			{
				// Each pair uses two control heights in total: the label goes one row down and the
				// text half a row and then another half row further.
				cursor = cursor - ctlHeight;
				rtLabel[i].GetComponent<Text>().fontSize = fontSize;
				rtLabel[i].sizeDelta = new Vector2(width, ctlHeight);
				rtLabel[i].anchoredPosition = new Vector2(0, cursor);
				Text[] ts = rtText[i].GetComponentsInChildren<Text>();
				foreach (var t in ts)
				{
					t.fontSize = fontSize;
				}
				cursor = cursor - (ctlHeight / 2);
				rtText[i].sizeDelta = new Vector2(width, ctlHeight);
				rtText[i].anchoredPosition = new Vector2(0, cursor);
				cursor = cursor - (ctlHeight / 2);
			}
			cursor = cursor - ctlHeight;
		}

		// message
		if (rtMessage != null)
		{
			rtMessage.sizeDelta = new Vector2(width, ctlHeight * 3);
			// The three-row message is centred one and a half rows below the cursor, so its top
			// sits at the cursor.
			rtMessage.anchoredPosition = new Vector2(0, cursor - ctlHeight * 1.5f);
			rtMessage.GetComponent<Text>().fontSize = fontSize * 2;
			cursor = cursor - ctlHeight * 3;
		}

		// dropdown
		if (rtDropdown != null)
		{
			rtDropdown.sizeDelta = new Vector2(width, ctlHeight);
			rtDropdown.anchoredPosition = new Vector2(0, cursor);

			var dd = rtDropdown.GetComponent<Dropdown>();
			if(dd != null)
			{
				dd.captionText.fontSize = fontSize;
				dd.itemText.fontSize = fontSize;

				// adjust dropdown panel height
				if (rtDropdownTemplate != null)
				{
					// The dropdown list is made tall enough for every option; for example, 4
					// options at ctlHeight 40 give 160 pixels.
					rtDropdownTemplate.sizeDelta = new Vector2(rtDropdownTemplate.sizeDelta.x, dd.options.Count * ctlHeight);
				}
			}

			cursor = cursor - ctlHeight;
		}

		// adjust height of the content item
		if (rtDropdownContentItem != null)
		{
			rtDropdownContentItem.sizeDelta = new Vector2(rtDropdownContentItem.sizeDelta.x, ctlHeight);
		}

		// menu (overrides other menus)
		if (rtMenu != null)
		{
			rtMenu.sizeDelta = new Vector2(windowWidth, ctlHeight);
			rtMenu.anchoredPosition = new Vector2(0, cursor);
			// Menus advance by one and a half rows, leaving half a row of space between entries.
			cursor = cursor - ctlHeight * 1.5f;
		}
		if (rtMenu2 != null)
		{
			rtMenu2.sizeDelta = new Vector2(windowWidth, ctlHeight);
			rtMenu2.anchoredPosition = new Vector2(0, cursor);
			cursor = cursor - ctlHeight * 1.5f;
		}
		if (rtMenu3 != null)
		{
			rtMenu3.sizeDelta = new Vector2(windowWidth, ctlHeight);
			rtMenu3.anchoredPosition = new Vector2(0, cursor);
			cursor = cursor - ctlHeight * 1.5f;
		}
		if (rtMenu4 != null)
		{
			rtMenu4.sizeDelta = new Vector2(windowWidth, ctlHeight);
			rtMenu4.anchoredPosition = new Vector2(0, cursor);
			cursor = cursor - ctlHeight * 1.5f;
		}
		if (rtMenu5 != null)
		{
			rtMenu5.sizeDelta = new Vector2(windowWidth, ctlHeight);
			rtMenu5.anchoredPosition = new Vector2(0, cursor);
			cursor = cursor - ctlHeight * 1.5f;
		}

        // input
        if (rtInput != null)
        {
            rtInput.sizeDelta = new Vector2(width, ctlHeight);
            rtInput.anchoredPosition = new Vector2(0, cursor);

			// Failures while filling the input, such as an unassigned text reference or missing
			// GLB.modelData, are logged with the object's name and do not stop the button layout.
			try
			{
				inputPlaceholder.text = "";
				inputPlaceholder.fontSize = fontSize;
				inputText.text = GLB.modelData.sender_mail;
				inputText.fontSize = fontSize;
				inputField.text = GLB.modelData.sender_mail;
			}
			catch (System.Exception e)
			{
				Debug.Log( name + ", "+ e.Message);
			}
			cursor = cursor - ctlHeight;
		}

		// button row
		float d = ctlHeight*5;
		// Example: three buttons with ctlHeight 40 give d = 200 and offsets -200, 0 and 200, each
		// button 160 wide, leaving one row of gap between them.
		float offset = -(d * (rtButtons.Length / 2f)) + d / 2;
        for (int i = 0; i < rtButtons.Length; i++)
		{
			rtButtons[i].sizeDelta = new Vector2(d - ctlHeight, ctlHeight);
			rtButtons[i].anchoredPosition = new Vector2(offset, cursor);
			offset = offset + d;
			Text[] ts = rtButtons[i].GetComponentsInChildren<Text>();
			foreach (var t in ts)
			{
				t.fontSize = fontSize;
			}
		}
	}

	public void ScreenResolutionChanged()
	{
		// Recomputes everything from the current ScreenInfo values by running Start again.
		Start();
	}
}
