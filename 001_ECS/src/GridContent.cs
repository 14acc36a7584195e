/*
 * Computes which cells of a shelf layout grid can hold a lift and draws the grid as columns of
 * clickable cells. FillData first records, for each cell holding 3, a run of rows bounded by the
 * nearest 2s in the neighbouring column. It then walks every cell column by column, writing 1 into
 * cells that pass the edge and interior rules (IsInSpace, IsCanPut and the two main-track walks)
 * and 4 around each 3. It changes the caller's array in place and hands each column's values, cast
 * to GridTipsType, to a reused YPrefab instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ECS;
using UnityEngine;
using UnityEngine.UI;

public class GridContent : MonoBehaviour
{
    private const float horizontalPadding = 40f;
    public RectTransform x;
    public RectTransform view;
    public RectTransform pop;
    /// <summary>
    /// Prefab copied under x when the grid needs more columns than yPrefabs holds.
    /// </summary>
    public YPrefab yperfab;
    /// <summary>
    /// Column instances kept between calls; entry i draws grid column i.
    /// </summary>
    public List<YPrefab> yPrefabs;

    #region 

    /// <summary>
    /// True when pos.y lies inside any inclusive (begin, end) range stored for column pos.x. A null
    /// or empty map, or a column with no entry, gives false; for example the range (3, 8) for
    /// column 1 covers (1, 3) through (1, 8).
    /// </summary>
    private bool IsInSpace((int x, int y) pos, Dictionary<int, List<(int, int)>> xSpaceMap)
    {
        if (xSpaceMap == null || xSpaceMap.Count <= 0)
        {
            return false;
        }

        var x = pos.Item1;

        if (xSpaceMap.ContainsKey(pos.Item1))
        {
            var y = pos.Item2;
            foreach (var pairValues in xSpaceMap[x])
            {
                var begin = pairValues.Item1;
                var end = pairValues.Item2;

                if (y <= end && y >= begin)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Walks inward from outerY (downward from row 0, upward from any other value) over rows 1 to
    /// height-2. Returns true if row y is reached before a row that RgvShelves_DefComponent reports
    /// as a vertical main track, passing the row minus one and height minus two. Because the track
    /// test runs first, a y that is itself a main track gives false. Example: height 10, outerY 0,
    /// y 3, with no track found at rows 1 and 2: rows 1, 2 and 3 are visited and it returns true.
    /// </summary>
    private bool IsBetweenOuterEdgeAndNearestMainTrack(int y, int outerY, int height)
    {
        var step = outerY == 0 ? 1 : -1;
        var cursor = outerY + step;

        while (cursor > 0 && cursor < height - 1)
        {
            if (RgvShelves_DefComponent.IsVerticalMainTrackOnTheShelves(cursor - 1, height - 2))
            {
                return false;
            }

            if (cursor == y)
            {
                return true;
            }

            cursor += step;
        }

        return false;
    }

    /// <summary>
    /// Same inward walk as IsBetweenOuterEdgeAndNearestMainTrack, but over column x, returning true
    /// if a cell holding 3 is met before the nearest main track row.
    /// </summary>
    private bool HasEmbeddedLiftBetweenOuterEdgeAndMainTrack(int[,] gridDatas, int x, int outerY, int height)
    {
        var step = outerY == 0 ? 1 : -1;
        var cursor = outerY + step;

        while (cursor > 0 && cursor < height - 1)
        {
            if (RgvShelves_DefComponent.IsVerticalMainTrackOnTheShelves(cursor - 1, height - 2))
            {
                return false;
            }

            if (gridDatas[x, cursor] == 3)
            {
                return true;
            }

            cursor += step;
        }

        return false;
    }

    /// <summary>
    /// 检查当前坐标是否可放
    /// 限制条件：1.不能靠近纵坐标0,最大值
    /// 2.相邻列对应范围内不能有轨道
    /// </summary>
    /// <param name="gridDatas"></param>
    /// <param name="pos"></param>
    /// <param name="height"></param>
    /// <param name="width"></param>
    /// <returns></returns>
    private bool IsCanPut(int[,] gridDatas, (int x, int y) pos, int height, int width)
    {
        // The names are swapped from here on: x is the row and y is the column, so gridDatas[y, x]
        // is the cell at pos.
        var x = pos.y;
        var y = pos.x;

        // Only a cell currently holding 2 can become selectable.
        if (gridDatas[y, x] != 2)
        {
            return false;
        }

        // Interior cells qualify only in the second column from either side, 1 or width-2.
        var limitX = y == 1 || y == width - 2;
        if (!limitX)
        {
            return false;
        }

        //上下靠近k边界不允许放1格子，k边界束缚
        var isNearTypK1 = (gridDatas[y, 0] == 3 && IsBetweenOuterEdgeAndNearestMainTrack(x, 0, height)) ||
                          (gridDatas[y, height - 1] == 3 && IsBetweenOuterEdgeAndNearestMainTrack(x, height - 1, height));
        // Rejects the cell when its column's top or bottom cell holds 3 and this row lies between
        // that edge and the nearest main track.
        if (isNearTypK1)
        {
            return false;
        }


        //纵束缚
        var limitY = x > 2 && x <= height - 3;
        // Rows must lie in 3 to height-3, which also keeps the x-2 and x+2 lookups inside the
        // array; with height 10, rows 3 to 7 pass.
        if (!limitY)
        {
            return false;
        }

        //横束缚
        if ((gridDatas[y, x + 2] != 2 && gridDatas[y, x + 2] != 1) || (gridDatas[y, x - 2] != 2 && gridDatas[y, x - 2] != 1))
        {
            return false;
        }

        // The column on the inner side (2 for column 1, width-3 for width-2) must hold no 2 in the
        // five rows x-2 to x+2.
        if (y == 1)
        {
            if (gridDatas[y + 1, x + 1] == 2 || gridDatas[y + 1, x + 2] == 2 || gridDatas[y + 1, x - 1] == 2 || gridDatas[y + 1, x - 2] == 2 || gridDatas[y + 1, x] == 2)
            {
                return false;
            }

            return true;
        }
        else if (y == width - 2)
        {
            if (gridDatas[y - 1, x + 1] == 2 || gridDatas[y - 1, x + 2] == 2 || gridDatas[y - 1, x - 1] == 2 || gridDatas[y - 1, x - 2] == 2 || gridDatas[y - 1, x] == 2)
            {
                return false;
            }

            return true;
        }

        return false;
    }

    private int maxWidth = 1560;
    private int minxWidth = 1200;

    #endregion
    /// <summary>
    /// Marks cells where a lift may be placed (1) and cells blocked by a placed lift (4), writing
    /// into gridDatas in place. Existing 3s are left untouched, and cells that no longer qualify on
    /// the top and bottom rows are reset to 0. The cells are then drawn from the marked data.
    /// </summary>
    public void FillData(int[,] gridDatas, int width, int height)
    {
        #region preCalculate

        // Collects every cell holding 3 outside the two edge columns, in all rows including the
        // top and bottom.
        List<(int x, int y)> upDownK1Cors = new List<(int x, int y)>();
        for (int x = 1; x < width - 1; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (gridDatas[x, y] == 3)
                {
                    upDownK1Cors.Add((x, y));
                }
            }
        }

        //求出垂直方向通道的连续范围

        var xSpaceMap = new Dictionary<int, List<(int start, int end)>>();
        if (upDownK1Cors.Count > 0)
        {
            foreach (var cor in upDownK1Cors)
            {
                var dicTargetX = 0;

                // Column width-2 scans its left neighbour; every other column scans its right
                // neighbour.
                if (cor.x == width - 2)
                {
                    dicTargetX = cor.x - 1;
                }
                else
                {
                    dicTargetX = cor.x + 1;
                }


                // From the lift's row, upCor moves to higher rows and downCor to lower ones, each
                // stopping on the first 2 in the neighbour column (the lift's own row included) or
                // else at row height-1 or 0. Example: lift at (1, 5), height 10, column 2 holding
                // 2 at rows 3 and 8 and none between: the range stored is (3, 8).
                var downCor = cor.y;
                var upCor = cor.y;
                for (; upCor < height - 1; upCor++)
                {
                    if (gridDatas[dicTargetX, upCor] == 2)
                    {
                        break;
                    }
                }

                for (; downCor > 0; downCor--)
                {
                    if (gridDatas[dicTargetX, downCor] == 2)
                    {
                        break;
                    }
                }

                if (xSpaceMap.ContainsKey(cor.x))
                {
                    xSpaceMap[cor.x].Add((downCor, upCor));
                }
                else
                {
                    var range = new List<(int start, int end)>();
                    range.Add((downCor, upCor));
                    xSpaceMap.Add(cor.x, range);
                }
            }
        }
        #endregion
        
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // On the edge columns corner cells are skipped, and an inner cell becomes 1 when
                // the cell two columns inward holds 2 and the cell is neither 3 nor inside a
                // stored range; cells that fail keep their value.
                if ((x == 0 || x == width - 1))
                {
                    if (y != 0 && y != height - 1)
                    {
                        if (x == 0)
                        {
                            //k边界 
                            if (gridDatas[x + 2, y] != 2)
                            {
                                continue;
                            }
                            //不要遍历已经被占位的区域
                            if (gridDatas[x, y] == 3 || IsInSpace((x, y), xSpaceMap))
                            {
                                continue;
                            }

                            gridDatas[x, y] = 1;
                            //更新可选的格子数据
                        }
                        else if (x == width - 1)
                        {
                            if (gridDatas[x - 2, y] != 2 ||
                                gridDatas[x, y] == 3 || IsInSpace((x, y), xSpaceMap))
                            {
                                continue;
                            }

                            gridDatas[x, y] = 1;
                            //更新可选的格子数据
                        }
                    }
                    else
                    {
                        continue;
                    }
                }


                //设置高度轮廓线
                if (y == 0 || y == height - 1)
                {
                    // A top or bottom cell becomes 1 when its inward neighbour holds 2 and, for
                    // columns 1 and width-2, no 3 sits between that edge and the nearest main
                    // track. Otherwise it is cleared to 0 unless it holds 3.
                    if (y == 0)
                    {
                            bool hasEmbeddedLift = (x == 1 || x == width - 2) && HasEmbeddedLiftBetweenOuterEdgeAndMainTrack(gridDatas, x, y, height);
                        if (gridDatas[x, y + 1] == 2 && !hasEmbeddedLift)
                        {
                            //不要遍历已经被占位的区域
                            if (gridDatas[x, y] == 3 || IsInSpace((x, y), xSpaceMap))
                            {
                                continue;
                            }

                            gridDatas[x, y] = 1;
                        }
                        else
                        {
                            //删除标志,因为顶部作为存储信息的因此不写,如果当前没有被写入的话就清空
                            if (gridDatas[x, y] == 3)
                            {
                                //有道无需要进行任何操作
                            }
                            else
                            {
                                gridDatas[x, y] = 0;
                            }
                        }
                    }

                    // Row 0 is visited before the interior rows, so a 3 in row 1 or 2 later
                    // overwrites it with 4. The bottom row is visited last and sees such 4s, which
                    // fail the check for 2 and clear it.
                    if (y == height - 1)
                    {
                            bool hasEmbeddedLift = (x == 1 || x == width - 2) && HasEmbeddedLiftBetweenOuterEdgeAndMainTrack(gridDatas, x, y, height);
                        if (gridDatas[x, y - 1] == 2 && !hasEmbeddedLift)
                        {
                            //不要遍历已经被占位的区域
                            if (gridDatas[x, y] == 3 || IsInSpace((x, y), xSpaceMap))
                            {
                                continue;
                            }

                            gridDatas[x, y] = 1;
                        }
                        else
                        {
                            if (gridDatas[x, y] == 3)
                            {
                                //有道无需要进行任何操作
                            }
                            else
                            {
                                gridDatas[x, y] = 0;
                            }
                        }
                    }
                }
                else
                {
                    //主体区域
                    if (x > 0 && x < width - 1)
                    {
                        //2.如果这个位置已经被写入其他的坐标有格子作为了值
                        if (gridDatas[x, y] == 3)
                        {
                            // Each 3 marks the two cells above and below it as 4, overwriting
                            // whatever they hold; cells visited afterward no longer hold 2, so
                            // IsCanPut rejects them and the 4 stays. With y between 1 and
                            // height-2, only the y-2 and y+2 bounds checks can fail.
                            if (y > 0 && y < height - 1)
                            {
                                if (y - 2 >= 0)
                                {
                                    gridDatas[x, y - 2] = 4;
                                }

                                if (y - 1 >= 0)
                                {
                                    gridDatas[x, y - 1] = 4;
                                }

                                if (y + 1 < height)
                                {
                                    gridDatas[x, y + 1] = 4;
                                }

                                if (y + 2 < height)
                                {
                                    gridDatas[x, y + 2] = 4;
                                }
                            }
                        }
                        else if (IsCanPut(gridDatas, (x, y), height, width) && !IsInSpace((x, y), xSpaceMap))
                        {
                            // Interior cells that pass IsCanPut and lie outside every stored range
                            // become 1.
                            gridDatas[x, y] = 1;
                        }
                    }
                }
            }
        }

        // Draws the marked grid: a column of cells for each x, copied from yperfab under x as the grid first needs it, each
        // cell of the type its value names; columns past the width stay hidden.
        for (int i = 0; i < Math.Max(width, yPrefabs.Count); i++)
        {
            // The list grows by one each time i reaches its count, so new columns are appended in
            // order.
            if (i == yPrefabs.Count)
            {
                yPrefabs.Add(Instantiate(yperfab, x));
            }

            yPrefabs[i].gameObject.SetActive(i < width);
            if (i < width)
            {
                yPrefabs[i].SetData(i);
                // Each int is cast directly to GridTipsType, so the values written above must
                // match that enum's numbering.
                yPrefabs[i].CreateY(Enumerable.Range(0, height).Select(y => (GridTipsType)gridDatas[i, y]).ToList());
            }
        }
    }
}
