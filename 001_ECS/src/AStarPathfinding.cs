/*
 * Finds a path between two nodes on one layer of a GridMap with A*. It uses Manhattan distance
 * both as the step cost and as the heuristic. ResetNodes must run first, because the G/H costs and
 * Parent links live on the shared GridData nodes, so each search on a layer overwrites the
 * previous one's values. The open list is scanned linearly for its best node. RetracePath follows
 * the Parent links back from the goal once it is taken off the open list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class AStarPathfinding
{
    public static List<GridData> FindPath(GridMap grid, GridData startNode, GridData endNode, sxRgv sxRgv, int layer)
    {
        // Every node on the layer starts at GCost int.MaxValue, so any reachable neighbour's first
        // computed cost is smaller.
        ResetNodes(grid, layer);
        startNode.GCost = 0;
        startNode.HCost = GetDistance(startNode, endNode);
        List<GridData> openList = new List<GridData> { startNode };
        HashSet<GridData> closedList = new HashSet<GridData>();
        while (openList.Count > 0)
        {
            var currentNode = openList[0];
            for (int i = 1; i < openList.Count; i++)
            {
                // Ties on FCost go to the node with the lower HCost, which is closer to the goal.
                if (openList[i].FCost < currentNode.FCost || openList[i].FCost == currentNode.FCost && openList[i].HCost < currentNode.HCost)
                {
                    currentNode = openList[i];
                }
            }
            openList.Remove(currentNode);
            closedList.Add(currentNode);
            if (currentNode == endNode)
            {
                return RetracePath(startNode, endNode);
            }
            // Which nodes count as neighbours, for example blocked cells, is decided by the grid
            // for this vehicle and layer.
            var neighbors = grid.GetNeighbors(layer, currentNode, sxRgv);
            foreach (var neighbor in neighbors)
            {
                if (closedList.Contains(neighbor))
                    continue;
                int newMovementCostToNeighbor = currentNode.GCost + GetDistance(currentNode, neighbor);
                // A neighbour is updated when it is first discovered or when this route to it is
                // cheaper than its recorded one.
                if (newMovementCostToNeighbor < neighbor.GCost || !openList.Contains(neighbor))
                {
                    neighbor.GCost = newMovementCostToNeighbor;
                    neighbor.HCost = GetDistance(neighbor, endNode);
                    neighbor.Parent = currentNode;
                    if (!openList.Contains(neighbor))
                        openList.Add(neighbor);
                }
            }
        }
        return null; // 如果找不到路径则返回null
    }

    private static void ResetNodes(GridMap grid, int layer)
    {
        var nodesMap = grid.nodesMap[layer];
        for (int x = 0; x < grid.Width; x++)
        {
            for (int y = 0; y < grid.Height; y++)
            {
                nodesMap[x, y].GCost = int.MaxValue;
                nodesMap[x, y].HCost = 0;
                nodesMap[x, y].Parent = null;
            }
        }
    }
    private static List<GridData> RetracePath(GridData startNode, GridData endNode)
    {
        List<GridData> path = new List<GridData>();
        GridData currentNode = endNode;

        // The returned list holds the end node but not the start node. If start equals end, the
        // list is empty rather than null.
        while (currentNode != startNode)
        {
            path.Add(currentNode);
            currentNode = currentNode.Parent;
        }
        path.Reverse();
        return path;
    }
    private static int GetDistance(GridData nodeA, GridData nodeB)
    {
        int distanceX = Math.Abs(nodeA.x - nodeB.x);
        int distanceY = Math.Abs(nodeA.y - nodeB.y);
        // For example, (1,2) to (4,0) gives 3 + 2 = 5.
        return distanceX + distanceY; // 曼哈顿距离
    }
}
