/*
 * The side of a node a LinkingPort sits on; its port id and link spots follow from it.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	public enum AnchorPosition
	{
		Top,
		Right,
		Bottom,
		Left
	}
}
