/*
 * Stands in for Actipro's ribbon TextBox and ComboBox (ActiproSoftware.Windows.Controls.Ribbon.
 * Controls): the WPF text box and combo box with a label and a command. When the user picks an
 * item the combo box raises Click and, having no parameter of its own, runs its command with a
 * checkable parameter tagged with the item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using ActiproSoftware.Windows.Controls.Ribbon.UI;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
	/// <summary>A ribbon text box.</summary>
	public class TextBox : System.Windows.Controls.TextBox
	{
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
			"Label", typeof(string), typeof(TextBox), new FrameworkPropertyMetadata(null));

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}
	}

	/// <summary>A ribbon combo box that runs its command when the user picks an item.</summary>
	public class ComboBox : System.Windows.Controls.ComboBox
	{
		public static readonly DependencyProperty CommandProperty = RibbonControlService.CommandProperty.AddOwner(typeof(ComboBox));

		public static readonly DependencyProperty CommandParameterProperty = RibbonControlService.CommandParameterProperty.AddOwner(typeof(ComboBox));

		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
			"Label", typeof(string), typeof(ComboBox), new FrameworkPropertyMetadata(null));

		public static readonly RoutedEvent ClickEvent = Button.ClickEvent.AddOwner(typeof(ComboBox));

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		/// <summary>Raised when the user picks an item, before the command runs.</summary>
		public event EventHandler<ExecuteRoutedEventArgs> Click
		{
			add { AddHandler(ClickEvent, value); }
			remove { RemoveHandler(ClickEvent, value); }
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			// Only a pick made by the user, in the open list or with the keyboard, counts.
			if ((this.SelectedItem == null) || !(this.IsDropDownOpen || this.IsKeyboardFocusWithin))
				return;
			ExecuteRoutedEventArgs args = new ExecuteRoutedEventArgs(ClickEvent, this);
			RaiseEvent(args);
			// With a parameter of its own, the Click handler runs the command with it; without one,
			// the command gets a checkable parameter tagged with the picked item.
			ICommand command = this.Command;
			if (args.Handled || (command == null) || (this.CommandParameter != null))
				return;
			CheckableCommandParameter parameter = new CheckableCommandParameter() { Tag = this.SelectedItem };
			RoutedCommand routedCommand = command as RoutedCommand;
			if (routedCommand != null)
			{
				if (routedCommand.CanExecute(parameter, this))
					routedCommand.Execute(parameter, this);
			}
			else if (command.CanExecute(parameter))
				command.Execute(parameter);
		}
	}
}
