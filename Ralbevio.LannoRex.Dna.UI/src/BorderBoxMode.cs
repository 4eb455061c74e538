/*
 * The preset of the borders editor that the borders of a selection match: no borders, an outer
 * box, the box with inner lines just like it (All), the box with inner lines of its style and
 * colour but another width (Grid), or none of these (Custom).
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// A border preset of the table borders editor.
	/// </summary>
	internal enum BorderBoxMode
	{
		None,
		Box,
		All,
		Grid,
		Custom,
	}
}
