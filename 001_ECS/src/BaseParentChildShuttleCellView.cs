/*
 * Base cell view for the shuttle scroller; its UpdateUI does nothing until a subclass binds a
 * row's data.
 */
using System;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UniRx;

public class BaseParentChildShuttleCellView: EnhancedScrollerCellView
{
    public virtual void UpdateUI(ReactiveCollection<int> dataSource, int dataIndex, Action<int, string> onLeftPaiOnEndEditCallback = null, Action<int, string,TMP_InputField> onRightPaiOnEndEditCallback = null)
    {
    }
}
