/*
 * Edits a list of autocorrect before/after pairs. LoadFrom fills the list from settings, the
 * buttons add and remove entries, and SaveTo writes the list back. Changes stay in the list until
 * SaveTo is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
    /// <summary>
    /// Summary description for AutocorrectTableEditor.
    /// </summary>
    public partial class AutocorrectTableEditor : UserControl
    {
        public AutocorrectTableEditor()
        {
            InitializeComponent();
        }

        internal void LoadFrom(SpellCheckSettings settings)
        {
            // Appends to whatever the list already holds, so it expects an empty list.
            foreach (AutocorrectEntry entry in settings.AutocorrectTable)
            {
                listBox.Items.Add(entry);
            }

            // The sort applies to the list's view, so entries display and enumerate alphabetically
            // by Before, including ones added later.
            listBox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Before", System.ComponentModel.ListSortDirection.Ascending));
        }

        internal void SaveTo(SpellCheckSettings settings)
        {
            List<AutocorrectEntry> entries = new List<AutocorrectEntry>(listBox.Items.Count);
            // Entries are collected in the list's displayed, sorted order.
            foreach (AutocorrectEntry item in listBox.Items)
                entries.Add(item);
            settings.AutocorrectTable.Reset(entries);
        }

        #region Event Handlers
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            string before = txtLeft.Text;
            string after = txtRight.Text;
            // Both fields must be non-empty; otherwise the click does nothing.
            if (!String.IsNullOrEmpty(before) && !String.IsNullOrEmpty(after))
            {
                // Matches Before exactly, with case. An existing entry is selected and the typed
                // text highlighted for retyping instead of adding a duplicate.
                for (int i = listBox.Items.Count - 1; i >= 0; i--)
                {
                    string str = ((AutocorrectEntry)listBox.Items[i]).Before;
                    if (str == before)
                    {
                        listBox.SelectedIndex = i;
                        txtLeft.SelectAll();
                        txtLeft.Focus();
                        return;
                    }
                }
                listBox.Items.Add(new AutocorrectEntry() { Before = before, After = after });
                txtLeft.Clear();
                txtRight.Clear();
                txtLeft.Focus();
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected.
            if (listBox.SelectedIndex >= 0)
                listBox.Items.RemoveAt(listBox.SelectedIndex);
        }

        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // Only the list is emptied; the settings keep their table until SaveTo.
            listBox.Items.Clear();
        }
        #endregion
    }
}
