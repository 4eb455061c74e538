/*
 * Sets the application up, records from the host's init parameters whether it runs in the DNA
 * viewer, and shows MainPage as the root visual. On exit outside DNA it calls a script function in
 * the hosting page and disposes the loaded review. Unhandled exceptions are sorted in order: a
 * passcode failure sends the frame to the logon view, and a lost connection makes the review
 * read-only and shows a dialog whose closing logs out. With a debugger attached the error is
 * thrown into the page's script. Anything else turns off auto-refresh, shows an error image and
 * sends the exception chain to the review service.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Windows;
using System.Windows.Browser;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    /// <summary>
    /// Main Application Class for ORS Web Review Client
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set only at startup, when the Viewer init parameter equals DNA; Exit reads it through
        /// IsInDna to skip the page notification.
        /// </summary>
        private bool mInDna;

        /// <summary>
        /// Constructor
        /// </summary>
        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets whether the application is hosted in the DNA viewer
        /// </summary>
        public bool IsInDna
        {
            get
            {
                return mInDna;
            }
        }
             
        /// <summary>
        /// Application Startup Handling, Initaliser Variables, Loadup Login Page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string viewer = string.Empty;

            // Keys.Contains guards the indexer, which throws for a missing key; without a Viewer
            // parameter the flag stays false.
            if (e.InitParams != null && e.InitParams.Keys.Contains("Viewer"))
            {
                viewer = e.InitParams["Viewer"];
            }

            // The match is exact and case-sensitive, so a value of dna leaves the flag false.
            if (!string.IsNullOrEmpty(viewer) && viewer == "DNA")
            {
                mInDna = true;
            }
            this.RootVisual = new MainPage();
        }
        
        /// <summary>
        /// Used to Handle when application exits and notify web container in ORS mode only
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Exit(object sender, EventArgs e)
        {
            MainPage rootPage = this.RootVisual as MainPage;
            
            if (rootPage != null)
            {
                // This runs only outside DNA and once a review is loaded; the script function gets
                // the review id as an invariant-culture string and whether the current reviewer
                // has marked the review complete.
                if (!this.IsInDna && rootPage.Review != null)
                {
                    HtmlPage.Window.Invoke("NotifyWebServiceOnClose", rootPage.Review.Id.ToString(CultureInfo.InvariantCulture), rootPage.Review.FetchReviewer(rootPage.Review.CurrentReviewer).IsMarkedComplete);
                    rootPage.Review.Dispose();
                }
            }
        }

        /// <summary>
        /// Unhandled exception handling
        /// </summary>
        /// <param name="sender">Standard parameter</param>
        /// <param name="e">Standard parameter</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "General exceptions caught and handled generically")]
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // A passcode failure is recognised by its exception type together with the exact
            // message Passcode, and is handled silently by navigating the content frame to the
            // logon view.
            if (e.ExceptionObject is OrsUnhandledException && e.ExceptionObject.Message == "Passcode")
            {
                e.Handled = true;
                
                ((MainPage)this.RootVisual).ContentFrame.Source = new System.Uri("/Logon", System.UriKind.Relative);
                
                return;
            }

            // The communication failure may arrive directly or wrapped one level deep; ce is taken
            // from whichever matched, so it is never null below.
            if (e.ExceptionObject is CommunicationException || e.ExceptionObject.InnerException is CommunicationException)
            {
                CommunicationException ce = e.ExceptionObject as CommunicationException;

                if (ce == null)
                {
                    ce = e.ExceptionObject.InnerException as CommunicationException;
                }

                if (ce.InnerException is WebException)
                {
                    WebException web = ce.InnerException as WebException;
                    // Only a receive failure or a closed connection counts as a lost connection;
                    // other web statuses fall through to the generic handling below.
                    if (web.Status == WebExceptionStatus.ReceiveFailure || web.Status == WebExceptionStatus.ConnectionClosed)
                    {
                        if (((MainPage)this.RootVisual).Review != null)
                        {
                            ((MainPage)this.RootVisual).Review.IsReadOnly = true;
                        }

                        e.Handled = true;

                        ConnectionLostDialog dlg = new ConnectionLostDialog();

                        // dlg_Closed removes this handler again and then logs out.
                        dlg.Closed += new EventHandler(dlg_Closed);

                        dlg.Show();

                        return;
                    }
                }
            }

            // With a debugger attached the error goes to the browser instead of the server;
            // BeginInvoke runs the script call after this handler has returned.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                e.Handled = true;
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
                return;
            }

            MainPage main = (MainPage)this.RootVisual;
            if (main.Review != null)
            {
                main.Review.AutoRefresh = false;
            }

            main.ShowUnhandledErrorImage = true;

            e.Handled = true;
            try
            {
                // Timeouts and direct communication failures are not reported; a communication
                // failure wrapped in another exception that did not match the connection-lost case
                // is still sent.
                if (!(e.ExceptionObject is TimeoutException) && !(e.ExceptionObject is CommunicationException))
                {
                    StringBuilder error = new StringBuilder();
                    error.Append("ORS Silverlight Client Application Unhandled Exception");
                    error.AppendLine("----------------------");
                    if (e.ExceptionObject != null)
                    {
                        error.AppendLine(this.getExceptionInfo(e.ExceptionObject));
                    }

                    // A separate client is created for the report, and the empty catch means a
                    // failure to create it or start the call never raises a second unhandled
                    // exception.
                    Ors.Services.Review.ReviewSvcClient sc = ReviewSvcHelper.GetReviewSvcClient();
                    sc.ReportErrorAsync(error.ToString());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs when the connection-lost dialog closes. A new delegate for the same method and
        /// target still removes the earlier one, because delegates compare by target and method.
        /// Logout(false) is called only if the frame is showing the review pane.
        /// </summary>
        void dlg_Closed(object sender, EventArgs e)
        {
            ConnectionLostDialog dlg = sender as ConnectionLostDialog;

            dlg.Closed -= new EventHandler(dlg_Closed);

            if (((MainPage)this.RootVisual).ContentFrame.Content is Views.ReviewPane)
            {
                ((Views.ReviewPane)((MainPage)this.RootVisual).ContentFrame.Content).Logout(false);
            }
        }

        /// <summary>
        /// Gets the inner exeptions
        /// </summary>
        /// <param name="e">The passed in exception</param>
        /// <returns>Exception info string</returns>
        private string getExceptionInfo(Exception e)
        {
            // Recurses down the InnerException chain, so each level's text follows its outer
            // exception's, separated by blank lines; for A wrapping B the result is A, two
            // newlines, B, two newlines and an empty string.
            string innerEx = string.Empty;
            if (e.InnerException != null)
            {
                innerEx = this.getExceptionInfo(e.InnerException);
            }

            return e + "\n\n" + innerEx;
        }

        /// <summary>
        /// Reports Error to DOM
        /// </summary>
        /// <param name="e">Null Argument exception on offending error</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Catch general exception as this block of code is called when an exception has already occured.")]
        private static void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string errMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Escapes the text for a double-quoted script string. Backslashes are doubled
                // first so later escapes are not doubled again, and double quotes become single
                // quotes. CRLF is replaced before lone LF or CR, so one Windows line break becomes
                // a single literal \n, not two.
                errMsg = errMsg.Replace("\\", "\\\\").Replace('"', '\'').Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");

                // The evaluated script throws, which raises a script error in the page carrying
                // the message and stack trace.
                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errMsg + "\");");
            }
            catch (Exception)
            {
                // If there's an exception during the reporting of the
                // original exception, then there's nothing we can really
                // do, so we swallow the second exception
            }
        }
    }
}
