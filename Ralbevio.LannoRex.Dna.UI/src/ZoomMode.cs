/*
 * How a document editor chooses its zoom: a fixed percentage, the width of the page or of the
 * text, the whole page, or a custom factor. Stored in the DocumentEditor_ZoomMode setting.
 */
namespace Ralbevio.LannoRex.Dna.UI {
	public enum ZoomMode {
		Percentage,
		PageWidth,
		TextWidth,
		WholePage,
		Custom
	}
}
