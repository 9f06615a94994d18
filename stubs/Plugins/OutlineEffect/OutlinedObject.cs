// Stands in for the OutlineEffect plug-in's OutlinedObject: marks an object to be drawn with an outline (a rendering effect; nothing is drawn here).
using UnityEngine;

public class OutlinedObject : MonoBehaviour
{
}
