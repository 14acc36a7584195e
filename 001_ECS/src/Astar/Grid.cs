/*
 * Builds a rectangular grid of Node cells over the world's XZ plane and marks each cell walkable
 * by testing it against colliders in a layer mask. CreateGrid allocates a fresh array, or, when
 * the cell size and counts are unchanged, moves the existing nodes and re-tests them.
 * UpdateTheAllGridState re-tests the nodes in place. Lookups map world points or indices to nodes,
 * and GetNeighbours feeds the search. The path property holds the latest route, which the gizmo
 * drawing highlights.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Mathematics;

namespace Astar
{
    public class Grid : IGrid
    {
        /// <summary>
        /// Indexed [x, y], where x runs along world x and y along world z; null until CreateGrid
        /// runs.
        /// </summary>
        Node[,] grid;
        /// <summary>
        /// Cell edge length; it stays 0 until the first CreateGrid, so a first call with a nonzero
        /// size always takes the rebuild branch.
        /// </summary>
        public float gridSize ;
        int gridSizeX;
        int gridSizeY;

        LayerMask unwalkableMask;
        Vector2 gridWorldSize;
        /// <summary>
        /// Centre of the grid area; a rebuild sets its y to half a cell plus 0.05, which is the
        /// height the nodes are placed at.
        /// </summary>
        Vector3 _gridAreaPos = Vector3.zero;

        /// <summary>
        /// Latest route, written by Pathfinding and read by the gizmo drawing.
        /// </summary>
        public List<Node> path { get; set; }

        public void CreateGrid(float t_gridSize, Vector2 t_gridAreaSize, Vector3 t_gridAreaPos, int t_unwalkableMask) 
        {
            float _nodeRadius = t_gridSize * 0.5f;
            // Half extents of half a cell make each CheckBox test a cube the size of one cell.
            Vector3 _boxSize = _nodeRadius * Vector3.one;

            // Cell counts round up, so the grid may cover a little more than the requested area;
            // e.g. a 10 by 7 area with size 2 gives 5 by 4 cells.
            int _gridNums_X = Mathf.CeilToInt(t_gridAreaSize.x / t_gridSize);
            int _gridNums_Y = Mathf.CeilToInt(t_gridAreaSize.y / t_gridSize);

            // With the same size and counts, the existing nodes are reused: they move by the
            // horizontal offset of the new centre and are re-tested, and their search fields are
            // kept.
            if(t_gridSize == gridSize && _gridNums_X == gridSizeX && _gridNums_Y == gridSizeY)  
            {
                Vector3 _translate = t_gridAreaPos - _gridAreaPos;
                // The vertical shift is dropped so the nodes keep their height.
                _translate.y = 0;
                for (int x = 0; x < gridSizeX; x++)
                {
                    for (int y = 0; y < gridSizeY; y++)
                    {
                        Vector3 _pos = grid[x, y].worldPosition + _translate;
                        grid[x, y].worldPosition = _pos;
                        grid[x, y].walkable = !Physics.CheckBox(_pos, _boxSize, Quaternion.identity, t_unwalkableMask);
                    }
                }
                // Keeps the stored centre in step with the moved nodes, since
                // GetNodeFromWorldPoint measures from it.
                _gridAreaPos += _translate;
            }
            else 
            {
                gridSize = t_gridSize;
                _gridAreaPos = t_gridAreaPos;
                _gridAreaPos.y = _nodeRadius + 0.05f;
                gridSizeX = _gridNums_X;
                gridSizeY = _gridNums_Y;

                gridWorldSize.x = gridSizeX * gridSize;
                gridWorldSize.y = gridSizeY * gridSize;

                grid = new Node[gridSizeX, gridSizeY];
                // Starts at the area's corner, then moves in half a cell so each node sits at its
                // cell centre; e.g. 5 cells of size 2 around x = 0 put the corner at -5 and the
                // first node at -4.
                Vector3 _worldBottomLeft = _gridAreaPos - Vector3.right * (gridWorldSize.x * 0.5f) - Vector3.forward * (gridWorldSize.y * 0.5f);
                _worldBottomLeft += Vector3.forward * (gridSize * 0.5f);
                _worldBottomLeft += Vector3.right * (gridSize * 0.5f);

                for (int x = 0; x < gridSizeX; x++)
                {
                    for (int y = 0; y < gridSizeY; y++)
                    {
                        Vector3 worldPoint = _worldBottomLeft + Vector3.right * (x * gridSize) + Vector3.forward * (y * gridSize);
                        bool walkable = !(Physics.CheckBox(worldPoint, _boxSize, Quaternion.identity, t_unwalkableMask));
                        grid[x, y] = new Node(walkable, worldPoint, x, y);
                    }
                }
            }


         
        }

        /// <summary>
        /// Re-tests every existing node in place using a sphere of half a cell, not the cell-sized
        /// box CreateGrid uses. It always returns true, and its loops do not run before a grid
        /// exists.
        /// </summary>
        public bool UpdateTheAllGridState(int t_unwalkableMask)
        {
            float _nodeRadius = gridSize * 0.5f;
            for (int x = 0; x < gridSizeX; x++)
            {

                for (int y = 0; y < gridSizeY; y++)
                {
                    Vector3 _pos = grid[x, y].worldPosition;
                    grid[x, y].walkable = !Physics.CheckSphere(_pos, _nodeRadius, t_unwalkableMask);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for any index outside 0..count-1 on either axis.
        /// </summary>
        public Node GetNodeByIndex(int index_X, int index_Y) 
        {
            if (index_X < 0 || index_Y < 0) 
            {
                return null;
            }

            if (index_X >= gridSizeX || index_Y >= gridSizeY) 
            {
                return null;
            }

            return grid[index_X, index_Y];
        }

        /// <summary>
        /// Offers only the four orthogonal cells, in the order +y, +x, -y, -x, and only those
        /// inside the bounds and walkable, so a route never moves diagonally.
        /// </summary>
        public List<Node> GetNeighbours(Node node)
        {
            int[,] neighborOffest = new int[,] { { 0, 1 }, { 1, 0 }, { 0, -1 }, { -1, 0 } };
            List<Node> neighbours = new List<Node>(4);
            for (int i = 0; i < neighborOffest.GetLength(0); i++)
            {
                int checkX = node.gridX + neighborOffest[i, 0];
                int checkY = node.gridY + neighborOffest[i, 1];
                if (checkX >= 0 && checkX < gridSizeX && checkY >= 0 && checkY < gridSizeY)
                {
                    if (grid[checkX, checkY].walkable) neighbours.Add(grid[checkX, checkY]);
                }
            }
            return neighbours;
        }

        /// <summary>
        /// Measures from the grid's outer edge, not from the first node's centre, scales the offset
        /// to a 0..1 fraction per axis, and ignores height.
        /// </summary>
        public Node GetNodeFromWorldPoint(Vector3 worldPosition)
        {
            Vector3 _worldBottomLeft = _gridAreaPos - Vector3.right * (gridWorldSize.x * 0.5f) - Vector3.forward * (gridWorldSize.y * 0.5f);
            worldPosition -= _worldBottomLeft;

            float vanX = (worldPosition.x) / gridWorldSize.x;
            // A point outside the area on either axis gives null.
            if (vanX < 0 || vanX > 1) { return null;  }

            float vanY = (worldPosition.z) / gridWorldSize.y;
            if (vanY < 0 || vanY > 1) { return null; }

            // A point on the far edge gives fraction 1, which would index one past the end, so it
            // is clamped; e.g. with 5 cells, fraction 1 gives 5, clamped to 4.
            int x = Mathf.Min(Mathf.FloorToInt(gridSizeX * vanX), gridSizeX - 1);
            int y = Mathf.Min(Mathf.FloorToInt(gridSizeY * vanY), gridSizeY - 1);

            return grid[x, y];
        }

        public float GetTheGridSize()
        {
            return gridSize;
        }

        /// <summary>
        /// Draws the area outline and one slightly shrunk cube per node: white if walkable, red if
        /// blocked, green if on the current path.
        /// </summary>
        void OnDrawGizmos(Vector3 t_gridAreaPos)
        {
            Gizmos.DrawWireCube(t_gridAreaPos, new Vector3(gridWorldSize.x, 1, gridWorldSize.y));
            if (grid != null)
            {
                foreach (Node n in grid)
                {
                    Gizmos.color = (n.walkable) ? Color.white : Color.red;
                    if (path != null)
                        if (path.Contains(n))
                            Gizmos.color = Color.green;
                    Gizmos.DrawCube(n.worldPosition, Vector3.one * (gridSize - .1f));
                    
                }
            }
        }
    }
}
