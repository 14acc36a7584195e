/*
 * One grid column: CreateY hides all its cells, then shows and sets one cell per entry in types.
 * It reuses existing cells and takes new ones from PoolsManager under this column, and cells
 * beyond types.Count stay hidden.
 */
using System.Collections.Generic;
using SyvoZo;
using UnityEngine;

public class YPrefab : MonoBehaviour
{
    public List<GridTips> gridTips;
    public GridTips gridTipsPrefab;

    /// <summary>
    /// Column index given to every cell; SetData must run before CreateY.
    /// </summary>
    int x;

    //将创建的对象制定坐标
    public void SetData(int x)
    {
        this.x = x;
    }

    public void CreateY(List<GridTipsType> types)
    {
        if (gridTips != null)
        {
            foreach (var item in gridTips)
            {
                item.Hide();
            }
        }

        for (int i = 0; i < types.Count; i++)
        {
            if (gridTips == null)
            {
                gridTips = new List<GridTips>();
            }

            if (gridTips.Count > i)
            {
                gridTips[i].Show();
                // Coordinates are set before the type because SetGridType reads x and y to pick
                // the sprite.
                gridTips[i].SetData(x, i);
                gridTips[i].SetGridType(types[i]);
            }
            else
            {
                var tempgridTips = PoolsManager.Instance.GetObjByInstantiate(gridTipsPrefab.name, gridTipsPrefab.transform, transform).GetComponent<GridTips>();
                tempgridTips.SetData(x, i);
                tempgridTips.SetGridType(types[i]);
                tempgridTips.Show();
                gridTips.Add(tempgridTips);
            }
        }
    }
}
