/*
 * Lets the user set the review title and pick a duration from 1 to 14, with the page bound to the
 * shared review. The review and context given to the constructor are put into shared data when the
 * page is shown. Next is refused with a warning when the title is missing or blank; otherwise it
 * goes to ReviewInvitePage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Ors
{
	/// <summary>
	/// Interaction logic for ReviewDetailsPage.xaml
	/// </summary>
	internal partial class ReviewDetailsPage : WizardPage
	{
		ApplicationContext mTempContext;
		OnlineReview mOnlineReview;

		public ReviewDetailsPage(OnlineReview review, ApplicationContext context)
			: this()
		{
			mTempContext = context;
			mOnlineReview = review;
		}

		public ReviewDetailsPage()
		{
			InitializeComponent();

			this.CanMoveToNextPage = true;
			this.CanMoveToPreviousPage = true;

			List<int> months = new List<int>();
			// Fills the list with the values 1 through 14 inclusive.
			for (int i = 1; i <= 14; ++i)
			{
				months.Add(i);
			}

			cboDuration.ItemsSource = months;
		}

		protected override void OnShowing(EventArgs e)
		{
			if (mTempContext != null)
			{
				SharedData["Ctx"] = mTempContext;
				mTempContext = null;
			}

			if (mOnlineReview != null)
			{
				SharedData["Review"] = mOnlineReview;
				mOnlineReview = null;
			}

			// Set on every show, so the bindings target whichever review is currently in shared
			// data.
			this.DataContext = Review;

			base.OnShowing(e);
		}

		OnlineReview Review
		{
			get
			{
				return SharedData["Review"] as OnlineReview;
			}
		}

		protected override void OnMovingToNextPage(GetPageEventArgs e)
		{
			// A null review, a null title or a title such as "   " (which trims to empty) is
			// rejected.
			if (Review == null || Review.Title == null || string.IsNullOrEmpty(Review.Title.Trim()))
			{
				MessageBox.Show(Window.GetWindow(this),
					"A title is required.",
					Properties.Resources.DialogTitle,
					MessageBoxButton.OK,
					MessageBoxImage.Warning);

				// A null page keeps the wizard on this page.
				e.Page = null;
				return;
			}

			e.Page = this.GetPage<ReviewInvitePage>();
			base.OnMovingToNextPage(e);
		}
	}
}
