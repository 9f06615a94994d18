// Stands in for the Unity engine: meshes, materials, shaders, renderers, colliders, cameras, lights, bounds, rays and
// Physics.Raycast. Nothing is drawn; values are held and the geometry is computed.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine
{
    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }

        public bool IntersectRay(Ray ray, out float distance)
        {
            // slab test; a ray starting inside gives a negative distance (the exit lies ahead)
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1E-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
            }
            if (tMax < tMin || tMax < 0f) { distance = 0f; return false; }
            distance = tMin;
            return true;
        }

        public override bool Equals(object other) { return other is Bounds b && m_Center.Equals(b.m_Center) && m_Extents.Equals(b.m_Extents); }
        public override int GetHashCode() { return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2); }
        public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
    }

    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }

    /// <summary>
    /// This stub fills only point, distance and transform, while Unity's RaycastHit also reports
    /// the hit collider, surface normal and triangle index.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return (object)m_Collider == null ? null : m_Collider.transform; } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }

        // The nearest front-facing triangle of an enabled MeshCollider on an active object.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // Only MeshCollider triangles are tested here, so a BoxCollider or any other collider
            // is never hit, unlike Unity, whose Physics.Raycast tests every enabled collider type.
            float best = maxDistance;
            bool found = false;
            RaycastHit nearest = new RaycastHit();
            Engine.FindActive(go =>
            {
                foreach (Component c in go.m_Components)
                {
                    MeshCollider mc = c as MeshCollider;
                    if ((object)mc == null || !mc.sharedMesh) continue;
                    Mesh mesh = mc.sharedMesh;
                    Transform t = go.m_Transform;
                    float enter;
                    if (!Renderer.WorldBounds(mesh.bounds, t).IntersectRay(ray, out enter) || enter > best) continue;
                    Vector3[] v = mesh.m_Vertices;
                    Vector3[] w = new Vector3[v.Length];
                    for (int i = 0; i < v.Length; i++) w[i] = t.TransformPoint(v[i]);
                    int[] tri = mesh.m_Triangles;
                    for (int i = 0; i + 2 < tri.Length; i += 3)
                    {
                        Vector3 a = w[tri[i]], e1 = w[tri[i + 1]] - a, e2 = w[tri[i + 2]] - a;
                        Vector3 normal = Vector3.Cross(e1, e2);
                        if (Vector3.Dot(normal, ray.direction) >= 0f) continue;
                        Vector3 p = Vector3.Cross(ray.direction, e2);
                        float det = Vector3.Dot(e1, p);
                        if (Math.Abs(det) < 1E-12f) continue;
                        float inv = 1f / det;
                        Vector3 s = ray.origin - a;
                        float u = Vector3.Dot(s, p) * inv;
                        if (u < 0f || u > 1f) continue;
                        Vector3 q = Vector3.Cross(s, e1);
                        float bv = Vector3.Dot(ray.direction, q) * inv;
                        if (bv < 0f || u + bv > 1f) continue;
                        float dist = Vector3.Dot(e2, q) * inv;
                        if (dist < 0f || dist > best) continue;
                        best = dist;
                        found = true;
                        nearest = new RaycastHit { m_Collider = mc, point = ray.GetPoint(dist), distance = dist };
                    }
                }
                return false;
            });
            hitInfo = nearest;
            return found;
        }
    }

    public sealed class Mesh : Object
    {
        internal Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_UV = new Vector2[0];
        internal int[] m_Triangles = new int[0];
        Bounds m_Bounds;

        public IndexFormat indexFormat { get; set; }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }
        public int vertexCount { get { return m_Vertices.Length; } }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                if (m_Normals.Length != m_Vertices.Length) m_Normals = new Vector3[0];
                if (m_Tangents.Length != m_Vertices.Length) m_Tangents = new Vector4[0];
                if (m_UV.Length != m_Vertices.Length) m_UV = new Vector2[0];
            }
        }

        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Checked(value, "normals"); } }
        public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = Checked(value, "tangents"); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Checked(value, "uv"); } }

        T[] Checked<T>(T[] value, string what)
        {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return what == "normals" ? (T[])(object)m_Normals : what == "tangents" ? (T[])(object)m_Tangents : (T[])(object)m_UV;
            }
            return (T[])value.Clone();
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                int[] t = value ?? new int[0];
                if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                foreach (int i in t)
                    if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + t.Length + ", VertexCount: " + m_Vertices.Length); return; }
                if (indexFormat == IndexFormat.UInt16 && m_Vertices.Length > 65536)
                { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                m_Triangles = (int[])t.Clone();
                RecalculateBounds();
            }
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
            m_Bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]).normalized;
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name + " Instance";
            m.m_Vertices = m_Vertices;
            m.m_Normals = m_Normals;
            m.m_Tangents = m_Tangents;
            m.m_UV = m_UV;
            m.m_Triangles = m_Triangles;
            m.m_Bounds = m_Bounds;
            m.indexFormat = indexFormat;
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        Object m_MeshOwner;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        // The first read gives this filter its own copy of a mesh it shares.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_MeshOwner = this; }
                else if (m_MeshOwner != this) { m_Mesh = m_Mesh.Copy(); m_MeshOwner = this; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_MeshOwner = this; }
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader here, created and cached on first request, unlike Unity, where
        /// Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || !s)
            {
                s = new Shader();
                s.name = name;
                s_Shaders[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        HashSet<string> m_Keywords = new HashSet<string>();
        int m_RenderQueue = -1;
        internal Renderer m_Owner;

        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            CopyPropertiesFromMaterial(source);
            enableInstancing = source.enableInstancing;
        }

        public Shader shader { get { return m_Shader; } }
        public bool enableInstancing { get; set; }
        public Color color
        {
            get { return m_Properties.TryGetValue("_Color", out object v) && v is Color c ? c : Color.white; }
            set { m_Properties["_Color"] = value; }
        }

        // -1 means the shader's queue: transparent shaders draw at 3000, others at 2000.
        public int renderQueue
        {
            // Unity takes the default queue from the shader's own Queue tag, while this stub
            // guesses it from whether the shader name starts with Transparent.
            get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null && m_Shader.name.StartsWith("Transparent") ? 3000 : 2000); }
            set { m_RenderQueue = value; }
        }

        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public void SetInt(string name, int value) { m_Properties[name] = (float)value; }
        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Properties = new Dictionary<string, object>(mat.m_Properties);
            m_Keywords = new HashSet<string>(mat.m_Keywords);
            m_RenderQueue = mat.m_RenderQueue;
        }
    }

    public class Renderer : Component
    {
        Material m_Material;

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        // Reading gives this renderer its own copy ("Name (Instance)") of a material it shares.
        public Material material
        {
            get
            {
                if (m_Material != null && m_Material.m_Owner != this)
                {
                    Material copy = new Material(m_Material);
                    copy.name = m_Material.name + " (Instance)";
                    copy.m_Owner = this;
                    m_Material = copy;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                if (value != null) value.m_Owner = this;
            }
        }

        // World-space box around the mesh's bounds.
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                return WorldBounds(mf.sharedMesh.bounds, transform);
            }
        }

        internal static Bounds WorldBounds(Bounds local, Transform t)
        {
            Vector3 lo = local.min, hi = local.max;
            Bounds world = new Bounds(t.TransformPoint(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
                world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
            return world;
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public class Collider : Component { }

    [Flags]
    public enum MeshColliderCookingOptions { None = 0, CookForFasterSimulation = 2, EnableMeshCleaning = 4, WeldColocatedVertices = 8 }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public MeshColliderCookingOptions cookingOptions { get; set; } = MeshColliderCookingOptions.CookForFasterSimulation | MeshColliderCookingOptions.EnableMeshCleaning | MeshColliderCookingOptions.WeldColocatedVertices;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float orthographicSize { get; set; } = 5f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                GameObject go = Engine.FindActive(g => g.tag == "MainCamera" && g.GetComponent<Camera>() != null && g.GetComponent<Camera>().enabled);
                return (object)go == null ? null : go.GetComponent<Camera>();
            }
        }

        // The ray starts on the near plane.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = 2f * pos.x / pixelWidth - 1f, ny = 2f * pos.y / pixelHeight - 1f;
            Transform t = transform;
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = new Vector3(nx * tanHalf * aspect, ny * tanHalf, 1f);
            return new Ray(t.position + t.rotation * (dir * nearClipPlane), t.rotation * dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 p = Quaternion.Inverse(t.rotation) * (position - t.position);
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float nx = p.x / (p.z * tanHalf * aspect), ny = p.y / (p.z * tanHalf);
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, p.z);
        }
    }


    public sealed class Light : Behaviour { }

    public static class Resources
    {
        /// <summary>
        /// Load always gives null in this stub, unlike Unity, which returns the asset stored at
        /// that path in a Resources folder.
        /// </summary>
        public static Object Load(string path) { return null; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        /// <summary>
        /// Nothing is unloaded in this stub, whereas Unity frees the given asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
