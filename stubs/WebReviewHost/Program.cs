/*
 * Plays the Silverlight browser host for the web review client: what the review page and the
 * Silverlight plug-in did for it, and no more. Start line:
 *   WebReviewHost.exe "REVIEW-PAGE-ADDRESS" [key=value,...]
 * The review page's address is the review service's (e.g. https://127.0.0.1:18443/), with the
 * invitation link's ?params=... when the reviewer follows one. It is handed to Silverlight.Host as
 * the page address: the client's proxies take their server from it and read the invitation's params
 * from its query. The further arguments are the init params the page gave the plug-in. The client's
 * own App runs as the application, with its WCF client configuration in App.config (the cookie
 * sharing in BrowserCookies), and the page function the client calls when it exits outside the
 * program (NotifyWebServiceOnClose) tells the review service that the reviewer has left.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using System.Windows;
using System.Windows.Browser;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;

namespace WebReviewHost
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			Uri page;
			if (args.Length == 0 || !Uri.TryCreate(args[0], UriKind.Absolute, out page))
			{
				MessageBox.Show("usage: WebReviewHost.exe \"REVIEW-PAGE-ADDRESS\" [key=value,...]", "Web review host");
				return 2;
			}
			HtmlPage.Document.DocumentUri = page;
			HtmlPage.Window.RegisterFunction("NotifyWebServiceOnClose", notifyWebServiceOnClose);

			// StartupEventArgs.Args, and with them the init params, are this program's arguments.
			return new App().Run();
		}

		/// <summary>
		/// The page's NotifyWebServiceOnClose(reviewId, isMarkedComplete): clears the reviewer's
		/// online status, with the completion flag, through the review service.
		/// </summary>
		private static object notifyWebServiceOnClose(object[] args)
		{
			ReviewSvcClient client = new ReviewSvcClient("BasicHttpBinding_IReviewSvc", new Uri(HtmlPage.Document.DocumentUri, "/Services/ReviewSvc.svc").ToString());
			IReviewSvc service = client;
			try
			{
				service.EndClearOnlineStatus(service.BeginClearOnlineStatus(long.Parse((string)args[0], CultureInfo.InvariantCulture), (bool)args[1], null, null));
				client.Close();
			}
			catch (Exception e) when (e is CommunicationException || e is TimeoutException)
			{
				// The page is going away; like the browser, the host does not report a failed notice.
				client.Abort();
			}
			return null;
		}
	}
}
