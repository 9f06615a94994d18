using UnityEngine;

/// <summary>
/// Marks a point of the screen, e.g. the centre of the part just selected: the tip appears there.
/// </summary>
public class VisualTipCanvas : MonoBehaviour
{
    // The tip on a screen space overlay canvas, whose world position is in screen pixels
    public RectTransform rtTip;
    // Alpha of the tip (0 while hidden)
    public CanvasGroup cgTip;

    // Size the tip to the control height
    void Start()
    {
        float ctlHeight = ScreenInfo.GetCtlHeight();
        rtTip.sizeDelta = new Vector2(ctlHeight, ctlHeight);
    }

    // Show the tip at a screen position (pixels, z ignored)
    public void ShowTipAt(Vector3 screenPos)
    {
        rtTip.position = new Vector3(screenPos.x, screenPos.y, 0);
        cgTip.alpha = 1;
    }
}
