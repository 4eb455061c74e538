/*
 * Child window that offers to show help. OK and Cancel set DialogResult, which closes the window,
 * and the caller reads IsShowHelpChecked afterwards.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient{using System;
using System.Windows;
using System.Windows.Controls;

    public partial class WelcomeDialog : ChildWindow
    {
        public WelcomeDialog()
        {
            InitializeComponent();
            this.SetInitialFocus( this.CancelButton );
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public bool IsShowHelpChecked
        {
            // IsChecked is nullable, but the checkbox is not three-state, so .Value here is always
            // true or false.
            get { return this.chkShowHelp.IsChecked.Value; }
        }
    }
}
