/*
 * Stand-in for the DevExpress rich-text document API (XtraRichEdit.API.Native Table, TableRow,
 * TableCell, borders, the table collection and their Native* implementations). A table is rows
 * of cells; each cell owns the run of document paragraphs that point at it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraRichEdit.API.Native.Implementation;

namespace DevExpress.XtraRichEdit.API.Native
{
	public class TableBorder
	{
		public TableBorderLineStyle LineStyle { get; set; } = TableBorderLineStyle.Single;
		public Color LineColor { get; set; } = Color.Black;
		public float LineThickness { get; set; } = 0.5f;
		internal void CopyFrom(TableBorder o) { LineStyle = o.LineStyle; LineColor = o.LineColor; LineThickness = o.LineThickness; }
	}

	public class TableCellBorders
	{
		public TableBorder Left { get; } = new TableBorder();
		public TableBorder Top { get; } = new TableBorder();
		public TableBorder Right { get; } = new TableBorder();
		public TableBorder Bottom { get; } = new TableBorder();
		internal void CopyFrom(TableCellBorders o) { Left.CopyFrom(o.Left); Top.CopyFrom(o.Top); Right.CopyFrom(o.Right); Bottom.CopyFrom(o.Bottom); }
	}

	public class TableBorders : TableCellBorders
	{
		public TableBorder InsideHorizontalBorder { get; } = new TableBorder();
		public TableBorder InsideVerticalBorder { get; } = new TableBorder();
	}

	public delegate void TableCellProcessorDelegate(TableCell cell, int rowIndex, int cellIndex);

	public abstract class Table
	{
		internal SubDocument mDocument;
		internal readonly List<NativeTableRow> mRows = new List<NativeTableRow>();
		private TableRowCollection mRowCollection;

		internal Table(SubDocument document) { mDocument = document; }

		public TableRowCollection Rows { get { return mRowCollection ?? (mRowCollection = new TableRowCollection(this)); } }
		public TableBorders Borders { get; } = new TableBorders();
		public TableLayoutType TableLayout { get; set; } = TableLayoutType.Autofit;
		public TableRowAlignment TableAlignment { get; set; } = TableRowAlignment.Left;
		public WidthType PreferredWidthType { get; set; } = WidthType.Auto;
		public float PreferredWidth { get; set; }
		public Color TableBackgroundColor { get; set; } = Color.Empty;
		public float TableCellSpacing { get; set; }
		public float Indent { get; set; }
		public float LeftPadding { get; set; } = 5.4f;
		public float RightPadding { get; set; } = 5.4f;
		public float TopPadding { get; set; }
		public float BottomPadding { get; set; }

		public DocumentRange Range
		{
			get
			{
				List<NativeParagraph> paragraphs = Paragraphs;
				if (paragraphs.Count == 0) return mDocument.CreateRange(0, 0);
				int start = paragraphs[0].Start;
				NativeParagraph last = paragraphs[paragraphs.Count - 1];
				return mDocument.CreateRange(start, last.Start + last.Length - start);
			}
		}

		internal List<NativeParagraph> Paragraphs
		{
			get
			{
				var cells = new HashSet<TableCell>(mRows.SelectMany(r => r.mCells));
				return mDocument.mParagraphs.Where(p => p.mCell != null && cells.Contains(p.mCell)).ToList();
			}
		}

		public void SetPreferredWidth(float width, WidthType type) { PreferredWidth = width; PreferredWidthType = type; }

		public void ForEachCell(TableCellProcessorDelegate processor)
		{
			for (int r = 0; r < mRows.Count; r++)
				for (int c = 0; c < mRows[r].mCells.Count; c++)
					processor(mRows[r].mCells[c], r, c);
		}

		/// <summary>
		/// Only cells of one row are merged in this stub, and only when from lies left of to: each
		/// cell after from up to to is removed, its column span added to from and its paragraphs
		/// moved into from. Cells in different rows are left as they are, unlike DevExpress, which
		/// merges the whole rectangular block the two cells span, across rows too.
		/// </summary>
		public void MergeCells(TableCell from, TableCell to)
		{
			if (from.mRow != to.mRow) return;
			NativeTableRow row = (NativeTableRow)from.mRow;
			int a = row.mCells.IndexOf((NativeTableCell)from), b = row.mCells.IndexOf((NativeTableCell)to);
			for (int i = b; i > a; i--)
			{
				NativeTableCell gone = row.mCells[i];
				from.mColumnSpan += gone.mColumnSpan;
				foreach (NativeParagraph p in mDocument.mParagraphs.Where(p => p.mCell == gone)) p.mCell = from;
				row.mCells.RemoveAt(i);
			}
			mDocument.Changed();
		}
	}

	public abstract class TableRow
	{
		internal Table mTable;
		internal readonly List<NativeTableCell> mCells = new List<NativeTableCell>();
		private TableCellCollection mCellCollection;
		internal bool mCantSplit, mHeader;

		internal TableRow(Table table) { mTable = table; }
		public TableCellCollection Cells { get { return mCellCollection ?? (mCellCollection = new TableCellCollection(this)); } }
		public int Index { get { return mTable.mRows.IndexOf((NativeTableRow)this); } }
		public HeightType HeightType { get; set; } = HeightType.Auto;
		public float Height { get; set; }

		public DocumentRange Range
		{
			get
			{
				if (mCells.Count == 0) return mTable.mDocument.CreateRange(0, 0);
				int start = mCells[0].ContentRange().Start.ToInt();
				return mTable.mDocument.CreateRange(start, mCells[mCells.Count - 1].ContentRange().End.ToInt() - start);
			}
		}

		public void Delete()
		{
			DocumentRange range = Range;
			mTable.mDocument.DeleteCore(range.Start.ToInt(), range.Length);
			mTable.mRows.Remove((NativeTableRow)this);
			mTable.mDocument.CleanTables();
		}
	}

	public abstract class TableCell
	{
		internal TableRow mRow;
		internal int mColumnSpan = 1;
		internal Model.MergingState mVerticalMerging = Model.MergingState.None;
		internal bool mFitText;
		internal bool mUseLeftMargin, mUseTopMargin, mUseRightMargin, mUseBottomMargin, mUseBackgroundColor;
		private float mLeftPadding, mTopPadding, mRightPadding, mBottomPadding;
		private Color mBackgroundColor = Color.Empty;

		internal TableCell(TableRow row) { mRow = row; }

		public Table Table { get { return mRow.mTable; } }
		public TableRow Row { get { return mRow; } }
		public int Index { get { return mRow.mCells.IndexOf((NativeTableCell)this); } }
		public TableCellBorders Borders { get; } = new TableCellBorders();
		public Color BackgroundColor { get { return mBackgroundColor; } set { mBackgroundColor = value; mUseBackgroundColor = true; } }
		public WidthType PreferredWidthType { get; set; } = WidthType.Auto;
		public float PreferredWidth { get; set; }
		public TableCellVerticalAlignment VerticalAlignment { get; set; } = TableCellVerticalAlignment.Top;
		public bool WordWrap { get; set; } = true;
		public float LeftPadding { get { return mLeftPadding; } set { mLeftPadding = value; mUseLeftMargin = true; } }
		public float TopPadding { get { return mTopPadding; } set { mTopPadding = value; mUseTopMargin = true; } }
		public float RightPadding { get { return mRightPadding; } set { mRightPadding = value; mUseRightMargin = true; } }
		public float BottomPadding { get { return mBottomPadding; } set { mBottomPadding = value; mUseBottomMargin = true; } }

		/// <summary>The cell's paragraphs, end mark of the last one included.</summary>
		public DocumentRange Range { get { return ContentRange(); } }
		/// <summary>
		/// Here ContentRange gives the same range as Range, with the end mark of the cell's last
		/// paragraph included, unlike DevExpress, where ContentRange leaves the cell's end mark
		/// out.
		/// </summary>
		public DocumentRange ContentRange()
		{
			SubDocument doc = Table.mDocument;
			List<NativeParagraph> paragraphs = doc.mParagraphs.Where(p => p.mCell == this).ToList();
			if (paragraphs.Count == 0) return doc.CreateRange(0, 0);
			int start = paragraphs[0].Start;
			NativeParagraph last = paragraphs[paragraphs.Count - 1];
			return doc.CreateRange(start, last.Start + last.Length - start);
		}

		internal void CopyPropertiesFrom(TableCell o)
		{
			Borders.CopyFrom(o.Borders);
			mBackgroundColor = o.mBackgroundColor; mUseBackgroundColor = o.mUseBackgroundColor;
			PreferredWidthType = o.PreferredWidthType; PreferredWidth = o.PreferredWidth;
			VerticalAlignment = o.VerticalAlignment; WordWrap = o.WordWrap;
			mLeftPadding = o.mLeftPadding; mTopPadding = o.mTopPadding; mRightPadding = o.mRightPadding; mBottomPadding = o.mBottomPadding;
			mUseLeftMargin = o.mUseLeftMargin; mUseTopMargin = o.mUseTopMargin; mUseRightMargin = o.mUseRightMargin; mUseBottomMargin = o.mUseBottomMargin;
			mColumnSpan = o.mColumnSpan; mVerticalMerging = o.mVerticalMerging; mFitText = o.mFitText;
		}
	}

	public class TableRowCollection : IEnumerable<TableRow>
	{
		private readonly Table mTable;
		internal TableRowCollection(Table table) { mTable = table; }
		public int Count { get { return mTable.mRows.Count; } }
		public TableRow this[int index] { get { return mTable.mRows[index]; } }
		public TableRow First { get { return mTable.mRows.FirstOrDefault(); } }

		/// <summary>Adds a row after the last one, with the same cells as it.</summary>
		public TableRow Append() { return InsertAfter(mTable.mRows.Count - 1); }
		public TableRow InsertBefore(int rowIndex) { return TableCollection.InsertRow(mTable, rowIndex, true); }
		public TableRow InsertAfter(int rowIndex) { return TableCollection.InsertRow(mTable, rowIndex, false); }
		public IEnumerator<TableRow> GetEnumerator() { return mTable.mRows.Cast<TableRow>().ToList().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class TableCellCollection : IEnumerable<TableCell>
	{
		private readonly TableRow mRow;
		internal TableCellCollection(TableRow row) { mRow = row; }
		public int Count { get { return mRow.mCells.Count; } }
		public TableCell this[int index] { get { return mRow.mCells[index]; } }
		public TableCell First { get { return mRow.mCells.FirstOrDefault(); } }
		public IEnumerator<TableCell> GetEnumerator() { return mRow.mCells.Cast<TableCell>().ToList().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class TableCollection : IEnumerable<Table>
	{
		private readonly SubDocument mDocument;
		internal TableCollection(SubDocument document) { mDocument = document; }

		private List<NativeTable> Ordered
		{
			get
			{
				return mDocument.mTables.OrderBy(t => { var p = t.Paragraphs; return p.Count > 0 ? p[0].Index : int.MaxValue; }).ToList();
			}
		}

		public Table Add(DocumentPosition position, int rowCount, int columnCount) { return Add(position, rowCount, columnCount, AutoFitBehaviorType.AutoFitToContents); }

		/// <summary>Creates a table of empty cells before the paragraph holding the position (splitting it first when the position is inside).</summary>
		public Table Add(DocumentPosition position, int rowCount, int columnCount, AutoFitBehaviorType autoFitBehavior)
		{
			int pos = mDocument.ClampInsert(position.ToInt());
			int offset;
			int index = mDocument.Locate(pos, out offset);
			NativeParagraph anchor = mDocument.mParagraphs[index];
			if (offset > 0)
			{
				mDocument.InsertTextCore(pos, "\r");
				index++;
				anchor = mDocument.mParagraphs[index];
				pos = anchor.Start;
			}
			var table = new NativeTable(mDocument);
			if (autoFitBehavior == AutoFitBehaviorType.AutoFitToWindow) table.SetPreferredWidth(5000, WidthType.FiftiethsOfPercent);
			if (autoFitBehavior == AutoFitBehaviorType.FixedColumnWidth) table.TableLayout = TableLayoutType.Fixed;
			var paragraphs = new List<NativeParagraph>();
			for (int r = 0; r < rowCount; r++)
			{
				var row = new NativeTableRow(table);
				table.mRows.Add(row);
				for (int c = 0; c < columnCount; c++)
				{
					var cell = new NativeTableCell(row);
					if (autoFitBehavior == AutoFitBehaviorType.AutoFitToWindow) { cell.PreferredWidthType = WidthType.FiftiethsOfPercent; cell.PreferredWidth = 5000f / columnCount; }
					row.mCells.Add(cell);
					NativeParagraph p = anchor.CloneFormatting();
					p.mCell = cell;
					p.mListIndex = -1;
					paragraphs.Add(p);
				}
			}
			InsertParagraphs(mDocument, index, pos, paragraphs);
			mDocument.mTables.Add(table);
			mDocument.Changed();
			return table;
		}

		internal static void InsertParagraphs(SubDocument document, int index, int pos, List<NativeParagraph> paragraphs)
		{
			document.Main.History.Record();
			document.mParagraphs.InsertRange(index, paragraphs);
			document.Changed();
			document.ShiftAfterInsert(pos, paragraphs.Count);
		}

		internal static TableRow InsertRow(Table table, int rowIndex, bool before)
		{
			NativeTableRow model = table.mRows[Math.Max(0, Math.Min(rowIndex, table.mRows.Count - 1))];
			var row = new NativeTableRow(table) { HeightType = model.HeightType, Height = model.Height };
			var paragraphs = new List<NativeParagraph>();
			foreach (NativeTableCell modelCell in model.mCells)
			{
				var cell = new NativeTableCell(row);
				cell.CopyPropertiesFrom(modelCell);
				cell.mVerticalMerging = Model.MergingState.None;
				row.mCells.Add(cell);
				NativeParagraph p = table.mDocument.mParagraphs.First(x => x.mCell == modelCell).CloneFormatting();
				p.mCell = cell;
				paragraphs.Add(p);
			}
			SubDocument doc = table.mDocument;
			int pos = before ? model.Range.Start.ToInt() : model.Range.End.ToInt();
			int offset;
			int index = before ? doc.Locate(pos, out offset) : doc.IndexOf(doc.mParagraphs.Last(x => model.mCells.Contains(x.mCell))) + 1;
			InsertParagraphs(doc, index, pos, paragraphs);
			table.mRows.Insert(before ? model.Index : model.Index + 1, row);
			return row;
		}

		public void Remove(Table table)
		{
			DocumentRange range = table.Range;
			var paragraphs = table.Paragraphs;
			mDocument.mParagraphs.RemoveAll(p => paragraphs.Contains(p));
			mDocument.mTables.Remove((NativeTable)table);
			mDocument.Changed();
			mDocument.ShiftAfterDelete(range.Start.ToInt(), range.Length);
		}

		public IEnumerator<Table> GetEnumerator() { return Ordered.Cast<Table>().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}

namespace DevExpress.XtraRichEdit.API.Native.Implementation
{
	public class NativeTable : Table
	{
		internal NativeTable(SubDocument document) : base(document) { }
		public Model.Table ModelTable { get { return new Model.Table(this); } }
	}

	public class NativeTableRow : TableRow
	{
		internal NativeTableRow(Table table) : base(table) { }
		public Model.TableRow ModelRow { get { return new Model.TableRow(this); } }
	}

	public class NativeTableCell : TableCell
	{
		internal NativeTableCell(TableRow row) : base(row) { }
		public Model.TableCell ModelCell { get { return new Model.TableCell(this); } }
	}
}
