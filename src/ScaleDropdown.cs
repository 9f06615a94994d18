/*
 * Cycles through plain menuItems strings with prev and next buttons. Start scales the panel and
 * button sizes and offsets once by the ScreenInfo control height divided by 30, and sets the font
 * size. Prev and Next wrap around and change only the displayed text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleDropdown : MonoBehaviour
{
    public RectTransform rtMenuPanel;
    public RectTransform rtMenuPrev;
    public RectTransform rtMenuNext;
    public Text txtMenuText;
    
    public string[] menuItems = { "MatCap", "Legacy", "Physical Based" };

    private int menuItemIdx = 0;    

    void Start()
    {
        txtMenuText.text = menuItems[menuItemIdx];
        Debug.Log(txtMenuText.text);
        ScreenInfo.Init();
        // A control height of 60 gives a factor of 2, which doubles every size and offset below.
        float scaleFactor = ScreenInfo.GetCtlHeight() / 30;
        Debug.Log(scaleFactor);
        rtMenuPanel.sizeDelta = new Vector2(rtMenuPanel.sizeDelta.x * scaleFactor, rtMenuPanel.sizeDelta.y * scaleFactor);
        rtMenuPrev.sizeDelta = new Vector2(rtMenuPrev.sizeDelta.x * scaleFactor, rtMenuPrev.sizeDelta.y * scaleFactor);
        rtMenuPrev.anchoredPosition = new Vector2(rtMenuPrev.anchoredPosition.x * scaleFactor, rtMenuPrev.anchoredPosition.y * scaleFactor);
        rtMenuNext.sizeDelta = new Vector2(rtMenuNext.sizeDelta.x * scaleFactor, rtMenuNext.sizeDelta.y * scaleFactor);
        rtMenuNext.anchoredPosition = new Vector2(rtMenuNext.anchoredPosition.x * scaleFactor, rtMenuNext.anchoredPosition.y * scaleFactor);
        txtMenuText.fontSize = ScreenInfo.GetFontSize();
    }
    
	/// <summary>
	/// Wraps from the first item to the last, and Next wraps from the last to the first.
	/// </summary>
	public void Prev(){		
        menuItemIdx--;
        if ( menuItemIdx < 0) menuItemIdx = menuItems.Length-1;
        txtMenuText.text = menuItems[menuItemIdx];
	}

	public void Next()
	{
        menuItemIdx++;
        if ( menuItemIdx >= menuItems.Length) menuItemIdx = 0;
        txtMenuText.text = menuItems[menuItemIdx];
    }

}
