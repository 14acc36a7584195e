/*
 * Declares the grid a path search works over. It builds cells over an area, refreshes walkability
 * from a layer mask, maps world points or indices to nodes, lists a node's neighbours and holds
 * the current path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Astar
{
    public interface IGrid
    {
        List<Node> path { get; set; }
        void CreateGrid(float t_gridSize, Vector2 t_gridAreaSize, Vector3 t_gridAreaPos, int t_unwalkableMask);
        bool UpdateTheAllGridState(int t_unwalkableMask);
        Node GetNodeFromWorldPoint(Vector3 worldPosition);
        Node GetNodeByIndex(int index_X, int index_Y);
        List<Node> GetNeighbours(Node node);
        float GetTheGridSize();
    }
}
