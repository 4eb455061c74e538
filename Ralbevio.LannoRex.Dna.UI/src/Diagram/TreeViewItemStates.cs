/*
 * How a tree-view row of a mockup draws each indent level and its expander. A level is not drawn
 * (NotShown, the default), carries the line of a level skipped over by a deeper row (SkippedLevel),
 * or, at the row's own depth, ends in a tee (MiddleItem) or a corner (LastItem). A row with subitems
 * shows its expander open (Expanded) or, marked collapsed, closed (Collapsed).
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal enum TreeViewItemIndentState
	{
		NotShown,
		SkippedLevel,
		MiddleItem,
		LastItem
	}

	internal enum TreeViewItemButtonState
	{
		None,
		Expanded,
		Collapsed
	}
}
