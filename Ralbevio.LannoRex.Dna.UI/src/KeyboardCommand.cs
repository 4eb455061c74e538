/*
 * A keyboard shortcut of the document editor: a key with its modifier keys and the action it runs,
 * optionally with an argument (for example the standard style that Ctrl+Alt+1 applies).
 */
using System;
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Binds a key and modifier combination to an action.
	/// </summary>
	internal sealed class KeyboardCommand
	{
		/// <summary>
		/// Initializes a new instance for an action without an argument.
		/// </summary>
		public KeyboardCommand(ModifierKeys modifiers, Key key, Action action)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			mModifiers = modifiers;
			mKey = key;
			mAction = parameter => action();
		}

		/// <summary>
		/// Initializes a new instance for an action that is given <paramref name="parameter"/>.
		/// </summary>
		public KeyboardCommand(ModifierKeys modifiers, Key key, Action<object> action, object parameter)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			mModifiers = modifiers;
			mKey = key;
			mAction = action;
			mParameter = parameter;
		}

		/// <summary>
		/// Gets whether the key event is this command's key pressed with exactly its modifier keys.
		/// </summary>
		public bool IsMatched(KeyEventArgs e)
		{
			// With Alt held, WPF reports the key as Key.System and the real key in SystemKey.
			Key key = (e.Key == Key.System) ? e.SystemKey : e.Key;
			return key == mKey && Keyboard.Modifiers == mModifiers;
		}

		/// <summary>
		/// Runs the action.
		/// </summary>
		public void Perform()
		{
			mAction(mParameter);
		}

		private readonly ModifierKeys mModifiers;
		private readonly Key mKey;
		private readonly Action<object> mAction;
		private readonly object mParameter;
	}
}
