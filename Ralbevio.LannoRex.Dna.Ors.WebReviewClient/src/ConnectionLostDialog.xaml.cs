/*
 * A ChildWindow whose OK button sets DialogResult to true and whose Cancel button sets it to
 * false; setting DialogResult closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public partial class ConnectionLostDialog : ChildWindow
    {
        public ConnectionLostDialog()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
