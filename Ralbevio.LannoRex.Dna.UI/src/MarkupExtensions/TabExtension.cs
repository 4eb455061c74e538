/*
 * Hands the tab character to its char-typed base constructor.
 */
namespace Ralbevio.LannoRex.Dna.UI.MarkupExtensions
{
	public class TabExtension : SimpleExtension<char>
	{
		public TabExtension() : base('\t')
		{
		}
	}
}
