/*
 * Extending an online review as the program's Extend Review does (OrsAuthorWorkDialog through
 * OrsService) against the stand-in online review service: the trial account of the review site
 * in WebReviewHostTests has published a one-day review, extends it to five days, and the new end
 * date stands in the active review list and comes back from the service.
 */
using System.ComponentModel;
using Ralbevio.LannoRex.Dna.Ors;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class OrsExtendReviewTests
	{
		[Fact]
		public void AReviewIsExtendedBySeveralDaysAndItsNewEndDateReadBack()
		{
			using (var site = new WebReviewHostTests.ReviewSite())
			{
				OrsService service = site.Author;
				OrsServiceTests.Status(service);
				OrsActiveReview review = Assert.Single(service.AccountInfo.ActiveReviews);
				Assert.Equal(1, review.Duration);

				// The Extend Review dialog sends the review id (the review number less its suffix)
				// and the chosen duration, one of those up to 14 days.
				site.Wait<AsyncCompletedEventArgs>(h => service.ExtendReviewCompleted += h, () => service.ExtendReviewAsync(review.ReviewNumber / 1000L, 5));
				Assert.Equal(review.PublishDate.AddDays(5), review.ExpirationDate);

				// Read back from the service: the account's active reviews are filled anew.
				service.AccountInfo.ActiveReviews.Clear();
				OrsServiceTests.Status(service);
				review = Assert.Single(service.AccountInfo.ActiveReviews);
				Assert.Equal(5, review.Duration);
				Assert.Equal(review.PublishDate.AddDays(5), review.ExpirationDate);
			}
		}
	}
}
