/*
 * Modal window that shows a ColumnFilterEditor for one ImportColumnFilter and reports acceptance
 * through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
    /// <summary>
    /// <para>
    /// Provides a dialog for editing
    /// <see cref="ImportColumnFilter"/> objects.
    /// </para>
    /// </summary>
    partial class ColumnFilterDialog
        : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnFilterDialog"/> class.
        /// </summary>
        /// <param name="filter">The <see cref="ImportColumnFilter"/> to edit.</param>
        public ColumnFilterDialog(ImportColumnFilter filter)
        {
            WindowUtility.HideIcon(this);

            this.InitializeComponent();

            this.editor.Filter = filter;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Enter presses OK without moving the focus; taking the focus first makes a number
            // box, which passes its text on losing the focus, hand a just typed value over.
            ((UIElement)sender).Focus();
            // Setting DialogResult to true closes the window and makes ShowDialog return true;
            // closing it any other way makes ShowDialog return false.
            this.DialogResult = true;
        }
    }
}
