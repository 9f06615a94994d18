/*
 * Cycles through menuKeys and shows each one as a localized label between prev and next buttons
 * sized from the panel height. Start restores the index stored under playerPrefsKey, without
 * writing it back. Prev, Next and SetIndex change the index, relabel the text and send the new
 * index and key to messageReceiver by message name. ScreenResolutionChanged reruns the layout.
 */
using UnityEngine;
using UnityEngine.UI;


public class MenuScaler : MonoBehaviour
{
    public RectTransform rtMenuPanel;
    public RectTransform rtMenuPrev;
    public RectTransform rtMenuNext;
    public Text txtMenuText;
    public GameObject messageReceiver;
	public string playerPrefsKey;
    public string methodPrefix="MenuChanged";
    public string[] menuKeys = { "MNU_QUALITY1", "MNU_QUALITY2", "MNU_QUALITY3" };
    
    private int menuItemIdx=0;    

    void Start()
    {
        LNG.Init();
		// With an empty key nothing is read and the index stays 0.
		if (!string.IsNullOrEmpty(playerPrefsKey)) {
            // Only the default prefix defaults to index 2; any other prefix defaults to 0.
            if (methodPrefix=="MenuChanged"){
                menuItemIdx = PlayerPrefs.GetInt(playerPrefsKey, 2);//Default = 2 = High quality
            }else{
			    menuItemIdx = PlayerPrefs.GetInt(playerPrefsKey, 0);
            }
            // A stored index past the key list falls back to 0.
            if (menuItemIdx >= menuKeys.Length) menuItemIdx = 0;
		}
        txtMenuText.text = LNG.Get(menuKeys[menuItemIdx], menuKeys[menuItemIdx]);
        Layout();
    }

    void Layout()
    {
        ScreenInfo.Init();
        // Both buttons become squares whose side is the panel height, placed half that height
        // inward from their anchors. A 40-unit panel gives 40×40 buttons at x = 20 and x = -20.
        rtMenuPrev.sizeDelta = new Vector2(rtMenuPanel.sizeDelta.y, rtMenuPanel.sizeDelta.y);
        rtMenuPrev.anchoredPosition = new Vector2(rtMenuPanel.sizeDelta.y / 2, 0);
        rtMenuNext.sizeDelta = new Vector2(rtMenuPanel.sizeDelta.y, rtMenuPanel.sizeDelta.y);
        rtMenuNext.anchoredPosition = new Vector2(-(rtMenuPanel.sizeDelta.y / 2), 0);
        txtMenuText.fontSize = ScreenInfo.GetFontSize();
    }

    void UpdateUI()
	{        
        txtMenuText.text = LNG.Get(menuKeys[menuItemIdx], menuKeys[menuItemIdx]);

		if (messageReceiver) {
            // Calls the method named methodPrefix with the index, and methodPrefix + "Text" with
            // the chosen key. No error is raised if the receiver lacks them.
            messageReceiver.SendMessage(methodPrefix, menuItemIdx, SendMessageOptions.DontRequireReceiver);
            messageReceiver.SendMessage(methodPrefix + "Text", menuKeys[menuItemIdx], SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Wraps from the first key to the last.
	/// </summary>
	public void Prev(){		
        menuItemIdx--;
        if ( menuItemIdx < 0) menuItemIdx = menuKeys.Length-1;
        UpdateUI();
	}

	public void Next()
	{
        menuItemIdx++;
        if ( menuItemIdx >= menuKeys.Length) menuItemIdx = 0;
        UpdateUI();
    }
	
	public void SetIndex(int idx) {
		menuItemIdx = idx;
		UpdateUI();
	}

    public void ScreenResolutionChanged()
    {
        Layout();
    }
}
