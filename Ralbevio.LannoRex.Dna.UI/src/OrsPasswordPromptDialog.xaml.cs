/*
 * Prompts for the review service password and exposes it through Password after the dialog closes.
 * On every close, including a dismiss without retry, the password is stored encrypted in the
 * settings if chkPersist is checked. Otherwise the stored password is cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.UI.Ors;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for OrsPasswordPromptDialog.xaml
    /// </summary>
    public partial class OrsPasswordPromptDialog
    {
        public OrsPasswordPromptDialog()
        {
            InitializeComponent();
        }

        private void btnPasswordRetry_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        public string Password {
            get{
                return this.txtPassword.Password;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Because this runs on every close, dismissing the prompt with the box unchecked also
            // erases a password saved earlier.
            if(this.chkPersist.IsChecked == true) {
                Properties.Settings.Default.OrsPassword = new SymmetricEncryption("ENCRYPTION_KEY_PLACEHOLDER").Encrypt(this.txtPassword.Password);
            } else {
                Properties.Settings.Default.OrsPassword = string.Empty;
            }
            Properties.Settings.Default.Save();
        }
    }
}
