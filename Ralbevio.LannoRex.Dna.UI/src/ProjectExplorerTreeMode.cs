/*
 * What the project tree shows: the whole project (Full), the categories to pick from in a dialog
 * (CategorySelection) or in a drop-down (CategoryPopup), or the sections to pick from
 * (SectionSelection).
 */
namespace Ralbevio.LannoRex.Dna.UI {
	public enum ProjectExplorerTreeMode {
		Full,
		CategorySelection,
		SectionSelection,
		CategoryPopup
	}
}
