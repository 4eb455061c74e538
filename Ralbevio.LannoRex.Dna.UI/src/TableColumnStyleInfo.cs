/*
 * Presents one column of the table as a single value by visiting each row's cell at a fixed column
 * index. Reads collapse those cells into one value, which falls back to default when the cells
 * differ; writes go to each cell's own setter. Every pass runs between SuspendSelection and
 * ResumeSelection on the shared style. Notifications raised meanwhile are queued and replayed when
 * HandleSelectionResumed is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class TableColumnStyleInfo : NotifyPropertyChanged
    {
        #region Private Delegates

        private delegate void CellCallback(TableCellStyleInfo cell, bool isFirstRow, bool isLastRow, bool isFirstColumn, bool isLastColumn);
        private delegate T GetCellValueCallback<T>(TableCellStyleInfo cell, bool isFirstRow, bool isLastRow, bool isFirstColumn, bool isLastColumn);
        #endregion

        #region Private Variables

        TableStyleInfo mStyle;
        int mColumnIndex;
        HashSet<String> mSuspendedPropertyChanges;
        #endregion

        #region Construction

        public TableColumnStyleInfo(TableStyleInfo style, int columnIndex)
        {
            this.mStyle = style;
            this.mColumnIndex = columnIndex;
            this.mSuspendedPropertyChanges = new HashSet<string>();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Skips null rows, rows with no cell at this column and merged-up cells, so a vertically
        /// merged block is visited once, through its top cell. The finally block resumes the
        /// selection even when a callback throws.
        /// </summary>
        private void cells(Action<TableCellStyleInfo> callback)
        {
            if (callback == null) { return; }
            try
            {
                this.mStyle.SuspendSelection();
                for (var i = 0; i <= (this.mStyle.TableCellRows.Count - 1); i = (i + 1))
                {
                    var row = this.mStyle.TableCellRows[i];
                    if (row == null)
                    {
                        continue;
                    }
                    var cell = row.GetCellByColumn(this.mColumnIndex);
                    if (cell == null || cell.IsMergedUp)
                    {
                        continue;
                    }
                    callback(cell);
                }
            }
            finally
            {
                this.mStyle.ResumeSelection();
            }
        }

        /// <summary>
        /// Keeps the first visited cell's value and drops to default at the first mismatch; after
        /// that it stays default, because later cells are no longer compared. Widths A, A, B give
        /// null, and an empty column gives default too.
        /// </summary>
        private T getCellValue<T>(Func<TableCellStyleInfo, T> callback)
        {
            var result = default(T);
            var set = false;
            cells((cell) => {
                if (!set)
                {
                    result = callback(cell);
                    set = true;
                }
                else if (!Object.Equals(result, default(T)) && !Object.Equals(result, callback(cell)))
                {
                    result = default(T);
                }
            });
            return result;
        }
        #endregion

        #region Public Properties

        public TableWidth? Width
        {
            get
            {
                return getCellValue<TableWidth?>((cell) => cell.PreferredWidth);
            }
            set
            {
                // A null width is ignored rather than applied.
                if (value.HasValue)
                {
                    cells((cell) => cell.PreferredWidth = value.Value);
                }
            }
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            if (this.mStyle.IsSelectionSuspended)
            {
                this.mSuspendedPropertyChanges.Add(propertyName);
            }
            else
            {
                this.OnPropertyChanged(propertyName);
            }
        }
        /// <summary>
        /// Swaps in a fresh set before replaying, so names queued during the replay wait for the
        /// next resume; the HashSet sends each name only once.
        /// </summary>
        internal void HandleSelectionResumed()
        {
            if (this.mSuspendedPropertyChanges.Count > 0)
            {
                var props = this.mSuspendedPropertyChanges;
                this.mSuspendedPropertyChanges = new HashSet<string>();
                foreach (var p in props)
                {
                    base.OnPropertyChanged(p);
                }
            }
        }
        #endregion
    }
}
