/*
 * Confirms a reviewer entry bound through DataContext, closing with true only when that entry is a
 * valid Invitee.
 */
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.Ors;

namespace Ralbevio.LannoRex.Dna.UI.Ors {
    /// <summary>
    /// Interaction logic for AddReviewerDialog.xaml
    /// </summary>
    public partial class AddReviewerDialog {
        public AddReviewerDialog() {
            InitializeComponent();
        }

        private void txtOk_Click(object sender, RoutedEventArgs e) {
            var invitee = this.DataContext as ReviewInvitePage.Invitee;
            // If DataContext is not an Invitee or is invalid, the click does nothing and the
            // dialog stays open.
            if (invitee != null && invitee.IsValid) {
                this.DialogResult = true;
                this.Close();
            }
        }
    }
}
