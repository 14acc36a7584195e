namespace EnhancedScrollerDemos.FlickSnap
{
    /// <summary>
    /// A simple data object for the **FlickSnap** example.
    /// This is the data object that is passed to the
    /// cells as the user scrolls.  This is the data
    /// used to populate the controls in the cells
    /// as you scroll.
    /// </summary>
    public class Data
    {
        /// <summary>
        /// The text CellView.SetData places in the cell.
        /// </summary>
        public string someText;
    }
}
