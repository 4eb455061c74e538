/*
 * The named grid setups a project keeps in its DirectProjectSettings: saved from a grid pane
 * (GridCommands.SaveGridSetup), offered in the setup selector and managed in GridSetupsDialog.
 * Observable, so the lists bound to it follow additions and removals.
 */
using System.Collections.ObjectModel;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// A collection of <see cref="GridSetup"/> objects.
	/// </summary>
	public class GridSetupCollection : ObservableCollection<GridSetup>
	{
	}
}
