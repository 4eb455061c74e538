/*
 * The annotations a RequirementProvider can attach to the requirements it lists; the grid reads
 * them through RequirementHasAnnotationsValue and RequirementAnnotationsValue. No provider
 * offers one yet, so the base provider answers "none" for every value.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// An annotation a <see cref="RequirementProvider"/> may supply for a requirement.
	/// </summary>
	internal enum RequirementAnnotation
	{
		None
	}
}
