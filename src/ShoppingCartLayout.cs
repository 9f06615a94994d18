/*
 * Sizes and places a header row, a footer toolbar, a scroll list and a preview square once at
 * start, using the screen width, height and control height from ScreenInfo. With centre-anchored
 * rects, the header and footer sit flush with the top and bottom edges: for h=800 and dy=50 the
 * header centre is at 375 and it spans 350 to 400.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShoppingCartLayout : MonoBehaviour
{
	public RectTransform rtHeader;
	public RectTransform[] rtHead;
	public RectTransform rtFooter;
	public RectTransform[] tbButtons;
	public RectTransform rtScrollView;
	public GridLayoutGroup glg;
	public RectTransform rtPreview;

	// Use this for initialization
	void Start () {
		ScreenInfo.Init();
		ScreenInfo.UpdateTextUI(gameObject);

		float w = ScreenInfo.GetMaxWidth();
		float h = ScreenInfo.GetMaxHeight();
		float dy = ScreenInfo.GetCtlHeight();

		rtHeader.sizeDelta = new Vector2(w, dy);
		rtHeader.anchoredPosition = new Vector2(0f, h/2f - dy/2f);
		rtFooter.sizeDelta = new Vector2(w, dy);
		rtFooter.anchoredPosition = new Vector2(0f, -(h/2f - dy/2f));

		rtScrollView.sizeDelta = new Vector2(w, h - 2f*dy);

		// Header columns split the width less 2*dy into fifths, and the first column takes the
		// extra 2*dy; with w=1000 and dy=50 that is 280, then 180 each, which fills 1000 exactly
		// when there are five columns.
		float width = (w - 2f*dy)/5f;
		float newX = 2f*dy;
		for (int i = 0; i < rtHead.Length; i++) {
			if (i == 0) {
				rtHead[i].sizeDelta = new Vector2(width + 2f*dy, dy);
			} else {
				rtHead[i].sizeDelta = new Vector2(width, dy);
			}
		}
		newX = -w/2f;
		for (int i = 0; i < rtHead.Length; i++) {
			rtHead[i].anchoredPosition = new Vector2(newX + rtHead[i].sizeDelta.x/2f, 0f);
			newX += rtHead[i].sizeDelta.x;
		}

		for (int i = 0; i < tbButtons.Length; i++) {
			tbButtons[i].sizeDelta = new Vector2(5f*dy, dy);
		}
		// Needs at least three buttons: the first two sit side by side from the left edge and the
		// third against the right edge.
		newX = -w/2f + tbButtons[0].sizeDelta.x/2f;
		tbButtons[0].anchoredPosition = new Vector2(newX, 0f);
		newX += tbButtons[0].sizeDelta.x;
		tbButtons[1].anchoredPosition = new Vector2(newX, 0f);
		tbButtons[2].anchoredPosition = new Vector2(w/2f - tbButtons[2].sizeDelta.x/2f, 0f);
	
		glg.cellSize = new Vector2(w, dy);
		
		rtPreview.sizeDelta = new Vector2(h/4f, h/4f);
		rtPreview.anchoredPosition = new Vector2(-rtPreview.sizeDelta.x/2f, rtPreview.sizeDelta.y/2f + dy);
	}
}
