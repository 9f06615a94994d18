// Stands in for the OutlineEffect plug-in's MaskOutlinedObjects: the camera component that draws the outlines (a rendering effect; it holds its settings only).
using UnityEngine;

public class MaskOutlinedObjects : MonoBehaviour
{
    /// <summary> Outline thickness in pixels. </summary>
    public int thickness = 1;
}
