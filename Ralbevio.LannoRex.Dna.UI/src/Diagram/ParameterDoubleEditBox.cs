/*
 * A double edit box that reports every value change as a custom command execution and trades its
 * value with a ribbon command parameter. OnValueChanged raises Executed with the current Command
 * and CommandParameter. UpdateCommandParameter copies the box's value into the parameter and
 * clears Handled; ApplyCommandParameter writes UpdatedValue back only when a handler has marked it
 * Handled. While writing back, mSuspendCommands keeps the resulting value change from raising
 * Executed again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using ActiproSoftware.Windows.Controls.Ribbon.UI;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Implements a nullable double input editing element that supports editing parameterized ribbon item commands.
	/// </summary>
	internal class ParameterDoubleEditBox : DoubleEditBox, IUseCommandParameter, ICustomCommandControl
	{	// Based on ActiproSoftware.Windows.Controls.Ribbon.Controls.TextBox
		// Public dependency properties
		public static DependencyProperty CommandProperty               = RibbonControlService.CommandProperty              .AddOwner(typeof(ParameterDoubleEditBox));
		/// <summary>
		/// Shares the ribbon service's dependency property through AddOwner, as Command does above.
		/// </summary>
		public static DependencyProperty CommandParameterProperty      = RibbonControlService.CommandParameterProperty     .AddOwner(typeof(ParameterDoubleEditBox));
		/// <summary>
		/// True only while ApplyCommandParameter is assigning Value.
		/// </summary>
		private bool mSuspendCommands;
		
		/// <summary>
		/// Initializes static members of the <see cref="ParameterDoubleEditBox"/> class.
		/// </summary>
		static ParameterDoubleEditBox()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterDoubleEditBox"/> class.
		/// </summary>
		public ParameterDoubleEditBox()
		{
			// Each instance gets its own parameter object as a local value rather than one shared
			// default.
			this.CommandParameter = new NullableDoubleValueCommandParameter();
		}

		public void UpdateCommandParameter(object parameter)
		{
			var vcp = parameter as NullableDoubleValueCommandParameter;
			if (vcp != null)
			{
				vcp.Value = this.Value;
				// UpdatedValue starts equal to Value and Handled starts false, so
				// ApplyCommandParameter ignores the parameter unless a handler marks it handled.
				vcp.UpdatedValue = vcp.Value;
				vcp.Handled = false;
			}
		}

		public void ApplyCommandParameter(object parameter)
		{
			var vcp = parameter as NullableDoubleValueCommandParameter;
			if ((vcp != null) && (vcp.Handled))
			{
				try
				{
					// Suppresses Executed for the value change this assignment causes; the finally
					// block resets the flag even if the assignment throws.
					mSuspendCommands = true;
					this.Value = vcp.UpdatedValue;
				}
				finally
				{
					mSuspendCommands = false;
				}
			}
		}
		
		protected override void OnValueChanged(PropertyChangedRoutedEventArgs<double?> e)
		{
			base.OnValueChanged(e);
			
			execute();
		}

		/// <summary>
		/// Executes the current <see cref="ICommand"/> with the specified parameter only if entering text is not suspended.
		/// </summary>
		private void execute()
		{
			if (!mSuspendCommands)
			{
				// Raised even when Command is null; listeners decide what to do with it.
				OnExecuted(new CustomCommandEventArgs(Command, CommandParameter));
			}
		}
		
		#region Public Properties

		/// <summary>
		/// Gets or sets the command associated with this <see cref="T:ParameterDoubleEditBox"/>.
		/// </summary>
		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets the parameter to pass to the <see cref="Command"/> property.
		/// </summary>
		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}
		
		#endregion

		#region Custom Events

		/// <summary>
		/// Raises the <see cref="Executed"/> event.
		/// </summary>
		protected virtual void OnExecuted(CustomCommandEventArgs e)
		{
			EventHandler<CustomCommandEventArgs> handler = this.Executed;
			if (handler != null) handler(this, e);
		}
		
		/// <summary>
		/// Occurs when the custom command for this control executes.
		/// </summary>
		public event EventHandler<CustomCommandEventArgs> Executed;
		
		#endregion
	}
}
