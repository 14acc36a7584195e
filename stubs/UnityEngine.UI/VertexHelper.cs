// Stand-in for UnityEngine.UI.VertexHelper: collects the vertices and triangles a Graphic builds.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Nothing reads these lists, and Unity's FillMesh and AddVert are absent.
    /// </summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public void Clear() { m_Vertices.Clear(); m_Indices.Clear(); }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_Vertices.Count;
            for (int i = 0; i < 4; i++) m_Vertices.Add(verts[i]);
            m_Indices.AddRange(new[] { start, start + 1, start + 2, start + 2, start + 3, start });
        }
    }
}
