// Stand-in for UnityEngine: Collider, BoxCollider, SphereCollider and MeshCollider as shapes in world space that Physics queries intersect (no simulation).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        // every collider made, so that Physics queries them without walking the scene's objects (the dead are dropped there)
        internal static readonly System.Collections.Generic.List<Collider> s_Made = new System.Collections.Generic.List<Collider>();
        public Collider() => s_Made.Add(this);

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // Shape queries; direction is normalized, results in world units.
        internal virtual bool RaycastShape(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            return false;
        }
        internal virtual bool OverlapsSphere(Vector3 center, float radius) => false;
        internal virtual bool OverlapsBox(in Box box) => false;

        /// <summary>An oriented box in world space: centre, unit axes, half extents along them.</summary>
        internal readonly struct Box
        {
            public readonly Vector3 center, ax, ay, az, half;
            public Box(Vector3 center, Quaternion rotation, Vector3 half)
            {
                this.center = center;
                ax = rotation * Vector3.right; ay = rotation * Vector3.up; az = rotation * Vector3.forward;
                this.half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
            }
            public Vector3 Axis(int i) => i == 0 ? ax : i == 1 ? ay : az;
            public float Radius(Vector3 l) => half.x * Mathf.Abs(Vector3.Dot(ax, l)) + half.y * Mathf.Abs(Vector3.Dot(ay, l)) + half.z * Mathf.Abs(Vector3.Dot(az, l));

            public Vector3 ClosestPoint(Vector3 p)
            {
                Vector3 d = p - center, q = center;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 a = Axis(i);
                    q += a * Mathf.Clamp(Vector3.Dot(d, a), -half[i], half[i]);
                }
                return q;
            }

            // Slab test; a ray starting inside misses, as in Unity.
            public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
            {
                distance = 0f; normal = Vector3.zero;
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                Vector3 d = origin - center;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 a = Axis(i);
                    float e = Vector3.Dot(a, d), f = Vector3.Dot(a, dir), h = half[i];
                    if (Mathf.Abs(f) < 1e-8f)
                    {
                        if (Mathf.Abs(e) > h) return false;
                        continue;
                    }
                    float t1 = (-h - e) / f, t2 = (h - e) / f;
                    Vector3 n = -a;
                    if (t1 > t2) { (t1, t2) = (t2, t1); n = a; }
                    if (t1 > tMin) { tMin = t1; normal = n; }
                    if (t2 < tMax) tMax = t2;
                    if (tMin > tMax || tMax < 0f) return false;
                }
                if (tMin < 0f || tMin > maxDistance) return false;
                distance = tMin;
                return true;
            }

            public bool Overlaps(in Box o)
            {
                Vector3 t = o.center - center;
                for (int i = 0; i < 3; i++)
                {
                    if (Separates(Axis(i), t, o)) return false;
                    if (Separates(o.Axis(i), t, o)) return false;
                }
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 3; j++)
                    {
                        Vector3 l = Vector3.Cross(Axis(i), o.Axis(j));
                        if (l.sqrMagnitude > 1e-10f && Separates(l, t, o)) return false;
                    }
                return true;
            }

            bool Separates(Vector3 l, Vector3 t, in Box o) => Mathf.Abs(Vector3.Dot(t, l)) > Radius(l) + o.Radius(l);

            public bool OverlapsTriangle(Vector3 a, Vector3 b, Vector3 c)
            {
                Vector3 e0 = b - a, e1 = c - b, e2 = a - c;
                if (SeparatesTri(Vector3.Cross(e0, e1), a, b, c)) return false;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 u = Axis(i);
                    if (SeparatesTri(u, a, b, c)) return false;
                    if (SeparatesTri(Vector3.Cross(u, e0), a, b, c)) return false;
                    if (SeparatesTri(Vector3.Cross(u, e1), a, b, c)) return false;
                    if (SeparatesTri(Vector3.Cross(u, e2), a, b, c)) return false;
                }
                return true;
            }

            bool SeparatesTri(Vector3 l, Vector3 a, Vector3 b, Vector3 c)
            {
                if (l.sqrMagnitude < 1e-12f) return false;
                float pa = Vector3.Dot(a - center, l), pb = Vector3.Dot(b - center, l), pc = Vector3.Dot(c - center, l);
                float r = Radius(l);
                return Math.Max(pa, Math.Max(pb, pc)) < -r || Math.Min(pa, Math.Min(pb, pc)) > r;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal Box WorldBox()
        {
            Vector3 s = transform.lossyScale;
            return new Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size * 0.5f, s));
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
            => WorldBox().Raycast(origin, direction, maxDistance, out distance, out normal);

        internal override bool OverlapsSphere(Vector3 c, float radius) => (WorldBox().ClosestPoint(c) - c).sqrMagnitude <= radius * radius;
        internal override bool OverlapsBox(in Box box) => WorldBox().Overlaps(box);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        void World(out Vector3 c, out float r)
        {
            Vector3 s = transform.lossyScale;
            c = transform.TransformPoint(center);
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        // A ray starting inside misses, as in Unity.
        internal override bool RaycastShape(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            World(out var c, out var r);
            distance = 0f; normal = Vector3.zero;
            Vector3 m = origin - c;
            float b = Vector3.Dot(m, direction), q = Vector3.Dot(m, m) - r * r;
            if (q < 0f || b > 0f) return false;
            float disc = b * b - q;
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t > maxDistance) return false;
            distance = t;
            normal = (origin + direction * t - c).normalized;
            return true;
        }

        internal override bool OverlapsSphere(Vector3 point, float radius)
        {
            World(out var c, out var r);
            return (point - c).sqrMagnitude <= (r + radius) * (r + radius);
        }

        internal override bool OverlapsBox(in Box box)
        {
            World(out var c, out var r);
            return (box.ClosestPoint(c) - c).sqrMagnitude <= r * r;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// convex is stored, but nothing here reads it, so a convex MeshCollider is still queried
        /// as its bare triangles. Unity queries a convex MeshCollider as the convex hull of its
        /// mesh.
        /// </summary>
        public bool convex { get; set; }

        // Calls f with each triangle in world space until it returns true.
        bool AnyTriangle(Func<Vector3, Vector3, Vector3, bool> f)
        {
            if (sharedMesh == null) return false;
            Vector3[] v = sharedMesh.vertices;
            int[] t = sharedMesh.triangles;
            Matrix4x4 m = transform.localToWorldMatrix;
            for (int i = 0; i < v.Length; i++) v[i] = m.MultiplyPoint3x4(v[i]);
            for (int i = 0; i + 2 < t.Length; i += 3)
                if (f(v[t[i]], v[t[i + 1]], v[t[i + 2]])) return true;
            return false;
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            float best = float.PositiveInfinity;
            Vector3 bestN = Vector3.zero;
            AnyTriangle((a, b, c) =>
            {
                // Moller-Trumbore; front faces only (clockwise seen from the front, Unity's winding) unless queriesHitBackfaces.
                Vector3 e1 = b - a, e2 = c - a, n = Vector3.Cross(e1, e2);
                float facing = Vector3.Dot(direction, n);
                if (facing >= 0f && !Physics.queriesHitBackfaces) return false;
                Vector3 p = Vector3.Cross(direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f) return false;
                Vector3 s = origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f) return false;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(direction, q) / det;
                if (w < 0f || u + w > 1f) return false;
                float t = Vector3.Dot(e2, q) / det;
                if (t >= 0f && t <= maxDistance && t < best) { best = t; bestN = (facing < 0f ? n : -n).normalized; }
                return false;
            });
            distance = float.IsPositiveInfinity(best) ? 0f : best;
            normal = bestN;
            return !float.IsPositiveInfinity(best);
        }

        internal override bool OverlapsSphere(Vector3 center, float radius)
            => AnyTriangle((a, b, c) => (ClosestPointOnTriangle(center, a, b, c) - center).sqrMagnitude <= radius * radius);

        internal override bool OverlapsBox(in Box box)
        {
            Box b = box;
            return AnyTriangle((p, q, r) => b.OverlapsTriangle(p, q, r));
        }

        static Vector3 ClosestPointOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a, ac = c - a, ap = p - a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0f && d2 <= 0f) return a;
            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0f && d4 <= d3) return b;
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0f && d1 >= 0f && d3 <= 0f) return a + ab * (d1 / (d1 - d3));
            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0f && d5 <= d6) return c;
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0f && d2 >= 0f && d6 <= 0f) return a + ac * (d2 / (d2 - d6));
            float va = d3 * d6 - d5 * d4;
            if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            float denom = 1f / (va + vb + vc);
            return a + ab * (vb * denom) + ac * (vc * denom);
        }
    }
}
