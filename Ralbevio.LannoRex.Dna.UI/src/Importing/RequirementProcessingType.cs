/*
 * What the Importer did with one requirement: added it, updated it from a matching row, or
 * skipped it.
 */
namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	public enum RequirementProcessingType
	{
		Imported,
		Updated,
		Skipped
	}
}
