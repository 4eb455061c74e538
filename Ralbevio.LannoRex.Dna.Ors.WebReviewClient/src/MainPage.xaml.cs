/*
 * Decides how a review is opened and hosts it in ContentFrame. Inside DNA, the page creates a DNA
 * ReviewModel, exposes JSBridge to page script, and lets OpenReviewFromDna fill in that model and
 * navigate to /Review. Otherwise it decrypts the params query value into a review number and email
 * and logs in through the authentication service. On success it builds a web-services ReviewModel
 * and opens /Review; any failure leads to /Logon. The Review setter owns the model, disposes the
 * old one and relays passcode requests to a dialog.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services;
using FirstFloor.Documents;
using System.Windows.Browser;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public partial class MainPage : UserControl
    {
        ReviewModel mReviewModel;
        long mReviewNumber;
        string mEmailAddress;
        /// <summary>
        /// Guards the reviewClientReady script call so that it is made at most once.
        /// </summary>
        bool mInvokeClientReadyOneShot;

        public static readonly DependencyProperty ShowUnhandledErrorImageProperty = DependencyProperty.Register(
            "ShowUnhandledErrorImage",
            typeof (bool),
            typeof (MainPage),
            new PropertyMetadata(false));


        /// <summary>
        /// Expects Review to exist already, as the DNA branch of the constructor creates it.
        /// IsClosed keeps its previous value when isClosed does not parse as true or false.
        /// </summary>
        internal void OpenReviewFromDna(long id, string authorEmail, string passcode, string isClosed)
        {
            Review.Id = id;
            Review.CurrentReviewer = authorEmail;
            Review.Passcode = passcode;
            bool closed;
            if (bool.TryParse(isClosed, out closed))
            {
                Review.IsClosed = closed;
            }
            Review.AutoRefresh = true;
            ContentFrame.Source = new Uri("/Review", UriKind.Relative);
        }

        public MainPage()
        {
            InitializeComponent();

            License.SetLicenseKey(new Uri("/Ralbevio.LannoRex.Dna.Ors.WebReviewClient;component/License.xml", UriKind.Relative));

            bool loginFailed = false;
            mReviewNumber = 0;
            DataContext = this;

            string reviewData = "";

            if((Application.Current as App).IsInDna)
            {
                Review = new ReviewModel(ReviewSources.DNA);
                HtmlPage.RegisterScriptableObject("ReviewClient", JSBridge.Instance());
                // Page script is notified only once the control has loaded.
                this.Loaded += MainPage_Loaded;
            }
            else
            {
                if (HtmlPage.Document.QueryString.Keys.Contains("params"))
                    reviewData = HtmlPage.Document.QueryString["params"];

                if (!string.IsNullOrEmpty(reviewData))
                {
                    SymmetricEncryption encryption = new SymmetricEncryption("YOUR_ENCRYPTION_KEY");
                    string s = null;
                    try
                    {
                        s = encryption.Decrypt(reviewData);
                    }
                    catch (Exception)
                    {
                        loginFailed = true;
                    }
                    // A failed decrypt leaves s null. The empty-string fallback lets Split run and
                    // return a single element, which the length check then rejects.
                    string[] values = (s ?? string.Empty).Split(';');
                    // The length tests come before indexing and Substring, so short input fails
                    // the check instead of throwing. The first field's first 13 characters are
                    // skipped and the rest must parse as a long, so a field of exactly 13
                    // characters fails. The second field's first 6 characters are skipped to get
                    // the email.
                    if (loginFailed || values.Length < 2 || values[0].Length < 13 || values[1].Length < 6 ||
                        !long.TryParse(values[0].Substring(13), out mReviewNumber))
                        loginFailed = true;
                    if (!loginFailed)
                    {
                        mEmailAddress = values[1].Substring(6);
                        var a = ReviewSvcHelper.GetAuthenticationServiceClient();
                        a.LoginCompleted += authenticationSvc_LoginCompleted;
                        // Sends the email, the full review number as invariant-culture text and
                        // the fixed Reviewer string; the result arrives in
                        // authenticationSvc_LoginCompleted.
                        a.LoginAsync(mEmailAddress, mReviewNumber.ToString(CultureInfo.InvariantCulture), "Reviewer", false);
                    }
                }
                else
                    loginFailed = true;

                if (loginFailed)
                    ContentFrame.Source = new Uri("/Logon", UriKind.Relative);
            }
        }

        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes this run on the first Loaded event only.
            this.Loaded -= MainPage_Loaded;

            if (mReviewModel != null && mReviewModel.ReviewSource == ReviewSources.DNA)
            {
                if (!mInvokeClientReadyOneShot)
                {
                    mInvokeClientReadyOneShot = true;
                    HtmlPage.Window.Invoke("reviewClientReady");
                }
            }
        }

        internal ReviewModel Review
        {
            set
            {
                // Assigning the same model does nothing, so the handler is never attached twice.
                // Replacing a model detaches and disposes the previous one, so the page owns every
                // model it is given.
                if (mReviewModel != value)
                {
                    if (mReviewModel != null)
                    {
                        mReviewModel.RequestPasscode -= mReviewModel_RequestPasscode;
                        mReviewModel.Dispose();
                    }
                    mReviewModel = value;
                    if (mReviewModel != null)
                    {
                        mReviewModel.RequestPasscode += mReviewModel_RequestPasscode;
                    }
                }
            }
            get
            {
                return mReviewModel;
            }
        }

        void mReviewModel_RequestPasscode(object sender, RequestPasscodeEventArgs e)
        {
            var dlg = new RequestPasscodeDialog();
            dlg.Closed += dlg_Closed;
            dlg.Show();
            // Gives the plugin keyboard focus within the browser page so the dialog can receive
            // typing.
            HtmlPage.Plugin.Focus();
        }

        void dlg_Closed(object sender, EventArgs e)
        {
            RequestPasscodeDialog dlg = sender as RequestPasscodeDialog;
            dlg.Closed -= dlg_Closed;
            // A null DialogResult counts as cancel, and cancelling sends an empty passcode; the
            // model is resumed in both cases.
            if (dlg.DialogResult ?? false)
            {
                Review.Passcode = dlg.Passcode;
            }
            else
            {
                Review.Passcode = string.Empty;
            }
            Review.ContinueAfterPasscodeEntry();
        }

        public bool ShowUnhandledErrorImage
        {
            get { return (bool) GetValue(ShowUnhandledErrorImageProperty); }
            set { SetValue(ShowUnhandledErrorImageProperty, value); }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        void authenticationSvc_LoginCompleted(object sender, LoginCompletedEventArgs e)
        {
            AuthenticationServiceClient a = sender as AuthenticationServiceClient;
            a.LoginCompleted -= authenticationSvc_LoginCompleted;

            if (e.Error == null && !e.Cancelled && e.Result)
            {
                var newReview = new ReviewModel(ReviewSources.WebServices);
                // Integer division drops the last three digits: a review number of 1234567 gives
                // Id 1234, while the full number was used for login.
                newReview.Id = mReviewNumber / 1000;
                newReview.CurrentReviewer = mEmailAddress;
                Review = newReview;
                Review.AutoRefresh = true;
                ContentFrame.Source = new Uri("/Review", UriKind.Relative);
            }
            else
            {
                // An error, a cancellation or a false result all return the user to the logon
                // page.
                ContentFrame.Source = new Uri("/Logon", UriKind.Relative);
            }
        }
    }
}
