/*
 * Spins a square, a quarter of the screen height on each side, clockwise in 30-degree steps at
 * animationSpeed turns per second.
 */
using UnityEngine;

public class spinner : MonoBehaviour {

	public float animationSpeed = 1.0f;
	public RectTransform rt;

	float zAngle = 0.0f;
	int displayAngle = 0;
	
	// Use this for initialization
	void Start () {
		CalcLayout();
	}
	
	public void CalcLayout() {
		rt.sizeDelta = Vector2.one*ScreenInfo.GetMaxHeight()*0.25f;
	}

	// Update is called once per frame
	void Update () {
		zAngle -= 360.0f*animationSpeed*Time.deltaTime;
		zAngle %= 360.0f;
		// Truncates toward zero, so -47 becomes -30.
		displayAngle = (int)(zAngle/30.0f)*30;
		rt.localRotation = Quaternion.Euler(0, 0, displayAngle);
	}
	
	public void ScreenResolutionChanged() {
		CalcLayout();
	}
}
