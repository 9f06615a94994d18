/*
 * Plain data holders with no behavior: ElementInfo groups a GameObject with its renderers, bounds,
 * two stored positions and MaterialInfo entries, each holding three material variants and a batch
 * flag.
 */
using UnityEngine;

// 每个元素都使用此类型保存信息
public class MaterialInfo
{
    public Material materialORG;
    public Material materialGreenish;
    public Material materialTransparent;

    public bool isBatchable;
}



// 每个节点都使用这个类型保存信息
public class ElementInfo
{
    public GameObject gameObject;
    public MeshRenderer[] renderers;
    public MaterialInfo[] materials;
    public Bounds bounds;

    // 元素的位置信息：original 和 explode 
    public Vector3 originalPosition;
    public Vector3 explode;     
}
