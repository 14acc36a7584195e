/*
 * Fills one scroller cell by giving each of its row cells the item at startingIndex plus that
 * row's position. Past the end of the list a row gets null instead, so that row hides itself.
 */
using System.Collections.Generic;
using CameraVideo;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

public class CameraPointCell : EnhancedScrollerCellView
{
    [SerializeField] private List<CameraPointRowCell> mRowCells = new List<CameraPointRowCell>();

    public void SetData(ref List<CameraData> data, int startingIndex,
        CameraVideoPropertyView.CameraVideoPropertyViewSelectDelegate selectDelegate)
    {
        for (var i = 0; i < mRowCells.Count; i++)
        {
            mRowCells[i].UpdateView(
                (startingIndex + i) < data.Count ? data[startingIndex + i] : null,
                startingIndex + i,
                selectDelegate
            );
        }
    }
}
