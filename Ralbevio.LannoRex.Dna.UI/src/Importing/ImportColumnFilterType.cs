/*
 * The kind of data an ImportColumnFilter compares: none (every row passes), decimal numbers, dates
 * or text. ImportColumnFilter range-checks values from None to Text, so Text stays last.
 */
namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	public enum ImportColumnFilterType
	{
		None,
		Decimal,
		DateTime,
		Text
	}
}
