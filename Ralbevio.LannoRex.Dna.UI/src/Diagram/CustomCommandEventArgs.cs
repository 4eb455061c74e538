/*
 * Event data that carries the command and parameter a control held when it raised its custom
 * Executed event; both are captured once in the constructor and exposed read-only.
 */
using System;
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Provides data for a custom command's Execute event.
	/// </summary>
	internal class CustomCommandEventArgs : EventArgs
	{
		private ICommand mCommand;
		private object mCommandParameter;

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomCommandEventArgs"/> class.
		/// </summary>
		public CustomCommandEventArgs(ICommand command, object commandParameter)
		{
			// Either value may be null; both are stored without checks.
			mCommand = command;
			mCommandParameter = commandParameter;
		}

		/// <summary>
		/// Gets the command.
		/// </summary>
		public ICommand Command
		{
			get { return mCommand; }
		}
		
		/// <summary>
		/// Gets the command parameter.
		/// </summary>
		public object CommandParameter
		{
			get { return mCommandParameter; }
		}
	}
}
