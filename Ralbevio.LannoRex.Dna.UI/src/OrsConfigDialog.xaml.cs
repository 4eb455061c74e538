/*
 * Drives the account dialog from an access check: on load it runs a check dialog, keeps that
 * dialog's service object, and uses the returned status to show the account-creation form, the
 * bad-password panel or the account tabs bound to the service's account info. Every service action
 * (create account, reset or change password, extend or close a review, renew, submit details)
 * builds a child dialog, hands it the work and shows it modally through the application context.
 * Account creation and password reset rerun the check on success, so the visible panel and data
 * context follow the new status.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Diagnostics;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.UI.Ors;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for OrsConfigDialog.xaml
    /// </summary>
    internal partial class OrsConfigDialog : System.Windows.Window
    {
        /// <summary>
        /// Filled by loadSettings, which runs only after a successful access check.
        /// </summary>
        string mOrsPassword = null;
        /// <summary>
        /// Set on every access check and replaced after a password reset; most child dialogs work
        /// through this object.
        /// </summary>
        OrsService mService = null;
        /// <summary>
        /// Every child dialog is shown modally through this context rather than directly.
        /// </summary>
        ApplicationContext mContext = null;
        

        public OrsConfigDialog(ApplicationContext ctx)
        {
            InitializeComponent();
            this.mContext = ctx;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the check on each load, so the panels are chosen before the user can act.
            checkServiceAccess();
        }

        private void checkServiceAccess()
        {
            // Service is read before the dialog is shown, and that same object later supplies
            // AccountInfo for binding.
            OrsAccessCheckDialog dlg = new OrsAccessCheckDialog(false);
            dlg.Owner = Window.GetWindow(this);

            mService = dlg.Service;

            lblLicense.Content = mService.EffectiveLicenseKey;
            mContext.ShowDialog(dlg);
            // A true result means access succeeded: the stored password is loaded, then the status
            // picks the creation form or the account tabs.
            if (dlg.DialogResult == true)
            {
                loadSettings();

                // A missing or unset account leads to the creation form; any other successful
                // status binds the tabs to the account info.
                if (dlg.Status == OrsAccountStatus.AccountNotFound || dlg.Status == OrsAccountStatus.AccountNotSet)
                {
                    pnlCreateAccount.Visibility = Visibility.Visible;
                    tcAccountInfo.Visibility = Visibility.Collapsed;
                }
                else
                {
                    pnlCreateAccount.Visibility = Visibility.Collapsed;
                    tcAccountInfo.Visibility = Visibility.Visible;
                    this.DataContext = mService.AccountInfo;
                }              
            }
            else
            {
                // Login problems show the bad-password panel and hide everything else; the reset
                // button appears only for a temporary password.
                if (dlg.Status == OrsAccountStatus.InvalidLogin || dlg.Status == OrsAccountStatus.NoPassword || dlg.Status == OrsAccountStatus.TempPassword)
                {                    
                    pnlBadPass.Visibility = Visibility.Visible;
                    if (dlg.Status == OrsAccountStatus.TempPassword)
                    {
                        btnResetPassword.Visibility = Visibility.Visible;
                    }
                    pnlCreateAccount.Visibility = Visibility.Collapsed;
                    tcAccountInfo.Visibility = Visibility.Collapsed;
                }
                else if (dlg.Status == OrsAccountStatus.CommunicationError)
                {                  
                    // A communication error hides both panels and shows the tabs without changing
                    // DataContext.
                    pnlBadPass.Visibility = Visibility.Collapsed;
                    pnlCreateAccount.Visibility = Visibility.Collapsed;
                    tcAccountInfo.Visibility = Visibility.Visible;
                }
                else
                {                    
                    // Any other failing status falls back to the creation form.
                    pnlBadPass.Visibility = Visibility.Collapsed;
                    pnlCreateAccount.Visibility = Visibility.Visible;
                    tcAccountInfo.Visibility = Visibility.Collapsed;
                }
            }            
        }

        private void loadSettings()
        {
            // Decrypts the saved setting into mOrsPassword.
            var crypto = new SymmetricEncryption("ENCRYPTION_KEY_PLACEHOLDER");
            string pass = Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.OrsPassword;
            this.mOrsPassword = crypto.Decrypt(pass);
        }

        private void btnSubmitChanges_Click(object sender, RoutedEventArgs e)
        {
            OrsAuthorWorkDialog dlg = new OrsAuthorWorkDialog(mService);
            dlg.Owner = Window.GetWindow(this);
            // Loads the current account info into the work dialog before it is shown.
            dlg.UpdateAccountInfo(mService.AccountInfo);
            mContext.ShowDialog(dlg);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnChangePassword_Click(object sender, RoutedEventArgs e)
        {
            OrsChangePasswordDialog dlg = new OrsChangePasswordDialog();
            dlg.Owner = Window.GetWindow(this);
            var result = mContext.ShowDialog(dlg);
            if (result == true)
            {
                // Uses a fresh service from OrsServiceHelper rather than mService; the new
                // password is passed first and the current one second.
                OrsAuthorWorkDialog workDialog = new OrsAuthorWorkDialog(OrsServiceHelper.GetService());
                workDialog.Owner = Window.GetWindow(this);
                workDialog.ChangePassword(dlg.NewPassword, dlg.CurrentPassword);
                bool changed = mContext.ShowDialog(workDialog) == true;
                // The helper's stored password is replaced only when the work dialog succeeds.
                if (changed)
                {
                    OrsServiceHelper.Password = dlg.NewPassword;
                }
            }            
        }

        private void btnExtendReview_Click(object sender, RoutedEventArgs e)
        {
            OrsAuthorWorkDialog workDialog = new OrsAuthorWorkDialog(mService);
            workDialog.Owner = Window.GetWindow(this);
            var item = lstActiveReviews.SelectedItem as OrsActiveReview;
            // Without a selection the work dialog is built but never shown.
            if (item != null)
            {
                workDialog.ExtendReview(item.ReviewNumber, item.Duration);
                mContext.ShowDialog(workDialog);
                // Redraws the list so changes made by the work dialog appear.
                lstActiveReviews.Items.Refresh();
            }
        }

        private void btnCloseReview_Click(object sender, RoutedEventArgs e)
        {
            OrsAuthorWorkDialog workDialog = new OrsAuthorWorkDialog(mService);
            workDialog.Owner = Window.GetWindow(this);
            var item = lstActiveReviews.SelectedItem as OrsActiveReview;
            if (item != null)
            {
                workDialog.CloseReview(item.ReviewNumber);
                mContext.ShowDialog(workDialog);
                lstActiveReviews.Items.Refresh();
            }
        }

        /// <summary>
        /// Enables Create only when every rule holds: name non-empty and under 100 characters (99
        /// passes, 100 fails), company under 100 and allowed to be empty, email accepted by
        /// checkEmail, password non-empty, terms checked, and both password boxes equal. Every
        /// field's change handler calls this, so the button follows the form as it is typed.
        /// </summary>
        private void validateInput()
        {
            bool isValid = string.IsNullOrEmpty(txtcName.Text) == false && txtcName.Text.Length < 100;
            isValid = isValid && txtcCompany.Text.Length < 100;
            isValid = isValid && checkEmail(txtcEmail.Text);
            isValid = isValid && string.IsNullOrEmpty(txtcPassword.Password) == false;
            isValid = isValid && chkTerms.IsChecked == true;
            isValid = isValid && txtcPassword.Password == txtcPassword2.Password;
        
            this.btnCreate.IsEnabled = isValid;
        }

        private bool checkEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return false;
            }

            string pattern = @"\A[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?\.)+(?:[A-Z]{2}|com|org|net|edu|gov|mil|biz|info|mobi|name|aero|asia|jobs|museum)\z";
            return System.Text.RegularExpressions.Regex.IsMatch(email, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        private void txtcName_TextChanged(object sender, TextChangedEventArgs e)
        {
            validateInput();
        }

        private void txtcCompany_TextChanged(object sender, TextChangedEventArgs e)
        {
            validateInput();
        }

        /// <summary>
        /// Both password boxes share this handler, so editing the confirmation also revalidates.
        /// </summary>
        private void txtcPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            validateInput();
        }

        private void chkTerms_Click(object sender, RoutedEventArgs e)
        {
            validateInput();
        }

        private void txtcEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            validateInput();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var url = (sender as Hyperlink).NavigateUri.ToString();
            // Only links under the service's own site are opened with the default handler; Handled
            // is set either way, so WPF does no navigation of its own.
            if (url.StartsWith("https://www.reviewservice.example"))
            {
                Process.Start(new ProcessStartInfo(url));
            }
            e.Handled = true;
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            OrsAuthorWorkDialog workDialog = new OrsAuthorWorkDialog(mService);
            workDialog.Owner = Window.GetWindow(this);
            workDialog.CreateAccount(txtcName.Text, txtcEmail.Text, txtcPassword.Password);
            // The helper password is set before the creation dialog runs.
            OrsServiceHelper.Password = txtcPassword.Password;
            bool hasDlgResult = mContext.ShowDialog(workDialog) == true;           
            if (hasDlgResult == true)
            {
                // On success the check reruns to swap the form for the account tabs, then the
                // Account tab is selected.
                checkServiceAccess();
                tbAccount.IsSelected = true;
            }
        }

        private void btnResetPassword_Click(object sender, RoutedEventArgs e)
        {
            // The reset uses the helper's service and the license key from LicenseUtility, not
            // mService.
            var service = OrsServiceHelper.GetService();

            OrsAuthorWorkDialog dlg = new OrsAuthorWorkDialog(service);
            dlg.Owner = Window.GetWindow(this);
            dlg.ResetPassword(LicenseUtility.LicenseKey);

            bool hasDlgResult = mContext.ShowDialog(dlg) == true;
            if (hasDlgResult == true)
            {
                string message = "Password has been reset. You will receive an email with a temporary password.";                
                MessageBox.Show(Window.GetWindow(this), message, "Online Review Service", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // A new access check replaces mService, so later actions use the service obtained
                // after the reset.
                OrsAccessCheckDialog service2Check = new OrsAccessCheckDialog(false);
                service2Check.Owner = Window.GetWindow(this);
                mService = service2Check.Service;
                hasDlgResult = mContext.ShowDialog(service2Check) == true;
                if (hasDlgResult == true)
                {
                    // Only these three statuses reveal the tabs; any other status leaves the
                    // panels as they were.
                    if (service2Check.Status == OrsAccountStatus.AccountValid || service2Check.Status == OrsAccountStatus.InvalidPassword || service2Check.Status == OrsAccountStatus.AccountExpired)
                    {                        
                        pnlBadPass.Visibility = Visibility.Collapsed;
                        this.DataContext = mService.AccountInfo;                        
                        tcAccountInfo.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void btnRenewExtend_Click(object sender, RoutedEventArgs e)
        {
            OrsApplySubscriptionDialog dlg = new OrsApplySubscriptionDialog(mService);
            dlg.Owner = this;
            mContext.ShowDialog(dlg);
        }
    }
}
