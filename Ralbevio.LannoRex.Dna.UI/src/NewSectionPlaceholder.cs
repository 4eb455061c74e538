/*
 * Stands in a list of sections for the entry that creates a new section; the
 * UncategorizedSectionTemplateSelector gives it the PlaceholderTemplate.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	internal sealed class NewSectionPlaceholder
	{
	}
}
