/*
 * The online review account chain as the program runs it (OrsService, as OnlineReview and the
 * account dialogs use it) against the stand-in online review service started in-process on
 * loopback: a trial key is eligible, an account is created for it, the status check signs in and
 * asks for the confirmed e-mail address, a wrong password fails, and after the validation mail's
 * link the account can publish its one trial review, after which it can publish no more. The
 * service's clients are pointed at the server as the OrsUrl setting does in the program; the
 * server's self-signed certificate is accepted only inside the test and is kept in a temporary
 * folder, as is the evaluation record the trial needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using OnlineReviewService;
using Ralbevio.LannoRex.Dna.Ors;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class OrsServiceTests
	{
		[Fact]
		public void AccountIsCreatedAndSignedInThroughTheOnlineReviewService()
		{
			using (var server = new ServiceSite())
			{
				string trialKey = Guid.NewGuid().ToString("N");
				var service = Connect(new OrsService("secret-1", null) { TrialKey = trialKey }, server.Url);
				Assert.Equal(OrsAccountStatus.Eligible, Status(service));

				server.Wait<AsyncCompletedEventArgs>(h => service.CreateAccountCompleted += h, () => service.CreateAccountAsync("Ann Author", "ann@example.test", "secret-1", trialKey));

				Assert.Equal(OrsAccountStatus.PasswordValidationRequired, Status(service));
				Assert.True(service.IsAuthenticated);
				Assert.Equal("ann@example.test", service.AccountInfo.Email);
				Assert.Equal(OrsAccountStatus.LogonFailed, Status(Connect(new OrsService("wrong", null) { TrialKey = trialKey }, server.Url)));

				// The validation mail went to the server's log; following its link confirms the address.
				string link = Regex.Match(server.Log.ToString(), @"/Validate\?\S+").Value;
				Assert.Contains("confirmed", new WebClient().DownloadString(server.Url + link));
				Assert.Equal(OrsAccountStatus.CanPublish, Status(service));
				Assert.Equal(1, service.AccountInfo.ReviewLimit);

				// Publishing (MTOM, streamed) uses up the trial's one review.
				var document = new byte[5000];
				new Random(1).NextBytes(document);
				var invitees = new List<Reviewer> { new Reviewer("Rob Reviewer", "rob@example.test", false) };
				service.PublishDocument(Guid.NewGuid(), 1, "Please review.", invitees, document.Length, false, "Spec", new MemoryStream(document));
				Assert.Equal(1, service.GetLastPublishedReviewNumber() / 1000);
				Assert.Contains("Mail to rob@example.test", server.Log.ToString());
				Assert.Equal(OrsAccountStatus.PublishLimited, Status(service));
				Assert.Equal("Spec", Assert.Single(service.AccountInfo.ActiveReviews).Title);

				// A publish the service refuses reaches the program's publish dialog as an error.
				string file = Path.Combine(server.Folder, "refused.dna");
				File.WriteAllBytes(file, document);
				var review = new OnlineReview(new Project(), true) { ReviewService = service };
				AsyncCompletedEventArgs refused = server.Wait<AsyncCompletedEventArgs>(h => review.PublishDocumentCompleted += new AsyncCompletedEventHandler(h), () => review.PublishDocumentAsync(file), true);
				Assert.IsAssignableFrom<FaultException>(refused.Error);
			}
		}

		/// <summary>
		/// Points the service's clients at baseUrl, as the OrsUrl setting does in the program (the
		/// test host's configuration can't be changed at run time under Mono).
		/// </summary>
		internal static OrsService Connect(OrsService service, string baseUrl)
		{
			foreach (FieldInfo field in typeof(OrsService).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				if (field.FieldType.BaseType.IsGenericType && field.FieldType.BaseType.GetGenericTypeDefinition() == typeof(ClientBase<>))
				{
					var endpoint = (ServiceEndpoint)field.FieldType.GetProperty("Endpoint").GetValue(field.GetValue(service));
					endpoint.Address = new EndpointAddress(baseUrl + endpoint.Address.Uri.AbsolutePath);
				}
			}
			return service;
		}

		/// <summary>
		/// Runs the program's account status check and returns the status it reports.
		/// </summary>
		internal static OrsAccountStatus Status(OrsService service)
		{
			var done = new TaskCompletionSource<GetAccountStatusCompletedEventArgs>();
			EventHandler<GetAccountStatusCompletedEventArgs> handler = (s, e) => done.TrySetResult(e);
			service.GetAccountStatusCompleted += handler;
			try
			{
				service.GetAccountStatusAsync();
				Assert.True(done.Task.Wait(TimeSpan.FromMinutes(1)));
				Assert.Null(done.Task.Result.Error);
				return done.Task.Result.Result;
			}
			finally
			{
				service.GetAccountStatusCompleted -= handler;
			}
		}

		/// <summary>
		/// The stand-in service started on loopback, its certificate accepted and its mails in Log,
		/// with the certificate and the trial's evaluation record in a temporary folder, until
		/// disposed.
		/// </summary>
		internal class ServiceSite : IDisposable
		{
			static readonly FieldInfo EvaluationMonitor = typeof(LicenseUtility).GetField("mEvaluationMonitor", BindingFlags.Static | BindingFlags.NonPublic);

			readonly string mFolder = Path.Combine(Path.GetTempPath(), "dna-ors-" + Guid.NewGuid().ToString("N"));
			readonly string mOldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			readonly RemoteCertificateValidationCallback mOldCallback = ServicePointManager.ServerCertificateValidationCallback;
			readonly SynchronizationContext mOldContext = SynchronizationContext.Current;
			readonly OrsServer mServer;

			public readonly StringWriter Log = new StringWriter();

			public ServiceSite()
			{
				mServer = new OrsServer(mFolder) { Log = TextWriter.Synchronized(Log) };
				Directory.CreateDirectory(mFolder);
				Environment.SetEnvironmentVariable("XDG_DATA_HOME", mFolder);
				EvaluationMonitor.SetValue(null, null);
				mServer.Start(0);
				var certificate = new X509Certificate2(mServer.CertificatePath);
				ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => certificate.Equals(cert);
				SynchronizationContext.SetSynchronizationContext(null);
			}

			public string Url
			{
				get { return mServer.Url; }
			}

			public string Folder
			{
				get { return mFolder; }
			}

			public T Wait<T>(Action<EventHandler<T>> subscribe, Action start, bool fails = false) where T : AsyncCompletedEventArgs
			{
				var done = new TaskCompletionSource<T>();
				subscribe((sender, e) => done.TrySetResult(e));
				start();
				Assert.True(done.Task.Wait(TimeSpan.FromMinutes(1)));
				Assert.Equal(fails, done.Task.Result.Error != null);
				return done.Task.Result;
			}

			public void Dispose()
			{
				SynchronizationContext.SetSynchronizationContext(mOldContext);
				ServicePointManager.ServerCertificateValidationCallback = mOldCallback;
				mServer.Stop();
				OrsAccountInfo.Instance.ActiveReviews.Clear();
				EvaluationMonitor.SetValue(null, null);
				Environment.SetEnvironmentVariable("XDG_DATA_HOME", mOldDataHome);
				Directory.Delete(mFolder, true);
			}
		}
	}
}
