/*
 * Shows a message with an optional sound, then hides it after the given seconds or on any key or
 * left click, while a bar shrinks to show the time left. It hides through the CanvasGroup rather
 * than deactivating the object, so Update keeps running, and Show expects Start to have set the
 * bar width first.
 */
using UnityEngine;
using UnityEngine.UI;

//
//  a modal timed message, waits during specified time and disappears
//

public class TimedMessage : MonoBehaviour {

	public RectTransform rtWindow;
	public CanvasGroup cg;
	public Text txt;
	public RectTransform rtProgress;
	public AudioClip snd;


	float maxTime = 5f;
	float elapsedTime = 0f;
	bool isActive = false;
	float ctlHeight;
	float width;
	float maxProgressWidth;
	const float BAR_SIZE = 4f;
	float curWidth;

	// Use this for initialization
	void Start () {
		ScreenInfo.Init();

		ctlHeight = ScreenInfo.GetCtlHeight()*2f;
		width = ScreenInfo.GetMaxWidth();
		txt.fontSize = ScreenInfo.GetFontSize()*2;
		maxProgressWidth = width - 2f*ctlHeight;
		rtWindow.sizeDelta = new Vector2(width - 2f*ctlHeight, ctlHeight*1.5f);
	}
	
	// Update is called once per frame
	void Update () {
		if (isActive) {
			if (Input.anyKey || Input.GetMouseButtonDown(0)) {
				Close();
			}
			
			elapsedTime += Time.deltaTime;
			float perc = (elapsedTime/maxTime);
			// Bar width is the remaining fraction of maxProgressWidth: with duration 3 and 1.5 s
			// elapsed, it is half the full width.
			rtProgress.sizeDelta = new Vector2(maxProgressWidth - perc*maxProgressWidth, BAR_SIZE);
			
			if (elapsedTime >= maxTime) {
				Close();
			}
		}
	}
	
	public void Show(string message, float duration=3.0f) {
		maxTime = duration;
		txt.text = message;
		elapsedTime = 0;
		isActive = true;
		cg.alpha = 1;
		cg.interactable = true;
		cg.blocksRaycasts = true;

		if (snd) {
			AudioSource.PlayClipAtPoint(snd, Camera.main.transform.position);
		}
		
		//progress bar
		curWidth = maxProgressWidth;
		rtProgress.sizeDelta = new Vector2(curWidth, BAR_SIZE);
		Canvas.ForceUpdateCanvases();
	}
	
	public void Close() {
		isActive = false;
		cg.alpha = 0;
		cg.interactable = false;
		cg.blocksRaycasts = false;
		rtProgress.sizeDelta = new Vector2(0, BAR_SIZE);
		// Clears input state so the key or click that closed the message is not also seen by other
		// scripts this frame.
		Input.ResetInputAxes();
	}
}
