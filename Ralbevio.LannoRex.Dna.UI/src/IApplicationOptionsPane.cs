/*
 * A page of the Options window. OptionsWindow creates a pane the first time its group is chosen
 * and, on OK, calls saveSettings on every pane the user opened, which writes the pane's edits to
 * the settings.
 */
namespace Ralbevio.LannoRex.Dna.UI {
	public interface IApplicationOptionsPane {
		void saveSettings();
	}
}
