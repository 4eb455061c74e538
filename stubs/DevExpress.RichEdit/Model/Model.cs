/*
 * Stand-in for the DevExpress rich-text internal model (XtraRichEdit.Model, Office.History):
 * DocumentModel, piece table, model paragraphs, numbering lists, tabs, table cells and the undo
 * history, as thin views onto the API document (XtraRichEdit.API.Native) that holds the content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraRichEdit.API.Native.Implementation;
using Native = DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.Office.History
{
	/// <summary>
	/// Model types here are thin wrappers over the API document. Each property reads or writes
	/// fields of the native paragraph, cell, row or list objects. Undo history items hold a
	/// snapshot of the whole document, whereas DevExpress records each change as its own history
	/// item.
	/// </summary>
	public class HistoryItem
	{
		internal byte[] mBefore;
	}

	/// <summary>Undo history: each recorded item keeps the document as it was before the change;
	/// an undone step keeps the document as it was before the undo, for redo.</summary>
	public class DocumentHistory
	{
		private readonly Native.Document mDocument;
		private readonly List<HistoryItem> mItems = new List<HistoryItem>();
		private readonly List<byte[]> mRedoItems = new List<byte[]>();
		private int mCurrent = -1;
		private int mTransaction;
		private int mDisabled;
		private bool mRecordedInTransaction;
		private bool mRestoring;

		internal DocumentHistory(Native.Document document) { mDocument = document; }

		public event EventHandler OperationCompleted;
		public int Count { get { return mItems.Count; } }
		public int CurrentIndex { get { return mCurrent; } }
		public HistoryItem this[int index] { get { return mItems[index]; } }
		public bool CanUndo { get { return mCurrent >= 0; } }
		public bool CanRedo { get { return mRedoItems.Count > 0; } }
		internal bool Enabled { get; set; } = true;

		/// <summary>Called before each change: stores the document once per transaction.</summary>
		internal void Record()
		{
			if (mRestoring || mDisabled > 0 || !Enabled) return;
			if (mTransaction > 0 && mRecordedInTransaction) return;
			mRecordedInTransaction = mTransaction > 0;
			var item = new HistoryItem { mBefore = XtraRichEdit.Internal.DocumentContent.Snapshot(mDocument) };
			if (mCurrent < mItems.Count - 1) mItems.RemoveRange(mCurrent + 1, mItems.Count - mCurrent - 1);
			mItems.Add(item);
			mCurrent = mItems.Count - 1;
			mRedoItems.Clear();
			if (mTransaction == 0 && OperationCompleted != null) OperationCompleted(this, EventArgs.Empty);
		}

		public void BeginTransaction() { if (mTransaction++ == 0) mRecordedInTransaction = false; }
		public void EndTransaction() { if (mTransaction > 0 && --mTransaction == 0 && mRecordedInTransaction && OperationCompleted != null) OperationCompleted(this, EventArgs.Empty); }
		public void DisableHistory() { mDisabled++; }
		public void EnableHistory() { if (mDisabled > 0) mDisabled--; }

		public void Undo()
		{
			if (!CanUndo) return;
			HistoryItem item = mItems[mCurrent];
			mItems.RemoveAt(mCurrent);
			mCurrent--;
			mRedoItems.Add(XtraRichEdit.Internal.DocumentContent.Snapshot(mDocument));
			mRestoring = true;
			try { XtraRichEdit.Internal.DocumentContent.Restore(mDocument, item.mBefore); }
			finally { mRestoring = false; }
		}

		public void Redo()
		{
			if (!CanRedo) return;
			byte[] after = mRedoItems[mRedoItems.Count - 1];
			mRedoItems.RemoveAt(mRedoItems.Count - 1);
			mItems.Add(new HistoryItem { mBefore = XtraRichEdit.Internal.DocumentContent.Snapshot(mDocument) });
			mCurrent = mItems.Count - 1;
			mRestoring = true;
			try { XtraRichEdit.Internal.DocumentContent.Restore(mDocument, after); }
			finally { mRestoring = false; }
		}

		public void Clear() { mItems.Clear(); mRedoItems.Clear(); mCurrent = -1; }
	}
}

namespace DevExpress.XtraRichEdit.Model.History
{
	public class RichEditCompositeHistoryItem : Office.History.HistoryItem
	{
		internal readonly List<Office.History.HistoryItem> mItems = new List<Office.History.HistoryItem>();
		public int Count { get { return mItems.Count; } }
		public Office.History.HistoryItem this[int index] { get { return mItems[index]; } }
	}
}

namespace DevExpress.XtraRichEdit.Model
{
	public enum BorderLineStyle { None = 0, Single, Thick, Double, Dotted, Dashed, Nil = 100 }
	public enum MergingState { None, Continue, Restart }
	public enum NumberingType { Simple, MultiLevel, Bullet }
	/// <summary>Model underline kind; its number is the API UnderlineType's.</summary>
	public struct UnderlineType : DevExpress.Utils.IConvertToInt<UnderlineType>
	{
		private readonly int mValue;
		private UnderlineType(int value) { mValue = value; }
		public static readonly UnderlineType Single = new UnderlineType(1);
		public int ToInt() { return mValue; }
		public UnderlineType FromInt(int value) { return new UnderlineType(value); }
		internal static UnderlineType FromApi(Native.UnderlineType value) { return new UnderlineType((int)value); }
		internal Native.UnderlineType ToApi() { return (Native.UnderlineType)mValue; }
		public static bool operator ==(UnderlineType a, UnderlineType b) { return a.mValue == b.mValue; }
		public static bool operator !=(UnderlineType a, UnderlineType b) { return a.mValue != b.mValue; }
		public override bool Equals(object obj) { return obj is UnderlineType && ((UnderlineType)obj).mValue == mValue; }
		public override int GetHashCode() { return mValue; }
	}

	/// <summary>Model strikeout kind; its number is the API StrikeoutType's.</summary>
	public struct StrikeoutType : DevExpress.Utils.IConvertToInt<StrikeoutType>
	{
		private readonly int mValue;
		private StrikeoutType(int value) { mValue = value; }
		public static readonly StrikeoutType Single = new StrikeoutType(1);
		public int ToInt() { return mValue; }
		public StrikeoutType FromInt(int value) { return new StrikeoutType(value); }
		internal static StrikeoutType FromApi(Native.StrikeoutType value) { return new StrikeoutType((int)value); }
		internal Native.StrikeoutType ToApi() { return (Native.StrikeoutType)mValue; }
		public static bool operator ==(StrikeoutType a, StrikeoutType b) { return a.mValue == b.mValue; }
		public static bool operator !=(StrikeoutType a, StrikeoutType b) { return a.mValue != b.mValue; }
		public override bool Equals(object obj) { return obj is StrikeoutType && ((StrikeoutType)obj).mValue == mValue; }
		public override int GetHashCode() { return mValue; }
	}

	public struct ParagraphIndex : IComparable<ParagraphIndex>
	{
		private readonly int mValue;
		public ParagraphIndex(int value) { mValue = value; }
		public int CompareTo(ParagraphIndex other) { return mValue.CompareTo(other.mValue); }
		public static implicit operator int(ParagraphIndex index) { return index.mValue; }
		public static ParagraphIndex operator ++(ParagraphIndex index) { return new ParagraphIndex(index.mValue + 1); }
		public static bool operator ==(ParagraphIndex a, ParagraphIndex b) { return a.mValue == b.mValue; }
		public static bool operator !=(ParagraphIndex a, ParagraphIndex b) { return a.mValue != b.mValue; }
		public static bool operator <=(ParagraphIndex a, ParagraphIndex b) { return a.mValue <= b.mValue; }
		public static bool operator >=(ParagraphIndex a, ParagraphIndex b) { return a.mValue >= b.mValue; }
		public override bool Equals(object obj) { return obj is ParagraphIndex && ((ParagraphIndex)obj).mValue == mValue; }
		public override int GetHashCode() { return mValue; }
	}

	public struct RunIndex : IComparable<RunIndex>
	{
		private readonly int mValue;
		public RunIndex(int value) { mValue = value; }
		public int CompareTo(RunIndex other) { return mValue.CompareTo(other.mValue); }
		public static bool operator <(RunIndex a, RunIndex b) { return a.mValue < b.mValue; }
		public static bool operator >(RunIndex a, RunIndex b) { return a.mValue > b.mValue; }
		public static bool operator <=(RunIndex a, RunIndex b) { return a.mValue <= b.mValue; }
		public static bool operator >=(RunIndex a, RunIndex b) { return a.mValue >= b.mValue; }
	}

	public struct DocumentLogPosition : IComparable<DocumentLogPosition>
	{
		private readonly int mValue;
		public DocumentLogPosition(int value) { mValue = value; }
		public int ToInt() { return mValue; }
		public int CompareTo(DocumentLogPosition other) { return mValue.CompareTo(other.mValue); }
		public static implicit operator int(DocumentLogPosition position) { return position.mValue; }
		public static DocumentLogPosition operator -(DocumentLogPosition p, int n) { return new DocumentLogPosition(p.mValue - n); }
		public static bool operator ==(DocumentLogPosition a, DocumentLogPosition b) { return a.mValue == b.mValue; }
		public static bool operator !=(DocumentLogPosition a, DocumentLogPosition b) { return a.mValue != b.mValue; }
		public override bool Equals(object obj) { return obj is DocumentLogPosition && ((DocumentLogPosition)obj).mValue == mValue; }
		public override int GetHashCode() { return mValue; }
	}

	public struct NumberingListIndex
	{
		private readonly int mValue;
		public NumberingListIndex(int value) { mValue = value; }
		public static readonly NumberingListIndex ListIndexNotSetted = new NumberingListIndex(-1);
		public static readonly NumberingListIndex NoNumberingList = new NumberingListIndex(-2);
		public static implicit operator int(NumberingListIndex index) { return index.mValue; }
		public static bool operator ==(NumberingListIndex a, NumberingListIndex b) { return a.mValue == b.mValue; }
		public static bool operator !=(NumberingListIndex a, NumberingListIndex b) { return a.mValue != b.mValue; }
		public override bool Equals(object obj) { return obj is NumberingListIndex && ((NumberingListIndex)obj).mValue == mValue; }
		public override int GetHashCode() { return mValue; }
	}

	public class AbstractNumberingList
	{
		internal readonly NativeAbstractNumberingList mList;
		internal AbstractNumberingList(NativeAbstractNumberingList list) { mList = list; }
		public int Index { get { return mList.Index; } }
	}

	public class NumberingList
	{
		internal readonly Native.NumberingList mList;
		internal NumberingList(Native.NumberingList list) { mList = list; }
	}

	public static class NumberingListHelper
	{
		public static NumberingType GetListType(NumberingList list)
		{
			return (NumberingType)(int)list.mList.NumberingType;
		}
	}

	public class TabInfo
	{
		public TabInfo(int position, Native.TabAlignmentType alignment, Native.TabLeaderType leader) { Position = position; Alignment = alignment; Leader = leader; }
		public int Position { get; private set; }
		public Native.TabAlignmentType Alignment { get; private set; }
		public Native.TabLeaderType Leader { get; private set; }
		public bool Deleted { get; set; }
		public bool IsDefault { get; set; }
	}

	/// <summary>Tabs in model units (twips here).</summary>
	public class TabFormattingInfo : IEnumerable<TabInfo>
	{
		internal readonly List<TabInfo> mItems = new List<TabInfo>();
		public int Count { get { return mItems.Count; } }
		public TabInfo this[int index] { get { return mItems[index]; } }
		public void Add(TabInfo tab) { mItems.RemoveAll(t => t.Position == tab.Position); mItems.Add(tab); mItems.Sort((a, b) => a.Position.CompareTo(b.Position)); }
		public void Remove(TabInfo tab) { mItems.Remove(tab); }
		public IEnumerator<TabInfo> GetEnumerator() { return mItems.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class CharacterFormattingOptions { }
	public class CharacterFormattingInfo { }

	public class CharacterFormattingBase
	{
		public CharacterFormattingInfo Info { get; } = new CharacterFormattingInfo();
		/// <summary>
		/// Copies nothing in this stub, whereas DevExpress copies the character formatting that the
		/// options select.
		/// </summary>
		public void CopyFrom(CharacterFormattingInfo info, CharacterFormattingOptions options) { }
	}

	public abstract class StyleBase<T> where T : StyleBase<T>
	{
		public string StyleName { get; internal set; }
	}

	public class CharacterStyle : StyleBase<CharacterStyle>
	{
	}

	public class ParagraphStyle : StyleBase<ParagraphStyle>
	{
		internal Native.ParagraphStyle mStyle;
		public bool HasLinkedStyle { get { return mStyle.LinkedStyle != null; } }
		public CharacterStyle LinkedStyle { get { return mStyle.LinkedStyle == null ? null : new CharacterStyle { StyleName = mStyle.LinkedStyle.Name }; } }
	}

	public class StyleCollectionBase<T> : IEnumerable<T> where T : StyleBase<T>
	{
		internal readonly List<T> mItems;
		internal StyleCollectionBase(List<T> items) { mItems = items; }
		public int Count { get { return mItems.Count; } }
		public T this[int index] { get { return mItems[index]; } }
		public int IndexOf(T style) { return style == null ? -1 : mItems.FindIndex(s => s.StyleName == style.StyleName); }
		public IEnumerator<T> GetEnumerator() { return mItems.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class TableCellBorder
	{
		private readonly Native.TableBorder mBorder;
		internal TableCellBorder(Native.TableBorder border) { mBorder = border; }
		public BorderLineStyle Style
		{
			get { return mBorder.LineStyle == Native.TableBorderLineStyle.Nil ? BorderLineStyle.Nil : (BorderLineStyle)(int)mBorder.LineStyle; }
			set { mBorder.LineStyle = value == BorderLineStyle.Nil ? Native.TableBorderLineStyle.Nil : (Native.TableBorderLineStyle)(int)value; }
		}
		public void ResetBorder() { mBorder.LineStyle = Native.TableBorderLineStyle.Single; mBorder.LineColor = System.Drawing.Color.Black; mBorder.LineThickness = 0.5f; }
	}

	public class TopBorder : TableCellBorder { internal TopBorder(Native.TableBorder border) : base(border) { } }
	public class LeftBorder : TableCellBorder { internal LeftBorder(Native.TableBorder border) : base(border) { } }
	public class RightBorder : TableCellBorder { internal RightBorder(Native.TableBorder border) : base(border) { } }
	public class BottomBorder : TableCellBorder { internal BottomBorder(Native.TableBorder border) : base(border) { } }

	public class TableCellBordersModel
	{
		private readonly Native.TableCell mCell;
		internal TableCellBordersModel(Native.TableCell cell) { mCell = cell; }
		public TopBorder TopBorder { get { return new TopBorder(mCell.Borders.Top); } }
		public LeftBorder LeftBorder { get { return new LeftBorder(mCell.Borders.Left); } }
		public RightBorder RightBorder { get { return new RightBorder(mCell.Borders.Right); } }
		public BottomBorder BottomBorder { get { return new BottomBorder(mCell.Borders.Bottom); } }
	}

	public class TableCellPropertiesInfo
	{
		private readonly Native.TableCell mCell;
		internal TableCellPropertiesInfo(Native.TableCell cell) { mCell = cell; }
		public bool UseBackgroundColor { get { return mCell.mUseBackgroundColor; } set { mCell.mUseBackgroundColor = value; } }
		public bool UseLeftMargin { get { return mCell.mUseLeftMargin; } set { mCell.mUseLeftMargin = value; } }
		public bool UseTopMargin { get { return mCell.mUseTopMargin; } set { mCell.mUseTopMargin = value; } }
		public bool UseRightMargin { get { return mCell.mUseRightMargin; } set { mCell.mUseRightMargin = value; } }
		public bool UseBottomMargin { get { return mCell.mUseBottomMargin; } set { mCell.mUseBottomMargin = value; } }
	}

	public class TableCellProperties
	{
		private readonly Native.TableCell mCell;
		internal TableCellProperties(Native.TableCell cell) { mCell = cell; }
		public TableCellPropertiesInfo Info { get { return new TableCellPropertiesInfo(mCell); } }
		public TableCellBordersModel Borders { get { return new TableCellBordersModel(mCell); } }
		public bool UseLeftMargin { get { return mCell.mUseLeftMargin; } }
		public bool UseTopMargin { get { return mCell.mUseTopMargin; } }
		public bool UseRightMargin { get { return mCell.mUseRightMargin; } }
		public bool UseBottomMargin { get { return mCell.mUseBottomMargin; } }
	}

	public class TableCell
	{
		internal readonly Native.TableCell mCell;
		internal TableCell(Native.TableCell cell) { mCell = cell; }
		public int ColumnSpan { get { return mCell.mColumnSpan; } set { mCell.mColumnSpan = value; } }
		public MergingState VerticalMerging { get { return mCell.mVerticalMerging; } set { mCell.mVerticalMerging = value; } }
		public bool FitText { get { return mCell.mFitText; } set { mCell.mFitText = value; } }
		public TableCellProperties Properties { get { return new TableCellProperties(mCell); } }
		public System.Drawing.Color? BackgroundColor
		{
			get { return mCell.mUseBackgroundColor ? mCell.BackgroundColor : (System.Drawing.Color?)null; }
			set { if (value.HasValue) mCell.BackgroundColor = value.Value; else mCell.mUseBackgroundColor = false; }
		}
		public bool IsFirstCellInRow { get { return mCell.Index == 0; } }
		public bool IsLastCellInRow { get { return mCell.Index == mCell.mRow.mCells.Count - 1; } }
		public override bool Equals(object obj) { var o = obj as TableCell; return o != null && o.mCell == mCell; }
		public override int GetHashCode() { return mCell.GetHashCode(); }
	}

	public class TableCellCollection
	{
		private readonly Native.TableRow mRow;
		internal TableCellCollection(Native.TableRow row) { mRow = row; }
		public TableCell this[int index] { get { return new TableCell(mRow.mCells[index]); } }
	}

	public class TableRow
	{
		internal readonly NativeTableRow mRow;
		internal TableRow(NativeTableRow row) { mRow = row; }
		public bool CantSplit { get { return mRow.mCantSplit; } set { mRow.mCantSplit = value; } }
		public bool Header { get { return mRow.mHeader; } set { mRow.mHeader = value; } }
		public int IndexInTable { get { return mRow.Index; } }
		public TableCellCollection Cells { get { return new TableCellCollection(mRow); } }
	}

	public class Table
	{
		internal readonly NativeTable mTable;
		internal Table(NativeTable table) { mTable = table; }
	}

	public class InlinePictureProperties
	{
		public float ScaleX { get; set; }
		public float ScaleY { get; set; }
	}

	public class InlinePictureInfo
	{
		public float ScaleX { get; set; }
		public float ScaleY { get; set; }
	}

	public class InlinePictureRun
	{
		public Utils.RichEditImage Image { get; internal set; }
	}

	public class RunInlinePicturePropertiesChangedHistoryItem : Office.History.HistoryItem
	{
		public PieceTable PieceTable { get; internal set; }
		public RunIndex RunIndex { get; internal set; }
		public int? OldIndex { get; internal set; }
		public object GetObject() { return null; }
	}

	/// <summary>Model paragraph: a view of an API paragraph.</summary>
	public class Paragraph
	{
		internal readonly NativeParagraph mParagraph;
		internal Paragraph(NativeParagraph paragraph) { mParagraph = paragraph; }
		public int Length { get { return mParagraph.Length; } }
		public DocumentLogPosition LogPosition { get { return new DocumentLogPosition(mParagraph.Start); } }
		public NumberingListIndex NumberingListIndex { get { return mParagraph.mListIndex >= 0 ? new NumberingListIndex(mParagraph.mListIndex) : NumberingListIndex.NoNumberingList; } }
		public int GetOwnListLevelIndex() { return mParagraph.mListLevel; }
		public ParagraphStyle ParagraphStyle { get { return mParagraph.mStyle == null ? null : new ParagraphStyle { mStyle = mParagraph.mStyle, StyleName = mParagraph.mStyle.Name }; } }
		public TableCell GetCell() { return mParagraph.mCell == null ? null : new TableCell(mParagraph.mCell); }
		public Layout.BoxCollection BoxCollection { get { return new Layout.BoxCollection(); } }

		/// <summary>The paragraph's own tabs in twips (document units are 1/300 inch).</summary>
		public TabFormattingInfo GetTabs()
		{
			var result = new TabFormattingInfo();
			foreach (Native.TabInfo tab in mParagraph.BeginUpdateTabs(false))
				result.mItems.Add(new TabInfo((int)Math.Round(tab.Position * 4.8f), tab.Alignment, tab.Leader) { Deleted = tab.Deleted, IsDefault = tab.IsDefault });
			return result;
		}

		public void SetOwnTabs(TabFormattingInfo tabs)
		{
			var list = new Native.TabInfoCollection();
			foreach (TabInfo tab in tabs)
				list.Add(new Native.TabInfo { Position = tab.Position / 4.8f, Alignment = tab.Alignment, Leader = tab.Leader, Deleted = tab.Deleted, IsDefault = tab.IsDefault });
			mParagraph.EndUpdateTabs(list);
		}
	}

	public class ParagraphCollection
	{
		internal readonly Native.SubDocument mDocument;
		internal ParagraphCollection(Native.SubDocument document) { mDocument = document; }
		public int Count { get { return mDocument.mParagraphs.Count; } }
		public Paragraph this[ParagraphIndex index] { get { return new Paragraph(mDocument.mParagraphs[index]); } }
	}

	public class RunCollection
	{
		internal RunCollection() { }
		/// <summary>
		/// Holds no runs in this stub: the count is 0 and the indexer gives null for any index.
		/// DevExpress lists the text runs of the piece table instead.
		/// </summary>
		public int Count { get { return 0; } }
		public object this[RunIndex index] { get { return null; } }
	}

	public class PieceTable
	{
		internal readonly Native.SubDocument mDocument;
		internal PieceTable(Native.SubDocument document) { mDocument = document; }
		public ParagraphCollection Paragraphs { get { return new ParagraphCollection(mDocument); } }
		public RunCollection Runs { get { return new RunCollection(); } }

		public void ApplyCharacterStyle(DocumentLogPosition position, int length, int styleIndex)
		{
			Native.CharacterStyle style = mDocument.Main.CharacterStyles[styleIndex];
			Native.CharacterProperties properties = mDocument.BeginUpdateCharacters(mDocument.CreateRange(position, length));
			properties.Style = style;
			mDocument.EndUpdateCharacters(properties);
		}

		public void AddNumberingListToParagraph(Paragraph paragraph, NumberingListIndex listIndex, int levelIndex)
		{
			mDocument.Main.History.Record();
			paragraph.mParagraph.mListIndex = listIndex;
			paragraph.mParagraph.mListLevel = levelIndex;
			mDocument.Changed();
		}

		public void RemoveNumberingFromParagraph(Paragraph paragraph)
		{
			mDocument.Main.History.Record();
			paragraph.mParagraph.mListIndex = -1;
			mDocument.Changed();
		}
	}

	public class DocumentModelPosition
	{
		internal DocumentModelPosition(PieceTable pieceTable, int position)
		{
			int offset;
			ParagraphIndex = new ParagraphIndex(pieceTable.mDocument.Locate(position, out offset));
			LogPosition = new DocumentLogPosition(position);
		}
		public ParagraphIndex ParagraphIndex { get; private set; }
		public DocumentLogPosition LogPosition { get; private set; }
		/// <summary>
		/// Ignores the run index and always gives the position at document start 0 in this stub,
		/// whereas DevExpress gives the start of the given run.
		/// </summary>
		public static DocumentModelPosition FromRunStart(PieceTable pieceTable, RunIndex runIndex) { return new DocumentModelPosition(pieceTable, 0); }
		public static bool operator ==(DocumentModelPosition a, DocumentModelPosition b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : !ReferenceEquals(b, null) && a.LogPosition == b.LogPosition; }
		public static bool operator !=(DocumentModelPosition a, DocumentModelPosition b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj as DocumentModelPosition; }
		public override int GetHashCode() { return LogPosition.GetHashCode(); }
	}

	public static class PositionConverter
	{
		public static DocumentModelPosition ToDocumentModelPosition(PieceTable pieceTable, DocumentLogPosition position)
		{
			return new DocumentModelPosition(pieceTable, position);
		}
	}

	public class ParagraphAndLogPositionComparable
	{
		public ParagraphAndLogPositionComparable(DocumentLogPosition position) { Position = position; }
		internal DocumentLogPosition Position { get; private set; }
	}

	public class InputPosition
	{
		public DocumentLogPosition LogPosition { get; internal set; }
		public int CharacterStyleIndex { get; set; }
		public CharacterFormattingBase CharacterFormatting { get; } = new CharacterFormattingBase();
	}

	public class DocumentProperties
	{
		public int DefaultTabWidth { get; set; } = 720;
	}

	public class InlinePictureInfoCache
	{
		/// <summary>
		/// Empty in this stub, with count 0 and null for any index, whereas DevExpress caches the
		/// info of the document's inline pictures.
		/// </summary>
		public int Count { get { return 0; } }
		public InlinePictureInfo this[int index] { get { return null; } }
	}

	public class DocumentCache
	{
		public InlinePictureInfoCache InlinePictureInfoCache { get; } = new InlinePictureInfoCache();
	}

	public class SelectionModel
	{
		private readonly Native.Document mDocument;
		internal SelectionModel(Native.Document document) { mDocument = document; }
		public DocumentLogPosition Start { get { return new DocumentLogPosition(mDocument.Selection.Start.ToInt()); } }
		public DocumentLogPosition End { get { return new DocumentLogPosition(mDocument.Selection.End.ToInt()); } }
		public DocumentLogPosition NormalizedStart { get { return Start; } }
		public DocumentLogPosition NormalizedEnd { get { return End; } }
		public Tables.Native.SelectedCellsCollection SelectedCells { get { return new Tables.Native.SelectedCellsCollection(mDocument); } }
	}

	public class NumberingListCollection
	{
		private readonly Native.Document mDocument;
		internal NumberingListCollection(Native.Document document) { mDocument = document; }
		public NumberingList this[NumberingListIndex index] { get { return new NumberingList(mDocument.NumberingLists[index]); } }
	}

	/// <summary>Model of a control's document: a view over the API document.</summary>
	public class DocumentModel
	{
		internal readonly Native.Document mDocument;
		internal DocumentModel(Native.Document document) { mDocument = document; }
		public DocumentModel() : this(new Native.Document()) { }

		public Office.History.DocumentHistory History { get { return mDocument.History; } }
		public PieceTable MainPieceTable { get { return new PieceTable(mDocument); } }
		public SelectionModel Selection { get { return new SelectionModel(mDocument); } }
		public NumberingListCollection NumberingLists { get { return new NumberingListCollection(mDocument); } }
		public DocumentCache Cache { get; } = new DocumentCache();
		public DocumentProperties DocumentProperties { get; } = new DocumentProperties();
		public Layout.DocumentLayoutUnitConverter LayoutUnitConverter { get; } = new Layout.DocumentLayoutUnitConverter();
		public Layout.DocumentLayoutUnitConverter ToDocumentLayoutUnitConverter { get { return LayoutUnitConverter; } }

		public StyleCollectionBase<CharacterStyle> CharacterStyles
		{
			get { return new StyleCollectionBase<CharacterStyle>(mDocument.CharacterStyles.mItems.Select(s => new CharacterStyle { StyleName = s.Name }).ToList()); }
		}

		private readonly Dictionary<Type, object> mServices = new Dictionary<Type, object>();
		public void AddService(Type type, object service) { mServices[type] = service; }
	}

	/// <summary>Converts to and from the model units of a document model kept in document units (1/300 inch).</summary>
	public class DocumentModelUnitDocumentConverter
	{
		public int TwipsToModelUnits(int value) { return (int)Math.Round(value / 4.8); }
		public float InchesToModelUnitsF(float value) { return value * 300f; }
	}

	public static class RichEditAlgorithms
	{
		/// <summary>Index of the paragraph holding a position, or the complement of where it would go.</summary>
		public static ParagraphIndex BinarySearch(ParagraphCollection paragraphs, ParagraphAndLogPositionComparable comparable)
		{
			int pos = comparable.Position;
			int total = paragraphs.mDocument.TotalLength;
			if (pos < 0) return new ParagraphIndex(~0);
			if (pos >= total) return new ParagraphIndex(~paragraphs.Count);
			int offset;
			return new ParagraphIndex(paragraphs.mDocument.Locate(pos, out offset));
		}
	}
}
