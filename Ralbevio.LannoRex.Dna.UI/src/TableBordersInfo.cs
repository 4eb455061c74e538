/*
 * Holds table-wide border sizes, styles and colours, plus a background colour, for one
 * TableStyleInfo, and pushes each change out to the matching edges of every cell in the style's
 * rows. Each setter ignores null and unchanged values, stores the new value, applies it to cells
 * through updateCell, then raises PropertyChanged. Outer settings touch only cells on the table's
 * edge. Inner settings touch both facing sides of neighbouring cells. Cell updates stay off until
 * MarkActive is called, so values set earlier only change the stored fields and raise
 * notifications.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
    using System;

    using DevExpress.XtraRichEdit.API.Native;

    /// <summary>
    /// Implements ITableBordersInfo over one TableStyleInfo. The getters only read the backing
    /// fields, never the cells, so cells edited elsewhere are not reflected back through these
    /// properties.
    /// </summary>
    class TableBordersInfo : NotifyPropertyChanged, ITableBordersInfo
    {
        #region Fields
        
        /// <summary>
        /// Style whose TableCellRows every cell update and the IsMultirow and IsMulticolumn checks
        /// walk. Rows may hold different cell counts, which is why right and inner vertical edges
        /// are worked out per row.
        /// </summary>
        private TableStyleInfo mStyle;

        /// <summary>
        /// Last background colour accepted by the BackgroundColor setter; it is only stored here
        /// and is not written into any cell.
        /// </summary>
        private ColorInfo mBackgroundColor;

        /// <summary>
        /// Border widths start at zero, so assigning a size of zero to a fresh instance counts as
        /// unchanged and touches no cell.
        /// </summary>
        private float mTopBorderSize;
        private float mBottomBorderSize;
        private float mLeftBorderSize;
        private float mRightBorderSize;
        private float mInnerHorizontalBorderSize;
        private float mInnerVerticalBorderSize;

        /// <summary>
        /// Line styles start at the enum's default value, so assigning that value first is skipped
        /// as unchanged.
        /// </summary>
        private TableBorderLineStyle mTopBorderStyle;
        private TableBorderLineStyle mBottomBorderStyle;
        private TableBorderLineStyle mLeftBorderStyle;
        private TableBorderLineStyle mRightBorderStyle;
        private TableBorderLineStyle mInnerHorizontalBorderStyle;
        private TableBorderLineStyle mInnerVerticalBorderStyle;

        /// <summary>
        /// Border colours start at default(ColorInfo); as with sizes and styles, assigning an equal
        /// value is skipped.
        /// </summary>
        private ColorInfo mTopBorderColor;
        private ColorInfo mBottomBorderColor;
        private ColorInfo mLeftBorderColor;
        private ColorInfo mRightBorderColor;
        private ColorInfo mInnerHorizontalBorderColor;
        private ColorInfo mInnerVerticalBorderColor;

        /// <summary>
        /// Gate checked by updateCell: false until MarkActive runs, and nothing here sets it back
        /// to false.
        /// </summary>
        private bool mIsActive;
        #endregion // Fields

        #region Constructors
        /// <summary>
        /// Stores the style whose rows every later cell update walks.
        /// </summary>
        public TableBordersInfo(TableStyleInfo style)
        {
            mStyle = style;
        }
        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Turns cell updates on for good. Values assigned before this call are not written back to
        /// the cells when it is made; only later changes reach them.
        /// </summary>
        internal void MarkActive()
        {
            mIsActive = true;
        }

        /// <summary>
        /// Adapter for updates that apply to every cell alike, such as clearing the background; it
        /// drops the row and column indexes and forwards to the indexed overload.
        /// </summary>
        private void updateCell(Action<TableCellStyleInfo> cellUpdate)
        {
            updateCell((cell, row, col) => { cellUpdate(cell); });
        }

        /// <summary>
        /// Visits every cell row by row, passing zero-based row and column indexes so callers can
        /// pick out edge cells. For a 2-row table with 3 and 2 cells it makes five calls: (0,0) to
        /// (0,2), then (1,0) and (1,1).
        /// </summary>
        private void updateCell(Action<TableCellStyleInfo, int, int> cellUpdate)
        {
            // Before MarkActive the setters still store their value and raise PropertyChanged, but
            // no cell is touched.
            if (!mIsActive)
            {
                return;
            }
             
            for (int row = 0; row < mStyle.TableCellRows.Count; row++)
            {
                var rowInfo = mStyle.TableCellRows[row];
                // The column bound comes from this row's own CellCount, so rows of different
                // lengths are each walked to their own end.
                for (int col = 0; col < rowInfo.CellCount; col++)
                {
                    cellUpdate(rowInfo.GetCellByIndex(col), row, col);
                }
            }
        }

        #endregion // Methods

        #region ITableBordersInfo implementation
        /// <summary>
        /// With more than one row, true as soon as a first-row cell is not merged down or a
        /// later-row cell is not merged up. A single-row table is always false. A 2-row table whose
        /// only first-row cell is merged down and whose only second-row cell is merged up is also
        /// false.
        /// </summary>
        public bool IsMultirow
        {
            get
            {
                if (mStyle.TableCellRows.Count > 1)
                {
                    for (int cell = 0; cell < mStyle.TableCellRows[0].CellCount; cell++)
                    {
                        if (!mStyle.TableCellRows[0].GetCellByIndex(cell).IsMergedDown)
                        {
                            return true;
                        }
                    }
                    
                    for (int row = 1; row < mStyle.TableCellRows.Count; row++)
                    {
                        for (int cell = 0; cell < mStyle.TableCellRows[row].CellCount; cell++)
                        {
                            if (!mStyle.TableCellRows[row].GetCellByIndex(cell).IsMergedUp)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True as soon as any row reports a ColumnCount above one; an empty table, or one where
        /// every row has ColumnCount one, gives false.
        /// </summary>
        public bool IsMulticolumn
        {
            get
            {
                
                for (int row = 0; row < mStyle.TableCellRows.Count; row++)
                {
                    if (mStyle.TableCellRows[row].ColumnCount > 1)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A new non-null colour is stored and each cell's own BackgroundColor is set to null. Null
        /// or an equal value does nothing and raises no notification.
        /// </summary>
        public ColorInfo? BackgroundColor
        {
            get
            {
                return mBackgroundColor;
            }
            set
            {
                if (value.HasValue && value.Value != mBackgroundColor)
                {
                    mBackgroundColor = value.Value;
                    // Goes through the one-argument updateCell, so this clearing is also skipped
                    // before MarkActive.
                    updateCell(cell => cell.BackgroundColor = null);
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }

        /// <summary>
        /// Getters in this region return the stored field, so they never yield null even though the
        /// type is nullable. Setters ignore null and any value equal to the stored one, so setting
        /// the same size again does not rewrite cells that were changed individually.
        /// </summary>
        public float? TopBorderSize
        {
            get
            {
                return mTopBorderSize;
            }
            set
            {
                if (value.HasValue && value.Value != mTopBorderSize)
                {
                    mTopBorderSize = value.Value;
                    // Only row 0 cells get a top border. The lambda reads value.Value while
                    // updateCell runs, which is still inside this setter call.
                    updateCell((cell, row, col) =>  { if (row == 0) { cell.TopBorderSize = value.Value; } });
                    OnPropertyChanged("TopBorderSize");
                }
            }
        }

        public float? BottomBorderSize
        {
            get
            {
                return mBottomBorderSize;
            }
            set
            {
                if (value.HasValue && value.Value != mBottomBorderSize)
                {
                    mBottomBorderSize = value.Value;
                    // Only cells of the last row get it. In a one-row table, row 0 is both first
                    // and last, so top and bottom settings land on the same cells.
                    updateCell((cell, row, col) => { if (row == mStyle.TableCellRows.Count - 1) { cell.BottomBorderSize = value.Value; } });
                    OnPropertyChanged("BottomBorderSize");
                }
            }
        }

        public float? LeftBorderSize
        {
            get
            {
                return mLeftBorderSize;
            }
            set
            {
                if (value.HasValue && value.Value != mLeftBorderSize)
                {
                    mLeftBorderSize = value.Value;
                    // Column 0 of every row gets the left border.
                    updateCell((cell, row, col) => { if (col == 0) { cell.LeftBorderSize = value.Value; } });
                    OnPropertyChanged("LeftBorderSize");
                }
            }
        }

        public float? RightBorderSize
        {
            get
            {
                return mRightBorderSize;
            }
            set
            {               
                if (value.HasValue && value.Value != mRightBorderSize)
                {
                    mRightBorderSize = value.Value;
                    // Each row's last cell is found from that row's own CellCount: with rows of 3
                    // and 2 cells, cell 2 of row 0 and cell 1 of row 1 get the right border.
                    updateCell((cell, row, col) => { if (col == mStyle.TableCellRows[row].CellCount - 1) { cell.RightBorderSize = value.Value; } });
                    OnPropertyChanged("RightBorderSize");
                }
            }
        }

        public float? InnerHorizontalBorderSize
        {
            get
            {
                return mInnerHorizontalBorderSize;
            }
            set
            {
                if (value.HasValue && value.Value != mInnerHorizontalBorderSize)
                {
                    mInnerHorizontalBorderSize = value.Value;
                    // A cell gets a top border unless it is in the first row, and a bottom border
                    // unless it is in the last row. With 3 rows, row 0 gets bottom only, row 1
                    // both and row 2 top only. With 1 row no cell changes, because those edges
                    // belong to TopBorderSize and BottomBorderSize.
                    updateCell((cell, row, col) => { if (row > 0) { cell.TopBorderSize = value.Value; }
                    if (row < mStyle.TableCellRows.Count - 1) { cell.BottomBorderSize = value.Value; } });
                    OnPropertyChanged("InnerHorizontalBorderSize");
                }
            }
        }

        public float? InnerVerticalBorderSize
        {
            get
            {
                return mInnerVerticalBorderSize;
            }
            set
            {                
                if (value.HasValue && value.Value != mInnerVerticalBorderSize)
                {
                    mInnerVerticalBorderSize = value.Value;
                    // Same pattern across columns, counted per row: in a row of 3 cells, cell 0
                    // gets a right border, cell 1 both sides and cell 2 a left border. A
                    // single-cell row is left unchanged.
                    updateCell((cell, row, col) => { if (col > 0) { cell.LeftBorderSize = value.Value; } 
                    if (col < mStyle.TableCellRows[row].CellCount - 1) { cell.RightBorderSize = value.Value; } });
                    OnPropertyChanged("InnerVerticalBorderSize");
                }
            }
        }

        /// <summary>
        /// Style properties use the same edge selection as the matching size properties, but write
        /// the cells' border style fields instead.
        /// </summary>
        public TableBorderLineStyle? TopBorderStyle
        {
            get
            {
                return mTopBorderStyle;
            }
            set
            {
                if (value.HasValue && value.Value != mTopBorderStyle)
                {
                    mTopBorderStyle = value.Value;
                    updateCell((cell, row, col) => { if (row == 0) { cell.TopBorderStyle = value.Value; } });
                    OnPropertyChanged("TopBorderStyle");
                }
            }
        }

        public TableBorderLineStyle? BottomBorderStyle
        {
            get
            {
                return mBottomBorderStyle;
            }
            set
            {
                if (value.HasValue && value.Value != mBottomBorderStyle)
                {
                    mBottomBorderStyle = value.Value;
                    updateCell((cell, row, col) => { if (row == mStyle.TableCellRows.Count - 1) { cell.BottomBorderStyle = value.Value; } });
                    OnPropertyChanged("BottomBorderStyle");
                }
            }
        }

        public TableBorderLineStyle? LeftBorderStyle
        {
            get
            {
                return mLeftBorderStyle;
            }
            set
            {
                if (value.HasValue && value.Value != mLeftBorderStyle)
                {
                    mLeftBorderStyle = value.Value;
                    updateCell((cell, row, col) => { if (col == 0) { cell.LeftBorderStyle = value.Value; } });
                    OnPropertyChanged("LeftBorderStyle");
                }
            }
        }

        public TableBorderLineStyle? RightBorderStyle
        {
            get
            {
                return mRightBorderStyle;
            }
            set
            {
                if (value.HasValue && value.Value != mRightBorderStyle)
                {
                    mRightBorderStyle = value.Value;
                    updateCell((cell, row, col) => { if (col == mStyle.TableCellRows[row].CellCount - 1) { cell.RightBorderStyle = value.Value; } });
                    OnPropertyChanged("RightBorderStyle");
                }
            }
        }

        public TableBorderLineStyle? InnerHorizontalBorderStyle
        {
            get
            {
                return mInnerHorizontalBorderStyle;
            }
            set
            {
                if (value.HasValue && value.Value != mInnerHorizontalBorderStyle)
                {
                    mInnerHorizontalBorderStyle = value.Value;
                    // As with InnerHorizontalBorderSize, both cells along a shared horizontal edge
                    // receive the style, the upper one on its bottom edge and the lower one on its
                    // top edge.
                    updateCell((cell, row, col) => { if (row > 0) { cell.TopBorderStyle = value.Value; }
                    if (row < mStyle.TableCellRows.Count - 1) { cell.BottomBorderStyle = value.Value; } });
                    OnPropertyChanged("InnerHorizontalBorderStyle");
                }
            }
        }

        public TableBorderLineStyle? InnerVerticalBorderStyle
        {
            get
            {
                return mInnerVerticalBorderStyle;
            }
            set
            {
                if (value.HasValue && value.Value != mInnerVerticalBorderStyle)
                {
                    mInnerVerticalBorderStyle = value.Value;
                    updateCell((cell, row, col) => { if (col > 0) { cell.LeftBorderStyle = value.Value; }
                    if (col < mStyle.TableCellRows[row].CellCount - 1) { cell.RightBorderStyle = value.Value; } });
                    OnPropertyChanged("InnerVerticalBorderStyle");
                }
            }
        }

        /// <summary>
        /// Colour properties repeat the same edge selection once more, writing the cells' border
        /// colour fields.
        /// </summary>
        public ColorInfo? TopBorderColor
        {
            get
            {
                return mTopBorderColor;
            }
            set
            {
                if (value.HasValue && value.Value != mTopBorderColor)
                {
                    mTopBorderColor = value.Value;
                    updateCell((cell, row, col) => { if (row == 0) { cell.TopBorderColor = value.Value; } });
                    OnPropertyChanged("TopBorderColor");
                }
            }
        }

        public ColorInfo? BottomBorderColor
        {
            get
            {
                return mBottomBorderColor;
            }
            set
            {
                if (value.HasValue && value.Value != mBottomBorderColor)
                {
                    mBottomBorderColor = value.Value;
                    updateCell((cell, row, col) => { if (row == mStyle.TableCellRows.Count - 1) { cell.BottomBorderColor = value.Value; } });
                    OnPropertyChanged("BottomBorderColor");
                }
            }
        }

        public ColorInfo? LeftBorderColor
        {
            get
            {
                return mLeftBorderColor;
            }
            set
            {
                if (value.HasValue && value.Value != mLeftBorderColor)
                {
                    mLeftBorderColor = value.Value;
                    updateCell((cell, row, col) => { if (col == 0) { cell.LeftBorderColor = value.Value; } });
                    OnPropertyChanged("LeftBorderColor");
                }
            }
        }

        public ColorInfo? RightBorderColor
        {
            get
            {
                return mRightBorderColor;
            }
            set
            {
                if (value.HasValue && value.Value != mRightBorderColor)
                {
                    mRightBorderColor = value.Value;
                    updateCell((cell, row, col) => { if (col == mStyle.TableCellRows[row].CellCount - 1) { cell.RightBorderColor = value.Value; } });
                    OnPropertyChanged("RightBorderColor");
                }
            }
        }

        public ColorInfo? InnerHorizontalBorderColor
        {
            get
            {
                return mInnerHorizontalBorderColor;
            }
            set
            {
                if (value.HasValue && value.Value != mInnerHorizontalBorderColor)
                {
                    mInnerHorizontalBorderColor = value.Value;
                    updateCell((cell, row, col) => { if (row > 0) { cell.TopBorderColor = value.Value; }
                    if (row < mStyle.TableCellRows.Count - 1) { cell.BottomBorderColor = value.Value; } });
                    OnPropertyChanged("InnerHorizontalBorderColor");
                }
            }
        }

        public ColorInfo? InnerVerticalBorderColor
        {
            get
            {
                return mInnerVerticalBorderColor;
            }
            set
            {
                if (value.HasValue && value.Value != mInnerVerticalBorderColor)
                {
                    mInnerVerticalBorderColor = value.Value;
                    // Left sides of every cell but the first, and right sides of every cell but
                    // the row's last, get the colour, so both cells along a shared vertical edge
                    // carry it.
                    updateCell((cell, row, col) => { if (col > 0) { cell.LeftBorderColor = value.Value; }
                    if (col < mStyle.TableCellRows[row].CellCount - 1) { cell.RightBorderColor = value.Value; } });
                    OnPropertyChanged("InnerVerticalBorderColor");
                }
            }
        }
        #endregion // ITableBordersInfo implementation
    }
}
