/*
 * Gives Triangulator outlines in the XZ plane and checks the index list it returns. A concave L,
 * drawn either way, must give n−2 triangles that all face up, with none in the notch and a total
 * area of 3. A crossing bow tie must give fewer triangles, but whole ones.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests.EngineMath
{
    // Triangulator is the ear clipper that turns a drawn outline into the floor mesh (GraphicItem_Facades).
    public class TriangulatorTests
    {
        // An L-shaped outline in the XZ plane with its notch at (1..2, 1..2); Y differs per point and must not matter.
        static Vector3[] LShape() => new[]
        {
            new Vector3(0, 0, 0), new Vector3(2, 3, 0), new Vector3(2, 0, 1),
            new Vector3(1, -1, 1), new Vector3(1, 0, 2), new Vector3(0, 2, 2),
        };

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ConcaveOutline_CoversItsAreaOnly_AndFacesUp_WhicheverWayItWasDrawn(bool reversed)
        {
            Vector3[] points = LShape();
            if (reversed) Array.Reverse(points);

            int[] triangles = new Triangulator(points).Triangulate();

            // Six points give four triangles, so twelve indices.
            Assert.Equal((points.Length - 2) * 3, triangles.Length);
            float area = 0f;
            for (int i = 0; i < triangles.Length; i += 3)
            {
                Vector3 a = points[triangles[i]], b = points[triangles[i + 1]], c = points[triangles[i + 2]];
                // The heights are flattened so that the cross product's y is twice the triangle's
                // area in XZ.
                a.y = b.y = c.y = 0f;
                Vector3 normal = Vector3.Cross(b - a, c - a);
                Assert.True(normal.y > 0f, $"triangle {i / 3} faces down");
                area += normal.y / 2f;
                Vector3 centroid = (a + b + c) / 3f;
                // The notch is the square x 1..2, z 1..2, and a triangle with its centroid there
                // would cover it.
                Assert.False(centroid.x > 1f && centroid.z > 1f, $"triangle {i / 3} lies in the notch");
            }
            // This is the 2 by 2 square minus the 1 by 1 notch.
            Assert.Equal(3f, area, 4);
        }

        [Fact]
        public void SelfIntersectingOutline_GivesUp_WithTheTrianglesFoundSoFar()
        {
            Vector3[] bowTie = { new Vector3(0, 0, 0), new Vector3(2, 0, 2), new Vector3(2, 0, 0), new Vector3(0, 0, 2) };

            int[] triangles = new Triangulator(bowTie).Triangulate();

            // Its edges (0,0)-(2,2) and (2,0)-(0,2) cross, so fewer than the two triangles of a
            // simple quadrilateral come back.
            Assert.True(triangles.Length < (bowTie.Length - 2) * 3);
            Assert.Equal(0, triangles.Length % 3);
        }
    }
}
