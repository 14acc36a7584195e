/*
 * Static state shared by GridPop and the grid cells; ChangeData writes one value and redraws the
 * whole grid, recomputing every mark.
 */
using ECS;
using UnityEngine;
using UnityEngine.UI;

public class GridPopHelper
{
    public static int width;
    public static int height;
    public static int[,] gridDatas;
    public static GridPop gridPop;

    public static void ChangeData(int x, int y, int type)
    {
        gridDatas[x, y] = type;
        gridPop.UpdateUI(width, height);
    }
}
