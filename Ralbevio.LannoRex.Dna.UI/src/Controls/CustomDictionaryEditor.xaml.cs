/*
 * Edits the spell checker's custom word list in a list box. LoadFrom fills it from the settings,
 * the buttons add, remove or clear words, and SaveTo writes the list back; both load and save are
 * capped at CustomDictionaryWordLimit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	public partial class CustomDictionaryEditor : UserControl
	{
		public CustomDictionaryEditor()
		{
			InitializeComponent();
		}

		internal void LoadFrom( SpellCheckSettings settings )
		{
			ArrayList allWords = new ArrayList();
			settings.CustomDictionary.ReadAll(allWords);

			// Words beyond the limit are not added, so they are also absent from what SaveTo
			// writes.
			foreach (string s in allWords)
				if (listBox.Items.Count < SpellCheckSettings.CustomDictionaryWordLimit)
				    listBox.Items.Add(s);

			// Sorting applies to the list's view, so words added later also appear in order.
			listBox.Items.SortDescriptions.Add(new SortDescription(".", ListSortDirection.Ascending));
		}

		internal void SaveTo( SpellCheckSettings settings )
		{
			ArrayList allWords = new ArrayList();

			foreach (string s in listBox.Items)
				if (allWords.Count < SpellCheckSettings.CustomDictionaryWordLimit)
				    allWords.Add(s);

			settings.CustomDictionary.SaveList(allWords);
		}

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			string newWord = textBox.Text;
			if (!String.IsNullOrEmpty(newWord) && listBox.Items.Count < SpellCheckSettings.CustomDictionaryWordLimit)
			{
				// scan for duplicates and highlight the source if one is found.
				for (int i = listBox.Items.Count - 1; i >= 0; i--)
				{
					// The duplicate check is an exact, case-sensitive comparison. A match selects
					// the existing word and the typed text for retyping instead of adding it.
					if ((string) listBox.Items[i] == newWord)
					{
						listBox.SelectedIndex = i;
						textBox.SelectAll();
						textBox.Focus();
						return;
					}
				}

				listBox.Items.Add(newWord);
				textBox.Clear();
				textBox.Focus();
			}
		}

		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			if (listBox.SelectedIndex >= 0)
				listBox.Items.RemoveAt(listBox.SelectedIndex);
		}

		private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			listBox.Items.Clear();
		}
	}
}
