/*
 * Runs A* searches over a lazily created Grid using orthogonal steps that cost 10, a Manhattan
 * heuristic, and an extra penalty whenever a step's x change differs from the previous step's. The
 * open and closed sets are fields that each search clears and reuses, so one instance cannot run
 * two searches at once. On success, the search walks parent links back from the target and drops
 * the middle nodes of straight runs. It stores the result as the grid's path, and FindPath returns
 * that same list. A search returns null after 3000 expansions or when the open set empties.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Astar
{
    public class Pathfinding
    {      
        public Transform seeker, target;

        /// <summary>
        /// Penalty added at a turn, equal to four straight steps.
        /// </summary>
        public int _priceOfTurning = 40;

        private IGrid grid;
        /// <summary>
        /// Cap on node expansions per search.
        /// </summary>
        private int MaxFindingNum = 3000;
        /// <summary>
        /// Each iteration scans the open set linearly for the lowest fCost; both sets hold
        /// references to the grid's own nodes.
        /// </summary>
        List<Node> openSet = new List<Node>();
        HashSet<Node> closedSet = new HashSet<Node>();
        int currentPathIndex;
        int currFindingNum;
        Vector3 _startPos = Vector3.zero;

        /// <summary>
        /// Creates the Grid once and forwards later calls to it, so a repeat call with the same
        /// size and counts only shifts and re-tests the existing nodes.
        /// </summary>
        public void CreateGrid(float t_gridSize, Vector2 t_gridAreaSize, Vector3 t_gridAreaPos, int t_unwalkableMask)
        {
            if(grid == null)
            {
                grid = new Grid();
            }

            grid.CreateGrid(t_gridSize, t_gridAreaSize, t_gridAreaPos, t_unwalkableMask);
        }

        /// <summary>
        /// Returns false only when no grid exists yet.
        /// </summary>
        public bool UpdateAllGrid(int t_unwalkableMask) 
        {
            if (grid == null) 
            {
                return false;
            }

           return grid.UpdateTheAllGridState(t_unwalkableMask);
        }

        public Node GetNodeFromWorldPoint(Vector3 t_worldPos) 
        {
            return grid.GetNodeFromWorldPoint(t_worldPos);
        }

        /// <summary>
        /// Points outside the grid are ignored; the flag stays until UpdateAllGrid or CreateGrid
        /// re-tests that cell.
        /// </summary>
        public void SetWolkStateOfNode(Vector3 t_pos, bool t_state) 
        {
            Node _node = grid.GetNodeFromWorldPoint(t_pos);
            if (_node == null) 
            {
                return;
            }

            _node.walkable = t_state;
        }

        /// <summary>
        /// Directional search, where t_moveDir is the current heading. The cell behind the start
        /// both blocks reversing and acts as the start's predecessor when the first turn is priced.
        /// </summary>
        public List<Node> FindPath(Vector3 startPos, Vector3 targetPos, Vector3 t_moveDir)
        {
            if (grid == null)
            {
                return null;
            }

            Node startNode = grid.GetNodeFromWorldPoint(startPos);
            if (startNode == null)
            {
                return null;
            }

            Node targetNode = grid.GetNodeFromWorldPoint(targetPos);
            if (targetNode == null)
            {
                return null;
            }

            // The cell one grid step behind the start along t_moveDir is marked unwalkable, so
            // GetNeighbours never offers it; it stays blocked after the search until it is
            // re-tested.
            Node _lastNode = grid.GetNodeFromWorldPoint(startPos - t_moveDir * grid.GetTheGridSize());
            if (_lastNode != null)
                _lastNode.walkable = false;
           

            if (openSet.Count > 0) 
            {
                openSet.Clear();
            }

            if (closedSet.Count > 0) 
            {
                closedSet.Clear();
            }

      
            // Only the start's fields are reset here; any other node gets its gCost, hCost and
            // parent overwritten when it is first added to the open set.
            startNode.gCost = 0;
            startNode.parent = null;
            openSet.Add(startNode);
            currFindingNum = 0;
            while (openSet.Count > 0 && currFindingNum < MaxFindingNum)
            {
                Node currentNode = openSet[0];
                // Ties keep the earlier entry.
                for (int i = 1; i < openSet.Count; i++)
                {
                    if (openSet[i].fCost < currentNode.fCost)
                    {
                        currentNode = openSet[i];
                    }
                }

                openSet.Remove(currentNode);
                closedSet.Add(currentNode);

                // The target is tested when it is popped, not when it is discovered, so the route
                // returned is the cheapest one found.
                if (currentNode == targetNode)
                {
                    RetracePath(startNode, targetNode);
                    return grid.path;
                }

                foreach (Node neighbour in grid.GetNeighbours(currentNode))
                {
                    if (closedSet.Contains(neighbour))
                    {
                        continue;
                    }


                    // Each step costs 10, matching the heuristic's unit, and turn penalties only
                    // add to that, so the heuristic never exceeds the real remaining cost.
                    int _new_gCost = currentNode.gCost + 10;
                    if (startNode == currentNode)
                        _new_gCost += CalculateThePriceOfTurning(_lastNode, currentNode, neighbour);
                    else
                        _new_gCost += CalculateThePriceOfTurning(currentNode.parent, currentNode, neighbour);
                    


                    // An open node only gets a new cost and parent when this route is cheaper; its
                    // hCost, which is fixed for this target, is kept.
                    if (openSet.Contains(neighbour))
                    {
                        if (_new_gCost < neighbour.gCost)
                        {
                            neighbour.gCost = _new_gCost;
                            neighbour.parent = currentNode;
                        }
                    }
                    else
                    {
                        neighbour.gCost = _new_gCost;
                        neighbour.hCost = GetDistance_MHT(neighbour, targetNode);
                        neighbour.parent = currentNode;

                        openSet.Add(neighbour);
                    }
                }
                // Counts expansions toward MaxFindingNum.
                currFindingNum++;
            }

            return null;
        }

        //For the none direction pathfinding
        public List<Node> FindPath(Vector3 startPos, Vector3 targetPos)
        {
            // Unlike the directional search, this one blocks no cell and gives the start no
            // predecessor, so the first step is never penalised; it returns null when there is no
            // grid or either point is off it.
            if (grid == null)
            {
                return null;
            }

            Node startNode = grid.GetNodeFromWorldPoint(startPos);
            if (startNode == null)
            {
                return null;
            }

            Node targetNode = grid.GetNodeFromWorldPoint(targetPos);
            if (targetNode == null)
            {
                return null;
            }

            if (openSet.Count > 0)
            {
                openSet.Clear();
            }

            if (closedSet.Count > 0)
            {
                closedSet.Clear();
            }


            startNode.gCost = 0;
            startNode.parent = null;
            openSet.Add(startNode);
            currFindingNum = 0;
            while (openSet.Count > 0 && currFindingNum < MaxFindingNum)
            {
                Node currentNode = openSet[0];
                for (int i = 1; i < openSet.Count; i++)
                {
                    if (openSet[i].fCost < currentNode.fCost)
                    {
                        currentNode = openSet[i];
                    }
                }

                openSet.Remove(currentNode);
                closedSet.Add(currentNode);

                if (currentNode == targetNode)
                {
                    RetracePath(startNode, targetNode);
                    return grid.path;
                }

                foreach (Node neighbour in grid.GetNeighbours(currentNode))
                {
                    if (closedSet.Contains(neighbour))
                    {
                        continue;
                    }


                    int _new_gCost = currentNode.gCost + 10;
                    // From the second step on, the parent supplies the previous cell for the turn
                    // check.
                    _new_gCost += CalculateThePriceOfTurning(currentNode.parent, currentNode, neighbour);



                    if (openSet.Contains(neighbour))
                    {
                        if (_new_gCost < neighbour.gCost)
                        {
                            neighbour.gCost = _new_gCost;
                            neighbour.parent = currentNode;
                        }
                    }
                    else
                    {
                        neighbour.gCost = _new_gCost;
                        neighbour.hCost = GetDistance_MHT(neighbour, targetNode);
                        neighbour.parent = currentNode;

                        openSet.Add(neighbour);
                    }
                }
                currFindingNum++;
            }

            return null;
        }

        /// <summary>
        /// Compares only the x change of the two steps; with single orthogonal moves, equal changes
        /// mean both steps go the same way horizontally or both are vertical. E.g.
        /// (2,3)-&gt;(3,3)-&gt;(4,3) costs 0, while (2,3)-&gt;(3,3)-&gt;(3,4) costs 40.
        /// </summary>
        private int CalculateThePriceOfTurning(Node t_lastN, Node t_currN, Node t_NextN) 
        {
            if (t_lastN == null) 
            {
                return 0;
            }

            if ((t_currN.gridX - t_lastN.gridX) == (t_NextN.gridX - t_currN.gridX))
            {
                return 0;
            }

            return _priceOfTurning;
        }

        /// <summary>
        /// Returns true when the current node is the middle of a straight run by the same x-change
        /// test, so RetracePath can drop it; it returns false when either neighbour is missing,
        /// which keeps the endpoints.
        /// </summary>
        private bool ClipThePath(Node t_lastN, Node t_currN, Node t_NextN)
        {
            if (t_lastN == null || t_NextN == null)
            {
                return false;
            }

            if ((t_currN.gridX - t_lastN.gridX) == (t_NextN.gridX - t_currN.gridX))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A stricter line test that returns true only when all three nodes share gridX or all
        /// share gridY, or when either end is missing.
        /// </summary>
        public bool CheckTheNodeIsOnLine(Node t_lastN, Node t_currN, Node t_NextN) 
        {
            if (t_lastN == null || t_NextN == null)
            {
                return true;
            }

            if (t_currN.gridX == t_lastN.gridX && t_NextN.gridX == t_currN.gridX) 
            {
                return true;
            }

            if (t_currN.gridY == t_lastN.gridY && t_NextN.gridY == t_currN.gridY)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Walks parent links from the end back to the start, skipping the middles of straight
        /// runs, then reverses the list. E.g. (0,0),(1,0),(2,0),(2,1) becomes (0,0),(2,0),(2,1),
        /// because (1,0) lies between two +x steps.
        /// </summary>
        void RetracePath(Node startNode, Node endNode)
        {
            List<Node> path = new List<Node>();
            Node lastNode = null;
            Node currentNode = endNode;

            while (currentNode != startNode)
            {
                if (ClipThePath(lastNode, currentNode, currentNode.parent) == false) 
                {
                    path.Add(currentNode);
                }
                lastNode = currentNode;
                currentNode = currentNode.parent;
            }
            // The loop stops before the start, so the start is added here; when start equals end,
            // the path is just that one node.
            path.Add(currentNode);
            path.Reverse();

            // Replaces the grid's list instead of editing it, so a list returned by an earlier
            // search is left unchanged.
            grid.path = path;
        }

        /// <summary>
        /// Manhattan distance in steps, times 10 to match the step cost; e.g. (1,2) to (4,0) gives
        /// (3+2)*10 = 50.
        /// </summary>
        int GetDistance_MHT(Node nodeA, Node nodeB)
        {
            int dstX = Mathf.Abs(nodeA.gridX - nodeB.gridX);
            int dstY = Mathf.Abs(nodeA.gridY - nodeB.gridY);
            return (dstX + dstY) * 10;

        }
    }
}
