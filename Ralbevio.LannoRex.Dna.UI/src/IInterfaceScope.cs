/*
 * A place in the interface that can answer and run commands: the global scope, a command table,
 * a content pane, the content-pane manager or a diagram window. CanExecuteCommand and
 * ExecuteCommand return false for a command the scope does not handle, so a tunneler can try the
 * next scope; IsFinalInterfaceScope tells it to stop at this scope for the given command.
 */
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI {
	public interface IInterfaceScope {
		bool CanExecuteCommand(ICommand command, object parameter);

		bool ExecuteCommand(ICommand command, object parameter);

		bool IsFinalInterfaceScope(ICommand command);
	}
}
