/*
 * Shows an error to the reviewer: the exception's message above its full text (type, message and
 * stack), closed with OK.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient{using System;
using System.Windows;
using System.Windows.Controls;

    public partial class ErrorWindow : ChildWindow
    {
        public ErrorWindow(Exception e)
        {
            InitializeComponent();
            if (e != null)
            {
                IntroductoryText.Text = e.Message;
                ErrorTextBox.Text = e.ToString();
            }
            this.SetInitialFocus( this.OKButton );
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
