/*
 * Collects name, company, e-mail and password, and keeps Next enabled only while every field
 * passes validation. The first Next press does not navigate; it starts an asynchronous account
 * creation instead. A licensed install sends three arguments. Otherwise a new key is first saved
 * to settings and then sent as a fourth argument. The review and context given to the constructor
 * are held until the page is shown, and are then put into the shared wizard data. On completion
 * the page either stores the encrypted password and jumps to ValidateEmailPage, or swaps the
 * progress panel for the error panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.Ors;
using System.Text.RegularExpressions;
using System.Windows.Navigation;
using System.Windows.Documents;
using System.Diagnostics;

namespace Ralbevio.LannoRex.Dna.UI.Ors
{
	/// <summary>
	/// Interaction logic for CreateAccountPage.xaml
	/// </summary>
	internal partial class CreateAccountPage : WizardPage
	{
		/// <summary>
		/// Set once account creation has started, so a later Next press takes the else branch and
		/// goes straight to ValidateEmailPage instead of sending another request.
		/// </summary>
		bool mAllowMoveToNextPage;
		OnlineReview mTempOnlineReview;
		ApplicationContext mTempContext;

		public CreateAccountPage(OnlineReview review, ApplicationContext context)
		{
			InitializeComponent();
			mTempOnlineReview = review;
			mTempContext = context;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// Wait until this page is shown to add the values to the shared data.
			// We don't want to have the page show that it can move to the next page
			// until it has actually been run.

			if (mTempOnlineReview != null)
			{
				SharedData["Review"] = mTempOnlineReview;
				mTempOnlineReview = null;
			}

			if (mTempContext != null)
			{
				SharedData["Ctx"] = mTempContext;
				mTempContext = null;
			}
		}

		protected override void OnMovingToNextPage(GetPageEventArgs e)
		{
			if (!mAllowMoveToNextPage)
			{
				// Disables Next while the request is outstanding, so it cannot be pressed again
				// before the completion handler runs.
				this.CanMoveToNextPage = false;

				OrsService svc = new OrsService(string.Empty, Updater.GetProxy());
				svc.CreateAccountCompleted += svc_CreateAccountCompleted;

				if (!string.IsNullOrEmpty(LicenseUtility.LicenseKey))
				{
					svc.CreateAccountAsync(this.txtName.Text, this.txtEmail.Text, this.txtPassword.Password);
				}
				else
				{
					// The "N" format gives 32 hex digits without hyphens. The key is saved to
					// settings before the call, so it persists even if account creation fails.
					string coDeFiresKey = Guid.NewGuid().ToString("N");
					Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.OrsTrialKey = coDeFiresKey;
					Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.Save();
					
					try
					{
						svc.CreateAccountAsync(this.txtName.Text, this.txtEmail.Text, this.txtPassword.Password, coDeFiresKey);
					}
					catch (InvalidOperationException)
					{
						// On this path the flag stays false and the form stays visible, and Next
						// remains disabled until an input change triggers validateInput again.
						MessageBox.Show(Window.GetWindow(this), "An unexpected error occurred.", "LannoRex DNA", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}
				}

				mAllowMoveToNextPage = true;

				this.pnlAccountInfo.Visibility = System.Windows.Visibility.Hidden;
				this.pnlProgress.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				e.Page = this.GetPage<ValidateEmailPage>();
				base.OnMovingToNextPage(e);
			}
		}

		void svc_CreateAccountCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			if (e.Error == null)
			{
				// Stored in the OrsPassword setting, which OrsServiceHelper.GetService decrypts
				// later.
				Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default["OrsPassword"] = new SymmetricEncryption("ENCRYPTION_KEY_PLACEHOLDER").Encrypt(this.txtPassword.Password);
				MoveTo(this.GetPage<ValidateEmailPage>(), false);
			}
			else
			{
				// The flag is already true here, so the page shows only the error and does not
				// return to the input form.
				this.txtErrorInfo.Text = e.Error.Message;
				this.pnlProgress.Visibility = System.Windows.Visibility.Hidden;
				this.pnlError.Visibility = System.Windows.Visibility.Visible;
			}
		}

		protected override void OnCanceling(EventArgs e)
		{
			base.OnCanceling(e);
		}

		private void validateInput()
		{
			bool isValid;

			// All checks are ANDed. For example, a 100-character name fails, and a company may be
			// empty but must be shorter than 100 characters.
			isValid = !string.IsNullOrEmpty(txtName.Text) && (txtName.Text.Length < 100);
			isValid &= (txtCompany.Text.Length < 100);
			isValid &= checkEmail(txtEmail.Text);
			isValid &= !string.IsNullOrEmpty(txtPassword.Password);
			// Unchecked and indeterminate both count as not accepted.
			isValid &= (chkTerms.IsChecked ?? false);
			isValid &= (txtPassword.Password == txtPassword2.Password);

			this.CanMoveToNextPage = isValid;
		}

		private bool checkEmail(string email)
		{
			if (string.IsNullOrEmpty(email))
				return false;

			string pattern = @"\A[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+(?:[a-z]{2}|com|org|net|edu|gov|mil|biz|info|mobi|name|aero|asia|jobs|museum)\z";
			// The input is lower-cased before matching, and the whole text must match.
			return Regex.IsMatch(email.ToLower(), pattern);
		}

		private void txtName_TextChanged(object sender, TextChangedEventArgs e)
		{
			validateInput();
		}

		private void txtCompany_TextChanged(object sender, TextChangedEventArgs e)
		{
			validateInput();
		}

		private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
		{
			validateInput();
		}

		private void chkTerms_Click(object sender, RoutedEventArgs e)
		{
			validateInput();
		}

		private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
		{
			validateInput();
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			// Only allow navigation on this specific domain
			var uri = (sender as Hyperlink).NavigateUri.ToString();
			// Opens only links with this fixed prefix in the system handler. The event is always
			// marked handled, so the page itself never navigates.
			if (uri.StartsWith(@"https://www.review-portal.example"))
				Process.Start(new ProcessStartInfo(uri));
			e.Handled = true;
		}
	}
}
