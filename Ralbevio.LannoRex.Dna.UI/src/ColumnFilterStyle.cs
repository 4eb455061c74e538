/*
 * How a grid column offers filtering: not at all, or through the list of its distinct values
 * (the Xceed auto-filter drop-down). ColumnPrototype.FilterStyle holds it and FlatGrid reads it.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// The filtering a grid column offers.
	/// </summary>
	public enum ColumnFilterStyle
	{
		None,
		DistinctValue
	}
}
