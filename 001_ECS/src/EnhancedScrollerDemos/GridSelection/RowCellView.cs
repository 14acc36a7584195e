using EnhancedUI.EnhancedScroller;

namespace EnhancedScrollerDemos.GridSelection
{
    /// <summary>
    /// 网格选择示例中的一行单元格
    /// </summary>
    public class RowCellView : EnhancedScrollerCellView
    {
    }
}
