// Stand-in for EnhancedScroller: base class of a cell; the scroller sets its indexes when it shows it.
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        /// <summary>Index of the cell in the delegate's data.</summary>
        [System.NonSerialized] public int dataIndex;

        /// <summary>Index of the cell view in the scroller (equal to dataIndex, as nothing loops here).</summary>
        [System.NonSerialized] public int cellIndex;
    }
}
