/*
 * Reads the formatting of the table at the caret from a DevExpress RichEdit document into an
 * editable snapshot, lets a formatting UI change it, and writes the differences back.
 * CreateFromSelection builds the snapshot: table-wide values, one row entry per document row,
 * per-cell details, and a selection that records which cells each selected row covers. Clone makes
 * a structural copy with the same id; ApplyOtherInfo copies a clone's values back into the
 * original, and ApplyToEditor then pushes changed values into the document table. Lengths are kept
 * in twips and percent widths as fractions of the full width, and both are converted back on
 * writing. Selection notifications can be suspended and batched through a nesting counter and a
 * reflection-based watcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native.Implementation;
using DevExpress.XtraRichEdit.API.Native;
using System.Drawing;
using System.Windows.Media;
using DevExpress.XtraRichEdit.Export.Rtf;
using DevExpress.XtraRichEdit.Tables.Native;
using System.Reflection;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Holds one table's formatting and raises change notifications through the
    /// NotifyPropertyChanged base so bound controls refresh. Both constructors carry no access
    /// modifier and so are private, which means instances come only from CreateFromSelection or
    /// Clone.
    /// </summary>
    internal class TableStyleInfo : NotifyPropertyChanged
    {
        // Table
        NativeTable mTable;
        /// <summary>
        /// Identity created once for each read from the document and shared by every clone made
        /// from it. ApplyOtherInfo refuses any object whose id differs, so only a clone of this
        /// snapshot can be copied back into it.
        /// </summary>
        Guid mId;
        /// <summary>
        /// One entry per document row, including rows whose cells all continue a vertical merge.
        /// Such a row shares the visible index of the row before it and extends the RowSpan of the
        /// rows in its span.
        /// </summary>
        readonly ReadOnlyCollection<TableRowStyleInfo> mTableRows;
        /// <summary>
        /// One entry per grid column of the widest row, where a row's width is the sum of its
        /// cells' column spans.
        /// </summary>
        readonly ReadOnlyCollection<TableColumnStyleInfo> mTableColumns;
        /// <summary>
        /// Cell details per document row, indexed the same way as mTableRows. The field stays null
        /// when the reading constructor stops early on a row or cell that is not a native one, and
        /// CreateFromSelection relies on that to reject the object.
        /// </summary>
        readonly ReadOnlyCollection<TableStyleInfoRow> mTableCellRows;
        /// <summary>
        /// True when every selected row runs from its first cell to its last. The next flag is true
        /// when the selection covers every row of the table.
        /// </summary>
        bool mIsFullHorizontalSelection;
        bool mIsFullVerticalSelection;
        /// <summary>
        /// Which cells the current selection covers, row by row. setSelection, selectRows,
        /// selectColumns and ApplyOtherInfo replace it as a whole and never edit it in place.
        /// </summary>
        TableSelectionStyleInfo mSelectionStyle;
        /// <summary>
        /// Table-wide background and outer and inner borders. ApplyOtherInfo swaps in a new
        /// instance rather than updating this one.
        /// </summary>
        TableBordersInfo mTableBorders;
        /// <summary>
        /// Both flags become true in the reading constructor when the whole table is selected;
        /// otherwise they start false and change only through their setters or ApplyOtherInfo.
        /// </summary>
        bool mApplyBordersToTable;
        bool mApplyBackgroundColorToTable;

        // Table/Whole table margins
        float mDefaultLeftMargin;
        float mDefaultRightMargin;
        float mDefaultTopMargin;
        float mDefaultBottomMargin;

        // Table/Whole table Options
        float mCellSpacing;
        /// <summary>
        /// Mirrors whether the table layout is Autofit. ApplyToEditor writes Autofit for true and
        /// Fixed for false.
        /// </summary>
        bool mAutoFit;

        // Table/Size
        TableWidth mPreferredWidth;

        // Table/Alignment
        // Indent
        float mLeftIndent;
        // Align
        TableHorizontalAlignment mHorizontalAlignment;

        // Page Width
        float mPageWidth;
        /// <summary>
        /// The line above holds the section's usable width in twips. This field holds the sum of
        /// the calculated grid column widths, also in twips. Both are computed once at reading time
        /// and are exposed read-only.
        /// </summary>
        float mTableWidth;

        /// <summary>
        /// Nesting depth of SuspendSelection calls. While it is above zero, ApplyOtherInfo throws,
        /// and ResumeSelection notifies the selection and the columns only when the depth returns
        /// to zero.
        /// </summary>
        int mSelectionSuspendLevel;


        /// <summary>
        /// Returns null unless the caret's paragraph lies in a table cell of a native table and the
        /// editor's selection is a SelectedCellsCollection. It also returns null when the
        /// constructor stopped early, which shows as mTableCellRows left null. The paragraph and
        /// cell are looked up at EffectiveCaretPosition, while the constructor reads the section at
        /// CaretPosition.
        /// </summary>
        public static TableStyleInfo CreateFromSelection(RichEditorPlus editor)
        {
            NativeTable table = null;

            Paragraph p = editor.Document.GetParagraph(editor.EffectiveCaretPosition);

            NativeParagraph np = p as NativeParagraph;
            if (np != null)
            {
                // The paragraph's own cell is checked first. Only when it has one is the cell
                // looked up again through the document to reach its table.
                var tableCell = np.InnerParagraph.GetCell();
                if (tableCell != null)
                {
                    var tc = editor.Document.GetTableCell(editor.EffectiveCaretPosition);
                    if (tc != null)
                    {
                        table = tc.Table as NativeTable;
                    }
                }
            }

            if (table != null)
            {
                var selection = editor.Model.Selection.SelectedCells as SelectedCellsCollection;
                if (selection != null)
                {
                    var result = new TableStyleInfo(editor, table, selection);
                    // A constructor that returned before assigning its collections leaves
                    // mTableCellRows null, and such a partly built object is discarded.
                    if(result.mTableCellRows != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds only the shape of a copy: the same table and id, rows with their visible index,
        /// header flag, span and span start, one column per source column, and cells with their
        /// column span and merge flags. Formatting values, the selection and the borders are left
        /// for ApplyOtherInfo, which Clone calls right afterwards; until then mSelectionStyle and
        /// mTableBorders stay unset.
        /// </summary>
        TableStyleInfo(TableStyleInfo other)
        {
            mTable = other.mTable;
            mId = other.mId;

            TableRowStyleInfo[] tableRows = new TableRowStyleInfo[other.mTableRows.Count];
            for (int i = 0; i < tableRows.Length; i++)
            {
                // The header flag is passed through from the source row. The reading constructor
                // sets it to true only for the first row.
                tableRows[i] = new TableRowStyleInfo(this, other.mTableRows[i].VisibleIndex, other.mTableRows[i].CanSetAsPageHeader);
                tableRows[i].RowSpan = other.mTableRows[i].RowSpan;
                tableRows[i].SpanStartRowIndex = other.mTableRows[i].SpanStartRowIndex;
            }
            mTableRows = new ReadOnlyCollection<TableRowStyleInfo>(tableRows);

            TableColumnStyleInfo[] tableColumns = new TableColumnStyleInfo[other.mTableColumns.Count];
            for (int i = 0; i < tableColumns.Length; i++)
            {
                tableColumns[i] = new TableColumnStyleInfo(this, i);
            }
            mTableColumns = new ReadOnlyCollection<TableColumnStyleInfo>(tableColumns);

            TableStyleInfoRow[] tableCells = new TableStyleInfoRow[other.mTableCellRows.Count];
            for (int i = 0; i < tableCells.Length; i++)
            {
                TableCellStyleInfo[] cells = new TableCellStyleInfo[other.mTableCellRows[i].CellCount];
                for (int j = 0; j < cells.Length; j++)
                {
                    cells[j] = new TableCellStyleInfo(this, other.mTableCellRows[i].GetCellByIndex(j).ColumnSpan, other.mTableCellRows[i].GetCellByIndex(j).IsMergedUp);
                    // Merge-down is derived from the following row while reading, so it is copied
                    // explicitly here instead of being recomputed.
                    cells[j].SetIsMergedDown(other.mTableCellRows[i].GetCellByIndex(j).IsMergedDown);
                }
                tableCells[i] = new TableStyleInfoRow(cells);
            }
            mTableCellRows = new ReadOnlyCollection<TableStyleInfoRow>(tableCells);
        }

        /// <summary>
        /// Reads the table-wide settings, page and grid widths, then walks every row and cell to
        /// build row, cell and column details. It also detects rows made only of vertically
        /// continued cells, derives the selection and finally loads the table borders. It returns
        /// early, with the collections unassigned, when a row or cell is not a native one. The
        /// selection step has to follow the assignment of the collections because setSelection
        /// reads mTableCellRows and mTableRows.
        /// </summary>
        TableStyleInfo(RichEditorPlus editor, NativeTable table, SelectedCellsCollection selection)
        {
            mTable = table;
            mId = Guid.NewGuid();

            // Table
            mAutoFit = (table.TableLayout == TableLayoutType.Autofit);

            // All table-wide lengths are kept in twips while this object lives, and ApplyToEditor
            // converts them back with TwipsToDocumentUnits.
            mDefaultLeftMargin = DocumentUtility.DocumentUnitsToTwips(table.LeftPadding);
            mDefaultRightMargin = DocumentUtility.DocumentUnitsToTwips(table.RightPadding);
            mDefaultTopMargin = DocumentUtility.DocumentUnitsToTwips(table.TopPadding);
            mDefaultBottomMargin = DocumentUtility.DocumentUnitsToTwips(table.BottomPadding);

            // Percent widths arrive in fiftieths of a percent, so dividing by 5000 stores them as
            // a fraction of the full width: 5000 becomes 1 and 2500 becomes 0.5. ApplyToEditor
            // multiplies by 5000 to restore them. All other width types are converted to twips.
            if (table.PreferredWidthType == WidthType.FiftiethsOfPercent)
            {
                mPreferredWidth = new TableWidth(table.PreferredWidthType, table.PreferredWidth / 5000);
            }
            else
            {
                mPreferredWidth = new TableWidth(table.PreferredWidthType, DocumentUtility.DocumentUnitsToTwips(table.PreferredWidth));
            }

            mLeftIndent = DocumentUtility.DocumentUnitsToTwips(table.Indent);
            // Only Center and Right are recognised; every other table alignment is read as Left.
            if (table.TableAlignment == DevExpress.XtraRichEdit.API.Native.TableRowAlignment.Center)
            {
                mHorizontalAlignment = TableHorizontalAlignment.Center;
            }
            else if (table.TableAlignment == DevExpress.XtraRichEdit.API.Native.TableRowAlignment.Right)
            {
                mHorizontalAlignment = TableHorizontalAlignment.Right;
            }
            else
            {
                mHorizontalAlignment = TableHorizontalAlignment.Left;
            }
            mCellSpacing = DocumentUtility.DocumentUnitsToTwips(table.TableCellSpacing);

            var section = editor.Document.GetSection(editor.Document.CaretPosition);
            // For a page flagged landscape, the page height is used as the horizontal extent. In
            // both cases the left and right section margins are subtracted, which gives the usable
            // width in twips.
            if (section.Page.Landscape)
            {
                mPageWidth = (DocumentUtility.DocumentUnitsToTwips(section.Page.Height) - DocumentUtility.DocumentUnitsToTwips(section.Margins.Left) - DocumentUtility.DocumentUnitsToTwips(section.Margins.Right));
            }
            else
            {
                mPageWidth = (DocumentUtility.DocumentUnitsToTwips(section.Page.Width) - DocumentUtility.DocumentUnitsToTwips(section.Margins.Left) - DocumentUtility.DocumentUnitsToTwips(section.Margins.Right));
            }
            mTableWidth = 0;
            var nTable = table as NativeTable;
            if (nTable != null)
            {
                // The grid is computed against the usable page width, converted back to document
                // units and rounded to a whole number. Its column widths are summed in document
                // units and converted to twips once at the end, so mTableWidth is the laid-out
                // width of the table.
                RtfTableWidthsCalculator worker = new RtfTableWidthsCalculator(editor.Model.ToDocumentLayoutUnitConverter);

                TableGridCalculator calculator = new TableGridCalculator(editor.Model, worker, int.MaxValue);
                TableGrid tableGrid = calculator.CalculateTableGrid(nTable.ModelTable, (int)Math.Round(DocumentUtility.TwipsToDocumentUnits(mPageWidth)));

                for (int i = 0; i < tableGrid.Columns.Count; i++)
                {
                    mTableWidth += tableGrid.Columns[i].Width;
                }
                mTableWidth = DocumentUtility.DocumentUnitsToTwips(mTableWidth);
            }

            // Find the header rows
            int numCellRows = 0;
            // numCellRows counts the rows that are not made only of continued cells and supplies
            // the next row's visible index. numCellColumns ends as the widest row's column count.
            // spanStartRowIndex holds the most recent row that started a new span.
            int numCellColumns = 0;
            TableRowStyleInfo[] tableRows = new TableRowStyleInfo[table.Rows.Count];
            TableStyleInfoRow[] tableCells = new TableStyleInfoRow[table.Rows.Count];
            int spanStartRowIndex = -1;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                bool allMerged = true;
                // The visible index is taken before this row is counted, so a row of continued
                // cells gets the same visible index as the real row before it. Only the first row
                // is offered as a page-header candidate.
                TableRowStyleInfo row = new TableRowStyleInfo(this, numCellRows, i == 0);
                tableRows[i] = row;

                NativeTableRow nRow = table.Rows[i] as NativeTableRow;
                if (nRow == null)
                {
                    // A row that is not a native one stops construction before any collection is
                    // assigned, and CreateFromSelection then returns null.
                    return;
                }

                // Page breaking is stored as the inverse of the model's CantSplit flag, and
                // ApplyToEditor inverts it back.
                row.EnablePageBreak = !nRow.ModelRow.CantSplit;
                row.IsPageHeader = nRow.ModelRow.Header;
                row.Height = new TableHeight(nRow.HeightType, DocumentUtility.DocumentUnitsToTwips(nRow.Height));

                TableCellStyleInfo[] cells = new TableCellStyleInfo[nRow.Cells.Count];
                int columns = 0;
                for (int j = 0; j < nRow.Cells.Count; j++)
                {
                    NativeTableCell cell = nRow.Cells[j] as NativeTableCell;
                    if (cell == null)
                    {
                        return;
                    }

                    // Find any rows with just empty cells as these are "virtual rows" in word
                    if (cell.ModelCell.VerticalMerging != DevExpress.XtraRichEdit.Model.MergingState.Continue)
                    {
                        // A single cell that does not continue a vertical merge makes the whole
                        // row a real one.
                        allMerged = false;
                    }

                    // A cell counts as merged up when it continues the merge of the cell above it.
                    // columns accumulates the row's width in grid columns; for example, spans of
                    // 2, 1 and 1 give 4.
                    TableCellStyleInfo cellInfo = new TableCellStyleInfo(this, cell.ModelCell.ColumnSpan, cell.ModelCell.VerticalMerging == DevExpress.XtraRichEdit.Model.MergingState.Continue);
                    cells[j] = cellInfo;
                    columns += cell.ModelCell.ColumnSpan;

                    // Table/Cell/Width
                    if (cell.PreferredWidthType == WidthType.FiftiethsOfPercent)
                    {
                        cellInfo.PreferredWidth = new TableWidth(cell.PreferredWidthType, cell.PreferredWidth / 5000);
                    }
                    else
                    {
                        cellInfo.PreferredWidth = new TableWidth(cell.PreferredWidthType, DocumentUtility.DocumentUnitsToTwips(cell.PreferredWidth));
                    }

                    // Table/Cell/Shading
                    if (cell.BackgroundColor.IsEmpty || cell.BackgroundColor == System.Drawing.Color.Transparent)
                    {
                        // An empty or transparent cell color is stored as the default fill color,
                        // so the UI shows one value for no shading. ApplyToEditor maps that value
                        // back to Transparent.
                        cellInfo.BackgroundColor = CharacterStyleInfo.DefaultTableFillColorInfo;
                    }
                    else
                    {
                        cellInfo.BackgroundColor = cell.BackgroundColor.ToColorInfo();
                    }

                    // Table/Cell/Borders/Left
                    cellInfo.LeftBorderStyle = cell.Borders.Left.LineStyle;
                    // A border styled None or Nil is stored with an empty ColorInfo and size 0;
                    // any other style keeps its color and its thickness, converted from points to
                    // twips. The top, right and bottom sides below, and the table borders later
                    // on, follow the same rule.
                    if (cellInfo.LeftBorderStyle != TableBorderLineStyle.None && cellInfo.LeftBorderStyle != TableBorderLineStyle.Nil)
                    {
                        cellInfo.LeftBorderColor = cell.Borders.Left.LineColor.ToColorInfo();
                        cellInfo.LeftBorderSize = DocumentUtility.PointsToTwips(cell.Borders.Left.LineThickness);
                    }
                    else
                    {
                        cellInfo.LeftBorderColor = new ColorInfo();
                        cellInfo.LeftBorderSize = 0;
                    }

                    // Table/Cell/Borders/Top
                    cellInfo.TopBorderStyle = cell.Borders.Top.LineStyle;
                    if (cellInfo.TopBorderStyle != TableBorderLineStyle.None && cellInfo.TopBorderStyle != TableBorderLineStyle.Nil)
                    {
                        cellInfo.TopBorderColor = cell.Borders.Top.LineColor.ToColorInfo();
                        cellInfo.TopBorderSize = DocumentUtility.PointsToTwips(cell.Borders.Top.LineThickness);
                    }
                    else
                    {
                        cellInfo.TopBorderColor = new ColorInfo();
                        cellInfo.TopBorderSize = 0;
                    }

                    // Table/Cell/Borders/Right
                    cellInfo.RightBorderStyle = cell.Borders.Right.LineStyle;
                    if (cellInfo.RightBorderStyle != TableBorderLineStyle.None && cellInfo.RightBorderStyle != TableBorderLineStyle.Nil)
                    {
                        cellInfo.RightBorderColor = cell.Borders.Right.LineColor.ToColorInfo();
                        cellInfo.RightBorderSize = DocumentUtility.PointsToTwips(cell.Borders.Right.LineThickness);
                    }
                    else
                    {
                        cellInfo.RightBorderColor = new ColorInfo();
                        cellInfo.RightBorderSize = 0;
                    }

                    // Table/Cell/Borders/Bottom
                    cellInfo.BottomBorderStyle = cell.Borders.Bottom.LineStyle;
                    if (cellInfo.BottomBorderStyle != TableBorderLineStyle.None && cellInfo.BottomBorderStyle != TableBorderLineStyle.Nil)
                    {
                        cellInfo.BottomBorderColor = cell.Borders.Bottom.LineColor.ToColorInfo();
                        cellInfo.BottomBorderSize = DocumentUtility.PointsToTwips(cell.Borders.Bottom.LineThickness);
                    }
                    else
                    {
                        cellInfo.BottomBorderColor = new ColorInfo();
                        cellInfo.BottomBorderSize = 0;
                    }

                    // Table/Cell/Options
                    if (cell.ModelCell.Properties.UseLeftMargin)
                    {
                        // A margin is read only when the cell sets its own. Otherwise the cell's
                        // margin is left untouched, and the DefaultLeftMargin family of setters
                        // notifies such cells when the table default changes.
                        cellInfo.LeftMargin = DocumentUtility.PointsToTwips(cell.LeftPadding);
                    }
                    if (cell.ModelCell.Properties.UseTopMargin)
                    {
                        cellInfo.TopMargin = DocumentUtility.PointsToTwips(cell.TopPadding);
                    }
                    if (cell.ModelCell.Properties.UseRightMargin)
                    {
                        cellInfo.RightMargin = DocumentUtility.PointsToTwips(cell.RightPadding);
                    }
                    if (cell.ModelCell.Properties.UseBottomMargin)
                    {
                        cellInfo.BottomMargin = DocumentUtility.PointsToTwips(cell.BottomPadding);
                    }
                    cellInfo.WrapText = cell.WordWrap;
                    cellInfo.FitText = cell.ModelCell.FitText;
                    // Top and Bottom map directly, and every other vertical alignment is read as
                    // Center.
                    if (cell.VerticalAlignment == DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment.Top)
                    {
                        cellInfo.VerticalAlignment = TableCellVerticalAlignment.Top;
                    }
                    else if (cell.VerticalAlignment == DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment.Bottom)
                    {
                        cellInfo.VerticalAlignment = TableCellVerticalAlignment.Bottom;
                    }
                    else
                    {
                        cellInfo.VerticalAlignment = TableCellVerticalAlignment.Center;
                    }
                }

                numCellColumns = Math.Max(numCellColumns, columns);

                // Determine Span according to what Word does
                tableCells[i] = new TableStyleInfoRow(cells);
                // A row whose cells all continue a merge increases the RowSpan of every row from
                // the current span start up to the previous row and keeps the same span start.
                // Trace rows A, B, C, D where B and C are all continued: at B, A grows by one; at
                // C, B and A each grow by one; at D a new span starts. A ends two above its
                // starting value and B one above, and A, B and C share span start 0.
                if (i > 0)
                {
                    if (allMerged)
                    {
                        for (int j = i - 1; j >= spanStartRowIndex; j--)
                        {
                            tableRows[j].RowSpan++;
                        }
                    }
                    else
                    {
                        spanStartRowIndex = i;
                    }

                    // For every column of the previous row, if this row's cell at that column
                    // continues a merge, the previous row's cell at that column is marked as
                    // merged down. Columns beyond this row's width are skipped.
                    for (int j = 0; j < (tableCells[i - 1]).ColumnCount; j++)
                    {
                        if (j < (tableCells[i]).ColumnCount && tableCells[i].GetCellByColumn(j).IsMergedUp)
                        {
                            tableCells[i - 1].GetCellByColumn(j).SetIsMergedDown(true);
                        }
                    }
                }
                else
                {
                    // The first row always starts a span, even when all of its cells continue a
                    // merge.
                    spanStartRowIndex = 0;
                }
                tableRows[i].SpanStartRowIndex = spanStartRowIndex;
                // Only real rows advance the visible index used by later rows.
                if (!allMerged)
                {
                    numCellRows++;
                }
            }

            // Columns are indexed by grid column, from 0 to the widest row's width minus 1.
            TableColumnStyleInfo[] tableColumns = new TableColumnStyleInfo[numCellColumns];
            for (int i = 0; i < tableColumns.Length; i++)
            {
                tableColumns[i] = new TableColumnStyleInfo(this, i);
            }

            mTableRows = new ReadOnlyCollection<TableRowStyleInfo>(tableRows);
            mTableColumns = new ReadOnlyCollection<TableColumnStyleInfo>(tableColumns);
            mTableCellRows = new ReadOnlyCollection<TableStyleInfoRow>(tableCells);

            // Selection
            setSelection(selection);

            // When the selection covers the whole table in both directions, the borders and
            // background are marked to apply to the whole table.
            if (mIsFullVerticalSelection && mIsFullHorizontalSelection)
            {
                mApplyBackgroundColorToTable = mApplyBordersToTable = true;
            }

            mTableBorders = new TableBordersInfo(this);
            // BackgroundColor
            if (table.TableBackgroundColor.IsEmpty || table.TableBackgroundColor == System.Drawing.Color.Transparent)
            {
                // The table background follows the same empty-or-transparent rule as the cell
                // backgrounds.
                mTableBorders.BackgroundColor = CharacterStyleInfo.DefaultTableFillColorInfo;
            }
            else
            {
                mTableBorders.BackgroundColor = table.TableBackgroundColor.ToColorInfo();
            }

            // LeftBorder
            mTableBorders.LeftBorderStyle = table.Borders.Left.LineStyle;
            if ((mTableBorders.LeftBorderStyle != TableBorderLineStyle.None && mTableBorders.LeftBorderStyle != TableBorderLineStyle.Nil))
            {
                mTableBorders.LeftBorderColor = table.Borders.Left.LineColor.ToColorInfo();
                mTableBorders.LeftBorderSize = DocumentUtility.PointsToTwips(table.Borders.Left.LineThickness);
            }
            else
            {
                mTableBorders.LeftBorderColor = new ColorInfo();
                mTableBorders.LeftBorderSize = 0;
            }

            // TopBorder
            mTableBorders.TopBorderStyle = table.Borders.Top.LineStyle;
            if (mTableBorders.TopBorderStyle != TableBorderLineStyle.None && mTableBorders.TopBorderStyle != TableBorderLineStyle.Nil)
            {
                mTableBorders.TopBorderColor = table.Borders.Top.LineColor.ToColorInfo();
                mTableBorders.TopBorderSize = DocumentUtility.PointsToTwips(table.Borders.Top.LineThickness);
            }
            else
            {
                mTableBorders.TopBorderColor = new ColorInfo();
                mTableBorders.TopBorderSize = 0;
            }

            // RightBorder
            mTableBorders.RightBorderStyle = table.Borders.Right.LineStyle;
            if (mTableBorders.RightBorderStyle != TableBorderLineStyle.None && mTableBorders.RightBorderStyle != TableBorderLineStyle.Nil)
            {
                mTableBorders.RightBorderColor = table.Borders.Right.LineColor.ToColorInfo();
                mTableBorders.RightBorderSize = DocumentUtility.PointsToTwips(table.Borders.Right.LineThickness);
            }
            else
            {
                mTableBorders.RightBorderColor = new ColorInfo();
                mTableBorders.RightBorderSize = 0;
            }

            // BottomBorder
            mTableBorders.BottomBorderStyle = table.Borders.Bottom.LineStyle;
            if (mTableBorders.BottomBorderStyle != TableBorderLineStyle.None && mTableBorders.BottomBorderStyle != TableBorderLineStyle.Nil)
            {
                mTableBorders.BottomBorderColor = table.Borders.Bottom.LineColor.ToColorInfo();
                mTableBorders.BottomBorderSize = DocumentUtility.PointsToTwips(table.Borders.Bottom.LineThickness);
            }
            else
            {
                mTableBorders.BottomBorderColor = new ColorInfo();
                mTableBorders.BottomBorderSize = 0;
            }

            // InnerBorderHorizontal
            mTableBorders.InnerHorizontalBorderStyle = table.Borders.InsideHorizontalBorder.LineStyle;
            if (mTableBorders.InnerHorizontalBorderStyle != TableBorderLineStyle.None && mTableBorders.InnerHorizontalBorderStyle != TableBorderLineStyle.Nil)
            {
                mTableBorders.InnerHorizontalBorderColor = table.Borders.InsideHorizontalBorder.LineColor.ToColorInfo();
                mTableBorders.InnerHorizontalBorderSize = DocumentUtility.PointsToTwips(table.Borders.InsideHorizontalBorder.LineThickness);
            }
            else
            {
                mTableBorders.InnerHorizontalBorderColor = new ColorInfo();
                mTableBorders.InnerHorizontalBorderSize = 0;
            }

            // InnerBorderVertical
            mTableBorders.InnerVerticalBorderStyle = table.Borders.InsideVerticalBorder.LineStyle;
            if (mTableBorders.InnerVerticalBorderStyle != TableBorderLineStyle.None && mTableBorders.InnerVerticalBorderStyle != TableBorderLineStyle.Nil)
            {
                mTableBorders.InnerVerticalBorderColor = table.Borders.InsideVerticalBorder.LineColor.ToColorInfo();
                mTableBorders.InnerVerticalBorderSize = DocumentUtility.PointsToTwips(table.Borders.InsideVerticalBorder.LineThickness);
            }
            else
            {
                mTableBorders.InnerVerticalBorderColor = new ColorInfo();
                mTableBorders.InnerVerticalBorderSize = 0;
            }

            // MarkActive is called only after every table border value has been loaded, both here
            // and in ApplyOtherInfo.
            mTableBorders.MarkActive();
        }

        /// <summary>
        /// Builds the structure with the copy constructor and then copies every value with
        /// ApplyOtherInfo. The result shares both the id and the document table reference, so it
        /// can later be applied back to this object or written to the document.
        /// </summary>
        public TableStyleInfo Clone()
        {
            TableStyleInfo result = new TableStyleInfo(this);
            result.ApplyOtherInfo(this);
            return result;
        }

        /// <summary>
        /// Copies all values from a clone of this object into this object. Counts are taken from
        /// this object and used to index into the other one, which works because both share the
        /// shape built by the copy constructor. Throws when the ids differ or while the selection
        /// is suspended. The selection and the borders are rebuilt as new objects bound to this
        /// instance rather than taken over from the other.
        /// </summary>
        public void ApplyOtherInfo(TableStyleInfo other)
        {
            if (other.mId != mId)
            {
                throw new InvalidOperationException("Only a clone can be applied.");
            }

            if (mSelectionSuspendLevel > 0)
            {
                throw new InvalidOperationException("An operation is currently in progress.");
            }

            mApplyBordersToTable = other.mApplyBordersToTable;
            mApplyBackgroundColorToTable = other.mApplyBackgroundColorToTable;

            mIsFullHorizontalSelection = other.mIsFullHorizontalSelection;
            mIsFullVerticalSelection = other.mIsFullVerticalSelection;

            mDefaultLeftMargin = other.mDefaultLeftMargin;
            mDefaultRightMargin = other.mDefaultRightMargin;
            mDefaultTopMargin = other.mDefaultTopMargin;
            mDefaultBottomMargin = other.mDefaultBottomMargin;
            mCellSpacing = other.mCellSpacing;
            mAutoFit = other.mAutoFit;
            mPreferredWidth = other.mPreferredWidth;
            mLeftIndent = other.mLeftIndent;
            mHorizontalAlignment = other.mHorizontalAlignment;
            mPageWidth = other.mPageWidth;
            mTableWidth = other.mTableWidth;

            for (int i = 0; i < mTableRows.Count; i++)
            {
                mTableRows[i].ApplyOtherRow(other.mTableRows[i]);
            }

            for (int i = 0; i < mTableCellRows.Count; i++)
            {
                for (int j = 0; j < mTableCellRows[i].CellCount; j++)
                {
                    mTableCellRows[i].GetCellByIndex(j).ApplyOtherCell(other.mTableCellRows[i].GetCellByIndex(j));
                }
            }

            List<TableStyleSelectionRowInfo> rows = new List<TableStyleSelectionRowInfo>(other.mSelectionStyle.Rows.Length);
            for (int i = 0; i < other.mSelectionStyle.Rows.Length; i++)
            {
                // Each selected row is rebuilt from its column and cell ranges, and the new
                // selection is bound to this instance with the same first row.
                rows.Add(new TableStyleSelectionRowInfo(other.mSelectionStyle.Rows[i].FirstColumnIndex, other.mSelectionStyle.Rows[i].ColumnCount, other.mSelectionStyle.Rows[i].FirstCellIndex, other.mSelectionStyle.Rows[i].CellCount));
            }
            mSelectionStyle = new TableSelectionStyleInfo(this, other.mSelectionStyle.FirstRowIndex, rows);

            mTableBorders = new TableBordersInfo(this);
            mTableBorders.BackgroundColor = other.mTableBorders.BackgroundColor;
            mTableBorders.LeftBorderStyle = other.mTableBorders.LeftBorderStyle;
            mTableBorders.LeftBorderSize = other.mTableBorders.LeftBorderSize;
            mTableBorders.LeftBorderColor = other.mTableBorders.LeftBorderColor;
            mTableBorders.TopBorderStyle = other.mTableBorders.TopBorderStyle;
            mTableBorders.TopBorderSize = other.mTableBorders.TopBorderSize;
            mTableBorders.TopBorderColor = other.mTableBorders.TopBorderColor;
            mTableBorders.RightBorderStyle = other.mTableBorders.RightBorderStyle;
            mTableBorders.RightBorderSize = other.mTableBorders.RightBorderSize;
            mTableBorders.RightBorderColor = other.mTableBorders.RightBorderColor;
            mTableBorders.BottomBorderStyle = other.mTableBorders.BottomBorderStyle;
            mTableBorders.BottomBorderSize = other.mTableBorders.BottomBorderSize;
            mTableBorders.BottomBorderColor = other.mTableBorders.BottomBorderColor;
            mTableBorders.InnerHorizontalBorderStyle = other.mTableBorders.InnerHorizontalBorderStyle;
            mTableBorders.InnerHorizontalBorderSize = other.mTableBorders.InnerHorizontalBorderSize;
            mTableBorders.InnerHorizontalBorderColor = other.mTableBorders.InnerHorizontalBorderColor;
            mTableBorders.InnerVerticalBorderStyle = other.mTableBorders.InnerVerticalBorderStyle;
            mTableBorders.InnerVerticalBorderSize = other.mTableBorders.InnerVerticalBorderSize;
            mTableBorders.InnerVerticalBorderColor = other.mTableBorders.InnerVerticalBorderColor;

            mTableBorders.MarkActive();

            // An empty property name is passed because nearly every property may have changed; by
            // the INotifyPropertyChanged convention this tells listeners to refresh all of them.
            OnPropertyChanged(String.Empty);
        }

        /// <summary>
        /// Writes the snapshot back into the document table: table-wide settings first, then
        /// per-row and per-cell settings, then the table background and borders. Every value is
        /// compared with the document first and written only when it differs, so unchanged
        /// properties cause no model edits. Rows and cells are matched by index and skipped when
        /// the snapshot has fewer of them or when a row or cell is not a native one.
        /// </summary>
        public void ApplyToEditor()
        {
            // Table
            if (mAutoFit)
            {
                // Only Autofit and Fixed are ever written: true maps to Autofit and false to
                // Fixed.
                if (mTable.TableLayout != TableLayoutType.Autofit)
                {
                    mTable.TableLayout = TableLayoutType.Autofit;
                }
            }
            else if (mTable.TableLayout != DevExpress.XtraRichEdit.API.Native.TableLayoutType.Fixed)
            {
                mTable.TableLayout = DevExpress.XtraRichEdit.API.Native.TableLayoutType.Fixed;
            }

            // Margins and the other table lengths are converted from twips to document units for
            // both the comparison and the write.
            if (mTable.LeftPadding != DocumentUtility.TwipsToDocumentUnits(mDefaultLeftMargin))
            {
                mTable.LeftPadding = DocumentUtility.TwipsToDocumentUnits(mDefaultLeftMargin);
            }
            if (mTable.RightPadding != DocumentUtility.TwipsToDocumentUnits(mDefaultRightMargin))
            {
                mTable.RightPadding = DocumentUtility.TwipsToDocumentUnits(mDefaultRightMargin);
            }
            if (mTable.TopPadding != DocumentUtility.TwipsToDocumentUnits(mDefaultTopMargin))
            {
                mTable.TopPadding = DocumentUtility.TwipsToDocumentUnits(mDefaultTopMargin);
            }
            if (mTable.BottomPadding != DocumentUtility.TwipsToDocumentUnits(mDefaultBottomMargin))
            {
                mTable.BottomPadding = DocumentUtility.TwipsToDocumentUnits(mDefaultBottomMargin);
            }

            float prefferedWidth;
            // Percent widths are scaled back by 5000, so a stored 0.5 becomes 2500 fiftieths of a
            // percent. The width is rewritten when either its type or its amount differs.
            if (mPreferredWidth.Type == WidthType.FiftiethsOfPercent)
            {
                prefferedWidth = mPreferredWidth.Amount * 5000;
            }
            else
            {
                prefferedWidth = DocumentUtility.TwipsToDocumentUnits(mPreferredWidth.Amount);
            }
            if (mPreferredWidth.Type != mTable.PreferredWidthType || prefferedWidth != mTable.PreferredWidth)
            {
                mTable.SetPreferredWidth(prefferedWidth, mPreferredWidth.Type);
            }

            if (mTable.Indent != DocumentUtility.TwipsToDocumentUnits(mLeftIndent))
            {
                mTable.Indent = DocumentUtility.TwipsToDocumentUnits(mLeftIndent);
            }

            // Left is written for any alignment other than Center and Right, which matches the
            // reading side.
            TableRowAlignment rowAlignment;
            if (mHorizontalAlignment == TableHorizontalAlignment.Center)
            {
                rowAlignment = TableRowAlignment.Center;
            }
            else if (mHorizontalAlignment == TableHorizontalAlignment.Right)
            {
                rowAlignment = TableRowAlignment.Right;
            }
            else
            {
                rowAlignment = TableRowAlignment.Left;
            }
            if (mTable.TableAlignment != rowAlignment)
            {
                mTable.TableAlignment = rowAlignment;
            }

            if (mTable.TableCellSpacing != DocumentUtility.TwipsToDocumentUnits(mCellSpacing))
            {
                mTable.TableCellSpacing = DocumentUtility.TwipsToDocumentUnits(mCellSpacing);
            }

            // Cells
            for (int i = 0; i < mTable.Rows.Count; i++)
            {
                NativeTableRow row = mTable.Rows[i] as NativeTableRow;
                if (row != null)
                {
                    // Table row style info
                    if (i < mTableRows.Count)
                    {
                        // Row settings are written only for rows the snapshot knows about.
                        var rowStyleInfo = mTableRows[i];

                        // Table/Size
                        if (row.ModelRow.CantSplit == rowStyleInfo.EnablePageBreak)
                        {
                            // Because CantSplit holds the inverse of EnablePageBreak, the two
                            // being equal means they disagree. For example, page breaks enabled
                            // while CantSplit is true leads to CantSplit being rewritten as false.
                            row.ModelRow.CantSplit = !rowStyleInfo.EnablePageBreak;
                        }
                        if (row.ModelRow.Header != rowStyleInfo.IsPageHeader)
                        {
                            row.ModelRow.Header = rowStyleInfo.IsPageHeader;
                        }
                        // The height type and the height amount are written together whenever
                        // either one differs.
                        if (row.HeightType != rowStyleInfo.Height.Type || row.Height != DocumentUtility.TwipsToDocumentUnits(rowStyleInfo.Height.Amount))
                        {
                            row.HeightType = rowStyleInfo.Height.Type;
                            row.Height = DocumentUtility.TwipsToDocumentUnits(rowStyleInfo.Height.Amount);
                        }
                    }
                    if (i < mTableCellRows.Count)
                    {
                        TableStyleInfoRow cells = mTableCellRows[i];

                        for (int j = 0; j < row.Cells.Count; j++)
                        {
                            NativeTableCell cell = row.Cells[j] as NativeTableCell;
                            // Cells beyond the snapshot's cell count for this row are left
                            // unchanged.
                            if (cell != null && j < cells.CellCount)
                            {
                                TableCellStyleInfo cellInfo = cells.GetCellByIndex(j);

                                // Table/Cell/Size 
                                float preferredWidth;
                                // The same percent scaling as for the table applies: a stored 0.25
                                // is written as 1250 fiftieths of a percent, and other types go
                                // from twips to document units.
                                if (cellInfo.PreferredWidth.Type == WidthType.FiftiethsOfPercent)
                                {
                                    preferredWidth = cellInfo.PreferredWidth.Amount * 5000;
                                }
                                else
                                {
                                    preferredWidth = DocumentUtility.TwipsToDocumentUnits(cellInfo.PreferredWidth.Amount);
                                }

                                if (cell.PreferredWidthType != cellInfo.PreferredWidth.Type || cell.PreferredWidth != preferredWidth)
                                {
                                    cell.PreferredWidthType = cellInfo.PreferredWidth.Type;
                                    cell.PreferredWidth = preferredWidth;
                                }

                                // A null cell color falls back to the table background. In that
                                // branch the cell's UseBackgroundColor flag is cleared after the
                                // write.
                                if (cellInfo.BackgroundColor != null)
                                {
                                    System.Drawing.Color value;
                                    // The default fill color stands for no shading and is written
                                    // as Transparent.
                                    if (cellInfo.BackgroundColor.Value == CharacterStyleInfo.DefaultTableFillColorInfo)
                                    {
                                        value = System.Drawing.Color.Transparent;
                                    }
                                    else
                                    {
                                        value = DocumentUtility.ToDrawingColor(cellInfo.BackgroundColor.Value);
                                    }
                                    if (cell.BackgroundColor != value)
                                    {
                                        cell.BackgroundColor = value;
                                    }
                                }
                                else
                                {
                                    System.Drawing.Color value;
                                    if (mTableBorders.BackgroundColor.Value == CharacterStyleInfo.DefaultTableFillColorInfo)
                                    {
                                        value = System.Drawing.Color.Transparent;
                                    }
                                    else
                                    {
                                        value = DocumentUtility.ToDrawingColor(mTableBorders.BackgroundColor.Value);
                                    }
                                    if (cell.BackgroundColor != value)
                                    {
                                        cell.BackgroundColor = value;
                                    }
                                    cell.ModelCell.Properties.Info.UseBackgroundColor = false;
                                }

                                // Table/Cell/Borders/Left
                                if (cellInfo.LeftBorderColor != null && cellInfo.LeftBorderSize != null && cellInfo.LeftBorderStyle != null)
                                {
                                    // A side is written only when its color, size and style are
                                    // all known, and each of these parts is still compared and
                                    // written separately. Otherwise the cell is handed to the
                                    // matching reset helper, together with flags for first row,
                                    // last row, first cell and last cell.
                                    if (cell.Borders.Left.LineColor.ToColorInfo() != cellInfo.LeftBorderColor.Value)
                                    {
                                        cell.Borders.Left.LineColor = cellInfo.LeftBorderColor.Value.ToDrawingColor();
                                    }
                                    if (cell.Borders.Left.LineStyle != cellInfo.LeftBorderStyle.Value)
                                    {
                                        cell.Borders.Left.LineStyle = cellInfo.LeftBorderStyle.Value;
                                    }
                                    if (cell.Borders.Left.LineThickness != DocumentUtility.TwipsToPoints(cellInfo.LeftBorderSize.Value))
                                    {
                                        cell.Borders.Left.LineThickness = DocumentUtility.TwipsToPoints(cellInfo.LeftBorderSize.Value);
                                    }
                                }
                                else
                                {
                                    resetLeftCellBorder(cell, i == 0, i == mTableCellRows.Count - 1, j == 0, j == row.Cells.Count - 1);
                                }

                                // Table/Cell/Borders/Top
                                if (cellInfo.TopBorderColor != null && cellInfo.TopBorderSize != null && cellInfo.TopBorderStyle != null)
                                {
                                    if (cell.Borders.Top.LineColor.ToColorInfo() != cellInfo.TopBorderColor.Value)
                                    {
                                        cell.Borders.Top.LineColor = cellInfo.TopBorderColor.Value.ToDrawingColor();
                                    }
                                    if (cell.Borders.Top.LineStyle != cellInfo.TopBorderStyle.Value)
                                    {
                                        cell.Borders.Top.LineStyle = cellInfo.TopBorderStyle.Value;
                                    }
                                    if (cell.Borders.Top.LineThickness != DocumentUtility.TwipsToPoints(cellInfo.TopBorderSize.Value))
                                    {
                                        cell.Borders.Top.LineThickness = DocumentUtility.TwipsToPoints(cellInfo.TopBorderSize.Value);
                                    }
                                }
                                else
                                {
                                    resetTopCellBorder(cell, i == 0, i == mTableCellRows.Count - 1, j == 0, j == row.Cells.Count - 1);
                                }

                                // Table/Cell/Borders/Right
                                if (cellInfo.RightBorderColor != null && cellInfo.RightBorderSize != null && cellInfo.RightBorderStyle != null)
                                {
                                    if (cell.Borders.Right.LineColor.ToColorInfo() != cellInfo.RightBorderColor.Value)
                                    {
                                        cell.Borders.Right.LineColor = cellInfo.RightBorderColor.Value.ToDrawingColor();
                                    }
                                    if (cell.Borders.Right.LineStyle != cellInfo.RightBorderStyle.Value)
                                    {
                                        cell.Borders.Right.LineStyle = cellInfo.RightBorderStyle.Value;
                                    }
                                    if (cell.Borders.Right.LineThickness != DocumentUtility.TwipsToPoints(cellInfo.RightBorderSize.Value))
                                    {
                                        cell.Borders.Right.LineThickness = DocumentUtility.TwipsToPoints(cellInfo.RightBorderSize.Value);
                                    }
                                }
                                else
                                {
                                    resetRightCellBorder(cell, i == 0, i == mTableCellRows.Count - 1, j == 0, j == row.Cells.Count - 1);
                                }

                                // Table/Cell/Borders/Bottom
                                if (cellInfo.BottomBorderColor != null && cellInfo.BottomBorderSize != null && cellInfo.BottomBorderStyle != null)
                                {
                                    if (cell.Borders.Bottom.LineColor.ToColorInfo() != cellInfo.BottomBorderColor.Value)
                                    {
                                        cell.Borders.Bottom.LineColor = cellInfo.BottomBorderColor.Value.ToDrawingColor();
                                    }
                                    if (cell.Borders.Bottom.LineStyle != cellInfo.BottomBorderStyle.Value)
                                    {
                                        cell.Borders.Bottom.LineStyle = cellInfo.BottomBorderStyle.Value;
                                    }
                                    if (cell.Borders.Bottom.LineThickness != DocumentUtility.TwipsToPoints(cellInfo.BottomBorderSize.Value))
                                    {
                                        cell.Borders.Bottom.LineThickness = DocumentUtility.TwipsToPoints(cellInfo.BottomBorderSize.Value);
                                    }
                                }
                                else
                                {
                                    resetBottomCellBorder(cell, i == 0, i == mTableCellRows.Count - 1, j == 0, j == row.Cells.Count - 1);
                                }

                                // Table/Cell/Options
                                if (cell.ModelCell.Properties.UseLeftMargin != cellInfo.HasLeftMargin)
                                {
                                    // When the document and the snapshot disagree on whether the
                                    // cell has its own margin, the padding is written from
                                    // LeftMargin and the flag is updated. When they agree and the
                                    // cell has its own margin, only a padding that differs is
                                    // written. The top, right and bottom margins follow the same
                                    // two-step rule.
                                    cell.LeftPadding = DocumentUtility.TwipsToPoints(cellInfo.LeftMargin);
                                    cell.ModelCell.Properties.Info.UseLeftMargin = cellInfo.HasLeftMargin;
                                }
                                else if (cellInfo.HasLeftMargin && cell.LeftPadding != DocumentUtility.TwipsToPoints(cellInfo.LeftMargin))
                                {
                                    cell.LeftPadding = DocumentUtility.TwipsToPoints(cellInfo.LeftMargin);
                                }
                                if (cell.ModelCell.Properties.UseTopMargin != cellInfo.HasTopMargin)
                                {
                                    cell.TopPadding = DocumentUtility.TwipsToPoints(cellInfo.TopMargin);
                                    cell.ModelCell.Properties.Info.UseTopMargin = cellInfo.HasTopMargin;
                                }
                                else if (cellInfo.HasTopMargin && cell.TopPadding != DocumentUtility.TwipsToPoints(cellInfo.TopMargin))
                                {
                                    cell.TopPadding = DocumentUtility.TwipsToPoints(cellInfo.TopMargin);
                                }
                                if (cell.ModelCell.Properties.UseRightMargin != cellInfo.HasRightMargin)
                                {
                                    cell.RightPadding = DocumentUtility.TwipsToPoints(cellInfo.RightMargin);
                                    cell.ModelCell.Properties.Info.UseRightMargin = cellInfo.HasRightMargin;
                                }
                                else if (cellInfo.HasRightMargin && cell.RightPadding != DocumentUtility.TwipsToPoints(cellInfo.RightMargin))
                                {
                                    cell.RightPadding = DocumentUtility.TwipsToPoints(cellInfo.RightMargin);
                                }
                                if (cell.ModelCell.Properties.UseBottomMargin != cellInfo.HasBottomMargin)
                                {
                                    cell.BottomPadding = DocumentUtility.TwipsToPoints(cellInfo.BottomMargin);
                                    cell.ModelCell.Properties.Info.UseBottomMargin = cellInfo.HasBottomMargin;
                                }
                                else if (cellInfo.HasBottomMargin && cell.BottomPadding != DocumentUtility.TwipsToPoints(cellInfo.BottomMargin))
                                {
                                    cell.BottomPadding = DocumentUtility.TwipsToPoints(cellInfo.BottomMargin);
                                }
                                if (cell.WordWrap != cellInfo.WrapText)
                                {
                                    cell.WordWrap = cellInfo.WrapText;
                                }
                                if (cell.ModelCell.FitText != cellInfo.FitText)
                                {
                                    cell.ModelCell.FitText = cellInfo.FitText;
                                }
                                DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment verticalAlignment;
                                // Vertical alignment uses the same three-way mapping as reading,
                                // with Center for anything other than Top and Bottom.
                                if (cellInfo.VerticalAlignment == TableCellVerticalAlignment.Top)
                                {
                                    verticalAlignment = DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment.Top;
                                }
                                else if (cellInfo.VerticalAlignment == TableCellVerticalAlignment.Bottom)
                                {
                                    verticalAlignment = DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment.Bottom;
                                }
                                else
                                {
                                    verticalAlignment = DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment.Center;
                                }
                                if (cell.VerticalAlignment != verticalAlignment)
                                {
                                    cell.VerticalAlignment = verticalAlignment;
                                }
                            }
                        }
                    }
                }
            }

            // The table background is written only when it is known, and the default fill color
            // again maps to Transparent.
            if (mTableBorders.BackgroundColor != null)
            {
                System.Drawing.Color value;
                if (mTableBorders.BackgroundColor.Value == CharacterStyleInfo.DefaultTableFillColorInfo)
                {
                    value = System.Drawing.Color.Transparent;
                }
                else
                {
                    value = DocumentUtility.ToDrawingColor(mTableBorders.BackgroundColor.Value);
                }
                if (mTable.TableBackgroundColor != value)
                {
                    mTable.TableBackgroundColor = value;
                }
            }

            // Each table border component is written on its own, and only when the snapshot holds
            // a value for it that differs from the document. A component with no value leaves the
            // document's value in place.
            if (mTableBorders.LeftBorderColor != null && mTable.Borders.Left.LineColor.ToColorInfo() != mTableBorders.LeftBorderColor.Value)
            {
                mTable.Borders.Left.LineColor = mTableBorders.LeftBorderColor.Value.ToDrawingColor();
            }
            if (mTableBorders.LeftBorderStyle != null && mTable.Borders.Left.LineStyle != mTableBorders.LeftBorderStyle.Value)
            {
                mTable.Borders.Left.LineStyle = mTableBorders.LeftBorderStyle.Value;
            }
            if (mTableBorders.LeftBorderSize != null && mTable.Borders.Left.LineThickness != DocumentUtility.TwipsToPoints(mTableBorders.LeftBorderSize.Value))
            {
                mTable.Borders.Left.LineThickness = DocumentUtility.TwipsToPoints(mTableBorders.LeftBorderSize.Value);
            }

            if (mTableBorders.TopBorderColor != null && mTable.Borders.Top.LineColor.ToColorInfo() != mTableBorders.TopBorderColor.Value)
            {
                mTable.Borders.Top.LineColor = mTableBorders.TopBorderColor.Value.ToDrawingColor();
            }
            if (mTableBorders.TopBorderStyle != null && mTable.Borders.Top.LineStyle != mTableBorders.TopBorderStyle.Value)
            {
                mTable.Borders.Top.LineStyle = mTableBorders.TopBorderStyle.Value;
            }
            if (mTableBorders.TopBorderSize != null && mTable.Borders.Top.LineThickness != DocumentUtility.TwipsToPoints(mTableBorders.TopBorderSize.Value))
            {
                mTable.Borders.Top.LineThickness = DocumentUtility.TwipsToPoints(mTableBorders.TopBorderSize.Value);
            }

            if (mTableBorders.RightBorderColor != null && mTable.Borders.Right.LineColor.ToColorInfo() != mTableBorders.RightBorderColor.Value)
            {
                mTable.Borders.Right.LineColor = mTableBorders.RightBorderColor.Value.ToDrawingColor();
            }
            if (mTableBorders.RightBorderStyle != null && mTable.Borders.Right.LineStyle != mTableBorders.RightBorderStyle.Value)
            {
                mTable.Borders.Right.LineStyle = mTableBorders.RightBorderStyle.Value;
            }
            if (mTableBorders.RightBorderSize != null && mTable.Borders.Right.LineThickness != DocumentUtility.TwipsToPoints(mTableBorders.RightBorderSize.Value))
            {
                mTable.Borders.Right.LineThickness = DocumentUtility.TwipsToPoints(mTableBorders.RightBorderSize.Value);
            }

            if (mTableBorders.BottomBorderColor != null && mTable.Borders.Bottom.LineColor.ToColorInfo() != mTableBorders.BottomBorderColor.Value)
            {
                mTable.Borders.Bottom.LineColor = mTableBorders.BottomBorderColor.Value.ToDrawingColor();
            }
            if (mTableBorders.BottomBorderStyle != null && mTable.Borders.Bottom.LineStyle != mTableBorders.BottomBorderStyle.Value)
            {
                mTable.Borders.Bottom.LineStyle = mTableBorders.BottomBorderStyle.Value;
            }
            if (mTableBorders.BottomBorderSize != null && mTable.Borders.Bottom.LineThickness != DocumentUtility.TwipsToPoints(mTableBorders.BottomBorderSize.Value))
            {
                mTable.Borders.Bottom.LineThickness = DocumentUtility.TwipsToPoints(mTableBorders.BottomBorderSize.Value);
            }

            if (mTableBorders.InnerHorizontalBorderColor != null && mTable.Borders.InsideHorizontalBorder.LineColor.ToColorInfo() != mTableBorders.InnerHorizontalBorderColor.Value)
            {
                mTable.Borders.InsideHorizontalBorder.LineColor = mTableBorders.InnerHorizontalBorderColor.Value.ToDrawingColor();
            }
            if (mTableBorders.InnerHorizontalBorderStyle != null && mTable.Borders.InsideHorizontalBorder.LineStyle != mTableBorders.InnerHorizontalBorderStyle.Value)
            {
                mTable.Borders.InsideHorizontalBorder.LineStyle = mTableBorders.InnerHorizontalBorderStyle.Value;
            }
            if (mTableBorders.InnerHorizontalBorderSize != null && mTable.Borders.InsideHorizontalBorder.LineThickness != DocumentUtility.TwipsToPoints(mTableBorders.InnerHorizontalBorderSize.Value))
            {
                mTable.Borders.InsideHorizontalBorder.LineThickness = DocumentUtility.TwipsToPoints(mTableBorders.InnerHorizontalBorderSize.Value);
            }

            if (mTableBorders.InnerVerticalBorderColor != null && mTable.Borders.InsideVerticalBorder.LineColor.ToColorInfo() != mTableBorders.InnerVerticalBorderColor.Value)
            {
                mTable.Borders.InsideVerticalBorder.LineColor = mTableBorders.InnerVerticalBorderColor.Value.ToDrawingColor();
            }
            if (mTableBorders.InnerVerticalBorderStyle != null && mTable.Borders.InsideVerticalBorder.LineStyle != mTableBorders.InnerVerticalBorderStyle.Value)
            {
                mTable.Borders.InsideVerticalBorder.LineStyle = mTableBorders.InnerVerticalBorderStyle.Value;
            }
            if (mTableBorders.InnerVerticalBorderSize != null && mTable.Borders.InsideVerticalBorder.LineThickness != DocumentUtility.TwipsToPoints(mTableBorders.InnerVerticalBorderSize.Value))
            {
                mTable.Borders.InsideVerticalBorder.LineThickness = DocumentUtility.TwipsToPoints(mTableBorders.InnerVerticalBorderSize.Value);
            }
        }

        private void resetTopCellBorder(NativeTableCell cell, bool isTop, bool isBottom, bool isLeft, bool isRight)
        {
            DevExpress.XtraRichEdit.Model.TopBorder topBorder = cell.ModelCell.Properties.Borders.TopBorder;
            if (isTop)
            {
                TableBorderLineStyle borderStyle = mTableBorders.TopBorderStyle.Value;
                float borderSize = DocumentUtility.TwipsToDocumentUnits(mTableBorders.TopBorderSize.Value);
                System.Drawing.Color color = DocumentUtility.ToDrawingColor(mTableBorders.TopBorderColor.Value);
            }
            else
            {
                TableBorderLineStyle borderStyle = mTableBorders.InnerHorizontalBorderStyle.Value;
                float borderSize = DocumentUtility.TwipsToDocumentUnits(mTableBorders.InnerHorizontalBorderSize.Value);
                System.Drawing.Color color = DocumentUtility.ToDrawingColor(mTableBorders.InnerHorizontalBorderColor.Value);
            }
            topBorder.Style = DevExpress.XtraRichEdit.Model.BorderLineStyle.Nil;
            topBorder.ResetBorder();
        }

        private void resetLeftCellBorder(NativeTableCell cell, bool isTop, bool isBottom, bool isLeft, bool isRight)
        {
            DevExpress.XtraRichEdit.Model.LeftBorder leftBorder = cell.ModelCell.Properties.Borders.LeftBorder;
            if (isLeft)
            {
                TableBorderLineStyle borderStyle = mTableBorders.LeftBorderStyle.Value;
                float borderSize = DocumentUtility.TwipsToDocumentUnits(mTableBorders.LeftBorderSize.Value);
                System.Drawing.Color color = DocumentUtility.ToDrawingColor(mTableBorders.LeftBorderColor.Value);
            }
            else
            {
                TableBorderLineStyle borderStyle = mTableBorders.InnerVerticalBorderStyle.Value;
                float borderSize = DocumentUtility.TwipsToDocumentUnits(mTableBorders.InnerVerticalBorderSize.Value);
                System.Drawing.Color color = DocumentUtility.ToDrawingColor(mTableBorders.InnerVerticalBorderColor.Value);
            }

            leftBorder.Style = DevExpress.XtraRichEdit.Model.BorderLineStyle.Nil;
            leftBorder.ResetBorder();
        }

        private void resetRightCellBorder(NativeTableCell cell, bool isTop, bool isBottom, bool isLeft, bool isRight)
        {
            DevExpress.XtraRichEdit.Model.RightBorder rightBorder = cell.ModelCell.Properties.Borders.RightBorder;
            if (isRight)
            {
                TableBorderLineStyle borderStyle = mTableBorders.RightBorderStyle.Value;
                float borderSize = DocumentUtility.TwipsToDocumentUnits(mTableBorders.RightBorderSize.Value);
                System.Drawing.Color color = DocumentUtility.ToDrawingColor(mTableBorders.RightBorderColor.Value);
            }
            else
            {
                TableBorderLineStyle borderStyle = mTableBorders.InnerVerticalBorderStyle.Value;
                float borderSize = DocumentUtility.TwipsToDocumentUnits(mTableBorders.InnerVerticalBorderSize.Value);
                System.Drawing.Color color = DocumentUtility.ToDrawingColor(mTableBorders.InnerVerticalBorderColor.Value);
            }

            rightBorder.Style = DevExpress.XtraRichEdit.Model.BorderLineStyle.Nil;
            rightBorder.ResetBorder();
        }

        private void resetBottomCellBorder(NativeTableCell cell, bool isTop, bool isBottom, bool isLeft, bool isRight)
        {
            DevExpress.XtraRichEdit.Model.BottomBorder bottomBorder = cell.ModelCell.Properties.Borders.BottomBorder;
            if (isBottom)
            {
                TableBorderLineStyle borderStyle = mTableBorders.BottomBorderStyle.Value;
                float borderSize = DocumentUtility.TwipsToDocumentUnits(mTableBorders.BottomBorderSize.Value);
                System.Drawing.Color color = DocumentUtility.ToDrawingColor(mTableBorders.BottomBorderColor.Value);
            }
            else
            {
                TableBorderLineStyle borderStyle = mTableBorders.InnerHorizontalBorderStyle.Value;
                float borderSize = DocumentUtility.TwipsToDocumentUnits(mTableBorders.InnerHorizontalBorderSize.Value);
                System.Drawing.Color color = DocumentUtility.ToDrawingColor(mTableBorders.InnerHorizontalBorderColor.Value);
            }

            bottomBorder.Style = DevExpress.XtraRichEdit.Model.BorderLineStyle.Nil;
            bottomBorder.ResetBorder();
        }

        public ReadOnlyCollection<TableRowStyleInfo> TableRows
        {
            // Includes rows that only continue merges; VisibleIndex gives the row number the user
            // sees.
            get { return mTableRows; }
        }

        public ReadOnlyCollection<TableColumnStyleInfo> TableColumns
        {
            get { return mTableColumns; }
        }

        public ReadOnlyCollection<TableStyleInfoRow> TableCellRows
        {
            get { return mTableCellRows; }
        }

        public TableSelectionStyleInfo SelectionStyle
        {
            // The setter is private, so the selection is replaced only by the selection methods in
            // this class, and each replacement raises a change notification.
            get { return mSelectionStyle; }
            private set
            {
                mSelectionStyle = value;
                OnPropertyChanged("SelectionStyle");
            }
        }

        public ITableBordersInfo TableBorders
        {
            // ApplyOtherInfo swaps in a new borders object, so callers should read this property
            // again after applying a clone.
            get { return mTableBorders; }
        }

        /// <summary>
        /// true if the horizontal cell borders can be changed (the selection spans fully to the right or left); otherwise, false
        /// </summary>
        public bool IsFullHorizontalSelection
        {
            get { return mIsFullHorizontalSelection; }
        }

        /// <summary>
        /// true if the vertical cell borders can be changed (the selection spans fully from top to bottom); otherwise, false
        /// </summary>
        public bool IsFullVerticalSelection
        {
            get { return mIsFullVerticalSelection; }
        }

        // Gets the 0-based visible index of the first selected row
        public int SelectionRowStartIndex
        {
            // Maps the raw row index to its visible index, so a selection that starts on a row of
            // continued cells reports the real row before it.
            get { return mTableRows[mSelectionStyle.FirstRowIndex].VisibleIndex; }
        }

        // Gets the 0-based visible index of the last selected row
        public int SelectionRowEndIndex
        {
            // The last selected raw row is the first row plus the number of selected rows minus 1:
            // a first row of 2 with 3 rows gives raw row 4, which is then reported by its visible
            // index.
            get { return mTableRows[mSelectionStyle.FirstRowIndex + mSelectionStyle.Rows.Length - 1].VisibleIndex; }
        }

        // Gets the 0-based column index of the first selected column; null if none or the rows start at different columns
        public Nullable<int> SelectionColumnStartIndex
        {
            // Returns the first row's start column when every selected row starts there. With
            // start columns 1, 1 and 2 the result is null, and with no selected rows it is null as
            // well.
            get
            {
                Nullable<int> result = null;
                bool first = false;
                for (int i = 0; i < mSelectionStyle.Rows.Length; i++)
                {
                    if (!first)
                    {
                        result = mSelectionStyle.Rows[i].FirstColumnIndex;
                        first = true;
                    }
                    else if (result.HasValue && mSelectionStyle.Rows[i].FirstColumnIndex != result.Value)
                    {
                        result = null;
                        break;
                    }
                }
                return result;
            }
        }

        // Gets the 0-based column index of the last selected column; null if none or the rows end at different columns
        public Nullable<int> SelectionColumnEndIndex
        {
            // A row's end column is its first column plus its column count minus 1, so a row
            // starting at column 1 and spanning 2 columns ends at column 2. The result is null
            // when the rows disagree or when none are selected.
            get
            {
                Nullable<int> result = null;
                bool first = false;
                for (int i = 0; i < mSelectionStyle.Rows.Length; i++)
                {
                    if (!first)
                    {
                        result = mSelectionStyle.Rows[i].FirstColumnIndex + mSelectionStyle.Rows[i].ColumnCount - 1;
                        first = true;
                    }
                    else if (result.HasValue && mSelectionStyle.Rows[i].FirstColumnIndex + mSelectionStyle.Rows[i].ColumnCount - 1 != result.Value)
                    {
                        result = null;
                        break;
                    }
                }
                return result;
            }
        }

        public bool ApplyBordersToTable
        {
            get { return mApplyBordersToTable; }
            // Like the other setters below, this raises a notification only when the value
            // actually changes.
            set
            {
                if (value == mApplyBordersToTable)
                {
                    return;
                }

                mApplyBordersToTable = value;
                OnPropertyChanged("ApplyBordersToTable");
            }
        }

        public bool ApplyBackgroundColorToTable
        {
            get { return mApplyBackgroundColorToTable; }
            set
            {
                if (value == mApplyBackgroundColorToTable)
                {
                    return;
                }

                mApplyBackgroundColorToTable = value;
                OnPropertyChanged("ApplyBackgroundColorToTable");
            }
        }

        /// <summary>
        /// Gets or sets the default left margin of each cell
        /// </summary>
        public float DefaultLeftMargin
        {
            get { return mDefaultLeftMargin; }
            // Changing the default notifies LeftMargin on every cell that has no margin of its
            // own, because those cells follow the default. The loop runs with the selection
            // suspended and inside a watcher, and when the watcher is disposed it raises
            // LeftMargin on the selection and on each column whose value changed.
            set
            {
                if (value == mDefaultLeftMargin)
                {
                    return;
                }

                mDefaultLeftMargin = value;
                OnPropertyChanged("DefaultLeftMargin");

                // The watcher is disposed inside the try block, before ResumeSelection runs in
                // finally, so its notifications are raised while the selection is still suspended.
                try
                {
                    SuspendSelection();
                    using (var w = WatchSelectionProperty<float?>("LeftMargin"))
                    {
                        foreach (var row in mTableCellRows)
                        {
                            for (int i = 0; i < row.CellCount; i++)
                            {
                                var cell = row.GetCellByIndex(i);
                                if (!cell.HasLeftMargin)
                                {
                                    cell.RaisePropertyChanged("LeftMargin");
                                }
                            }
                        }
                    }
                }
                finally
                {
                    ResumeSelection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the default right margin of each cell
        /// </summary>
        public float DefaultRightMargin
        {
            get { return mDefaultRightMargin; }
            // Same pattern as DefaultLeftMargin, applied to the right margin of cells that have no
            // right margin of their own.
            set
            {
                if (value == mDefaultRightMargin)
                {
                    return;
                }

                mDefaultRightMargin = value;
                OnPropertyChanged("DefaultRightMargin");

                try
                {
                    SuspendSelection();
                    using (var w = WatchSelectionProperty<float?>("RightMargin"))
                    {
                        foreach (var row in mTableCellRows)
                        {
                            for (int i = 0; i < row.CellCount; i++)
                            {
                                var cell = row.GetCellByIndex(i);
                                if (!cell.HasRightMargin)
                                {
                                    cell.RaisePropertyChanged("RightMargin");
                                }
                            }
                        }
                    }
                }
                finally
                {
                    ResumeSelection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the default top margin of each cell
        /// </summary>
        public float DefaultTopMargin
        {
            get { return mDefaultTopMargin; }
            // Same pattern as DefaultLeftMargin, applied to the top margin.
            set
            {
                if (value == mDefaultTopMargin)
                {
                    return;
                }

                mDefaultTopMargin = value;
                OnPropertyChanged("DefaultTopMargin");

                try
                {
                    SuspendSelection();
                    using (var w = WatchSelectionProperty<float?>("TopMargin"))
                    {
                        foreach (var row in mTableCellRows)
                        {
                            for (int i = 0; i < row.CellCount; i++)
                            {
                                var cell = row.GetCellByIndex(i);
                                if (!cell.HasTopMargin)
                                {
                                    cell.RaisePropertyChanged("TopMargin");
                                }
                            }
                        }
                    }
                }
                finally
                {
                    ResumeSelection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the default bottom margin of each cell
        /// </summary>
        public float DefaultBottomMargin
        {
            get { return mDefaultBottomMargin; }
            // Same pattern as DefaultLeftMargin, applied to the bottom margin.
            set
            {
                if (value == mDefaultBottomMargin)
                {
                    return;
                }

                mDefaultBottomMargin = value;
                OnPropertyChanged("DefaultBottomMargin");

                try
                {
                    SuspendSelection();
                    using (var w = WatchSelectionProperty<float?>("BottomMargin"))
                    {
                        foreach (var row in mTableCellRows)
                        {
                            for (int i = 0; i < row.CellCount; i++)
                            {
                                var cell = row.GetCellByIndex(i);
                                if (!cell.HasBottomMargin)
                                {
                                    cell.RaisePropertyChanged("BottomMargin");
                                }
                            }
                        }
                    }
                }
                finally
                {
                    ResumeSelection();
                }
            }
        }

        public float CellSpacing
        {
            get { return mCellSpacing; }
            // Stored in twips; ApplyToEditor converts it to document units.
            set
            {
                if (value == mCellSpacing)
                {
                    return;
                }

                mCellSpacing = value;
                OnPropertyChanged("CellSpacing");
            }
        }

        public bool AutoFit
        {
            get { return mAutoFit; }
            set
            {
                if (value == mAutoFit)
                {
                    return;
                }

                mAutoFit = value;
                OnPropertyChanged("AutoFit");
            }
        }

        public TableWidth PreferredWidth
        {
            get { return mPreferredWidth; }
            // Percent amounts are fractions of the full width, where 1 means 100 percent; all
            // other types are in twips.
            set
            {
                if (value == mPreferredWidth)
                {
                    return;
                }

                mPreferredWidth = value;
                OnPropertyChanged("PreferredWidth");
            }
        }

        public float LeftIndent
        {
            get { return mLeftIndent; }
            set
            {
                if (value == mLeftIndent)
                {
                    return;
                }

                mLeftIndent = value;
                OnPropertyChanged("LeftIndent");
            }
        }

        public TableHorizontalAlignment HorizontalAlignment
        {
            get { return mHorizontalAlignment; }
            set
            {
                if (value == mHorizontalAlignment)
                {
                    return;
                }

                mHorizontalAlignment = value;
                OnPropertyChanged("HorizontalAlignment");
            }
        }

        public float PageWidth
        {
            // Computed once at reading time from the caret's section and never updated afterwards.
            get { return mPageWidth; }
        }

        public float TableWidth
        {
            // Computed once at reading time from the table grid and never updated afterwards.
            get { return mTableWidth; }
        }

        /// <summary>
        /// Moves to the row just past the last selected row's span and wraps around at the end of
        /// the table. With 5 rows and a selection ending on row 3 with RowSpan 2, the next row is
        /// (3 + 2) % 5 = 0. The new selection covers that row's whole span.
        /// </summary>
        public void SelectNextRow()
        {
            int lastSelectedRowIndex = mSelectionStyle.FirstRowIndex + mSelectionStyle.Rows.Length - 1;
            int nextRowIndex = (lastSelectedRowIndex + mTableRows[lastSelectedRowIndex].RowSpan) % mTableRows.Count;
            selectRows(nextRowIndex, mTableRows[nextRowIndex].RowSpan);
        }

        /// <summary>
        /// Steps to the row before the first selected row, wrapping from row 0 to the last row, and
        /// then moves back to that row's span start so that a row of continued cells is never
        /// selected alone. With 4 rows, a first row of 0 and row 3's span start at 2, the selection
        /// becomes row 2 with row 2's RowSpan.
        /// </summary>
        public void SelectPreviousRow()
        {
            int firstSelectedRowIndex = mSelectionStyle.FirstRowIndex;
            int nextRowIndex = firstSelectedRowIndex - 1;
            if (nextRowIndex < 0)
            {
                nextRowIndex = mTableRows.Count + nextRowIndex;
            }
            nextRowIndex = mTableRows[nextRowIndex].SpanStartRowIndex;
            selectRows(nextRowIndex, mTableRows[nextRowIndex].RowSpan);
        }

        /// <summary>
        /// Finds the rightmost selected column and moves one column to the right, wrapping at
        /// maxCellCount, which is the largest ColumnCount seen in the loop. With a largest count of
        /// 4 and column 3 last selected, the next column is (3 + 1) % 4 = 0. Exactly one column is
        /// then selected.
        /// </summary>
        public void SelectNextColumn()
        {
            int lastSelectedColumnIndex = Int32.MinValue;
            int maxCellCount = 0;
            for (int i = 0; i < mSelectionStyle.Rows.Length; i++)
            {
                lastSelectedColumnIndex = Math.Max(lastSelectedColumnIndex, mSelectionStyle.Rows[i].FirstColumnIndex + mSelectionStyle.Rows[i].ColumnCount - 1);
                maxCellCount = Math.Max(maxCellCount, mTableCellRows[mSelectionStyle.FirstRowIndex + i].ColumnCount);
            }
            int nextColumnIndex = (lastSelectedColumnIndex + 1) % maxCellCount;
            selectColumns(nextColumnIndex, 1);
        }

        /// <summary>
        /// Finds the leftmost selected column and steps one column to the left, wrapping to
        /// maxCellCount - 1. With a largest count of 4 and column 0 selected, the new column is 3.
        /// </summary>
        public void SelectPreviousColumn()
        {
            int firstSelectedColumnIndex = Int32.MaxValue;
            int maxCellCount = 0;
            for (int i = 0; i < mSelectionStyle.Rows.Length; i++)
            {
                firstSelectedColumnIndex = Math.Min(firstSelectedColumnIndex, mSelectionStyle.Rows[i].FirstColumnIndex);
                maxCellCount = Math.Max(maxCellCount, mTableCellRows[mSelectionStyle.FirstRowIndex + i].ColumnCount);
            }
            int nextColumnIndex = firstSelectedColumnIndex - 1;
            if (nextColumnIndex < 0)
            {
                nextColumnIndex = maxCellCount + nextColumnIndex;
            }

            selectColumns(nextColumnIndex, 1);
        }

        /// <summary>
        /// Selects every cell of the given rows, so the horizontal selection is always full. The
        /// vertical selection is full only when the range starts at row 0 and covers as many rows
        /// as the table has.
        /// </summary>
        private void selectRows(int firstRowIndex, int rowSpan)
        {
            mIsFullVerticalSelection = (firstRowIndex == 0 && rowSpan == mTableCellRows.Count);
            mIsFullHorizontalSelection = true;

            List<TableStyleSelectionRowInfo> rows = new List<TableStyleSelectionRowInfo>();
            for (int i = firstRowIndex, end = firstRowIndex + rowSpan - 1; i <= end; i++)
            {
                TableStyleInfoRow cellRow = mTableCellRows[i];
                int firstCellIndex = 0;
                int lastCellIndex = cellRow.CellCount - 1;
                int cellCount = lastCellIndex - firstCellIndex + 1;
                int firstColumnIndex = getRealColumnIndex(cellRow, firstCellIndex);
                // Because firstColumnIndex is 0, the column count is the width of the whole row:
                // for spans 2, 1 and 3, the last cell starts at column 3 and spans 3, so the count
                // is 6.
                int columnCount = getRealColumnIndex(cellRow, lastCellIndex) + cellRow.GetCellByIndex(lastCellIndex).ColumnSpan;
                rows.Add(new TableStyleSelectionRowInfo(firstColumnIndex, columnCount, firstCellIndex, cellCount));
            }
            // The notifications follow the selection replacement so that the derived index
            // properties are read from the new selection.
            SelectionStyle = new TableSelectionStyleInfo(this, firstRowIndex, rows);

            OnPropertyChanged("IsFullHorizontalSelection");
            OnPropertyChanged("IsFullVerticalSelection");
            OnPropertyChanged("SelectionRowStartIndex");
            OnPropertyChanged("SelectionRowEndIndex");
            OnPropertyChanged("SelectionColumnStartIndex");
            OnPropertyChanged("SelectionColumnEndIndex");
        }

        /// <summary>
        /// Selects a column range in every table row, starting at row 0, so the vertical selection
        /// is always full. The horizontal selection is full only when the range starts at column 0
        /// and reaches every row's last column.
        /// </summary>
        private void selectColumns(int firstColumnIndex, int columnSpan)
        {
            mIsFullHorizontalSelection = true;
            mIsFullVerticalSelection = true;

            List<TableStyleSelectionRowInfo> rows = new List<TableStyleSelectionRowInfo>();
            for (int i = 0; i < mTableCellRows.Count; i++)
            {
                TableStyleInfoRow cellRow = mTableCellRows[i];
                // A range that starts to the right of column 0 cannot reach the left edge of the
                // table.
                if (firstColumnIndex > 0)
                {
                    mIsFullHorizontalSelection = false;
                }
                if (firstColumnIndex < cellRow.ColumnCount)
                {
                    // The end of the range is clamped to this row's last column. For a row of 3
                    // columns, selecting column 2 with a span of 2 ends at column 2.
                    int lastColumnIndex = Math.Min(firstColumnIndex + columnSpan - 1, cellRow.ColumnCount - 1);
                    if (lastColumnIndex < cellRow.ColumnCount - 1)
                    {
                        mIsFullHorizontalSelection = false;
                    }

                    var firstCell = cellRow.GetCellByColumn(firstColumnIndex);
                    var lastCell = cellRow.GetCellByColumn(lastColumnIndex);
                    int firstCellIndex = -1;
                    int lastCellIndex = -1;
                    // Cell positions are found by reference comparison against the cells returned
                    // for the first and last columns, because with column spans a cell's position
                    // in the row can differ from its column number.
                    for (int j = 0; j < cellRow.CellCount; j++)
                    {
                        var cell = cellRow.GetCellByIndex(j);
                        if (cell == firstCell)
                        {
                            firstCellIndex = j;
                        }
                        if (cell == lastCell)
                        {
                            lastCellIndex = j;
                        }
                    }
                    if (firstCellIndex != -1 && lastCellIndex != -1)
                    {
                        int cellCount = lastCellIndex - firstCellIndex + 1;
                        int columnCount = lastColumnIndex - firstColumnIndex + 1;
                        rows.Add(new TableStyleSelectionRowInfo(firstColumnIndex, columnCount, firstCellIndex, cellCount));
                    }
                    else
                    {
                        // An empty entry keeps each selection entry at the same position as its
                        // table row, both here and below for rows too narrow for the range.
                        rows.Add(new TableStyleSelectionRowInfo());
                    }
                }
                else
                {
                    rows.Add(new TableStyleSelectionRowInfo());
                }
            }
            SelectionStyle = new TableSelectionStyleInfo(this, 0, rows);

            OnPropertyChanged("IsFullHorizontalSelection");
            OnPropertyChanged("IsFullVerticalSelection");
            OnPropertyChanged("SelectionRowStartIndex");
            OnPropertyChanged("SelectionRowEndIndex");
            OnPropertyChanged("SelectionColumnStartIndex");
            OnPropertyChanged("SelectionColumnEndIndex");
        }

        internal bool IsSelectionSuspended
        {
            // True while at least one SuspendSelection call has not yet been matched by
            // ResumeSelection.
            get { return mSelectionSuspendLevel > 0; }
        }

        internal void SuspendSelection()
        {
            mSelectionSuspendLevel++;
        }

        /// <summary>
        /// The depth never drops below zero, so an extra call simply leaves it at zero. Whenever
        /// the depth is zero after the call, the selection and every column are told to handle the
        /// resume; the null checks let this run before those objects exist.
        /// </summary>
        internal void ResumeSelection()
        {
            if (mSelectionSuspendLevel > 0)
            {
                mSelectionSuspendLevel--;
            }

            if (mSelectionSuspendLevel == 0)
            {
                if (mSelectionStyle != null)
                {
                    mSelectionStyle.HandleSelectionResumed();
                }
                if (mTableColumns != null)
                {
                    foreach (TableColumnStyleInfo column in mTableColumns)
                    {
                        column.HandleSelectionResumed();
                    }
                }
            }
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            // Exposes OnPropertyChanged to the row, cell and selection types that share this
            // object.
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Captures the named property's current value on the selection and on every column, and
        /// disposing the result raises change notifications only where the value changed. T has to
        /// match the property's type, because the values are cast to T.
        /// </summary>
        internal IDisposable WatchSelectionProperty<T>(string propertyName)
        {
            return new SelectionChangeWatcher<T>(this, propertyName);
        }

        /// <summary>
        /// Builds the selection from the editor's selected cells and updates the two fullness
        /// flags. It raises the same six notifications as selectRows and selectColumns once the new
        /// selection is in place.
        /// </summary>
        private void setSelection(SelectedCellsCollection selection)
        {
            // Selected rows
            for (int i = 0; i < selection.RowsCount; i++)
            {
                // A selected row whose IndexInTable is -1 is treated as a selection of the whole
                // table: every row is selected from cell 0 to its last cell, and no other rows are
                // examined.
                if (selection[i].Row.IndexInTable == -1)
                {
                    mIsFullVerticalSelection = true;
                    mIsFullHorizontalSelection = true;

                    List<TableStyleSelectionRowInfo> rows = new List<TableStyleSelectionRowInfo>();
                    for (int j = 0; j < mTableCellRows.Count; j++)
                    {
                        rows.Add(new TableStyleSelectionRowInfo(0, mTableCellRows[j].ColumnCount, 0, mTableCellRows[j].CellCount));
                    }
                    SelectionStyle = new TableSelectionStyleInfo(this, 0, rows);

                    OnPropertyChanged("IsFullHorizontalSelection");
                    OnPropertyChanged("IsFullVerticalSelection");
                    OnPropertyChanged("SelectionRowStartIndex");
                    OnPropertyChanged("SelectionRowEndIndex");
                    OnPropertyChanged("SelectionColumnStartIndex");
                    OnPropertyChanged("SelectionColumnEndIndex");
                    return;
                }
            }

            // Rows are taken in normalized order, so the first row here is the topmost selected
            // row whatever direction the selection was made in.
            int firstSelectedRowIndex = selection.NormalizedFirst.Row.IndexInTable;
            // The vertical selection is full only when it starts at row 0 and counts as many rows
            // as the table has: rows 0 to 4 of a five-row table qualify, but rows 1 to 4 do not.
            mIsFullVerticalSelection = (firstSelectedRowIndex == 0 && firstSelectedRowIndex + selection.RowsCount == mTableCellRows.Count);
            mIsFullHorizontalSelection = true;

            List<TableStyleSelectionRowInfo> selectedRows = new List<TableStyleSelectionRowInfo>();
            // The selection is cut off at the table's row count.
            for (int i = 0; i < selection.RowsCount && i < mTableRows.Count; i++)
            {
                SelectedCellsIntervalInRow item = selection[i];
                int rowCellIndex = item.NormalizedStartCellIndex;
                int lastCellIndex = item.NormalizedEndCellIndex;
                int cellCount = (lastCellIndex - rowCellIndex) + 1;
                // The first column is the sum of the column spans of the document cells before the
                // start cell; with spans 2 and 1 before it, the start cell begins at column 3.
                int firstColumnIndex = getRealColumnIndex(item, item.NormalizedStartCellIndex);
                int columnCount = item.GetNormalizedColumnSpan();
                selectedRows.Add(new TableStyleSelectionRowInfo(firstColumnIndex, columnCount, rowCellIndex, cellCount));

                if (mIsFullHorizontalSelection)
                {
                    // A single row that does not run from its first cell to its last cell clears
                    // the flag, and the flag stays cleared for the rest of the loop.
                    if (!item.NormalizedStartCell.IsFirstCellInRow || !item.NormalizedEndCell.IsLastCellInRow)
                    {
                        mIsFullHorizontalSelection = false;
                    }
                }
            }
            SelectionStyle = new TableSelectionStyleInfo(this, firstSelectedRowIndex, selectedRows);
            OnPropertyChanged("IsFullHorizontalSelection");
            OnPropertyChanged("IsFullVerticalSelection");
            OnPropertyChanged("SelectionRowStartIndex");
            OnPropertyChanged("SelectionRowEndIndex");
            OnPropertyChanged("SelectionColumnStartIndex");
            OnPropertyChanged("SelectionColumnEndIndex");
        }

        /// <summary>
        /// Converts a position within the row into a grid column by summing the column spans of the
        /// cells before it. For spans 2, 1 and 3, position 2 maps to column 3 and position 0 always
        /// maps to column 0.
        /// </summary>
        private int getRealColumnIndex(TableStyleInfoRow row, int cellIndex)
        {
            int result = 0;
            for (int i = 0; i < cellIndex; i++)
            {
                result += row.GetCellByIndex(i).ColumnSpan;
            }
            return result;
        }

        /// <summary>
        /// Makes the same sum over the document row's cells that come before the given position.
        /// </summary>
        private int getRealColumnIndex(SelectedCellsIntervalInRow selectionRow, int columnIndex)
        {
            int result = 0;
            for (int i = 0; i < columnIndex; i++)
            {
                result += selectionRow.Row.Cells[i].ColumnSpan;
            }
            return result;
        }

        /// <summary>
        /// Records the value of one named property before a batch of changes and, when disposed,
        /// raises a change notification for each object whose value changed. Reflection is used so
        /// that the same watcher can serve any property name that exists on the selection type or
        /// the column type.
        /// </summary>
        class SelectionChangeWatcher<T> : IDisposable
        {
            TableStyleInfo mTableStyle;
            PropertyInfo mSelectionProperty;
            PropertyInfo mColumnProperty;
            T mInitialSelectionValue;
            T[] mInitialColumnValues;

            public SelectionChangeWatcher(TableStyleInfo style, string propertyName)
            {
                mTableStyle = style;

                // Only public instance properties are looked up. When the name does not exist on
                // one of the types, that side is skipped in both the constructor and Dispose.
                mSelectionProperty = typeof(TableSelectionStyleInfo).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (mSelectionProperty != null && mTableStyle.SelectionStyle != null)
                {
                    mInitialSelectionValue = (T)mSelectionProperty.GetValue(mTableStyle.SelectionStyle, null);
                }

                mColumnProperty = typeof(TableColumnStyleInfo).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (mColumnProperty != null && mTableStyle.mTableColumns != null)
                {
                    mInitialColumnValues = new T[mTableStyle.mTableColumns.Count];

                    for (int i = 0; i < mInitialColumnValues.Length; i++)
                    {
                        mInitialColumnValues[i] = (T)mColumnProperty.GetValue(mTableStyle.mTableColumns[i], null);
                    }
                }
            }

            /// <summary>
            /// Runs only once: mTableStyle is cleared at the end, so a second call returns at once.
            /// Values are compared with EqualityComparer&lt;T&gt;.Default, so for float? two nulls
            /// count as equal and raise no notification.
            /// </summary>
            public void Dispose()
            {
                if (mTableStyle == null)
                {
                    return;
                }

                if (mSelectionProperty != null && mTableStyle.SelectionStyle != null)
                {
                    T newValue = (T)mSelectionProperty.GetValue(mTableStyle.SelectionStyle, null);

                    if (!EqualityComparer<T>.Default.Equals(mInitialSelectionValue, newValue))
                    {
                        mTableStyle.SelectionStyle.RaisePropertyChanged(mSelectionProperty.Name);
                    }
                }

                if (mColumnProperty != null && mTableStyle.mTableColumns != null && mInitialColumnValues != null)
                {
                    for (int i = 0; i < mInitialColumnValues.Length; i++)
                    {
                        T newValue = (T)mColumnProperty.GetValue(mTableStyle.mTableColumns[i], null);

                        if (!EqualityComparer<T>.Default.Equals(mInitialColumnValues[i], newValue))
                        {
                            mTableStyle.mTableColumns[i].RaisePropertyChanged(mColumnProperty.Name);
                        }
                    }
                }

                mTableStyle = null;
            }
        }
    }
}
