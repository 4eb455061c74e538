/*
 * Runs the logon page. A LogonCreds object backs the review ID and e-mail text boxes. Pressing
 * Enter or the button checks them, disables input and starts an asynchronous login on the
 * authentication service. On success, a web ReviewModel is built from the entered values and
 * stored on the MainPage shell, and the hosting frame navigates to /Review; otherwise an error
 * text is shown. The inputs are re-enabled when the login call returns, whatever its outcome.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;


using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services;
using System.Windows.Browser;
using System.Reflection;
using Page = System.Windows.Controls.Navigation.Page;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Views
{
    /// <summary>
    /// Logon Page
    /// </summary>
    public partial class Logon : Page
    {
        private LogonCreds mCreds;

        /// <summary>
        /// Initializes a new instance of the <see cref="Logon"/> class.
        /// </summary>
        public Logon()
        {
            InitializeComponent();
            mCreds = new LogonCreds();
            this.DataContext = mCreds;
            var assembly = Assembly.GetExecutingAssembly();
            var fullName = assembly.ToString();
            var version = fullName.Substring(fullName.IndexOf('=') + 1, fullName.IndexOf(',', fullName.IndexOf('=')) - fullName.IndexOf('=') - 1);
            
            lblVersion.Text = string.Format("v{0}", version);
        }

        #region Overrides

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        #endregion

        private void testSvc_GetReviewCompleted(object sender, GetReviewCompletedEventArgs e)
        {
        }

        private void btnEnter_Click(object sender, RoutedEventArgs e)
        {
            // IsValid is false until both setters have accepted a value, so empty or rejected
            // input stops here without calling the service.
            if (!mCreds.IsValid)
            {
                lblError.Text = "Invalid credentials.";
                return;
            }

            // Inputs stay disabled until authSvc_LoginCompleted runs, which keeps a second login
            // from starting while one is pending.
            txtEmail.IsEnabled = txtReviewID.IsEnabled = btnEnter.IsEnabled = false;
            var client = ReviewSvcHelper.GetAuthenticationServiceClient();
            client.LoginCompleted += new EventHandler<LoginCompletedEventArgs>(authSvc_LoginCompleted);
            // Passes the e-mail and the review ID text as the first two login values, with
            // "Reviewer" and false as the last two.
            client.LoginAsync(mCreds.Email, mCreds.ReviewId, "Reviewer", false);
        }

        void authSvc_LoginCompleted(object sender, LoginCompletedEventArgs e)
        {
            //need to unsubscribe from event
            (sender as AuthenticationServiceClient).LoginCompleted -= new EventHandler<LoginCompletedEventArgs>(authSvc_LoginCompleted);

            if (e.Error == null && e.Cancelled == false)
            {
                if (e.Result)
                {
                    ReviewModel model = new ReviewModel(ReviewSources.WebServices);
                    // The ID is read again from the text box in the invariant culture and divided
                    // with integer division, so 1234567 gives 1234.
                    model.Id = long.Parse(txtReviewID.Text, CultureInfo.InvariantCulture) / 1000;
                    model.CurrentReviewer = mCreds.Email;

                    //Add an instance of the review model to the main page shell so it can be seen from everywhere.
                    MainPage page = Application.Current.RootVisual as MainPage;
                    page.Review = model;

                    (this.Parent as Frame).Source = new Uri("/Review", UriKind.Relative);
                }
                else
                {
                    lblError.Text = "Logon failed.";
                }
            }
            else
            {
                lblError.Text = e.Error.Message;
            }
            // This also runs after a successful login, once navigation has been requested.
            txtEmail.IsEnabled = txtReviewID.IsEnabled = btnEnter.IsEnabled = true;
        }

        private void txt_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Copies the text by hand because a Silverlight TextBox binding updates its source
                // only when focus leaves, so without this the Enter key would check stale values.
                mCreds.ReviewId = txtReviewID.Text;
                mCreds.Email = txtEmail.Text;
                // Code to execute when the enter key is pressed
                btnEnter_Click(null, new RoutedEventArgs());
            }

            // Every key, not only Enter, is marked handled so that it does not bubble further up.
            e.Handled = true;
        }
    }
}
