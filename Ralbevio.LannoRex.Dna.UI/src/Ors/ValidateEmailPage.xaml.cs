/*
 * Each Next press asks the service for the account status instead of navigating. Any status other
 * than PendingActivation moves the wizard to ReviewDetailsPage. While the status is still pending,
 * Next is re-enabled so the user can check again after confirming the e-mail. The review and
 * context given to the constructor are copied into shared data only once the page is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.Ors;

namespace Ralbevio.LannoRex.Dna.UI.Ors
{
	/// <summary>
	/// Interaction logic for ValidateEmailPage.xaml
	/// </summary>
	internal partial class ValidateEmailPage : WizardPage
	{
		OnlineReview mTempOnlineReview;
		ApplicationContext mTempContext;

		public ValidateEmailPage(OnlineReview review, ApplicationContext context)
			: this()
		{
			mTempOnlineReview = review;
			mTempContext = context;
		}

		public ValidateEmailPage()
		{
			InitializeComponent();

			CanMoveToNextPage = true;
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
			// Disabled until the status check returns, so only one request is outstanding at a
			// time.
			CanMoveToNextPage = false;

			var svc = OrsServiceHelper.GetService();
			svc.GetAccountStatusCompleted += svc_GetAccountStatusCompleted;
			svc.GetAccountStatusAsync();
			// Keeps the wizard here; navigation, if any, happens in the completion handler.
			e.Page = null;
		}

		void svc_GetAccountStatusCompleted(object sender, GetAccountStatusCompletedEventArgs e)
		{
			if (e.Error == null)
			{
				if (e.Result != OrsAccountStatus.PendingActivation)
				{
					MoveTo(this.GetPage<ReviewDetailsPage>(), false);
				}
				else
				{
					CanMoveToNextPage = true;
				}
			}
			else
			{
				// On error the message panel is replaced by the error text, and Next stays
				// disabled.
				this.pnlError.Visibility = System.Windows.Visibility.Visible;
				this.txtErrorInfo.Text = e.Error.Message;
				pnlMessage.Visibility = System.Windows.Visibility.Hidden;
			}
		}
	}
}
