/*
 * Stands in for Actipro's shared PopupButton (ActiproSoftware.Windows.Controls): a button whose
 * click runs its command and that shows the command's text unless given content of its own; the
 * code only ever changes which command that is.
 */
using System.Windows;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls
{
	/// <summary>A button running, and named after, the command it was last given.</summary>
	public class PopupButton : System.Windows.Controls.Button
	{
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property != CommandProperty)
				return;
			// Content still showing the old command's text follows the new command.
			RoutedUICommand oldCommand = e.OldValue as RoutedUICommand;
			RoutedUICommand newCommand = e.NewValue as RoutedUICommand;
			if ((this.Content == null) || ((oldCommand != null) && Equals(this.Content, oldCommand.Text)))
				this.Content = (newCommand != null) ? newCommand.Text : null;
		}
	}
}
