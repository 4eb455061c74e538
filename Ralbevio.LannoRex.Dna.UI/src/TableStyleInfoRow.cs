/*
 * Holds one table row's cell style infos in two indexed views: by cell position and by grid
 * column. A cell spanning several columns appears once per column it covers. The table style
 * preview can therefore look up a cell either way.
 */
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Represents styling information for a table row.
    /// </summary>
    internal class TableStyleInfoRow
    {
        /// <summary>
        /// Collection of cell style infos split into cells in grid columns.
        /// </summary>
        TableCellStyleInfo[] mCellsByColumn;

        /// <summary>
        /// Cell style infos associated with cells.
        /// </summary>
        TableCellStyleInfo[] mCellsByIndex;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TableStyleInfoRow"/> class.
        /// </summary>
        /// <param name="cells">Table cell infos.</param>
        public TableStyleInfoRow(TableCellStyleInfo[] cells)
        {
            // A null array is treated as an empty row, so CellCount and ColumnCount are both 0.
            if (cells == null)
                cells = new TableCellStyleInfo[0];

            // Initialize collection of cells split by column
            List<TableCellStyleInfo> styleInfoItems = new List<TableCellStyleInfo>();
            TableCellStyleInfo[] cellsByIndex = new TableCellStyleInfo[cells.Length];
            for (int cell = 0; cell < cells.Length; cell++)
            {
                // Repeats each cell once per column it spans. With spans 2, 1 and 3, the column
                // view has 6 entries, and column 4 maps to the third cell. A cell with span 0 or
                // less never appears in the column view.
                for (int column = 0; column < cells[cell].ColumnSpan; column++)
                    styleInfoItems.Add(cells[cell]);
                cellsByIndex[cell] = cells[cell];
            }
            this.mCellsByColumn = styleInfoItems.ToArray();
            this.mCellsByIndex = cells;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets a style from the table row by column.
        /// </summary>
        /// <param name="columnIndex">Column index.</param>
        /// <returns>TableCellStyleInfo object.</returns>
        public TableCellStyleInfo GetCellByColumn(int columnIndex)
        {
            // The index is not checked; a column outside 0 to ColumnCount - 1 throws
            // IndexOutOfRangeException.
            return mCellsByColumn[columnIndex];
        }

        /// <summary>
        /// Gets a style from the table row by cell index.
        /// </summary>
        /// <param name="cellIndex">Cell index.</param>
        /// <returns>TableCellStyleInfo object.</returns>
        public TableCellStyleInfo GetCellByIndex(int cellIndex)
        {
            // Valid indexes run from 0 to CellCount - 1; any other index throws.
            return mCellsByIndex[cellIndex];
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets a number of cells in the table row.
        /// </summary>
        public int CellCount
        {
            get { return mCellsByIndex.Length; }
        }

        /// <summary>
        /// Gets a number of columns.
        /// </summary>
        public int ColumnCount
        {
            // The sum of all cell column spans, not the number of cells.
            get { return mCellsByColumn.Length; }
        }
        #endregion
    }
}
