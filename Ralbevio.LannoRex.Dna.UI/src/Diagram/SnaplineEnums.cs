/*
 * The kinds of snap guide the diagram draws while an item is moved or resized, and the sides of
 * the moved item that may snap. SnaplineType names the guide: the target's own edges and centres,
 * the spots just outside and inside a target's edges (for spacing items apart or nesting them),
 * and the moving source's edges and centres. SupportedSnaplines is a set of flags; a resize handle
 * lets only the sides it moves snap.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal enum SnaplineType
	{
		Left,
		Top,
		Right,
		Bottom,
		CenterHorizontal,
		CenterVertical,
		OuterLeft,
		OuterTop,
		OuterRight,
		OuterBottom,
		InnerLeft,
		InnerTop,
		InnerRight,
		InnerBottom,
		SourceLeft,
		SourceTop,
		SourceRight,
		SourceBottom,
		SourceCenterHorizontal,
		SourceCenterVertical
	}

	[Flags]
	internal enum SupportedSnaplines
	{
		Left = 0x01,
		Top = 0x02,
		Right = 0x04,
		Bottom = 0x08,
		Center = 0x10
	}
}
