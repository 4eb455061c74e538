/*
 * Runs one request against the online review service and shows its progress, a confirmation step,
 * or the resulting error. The four grids share one cell, and the code switches their Visibility so
 * only one panel shows at a time. Each operation records its WorkType, hooks its completion
 * handler and starts the async call. The handler unhooks itself and passes the result to finish,
 * which closes with DialogResult true on success or swaps in the error panel on failure. Cancel
 * uses the recorded WorkType to unhook the pending handler before calling CancelAsync.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;

    using Ralbevio.LannoRex.Dna.Ors;
    using Ralbevio.LannoRex.Dna.UI.Properties;
    

    /// <summary>
    /// Interaction logic for OrsAuthorWorkDialog.xaml
    /// </summary>
    internal partial class OrsAuthorWorkDialog : System.Windows.Window
    {
        /// <summary>
        /// Handlers are attached to this shared service's events. Each one is removed after its
        /// completion or on cancel, so a finished dialog does not react to a later request made
        /// through the same service.
        /// </summary>
        private OrsService mOrsService;
        /// <summary>
        /// Tells btnCancel_Click which completion event is currently hooked.
        /// </summary>
        private WorkType mWorkType;
        /// <summary>
        /// The duration the review already has. The extend OK button stays disabled while this
        /// value is selected.
        /// </summary>
        private int mOriginalDuration;
        private long mExtendReviedId;
        private long mCloseReviewId;

        public OrsAuthorWorkDialog(OrsService service)
        {
            this.InitializeComponent();
            mOrsService = service;

            cboDuration.SelectionChanged += this.cboDuration_SelectionChanged;
        }

        /// <summary>
        /// Casts SelectedItem straight to int, because the only items source is the List&lt;int&gt;
        /// set by ExtendReview.
        /// </summary>
        private void cboDuration_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // toggle the enabled state of ok button
            btnExendOk.IsEnabled = (int)cboDuration.SelectedItem != mOriginalDuration;
        }

        public OrsService Service
        {
            get
            {
                return mOrsService;
            }
        }

        /// <summary>
        /// Subscribes before starting the request, so a completion raised right away is not missed.
        /// </summary>
        public void UpdateAccountInfo(OrsAccountInfo info)
        {
            lblTitle.Text = "Updating your account information...";
            mWorkType = WorkType.UpdateAccount;
            mOrsService.UpdateAccountCompleted += this.mOrsService_UpdateAccountCompleted;
            mOrsService.UpdateAccountAsync(info);
        }

        public void ApplySubscription(string subscriptionKey)
        {
            lblTitle.Text = "Applying subscription key...";

            mWorkType = WorkType.ApplySubscription;
            mOrsService.ApplySubscriptionAsync(subscriptionKey);
            mOrsService.ApplySubscriptionCompleted += new EventHandler<AsyncCompletedEventArgs>(mOrsService_ApplySubscriptionCompleted);
        }

        /// <summary>
        /// Detaches itself first so the handler runs once per request, then reports through finish
        /// like the other handlers.
        /// </summary>
        void mOrsService_ApplySubscriptionCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mOrsService.ApplySubscriptionCompleted -= new EventHandler<AsyncCompletedEventArgs>(mOrsService_ApplySubscriptionCompleted);
            finish(e);
        }

        public void InviteReviewers(long reviewId, List<Reviewer> reviewers)
        {
            lblTitle.Text = "Adding reviewers...";
            mWorkType = WorkType.AddReviewer;
            mOrsService.AddReviewerCompleted += this.mOrsService_AddReviewerCompleted;
            mOrsService.AddReviewerAsync(reviewId, reviewers);
        }

        public void DeleteReviewers(long reviewId, List<Reviewer> reviewers)
        {
            lblTitle.Text = "Removing reviewers...";
            mWorkType = WorkType.RemoveReviewer;
            mOrsService.RemoveReviewerCompleted += this.mOrsService_RemoveReviewerCompleted;
            mOrsService.RemoveReviewerAsync(reviewId, reviewers);
        }

        public void ResetPassword(string licenseKey)
        {
            // Rejects a null or empty key before touching the label or subscribing, so a bad call
            // leaves the dialog unchanged.
            if(string.IsNullOrEmpty(licenseKey))
            {
                throw new ArgumentException("licenseKey");
            }

            lblTitle.Text = "Resetting password...";
            mWorkType = WorkType.ResetPassword;
            mOrsService.ResetServicePasswordCompleted += mOrsService_ResetServicePasswordCompleted;
            mOrsService.ResetServicePasswordAsync(licenseKey);
        }

        void mOrsService_ResetServicePasswordCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mOrsService.ResetServicePasswordCompleted -= mOrsService_ResetServicePasswordCompleted;
            finish(e);
        }

        public void CreateAccount(string name, string email, string password)
        {
            lblTitle.Text = "Creating account...";
            mWorkType = WorkType.CreateAccount;
            // Subscribed before either branch, so both CreateAccountAsync overloads report to the
            // same handler.
            mOrsService.CreateAccountCompleted += mOrsService_CreateAccountCompleted;

            // we have a legit license
            if (!string.IsNullOrEmpty(LicenseUtility.LicenseKey))
            {
                mOrsService.CreateAccountAsync(name, email, password);
            }
            // generate the trial key and create the account     
            else
            {
                // generate the random trial key which will be associated with this account
                var trialKey = System.Guid.NewGuid().ToString("N");

                // save the random key in settings
                Settings.Default.OrsTrialKey = trialKey;
                Settings.Default.Save();

                // The trial key is saved before the request, so it stays in settings even if
                // account creation fails or is cancelled.
                mOrsService.CreateAccountAsync(name, email, password, trialKey);
            }
        }

        void mOrsService_CreateAccountCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mOrsService.CreateAccountCompleted -= mOrsService_CreateAccountCompleted;
            finish(e);
        }

        public void ChangePassword(string newPassword, string oldPassword)
        {
            lblTitle.Text = "Changing password...";
            mWorkType = WorkType.ChangePassword;
            mOrsService.ChangeAccountPasswordCompleted += mOrsService_ChangeAccountPasswordCompleted;
            mOrsService.ChangeAccountPasswordAsync(newPassword, oldPassword);
        }

        void mOrsService_ChangeAccountPasswordCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mOrsService.ChangeAccountPasswordCompleted -= mOrsService_ChangeAccountPasswordCompleted;
            // Service or transport errors are shown as they are; only a call without an error
            // reaches the password check.
            if (e.Error != null)
            {
                finish(e);
                return;
            }

            // UserState carries the service's verdict on the old password as a bool. A false
            // verdict is turned into a new error, so finish shows the error panel instead of
            // closing.
            var isValidPassword = (bool)e.UserState;
            if (!isValidPassword)
            {
                finish(new AsyncCompletedEventArgs(new Exception("Password was not changed. Original password is invalid."), false, null));
                return;
            }

            finish(e);
        }

        /// <summary>
        /// Only prepares the confirmation panel; no request is sent until btnExendOk_Click. The
        /// choices run from originalDuration to 14 inclusive, so an originalDuration of 10 gives
        /// 10, 11, 12, 13 and 14.
        /// </summary>
        public void ExtendReview(long reviewNumber, int originalDuration)
        {
            mOriginalDuration = originalDuration;
            // Integer division drops the last three digits, so 42007 / 1000 gives review id 42.
            mExtendReviedId = reviewNumber/1000L; //reviewnumber is in the format reviewId + docId
            lblExtendDurationText.Text = string.Format(CultureInfo.CurrentCulture, "Extend duration for review #{0}", reviewNumber);
            var availableDurations = new List<int>();
            for (var i = originalDuration; i <= 14; i++)
            {
                availableDurations.Add(i);
            }

            cboDuration.ItemsSource = availableDurations;
            // Preselecting the current duration leaves OK disabled until the user picks a
            // different value.
            cboDuration.SelectedItem = originalDuration;

            pnlServiceCall.Visibility = Visibility.Hidden;
            pnlExtendDuration.Visibility = Visibility.Visible;
        }

        void btnExendOk_Click(object sender, RoutedEventArgs e)
        {
            lblTitle.Text = "Extending review duration...";
            pnlExtendDuration.Visibility = Visibility.Hidden;
            pnlServiceCall.Visibility = Visibility.Visible;
            mWorkType = WorkType.ExtendReview;
            mOrsService.ExtendReviewCompleted += this.mOrsService_ExtendReviewCompleted;
            // Sends the chosen duration together with the id derived in ExtendReview.
            mOrsService.ExtendReviewAsync(mExtendReviedId, (int)cboDuration.SelectedItem);
        }

        void mOrsService_ExtendReviewCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mOrsService.ExtendReviewCompleted -= this.mOrsService_ExtendReviewCompleted;
            finish(e);
        }

        /// <summary>
        /// Like ExtendReview, this only shows the confirmation panel, and btnCloseReviewOk_Click
        /// sends the request. The label shows the full review number, while mCloseReviewId keeps
        /// the quotient.
        /// </summary>
        public void CloseReview(long reviewNumber)
        {
            mCloseReviewId = reviewNumber/1000L; //reviewnumber is in the format reviewId + docId
            lblCloseReview.Text = string.Format(CultureInfo.CurrentCulture, "Are you sure you want to close review #{0} early?", reviewNumber);
            pnlServiceCall.Visibility = Visibility.Hidden;
            pnlCloseReview.Visibility = Visibility.Visible;
        }

        void btnCloseReviewOk_Click(object sender, RoutedEventArgs e)
        {
            lblTitle.Text = "Closing review...";
            pnlCloseReview.Visibility = Visibility.Hidden;
            pnlServiceCall.Visibility = Visibility.Visible;
            mWorkType = WorkType.CloseReview;
            mOrsService.CloseReviewCompleted += this.mOrsService_CloseReviewCompleted;
            mOrsService.CloseReviewAsync(mCloseReviewId);
        }

        void mOrsService_CloseReviewCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mOrsService.CloseReviewCompleted -= this.mOrsService_CloseReviewCompleted;
            finish(e);
        }

        void mOrsService_UpdateAccountCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mOrsService.UpdateAccountCompleted -= this.mOrsService_UpdateAccountCompleted;
            finish(e);
        }

        void mOrsService_AddReviewerCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mOrsService.AddReviewerCompleted -= this.mOrsService_AddReviewerCompleted;
            finish(e);
        }

        void mOrsService_RemoveReviewerCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mOrsService.RemoveReviewerCompleted -= this.mOrsService_RemoveReviewerCompleted;
            finish(e);
        }

        /// <summary>
        /// Shared end point for every completion handler. On error the dialog stays open and shows
        /// the message. Its Close button then closes without setting DialogResult, so ShowDialog
        /// returns false.
        /// </summary>
        void finish(AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                lblErrorMessage.Text = e.Error.Message;
                pnlError.Visibility = System.Windows.Visibility.Visible;
                pnlServiceCall.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            // Setting DialogResult throws InvalidOperationException unless the dialog was opened
            // with ShowDialog, so callers must show it modally.
            this.DialogResult = true;
            this.Close();
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Detaches the completion handler that matches the recorded operation before
            // cancelling. A completion that still arrives after CancelAsync then no longer reaches
            // finish on a closed dialog.
            switch (mWorkType)
            {
                case WorkType.UpdateAccount:
                    mOrsService.UpdateAccountCompleted -= this.mOrsService_UpdateAccountCompleted;
                    break;
                case WorkType.ExtendReview:
                    mOrsService.ExtendReviewCompleted -= this.mOrsService_ExtendReviewCompleted;
                    break;
                case WorkType.CloseReview:
                    mOrsService.CloseReviewCompleted -= this.mOrsService_CloseReviewCompleted;
                    break;
                case WorkType.AddReviewer:
                    mOrsService.AddReviewerCompleted -= this.mOrsService_AddReviewerCompleted;
                    break;
                case WorkType.RemoveReviewer:
                    mOrsService.RemoveReviewerCompleted -= this.mOrsService_RemoveReviewerCompleted;
                    break;
                case WorkType.ChangePassword:
                    mOrsService.ChangeAccountPasswordCompleted -= mOrsService_ChangeAccountPasswordCompleted;
                    break;
                case WorkType.ResetPassword:
                    mOrsService.ResetServicePasswordCompleted -= mOrsService_ResetServicePasswordCompleted;
                    break;
                case WorkType.CreateAccount:
                    mOrsService.CreateAccountCompleted -= mOrsService_CreateAccountCompleted;
                    break;
                case WorkType.ApplySubscription:
                    mOrsService.ApplySubscriptionCompleted -= new EventHandler<AsyncCompletedEventArgs>(mOrsService_ApplySubscriptionCompleted);
                    break;
            }

            // Setting DialogResult to false closes the modal dialog, so ShowDialog returns false
            // whether or not the service honours the cancel.
            mOrsService.CancelAsync();
            DialogResult = false;
            Close();
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Shared by the extend and close-review Cancel buttons and by the error panel; it
            // leaves DialogResult unset.
            Close();
        }

        #region Nested Members

        /// <summary>
        /// One value per request type. UpdateAccount is the enum's default, so mWorkType reads
        /// UpdateAccount before any request starts.
        /// </summary>
        enum WorkType
        {
            UpdateAccount,
            ExtendReview,
            CloseReview,
            AddReviewer,
            ChangePassword,
            ResetPassword,
            CreateAccount,
            ApplySubscription,
            RemoveReviewer
        }

        #endregion

    }
}
