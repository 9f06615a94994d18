using UnityEngine;

/// <summary>
/// Marks a point of the screen, e.g. the centre of the part just selected: the tip appears
/// there and fades out within showTime seconds, so it never marks a stale point after the
/// camera moves.
/// </summary>
public class VisualTipCanvas : MonoBehaviour
{
    // The tip on a screen space overlay canvas, whose world position is in screen pixels
    public RectTransform rtTip;
    // Alpha of the tip (0 while hidden)
    public CanvasGroup cgTip;
    public float showTime = 1.5f;
    private float elapsedTime;
    private bool isShowing = false;

    // Size the tip to the control height
    void Start()
    {
        float ctlHeight = ScreenInfo.GetCtlHeight();
        rtTip.sizeDelta = new Vector2(ctlHeight, ctlHeight);
    }

    void Update()
    {
        if (isShowing)
        {
            elapsedTime += Time.deltaTime;
            cgTip.alpha = 1f - Mathf.Clamp01(elapsedTime / showTime);
            if (elapsedTime >= showTime)
            {
                isShowing = false;
            }
        }
    }

    // Show the tip at a screen position (pixels, z ignored)
    public void ShowTipAt(Vector3 screenPos)
    {
        rtTip.position = new Vector3(screenPos.x, screenPos.y, 0);
        cgTip.alpha = 1;
        elapsedTime = 0;
        isShowing = true;
    }
}
