/*
 * Stand-in for the DevExpress rich-text document API (XtraRichEdit.API.Native CharacterStyle,
 * ParagraphStyle, TableStyle and their collections): named styles with a parent chain, linked and
 * next styles, and the character / paragraph formatting they give.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraRichEdit.API.Native.Implementation;

namespace DevExpress.XtraRichEdit.API.Native
{
	/// <summary>Character properties read and written straight on a formatting record; the base of
	/// the character and table styles, which keep their own record.</summary>
	public class StyleCharacterProperties : CharacterPropertiesBase
	{
		internal CharFormat mFormat = new CharFormat();
		internal StyleCharacterProperties() { }
		internal StyleCharacterProperties(CharFormat format) { mFormat = format; }
		public string FontName { get { return mFormat.FontName; } set { mFormat.FontName = value; } }
		public float? FontSize { get { return mFormat.FontSize; } set { mFormat.FontSize = value; } }
		public bool? Bold { get { return mFormat.Bold; } set { mFormat.Bold = value; } }
		public bool? Italic { get { return mFormat.Italic; } set { mFormat.Italic = value; } }
		public UnderlineType? Underline { get { return mFormat.Underline; } set { mFormat.Underline = value; } }
		public Color? UnderlineColor { get { return mFormat.UnderlineColor; } set { mFormat.UnderlineColor = value; } }
		public StrikeoutType? Strikeout { get { return mFormat.Strikeout; } set { mFormat.Strikeout = value; } }
		public Color? ForeColor { get { return mFormat.ForeColor; } set { mFormat.ForeColor = value; } }
		public Color? BackColor { get { return mFormat.BackColor; } set { mFormat.BackColor = value; } }
		public bool? AllCaps { get { return mFormat.AllCaps; } set { mFormat.AllCaps = value; } }
		public bool? Hidden { get { return mFormat.Hidden; } set { mFormat.Hidden = value; } }
		public bool? Subscript { get { return mFormat.Subscript; } set { mFormat.Subscript = value; } }
		public bool? Superscript { get { return mFormat.Superscript; } set { mFormat.Superscript = value; } }
		public void Reset() { mFormat = new CharFormat(); }
	}

	public class CharacterStyle : StyleCharacterProperties
	{
		internal string mName = "";
		internal CharacterStyle mParent;
		internal ParagraphStyle mLinkedStyle;

		internal CharacterStyle() { }

		public string Name { get { return mName; } set { mName = value ?? ""; } }
		public CharacterStyle Parent { get { return mParent; } set { mParent = value; } }
		public ParagraphStyle LinkedStyle
		{
			get { return mLinkedStyle; }
			set { if (mLinkedStyle != null) mLinkedStyle.mLinkedStyle = null; mLinkedStyle = value; if (value != null) value.mLinkedStyle = this; }
		}
	}

	public abstract class ParagraphStyle : ParagraphPropertiesBase, CharacterPropertiesBase, ParagraphPropertiesWithTabs
	{
		internal string mName = "";
		internal ParaFormat mParaFormat = new ParaFormat();
		internal CharFormat mCharFormat = new CharFormat();
		internal ParagraphStyle mParent;
		internal ParagraphStyle mNextStyle;
		internal CharacterStyle mLinkedStyle;

		internal ParagraphStyle() { }

		public string Name { get { return mName; } set { mName = value ?? ""; } }
		public ParagraphStyle Parent { get { return mParent; } set { mParent = value; } }
		public ParagraphStyle NextStyle { get { return mNextStyle; } set { mNextStyle = value; } }
		public CharacterStyle LinkedStyle
		{
			get { return mLinkedStyle; }
			set { if (mLinkedStyle != null) mLinkedStyle.mLinkedStyle = null; mLinkedStyle = value; if (value != null) value.mLinkedStyle = this; }
		}
		public int NumberingListIndex { get; set; } = -1;
		public int ListLevelIndex { get; set; }

		public ParagraphAlignment? Alignment { get { return mParaFormat.Alignment; } set { mParaFormat.Alignment = value; } }
		public float? LeftIndent { get { return mParaFormat.LeftIndent; } set { mParaFormat.LeftIndent = value; } }
		public float? RightIndent { get { return mParaFormat.RightIndent; } set { mParaFormat.RightIndent = value; } }
		public float? FirstLineIndent { get { return mParaFormat.FirstLineIndent; } set { mParaFormat.FirstLineIndent = value; } }
		public ParagraphFirstLineIndent? FirstLineIndentType { get { return mParaFormat.FirstLineIndentType; } set { mParaFormat.FirstLineIndentType = value; } }
		public float? SpacingBefore { get { return mParaFormat.SpacingBefore; } set { mParaFormat.SpacingBefore = value; } }
		public float? SpacingAfter { get { return mParaFormat.SpacingAfter; } set { mParaFormat.SpacingAfter = value; } }
		public ParagraphLineSpacing? LineSpacingType { get { return mParaFormat.LineSpacingType; } set { mParaFormat.LineSpacingType = value; } }
		public float? LineSpacing { get { return mParaFormat.LineSpacing; } set { mParaFormat.LineSpacing = value; } }
		public float? LineSpacingMultiplier { get { return mParaFormat.LineSpacingMultiplier; } set { mParaFormat.LineSpacingMultiplier = value; } }
		public int? OutlineLevel { get { return mParaFormat.OutlineLevel; } set { mParaFormat.OutlineLevel = value; } }
		public bool? SuppressHyphenation { get { return mParaFormat.SuppressHyphenation; } set { mParaFormat.SuppressHyphenation = value; } }
		public bool? SuppressLineNumbers { get { return mParaFormat.SuppressLineNumbers; } set { mParaFormat.SuppressLineNumbers = value; } }

		public string FontName { get { return mCharFormat.FontName; } set { mCharFormat.FontName = value; } }
		public float? FontSize { get { return mCharFormat.FontSize; } set { mCharFormat.FontSize = value; } }
		public bool? Bold { get { return mCharFormat.Bold; } set { mCharFormat.Bold = value; } }
		public bool? Italic { get { return mCharFormat.Italic; } set { mCharFormat.Italic = value; } }
		public UnderlineType? Underline { get { return mCharFormat.Underline; } set { mCharFormat.Underline = value; } }
		public Color? UnderlineColor { get { return mCharFormat.UnderlineColor; } set { mCharFormat.UnderlineColor = value; } }
		public StrikeoutType? Strikeout { get { return mCharFormat.Strikeout; } set { mCharFormat.Strikeout = value; } }
		public Color? ForeColor { get { return mCharFormat.ForeColor; } set { mCharFormat.ForeColor = value; } }
		public Color? BackColor { get { return mCharFormat.BackColor; } set { mCharFormat.BackColor = value; } }
		public bool? AllCaps { get { return mCharFormat.AllCaps; } set { mCharFormat.AllCaps = value; } }
		public bool? Hidden { get { return mCharFormat.Hidden; } set { mCharFormat.Hidden = value; } }
		public bool? Subscript { get { return mCharFormat.Subscript; } set { mCharFormat.Subscript = value; } }
		public bool? Superscript { get { return mCharFormat.Superscript; } set { mCharFormat.Superscript = value; } }

		/// <summary>
		/// The onlyOwnTabs argument is ignored, and the call always returns a copy of this style's
		/// own tabs, or an empty collection if it has none. In DevExpress, passing false also
		/// brings in tabs inherited from parent styles. Nothing here walks the parent chain.
		/// </summary>
		public TabInfoCollection BeginUpdateTabs(bool onlyOwnTabs) { return mParaFormat.Tabs == null ? new TabInfoCollection() : mParaFormat.Tabs.Clone(); }
		public void EndUpdateTabs(TabInfoCollection tabs) { mParaFormat.Tabs = tabs == null ? null : tabs.Clone(); }

		public void Reset() { mParaFormat = new ParaFormat(); mCharFormat = new CharFormat(); }
	}

	public class TableStyle : StyleCharacterProperties
	{
		internal TableStyle() { }
		public string Name { get; set; } = "";
	}

	public abstract class StyleCollectionBase<T> : IEnumerable<T> where T : class
	{
		internal readonly List<T> mItems = new List<T>();
		internal readonly Document mDocument;
		internal StyleCollectionBase(Document document) { mDocument = document; }
		internal abstract string NameOf(T style);
		public int Count { get { return mItems.Count; } }
		public T this[int index] { get { return mItems[index]; } }
		public T this[string name] { get { return mItems.FirstOrDefault(s => NameOf(s) == name); } }
		public abstract T CreateNew();
		public void Add(T style) { if (!mItems.Contains(style)) mItems.Add(style); mDocument.Changed(); }
		public void Delete(T style) { mItems.Remove(style); mDocument.Changed(); }
		public IEnumerator<T> GetEnumerator() { return mItems.ToList().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class CharacterStyleCollection : StyleCollectionBase<CharacterStyle>
	{
		internal CharacterStyleCollection(Document document) : base(document) { }
		internal override string NameOf(CharacterStyle style) { return style.Name; }
		public override CharacterStyle CreateNew() { return new CharacterStyle(); }
	}

	public class ParagraphStyleCollection : StyleCollectionBase<ParagraphStyle>
	{
		internal ParagraphStyleCollection(Document document) : base(document) { }
		internal override string NameOf(ParagraphStyle style) { return style.Name; }
		public override ParagraphStyle CreateNew() { return new NativeParagraphStyle(); }
	}

	public class TableStyleCollection : StyleCollectionBase<TableStyle>
	{
		internal TableStyleCollection(Document document) : base(document) { }
		internal override string NameOf(TableStyle style) { return style.Name; }
		public override TableStyle CreateNew() { return new TableStyle(); }
	}
}

namespace DevExpress.XtraRichEdit.API.Native.Implementation
{
	public class NativeParagraphStyle : ParagraphStyle
	{
		internal NativeParagraphStyle() { }
	}
}
