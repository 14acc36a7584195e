/*
 * Fills one row of an EnhancedScroller list of model buttons. Each row cell gets consecutive items
 * starting at startingIndex, and the first item's FirstClass and subClass decide which group the
 * row belongs to. A cell whose index runs past the list, or whose item is in a different class or
 * subclass, gets null data so it can show blank and the row never mixes categories.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.U2D;

public class UIModelSelectCellView : EnhancedScrollerCellView
{
    public UIModelSelectRowCellView[] rowCellViews;

    public void SetData(List<MainInterfaceUI.ModelButtonData> data, int startingIndex, SpriteAtlas iconAtlas, UIModelSelectScrollView.UIModelSelectedDelegate selected)
    {
        // The item at startingIndex sets the row's group, so startingIndex must be inside the
        // list.
        var firstClass = data[startingIndex].FirstClass;
        var secondClass = data[startingIndex].subClass;
        for (var i = 0; i < rowCellViews.Length; i++)
        {
            var dataIndex = startingIndex + i;
            // For example, with 4 cells, startingIndex 8 and 10 items, indexes 10 and 11 fall past
            // the end and receive null data.
            if (dataIndex >= data.Count)
            {
                rowCellViews[i].SetData(dataIndex, null,iconAtlas, selected);
            }
            else
            {
                var modelButtonData = data[dataIndex];
                if (modelButtonData.FirstClass != firstClass)
                {
                    rowCellViews[i].SetData(dataIndex, null,iconAtlas, selected);
                }
                else
                {
                    if (modelButtonData.subClass != secondClass)
                    {
                        rowCellViews[i].SetData(dataIndex,null, iconAtlas, selected);
                    }
                    else
                    {
                        rowCellViews[i].SetData(dataIndex,modelButtonData,iconAtlas, selected);
                    }
                }

            }
        }


    }
    
}
