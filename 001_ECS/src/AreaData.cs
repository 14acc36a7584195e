/// <summary>
/// A block of shelf cells on the four-way shuttle grid: its first cell, its extent in x and y, and
/// whether a track runs along its left (y - 1) or right (y + yValue) side.
/// </summary>
public class AreaData
{
    public (int x, int y) startPoint;
    public int xValue;
    public int yValue;
    public bool leftGuiDao;
    public bool rightGuiDao;
}
