// Stand-in for UnityEngine: MeshFilter, holding the mesh of its object.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        [System.NonSerialized] bool m_Owned;   // a copy made by Instantiate does not own the mesh

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set { m_Mesh = value; m_Owned = false; }
        }

        /// <summary>This filter's own mesh: a copy of the shared mesh made on first access (a new mesh if there is none), as Unity does.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Owned = true; }
                else if (!m_Owned) { m_Mesh = Object.Instantiate(m_Mesh); m_Owned = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }
}
