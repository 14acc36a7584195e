using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedScrollerDemos.FlickSnap
{
    /// <summary>
    /// This is a simple implementation of a cell controller
    /// that handles the appearance of the cells.  This is
    /// what will be displayed in the scroller.
    /// 
    /// NOTE: CellView prefabs must inherit from EnhancedScrollerCellView
    ///       in order to work with the Scroller.
    ///
    /// This script controls the cell in the FlickSnap demo.
    /// </summary>
    public class CellView : EnhancedScrollerCellView
    {
        /// <summary>
        /// Text field that displays the data
        /// </summary>
        public Text someTextText;

        /// <summary>
        /// Sets the data for the cell
        /// </summary>
        /// <param name="data">Data.</param>
        public void SetData(Data data)
        {
            // Cells are reused while scrolling, so each call must replace everything the cell
            // shows.
            someTextText.text = data.someText;
        }
    }
}
