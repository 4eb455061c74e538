/*
 * The handler shape a CommandTable stores for each command: one callback answers whether the
 * command can run, the other runs it. Both return true when they handled the command.
 */
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI {
	public delegate bool CommandCallback(ICommand command, object parameter);
}
