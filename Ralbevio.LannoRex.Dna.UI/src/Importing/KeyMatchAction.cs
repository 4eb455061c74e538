/*
 * What the Importer does with a source row whose key column matches an existing requirement:
 * update that requirement from the row, or skip the row.
 */
namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	public enum KeyMatchAction
	{
		Update,
		Skip
	}
}
