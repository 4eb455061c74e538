/*
 * Presents the cells a user has selected in one table as a single set of formatting values,
 * reading and writing row, column and cell properties through the TableStyleInfo it was built
 * from. Each getter walks the selected rows, columns or cells and folds their values into one
 * shared value, or null when they differ. Each setter writes the value to every visited element
 * and then raises PropertyChanged. When cells have no spacing, the border properties also walk the
 * cells just outside the selection, so both sides of a shared edge are read and written together.
 * Every walk suspends the style's selection and resumes it in a finally block, and notifications
 * sent through RaisePropertyChanged while suspended are queued until HandleSelectionResumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Implements ITableBordersInfo over a possibly ragged selection: each entry of mSelectionRows
    /// describes the selected cell span and column span of one table row, and entries follow
    /// consecutive rows starting at mSelectionRowStartIndex. All reads go through mStyle each time,
    /// so they reflect the table's current state.
    /// </summary>
    internal class TableSelectionStyleInfo : NotifyPropertyChanged, ITableBordersInfo
    {
        /// <summary>
        /// Table model whose TableRows, TableColumns and TableCellRows are indexed by the absolute
        /// indexes held below; it also supplies the TableBorders fallbacks and the selection
        /// suspend, resume and IsSelectionSuspended members.
        /// </summary>
        private TableStyleInfo mStyle;
        /// <summary>
        /// Absolute table row index of mSelectionRows[0]; entry k describes table row
        /// mSelectionRowStartIndex + k, so every index helper subtracts this value.
        /// </summary>
        private int mSelectionRowStartIndex;
        /// <summary>
        /// One entry per selected row, with FirstCellIndex/CellCount in per-row cell indexes and
        /// FirstColumnIndex/ColumnCount in indexes into TableColumns; a count of zero means that
        /// row contributes nothing to the matching walk.
        /// </summary>
        private TableStyleSelectionRowInfo[] mSelectionRows;
        /// <summary>
        /// Names whose notification arrived while the style's selection was suspended; being a set,
        /// each name is raised at most once on resume however often it was queued.
        /// </summary>
        private HashSet<string> mSuspendedPropertyChanges;

        /// <summary>
        /// firstRowIndex is the absolute row of rows[0], and the remaining list entries are taken
        /// to be the rows directly below it.
        /// </summary>
        public TableSelectionStyleInfo(TableStyleInfo style, int firstRowIndex, List<TableStyleSelectionRowInfo> rows)
        {
            mStyle = style;
            mSelectionRowStartIndex = firstRowIndex;
            // ToArray copies the list, so later changes to the caller's list do not alter this
            // selection.
            mSelectionRows = rows.ToArray();
            mSuspendedPropertyChanges = new HashSet<string>();
        }

        internal int FirstRowIndex
        {
            get { return mSelectionRowStartIndex; }
        }

        /// <summary>
        /// Returns the internal array itself, so a caller that replaces an entry changes the
        /// selection every property sees.
        /// </summary>
        internal TableStyleSelectionRowInfo[] Rows
        {
            get { return mSelectionRows; }
        }

        /// <summary>
        /// True when the selection covers more than one visual row. Vertically merged cells are
        /// taken into account: the selection counts as one row only if every selected cell in the
        /// first row is merged down and every selected cell in later rows is merged up, e.g. two
        /// rows whose selected cells form one merged cell. The inner horizontal border getters use
        /// this to decide whether the table default applies.
        /// </summary>
        public bool IsMultirow
        {
            get
            {
                // A single selected row can never be multirow, so the merge checks only run for
                // two or more rows.
                if (mSelectionRows.Length > 1)
                {
                    for (int i = 0; i < mSelectionRows[0].CellCount; i++)
                    {
                        // A first-row cell that does not continue downward ends a visual row
                        // inside the selection, so a second visual row must exist.
                        if (!mStyle.TableCellRows[mSelectionRowStartIndex].GetCellByIndex(mSelectionRows[0].FirstCellIndex + i).IsMergedDown)
                            return true;
                    }

                    for (int i = 1; i < mSelectionRows.Length; i++)
                    {
                        for (int j = 0; j < mSelectionRows[i].CellCount; j++)
                        {
                            // A later-row cell that does not continue from the row above starts a
                            // new visual row.
                            if (!mStyle.TableCellRows[mSelectionRowStartIndex + i].GetCellByIndex(mSelectionRows[i].FirstCellIndex + j).IsMergedUp)
                                return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when any selected row spans more than one column; merge flags are not consulted.
        /// The inner vertical border getters use this to decide whether the table default applies.
        /// </summary>
        public bool IsMulticolumn
        {
            get
            {
                for (int i = 0; i < mSelectionRows.Length; i++)
                {
                    if (mSelectionRows[i].ColumnCount > 1)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Calls callback for each selected table row from top to bottom, skipping null rows. The
        /// style's selection stays suspended for the whole walk and is resumed in finally even when
        /// the callback throws; meanwhile RaisePropertyChanged queues names instead of raising
        /// them.
        /// </summary>
        private void rows(Action<TableRowStyleInfo> callback)
        {
            // A null callback returns before suspending, so no suspend/resume pair is issued.
            if (callback == null)
                return;

            try
            {
                mStyle.SuspendSelection();
                
                for (int i = mSelectionRowStartIndex; i < mSelectionRowStartIndex + mSelectionRows.Length; i++)
                {
                    TableRowStyleInfo row = mStyle.TableRows[i];
                    if (row != null)
                        callback(row);
                }
            }
            finally
            {
                mStyle.ResumeSelection();
            }
        }

        /// <summary>
        /// Calls callback once for each column between the smallest first column and the largest
        /// last column of all selected rows, so a ragged selection is widened to its bounding
        /// range. Example: row 0 selects columns 1..2 and row 1 selects columns 2..4, so columns 1
        /// through 4 are visited once each, in order.
        /// </summary>
        private void columns(Action<TableColumnStyleInfo> callback)
        {
            if (callback == null)
                return;

            try
            {
                mStyle.SuspendSelection();

                int startRowIndex = mSelectionRowStartIndex;
                int endRowIndex = mSelectionRowStartIndex + mSelectionRows.Length - 1;
                // Sentinels: if no row has a ColumnCount above zero they stay MaxValue and
                // MinValue and the visit loop below does not run.
                int startColumnIndex = int.MaxValue;
                int endColumnIndex = int.MinValue;

                // i runs over absolute table rows because the column helpers subtract
                // mSelectionRowStartIndex themselves.
                for (int i = startRowIndex; i <= endRowIndex; i++)
                {
                    if (mSelectionRows[i - startRowIndex].ColumnCount > 0)
                    {
                        startColumnIndex = Math.Min(getSelectedRowColumnStartIndex(i), startColumnIndex);
                        endColumnIndex = Math.Max(getSelectedRowColumnEndIndex(i), endColumnIndex);
                    }
                }

                for (int i = startColumnIndex; i <= endColumnIndex; i++)
                {
                    // Column indexes outside TableColumns are skipped rather than indexed.
                    if (i >= 0 && i < mStyle.TableColumns.Count)
                    {
                        TableColumnStyleInfo column = mStyle.TableColumns[i];
                        if (column != null)
                            callback(column);
                    }
                }
            }
            finally
            {
                mStyle.ResumeSelection();
            }
        }

        /// <summary>
        /// Visits selected cells only; allowOutside is false, so neighbouring cells are filtered
        /// out and the position arguments are discarded.
        /// </summary>
        private void cells(Action<TableCellStyleInfo> callback)
        {
            cells(false, (cell, h, v) => callback(cell));
        }

        /// <summary>
        /// Maps an absolute table row index to its mSelectionRows entry; a row outside the
        /// selection gives an index outside the array, which throws.
        /// </summary>
        private int getSelectedRowCellStartIndex(int rowIndex)
        {
            return mSelectionRows[rowIndex - mSelectionRowStartIndex].FirstCellIndex;
        }

        /// <summary>
        /// Inclusive last selected cell of the row. Example: FirstCellIndex 2 with CellCount 3
        /// gives 4. A CellCount of zero would give FirstCellIndex - 1, which is why cells checks
        /// for zero before calling.
        /// </summary>
        private int getSelectedRowCellEndIndex(int rowIndex)
        {
            return mSelectionRows[rowIndex - mSelectionRowStartIndex].FirstCellIndex +
                mSelectionRows[rowIndex - mSelectionRowStartIndex].CellCount - 1;
        }

        /// <summary>
        /// First selected column of the row; columns only calls it for rows whose ColumnCount is
        /// above zero.
        /// </summary>
        private int getSelectedRowColumnStartIndex(int rowIndex)
        {
            return mSelectionRows[rowIndex - mSelectionRowStartIndex].FirstColumnIndex;
        }

        /// <summary>
        /// Inclusive last selected column, computed like getSelectedRowCellEndIndex;
        /// FirstColumnIndex 1 with ColumnCount 2 gives 2.
        /// </summary>
        private int getSelectedRowColumnEndIndex(int rowIndex)
        {
            return mSelectionRows[rowIndex - mSelectionRowStartIndex].FirstColumnIndex +
                mSelectionRows[rowIndex - mSelectionRowStartIndex].ColumnCount - 1;
        }

        /// <summary>
        /// Walks the selected cells, plus the cells bordering them when cell spacing is zero, and
        /// hands each cell with its horizontal and vertical position relative to the selection;
        /// allowOutside decides whether the neighbours reach the callback. Cell indexes are per
        /// row, so each selected row uses its own span, while rows above and below use the union of
        /// all spans clamped to their length. The border properties treat an edge as stored on both
        /// adjacent cells, e.g. the selection's top edge is the first row's top border and the
        /// above row's bottom border.
        /// </summary>
        private void cells(bool allowOutside, Action<TableCellStyleInfo, CellH, CellV> callback)
        {
            if (callback == null)
                return;
            
            try
            {
                mStyle.SuspendSelection();

                int startRowIndex = mSelectionRowStartIndex;
                int endRowIndex = mSelectionRowStartIndex + mSelectionRows.Length - 1;
                // Union cell span over all selected rows, with the same MaxValue/MinValue
                // sentinels as columns; it is used only for the rows just above and below the
                // selection.
                int startCellIndex = int.MaxValue;
                int endCellIndex = int.MinValue;

                for (int i = startRowIndex; i <= endRowIndex; i++)
                {
                    if (mSelectionRows[i - startRowIndex].CellCount > 0)
                    {
                        startCellIndex = Math.Min(getSelectedRowCellStartIndex(i), startCellIndex);
                        endCellIndex = Math.Max(getSelectedRowCellEndIndex(i), endCellIndex);
                    }
                }

                // With zero cell spacing the walk widens by one row and one cell on every side to
                // reach the adjacent cells; otherwise start is 0, only selected cells are visited
                // and no position is ever Outer.
                int start = mStyle.CellSpacing == 0 ? 1 : 0;

                // Example: selected rows 3..4 with zero spacing visit rows 2..5, and the bounds
                // check below drops row 2 or 5 if the table has no such row.
                for (int rowIndex = startRowIndex - start; rowIndex <= endRowIndex + start; rowIndex++)
                {
                    if (rowIndex >= 0 && rowIndex < mStyle.TableCellRows.Count)
                    {
                        TableStyleInfoRow row = mStyle.TableCellRows[rowIndex];
                        if (row != null)
                        {
                            int startRowCellIndex = 0;
                            int endRowCellIndex = 0;
                            if (rowIndex >= mSelectionRowStartIndex && rowIndex < mSelectionRowStartIndex + mSelectionRows.Length)
                            {
                                // A selected row with nothing selected gets -1 bounds; the range
                                // check below then skips the row, including its left and right
                                // neighbours.
                                if (mSelectionRows[rowIndex - mSelectionRowStartIndex].CellCount == 0)
                                {
                                    startRowCellIndex = -1;
                                    endRowCellIndex = -1;
                                }
                                else
                                {
                                    startRowCellIndex = getSelectedRowCellStartIndex(rowIndex);
                                    endRowCellIndex = getSelectedRowCellEndIndex(rowIndex);
                                }
                            }
                            else
                            {
                                // Rows outside the selection take the union span clamped to their
                                // last cell, since those rows can have fewer cells. Example: union
                                // 2..5 on a row of 4 cells gives 2..3; union 6..7 on the same row
                                // gives 3..3. A row with no cells clamps to -1 and is skipped
                                // below.
                                startRowCellIndex = Math.Min(mStyle.TableCellRows[rowIndex].CellCount - 1, startCellIndex);
                                endRowCellIndex = Math.Min(mStyle.TableCellRows[rowIndex].CellCount - 1, endCellIndex);
                            }

                            // Skips the row when either bound is negative or past its last cell.
                            if (startRowCellIndex >= 0 && endRowCellIndex >= 0 &&
                                startRowCellIndex < mStyle.TableCellRows[rowIndex].CellCount && endRowCellIndex < mStyle.TableCellRows[rowIndex].CellCount)
                            {
                                // Widens the span by start cells on each side; the check below
                                // drops indexes before the first or after the last cell.
                                for (int cellIndex = startRowCellIndex - start; cellIndex <= endRowCellIndex + start; cellIndex++)
                                {
                                    if (cellIndex >= 0 && cellIndex < mStyle.TableCellRows[rowIndex].CellCount)
                                    {
                                        TableCellStyleInfo cell = row.GetCellByIndex(cellIndex);
                                        if (cell != null)
                                        {
                                            // H is relative to this row's own span while V is
                                            // relative to the selected row range, so in the row
                                            // above the cells under the union span are inner
                                            // horizontally and OuterTop vertically.
                                            CellH h = computeCellH(cellIndex, startRowCellIndex, endRowCellIndex);
                                            CellV v = computeCellV(rowIndex, startRowIndex, endRowIndex);
                                            // Without allowOutside only cells inner on both axes
                                            // pass. With it, every visited cell is passed,
                                            // including corner neighbours such as OuterLeft with
                                            // OuterTop, and each border callback filters positions
                                            // itself.
                                            if (allowOutside || (isInside(h) && isInside(v)))
                                                callback(cell, h, v);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                mStyle.ResumeSelection();
            }
        }

        /// <summary>
        /// Classifies a cell index against an inclusive span. Example with span 1..3: 0 is
        /// OuterLeft, 1 InnerLeft, 2 Middle, 3 InnerRight and 4 OuterRight. With span 2..2, index 2
        /// is InnerBoth because it is both the first and the last selected cell.
        /// </summary>
        private CellH computeCellH(int cellIndex, int startCellIndex, int endCellIndex)
        {
            if (cellIndex < startCellIndex)
                return CellH.OuterLeft;
            if (cellIndex > endCellIndex)
                return CellH.OuterRight;

            if (cellIndex == startCellIndex)
            {
                if (cellIndex == endCellIndex)
                    return CellH.InnerBoth;
                return CellH.InnerLeft;
            }

            if (cellIndex == endCellIndex)
                return CellH.InnerRight;

            return CellH.Middle;
        }

        /// <summary>
        /// Same classification for rows against the selected row range: one selected row yields
        /// InnerBoth, and the rows above and below, visited only with zero cell spacing, are
        /// OuterTop and OuterBottom.
        /// </summary>
        private CellV computeCellV(int rowIndex, int startRowIndex, int endRowIndex)
        {
            if (rowIndex < startRowIndex)
                return CellV.OuterTop;
            if (rowIndex > endRowIndex)
                return CellV.OuterBottom;

            if (rowIndex == startRowIndex)
            {
                if (rowIndex == endRowIndex)
                    return CellV.InnerBoth;
                return CellV.InnerTop;
            }

            if (rowIndex == endRowIndex)
                return CellV.InnerBottom;

            return CellV.Middle;
        }

        /// <summary>
        /// Horizontal position of a visited cell relative to its row's selected span; the Outer
        /// values arise only for neighbour cells. InnerBoth marks the span's only cell, which lies
        /// on both the selection's left and right edges.
        /// </summary>
        private enum CellH
        {
            OuterLeft,
            InnerLeft,
            InnerBoth,
            Middle,
            InnerRight,
            OuterRight
        }

        /// <summary>
        /// Vertical counterpart of CellH relative to the selected rows; InnerBoth marks the only
        /// selected row, which lies on both the top and bottom edges of the selection.
        /// </summary>
        private enum CellV
        {
            OuterTop,
            InnerTop,
            InnerBoth,
            Middle,
            InnerBottom,
            OuterBottom
        }

        /// <summary>
        /// Folds the callback result over the selected rows into one shared value. The first row
        /// sets it, and any later row that differs resets it to default(T), which is null for the
        /// nullable types used here. Once null it stays null, and a null from the first row is kept
        /// even if later rows agree. Example: heights A, A, B give A, then A, then null.
        /// </summary>
        private T getRowValue<T>(Func<TableRowStyleInfo, T> callback)
        {
            T value = default(T);
            bool set = false;
            rows(row =>
            {
                if (!set)
                {
                    value = callback(row);
                    set = true;
                }
                else
                {
                    // The default check skips a value that is already null, so later rows cannot
                    // restore it after a mismatch.
                    if (!EqualityComparer<T>.Default.Equals(value, default(T)) && !EqualityComparer<T>.Default.Equals(value, callback(row)))
                        value = default(T);
                }
            });
            return value;
        }

        /// <summary>
        /// Same folding as getRowValue over the columns visited by columns, so every column in the
        /// bounding range must agree.
        /// </summary>
        private T getColumnValue<T>(Func<TableColumnStyleInfo, T> callback)
        {
            T value = default(T);
            bool set = false;
            columns(column =>
            {
                if (!set)
                {
                    value = callback(column);
                    set = true;
                }
                else
                {
                    if (!EqualityComparer<T>.Default.Equals(value, default(T)) && !EqualityComparer<T>.Default.Equals(value, callback(column)))
                        value = default(T);
                }
            });
            return value;
        }

        /// <summary>
        /// Folds over selected cells only; allowOutside false keeps neighbour cells out of the
        /// result.
        /// </summary>
        private T getCellValue<T>(Func<TableCellStyleInfo, T> callback)
        {
            return getCellValue(false, (cell, h, v) => callback(cell));
        }

        /// <summary>
        /// Folds cell results, treating a default (null) result as no opinion. Nulls are skipped
        /// until the first non-null result sets the value, and after that only non-null results are
        /// compared. Example: null, 2, null, 2 gives 2, while 2 then 3 gives null, which is then
        /// final. Border getters rely on this, since cells not on the requested edge return null
        /// without spoiling the agreement.
        /// </summary>
        private T getCellValue<T>(bool allowOutside, Func<TableCellStyleInfo, CellH, CellV, T> callback)
        {
            T value = default(T);
            bool set = false;
            cells(allowOutside, (cell, h, v) =>
            {
                if (!set)
                {
                    value = callback(cell, h, v);
                    // Only a non-null result counts as set, so the next non-null result becomes
                    // the first value.
                    if (!EqualityComparer<T>.Default.Equals(value, default(T)))
                        set = true;
                }
                else if (!EqualityComparer<T>.Default.Equals(value, default(T)))
                {
                    // A null result leaves the shared value alone; a different non-null result
                    // resets it to null, after which this branch is not entered again.
                    T tmp = callback(cell, h, v);
                    if (!EqualityComparer<T>.Default.Equals(tmp, default(T)) && !EqualityComparer<T>.Default.Equals(value, callback(cell, h, v)))
                        value = default(T);
                }
            });
            return value;
        }

        #region TableRowStyleInfo

        /// <summary>
        /// Shared height of the selected rows, or null when they differ. Setting a non-null value
        /// writes it to every selected row and raises RowHeight directly, not through
        /// RaisePropertyChanged; setting null changes nothing.
        /// </summary>
        public TableHeight? RowHeight
        {
            get { return getRowValue(row => (TableHeight?)row.Height); }
            set
            {
                if (value.HasValue)
                {
                    rows((row =>
                        {
                            row.Height = value.Value;
                        }));
                    OnPropertyChanged("RowHeight");
                }
            }
        }

        /// <summary>
        /// Height of the top selected row whether or not the other rows agree; the null check keeps
        /// only the first value seen, and the result is null when no row is visited.
        /// </summary>
        public TableHeight? FirstRowHeight
        {
            get
            {
                TableHeight? height = null;
                rows((row =>
                    {
                        if (height == null)
                            height = row.Height;
                    }));
                return height;
            }
        }

        /// <summary>
        /// Shared page-break flag folded like RowHeight; because the result is bool?, false is a
        /// real value, so rows of false, false report false while false, true report null.
        /// </summary>
        public bool? RowEnablePageBreak
        {
            get { return getRowValue(row => (bool?)row.EnablePageBreak); }
            set
            {
                if (value.HasValue)
                {
                    rows((row =>
                        {
                            row.EnablePageBreak = value.Value;
                        }));
                    OnPropertyChanged("RowEnablePageBreak");
                }
            }
        }

        /// <summary>
        /// True when at least one selected row reports CanSetAsPageHeader, instead of the agreement
        /// rule of the other row getters; false when no row is visited.
        /// </summary>
        public bool RowCanSetAsPageHeader
        {
            get
            {
                bool value = false;
                rows((row =>
                    {
                        if (!value && row.CanSetAsPageHeader)
                            value = true;
                    }));
                return value;
            }
        }

        /// <summary>
        /// Shared header-row flag of the selected rows; the setter writes the flag to every
        /// selected row without consulting CanSetAsPageHeader.
        /// </summary>
        public bool? RowIsPageHeader
        {
            get { return getRowValue(row => (bool?)row.IsPageHeader); }
            set
            {
                if (value.HasValue)
                {
                    rows((row =>
                        {
                            row.IsPageHeader = value.Value;
                        }));
                    OnPropertyChanged("RowIsPageHeader");
                }
            }
        }
        #endregion

        #region TableColumnStyleInfo

        /// <summary>
        /// Shared width of all columns in the bounding range; setting it writes to every column in
        /// that range, including columns a ragged selection covers in only some rows.
        /// </summary>
        public TableWidth? ColumnWidth
        {
            get { return getColumnValue(column => column.Width); }
            set
            {
                if (value.HasValue)
                {
                    columns((column =>
                        {
                            column.Width = value.Value;
                        }));
                    OnPropertyChanged("ColumnWidth");
                }
            }
        }

        /// <summary>
        /// Width of the leftmost column in the bounding range, whether or not the other columns
        /// agree.
        /// </summary>
        public TableWidth? FirstColumnWidth
        {
            get
            {
                TableWidth? width = null;
                columns((column =>
                {
                    if (width == null)
                        width = column.Width;
                }));
                return width;
            }
        }
        #endregion

        #region TableCellStyleInfo

        /// <summary>
        /// Shared alignment of the selected cells; neighbour cells are never read or written
        /// because the single-argument helpers pass allowOutside false.
        /// </summary>
        public DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment? VerticalAlignment
        {
            get { return getCellValue(cell => (DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment?)cell.VerticalAlignment); }
            set
            {
                if (value.HasValue)
                {
                    cells((cell =>
                        {
                            cell.VerticalAlignment = value.Value;
                        }));
                    OnPropertyChanged("VerticalAlignment");
                }
            }
        }

        /// <summary>
        /// Shared background of the selected cells, falling back to the table's background when the
        /// cells differ or none reports a colour; the setter writes only to cells and leaves
        /// TableBorders as it is.
        /// </summary>
        public ColorInfo? BackgroundColor
        {
            get
            {
                ColorInfo? value = getCellValue(cell => cell.BackgroundColor);
                return value ?? mStyle.TableBorders.BackgroundColor;
            }
            set
            {
                if (value.HasValue)
                {
                    cells((cell =>
                    {
                        cell.BackgroundColor = value.Value;
                    }));
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }

        /// <summary>
        /// Size of the selection's top edge. Along each selected span it reads the bottom border of
        /// the row above, visited only with zero cell spacing, and the top border of the first
        /// selected row, and all of them must agree. Cells merged across that edge are skipped.
        /// When they differ or nothing is found, the table's top border size is returned.
        /// </summary>
        public float? TopBorderSize
        {
            get
            {
                float? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(h))
                    {
                        // The row above carries the edge as its bottom border unless that cell is
                        // merged down into the selection.
                        if (v == CellV.OuterTop && !cell.IsMergedDown)
                            return cell.BottomBorderSize;
                        // InnerBoth is included because a single selected row is both the first
                        // and the last row.
                        if ((v == CellV.InnerTop || v == CellV.InnerBoth) && !cell.IsMergedUp)
                            return cell.TopBorderSize;
                    }
                    return (float?)null;
                });
                return value ?? mStyle.TableBorders.TopBorderSize;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        // Cells left or right of the span are skipped, so corner neighbours keep
                        // their borders; both sides of the edge are written so adjacent cells
                        // report the same size.
                        if (isInside(h))
                        {
                            if (v == CellV.OuterTop && !cell.IsMergedDown)
                                cell.BottomBorderSize = value.Value;
                            else if ((v == CellV.InnerTop || v == CellV.InnerBoth) && !cell.IsMergedUp)
                                cell.TopBorderSize = value.Value;
                        }
                    });
                    OnPropertyChanged("TopBorderSize");
                }
            }
        }

        /// <summary>
        /// Mirror of TopBorderSize for the bottom edge: the top border of the row below and the
        /// bottom border of the last selected row, skipping cells merged across that edge, with the
        /// table's bottom size as fallback.
        /// </summary>
        public float? BottomBorderSize
        {
            get
            {
                float? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(h))
                    {
                        // The row below carries the edge as its top border unless that cell is
                        // merged up into the selection.
                        if (v == CellV.OuterBottom && !cell.IsMergedUp)
                            return cell.TopBorderSize;
                        if ((v == CellV.InnerBottom || v == CellV.InnerBoth) && !cell.IsMergedDown)
                            return cell.BottomBorderSize;
                    }
                    return (float?)null;
                });
                return value ?? mStyle.TableBorders.BottomBorderSize;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(h))
                        {
                            if (v == CellV.OuterBottom && !cell.IsMergedUp)
                                cell.TopBorderSize = value.Value;
                            else if ((v == CellV.InnerBottom || v == CellV.InnerBoth) && !cell.IsMergedDown)
                                cell.BottomBorderSize = value.Value;
                        }
                    });
                    OnPropertyChanged("BottomBorderSize");
                }
            }
        }

        /// <summary>
        /// Size of the selection's left edge, read as the right border of the cell just left of
        /// each selected row's span and the left border of its first selected cell, with the
        /// table's left size as fallback. Unlike the horizontal edges, merge flags are not checked.
        /// </summary>
        public float? LeftBorderSize
        {
            get
            {
                float? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(v))
                    {
                        // OuterLeft cells exist only with zero cell spacing and only when the span
                        // does not start at the row's first cell.
                        if (h == CellH.OuterLeft)
                            return cell.RightBorderSize;
                        if (h == CellH.InnerLeft || h == CellH.InnerBoth)
                            return cell.LeftBorderSize;
                    }
                    return (float?)null;
                });
                return value ?? mStyle.TableBorders.LeftBorderSize;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        // Only rows inside the selection are touched, so the rows above and below
                        // keep their side borders.
                        if (isInside(v))
                        {
                            if (h == CellH.OuterLeft)
                                cell.RightBorderSize = value.Value;
                            else if (h == CellH.InnerLeft || h == CellH.InnerBoth)
                                cell.LeftBorderSize = value.Value;
                        }
                    });
                    OnPropertyChanged("LeftBorderSize");
                }
            }
        }

        /// <summary>
        /// Mirror of LeftBorderSize: the left border of the cell just right of each span and the
        /// right border of its last selected cell, with the table's right size as fallback.
        /// </summary>
        public float? RightBorderSize
        {
            get
            {
                float? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(v))
                    {
                        if (h == CellH.OuterRight)
                            return cell.LeftBorderSize;
                        if (h == CellH.InnerRight || h == CellH.InnerBoth)
                            return cell.RightBorderSize;
                    }
                    return (float?)null;
                });
                return value ?? mStyle.TableBorders.RightBorderSize;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(v))
                        {
                            if (h == CellH.OuterRight)
                                cell.LeftBorderSize = value.Value;
                            else if (h == CellH.InnerRight || h == CellH.InnerBoth)
                                cell.RightBorderSize = value.Value;
                        }
                    });
                    OnPropertyChanged("RightBorderSize");
                }
            }
        }

        /// <summary>
        /// Size of the edges between selected rows. The first selected row contributes its bottom
        /// border, the last its top border and each middle row both, each only where the cell is
        /// not merged across that edge. A middle cell whose two borders differ returns null, which
        /// getCellValue skips instead of treating as a mismatch. A single selected row is InnerBoth
        /// and contributes nothing.
        /// </summary>
        public float? InnerHorizontalBorderSize
        {
            get
            {
                float? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(h))
                    {
                        if (v == CellV.InnerTop && !cell.IsMergedDown)
                            return cell.BottomBorderSize;
                        if (v == CellV.InnerBottom && !cell.IsMergedUp)
                            return cell.TopBorderSize;
                        if (v == CellV.Middle)
                        {
                            // A cell merged up has its top edge inside the merged cell, so only
                            // its bottom border counts; merged down leaves only the top border,
                            // and a cell merged both ways contributes nothing.
                            if (!cell.IsMergedDown)
                            {
                                if (!cell.IsMergedUp)
                                {
                                    // A middle cell merged neither way has two inner edges and
                                    // contributes only when both borders agree.
                                    if (cell.TopBorderSize == cell.BottomBorderSize)
                                        return cell.TopBorderSize;
                                }
                                else
                                    return cell.BottomBorderSize;
                            }
                            else if (!cell.IsMergedUp)
                                return cell.TopBorderSize;
                        }
                    }
                    return (float?)null;
                });
                // The table's inner horizontal default is used only when the selection spans more
                // than one visual row; otherwise the result stays null.
                if (value == null && IsMultirow)
                    value = mStyle.TableBorders.InnerHorizontalBorderSize;
                return value;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(h))
                        {
                            if (v == CellV.InnerTop && !cell.IsMergedDown)
                                cell.BottomBorderSize = value.Value;
                            else if (v == CellV.InnerBottom && !cell.IsMergedUp)
                                cell.TopBorderSize = value.Value;
                            else if (v == CellV.Middle)
                            {
                                if (!cell.IsMergedDown)
                                {
                                    if (!cell.IsMergedUp)
                                    {
                                        // A middle cell gets both borders so each inner edge it
                                        // touches takes the new value.
                                        cell.TopBorderSize = value.Value;
                                        cell.BottomBorderSize = value.Value;
                                    }
                                    else
                                        cell.BottomBorderSize = value.Value;
                                }
                                else if (!cell.IsMergedUp)
                                    cell.TopBorderSize = value.Value;
                            }
                        }
                    });
                    OnPropertyChanged("InnerHorizontalBorderSize");
                }
            }
        }

        /// <summary>
        /// Size of the edges between selected cells within a row: the first cell's right border,
        /// the last cell's left border and both borders of middle cells when they agree. A row with
        /// one selected cell is InnerBoth and contributes nothing, and merge flags are not
        /// consulted. With no shared value, the table's inner vertical default is used only for
        /// multicolumn selections.
        /// </summary>
        public float? InnerVerticalBorderSize
        {
            get
            {
                float? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(v))
                    {
                        if (h == CellH.InnerLeft)
                            return cell.RightBorderSize;
                        if (h == CellH.InnerRight)
                            return cell.LeftBorderSize;
                        if (h == CellH.Middle)
                        {
                            if (cell.LeftBorderSize == cell.RightBorderSize)
                                return cell.RightBorderSize;
                        }
                    }
                    return (float?)null;
                });
                if (value == null && IsMulticolumn)
                    value = mStyle.TableBorders.InnerVerticalBorderSize;
                return value;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(v))
                        {
                            if (h == CellH.InnerLeft)
                                cell.RightBorderSize = value.Value;
                            else if (h == CellH.InnerRight)
                                cell.LeftBorderSize = value.Value;
                            else if (h == CellH.Middle)
                            {
                                // A middle cell gets both side borders, so the edges on either
                                // side of it take the new value.
                                cell.LeftBorderSize = value.Value;
                                cell.RightBorderSize = value.Value;
                            }
                        }
                    });
                    OnPropertyChanged("InnerVerticalBorderSize");
                }
            }
        }

        /// <summary>
        /// Same edge rules as TopBorderSize applied to the line style of each side, with the
        /// table's top style as fallback.
        /// </summary>
        public DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? TopBorderStyle
        {
            get
            {
                DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(h))
                    {
                        if (v == CellV.OuterTop && !cell.IsMergedDown)
                            return cell.BottomBorderStyle;
                        if ((v == CellV.InnerTop || v == CellV.InnerBoth) && !cell.IsMergedUp)
                            return cell.TopBorderStyle;
                    }
                    return (DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?)null;
                });
                return value ?? mStyle.TableBorders.TopBorderStyle;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(h))
                        {
                            if (v == CellV.OuterTop && !cell.IsMergedDown)
                                cell.BottomBorderStyle = value.Value;
                            else if ((v == CellV.InnerTop || v == CellV.InnerBoth) && !cell.IsMergedUp)
                                cell.TopBorderStyle = value.Value;
                        }
                    });
                    OnPropertyChanged("TopBorderStyle");
                }
            }
        }

        /// <summary>
        /// Same edge rules as BottomBorderSize applied to line styles, with the table's bottom
        /// style as fallback.
        /// </summary>
        public DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? BottomBorderStyle
        {
            get
            {
                DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(h))
                    {
                        if (v == CellV.OuterBottom && !cell.IsMergedUp)
                            return cell.TopBorderStyle;
                        if ((v == CellV.InnerBottom || v == CellV.InnerBoth) && !cell.IsMergedDown)
                            return cell.BottomBorderStyle;
                    }
                    return (DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?)null;
                });
                return value ?? mStyle.TableBorders.BottomBorderStyle;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(h))
                        {
                            if (v == CellV.OuterBottom && !cell.IsMergedUp)
                                cell.TopBorderStyle = value.Value;
                            else if ((v == CellV.InnerBottom || v == CellV.InnerBoth) && !cell.IsMergedDown)
                                cell.BottomBorderStyle = value.Value;
                        }
                    });
                    OnPropertyChanged("BottomBorderStyle");
                }
            }
        }

        /// <summary>
        /// Same edge rules as LeftBorderSize applied to line styles, with the table's left style as
        /// fallback.
        /// </summary>
        public DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? LeftBorderStyle
        {
            get
            {
                DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(v))
                    {
                        if (h == CellH.OuterLeft)
                            return cell.RightBorderStyle;
                        if (h == CellH.InnerLeft || h == CellH.InnerBoth)
                            return cell.LeftBorderStyle;
                    }
                    return (DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?)null;
                });
                return value ?? mStyle.TableBorders.LeftBorderStyle;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(v))
                        {
                            if (h == CellH.OuterLeft)
                                cell.RightBorderStyle = value.Value;
                            else if (h == CellH.InnerLeft || h == CellH.InnerBoth)
                                cell.LeftBorderStyle = value.Value;
                        }
                    });
                    OnPropertyChanged("LeftBorderStyle");
                }
            }
        }

        /// <summary>
        /// Same edge rules as RightBorderSize applied to line styles, with the table's right style
        /// as fallback.
        /// </summary>
        public DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? RightBorderStyle
        {
            get
            {
                DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(v))
                    {
                        if (h == CellH.OuterRight)
                            return cell.LeftBorderStyle;
                        if (h == CellH.InnerRight || h == CellH.InnerBoth)
                            return cell.RightBorderStyle;
                    }
                    return (DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?)null;
                });
                return value ?? mStyle.TableBorders.RightBorderStyle;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(v))
                        {
                            if (h == CellH.OuterRight)
                                cell.LeftBorderStyle = value.Value;
                            else if (h == CellH.InnerRight || h == CellH.InnerBoth)
                                cell.RightBorderStyle = value.Value;
                        }
                    });
                    OnPropertyChanged("RightBorderStyle");
                }
            }
        }

        /// <summary>
        /// Same per-row rules as InnerHorizontalBorderSize for line styles; a middle cell with two
        /// different styles is skipped rather than reported as mixed.
        /// </summary>
        public DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? InnerHorizontalBorderStyle
        {
            get
            {
                DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(h))
                    {
                        if (v == CellV.InnerTop && !cell.IsMergedDown)
                            return cell.BottomBorderStyle;
                        if (v == CellV.InnerBottom && !cell.IsMergedUp)
                            return cell.TopBorderStyle;
                        if (v == CellV.Middle)
                        {
                            if (!cell.IsMergedDown)
                            {
                                if (!cell.IsMergedUp)
                                {
                                    if (cell.TopBorderStyle == cell.BottomBorderStyle)
                                        return cell.TopBorderStyle;
                                }
                                else
                                    return cell.BottomBorderStyle;
                            }
                            else if (!cell.IsMergedUp)
                                return cell.TopBorderStyle;
                        }
                    }
                    return (DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?)null;
                });
                // The table's inner horizontal style is used only for a multirow selection.
                if (value == null && IsMultirow)
                    value = mStyle.TableBorders.InnerHorizontalBorderStyle;
                return value;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(h))
                        {
                            if (v == CellV.InnerTop && !cell.IsMergedDown)
                                cell.BottomBorderStyle = value.Value;
                            else if (v == CellV.InnerBottom && !cell.IsMergedUp)
                                cell.TopBorderStyle = value.Value;
                            else if (v == CellV.Middle)
                            {
                                if (!cell.IsMergedDown)
                                {
                                    if (!cell.IsMergedUp)
                                    {
                                        cell.TopBorderStyle = value.Value;
                                        cell.BottomBorderStyle = value.Value;
                                    }
                                    else
                                        cell.BottomBorderStyle = value.Value;
                                }
                                else if (!cell.IsMergedUp)
                                    cell.TopBorderStyle = value.Value;
                            }
                        }
                    });
                    OnPropertyChanged("InnerHorizontalBorderStyle");
                }
            }
        }

        /// <summary>
        /// Same per-cell rules as InnerVerticalBorderSize for line styles, falling back to the
        /// table's inner vertical style only when the selection is multicolumn.
        /// </summary>
        public DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? InnerVerticalBorderStyle
        {
            get
            {
                DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(v))
                    {
                        if (h == CellH.InnerLeft)
                            return cell.RightBorderStyle;
                        if (h == CellH.InnerRight)
                            return cell.LeftBorderStyle;
                        if (h == CellH.Middle)
                        {
                            if (cell.LeftBorderStyle == cell.RightBorderStyle)
                                return cell.RightBorderStyle;
                        }
                    }
                    return (DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?)null;
                });
                if (value == null && IsMulticolumn)
                    value = mStyle.TableBorders.InnerVerticalBorderStyle;
                return value;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(v))
                        {
                            if (h == CellH.InnerLeft)
                                cell.RightBorderStyle = value.Value;
                            else if (h == CellH.InnerRight)
                                cell.LeftBorderStyle = value.Value;
                            else if (h == CellH.Middle)
                            {
                                cell.LeftBorderStyle = value.Value;
                                cell.RightBorderStyle = value.Value;
                            }
                        }
                    });
                    OnPropertyChanged("InnerVerticalBorderStyle");
                }
            }
        }

        /// <summary>
        /// Top edge colour using the rules of TopBorderSize; results are folded with the default
        /// equality comparer for ColorInfo?, falling back to the table's top colour.
        /// </summary>
        public ColorInfo? TopBorderColor
        {
            get
            {
                ColorInfo? value = getCellValue(true, (cell, h, v) =>
                    {
                        if (isInside(h))
                        {
                            if (v == CellV.OuterTop && !cell.IsMergedDown)
                                return cell.BottomBorderColor;
                            if ((v == CellV.InnerTop || v == CellV.InnerBoth) && !cell.IsMergedUp)
                                return cell.TopBorderColor;
                        }
                        return (ColorInfo?)null;
                    });
                return value ?? mStyle.TableBorders.TopBorderColor;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(h))
                        {
                            if (v == CellV.OuterTop && !cell.IsMergedDown)
                                cell.BottomBorderColor = value.Value;
                            else if ((v == CellV.InnerTop || v == CellV.InnerBoth) && !cell.IsMergedUp)
                                cell.TopBorderColor = value.Value;
                        }
                    });
                    OnPropertyChanged("TopBorderColor");
                }
            }
        }

        /// <summary>
        /// Bottom edge colour using the rules of BottomBorderSize, falling back to the table's
        /// bottom colour.
        /// </summary>
        public ColorInfo? BottomBorderColor
        {
            get
            {
                ColorInfo? value = getCellValue(true, (cell, h, v) =>
                    {
                        if (isInside(h))
                        {
                            if (v == CellV.OuterBottom && !cell.IsMergedUp)
                                return cell.TopBorderColor;
                            if ((v == CellV.InnerBottom || v == CellV.InnerBoth) && !cell.IsMergedDown)
                                return cell.BottomBorderColor;
                        }
                        return (ColorInfo?)null;
                    });
                return value ?? mStyle.TableBorders.BottomBorderColor;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(h))
                        {
                            if (v == CellV.OuterBottom && !cell.IsMergedUp)
                                cell.TopBorderColor = value.Value;
                            else if ((v == CellV.InnerBottom || v == CellV.InnerBoth) && !cell.IsMergedDown)
                                cell.BottomBorderColor = value.Value;
                        }
                    });
                    OnPropertyChanged("BottomBorderColor");
                }
            }
        }

        /// <summary>
        /// Left edge colour using the rules of LeftBorderSize, falling back to the table's left
        /// colour.
        /// </summary>
        public ColorInfo? LeftBorderColor
        {
            get
            {
                ColorInfo? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(v))
                    {
                        if (h == CellH.OuterLeft)
                            return cell.RightBorderColor;
                        if (h == CellH.InnerLeft || h == CellH.InnerBoth)
                            return cell.LeftBorderColor;
                    }
                    return (ColorInfo?)null;
                });
                return value ?? mStyle.TableBorders.LeftBorderColor;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(v))
                        {
                            if (h == CellH.OuterLeft)
                                cell.RightBorderColor = value.Value;
                            else if (h == CellH.InnerLeft || h == CellH.InnerBoth)
                                cell.LeftBorderColor = value.Value;
                        }
                    });
                    OnPropertyChanged("LeftBorderColor");
                }
            }
        }

        /// <summary>
        /// Right edge colour using the rules of RightBorderSize, falling back to the table's right
        /// colour.
        /// </summary>
        public ColorInfo? RightBorderColor
        {
            get
            {
                ColorInfo? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(v))
                    {
                        if (h == CellH.OuterRight)
                            return cell.LeftBorderColor;
                        if (h == CellH.InnerRight || h == CellH.InnerBoth)
                            return cell.RightBorderColor;
                    }
                    return (ColorInfo?)null;
                });
                return value ?? mStyle.TableBorders.RightBorderColor;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(v))
                        {
                            if (h == CellH.OuterRight)
                                cell.LeftBorderColor = value.Value;
                            else if (h == CellH.InnerRight || h == CellH.InnerBoth)
                                cell.RightBorderColor = value.Value;
                        }
                    });
                    OnPropertyChanged("RightBorderColor");
                }
            }
        }

        /// <summary>
        /// Colour of the edges between selected rows using the rules of InnerHorizontalBorderSize;
        /// the table default applies only for a multirow selection.
        /// </summary>
        public ColorInfo? InnerHorizontalBorderColor
        {
            get
            {
                ColorInfo? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(h))
                    {
                        if (v == CellV.InnerTop && !cell.IsMergedDown)
                            return cell.BottomBorderColor;
                        if (v == CellV.InnerBottom && !cell.IsMergedUp)
                            return cell.TopBorderColor;
                        if (v == CellV.Middle)
                        {
                            if (!cell.IsMergedDown)
                            {
                                if (!cell.IsMergedUp)
                                {
                                    if (cell.TopBorderColor == cell.BottomBorderColor)
                                        return cell.TopBorderColor;
                                }
                                else
                                    return cell.BottomBorderColor;
                            }
                            else if (!cell.IsMergedUp)
                                return cell.TopBorderColor;
                        }
                    }
                    return (ColorInfo?)null;
                });
                if (value == null && IsMultirow)
                    value = mStyle.TableBorders.InnerHorizontalBorderColor;
                return value;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(h))
                        {
                            if (v == CellV.InnerTop && !cell.IsMergedDown)
                                cell.BottomBorderColor = value.Value;
                            else if (v == CellV.InnerBottom && !cell.IsMergedUp)
                                cell.TopBorderColor = value.Value;
                            else if (v == CellV.Middle)
                            {
                                if (!cell.IsMergedDown)
                                {
                                    if (!cell.IsMergedUp)
                                    {
                                        cell.TopBorderColor = value.Value;
                                        cell.BottomBorderColor = value.Value;
                                    }
                                    else
                                        cell.BottomBorderColor = value.Value;
                                }
                                else if (!cell.IsMergedUp)
                                    cell.TopBorderColor = value.Value;
                            }
                        }
                    });
                    OnPropertyChanged("InnerHorizontalBorderColor");
                }
            }
        }

        /// <summary>
        /// Colour of the edges between selected cells using the rules of InnerVerticalBorderSize;
        /// the table default applies only for a multicolumn selection.
        /// </summary>
        public ColorInfo? InnerVerticalBorderColor
        {
            get
            {
                ColorInfo? value = getCellValue(true, (cell, h, v) =>
                {
                    if (isInside(v))
                    {
                        if (h == CellH.InnerLeft)
                            return cell.RightBorderColor;
                        if (h == CellH.InnerRight)
                            return cell.LeftBorderColor;
                        if (h == CellH.Middle)
                        {
                            if (cell.LeftBorderColor == cell.RightBorderColor)
                                return cell.RightBorderColor;
                        }
                    }
                    return (ColorInfo?)null;
                });
                if (value == null && IsMulticolumn)
                    value = mStyle.TableBorders.InnerVerticalBorderColor;
                return value;
            }
            set
            {
                if (value.HasValue)
                {
                    cells(true, (cell, h, v) =>
                    {
                        if (isInside(v))
                        {
                            if (h == CellH.InnerLeft)
                                cell.RightBorderColor = value.Value;
                            else if (h == CellH.InnerRight)
                                cell.LeftBorderColor = value.Value;
                            else if (h == CellH.Middle)
                            {
                                cell.LeftBorderColor = value.Value;
                                cell.RightBorderColor = value.Value;
                            }
                        }
                    });
                    OnPropertyChanged("InnerVerticalBorderColor");
                }
            }
        }

        /// <summary>
        /// Read-only flags folded over the selected cells; with bool? results a shared false is
        /// reported as false, and null means the cells disagree or none was visited.
        /// </summary>
        public bool? HasLeftMargin
        {
            get { return getCellValue(cell => (bool?)cell.HasLeftMargin); }
        }

        public bool? HasTopMargin
        {
            get { return getCellValue(cell => (bool?)cell.HasTopMargin); }
        }

        public bool? HasRightMargin
        {
            get { return getCellValue(cell => (bool?)cell.HasRightMargin); }
        }

        public bool? HasBottomMargin
        {
            get { return getCellValue(cell => (bool?)cell.HasBottomMargin); }
        }

        /// <summary>
        /// Shared left margin of the selected cells; the setter writes to selected cells only and
        /// raises LeftMargin directly.
        /// </summary>
        public float? LeftMargin
        {
            get { return getCellValue(cell => (float?)cell.LeftMargin); }
            set
            {
                if (value.HasValue)
                {
                    cells((cell =>
                        {
                            cell.LeftMargin = value.Value;
                        }));
                    OnPropertyChanged("LeftMargin");
                }
            }
        }

        /// <summary>
        /// Shared right margin of the selected cells, read and written like LeftMargin.
        /// </summary>
        public float? RightMargin
        {
            get { return getCellValue(cell => (float?)cell.RightMargin); }
            set
            {
                if (value.HasValue)
                {
                    cells((cell =>
                    {
                        cell.RightMargin = value.Value;
                    }));
                    OnPropertyChanged("RightMargin");
                }
            }
        }

        /// <summary>
        /// Shared top margin of the selected cells, read and written like LeftMargin.
        /// </summary>
        public float? TopMargin
        {
            get { return getCellValue(cell => (float?)cell.TopMargin); }
            set
            {
                if (value.HasValue)
                {
                    cells((cell =>
                    {
                        cell.TopMargin = value.Value;
                    }));
                    OnPropertyChanged("TopMargin");
                }
            }
        }

        /// <summary>
        /// Shared bottom margin of the selected cells, read and written like LeftMargin.
        /// </summary>
        public float? BottomMargin
        {
            get { return getCellValue(cell => (float?)cell.BottomMargin); }
            set
            {
                if (value.HasValue)
                {
                    cells((cell =>
                    {
                        cell.BottomMargin = value.Value;
                    }));
                    OnPropertyChanged("BottomMargin");
                }
            }
        }

        /// <summary>
        /// Shared preferred width of the selected cells only, unlike ColumnWidth, which works on
        /// whole columns of the bounding range.
        /// </summary>
        public TableWidth? PreferredWidth
        {
            get { return getCellValue(cell => (TableWidth?)cell.PreferredWidth); }
            set
            {
                if (value.HasValue)
                {
                    cells((cell =>
                    {
                        cell.PreferredWidth = value.Value;
                    }));
                    OnPropertyChanged("PreferredWidth");
                }
            }
        }

        /// <summary>
        /// Preferred width of the first visited cell, which is the leftmost selected cell of the
        /// top selected row that has cells, since cells walks rows top to bottom and cells left to
        /// right.
        /// </summary>
        public TableWidth? FirstPreferredWidth
        {
            get
            {
                TableWidth? width = null;
                cells((cell =>
                {
                    if (width == null)
                        width = cell.PreferredWidth;
                }));
                return width;
            }
        }

        /// <summary>
        /// Shared wrap flag of the selected cells; false counts as a real value, so a mix of true
        /// and false reports null.
        /// </summary>
        public bool? WrapText
        {
            get { return getCellValue(cell => (bool?)cell.WrapText); }
            set
            {
                if (value.HasValue)
                {
                    cells((cell =>
                    {
                        cell.WrapText = value.Value;
                    }));
                    OnPropertyChanged("WrapText");
                }
            }
        }

        /// <summary>
        /// Shared fit flag of the selected cells, folded and written like WrapText.
        /// </summary>
        public bool? FitText
        {
            get { return getCellValue(cell => (bool?)cell.FitText); }
            set
            {
                if (value.HasValue)
                {
                    cells((cell =>
                    {
                        cell.FitText = value.Value;
                    }));
                    OnPropertyChanged("FitText");
                }
            }
        }
        #endregion
        /// <summary>
        /// Raises a change notification now, or queues the name while the style's selection is
        /// suspended.
        /// </summary>
        internal void RaisePropertyChanged(string propertyName)
        {
            if (mStyle.IsSelectionSuspended)
            {
                mSuspendedPropertyChanges.Add(propertyName);
            }
            else
            {
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Raises each queued name once; the order follows HashSet enumeration and is not the order
        /// in which names were queued.
        /// </summary>
        internal void HandleSelectionResumed()
        {
            if (mSuspendedPropertyChanges.Count > 0)
            {
                // A fresh set is swapped in before raising, so a handler that calls
                // RaisePropertyChanged does not change the set being enumerated, which would make
                // the foreach throw.
                HashSet<string> propertyChanges = mSuspendedPropertyChanges;
                mSuspendedPropertyChanges = new HashSet<string>();

                foreach (string changedProperty in propertyChanges)
                {
                    OnPropertyChanged(changedProperty);
                }
            }
        }

        /// <summary>
        /// Resets the margins of the selected cells only; no PropertyChanged is raised here for the
        /// margin properties.
        /// </summary>
        internal void ResetMargins()
        {
            cells(false, (cell, h, v) =>
            {
                cell.ResetMargins();
            });
        }

        /// <summary>
        /// True for any position within the selected span, including InnerBoth and Middle.
        /// </summary>
        private bool isInside(CellH h)
        {
            return h != CellH.OuterLeft && h != CellH.OuterRight;
        }

        /// <summary>
        /// Vertical counterpart: true for any row within the selected range.
        /// </summary>
        private bool isInside(CellV v)
        {
            return v != CellV.OuterTop && v != CellV.OuterBottom;
        }
    }
}
