/*
 * How the drag controllers (grid, list and tree) mark the place a dragged item would land: no
 * marker, a line between two items, or a highlight on the item the drop goes onto.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// The kind of drop indicator a drag controller shows.
	/// </summary>
	internal enum DropIndicatorType
	{
		None,
		BetweenItems,
		OntoItem
	}
}
