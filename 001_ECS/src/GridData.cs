using UnityEngine;

/// <summary>
/// One cell of a layer of the four-way shuttle grid (GridMap.nodesMap): its place, its kind, what
/// stands on it, and the scratch costs of the A* search (AStarPathfinding).
/// </summary>
public class GridData
{
    public int x;
    public int y;
    public int layer;
    public Vector3 position;
    public GridType type;
    public bool isWalkable;
    public bool isMainTrack;
    public bool isTiShengJiTransfer;
    public TiShengjI tiShengjI;
    public bool hasCar;
    public bool isGoods;
    public bool isPreGoods;
    public long stateOwnerTaskId;

    public int GCost;
    public int HCost;
    public int FCost => GCost + HCost;
    public GridData Parent;

    /// <summary>
    /// A cell on a track (isMovePoint) is a rail cell; any other cell is a shelf cell.
    /// </summary>
    public GridData(int x, int y, Vector3 position, int layer, bool isMovePoint = false, bool isWalkable = false, bool isMainTrack = false)
    {
        this.x = x;
        this.y = y;
        this.position = position;
        this.layer = layer;
        this.isWalkable = isWalkable;
        this.isMainTrack = isMainTrack;
        type = isMovePoint ? GridType.GuiDao : GridType.HuoJia;
    }

    public bool IsWalkable(GridData from, sxRgv rgv)
    {
        return string.IsNullOrEmpty(GetUnwalkableReason(from, rgv));
    }

    /// <summary>
    /// Why a cart may not move from <paramref name="from"/> into this cell, or null when it may:
    /// lifts and empty cells are never entered, another cart blocks the cell, a shelf lane is run
    /// only along y, and a loaded cart cannot pass under goods.
    /// </summary>
    public string GetUnwalkableReason(GridData from, sxRgv rgv)
    {
        if (type == GridType.Kong) return "空位";
        if (type == GridType.TiShengJi) return "提升机";
        if (hasCar) return "有车";
        if (from != null && from.x != x && (type == GridType.HuoJia || from.type == GridType.HuoJia)) return "货架内只能沿巷道行驶";
        if (isGoods && rgv != null && rgv.goods != null) return "载货不能穿过货物";
        return null;
    }
}
