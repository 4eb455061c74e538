/*
 * Describes which part of a table row is selected, as a column range and a cell range. Only the
 * cell count can be changed after construction, and it raises change notification through the base
 * class's OnPropertyChanged so bound views can update.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Represents selection information for a table row.
    /// </summary>
    internal class TableStyleSelectionRowInfo : NotifyPropertyChanged
    {
        /// <summary>
        /// Frst column in the table.
        /// </summary>
        int mFirstColumnIndex;
        /// <summary>
        /// Number of columns to select.
        /// </summary>
        int mColumnCount;
        /// <summary>
        /// First cell index to select.
        /// </summary>
        int mFirstCellIndex;
        /// <summary>
        /// Number of cells to select.
        /// </summary>
        int mCellCount;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the TableStyleSelectionRowInfo object.
        /// </summary>
        public TableStyleSelectionRowInfo()
        {
            // The default instance selects nothing: both ranges start at 0 and have a count of 0.
            this.mFirstColumnIndex = 0;
            this.mFirstCellIndex = 0;
            this.mColumnCount = 0;
            this.mCellCount = 0;
        }

        /// <summary>
        /// Initializes a new instance of the TableStyleSelectionRowInfo object
        /// using specified parameters.
        /// </summary>
        public TableStyleSelectionRowInfo(int firstColumnIndex, int columnCount,
            int firstCellIndex, int cellCount)
        {
            // The values are stored without checks, so a caller must keep the ranges consistent
            // with the row.
            this.mFirstColumnIndex = firstColumnIndex;
            this.mColumnCount = columnCount;
            this.mFirstCellIndex = firstCellIndex;
            this.mCellCount = cellCount;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets a first column index in the table row.
        /// </summary>
        public int FirstColumnIndex
        {
            get { return mFirstColumnIndex; }
        }

        /// <summary>
        /// Gets a number of columns.
        /// </summary>
        public int ColumnCount
        {
            get { return mColumnCount; }
        }

        /// <summary>
        /// Gets a start cell index.
        /// </summary>
        public int FirstCellIndex
        {
            get { return mFirstCellIndex; }
        }

        /// <summary>
        /// Gets / sets a number of selected cells.
        /// </summary>
        public int CellCount
        {
            get
            {
                return mCellCount;
            }
            set
            {
                // Assigning the current value is ignored, so no notification is raised.
                if (value == mCellCount)
                    return;

                mCellCount = value;
                OnPropertyChanged("CellCount");
            }
        }
        #endregion
    }
}
