// Stand-in for UnityEngine: Mesh, its vertex data and sub-meshes kept and readable (nothing is uploaded to a GPU).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Color[] m_Colors = new Color[0];
        readonly List<(int[] indices, MeshTopology topology)> m_SubMeshes = new List<(int[], MeshTopology)> { (new int[0], MeshTopology.Triangles) };

        public Mesh() { }

        public Bounds bounds { get; set; }
        public int vertexCount => m_Vertices.Length;

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])m_UV.Clone(); set => m_UV = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])(value ?? new Color[0]).Clone(); }

        /// <summary>All sub-meshes' triangles; setting it makes one sub-mesh and recalculates the bounds, as Unity does.</summary>
        public int[] triangles
        {
            get => m_SubMeshes.Where(s => s.topology == MeshTopology.Triangles).SelectMany(s => s.indices).ToArray();
            set
            {
                m_SubMeshes.Clear();
                m_SubMeshes.Add(((int[])(value ?? new int[0]).Clone(), MeshTopology.Triangles));
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                while (m_SubMeshes.Count > value) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                while (m_SubMeshes.Count < value) m_SubMeshes.Add((new int[0], MeshTopology.Triangles));
            }
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
        public void GetVertices(List<Vector3> outVertices) { outVertices.Clear(); outVertices.AddRange(m_Vertices); }
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();

        /// <summary>Channel 0 is uv; the other channels are not kept (nothing is drawn).</summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); }

        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds = true, int baseVertex = 0)
            => SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds, baseVertex);

        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0)
        {
            // Asking for a sub-mesh past the end grows subMeshCount here, so SetIndices(x, ..., 3)
            // on a one-sub-mesh mesh leaves sub-meshes 1 and 2 empty; Unity instead logs an
            // out-of-bounds sub-mesh error and sets nothing.
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            // Indices are not checked against vertexCount, nor, for triangles, for a length that
            // is a multiple of three; Unity rejects such arrays with an error and keeps the old
            // ones.
            m_SubMeshes[submesh] = (indices.Select(i => i + baseVertex).ToArray(), topology);
            if (calculateBounds) RecalculateBounds();
        }
        public void SetIndices(List<int> indices, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0)
            => SetIndices(indices.ToArray(), topology, submesh, calculateBounds, baseVertex);

        public int[] GetIndices(int submesh) => (int[])m_SubMeshes[submesh].indices.Clone();
        public int[] GetTriangles(int submesh) => m_SubMeshes[submesh].topology == MeshTopology.Triangles ? GetIndices(submesh) : new int[0];
        public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(GetTriangles(submesh)); }

        public void Clear(bool keepVertexLayout = true)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_UV = new Vector2[0]; m_Colors = new Color[0];
            m_SubMeshes.Clear();
            m_SubMeshes.Add((new int[0], MeshTopology.Triangles));
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            Vector3 mn = m_Vertices[0], mx = m_Vertices[0];
            foreach (var v in m_Vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
            var b = new Bounds();
            b.SetMinMax(mn, mx);
            bounds = b;
        }

        /// <summary>Area-weighted face normals (Unity's winding: normal = Cross(b - a, c - a)) averaged per vertex.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var (idx, topology) in m_SubMeshes)
            {
                if (topology != MeshTopology.Triangles) continue;
                for (int i = 0; i + 2 < idx.Length; i += 3)
                {
                    Vector3 a = m_Vertices[idx[i]], b = m_Vertices[idx[i + 1]], c = m_Vertices[idx[i + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[idx[i]] += f; n[idx[i + 1]] += f; n[idx[i + 2]] += f;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void MarkDynamic() { }
        /// <summary>
        /// Both bodies are empty; with markNoLongerReadable true Unity frees the CPU copy of the
        /// data so that reading vertices or triangles afterwards fails, while here everything stays
        /// readable.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }

        /// <summary>Appends the instances' meshes, moved by their matrices; one sub-mesh, or one per instance.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true, bool hasLightmapData = false)
        {
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var uvs = new List<Vector2>(); var cols = new List<Color>();
            var subs = new List<int[]>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                Matrix4x4 m = useMatrices ? ci.transform : Matrix4x4.identity;
                int start = verts.Count;
                Mesh src = ci.mesh;
                verts.AddRange(src.m_Vertices.Select(v => m.MultiplyPoint3x4(v)));
                norms.AddRange(src.m_Normals.Length == src.m_Vertices.Length ? src.m_Normals.Select(v => m.MultiplyVector(v).normalized) : new Vector3[src.m_Vertices.Length]);
                uvs.AddRange(src.m_UV.Length == src.m_Vertices.Length ? src.m_UV : new Vector2[src.m_Vertices.Length]);
                cols.AddRange(src.m_Colors.Length == src.m_Vertices.Length ? src.m_Colors : Enumerable.Repeat(Color.white, src.m_Vertices.Length));
                int sub = Mathf.Clamp(ci.subMeshIndex, 0, src.subMeshCount - 1);
                subs.Add(src.GetIndices(sub).Select(i => i + start).ToArray());
            }
            Clear();
            m_Vertices = verts.ToArray(); m_Normals = norms.ToArray(); m_UV = uvs.ToArray();
            if (cols.Any(c => c != Color.white)) m_Colors = cols.ToArray();
            m_SubMeshes.Clear();
            if (mergeSubMeshes || subs.Count == 0) m_SubMeshes.Add((subs.SelectMany(s => s).ToArray(), MeshTopology.Triangles));
            else foreach (var s in subs) m_SubMeshes.Add((s, MeshTopology.Triangles));
            RecalculateBounds();
        }
    }
}
