/*
 * The comparison an ImportColumnFilter applies: the text operators, then the ordering operators
 * for numbers and dates. ImportColumnFilter range-checks values from Equals to Between, so those
 * stay first and last.
 */
namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	public enum ImportColumnFilterOperator
	{
		Equals,
		Contains,
		StartsWith,
		EndsWith,
		GreaterThan,
		AtLeast,
		LessThan,
		AtMost,
		Between
	}
}
