/*
 * Dialog for editing list options; the OK button closes it with a positive result.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Represents the dialog for editing list options.
    /// </summary>
    internal partial class ListDetailsDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the ListDetailsDialog object.
        /// </summary>
        public ListDetailsDialog()
        {
            // The icon is hidden before the window content is loaded.
            WindowUtility.HideIcon(this);
            this.InitializeComponent();
        }

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and returns true to
            // the caller.
            DialogResult = true;
        }
    }
}
