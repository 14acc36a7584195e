using System.Linq;
using Astar;
using UnityEngine;
using Xunit;

namespace Tests.Motion
{
    /// <summary>The routes the AGVs (Astar) and the four-way shuttles (AStarPathfinding over GridData) take.</summary>
    public class GridRouteTests
    {
        static Pathfinding Agvs()
        {
            EngineHost.Reset();
            var finder = new Pathfinding();
            finder.CreateGrid(1f, new Vector2(5, 5), Vector3.zero, 0);   // cells at -2 … 2
            return finder;
        }

        static string Route(System.Collections.Generic.List<Node> path) => string.Join(" ", path.Select(n => $"{n.gridX},{n.gridY}"));

        [Fact]
        public void AnAgvSearchFindsTheSameRouteWhateverSearchRanBefore()
        {
            var fresh = Agvs();
            var expected = Route(fresh.FindPath(new Vector3(0, 0, 0), new Vector3(2, 0, 2)));

            var used = Agvs();
            used.FindPath(new Vector3(-2, 0, 0), new Vector3(2, 0, 0));              // passes the same start from the left
            Assert.Equal(expected, Route(used.FindPath(new Vector3(0, 0, 0), new Vector3(2, 0, 2))));
        }

        /// <summary>
        /// One floor of a four-way shuttle grid from text rows (row = x, column = y): '.' rail, '#' shelf,
        /// 'g' shelf with goods, 'c' rail with a car on it, 'L' lift.
        /// </summary>
        static GridMap Floor(params string[] rows)
        {
            var grid = new GridMap { Width = rows.Length, Height = rows[0].Length, layer = 1 };
            var cells = new GridData[grid.Width, grid.Height];
            for (int x = 0; x < grid.Width; x++)
                for (int y = 0; y < grid.Height; y++)
                {
                    char c = rows[x][y];
                    cells[x, y] = new GridData(x, y, new Vector3(y * 1.3f, 0, x * 1.5f), 1, c == '.' || c == 'c' || c == 'L')
                    {
                        hasCar = c == 'c',
                        isGoods = c == 'g',
                    };
                    if (c == 'L') cells[x, y].type = GridType.TiShengJi;
                }
            grid.nodesMap[1] = cells;
            return grid;
        }

        static sxRgv Cart(bool loaded)
        {
            var cart = new GameObject("cart").AddComponent<sxRgv>();
            if (loaded) cart.goods = new GameObject("pallet");
            return cart;
        }

        static System.Collections.Generic.List<GridData> Route(GridMap grid, (int x, int y) from, (int x, int y) to, sxRgv cart) =>
            AStarPathfinding.FindPath(grid, grid.nodesMap[1][from.x, from.y], grid.nodesMap[1][to.x, to.y], cart, 1);

        [Fact]
        public void AShuttleTakesAShortestRailRouteRoundCarsAndLifts()
        {
            EngineHost.Reset();
            var grid = Floor(
                ".....",
                ".cL..",
                ".....");
            var path = Route(grid, (1, 0), (1, 4), Cart(false));
            Assert.Equal((1, 4), (path.Last().x, path.Last().y));
            Assert.Equal(6, path.Count);                                   // round the car and the lift: 2 + 4 steps, start left out
            Assert.DoesNotContain(path, n => n.x == 1 && (n.y == 1 || n.y == 2));
            for (int i = 1; i < path.Count; i++)
                Assert.Equal(1, System.Math.Abs(path[i].x - path[i - 1].x) + System.Math.Abs(path[i].y - path[i - 1].y));

            var walled = Floor(
                ".c...",
                "#L###",
                ".....");
            Assert.Null(Route(walled, (0, 0), (2, 0), Cart(false)));         // shelves are lanes along y: no way across them
        }

        [Fact]
        public void AnEmptyShuttleRunsUnderStoredGoodsButALoadedOneCannotPassThem()
        {
            EngineHost.Reset();
            var grid = Floor(
                "......",
                "#g##..",
                "......");
            // lane x = 1 is entered from its open end (y = 5 side) only, along y
            Assert.Equal(4, Route(grid, (1, 4), (1, 0), Cart(false)).Count);   // under the goods at (1,1) to the far slot
            Assert.Null(Route(grid, (1, 4), (1, 0), Cart(true)));              // loaded: the goods are in the way
            Assert.Equal(2, Route(grid, (1, 4), (1, 2), Cart(true)).Count);    // but the slot in front of them is free
            Assert.Equal(5, Route(grid, (0, 2), (1, 2), Cart(false)).Count);   // a lane is not entered from its side: round by its end
        }
    }
}
