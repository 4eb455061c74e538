/*
 * Enumerations used by the character, paragraph and list style information. They are saved by
 * name, and several setters range-check between the first and the last member, so both the names
 * and the order matter.
 */
namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// How the amount of a line spacing is measured.
	/// </summary>
	public enum LineSpacingMode
	{
		/// <summary>Exactly the amount, in twips.</summary>
		Exact = 0,

		/// <summary>At least the amount, in twips.</summary>
		AtLeast = 1,

		/// <summary>A multiple of single spacing (1 is single spacing).</summary>
		Percentage = 2,
	}

	/// <summary>
	/// The kind of a list level.
	/// </summary>
	public enum ListLevelType
	{
		/// <summary>Items are prefixed with a bullet.</summary>
		BulletList = 0,

		/// <summary>Items are numbered.</summary>
		NumberList = 1,
	}

	/// <summary>
	/// The numbering of a numbered list level.
	/// </summary>
	public enum ListNumberStyle
	{
		/// <summary>1, 2, 3.</summary>
		Decimal = 0,

		/// <summary>a, b, c.</summary>
		LowerLetter = 1,

		/// <summary>A, B, C.</summary>
		UpperLetter = 2,

		/// <summary>i, ii, iii.</summary>
		LowerRomanNumeral = 3,

		/// <summary>I, II, III.</summary>
		UpperRomanNumeral = 4,
	}

	/// <summary>
	/// The horizontal alignment of a paragraph.
	/// </summary>
	public enum ParagraphAlignment
	{
		/// <summary>Aligned left.</summary>
		Left = 0,

		/// <summary>Centred.</summary>
		Center = 1,

		/// <summary>Aligned right.</summary>
		Right = 2,

		/// <summary>Justified.</summary>
		Justify = 3,
	}

	/// <summary>
	/// The underline of text. <see cref="None"/> is the first and <see cref="ThickLongDashed"/>
	/// the last member.
	/// </summary>
	public enum UnderlineStyle
	{
		None = 0,
		Single,
		Double,
		ThickSingle,
		Dotted,
		ThickDotted,
		Dashed,
		ThickDashed,
		DashDotted,
		ThickDashDotted,
		DashDotDotted,
		ThickDashDotDotted,
		Wave,
		ThickWave,
		DoubleWave,
		LongDashed,
		ThickLongDashed,
	}

	/// <summary>
	/// The strikethrough of text.
	/// </summary>
	public enum StrikethroughStyle
	{
		None = 0,
		Single = 1,
		Double = 2,
	}

	/// <summary>
	/// The alignment of a tab stop.
	/// </summary>
	public enum TabStopType
	{
		None = 0,
		Left = 1,
		Center = 2,
		Right = 3,
		Decimal = 4,
		Bar = 5,
	}

	/// <summary>
	/// The characters filling the space before a tab stop.
	/// </summary>
	public enum TabStopLeaderType
	{
		None = 0,
		Dot = 1,
		Hyphen = 2,
		MiddleDot = 3,
		EqualSign = 4,
		Underline = 5,
	}
}
