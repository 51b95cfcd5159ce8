// Stand-in for Unity's Renderer, MeshRenderer and SkinnedMeshRenderer (engine not available here).
namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_enabled = true;
        Material m_material;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        // As in Unity: the first read makes this renderer its own copy of the shared material
        // (a blank one when none is set), later reads return that copy.
        public Material material
        {
            get
            {
                if (m_material == null || m_material.m_owner != this)
                {
                    Material copy = m_material != null ? new Material(m_material) : new Material(Shader.Find("Diffuse"));
                    copy.name = (m_material != null ? m_material.name : "Default-Material") + " (Instance)";
                    copy.m_owner = this;
                    m_material = copy;
                }
                return m_material;
            }
            set { m_material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
