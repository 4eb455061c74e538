/*
 * The web review client against the online review service stand-in started in-process on
 * loopback, through the client's own proxies with the cookies shared as the web review host shares
 * them: an invited reviewer follows the invitation mail's link (handed to the page as the host does
 * and read as the client's start page reads it) and signs in with e-mail address and review number;
 * the sign-in cookie then opens the review and its reviewers, the author among them, to the review
 * proxy, each reviewer marked complete only as it last reported on leaving; a sign-in for another
 * review or by a reviewer not (or no longer) invited fails; and once the author ends the review,
 * the reviewer's comment calls fail with the fault that turns the client read-only, while the
 * review itself still opens. The author's account and review are set up through the program's own
 * OrsService, as in OrsServiceTests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Windows.Browser;
using OnlineReviewService;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Views;
using WebReviewHost;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class WebReviewHostTests
	{
		[Fact]
		public void AnInvitedReviewerSignsInThroughTheMailedLink()
		{
			using (var site = new ReviewSite())
			{
				string link = Regex.Match(site.Log.ToString(), @"Mail to rob@example\.test: .* at (\S+)").Groups[1].Value;
				HtmlPage.Document.DocumentUri = new Uri(link);
				Assert.Equal(new Uri(site.Url), new Uri(HtmlPage.Document.DocumentUri.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped)));

				// As MainPage reads it: "ReviewNumber=N;Email=E", encrypted with the client's key phrase.
				object encryption = Activator.CreateInstance(typeof(ReviewSvcClient).Assembly.GetType("Ralbevio.LannoRex.Dna.Ors.WebReviewClient.SymmetricEncryption", true), "YOUR_ENCRYPTION_KEY");
				string[] values = WebReviewTests.Call(encryption, "Decrypt", HtmlPage.Document.QueryString["params"]).Split(';');
				long reviewNumber = long.Parse(values[0].Substring(13), CultureInfo.InvariantCulture);
				Assert.Equal(site.ReviewNumber, reviewNumber);
				Assert.True(site.SignIn(values[1].Substring(6), reviewNumber.ToString(CultureInfo.InvariantCulture)));
				HtmlPage.Document.DocumentUri = null;
			}
		}

		[Fact]
		public void TheSignInCookieOpensTheReviewAndItsReviewersToTheReviewProxy()
		{
			using (var site = new ReviewSite())
			{
				IReviewSvc review = site.ReviewProxy();
				Assert.Equal("Not signed in.", Assert.Throws<FaultException<OrsFault>>(() => review.EndGetReview(review.BeginGetReview(site.ReviewId, null, null))).Detail.Content);

				// The logon page's credentials take the typed number and address before any binding listens.
				Assert.True(new LogonCreds { ReviewId = site.ReviewNumber.ToString(CultureInfo.InvariantCulture), Email = "ROB@example.test" }.IsValid);
				Assert.True(site.SignIn("ROB@example.test", site.ReviewNumber.ToString(CultureInfo.InvariantCulture)));
				Assert.Equal("Spec", review.EndGetReview(review.BeginGetReview(site.ReviewId, null, null)).Title);
				List<ReviewerInfo> reviewers = review.EndGetReviewers(review.BeginGetReviewers(site.ReviewId, null, null));
				Assert.Equal(new[] { "ann@example.test", "rob@example.test", "eve@example.test" }, reviewers.ConvertAll(r => r.Email));

				// HasViewed is the reviewer's complete mark (ReviewModel's IsMarkedComplete): only what it reported on leaving.
				Func<bool, bool> leave = isComplete =>
				{
					review.EndClearOnlineStatus(review.BeginClearOnlineStatus(site.ReviewId, isComplete, null, null));
					return review.EndGetReviewers(review.BeginGetReviewers(site.ReviewId, null, null))[1].HasViewed;
				};
				Assert.False(reviewers[1].HasViewed);
				// ActivityStamp is where the last session ended (comments posted since show as new); opening the review leaves it.
				Assert.Equal(DateTime.MinValue, reviewers[1].ActivityStamp);
				Assert.True(leave(true));
				Assert.False(leave(false));
			}
		}

		[Fact]
		public void ReviewerSignInIsRefusedForAnotherReviewOrAReviewerNotInvited()
		{
			using (var site = new ReviewSite())
			{
				string reviewNumber = site.ReviewNumber.ToString(CultureInfo.InvariantCulture);
				Assert.False(site.SignIn("rob@example.test", (site.ReviewId * 1000 + (site.ReviewNumber + 1) % 1000).ToString(CultureInfo.InvariantCulture)));
				Assert.False(site.SignIn("mallory@example.test", reviewNumber));

				Assert.True(site.SignIn("eve@example.test", reviewNumber));
				site.Wait<AsyncCompletedEventArgs>(h => site.Author.RemoveReviewerCompleted += h,
					() => site.Author.RemoveReviewerAsync(site.ReviewId, new List<Reviewer> { new Reviewer("Eve", "eve@example.test", false) }));
				Assert.False(site.SignIn("eve@example.test", reviewNumber));
			}
		}

		[Fact]
		public void AClosedReviewRefusesTheReviewersCommentCallsWithTheClosedFault()
		{
			using (var site = new ReviewSite())
			{
				IReviewSvc review = site.ReviewProxy();
				Assert.True(site.SignIn("rob@example.test", site.ReviewNumber.ToString(CultureInfo.InvariantCulture)));
				var comment = new CommentInfo { ClientToken = Guid.NewGuid(), Comment = "first" };
				review.EndAddComments(review.BeginAddComments(new List<CommentInfo> { comment }, site.ReviewId, null, null));
				Assert.Equal("first", Assert.Single(review.EndGetComments(review.BeginGetComments(site.ReviewId, 0, null, null))).Comment);

				site.Wait<AsyncCompletedEventArgs>(h => site.Author.CloseReviewCompleted += h, () => site.Author.CloseReviewAsync(site.ReviewId));

				Assert.Equal("Review is closed.", Assert.Throws<FaultException<OrsFault>>(() => review.EndGetComments(review.BeginGetComments(site.ReviewId, 0, null, null))).Detail.Content);
				Assert.Equal("Review is closed.", Assert.Throws<FaultException<OrsFault>>(() => review.EndGetReviewersStatus(review.BeginGetReviewersStatus(site.ReviewId, null, null))).Detail.Content);
				Assert.Equal("Review is closed.", Assert.Throws<FaultException<OrsFault>>(() => review.EndAddComments(review.BeginAddComments(new List<CommentInfo> { comment }, site.ReviewId, null, null))).Detail.Content);
				Assert.Equal("Spec", review.EndGetReview(review.BeginGetReview(site.ReviewId, null, null)).Title);

				// Closing a review the service refuses reaches the program's dialog as an error.
				site.Wait<AsyncCompletedEventArgs>(h => site.Author.CloseReviewCompleted += h, () => site.Author.CloseReviewAsync(site.ReviewId + 1), true);
			}
		}

		/// <summary>
		/// The stand-in service with an author's account and one published review (number
		/// ReviewNumber) to which rob@example.test and eve@example.test are invited.
		/// </summary>
		internal sealed class ReviewSite : OrsServiceTests.ServiceSite
		{
			public readonly OrsService Author;
			public readonly long ReviewNumber;

			public ReviewSite()
			{
				string trialKey = Guid.NewGuid().ToString("N");
				Author = OrsServiceTests.Connect(new OrsService("secret-1", null) { TrialKey = trialKey }, Url);
				Wait<AsyncCompletedEventArgs>(h => Author.CreateAccountCompleted += h, () => Author.CreateAccountAsync("Ann Author", "ann@example.test", "secret-1", trialKey));
				new WebClient().DownloadString(Url + Regex.Match(Log.ToString(), @"/Validate\?\S+").Value);
				OrsServiceTests.Status(Author);
				var invitees = new List<Reviewer> { new Reviewer("Rob Reviewer", "rob@example.test", false), new Reviewer("Eve", "eve@example.test", false) };
				Author.PublishDocument(Guid.NewGuid(), 1, "Please review.", invitees, 3, false, "Spec", new MemoryStream(new byte[] { 1, 2, 3 }));
				ReviewNumber = Author.GetLastPublishedReviewNumber();
			}

			public long ReviewId
			{
				get { return ReviewNumber / 1000; }
			}

			/// <summary>
			/// Signs a reviewer in as the client's logon page does, through its authentication proxy.
			/// </summary>
			public bool SignIn(string email, string reviewNumber)
			{
				var client = new AuthenticationServiceClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress(Url + "/AuthSvc.svc"));
				client.Endpoint.Behaviors.Add(new BrowserCookies());
				return Wait<LoginCompletedEventArgs>(h => client.LoginCompleted += h, () => client.LoginAsync(email, reviewNumber, "Reviewer", false)).Result;
			}

			/// <summary>
			/// The client's review proxy, sharing the cookies as the host configures it.
			/// </summary>
			public IReviewSvc ReviewProxy()
			{
				var client = new ReviewSvcClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress(Url + "/Services/ReviewSvc.svc"));
				client.Endpoint.Behaviors.Add(new BrowserCookies());
				return client;
			}
		}
	}
}
