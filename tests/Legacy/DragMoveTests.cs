/*
 * Tests DragMove_ImplictMatch.IsPointInTheRectangle on rectangles given by an origin, two lengths
 * and two directions, and holds AssertNear, the tolerance check the editor tests share.
 */
using EditorMode.UI.Functions;
using UnityEngine;
using Xunit;

namespace Tests.Legacy
{
    /// <summary>The rule of the legacy editor's implicit match: a point is in the match rectangle only strictly inside it.</summary>
    public class DragMoveTests
    {
        [Fact]
        public void TheMatchRectangleBoundsAreStrict()
        {
            var match = new DragMove_ImplictMatch();
            // Origin zero, length 2 along forward and 1 along right: (0.5, 0, 0.5) projects 0.5
            // onto each and lies inside.
            Assert.True(match.IsPointInTheRectangle(new Vector3(0.5f, 0, 0.5f), Vector3.zero, 2, Vector3.forward, 1, Vector3.right));
            Assert.Equal(new Vector2(0.5f, 0.5f), match._ProjectionLength);
            // x = 1 equals the length along right, so a point on the edge is refused.
            Assert.False(match.IsPointInTheRectangle(new Vector3(1, 0, 0.5f), Vector3.zero, 2, Vector3.forward, 1, Vector3.right));
            Assert.False(match.IsPointInTheRectangle(new Vector3(0, 0, -2), Vector3.zero, 2, Vector3.forward, 1, Vector3.right));
            // The projection onto back is -0.2, yet the point counts, so the test expects the
            // bound to apply on both sides of the origin.
            Assert.True(match.IsPointInTheRectangle(new Vector3(1.5f, 0, 0.2f), new Vector3(1, 0, 0), 1, Vector3.right, 0.5f, Vector3.back));
        }

        /// <summary>
        /// Passes when the difference is shorter than 0.001, so small float error from snapping or
        /// moving does not fail a check.
        /// </summary>
        internal static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");
    }
}
