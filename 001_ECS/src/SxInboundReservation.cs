/// <summary>
/// Inbound reservation: path, entry, target layer, area, goods position, and reservation time.
/// </summary>
public sealed class SxInboundReservation
{
    public string pathName;
    public (int, int) entryPos;
    public int targetLayer;
    public (int, int) areaPos;
    public (int x, int y) goodsPos;
    public float reservedAt;
}
