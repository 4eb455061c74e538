/*
 * Stand-in for the Xceed WPF Controls AutoSelectTextBox: a TextBox that selects all of its text
 * when it gets keyboard focus (AutoSelectBehavior.OnFocus, the default) or never (Never).
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Controls
{
	/// <summary>When an AutoSelectTextBox selects its text.</summary>
	public enum AutoSelectBehavior
	{
		Never,
		OnFocus
	}

	/// <summary>A text box that can select its whole text on focus.</summary>
	public class AutoSelectTextBox : TextBox
	{
		public static readonly DependencyProperty AutoSelectBehaviorProperty = DependencyProperty.Register(
			"AutoSelectBehavior", typeof(AutoSelectBehavior), typeof(AutoSelectTextBox),
			new FrameworkPropertyMetadata(AutoSelectBehavior.OnFocus));

		public AutoSelectBehavior AutoSelectBehavior
		{
			get { return (AutoSelectBehavior)GetValue(AutoSelectBehaviorProperty); }
			set { SetValue(AutoSelectBehaviorProperty, value); }
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnGotKeyboardFocus(e);
			if (AutoSelectBehavior == AutoSelectBehavior.OnFocus)
				SelectAll();
		}

		/// <summary>
		/// A click that gives the box focus would place the caret and undo the selection, so the
		/// box takes focus itself and keeps the click from moving the caret.
		/// </summary>
		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (AutoSelectBehavior == AutoSelectBehavior.OnFocus && !IsKeyboardFocusWithin)
			{
				Focus();
				e.Handled = true;
			}
			base.OnPreviewMouseLeftButtonDown(e);
		}
	}
}
