/*
 * Enumerations of the diagram model. Diagram items and lines save these values by name
 * (ToString and Enum.Parse), so the member names are part of the saved diagram format.
 * StylingTypes and TextSupportModes are flag sets; FontStyles is the diagram's own flag set of
 * text styles, kept apart from System.Windows.FontStyles.
 */
using System;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	/// <summary>
	/// The styling categories a diagram element property belongs to.
	/// </summary>
	[Flags]
	public enum StylingTypes
	{
		/// <summary>The property is not part of any styling.</summary>
		None = 0x00,

		/// <summary>The property is set by automatic styling.</summary>
		AutomaticStyling = 0x01,

		/// <summary>The property is copied when a style is copied from another element.</summary>
		CopiedStyling = 0x02,

		/// <summary>All styling categories.</summary>
		All = AutomaticStyling | CopiedStyling,
	}

	/// <summary>
	/// The text settings an element supports.
	/// </summary>
	[Flags]
	public enum TextSupportModes
	{
		/// <summary>The element shows no text settings.</summary>
		None = 0x00,

		/// <summary>The font family can be set.</summary>
		FontFamily = 0x01,

		/// <summary>The font styles can be set.</summary>
		FontStyle = 0x02,

		/// <summary>The content colour can be set.</summary>
		ContentColor = 0x04,

		/// <summary>Every text setting.</summary>
		Full = FontFamily | FontStyle | ContentColor,
	}

	/// <summary>
	/// Text styles of a diagram element.
	/// </summary>
	[Flags]
	public enum FontStyles
	{
		Normal = 0x00,
		Bold = 0x01,
		Italic = 0x02,
		Underline = 0x04,
	}

	/// <summary>
	/// Where an element's image sits next to its text.
	/// </summary>
	public enum ImageAlignment
	{
		Left = 0,
		Top = 1,
		Right = 2,
		Bottom = 3,
	}

	/// <summary>
	/// The stroke of a border or line.
	/// </summary>
	public enum LineStyle
	{
		Solid = 0,
		Dash = 1,
		Dot = 2,
		DashDot = 3,
		DashDotDot = 4,
	}

	/// <summary>
	/// The route of a connecting line.
	/// </summary>
	public enum LineType
	{
		Direct = 0,
		Curved = 1,
		RightAngle = 2,
		RightAngleRounded = 3,
	}

	/// <summary>
	/// The head at an end of a line.
	/// </summary>
	public enum Arrowhead
	{
		None = 0,
		StickArrow = 1,
		Closed = 2,
		Both = 3,
	}

	/// <summary>
	/// The direction of the head at an end of a line.
	/// </summary>
	public enum ArrowDirection
	{
		Across = 0,
		Down = 1,
	}

	/// <summary>
	/// The outline of a shape.
	/// </summary>
	public enum Shape
	{
		Rectangle = 0,
		RoundedRectangle,
		SquareRectangle,
		Ellipse,
		Circle,
		Note,
		Actor,
		UseCase,
		Process,
		Decision,
		StartEnd,
		InputOutput,
		Document,
		MultiDocument,
		Preparation,
		ManualOperation,
		Subroutine,
		Connector,
		Delay,
		Display,
		Database,
		DiskStorage,
		InternalStorage,
		StoredData,
		LoopLimit,
		SummingJunction,
		Group,
	}

	/// <summary>
	/// The kind of a diagram.
	/// </summary>
	public enum DiagramType
	{
		Flowchart = 0,
		Mockup = 2,
		Map = 3,
	}

	/// <summary>
	/// How items snap while they are moved.
	/// </summary>
	public enum DiagramSnapMode
	{
		None = 0,
		SnapToGrid = 1,
		GridLines = 2,
		Snaplines = 3,
		Part = 4,
		Cell = 5,
	}
}
