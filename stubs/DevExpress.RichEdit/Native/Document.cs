/*
 * Stand-in for the DevExpress rich-text document API (XtraRichEdit.API.Native SubDocument and
 * Document, DocumentPosition, DocumentRange). Behind it is a plain in-memory document: a list of
 * paragraphs, each a list of runs (text or an inline image) with their own character formatting
 * and a style, ending in a paragraph mark that counts as one position. Tables mark the paragraphs
 * of their cells; fields, bookmarks and hyperlinks are ranges kept in step with edits. Positions
 * handed out are moved along when text before them is inserted or deleted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.XtraRichEdit.API.Native.Implementation;
using DevExpress.XtraRichEdit.Export;
using DevExpress.XtraRichEdit.Internal;

namespace DevExpress.XtraRichEdit.API.Native
{
	/// <summary>A position in a document; moved along by later edits before it.</summary>
	public class DocumentPosition : IComparable<DocumentPosition>
	{
		/// <summary>
		/// Each DocumentPosition registers itself with its part through a weak reference. Every
		/// insert or delete shifts the live positions in place, so ranges, bookmarks and hyperlinks
		/// follow the text, and positions inside a deleted span collapse to its start. Text edits
		/// go through InsertTextCore, InsertRun and DeleteCore, which record history and then call
		/// Changed. Changed drops the cached paragraph starts and raises ContentChanged unless an
		/// update is open.
		/// </summary>
		internal readonly SubDocument mDocument;
		internal int mPos;

		internal DocumentPosition(SubDocument document, int pos)
		{
			mDocument = document;
			mPos = pos;
			document.Track(this);
		}

		public int ToInt() { return mPos; }
		public override string ToString() { return mPos.ToString(); }
		public int CompareTo(DocumentPosition other) { return mPos.CompareTo(other.mPos); }
		public override bool Equals(object obj) { var o = obj as DocumentPosition; return o != null && o.mPos == mPos && o.mDocument == mDocument; }
		public override int GetHashCode() { return mPos; }
		public static bool operator ==(DocumentPosition a, DocumentPosition b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
		public static bool operator !=(DocumentPosition a, DocumentPosition b) { return !(a == b); }
		public static bool operator <(DocumentPosition a, DocumentPosition b) { return a.mPos < b.mPos; }
		public static bool operator >(DocumentPosition a, DocumentPosition b) { return a.mPos > b.mPos; }
		public static bool operator <=(DocumentPosition a, DocumentPosition b) { return a.mPos <= b.mPos; }
		public static bool operator >=(DocumentPosition a, DocumentPosition b) { return a.mPos >= b.mPos; }
	}

	/// <summary>A range of a document, from Start up to (not including) End.</summary>
	public class DocumentRange
	{
		internal readonly SubDocument mDocument;
		private readonly DocumentPosition mStart;
		private readonly DocumentPosition mEnd;

		internal DocumentRange(SubDocument document, int start, int length)
		{
			mDocument = document;
			mStart = new DocumentPosition(document, start);
			mEnd = new DocumentPosition(document, start + Math.Max(0, length));
		}

		public DocumentPosition Start { get { return mStart; } }
		public DocumentPosition End { get { return mEnd; } }
		public int Length { get { return Math.Max(0, mEnd.mPos - mStart.mPos); } }
		public bool Contains(DocumentPosition position) { return position.mPos >= mStart.mPos && position.mPos <= mEnd.mPos; }
		public override string ToString() { return string.Format("[{0}, {1})", mStart.mPos, mEnd.mPos); }
	}

	/// <summary>One piece of a paragraph: text with one formatting, or an inline image.</summary>
	internal class TextRun
	{
		public string Text = "";
		public CharFormat Format = new CharFormat();
		public CharacterStyle Style;
		public DocumentImage Image;
		public FieldMark Mark;

		public int Length { get { return Text.Length; } }

		public TextRun CloneEmpty()
		{
			return new TextRun { Format = Format.Clone(), Style = Style };
		}
	}

	internal enum FieldMark { None, Start, Separator, End }

	/// <summary>A document part: the main body, or a header or footer.</summary>
	public class SubDocument
	{
		internal readonly List<NativeParagraph> mParagraphs = new List<NativeParagraph>();
		internal readonly List<NativeTable> mTables = new List<NativeTable>();
		internal readonly List<Field> mFields = new List<Field>();
		internal readonly List<Bookmark> mBookmarks = new List<Bookmark>();
		internal readonly List<Hyperlink> mHyperlinks = new List<Hyperlink>();
		private readonly List<WeakReference> mPositions = new List<WeakReference>();
		private int mPruneAt = 256;
		private int[] mStarts;
		internal Document mMain;
		private FieldCollection mFieldCollection;
		private ParagraphCollection mParagraphCollection;
		private TableCollection mTableCollection;
		private BookmarkCollection mBookmarkCollection;
		private HyperlinkCollection mHyperlinkCollection;

		internal SubDocument(Document main)
		{
			mMain = main ?? (Document)this;
			mParagraphs.Add(new NativeParagraph(this));
		}

		internal Document Main { get { return mMain; } }

		#region Positions and structure

		internal void Track(DocumentPosition position)
		{
			mPositions.Add(new WeakReference(position));
			if (mPositions.Count > mPruneAt)
			{
				mPositions.RemoveAll(w => !w.IsAlive);
				mPruneAt = Math.Max(256, mPositions.Count * 2);
			}
		}

		internal void Changed()
		{
			mStarts = null;
			Main.OnChanged();
		}

		internal int ParagraphStart(int index)
		{
			if (mStarts == null || mStarts.Length != mParagraphs.Count)
			{
				mStarts = new int[mParagraphs.Count];
				int pos = 0;
				for (int i = 0; i < mParagraphs.Count; i++) { mStarts[i] = pos; pos += mParagraphs[i].Length; }
			}
			return mStarts[index];
		}

		internal int TotalLength
		{
			get { int last = mParagraphs.Count - 1; return ParagraphStart(last) + mParagraphs[last].Length; }
		}

		internal int IndexOf(NativeParagraph paragraph) { return mParagraphs.IndexOf(paragraph); }

		/// <summary>Finds the paragraph holding a position and the offset in it.</summary>
		internal int Locate(int pos, out int offset)
		{
			pos = Math.Max(0, Math.Min(pos, TotalLength - 1));
			ParagraphStart(0);
			int lo = 0, hi = mParagraphs.Count - 1;
			while (lo < hi)
			{
				int mid = (lo + hi + 1) / 2;
				if (mStarts[mid] <= pos) lo = mid; else hi = mid - 1;
			}
			offset = pos - mStarts[lo];
			return lo;
		}

		private void ShiftPositions(int at, int delta, bool deleting)
		{
			foreach (WeakReference w in mPositions)
			{
				var p = w.Target as DocumentPosition;
				if (p == null) continue;
				if (deleting)
				{
					int end = at - delta;
					if (p.mPos >= end) p.mPos += delta;
					else if (p.mPos > at) p.mPos = at;
				}
				else if (p.mPos > at) p.mPos += delta;
			}
		}

		internal void ShiftAfterInsert(int pos, int length) { ShiftPositions(pos, length, false); }
		internal void ShiftAfterDelete(int start, int length) { ShiftPositions(start, -length, true); }

		internal int ClampInsert(int pos) { return Math.Max(0, Math.Min(pos, TotalLength - 1)); }

		#endregion

		#region Text editing core

		/// <summary>Inserts text (\r or \n starts a new paragraph) at a position; returns the range inserted.</summary>
		internal DocumentRange InsertTextCore(int pos, string text, TextRun formatFrom = null)
		{
			pos = ClampInsert(pos);
			text = (text ?? "").Replace("\r\n", "\r").Replace('\n', '\r').Replace('\v', '\r');
			int start = pos;
			Main.History.Record();
			string[] segments = text.Split('\r');
			for (int i = 0; i < segments.Length; i++)
			{
				if (i > 0)
				{
					SplitParagraph(pos);
					ShiftPositions(pos, 1, false);
					pos++;
				}
				if (segments[i].Length == 0) continue;
				int offset;
				NativeParagraph para = mParagraphs[Locate(pos, out offset)];
				para.InsertString(offset, segments[i], formatFrom);
				mStarts = null;
				ShiftPositions(pos, segments[i].Length, false);
				pos += segments[i].Length;
			}
			Changed();
			return new DocumentRange(this, start, text.Length);
		}

		/// <summary>Splits the paragraph at a position; the new (second) one takes the same formatting.</summary>
		internal NativeParagraph SplitParagraph(int pos)
		{
			int offset;
			int index = Locate(pos, out offset);
			NativeParagraph para = mParagraphs[index];
			NativeParagraph next = para.CloneFormatting();
			int runIndex = para.SplitRunsAt(offset);
			next.mRuns.AddRange(para.mRuns.Skip(runIndex));
			para.mRuns.RemoveRange(runIndex, para.mRuns.Count - runIndex);
			mParagraphs.Insert(index + 1, next);
			mStarts = null;
			return next;
		}

		/// <summary>Inserts a run (an image or a field mark) of length one.</summary>
		internal void InsertRun(int pos, TextRun run)
		{
			pos = ClampInsert(pos);
			Main.History.Record();
			int offset;
			NativeParagraph para = mParagraphs[Locate(pos, out offset)];
			int runIndex = para.SplitRunsAt(offset);
			TextRun near = runIndex > 0 ? para.mRuns[runIndex - 1] : (runIndex < para.mRuns.Count ? para.mRuns[runIndex] : null);
			if (near != null && run.Style == null) { run.Style = near.Style; if (run.Image == null) run.Format = near.Format.Clone(); }
			para.mRuns.Insert(runIndex, run);
			ShiftPositions(pos, 1, false);
			Changed();
		}

		internal void DeleteCore(int start, int length)
		{
			int total = TotalLength;
			start = Math.Max(0, Math.Min(start, total - 1));
			int end = Math.Min(start + Math.Max(0, length), total - 1);
			if (end <= start) return;
			Main.History.Record();
			int startOffset, endOffset;
			int first = Locate(start, out startOffset);
			int last = Locate(end, out endOffset);
			NativeParagraph firstPara = mParagraphs[first];
			if (first == last)
			{
				firstPara.RemoveText(startOffset, endOffset - startOffset);
			}
			else if (startOffset == 0)
			{
				mParagraphs[last].RemoveText(0, endOffset);
				mParagraphs.RemoveRange(first, last - first);
			}
			else
			{
				NativeParagraph lastPara = mParagraphs[last];
				firstPara.RemoveText(startOffset, firstPara.TextLength - startOffset);
				lastPara.RemoveText(0, endOffset);
				firstPara.mRuns.AddRange(lastPara.mRuns);
				mParagraphs.RemoveRange(first + 1, last - first);
			}
			mStarts = null;
			ShiftPositions(start, -(end - start), true);
			CleanTables();
			mFields.RemoveAll(f => !f.IsLive);
			Changed();
		}

		/// <summary>Drops cells, rows and tables left without paragraphs.</summary>
		internal void CleanTables()
		{
			var live = new HashSet<TableCell>(mParagraphs.Where(p => p.mCell != null).Select(p => p.mCell));
			foreach (NativeTable table in mTables.ToList())
			{
				foreach (NativeTableRow row in table.mRows.ToList())
				{
					row.mCells.RemoveAll(c => !live.Contains(c));
					if (row.mCells.Count == 0) table.mRows.Remove(row);
				}
				if (table.mRows.Count == 0) mTables.Remove(table);
			}
		}

		/// <summary>Pairs the field marks of the runs into fields, keeping the field objects already made.</summary>
		internal void RebuildFields()
		{
			var known = mFields.ToDictionary(f => f.mStart);
			var result = new List<Field>();
			var open = new Stack<TextRun[]>();
			foreach (NativeParagraph p in mParagraphs)
				foreach (TextRun r in p.mRuns)
				{
					if (r.Mark == FieldMark.Start) open.Push(new TextRun[] { r, null });
					else if (r.Mark == FieldMark.Separator && open.Count > 0) open.Peek()[1] = r;
					else if (r.Mark == FieldMark.End && open.Count > 0)
					{
						TextRun[] marks = open.Pop();
						if (marks[1] == null) continue;
						Field f;
						result.Add(known.TryGetValue(marks[0], out f) ? f : new Field(this, marks[0], marks[1], r));
					}
				}
			mFields.Clear();
			mFields.AddRange(result);
		}

		/// <summary>Position of a run in this part, or -1 when it is no longer here.</summary>
		internal int PositionOf(TextRun run)
		{
			int pos = 0;
			foreach (NativeParagraph p in mParagraphs)
			{
				foreach (TextRun r in p.mRuns) { if (r == run) return pos; pos += r.Length; }
				pos++;
			}
			return -1;
		}

		internal IEnumerable<KeyValuePair<int, TextRun>> RunsIn(int start, int end)
		{
			for (int i = 0; i < mParagraphs.Count; i++)
			{
				int ps = ParagraphStart(i);
				NativeParagraph p = mParagraphs[i];
				if (ps + p.Length <= start) continue;
				if (ps >= end) break;
				int pos = ps;
				foreach (TextRun run in p.mRuns)
				{
					if (pos + run.Length > start && pos < end) yield return new KeyValuePair<int, TextRun>(pos, run);
					pos += run.Length;
				}
			}
		}

		/// <summary>Splits runs so that [start, end) is made of whole runs; returns those runs.</summary>
		internal List<TextRun> IsolateRuns(int start, int end)
		{
			var result = new List<TextRun>();
			for (int i = 0; i < mParagraphs.Count; i++)
			{
				int ps = ParagraphStart(i);
				NativeParagraph p = mParagraphs[i];
				if (ps + p.Length <= start) continue;
				if (ps >= end) break;
				int a = p.SplitRunsAt(Math.Max(0, start - ps));
				int b = p.SplitRunsAt(Math.Min(p.TextLength, end - ps));
				for (int r = a; r < b; r++) result.Add(p.mRuns[r]);
			}
			return result;
		}

		internal List<NativeParagraph> ParagraphsIn(int start, int end)
		{
			var result = new List<NativeParagraph>();
			int offset;
			int first = Locate(start, out offset);
			int last = end > start ? Locate(end - 1, out offset) : first;
			for (int i = first; i <= last; i++) result.Add(mParagraphs[i]);
			return result;
		}

		internal string PlainText(int start, int end, PlainTextDocumentExporterOptions options)
		{
			var sb = new StringBuilder();
			var codes = new Stack<bool>();
			bool markers = options != null && options.FieldCodeStartMarker != null;
			end = Math.Min(end, TotalLength);
			for (int i = 0; i < mParagraphs.Count; i++)
			{
				int ps = ParagraphStart(i);
				NativeParagraph p = mParagraphs[i];
				if (ps + p.Length <= start) continue;
				if (ps >= end) break;
				int pos = ps;
				foreach (TextRun run in p.mRuns)
				{
					bool markInRange = pos >= start && pos < end;
					if (run.Mark == FieldMark.Start && markInRange) codes.Push(true);
					else if (run.Mark == FieldMark.Separator && codes.Count > 0) { codes.Pop(); codes.Push(false); }
					else if (run.Mark == FieldMark.End && codes.Count > 0) codes.Pop();
					int codeDepth = codes.Count(c => c) - (run.Mark == FieldMark.Start ? 1 : 0);
					int a = Math.Max(start, pos), b = Math.Min(end, pos + run.Length);
					if (a < b)
					{
						if (run.Mark != FieldMark.None)
						{
							if (markers)
								sb.Append(run.Mark == FieldMark.Start ? options.FieldCodeStartMarker : run.Mark == FieldMark.Separator ? options.FieldCodeEndMarker : options.FieldResultEndMarker);
						}
						else if (run.Image == null && (markers || codeDepth == 0) && (options == null || options.ExportHiddenText || !(EffectiveFormat(p, run).Hidden ?? false)))
							sb.Append(run.Text, a - pos, b - a);
					}
					pos += run.Length;
				}
				if (ps + p.Length - 1 >= start && ps + p.Length - 1 < end && i < mParagraphs.Count - 1) sb.Append("\r\n");
			}
			return sb.ToString();
		}

		/// <summary>The text of a range as positions count it (fields show code and result; images \uFFFC).</summary>
		internal string RawText(int start, int end)
		{
			var sb = new StringBuilder();
			foreach (KeyValuePair<int, TextRun> pair in RunsIn(start, end))
			{
				int a = Math.Max(start, pair.Key), b = Math.Min(end, pair.Key + pair.Value.Length);
				sb.Append(pair.Value.Text, a - pair.Key, b - a);
			}
			for (int i = 0; i < mParagraphs.Count; i++)
			{
				int mark = ParagraphStart(i) + mParagraphs[i].Length - 1;
				if (mark >= start && mark < end) sb.Insert(RawOffset(start, mark), '\r');
			}
			return sb.ToString();
		}

		private int RawOffset(int start, int mark) { return mark - start; }

		internal CharFormat EffectiveFormat(NativeParagraph paragraph, TextRun run)
		{
			var f = run != null ? run.Format.Clone() : new CharFormat();
			for (CharacterStyle s = run != null ? run.Style : null; s != null; s = s.Parent) f.Inherit(s.mFormat);
			for (ParagraphStyle s = paragraph.mStyle; s != null; s = s.Parent) { if (s.LinkedStyle != null) f.Inherit(s.LinkedStyle.mFormat); f.Inherit(s.mCharFormat); }
			f.Inherit(Main.mDefaultCharFormat);
			return f;
		}

		internal ParaFormat EffectiveParaFormat(NativeParagraph paragraph)
		{
			var f = paragraph.mFormat.Clone();
			for (ParagraphStyle s = paragraph.mStyle; s != null; s = s.Parent) f.Inherit(s.mParaFormat);
			f.Inherit(Main.mDefaultParaFormat);
			return f;
		}

		#endregion

		#region Public API

		public DocumentRange Range { get { return new DocumentRange(this, 0, TotalLength); } }

		public DocumentPosition CreatePosition(int start) { return new DocumentPosition(this, Math.Max(0, Math.Min(start, TotalLength))); }

		public DocumentRange CreateRange(int start, int length)
		{
			start = Math.Max(0, Math.Min(start, TotalLength));
			return new DocumentRange(this, start, Math.Min(length, TotalLength - start));
		}

		public DocumentRange CreateRange(DocumentPosition start, int length) { return CreateRange(start.ToInt(), length); }

		public DocumentRange InsertText(DocumentPosition position, string text) { return InsertTextCore(position.ToInt(), text); }

		public DocumentRange AppendText(string text) { return InsertTextCore(TotalLength - 1, text); }

		public void Delete(DocumentRange range) { DeleteCore(range.Start.ToInt(), range.Length); }

		public void Replace(DocumentRange range, string text)
		{
			int start = range.Start.ToInt();
			TextRun format = RunsIn(start, start + Math.Max(1, range.Length)).Select(p => p.Value).FirstOrDefault();
			DeleteCore(start, range.Length);
			range.End.mPos = InsertTextCore(start, text, format).End.ToInt();
		}

		public string GetText(DocumentRange range) { return PlainText(range.Start.ToInt(), range.End.ToInt(), null); }

		public string GetText(DocumentRange range, PlainTextDocumentExporterOptions options) { return PlainText(range.Start.ToInt(), range.End.ToInt(), options); }

		public ParagraphCollection Paragraphs { get { return mParagraphCollection ?? (mParagraphCollection = new ParagraphCollection(this)); } }

		public TableCollection Tables { get { return mTableCollection ?? (mTableCollection = new TableCollection(this)); } }

		public FieldCollection Fields { get { return mFieldCollection ?? (mFieldCollection = new FieldCollection(this)); } }

		public BookmarkCollection Bookmarks { get { return mBookmarkCollection ?? (mBookmarkCollection = new BookmarkCollection(this)); } }

		public HyperlinkCollection Hyperlinks { get { return mHyperlinkCollection ?? (mHyperlinkCollection = new HyperlinkCollection(this)); } }

		public NativeParagraph GetParagraph(DocumentPosition position)
		{
			int offset;
			return mParagraphs[Locate(position.ToInt(), out offset)];
		}

		public ReadOnlyParagraphCollection GetParagraphs(DocumentRange range)
		{
			return new ReadOnlyParagraphCollection(ParagraphsIn(range.Start.ToInt(), range.End.ToInt()).Cast<Paragraph>().ToList());
		}

		public TableCell GetTableCell(DocumentPosition position) { return GetParagraph(position).mCell; }

		public CharacterProperties BeginUpdateCharacters(DocumentRange range) { return new RangeCharacterProperties(this, range.Start.ToInt(), range.End.ToInt()); }
		public void EndUpdateCharacters(CharacterProperties properties) { Changed(); }

		public ParagraphProperties BeginUpdateParagraphs(DocumentRange range) { return new RangeParagraphProperties(this, range.Start.ToInt(), range.End.ToInt()); }
		public void EndUpdateParagraphs(ParagraphProperties properties) { Changed(); }

		public DocumentImageCollection GetImages(DocumentRange range)
		{
			var result = new DocumentImageCollection();
			int start = range.Start.ToInt(), end = range.End.ToInt();
			foreach (KeyValuePair<int, TextRun> pair in RunsIn(start, Math.Max(end, start + 1)))
			{
				if (pair.Value.Image != null && (pair.Key < end || (end == start && pair.Key == start)))
				{
					pair.Value.Image.mRange = new DocumentRange(this, pair.Key, 1);
					result.Add(pair.Value.Image);
				}
			}
			return result;
		}

		public DocumentImage InsertImage(DocumentPosition position, Image image)
		{
			var documentImage = new DocumentImage(this, new Utils.RichEditImage(image));
			InsertRun(position.ToInt(), new TextRun { Text = "\uFFFC", Image = documentImage });
			documentImage.mRange = new DocumentRange(this, position.ToInt(), 1);
			return documentImage;
		}

		public Bookmark CreateBookmark(DocumentRange range, string name) { return Bookmarks.Create(range, name); }
		public Bookmark CreateBookmark(DocumentPosition start, int length, string name) { return Bookmarks.Create(CreateRange(start, length), name); }

		public Hyperlink CreateHyperlink(DocumentRange range)
		{
			var link = new Hyperlink(CreateRange(range.Start, range.Length));
			mHyperlinks.Add(link);
			Changed();
			return link;
		}

		public DocumentRange[] FindAll(string text, SearchOptions options) { return FindAll(text, options, Range); }

		public DocumentRange[] FindAll(string text, SearchOptions options, DocumentRange range)
		{
			var result = new List<DocumentRange>();
			if (string.IsNullOrEmpty(text)) return result.ToArray();
			int start = range.Start.ToInt();
			string raw = RawText(start, range.End.ToInt());
			StringComparison cmp = (options & SearchOptions.CaseSensitive) != 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			string find = text.Replace("\r\n", "\r").Replace('\n', '\r');
			for (int i = raw.IndexOf(find, cmp); i >= 0; i = raw.IndexOf(find, i + Math.Max(1, find.Length), cmp))
			{
				if ((options & SearchOptions.WholeWord) != 0 && !IsWholeWord(raw, i, find.Length)) continue;
				result.Add(new DocumentRange(this, start + i, find.Length));
			}
			return result.ToArray();
		}

		private static bool IsWholeWord(string text, int index, int length)
		{
			return (index == 0 || !char.IsLetterOrDigit(text[index - 1])) && (index + length >= text.Length || !char.IsLetterOrDigit(text[index + length]));
		}

		public ISearchResult StartSearch(string text, SearchOptions options, SearchDirection direction, DocumentRange range)
		{
			return new SearchResult(FindAll(text, options, range), direction == SearchDirection.Backward);
		}

		public IRegexSearchResult StartSearch(Regex regex, DocumentRange range)
		{
			int start = range.Start.ToInt();
			var found = regex.Matches(RawText(start, range.End.ToInt())).Cast<Match>().ToList();
			return new SearchResult(found.Select(m => new DocumentRange(this, start + m.Index, m.Length)).ToArray(), false);
		}

		public DocumentRange InsertDocumentContent(DocumentPosition position, DocumentRange source, InsertOptions options)
		{
			return DocumentContent.Copy(source.mDocument, source.Start.ToInt(), source.End.ToInt(), this, position.ToInt(), options);
		}

		public DocumentRange InsertDocumentContent(DocumentPosition position, Stream stream, DocumentFormat format) { return InsertDocumentContent(position, stream, format, InsertOptions.KeepSourceFormatting); }

		public DocumentRange InsertDocumentContent(DocumentPosition position, Stream stream, DocumentFormat format, InsertOptions options)
		{
			Document source = DocumentContent.Load(stream, format);
			return DocumentContent.Copy(source, 0, source.TotalLength - 1, this, position.ToInt(), options);
		}

		public DocumentRange AppendDocumentContent(DocumentRange source, InsertOptions options) { return InsertDocumentContent(CreatePosition(TotalLength - 1), source, options); }

		public DocumentRange AppendDocumentContent(Stream stream, DocumentFormat format) { return InsertDocumentContent(CreatePosition(TotalLength - 1), stream, format); }

		public byte[] GetOpenXmlBytes(DocumentRange range)
		{
			var copy = new Document();
			DocumentContent.Copy(this, range.Start.ToInt(), range.End.ToInt(), copy, 0, InsertOptions.KeepSourceFormatting);
			var stream = new MemoryStream();
			copy.SaveDocument(stream, DocumentFormat.OpenXml);
			return stream.ToArray();
		}

		public void BeginUpdate() { Main.mUpdateCount++; Main.History.BeginTransaction(); }
		public void EndUpdate()
		{
			if (Main.mUpdateCount == 0) return;
			Main.History.EndTransaction();
			if (--Main.mUpdateCount == 0 && Main.mChangedInUpdate) Main.OnChanged();
		}

		#endregion
	}

	/// <summary>The main document of a control or server, with styles, lists and sections.</summary>
	public class Document : SubDocument
	{
		internal readonly CharFormat mDefaultCharFormat = CharFormat.Defaults();
		internal readonly ParaFormat mDefaultParaFormat = ParaFormat.Defaults();
		internal readonly List<Section> mSections = new List<Section>();
		internal int mUpdateCount;
		/// <summary>Set by a change made inside BeginUpdate/EndUpdate, which then reports it once.</summary>
		internal bool mChangedInUpdate;
		internal DocumentRange mSelection;
		private CharacterStyleCollection mCharacterStyles;
		private ParagraphStyleCollection mParagraphStyles;
		private TableStyleCollection mTableStyles;
		private NativeNumberingListCollection mNumberingLists;
		private NativeAbstractNumberingListCollection mAbstractNumberingLists;
		private SectionCollection mSectionCollection;
		internal readonly Office.History.DocumentHistory mHistory;
		internal event EventHandler ContentChanged;

		public Document() : base(null)
		{
			mHistory = new Office.History.DocumentHistory(this);
			mCharacterStyles = new CharacterStyleCollection(this);
			mParagraphStyles = new ParagraphStyleCollection(this);
			mTableStyles = new TableStyleCollection(this);
			mNumberingLists = new NativeNumberingListCollection(this);
			mAbstractNumberingLists = new NativeAbstractNumberingListCollection(this);
			mSectionCollection = new SectionCollection(this);
			ResetContent();
		}

		/// <summary>Empties the document: one paragraph, default styles, one section.</summary>
		internal void ResetContent()
		{
			mParagraphs.Clear();
			mTables.Clear(); mFields.Clear(); mBookmarks.Clear(); mHyperlinks.Clear();
			mCharacterStyles.mItems.Clear(); mParagraphStyles.mItems.Clear(); mTableStyles.mItems.Clear();
			mNumberingLists.mItems.Clear(); mAbstractNumberingLists.mItems.Clear();
			mSections.Clear();
			var defaultCharacter = new CharacterStyle { mName = "Default Paragraph Font" };
			mCharacterStyles.mItems.Add(defaultCharacter);
			var normal = new NativeParagraphStyle { mName = "Normal" };
			mParagraphStyles.mItems.Add(normal);
			var paragraph = new NativeParagraph(this) { mStyle = normal };
			mParagraphs.Add(paragraph);
			mSections.Add(new Section(this));
			mSelection = null;
			Changed();
		}

		internal void OnChanged()
		{
			mChangedInUpdate = mUpdateCount > 0;
			if (mUpdateCount == 0 && ContentChanged != null) ContentChanged(this, EventArgs.Empty);
		}

		internal Office.History.DocumentHistory History { get { return mHistory; } }

		public DocumentUnit Unit { get; set; } = DocumentUnit.Document;

		public DocumentRange Selection
		{
			get
			{
				if (mSelection == null || mSelection.End.ToInt() > TotalLength) mSelection = CreateRange(0, 0);
				return mSelection;
			}
			set { mSelection = value == null ? null : CreateRange(value.Start.ToInt(), value.Length); Main.OnSelectionChanged(); }
		}

		internal event EventHandler SelectionChanged;
		internal void OnSelectionChanged() { if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty); }

		public DocumentPosition CaretPosition
		{
			get { return Selection.End; }
			set { Selection = CreateRange(value, 0); }
		}

		public CharacterStyleCollection CharacterStyles { get { return mCharacterStyles; } }
		public ParagraphStyleCollection ParagraphStyles { get { return mParagraphStyles; } }
		public NativeNumberingListCollection NumberingLists { get { return mNumberingLists; } }
		public NativeAbstractNumberingListCollection AbstractNumberingLists { get { return mAbstractNumberingLists; } }
		public SectionCollection Sections { get { return mSectionCollection; } }

		public Section GetSection(DocumentPosition position)
		{
			int offset;
			int index = Locate(position.ToInt(), out offset);
			Section result = mSections[0];
			foreach (Section section in mSections)
			{
				int start = section.mFirstParagraph == null ? 0 : IndexOf(section.mFirstParagraph);
				if (start >= 0 && start <= index) result = section;
			}
			return result;
		}

		public Section AppendSection()
		{
			NativeParagraph next = SplitParagraph(TotalLength - 1);
			var section = new Section(this) { mFirstParagraph = next };
			Section last = mSections[mSections.Count - 1];
			section.CopyPageFrom(last);
			mSections.Add(section);
			Changed();
			return section;
		}

		public void SaveDocument(Stream stream, DocumentFormat format) { DocumentContent.Save(this, stream, format); }

		public void LoadDocument(Stream stream, DocumentFormat format)
		{
			TakeContentFrom(DocumentContent.Load(stream, format));
		}

		/// <summary>Moves another document's whole content into this one.</summary>
		internal void TakeContentFrom(Document other)
		{
			ResetContent();
			mParagraphs.Clear();
			foreach (NativeParagraph p in other.mParagraphs) { p.mOwner = this; mParagraphs.Add(p); }
			mTables.AddRange(other.mTables); foreach (NativeTable t in mTables) t.mDocument = this;
			mFields.AddRange(other.mFields.Select(f => new Field(this, f.mStart, f.mSeparator, f.mEnd)));
			mBookmarks.AddRange(other.mBookmarks.Select(b => new Bookmark(CreateRange(b.Range.Start.ToInt(), b.Range.Length), b.Name)));
			mHyperlinks.AddRange(other.mHyperlinks.Select(h => h.MoveTo(this)));
			mCharacterStyles.mItems.Clear(); mCharacterStyles.mItems.AddRange(other.mCharacterStyles.mItems);
			mParagraphStyles.mItems.Clear(); mParagraphStyles.mItems.AddRange(other.mParagraphStyles.mItems);
			mTableStyles.mItems.Clear(); mTableStyles.mItems.AddRange(other.mTableStyles.mItems);
			mAbstractNumberingLists.mItems.AddRange(other.mAbstractNumberingLists.mItems);
			mNumberingLists.mItems.AddRange(other.mNumberingLists.mItems);
			mSections.Clear();
			foreach (Section s in other.mSections) { s.mDocument = this; mSections.Add(s); }
			CopyDefaults(other);
			Changed();
		}

		internal void CopyDefaults(Document other)
		{
			var c = other.mDefaultCharFormat; var p = other.mDefaultParaFormat;
			mDefaultCharFormat.FontName = c.FontName; mDefaultCharFormat.FontSize = c.FontSize;
			mDefaultParaFormat.SpacingAfter = p.SpacingAfter; mDefaultParaFormat.SpacingBefore = p.SpacingBefore;
		}
	}

	/// <summary>
	/// In this stub ISearchResult has only CurrentResult and FindNext, while the DevExpress
	/// interface also offers Replace and ReplaceAll.
	/// </summary>
	public interface ISearchResult
	{
		DocumentRange CurrentResult { get; }
		bool FindNext();
	}

	public interface IRegexSearchResult : ISearchResult
	{
	}

	internal class SearchResult : IRegexSearchResult
	{
		private readonly DocumentRange[] mFound;
		private readonly bool mBackward;
		private int mIndex = -1;

		public SearchResult(DocumentRange[] found, bool backward)
		{
			mFound = found; mBackward = backward;
		}

		public DocumentRange CurrentResult { get { return mIndex >= 0 && mIndex < mFound.Length ? mFound[Slot] : null; } }
		private int Slot { get { return mBackward ? mFound.Length - 1 - mIndex : mIndex; } }
		public bool FindNext() { mIndex++; return mIndex < mFound.Length; }
	}
}
