/*
 * One scroller row that fills its fixed slots from consecutive list entries, starting at
 * startingIndex.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

public class GoodSpecCellView : EnhancedScrollerCellView
{
    public GoodSpecRowCellView[] rowCellViews;

    public void SetData(List<GoodSpecificationModel> data, int startingIndex,
        GoodSpecSelectView.GoodSpecSelectViewDelegate selected)
    {
        for (int i = 0; i < rowCellViews.Length; i++)
        {
            int dataIndex = startingIndex + i;
            // Slots past the end of the list get null and hide, e.g. with 7 models and three slots
            // starting at 6, only model 6 is shown.
            rowCellViews[i].SetData(dataIndex >= data.Count ? null : data[dataIndex], selected);
        }
    }
}
