/*
 * Passes a ThicknessParts constructor argument straight to its SimpleExtension base.
 */
namespace Ralbevio.LannoRex.Dna.UI.MarkupExtensions {
	internal class ThicknessPartsExtension : SimpleExtension<ThicknessParts> {
		public ThicknessPartsExtension(ThicknessParts value)
			: base(value) {
		}
	}
}
