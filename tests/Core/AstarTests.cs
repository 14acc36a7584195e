/*
 * Each test builds a 5 by 5 grid of 1 m cells with Pathfinding, marks cells unwalkable by world
 * position, and checks FindPath: a list of nodes from the start cell to the end cell, or null when
 * there is no way through.
 */
using Astar;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class AstarTests
    {
        // 5 x 5 cells of 1 m centred on the origin: cell centres at -2 … 2 on X and Z
        static Pathfinding Grid()
        {
            EngineHost.Reset();
            var finder = new Pathfinding();
            finder.CreateGrid(1f, new Vector2(5, 5), Vector3.zero, 0);
            return finder;
        }

        [Fact]
        public void FindsTheWayRoundAWallThroughItsGap()
        {
            var finder = Grid();
            // Blocks the x 0 column from z -2 to 1, leaving only z 2, grid row 4, open.
            for (int z = -2; z <= 1; z++) finder.SetWolkStateOfNode(new Vector3(0, 0, z), false);

            var path = finder.FindPath(new Vector3(-2, 0, 0), new Vector3(2, 0, 0));

            Assert.NotNull(path);
            Assert.Same(finder.GetNodeFromWorldPoint(new Vector3(-2, 0, 0)), path[0]);
            Assert.Same(finder.GetNodeFromWorldPoint(new Vector3(2, 0, 0)), path[path.Count - 1]);
            Assert.All(path, n => Assert.True(n.walkable));
            // The path must pass through that gap in row 4.
            Assert.Contains(path, n => n.gridY == 4);
            for (int i = 1; i < path.Count; i++)   // corners only: each leg runs along one axis
                Assert.True(path[i].gridX == path[i - 1].gridX || path[i].gridY == path[i - 1].gridY);
        }

        [Fact]
        public void NoPathThroughAClosedWall()
        {
            var finder = Grid();
            for (int z = -2; z <= 2; z++) finder.SetWolkStateOfNode(new Vector3(0, 0, z), false);

            Assert.Null(finder.FindPath(new Vector3(-2, 0, 0), new Vector3(2, 0, 0)));
            // A start at x -9, off the grid, with the wall still closed, also gives null.
            Assert.Null(finder.FindPath(new Vector3(-9, 0, 0), new Vector3(2, 0, 0)));
        }
    }
}
