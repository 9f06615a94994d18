/*
 * Lays out one parts-list row once, in Start, from ScreenInfo's control height h: an h×h toggle,
 * two h/2 icons offset by h/4 each way, and a select area GLB.listSize wide.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListButtonLayout : MonoBehaviour
{
    public RectTransform rtToggle;
    public RectTransform rtSelect;
    public RectTransform rtOverlay;
    public RectTransform rtAttachment;
    public Text txt;

    // Start is called before the first frame update
    void Start()
    {
        float ctlHeight = ScreenInfo.GetCtlHeight();

		rtToggle.sizeDelta = new Vector2(ctlHeight, ctlHeight);
		rtToggle.anchoredPosition = new Vector2(ctlHeight / 2, 0);

		rtOverlay.sizeDelta = new Vector2(ctlHeight / 2, ctlHeight / 2);
        rtOverlay.anchoredPosition = new Vector2(-ctlHeight / 4, ctlHeight / 4);

		rtAttachment.sizeDelta = new Vector2(ctlHeight / 2, ctlHeight / 2);
		rtAttachment.anchoredPosition = new Vector2(ctlHeight / 4, -ctlHeight / 4);

		// With listSize 300 and h 40 the select area is centred at x = -150 + 40 = -110.
		rtSelect.sizeDelta = new Vector2(GLB.listSize, ctlHeight);
        rtSelect.anchoredPosition = new Vector2(-GLB.listSize / 2f + ctlHeight, 0);
	}
}
