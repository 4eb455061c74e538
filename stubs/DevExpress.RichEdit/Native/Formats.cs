/*
 * Stand-in for the DevExpress rich-text document API (XtraRichEdit.API.Native): the enums and
 * the property-set interfaces of characters, paragraphs and tabs, with the plain formatting
 * records the in-memory document keeps per run and per paragraph.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.XtraRichEdit.API.Native
{
	// Numbered as the program's own ParagraphAlignment, so a cast between them keeps the meaning.
	public enum ParagraphAlignment { Left = 0, Center = 1, Right = 2, Justify = 3 }
	public enum ParagraphFirstLineIndent { None, Indented, Hanging }
	public enum ParagraphLineSpacing { Single, Sesquialteral, Double, Multiple, Exactly, AtLeast }
	// Numbered as the program's UnderlineStyle (HeavyWave standing at its ThickWave).
	public enum UnderlineType { None = 0, Single, Double, ThickSingle, Dotted, ThickDotted, Dashed, ThickDashed, DashDotted, ThickDashDotted, DashDotDotted, ThickDashDotDotted, Wave, HeavyWave, DoubleWave, LongDashed, ThickLongDashed, DashSmallGap }
	public enum StrikeoutType { None, Single, Double }
	public enum SearchOptions { None = 0, CaseSensitive = 1, WholeWord = 2 }
	public enum SearchDirection { Forward, Backward }
	public enum InsertOptions { KeepSourceFormatting, MergeFormatting, KeepTextOnly }
	public enum HeaderFooterType { First, Odd, Primary = Odd, Even }
	public enum HeightType { Auto, AtLeast, Exact }
	public enum WidthType { None, Auto, FiftiethsOfPercent, Fixed }
	public enum TableLayoutType { Fixed, Autofit }
	public enum TableRowAlignment { Both, Center, Left, Right }
	public enum TableHorizontalAlignment { Left, Center, Right }
	public enum TableCellVerticalAlignment { Top, Center, Bottom }
	public enum AutoFitBehaviorType { AutoFitToContents, AutoFitToWindow, FixedColumnWidth }
	public enum NumberingType { Simple, MultiLevel, Bullet }
	// Numbered as the program's TabStopType and TabStopLeaderType.
	public enum TabAlignmentType { Left = 1, Center = 2, Right = 3, Decimal = 4 }
	public enum TabLeaderType { None = 0, Dots = 1, Hyphens = 2, MiddleDots = 3, EqualSign = 4, Underline = 5, ThickLine = 6 }
	public enum SectionStartType { NextPage, OddPage, EvenPage, Column, Continuous }
	public enum TableBorderLineStyle
	{
		Undefined = -1, None = 0, Single, Thick, Double, Dotted, Dashed, DotDash, DotDotDash, Triple, ThinThickSmallGap,
		ThickThinSmallGap, ThinThickThinSmallGap, ThinThickMediumGap, ThickThinMediumGap, ThinThickThinMediumGap,
		ThinThickLargeGap, ThickThinLargeGap, ThinThickThinLargeGap, Wave, DoubleWave, DashSmallGap, DashDotStroked,
		ThreeDEmboss, ThreeDEngrave, Outset, Inset, Nil
	}

	/// <summary>Character properties that can be read and set for a range or a style.</summary>
	public interface CharacterPropertiesBase
	{
		string FontName { get; set; }
		float? FontSize { get; set; }
		bool? Bold { get; set; }
		bool? Italic { get; set; }
		UnderlineType? Underline { get; set; }
		Color? UnderlineColor { get; set; }
		StrikeoutType? Strikeout { get; set; }
		Color? ForeColor { get; set; }
		Color? BackColor { get; set; }
		bool? AllCaps { get; set; }
		bool? Hidden { get; set; }
		bool? Subscript { get; set; }
		bool? Superscript { get; set; }
		void Reset();
	}

	public interface CharacterProperties : CharacterPropertiesBase
	{
		CharacterStyle Style { get; set; }
	}

	public interface ParagraphPropertiesBase
	{
		ParagraphAlignment? Alignment { get; set; }
		float? LeftIndent { get; set; }
		float? RightIndent { get; set; }
		float? FirstLineIndent { get; set; }
		ParagraphFirstLineIndent? FirstLineIndentType { get; set; }
		float? SpacingBefore { get; set; }
		float? SpacingAfter { get; set; }
		ParagraphLineSpacing? LineSpacingType { get; set; }
		float? LineSpacing { get; set; }
		float? LineSpacingMultiplier { get; set; }
		int? OutlineLevel { get; set; }
		bool? SuppressHyphenation { get; set; }
		bool? SuppressLineNumbers { get; set; }
		void Reset();
	}

	public interface ParagraphPropertiesWithTabs
	{
		TabInfoCollection BeginUpdateTabs(bool onlyOwnTabs);
		void EndUpdateTabs(TabInfoCollection tabs);
	}

	public interface ParagraphProperties : ParagraphPropertiesBase, ParagraphPropertiesWithTabs
	{
		ParagraphStyle Style { get; set; }
	}

	public class TabInfo
	{
		public float Position { get; set; }
		public TabAlignmentType Alignment { get; set; } = TabAlignmentType.Left;
		public TabLeaderType Leader { get; set; }
		public bool Deleted { get; set; }
		public bool IsDefault { get; set; }
		internal TabInfo Clone() { return (TabInfo)MemberwiseClone(); }
	}

	public class TabInfoCollection : List<TabInfo>
	{
		internal TabInfoCollection Clone()
		{
			var result = new TabInfoCollection();
			foreach (TabInfo tab in this) result.Add(tab.Clone());
			return result;
		}
	}

	/// <summary>The character formatting held by a run or a style (null = not set here).</summary>
	internal class CharFormat
	{
		public string FontName;
		public float? FontSize;
		public bool? Bold, Italic, AllCaps, Hidden, Subscript, Superscript;
		public UnderlineType? Underline;
		public Color? UnderlineColor, ForeColor, BackColor;
		public StrikeoutType? Strikeout;

		public CharFormat Clone() { return (CharFormat)MemberwiseClone(); }

		/// <summary>Fills the values not set here from another record.</summary>
		public void Inherit(CharFormat o)
		{
			if (o == null) return;
			FontName = FontName ?? o.FontName; FontSize = FontSize ?? o.FontSize; Bold = Bold ?? o.Bold; Italic = Italic ?? o.Italic;
			AllCaps = AllCaps ?? o.AllCaps; Hidden = Hidden ?? o.Hidden; Subscript = Subscript ?? o.Subscript;
			Superscript = Superscript ?? o.Superscript; Underline = Underline ?? o.Underline; UnderlineColor = UnderlineColor ?? o.UnderlineColor;
			ForeColor = ForeColor ?? o.ForeColor; BackColor = BackColor ?? o.BackColor; Strikeout = Strikeout ?? o.Strikeout;
		}

		public static CharFormat Defaults()
		{
			return new CharFormat
			{
				FontName = "Times New Roman", FontSize = 12f, Bold = false, Italic = false, AllCaps = false, Hidden = false,
				Subscript = false, Superscript = false, Underline = UnderlineType.None, UnderlineColor = Color.Empty,
				ForeColor = Color.Empty, BackColor = Color.Empty, Strikeout = StrikeoutType.None
			};
		}
	}

	/// <summary>The paragraph formatting held by a paragraph or a style (null = not set here).</summary>
	internal class ParaFormat
	{
		public ParagraphAlignment? Alignment;
		public float? LeftIndent, RightIndent, FirstLineIndent, SpacingBefore, SpacingAfter, LineSpacing, LineSpacingMultiplier;
		public ParagraphFirstLineIndent? FirstLineIndentType;
		public ParagraphLineSpacing? LineSpacingType;
		public int? OutlineLevel;
		public bool? SuppressHyphenation, SuppressLineNumbers;
		public TabInfoCollection Tabs;

		public ParaFormat Clone()
		{
			var result = (ParaFormat)MemberwiseClone();
			result.Tabs = Tabs == null ? null : Tabs.Clone();
			return result;
		}

		public void Inherit(ParaFormat o)
		{
			if (o == null) return;
			Alignment = Alignment ?? o.Alignment; LeftIndent = LeftIndent ?? o.LeftIndent; RightIndent = RightIndent ?? o.RightIndent;
			FirstLineIndent = FirstLineIndent ?? o.FirstLineIndent; SpacingBefore = SpacingBefore ?? o.SpacingBefore;
			SpacingAfter = SpacingAfter ?? o.SpacingAfter; LineSpacing = LineSpacing ?? o.LineSpacing;
			LineSpacingMultiplier = LineSpacingMultiplier ?? o.LineSpacingMultiplier; FirstLineIndentType = FirstLineIndentType ?? o.FirstLineIndentType;
			LineSpacingType = LineSpacingType ?? o.LineSpacingType; OutlineLevel = OutlineLevel ?? o.OutlineLevel;
			SuppressHyphenation = SuppressHyphenation ?? o.SuppressHyphenation; SuppressLineNumbers = SuppressLineNumbers ?? o.SuppressLineNumbers;
			if (Tabs == null && o.Tabs != null) Tabs = o.Tabs.Clone();
		}

		public static ParaFormat Defaults()
		{
			return new ParaFormat
			{
				Alignment = ParagraphAlignment.Left, LeftIndent = 0, RightIndent = 0, FirstLineIndent = 0, SpacingBefore = 0, SpacingAfter = 0,
				LineSpacing = 0, LineSpacingMultiplier = 1, FirstLineIndentType = ParagraphFirstLineIndent.None,
				LineSpacingType = ParagraphLineSpacing.Single, OutlineLevel = 0, SuppressHyphenation = false, SuppressLineNumbers = false,
				Tabs = new TabInfoCollection()
			};
		}
	}
}
