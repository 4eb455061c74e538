/*
 * The units a length can be shown and typed in: twips (1/1440 inch), inches and points
 * (1/72 inch), or no unit for plain numbers such as a line-spacing multiple.
 */
namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	public enum MeasureUnit
	{
		Twips,
		Inches,
		Points,
		NoUnit
	}
}
