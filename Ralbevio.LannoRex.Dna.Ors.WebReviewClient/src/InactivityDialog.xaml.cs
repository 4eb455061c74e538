/*
 * Warns a reviewer who has been inactive that the session is about to end. Continue sets
 * DialogResult to true (the review pane restarts its inactivity timer); Disconnect, or the timeout
 * closing the dialog, leaves it false or null and the pane logs out or makes the review read-only.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient{using System;
using System.Windows;
using System.Windows.Controls;

    public partial class InactivityDialog : ChildWindow
    {
        public InactivityDialog()
        {
            InitializeComponent();
            this.SetInitialFocus( this.OKButton );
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
