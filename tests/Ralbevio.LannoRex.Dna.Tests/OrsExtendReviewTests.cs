/*
 * Extending an online review as the program's Extend Review does (OrsAuthorWorkDialog through
 * OrsService) against the stand-in online review service started in-process on loopback: a trial
 * account publishes a one-day review, extends it to five days, and the new end date stands in the
 * active review list and comes back from the service. The account is made as in OrsServiceTests,
 * whose helpers point the clients at the server and run the status check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using OnlineReviewService;
using Ralbevio.LannoRex.Dna.Ors;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class OrsExtendReviewTests
	{
		[Fact]
		public void AReviewIsExtendedBySeveralDaysAndItsNewEndDateReadBack()
		{
			string folder = Path.Combine(Path.GetTempPath(), "dna-ors-" + Guid.NewGuid().ToString("N"));
			string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			var oldCallback = ServicePointManager.ServerCertificateValidationCallback;
			var oldContext = SynchronizationContext.Current;
			var log = new StringWriter();
			var server = new OrsServer(folder) { Log = TextWriter.Synchronized(log) };
			Directory.CreateDirectory(folder);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
			typeof(LicenseUtility).GetField("mEvaluationMonitor", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			try
			{
				server.Start(0);
				var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(server.CertificatePath);
				ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => certificate.Equals(cert);
				SynchronizationContext.SetSynchronizationContext(null);

				string trialKey = Guid.NewGuid().ToString("N");
				var service = OrsServiceTests.Connect(new OrsService("secret-1", null) { TrialKey = trialKey }, server.Url);
				var created = new TaskCompletionSource<AsyncCompletedEventArgs>();
				service.CreateAccountCompleted += (s, e) => created.TrySetResult(e);
				service.CreateAccountAsync("Ann Author", "ann@example.test", "secret-1", trialKey);
				Assert.True(created.Task.Wait(TimeSpan.FromMinutes(1)));
				Assert.Null(created.Task.Result.Error);
				Assert.Equal(OrsAccountStatus.PasswordValidationRequired, OrsServiceTests.Status(service));
				new WebClient().DownloadString(server.Url + Regex.Match(log.ToString(), @"/Validate\?\S+").Value);
				Assert.Equal(OrsAccountStatus.CanPublish, OrsServiceTests.Status(service));

				service.PublishDocument(Guid.NewGuid(), 1, "Please review.", new List<Reviewer>(), 3, false, "Spec", new MemoryStream(new byte[3]));
				OrsServiceTests.Status(service);
				OrsActiveReview review = Assert.Single(service.AccountInfo.ActiveReviews);
				Assert.Equal(1, review.Duration);

				// The Extend Review dialog sends the review id (the review number less its suffix)
				// and the chosen duration, one of those up to 14 days.
				var extended = new TaskCompletionSource<AsyncCompletedEventArgs>();
				service.ExtendReviewCompleted += (s, e) => extended.TrySetResult(e);
				service.ExtendReviewAsync(review.ReviewNumber / 1000L, 5);
				Assert.True(extended.Task.Wait(TimeSpan.FromMinutes(1)));
				Assert.Null(extended.Task.Result.Error);
				Assert.Equal(review.PublishDate.AddDays(5), review.ExpirationDate);

				// Read back from the service: the account's active reviews are filled anew.
				service.AccountInfo.ActiveReviews.Clear();
				OrsServiceTests.Status(service);
				review = Assert.Single(service.AccountInfo.ActiveReviews);
				Assert.Equal(5, review.Duration);
				Assert.Equal(review.PublishDate.AddDays(5), review.ExpirationDate);
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(oldContext);
				ServicePointManager.ServerCertificateValidationCallback = oldCallback;
				server.Stop();
				OrsAccountInfo.Instance.ActiveReviews.Clear();
				typeof(LicenseUtility).GetField("mEvaluationMonitor", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
				Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
				Directory.Delete(folder, true);
			}
		}
	}
}
