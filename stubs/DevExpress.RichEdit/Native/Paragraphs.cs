/*
 * Stand-in for the DevExpress rich-text document API (XtraRichEdit.API.Native Paragraph,
 * NativeParagraph, the paragraph collections, and the character and paragraph properties that
 * BeginUpdateCharacters / BeginUpdateParagraphs hand out for a range: reading gives the value
 * the whole range shares (null when mixed), setting applies it to the runs or paragraphs).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraRichEdit.API.Native.Implementation;

namespace DevExpress.XtraRichEdit.API.Native
{
	public abstract class Paragraph
	{
		internal SubDocument mOwner;
		internal readonly List<TextRun> mRuns = new List<TextRun>();
		internal ParaFormat mFormat = new ParaFormat();
		internal ParagraphStyle mStyle;
		internal int mListIndex = -1;
		internal int mListLevel;
		internal TableCell mCell;

		internal Paragraph(SubDocument owner) { mOwner = owner; }

		internal int TextLength { get { int n = 0; foreach (TextRun r in mRuns) n += r.Length; return n; } }
		internal int Length { get { return TextLength + 1; } }
		internal int Start { get { return mOwner.ParagraphStart(mOwner.IndexOf((NativeParagraph)this)); } }

		public DocumentRange Range { get { return mOwner.CreateRange(Start, Length); } }
		public int Index { get { return mOwner.IndexOf((NativeParagraph)this); } }
		public ParagraphStyle Style { get { return mStyle; } set { mOwner.Main.History.Record(); mStyle = value; mOwner.Changed(); } }
		public bool IsInList { get { return mListIndex >= 0; } set { mOwner.Main.History.Record(); if (!value) mListIndex = -1; mOwner.Changed(); } }
		public int ListIndex { get { return mListIndex; } set { mOwner.Main.History.Record(); mListIndex = value; mOwner.Changed(); } }
		public int ListLevel { get { return mListLevel; } set { mOwner.Main.History.Record(); mListLevel = value; mOwner.Changed(); } }

		private ParaFormat Effective { get { return mOwner.EffectiveParaFormat((NativeParagraph)this); } }
		/// <summary>
		/// In this stub the setters of LeftIndent, FirstLineIndent, FirstLineIndentType,
		/// SpacingBefore and SpacingAfter only write the paragraph's own format. They record no
		/// history step and raise no change notice, unlike Style, ListIndex and ListLevel above. In
		/// DevExpress, changing a paragraph through the API is a document change that can be
		/// undone. Reading still gives the effective value, merged through EffectiveParaFormat.
		/// </summary>
		public float LeftIndent { get { return Effective.LeftIndent.Value; } set { mFormat.LeftIndent = value; } }
		public float FirstLineIndent { get { return Effective.FirstLineIndent.Value; } set { mFormat.FirstLineIndent = value; } }
		public ParagraphFirstLineIndent FirstLineIndentType { get { return Effective.FirstLineIndentType.Value; } set { mFormat.FirstLineIndentType = value; } }
		public float SpacingBefore { get { return Effective.SpacingBefore.Value; } set { mFormat.SpacingBefore = value; } }
		public float SpacingAfter { get { return Effective.SpacingAfter.Value; } set { mFormat.SpacingAfter = value; } }

		public TabInfoCollection BeginUpdateTabs(bool onlyOwnTabs)
		{
			return (onlyOwnTabs ? mFormat.Tabs : Effective.Tabs)?.Clone() ?? new TabInfoCollection();
		}

		public void EndUpdateTabs(TabInfoCollection tabs) { mOwner.Main.History.Record(); mFormat.Tabs = tabs == null ? null : tabs.Clone(); mOwner.Changed(); }

		/// <summary>Clears the paragraph's own formatting and takes the Normal style.</summary>
		public void Reset()
		{
			// Like the indent setters, this Reset records no history step before clearing, whereas
			// the DevExpress reset is a document change that can be undone; it does call Changed
			// afterwards.
			mFormat = new ParaFormat();
			mStyle = mOwner.Main.ParagraphStyles.mItems.FirstOrDefault();
			mListIndex = -1;
			mOwner.Changed();
		}

		#region Run editing

		internal NativeParagraph CloneFormatting()
		{
			return new NativeParagraph(mOwner) { mFormat = mFormat.Clone(), mStyle = mStyle, mListIndex = mListIndex, mListLevel = mListLevel, mCell = mCell };
		}

		/// <summary>Makes a run boundary at an offset; returns the index of the run starting there.</summary>
		internal int SplitRunsAt(int offset)
		{
			int pos = 0;
			for (int i = 0; i < mRuns.Count; i++)
			{
				TextRun run = mRuns[i];
				if (offset == pos) return i;
				if (offset < pos + run.Length)
				{
					TextRun tail = run.CloneEmpty();
					tail.Text = run.Text.Substring(offset - pos);
					run.Text = run.Text.Substring(0, offset - pos);
					mRuns.Insert(i + 1, tail);
					return i + 1;
				}
				pos += run.Length;
			}
			return mRuns.Count;
		}

		internal void InsertString(int offset, string c, TextRun formatFrom)
		{
			if (formatFrom == null)
			{
				int pos = 0;
				TextRun target = null;
				int targetPos = 0;
				foreach (TextRun r in mRuns)
				{
					if (offset > pos && offset <= pos + r.Length) { target = r; targetPos = pos; break; }
					pos += r.Length;
				}
				if (target == null && offset == 0 && mRuns.Count > 0) target = mRuns[0];
				if (target != null && target.Image == null && target.Mark == FieldMark.None)
				{
					target.Text = target.Text.Insert(offset - targetPos, c);
					return;
				}
			}
			int index = SplitRunsAt(offset);
			TextRun near = formatFrom ?? (index > 0 ? mRuns[index - 1] : index < mRuns.Count ? mRuns[index] : null);
			TextRun run = near != null ? near.CloneEmpty() : new TextRun();
			run.Text = c;
			mRuns.Insert(index, run);
		}

		internal void RemoveText(int offset, int length)
		{
			if (length <= 0) return;
			int a = SplitRunsAt(offset);
			int b = SplitRunsAt(Math.Min(TextLength, offset + length));
			mRuns.RemoveRange(a, b - a);
		}

		#endregion
	}

	public class ParagraphCollection : IEnumerable<Paragraph>
	{
		private readonly SubDocument mDocument;
		internal ParagraphCollection(SubDocument document) { mDocument = document; }
		public int Count { get { return mDocument.mParagraphs.Count; } }
		public NativeParagraph this[int index] { get { return mDocument.mParagraphs[index]; } }
		public IEnumerator<Paragraph> GetEnumerator() { return mDocument.mParagraphs.Cast<Paragraph>().ToList().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ReadOnlyParagraphCollection : IEnumerable<Paragraph>
	{
		private readonly List<Paragraph> mItems;
		internal ReadOnlyParagraphCollection(List<Paragraph> items) { mItems = items; }
		public int Count { get { return mItems.Count; } }
		public IEnumerator<Paragraph> GetEnumerator() { return mItems.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>Character properties of a document range.</summary>
	internal class RangeCharacterProperties : CharacterProperties
	{
		private readonly SubDocument mDoc;
		private readonly int mStart, mEnd;

		public RangeCharacterProperties(SubDocument doc, int start, int end) { mDoc = doc; mStart = start; mEnd = end; }

		private IEnumerable<CharFormat> Effective()
		{
			if (mEnd <= mStart)
			{
				int offset;
				NativeParagraph p = mDoc.mParagraphs[mDoc.Locate(mStart, out offset)];
				TextRun run = null; int pos = 0;
				foreach (TextRun r in p.mRuns) { if (pos < offset || run == null) run = r; pos += r.Length; if (pos >= offset) break; }
				yield return mDoc.EffectiveFormat(p, run);
				yield break;
			}
			bool any = false;
			foreach (NativeParagraph p in mDoc.ParagraphsIn(mStart, mEnd))
			{
				foreach (KeyValuePair<int, TextRun> pair in mDoc.RunsIn(Math.Max(mStart, p.Start), Math.Min(mEnd, p.Start + p.TextLength)))
				{
					if (pair.Value.Length == 0) continue;
					any = true;
					yield return mDoc.EffectiveFormat(p, pair.Value);
				}
			}
			if (!any) yield return mDoc.EffectiveFormat(mDoc.mParagraphs[mDoc.Locate(mStart, out int o)], null);
		}

		private T? Common<T>(Func<CharFormat, T?> get) where T : struct
		{
			T? result = null; bool first = true;
			foreach (CharFormat f in Effective())
			{
				T? v = get(f);
				if (first) { result = v; first = false; }
				else if (!Equals(result, v)) return null;
			}
			return result;
		}

		private void Apply(Action<TextRun> set)
		{
			mDoc.Main.History.Record();
			foreach (TextRun run in mDoc.IsolateRuns(mStart, mEnd)) set(run);
			mDoc.Changed();
		}

		public string FontName
		{
			get { string r = null; bool first = true; foreach (CharFormat f in Effective()) { if (first) { r = f.FontName; first = false; } else if (r != f.FontName) return null; } return r; }
			set { Apply(r => r.Format.FontName = value); }
		}
		public float? FontSize { get { return Common(f => f.FontSize); } set { Apply(r => r.Format.FontSize = value); } }
		public bool? Bold { get { return Common(f => f.Bold); } set { Apply(r => r.Format.Bold = value); } }
		public bool? Italic { get { return Common(f => f.Italic); } set { Apply(r => r.Format.Italic = value); } }
		public UnderlineType? Underline { get { return Common(f => f.Underline); } set { Apply(r => r.Format.Underline = value); } }
		public Color? UnderlineColor { get { return Common(f => f.UnderlineColor); } set { Apply(r => r.Format.UnderlineColor = value); } }
		public StrikeoutType? Strikeout { get { return Common(f => f.Strikeout); } set { Apply(r => r.Format.Strikeout = value); } }
		public Color? ForeColor { get { return Common(f => f.ForeColor); } set { Apply(r => r.Format.ForeColor = value); } }
		public Color? BackColor { get { return Common(f => f.BackColor); } set { Apply(r => r.Format.BackColor = value); } }
		public bool? AllCaps { get { return Common(f => f.AllCaps); } set { Apply(r => r.Format.AllCaps = value); } }
		public bool? Hidden { get { return Common(f => f.Hidden); } set { Apply(r => r.Format.Hidden = value); } }
		public bool? Subscript { get { return Common(f => f.Subscript); } set { Apply(r => { r.Format.Subscript = value; if (value == true) r.Format.Superscript = false; }); } }
		public bool? Superscript { get { return Common(f => f.Superscript); } set { Apply(r => { r.Format.Superscript = value; if (value == true) r.Format.Subscript = false; }); } }

		public CharacterStyle Style
		{
			get
			{
				CharacterStyle result = null; bool first = true;
				foreach (KeyValuePair<int, TextRun> pair in mDoc.RunsIn(mStart, Math.Max(mEnd, mStart + 1)))
				{
					if (first) { result = pair.Value.Style; first = false; }
					else if (result != pair.Value.Style) return null;
				}
				return result ?? mDoc.Main.CharacterStyles.mItems.FirstOrDefault();
			}
			set { Apply(r => r.Style = value); }
		}

		public void Reset() { Apply(r => r.Format = new CharFormat()); }
	}

	/// <summary>Paragraph properties of the paragraphs a range touches.</summary>
	internal class RangeParagraphProperties : ParagraphProperties
	{
		private readonly SubDocument mDoc;
		private readonly int mStart, mEnd;

		public RangeParagraphProperties(SubDocument doc, int start, int end) { mDoc = doc; mStart = start; mEnd = end; }

		private List<NativeParagraph> Paragraphs { get { return mDoc.ParagraphsIn(mStart, mEnd); } }

		private T? Common<T>(Func<ParaFormat, T?> get) where T : struct
		{
			T? result = null; bool first = true;
			foreach (NativeParagraph p in Paragraphs)
			{
				T? v = get(mDoc.EffectiveParaFormat(p));
				if (first) { result = v; first = false; }
				else if (!Equals(result, v)) return null;
			}
			return result;
		}

		private void Apply(Action<ParaFormat> set)
		{
			mDoc.Main.History.Record();
			foreach (NativeParagraph p in Paragraphs) set(p.mFormat);
			mDoc.Changed();
		}

		public ParagraphAlignment? Alignment { get { return Common(f => f.Alignment); } set { Apply(f => f.Alignment = value); } }
		public float? LeftIndent { get { return Common(f => f.LeftIndent); } set { Apply(f => f.LeftIndent = value); } }
		public float? RightIndent { get { return Common(f => f.RightIndent); } set { Apply(f => f.RightIndent = value); } }
		public float? FirstLineIndent { get { return Common(f => f.FirstLineIndent); } set { Apply(f => f.FirstLineIndent = value); } }
		public ParagraphFirstLineIndent? FirstLineIndentType { get { return Common(f => f.FirstLineIndentType); } set { Apply(f => f.FirstLineIndentType = value); } }
		public float? SpacingBefore { get { return Common(f => f.SpacingBefore); } set { Apply(f => f.SpacingBefore = value); } }
		public float? SpacingAfter { get { return Common(f => f.SpacingAfter); } set { Apply(f => f.SpacingAfter = value); } }
		public ParagraphLineSpacing? LineSpacingType { get { return Common(f => f.LineSpacingType); } set { Apply(f => f.LineSpacingType = value); } }
		public float? LineSpacing { get { return Common(f => f.LineSpacing); } set { Apply(f => f.LineSpacing = value); } }
		public float? LineSpacingMultiplier { get { return Common(f => f.LineSpacingMultiplier); } set { Apply(f => f.LineSpacingMultiplier = value); } }
		public int? OutlineLevel { get { return Common(f => f.OutlineLevel); } set { Apply(f => f.OutlineLevel = value); } }
		public bool? SuppressHyphenation { get { return Common(f => f.SuppressHyphenation); } set { Apply(f => f.SuppressHyphenation = value); } }
		public bool? SuppressLineNumbers { get { return Common(f => f.SuppressLineNumbers); } set { Apply(f => f.SuppressLineNumbers = value); } }

		public ParagraphStyle Style
		{
			get
			{
				ParagraphStyle result = null; bool first = true;
				foreach (NativeParagraph p in Paragraphs) { if (first) { result = p.mStyle; first = false; } else if (result != p.mStyle) return null; }
				return result;
			}
			set { mDoc.Main.History.Record(); foreach (NativeParagraph p in Paragraphs) p.mStyle = value; mDoc.Changed(); }
		}

		public TabInfoCollection BeginUpdateTabs(bool onlyOwnTabs)
		{
			NativeParagraph p = Paragraphs.FirstOrDefault();
			return p == null ? new TabInfoCollection() : p.BeginUpdateTabs(onlyOwnTabs);
		}

		public void EndUpdateTabs(TabInfoCollection tabs) { Apply(f => f.Tabs = tabs == null ? null : tabs.Clone()); }

		public void Reset() { Apply(f => { }); foreach (NativeParagraph p in Paragraphs) p.mFormat = new ParaFormat(); }
	}
}

namespace DevExpress.XtraRichEdit.API.Native.Implementation
{
	public class NativeParagraph : Paragraph
	{
		internal NativeParagraph(SubDocument owner) : base(owner) { }

		/// <summary>The model view of this paragraph.</summary>
		public Model.Paragraph InnerParagraph { get { return new Model.Paragraph(this); } }
	}
}
