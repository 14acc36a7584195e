/*
 * Triangulates a simple polygon in the XZ plane by ear clipping, returning triangle corner indices
 * into the input array; Y values are ignored. Triangulate orders the vertex indices so the signed
 * area from Area is positive. It then repeatedly tests consecutive corners with Snip, which uses
 * InsideTriangle to reject corners containing another vertex. Each accepted ear is emitted and its
 * middle vertex dropped until three remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class Triangulator
{
    /// <summary>
    /// Set by Triangulate from the sign of the XZ area: 1 when the input order is kept, -1 when it
    /// is reversed; zero area also yields -1.
    /// </summary>
    public int _NormalDir; // 1 :down , -1 : up
    private List<Vector3> m_points = new List<Vector3>();

    public Triangulator(Vector3[] points) {
        m_points = new List<Vector3>(points);
    }

    public int[] Triangulate()
    {
        List<int> indices = new List<int>();
        int n = m_points.Count;
        if (n < 3)
        {
            // Fewer than three points cannot form a triangle, so the result is empty.
            return indices.ToArray();
        }

        int[] V = new int[n];

        // Store the normal condition from the Area
        if (Area() > 0)
        {
            _NormalDir = 1; // 1 : normal
            for (int v = 0; v < n; v++){
                V[v] = v;
            }
        }
        else
        {
            _NormalDir = -1; // -1 : uppend
            for (int v = 0; v < n; v++){
                // Reversing the order makes the working polygon's area positive, so the single
                // convexity test in Snip works for either input winding.
                V[v] = (n - 1) - v;
            }
        }

        int nv = n;
        // Budget of failed ear tests, reset after each successful clip; if 2*nv corners in a row
        // are rejected, as with degenerate or self-intersecting input, the triangles found so far
        // are returned.
        int count = 2 * nv;   /*  error detection  */
        int m = 0;
        int u = nv - 1;

        while (nv > 2)
        {
            if ((count--) <= 0)
            {
                //if the file is error , give up triangulation
                return indices.ToArray();
            }

            // Takes three consecutive positions with wraparound. Example with nv = 4 and u
            // starting at 3: v = 3, u wraps to 0 and w = 1, so the first ear tried is V[3], V[0],
            // V[1].
            int v = u;
            if (nv <= v){v = 0;}
            u = v + 1;
            if (nv <= u){u = 0;}
            int w = u + 1;
            if (nv <= w){w = 0;}

            if (Snip(v, u, w, nv, V))//cuting corners
            {
                int a, b, c, s, t;
                a = V[v]; 
                b = V[u]; 
                c = V[w];
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                m++;

                // Shifting the tail left removes the ear's middle vertex from the working list.
                for (s = u, t = u + 1; t < nv; s++, t++)	
                { 
                    V[s] = V[t]; 
                }

                nv--;
                count = 2 * nv;
            }
        }
        // Reversing the list flips the winding of every emitted triangle as well as their order.
        indices.Reverse();

        return indices.ToArray();
    }

	//Signed area of the polygon in the XZ plane
    private float Area()
	{
		int n = m_points.Count;
		float area = 0.0f;
		for (int p = n - 1, q = 0; q < n; p = q++)
		{
			Vector3 pval = m_points[p];
			Vector3 qval = m_points[q];
			// Shoelace term in XZ. Example: the square (0,0),(1,0),(1,1),(0,1) as (x,z) gives
			// terms 0, 0, 1 and 1, summing to 2, so the area is 1 and the order is kept.
			area += (pval.x * qval.z) - (qval.x * pval.z);
		}
		return (area * 0.5f);
	}

	//Cutting corners in a triangle
    private bool Snip(int u, int v, int w, int n, int[] V)
	{
		int p;
		Vector3 A = m_points[V[u]];
		Vector3 B = m_points[V[v]];
		Vector3 C = m_points[V[w]];
		// A corner whose cross product is below Mathf.Epsilon is reflex or collinear and cannot be
		// an ear.
		if (Mathf.Epsilon > (((B.x - A.x) * (C.z - A.z)) - ((B.z - A.z) * (C.x - A.x))))
			return false;
		for (p = 0; p < n; p++)
		{
			if ((p == u) || (p == v) || (p == w)){
				continue;
			}
			Vector3 P = m_points[V[p]];
			if (InsideTriangle(A, B, C, P)){
				return false;

			}
				
		}
			
		return true;
	}

	//Determine whether the point is in the triangle
    private bool InsideTriangle(Vector3 A, Vector3 B, Vector3 C, Vector3 P)
	{
		float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
		float cCROSSap, bCROSScp, aCROSSbp;

		ax = C.x - B.x; ay = C.z - B.z;
		bx = A.x - C.x; by = A.z - C.z;
		cx = B.x - A.x; cy = B.z - A.z;
		apx = P.x - A.x; apy = P.z - A.z;
		bpx = P.x - B.x; bpy = P.z - B.z;
		cpx = P.x - C.x; cpy = P.z - C.z;

		aCROSSbp = ax * bpy - ay * bpx;
		cCROSSap = cx * apy - cy * apx;
		bCROSScp = bx * cpy - by * cpx;

		// The >= comparisons make a point exactly on an edge or corner count as inside, which also
		// blocks the ear.
		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}

}
