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

    /// <summary>
    /// Scales the sizes set in the editor relative to a control height of 30. Example: a height of
    /// 45 gives a factor of 1.5.
    /// </summary>
    void Start()
    {
        txtMenuText.text = menuItems[menuItemIdx];
        Debug.Log(txtMenuText.text);
        ScreenInfo.Init();
        float minFactor = ScreenInfo.GetCtlHeight() / 30;
        Debug.Log(minFactor);
        rtMenuPanel.sizeDelta = new Vector2(rtMenuPanel.sizeDelta.x * minFactor, rtMenuPanel.sizeDelta.y * minFactor);
        rtMenuPrev.sizeDelta = new Vector2(rtMenuPrev.sizeDelta.x * minFactor, rtMenuPrev.sizeDelta.y * minFactor);
        rtMenuPrev.anchoredPosition = new Vector2(rtMenuPrev.anchoredPosition.x * minFactor, rtMenuPrev.anchoredPosition.y * minFactor);
        rtMenuNext.sizeDelta = new Vector2(rtMenuNext.sizeDelta.x * minFactor, rtMenuNext.sizeDelta.y * minFactor);
        rtMenuNext.anchoredPosition = new Vector2(rtMenuNext.anchoredPosition.x * minFactor, rtMenuNext.anchoredPosition.y * minFactor);
        txtMenuText.fontSize = ScreenInfo.GetFontSize();
    }
    
	/// <summary>
	/// Changes only the shown text. Nothing is stored and no message is sent.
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
