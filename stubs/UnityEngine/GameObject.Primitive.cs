// Stand-in for UnityEngine: GameObject.CreatePrimitive, Unity's built-in cube and sphere (size 1) with a renderer and collider.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed partial class GameObject
    {
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            Mesh mesh;
            // Only Cube and Sphere get a mesh in this stub, and every other primitive type throws
            // NotSupportedException, unlike Unity, which builds a mesh and collider for all six
            // types.
            if (type == PrimitiveType.Cube) mesh = CubeMesh();
            else if (type == PrimitiveType.Sphere) mesh = SphereMesh();
            else throw new System.NotSupportedException($"PrimitiveType.{type} has no stand-in mesh.");
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else go.AddComponent<SphereCollider>();
            return go;
        }

        static Mesh CubeMesh()
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
            Vector3[] normals = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
            foreach (var f in normals)
            {
                // Two axes spanning the face, ordered so the triangles wind clockwise seen from outside.
                Vector3 u = f.y != 0f ? Vector3.right : Vector3.up;
                Vector3 w = Vector3.Cross(f, u);
                int start = v.Count;
                Vector3 c = f * 0.5f;
                v.Add(c - u * 0.5f - w * 0.5f); v.Add(c + u * 0.5f - w * 0.5f); v.Add(c + u * 0.5f + w * 0.5f); v.Add(c - u * 0.5f + w * 0.5f);
                for (int i = 0; i < 4; i++) n.Add(f);
                uv.Add(new Vector2(0, 0)); uv.Add(new Vector2(1, 0)); uv.Add(new Vector2(1, 1)); uv.Add(new Vector2(0, 1));
                t.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
            }
            return Build("Cube", v, n, uv, t);
        }

        static Mesh SphereMesh()
        {
            const int lat = 12, lon = 24;
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
            for (int i = 0; i <= lat; i++)
            {
                float theta = Mathf.PI * i / lat;
                for (int j = 0; j <= lon; j++)
                {
                    float phi = 2f * Mathf.PI * j / lon;
                    var d = new Vector3(Mathf.Sin(theta) * Mathf.Cos(phi), Mathf.Cos(theta), Mathf.Sin(theta) * Mathf.Sin(phi));
                    v.Add(d * 0.5f); n.Add(d); uv.Add(new Vector2((float)j / lon, 1f - (float)i / lat));
                }
            }
            for (int i = 0; i < lat; i++)
                for (int j = 0; j < lon; j++)
                {
                    int a = i * (lon + 1) + j, b = a + lon + 1;
                    t.AddRange(new[] { a, a + 1, b, a + 1, b + 1, b });
                }
            return Build("Sphere", v, n, uv, t);
        }

        static Mesh Build(string name, List<Vector3> v, List<Vector3> n, List<Vector2> uv, List<int> t)
        {
            var m = new Mesh { name = name };
            m.SetVertices(v);
            m.SetNormals(n);
            m.SetUVs(0, uv);
            m.SetTriangles(t.ToArray(), 0);
            return m;
        }
    }
}
