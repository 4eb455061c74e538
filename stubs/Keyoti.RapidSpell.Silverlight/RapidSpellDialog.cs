/*
 * Stand-in for the spell-check dialog of the Silverlight edition of Keyoti RapidSpell
 * (RapidSpellDialog): placed next to a rich text box (TextComponent), Check() walks through the
 * box's misspelt words and offers suggestions for each. Here the words are found by WPF's own
 * spell checker (SpellCheck on the RichTextBox); for each one a small window offers its
 * suggestions with Change, Ignore and Close. When no misspelt word is left a message says so.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Keyoti.RapidSpell
{
	/// <summary>Checks the spelling of a rich text box, word by word.</summary>
	public class RapidSpellDialog : FrameworkElement
	{
		public static readonly DependencyProperty TextComponentProperty = DependencyProperty.Register(
			"TextComponent", typeof(RichTextBox), typeof(RapidSpellDialog), new PropertyMetadata(null));

		public RapidSpellDialog()
		{
			Visibility = Visibility.Collapsed;
		}

		/// <summary>The box whose text is checked.</summary>
		public RichTextBox TextComponent
		{
			get { return (RichTextBox)GetValue(TextComponentProperty); }
			set { SetValue(TextComponentProperty, value); }
		}

		/// <summary>Goes through the misspelt words from the start of the text.</summary>
		public void Check()
		{
			RichTextBox box = TextComponent;
			if (box == null)
			{
				return;
			}
			box.SpellCheck.IsEnabled = true;
			box.UpdateLayout();

			TextPointer position = box.Document.ContentStart;
			while (true)
			{
				TextPointer errorStart = box.GetNextSpellingErrorPosition(position, LogicalDirection.Forward);
				if (errorStart == null)
				{
					break;
				}
				TextRange word = box.GetSpellingErrorRange(errorStart);
				SpellingError error = box.GetSpellingError(errorStart);
				if (word == null || error == null)
				{
					break;
				}
				box.Selection.Select(word.Start, word.End);

				string choice;
				bool? result = ask(word.Text, error.Suggestions.ToList(), out choice);
				if (result == null)
				{
					return;
				}
				if (result == true && choice != null)
				{
					error.Correct(choice);
				}
				else
				{
					error.IgnoreAll();
				}
				position = box.Selection.End;
			}
			MessageBox.Show("The spelling check is complete.", "Spelling", MessageBoxButton.OK);
		}

		/// <summary>Asks what to do with a word: true to change it, false to ignore it, null to stop.</summary>
		private static bool? ask(string word, System.Collections.Generic.List<string> suggestions, out string choice)
		{
			ListBox list = new ListBox { ItemsSource = suggestions, Height = 120, Margin = new Thickness(0, 6, 0, 6) };
			if (suggestions.Count > 0)
			{
				list.SelectedIndex = 0;
			}
			Window window = new Window
			{
				Title = "Spelling",
				SizeToContent = SizeToContent.WidthAndHeight,
				ResizeMode = ResizeMode.NoResize,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				ShowInTaskbar = false
			};
			if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
			{
				window.Owner = Application.Current.MainWindow;
			}
			bool? outcome = null;
			Button change = new Button { Content = "Change", Width = 75, Margin = new Thickness(0, 0, 4, 0), IsDefault = true };
			Button ignore = new Button { Content = "Ignore", Width = 75, Margin = new Thickness(0, 0, 4, 0) };
			Button close = new Button { Content = "Close", Width = 75, IsCancel = true };
			change.Click += delegate { if (list.SelectedItem != null) { outcome = true; window.Close(); } };
			ignore.Click += delegate { outcome = false; window.Close(); };
			close.Click += delegate { outcome = null; window.Close(); };
			StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			buttons.Children.Add(change);
			buttons.Children.Add(ignore);
			buttons.Children.Add(close);
			StackPanel panel = new StackPanel { Margin = new Thickness(12), Width = 260 };
			panel.Children.Add(new TextBlock { Text = "Not in dictionary: " + word, TextWrapping = TextWrapping.Wrap });
			panel.Children.Add(list);
			panel.Children.Add(buttons);
			window.Content = panel;
			window.ShowDialog();
			choice = list.SelectedItem as string;
			return outcome;
		}
	}
}
