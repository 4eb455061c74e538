/*
 * Collects the current password and a new password typed twice. The caller reads CurrentPassword
 * and NewPassword after ShowDialog returns true.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
    using System.Windows;
    using System.Windows.Input;


    /// <summary>
    /// Interaction logic for OrsChangePasswordDialog.xaml
    /// </summary>
    internal partial class OrsChangePasswordDialog : Window
    {
        public OrsChangePasswordDialog()
        {
            InitializeComponent();
        }

        void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        void pwordBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Re-evaluated on every key release in either new-password box. OK is enabled only
            // when both boxes match and are not empty, so "abc" and "abd" keep it disabled.
            btnOk.IsEnabled = txtNew.Password == txtNew2.Password && !string.IsNullOrEmpty(txtNew.Password);
        }

        void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public string CurrentPassword
        {
            get
            {
                return txtCurrent.Password;
            }
        }

        public string NewPassword
        {
            get
            {
                // Returns an empty string when the two boxes differ, so a mismatch never passes as
                // a password.
                if (txtNew.Password == txtNew2.Password)
                {
                    return txtNew.Password;
                }
                return string.Empty;
            }
        }
    }
}
