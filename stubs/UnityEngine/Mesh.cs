// Stand-in for Unity's Mesh, MeshFilter and BoneWeight (engine not available here): a mesh keeps its arrays.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        Vector3[] m_normals = new Vector3[0];
        Vector2[] m_uv = new Vector2[0];
        Vector2[] m_uv2 = new Vector2[0];
        Color[] m_colors = new Color[0];
        int[] m_triangles = new int[0];

        // The MeshFilter whose own copy this is (MeshFilter.mesh), null for a shared mesh.
        internal MeshFilter m_owner;

        public Bounds bounds;

        public Mesh()
        {
            name = "";
        }

        internal Mesh(Mesh source)
        {
            name = source.name;
            m_vertices = source.m_vertices;
            m_normals = source.m_normals;
            m_uv = source.m_uv;
            m_uv2 = source.m_uv2;
            m_colors = source.m_colors;
            m_triangles = source.m_triangles;
            bounds = source.bounds;
        }

        // As in Unity, the arrays are copied in and out: editing a returned array changes nothing until it is set back.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set { m_vertices = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_uv.Clone(); }
            set { m_uv = (Vector2[])value.Clone(); }
        }

        public Color32[] colors32
        {
            set
            {
                m_colors = new Color[value.Length];
                for (int i = 0; i < value.Length; i++)
                {
                    Color32 c = value[i];
                    m_colors[i] = new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
                }
            }
        }

        // Setting the triangles recalculates the bounds, as in Unity.
        public int[] triangles
        {
            set
            {
                m_triangles = (int[])value.Clone();
                RecalculateBounds();
            }
        }

        public void Clear()
        {
            m_vertices = new Vector3[0];
            m_normals = new Vector3[0];
            m_uv = new Vector2[0];
            m_uv2 = new Vector2[0];
            m_colors = new Color[0];
            m_triangles = new int[0];
            bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = m_vertices[0], max = m_vertices[0];
            foreach (Vector3 v in m_vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;

        // As in Unity: the first read gives this filter its own copy of the shared mesh (a new empty
        // mesh when none is set), later reads return that copy.
        public Mesh mesh
        {
            get
            {
                if (m_mesh == null || m_mesh.m_owner != this)
                {
                    Mesh copy = m_mesh != null ? new Mesh(m_mesh) : new Mesh();
                    if (m_mesh != null)
                        copy.name = m_mesh.name + " Instance";
                    copy.m_owner = this;
                    m_mesh = copy;
                }
                return m_mesh;
            }
        }
    }

    public struct BoneWeight
    {
    }
}
