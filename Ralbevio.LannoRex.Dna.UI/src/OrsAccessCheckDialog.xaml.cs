/*
 * Asks the review service for the account status as soon as the dialog is built, and picks a
 * result from the reply. With no licence key and no trial key it skips the call, marks the service
 * disabled and closes on load with true. Otherwise mOrsService_GetAccountStatusCompleted routes
 * each status to a password prompt, an explanation panel, an error panel or a closing result. The
 * caller reads Status and Service after ShowDialog returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.UI.Ors;

namespace Ralbevio.LannoRex.Dna.UI {
    /// <summary>
    /// Interaction logic for OrsAccessCheckDialog.xaml
    /// </summary>
    internal partial class OrsAccessCheckDialog {
        private OrsService mOrsService;
        private OrsAccountStatus mStatus;
        private bool mIsPublishing = false;
        private bool mIsCancelled = false;

        /// <summary>
        /// Chains to the parameterless constructor, so the status request is already running before
        /// mIsPublishing is set. The flag is read only in the completion handler.
        /// </summary>
        public OrsAccessCheckDialog(bool isPublishing)
            : this() {
            this.mIsPublishing = isPublishing;
        }

        public OrsAccessCheckDialog() {
            InitializeComponent();
            this.mOrsService = OrsServiceHelper.GetService();
            // With both keys empty no request is made and no handler is attached. Window_Loaded
            // then closes with true, because DialogResult can only be set once the window is shown
            // as a dialog.
            if (string.IsNullOrEmpty(LicenseUtility.LicenseKey) && string.IsNullOrEmpty(Properties.Settings.Default.OrsTrialKey)) {
                mStatus = OrsAccountStatus.ServiceDisabled;
                return;
            }
            mOrsService.GetAccountStatusCompleted += new EventHandler<GetAccountStatusCompletedEventArgs>(mOrsService_GetAccountStatusCompleted);
            mOrsService.GetAccountStatusAsync();
        }

        public OrsService Service {
            get { return this.mOrsService; }
        }

        void mOrsService_GetAccountStatusCompleted(object sender, GetAccountStatusCompletedEventArgs e) {
            if (e.Error == null) {
                mStatus = e.Result;
                // Once any status other than InvalidPassword arrives, the stored previous licence
                // key is cleared in both the settings and the service.
                if (mStatus != OrsAccountStatus.InvalidPassword && !string.IsNullOrEmpty(this.mOrsService.PreviousLicenseKey)) {
                    Properties.Settings.Default.PreviousLicenseKey = string.Empty;
                    Properties.Settings.Default.Save();
                    this.mOrsService.PreviousLicenseKey = string.Empty;
                }
                switch (e.Result) {
                    case OrsAccountStatus.InvalidPassword:
                        // If the user accepts the prompt, retryWithNewPassword sends the request
                        // again and this handler runs again. The prompt therefore repeats until
                        // another status arrives or the user dismisses it.
                        OrsPasswordPromptDialog dialog = new OrsPasswordPromptDialog();
                        dialog.Owner = this;
                        if (dialog.ShowDialog() == true) {
                            this.retryWithNewPassword(dialog.Password);
                        } else {
                            this.Close();
                        }
                        break;
                    case OrsAccountStatus.AccountDoesNotExist:
                    case OrsAccountStatus.TrialExpired:
                        // Clearing the trial key means a user who also has no licence key gets
                        // ServiceDisabled the next time this dialog is built.
                        Properties.Settings.Default.OrsTrialKey = string.Empty;
                        Properties.Settings.Default.Save();
                        this.pnlServiceCall.Visibility = System.Windows.Visibility.Hidden;
                        this.pnlNoAccess.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case OrsAccountStatus.CannotPublish:
                        this.pnlServiceCall.Visibility = Visibility.Hidden;
                        // Panel choice example: an expiry date a month ahead shows pnlNoPublish,
                        // and yesterday's shows pnlExpired. When not publishing, setting
                        // DialogResult closes the window at once. When publishing, the panel stays
                        // until btnClose_Click.
                        this.lblActiveReviewCount.Text = (sender as OrsService).AccountInfo.ReviewLimit.ToString();
                        if (mOrsService.AccountInfo.ExpirationDate > DateTime.Now)
                            this.pnlNoPublish.Visibility = Visibility.Visible;
                        else
                            this.pnlExpired.Visibility = Visibility.Visible;
                        if (!mIsPublishing) {
                            this.DialogResult = true;
                        }
                        break;
                    case OrsAccountStatus.GreenLight:
                        this.pnlServiceCall.Visibility = Visibility.Hidden;
                        // mIsCancelled stops a result that arrives late from replacing the outcome
                        // of a cancel.
                        if (!mIsCancelled)
                            this.DialogResult = true;
                        this.Close();
                        break;
                    case OrsAccountStatus.AccountInHoldingMode:
                        if (!mIsCancelled)
                            this.DialogResult = true;
                        this.Close();
                        break;
                    case OrsAccountStatus.LimitedTrialStarted:
                        if (!mIsCancelled)
                            this.DialogResult = true;
                        this.Close();
                        break;
                    default:
                        this.Close();
                        break;
                }
            } else {
                // The status field keeps its earlier value, and the dialog stays open showing the
                // error until a close button is used.
                this.pnlServiceCall.Visibility = Visibility.Collapsed;
                this.pnlError.Visibility = Visibility.Visible;
                this.lblErrorMessage.Text = e.Error.Message;
            }
        }

        public OrsAccountStatus Status {
            get {
                return this.mStatus;
            }
        }

        void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            try {
                System.Diagnostics.Process.Start(e.Uri.ToString());
            } catch (Exception) {
                //do nothing;
            }
        }

        /// <summary>
        /// Stores the password in OrsServiceHelper, applies it to this service and asks again. The
        /// reply comes back through the same completion handler.
        /// </summary>
        private void retryWithNewPassword(string password) {
            OrsServiceHelper.Password = password;
            this.mOrsService.ResetPassword(password);
            this.mOrsService.GetAccountStatusAsync();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            // Detaches the handler before cancelling, so a reply to the cancelled call never
            // reaches the status switch.
            mOrsService.GetAccountStatusCompleted -= new EventHandler<GetAccountStatusCompletedEventArgs>(mOrsService_GetAccountStatusCompleted);
            mOrsService.CancelAsync();
            mIsCancelled = true;
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
            // Only CannotPublish gets an explicit false. Other states close without setting
            // DialogResult.
            if (this.mStatus == OrsAccountStatus.CannotPublish)
                this.DialogResult = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            if (this.mStatus == OrsAccountStatus.ServiceDisabled) {
                this.DialogResult = true;
                Close();
            }
        }
    }
}
