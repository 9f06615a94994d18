/// <summary>
/// Plain counters for vertices, triangles and meshes, all starting at zero, plus one boolean flag.
/// </summary>
public class ChildInfo
{
	public int vertexCount = 0;

	public int triangleCount = 0;

	public int meshCount = 0;

	public bool isReference = false;
}
