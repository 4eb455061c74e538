/*
 * Holds the command for one entry of a drop-down list; it can be given at construction or assigned
 * later, and stays null if neither happens.
 */
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Represents an item in a drop-down list.
	/// </summary>
	public class ButtonItem
	{
		private ICommand mCommand;

		/// <summary>
		/// Initializes a new instance of <see cref="ButtonItem" />.
		/// </summary>
		public ButtonItem()
		{ }

		/// <summary>
		/// Initializes a new instance of <see cref="ButtonItem" />.
		/// </summary>
		public ButtonItem(ICommand command)
		{
			mCommand = command;
		}

		/// <summary>
		/// Gets or sets the command associated with the button.
		/// </summary>
		public ICommand Command
		{
			get { return mCommand; }
			set { mCommand = value; }
		}
	}
}
