/*
 * Declares callback signatures the scroller demos use for cell button clicks and for selection
 * changes.
 */
namespace EnhancedScrollerDemos.CellEvents
{
    public delegate void CellButtonIntegerClickedDelegate(int value);
    public delegate void CellButtonTextClickedDelegate(string value);
}

namespace EnhancedScrollerDemos.GridSelection
{
    public delegate void SelectedChangedDelegate(bool val);
    public delegate void SelectedDelegate(RowCellView rowCellView);
}

namespace EnhancedScrollerDemos.SelectionDemo
{
    /// <summary>
    /// These share their names with the GridSelection delegates, but SelectedDelegate here takes
    /// any EnhancedScrollerCellView rather than a RowCellView, so the two types can't stand in for
    /// each other.
    /// </summary>
    public delegate void SelectedChangedDelegate(bool val);
    public delegate void SelectedDelegate(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellView);
}
