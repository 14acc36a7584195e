/*
 * Holds one grid cell's position, indices and walkable flag, plus A* scratch fields that
 * Pathfinding overwrites during searches; fCost is always their sum.
 */
using UnityEngine;

namespace Astar
{
    public class Node
    {
        public bool walkable;
        public Vector3 worldPosition;
        public int gridX;
        public int gridY;

        public int gCost;
        public int hCost;
        public Node parent;
        public int fCost { get { return gCost + hCost; } }



        public Node(bool _walkable, Vector3 _worldPos, int _gridX, int _gridY)
        {
            walkable = _walkable;
            worldPosition = _worldPos;
            gridX = _gridX;
            gridY = _gridY;
        }
    }
}
