/*
 * Runs the application's update cycle on top of an LannoRex UpdateController: check the server,
 * pick an allowed update, download it in the background, then apply it once the open project is
 * closed. Status moves through UpdateStatus values via the Status setter, which raises
 * StatusChanged so the tray window and other listeners can refresh. Controller events drive each
 * step: a completed check either starts the download (startup checks) or waits for StartDownload;
 * download progress feeds the size and time estimates; a completed download forces the tray window
 * open. Proxy settings are read from user settings at construction and kept in sync as they
 * change. One shared instance is handed out by GetUpdater.
 */
using System;
using System.IO;
using System.Security;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Dna
{
    internal class Updater : IDisposable
    {
        /// <summary>
        /// Shared instance returned by GetUpdater; replaced once it has been disposed.
        /// </summary>
        private static Updater mUpdater;
        private Update.Controller.UpdateController mUpdateController;
        private UpdateStatus mStatus;
        private Exception mError;
        private NotifyIcon mNotifyIcon;
        /// <summary>
        /// True when the running check came from InitiateBackgroundCheck(true); a successful check
        /// then downloads at once instead of waiting for the user.
        /// </summary>
        private bool mIsStartupCheck;
        private UI.UpdateWindowTray mTrayUI;
        private UI.ApplicationContext mContext;

        /// <summary>
        /// Download figures are kept in kilobytes of 1000 bytes and refreshed by the progress
        /// handler.
        /// </summary>
        private int mPercentComplete;
        private long mKbytesDownloaded;
        private long mKbytesTotal;
        /// <summary>
        /// Start time and kilobyte count of the current download, used by EstimatedTimeRemaining to
        /// measure the rate of this session only.
        /// </summary>
        private DateTime mInitialTime;
        private long mInitialKbytes;

        private EventHandler mStatusChanged;
        private IContainer mContainer = new Container();

        /// <summary>
        /// Builds the controller, points it at the update server, applies proxy settings and hooks
        /// the controller events the update cycle depends on.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private Updater()
        {
            #region Upgrade User Settings

            // When the flag is set, Upgrade pulls values saved by the previous application version
            // into the current settings, and the flag is then cleared in memory.
            if (UI.Properties.Settings.Default.Updater_UpgradeSettings)
            {
                UI.Properties.Settings.Default.Upgrade();
                UI.Properties.Settings.Default.Updater_UpgradeSettings = false;
            }

            #endregion

            #region Hook Settings Change Event

            // Keeps the controller's proxy settings in step with later edits to the settings
            // object.
            UI.Properties.Settings.Default.PropertyChanged +=
                   new PropertyChangedEventHandler(Default_PropertyChanged);

            #endregion

            mUpdateController = new Update.Controller.UpdateController();
            mUpdateController.ApplicationId = new Guid("00000000-0000-0000-0000-000000000000");
            // The installed version is taken from the host assembly; UpdateFound compares update
            // versions against it.
            mUpdateController.UseHostAssemblyVersion = true;
            mUpdateController.EnableAutoChaining = true;

            try
            {
                #region Premature Error Handling

                // The relative file name resolves against the current working directory. Its first
                // line replaces the update location; lines two to four give user name, password
                // and domain, read only when the file has at least four lines.
                if (System.IO.File.Exists("testerupdatelocation.txt"))
                {
                    string[] lines = System.IO.File.ReadAllLines("testerupdatelocation.txt");
                    if (lines != null && lines.Length > 0)
                    {
                        mUpdateController.UpdateLocation = lines[0].Trim();
                    }
                    if (lines != null && lines.Length > 3)
                    {
                        mUpdateController.UpdateLocationUserName = lines[1].Trim();
                        mUpdateController.UpdateLocationPassword = lines[2].Trim();
                        mUpdateController.UpdateLocationDomain = lines[3].Trim();
                    }
                }
                else
                {
                    mUpdateController.UpdateLocation = "http://www.updateserver.example/updates/client";
                }

                #endregion
            }
            catch (IOException)
            {
                // A failed or denied read of the file falls back to the standard server.
                mUpdateController.UpdateLocation = "http://www.updateserver.example/updates/client";
            }
            catch (SecurityException)
            {
                mUpdateController.UpdateLocation = "http://www.updateserver.example/updates/client";
            }
            catch (Exception)
            {

            }
            // RSA public key handed to the controller for checking update packages.
            mUpdateController.PublicKeyToken =
                @"<RSAKeyValue><Modulus>1nw6WYtYeQzHm4vAoWTq+EyRRMfn/wATcGn5i5DiYGGPk2pk9JU+" +
                @"5stDR1uDnX8oxUxCM7iGYahmo9N1KmpiiCRF39xMo9Ev9e5" +
                @"eeHJ9DDsLoKke6AmMsd8BvXdr1g/wtTzeNFV9OT/Vxb3K7TAhqKdQPTJpF2UuVZ66pAKU1tU=" +
                @"</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            mUpdateController.ElevationType = Update.Controller.UpdateElevationType.AutoElevate;
            mUpdateController.AutoDetectProxy = UI.Properties.Settings.Default.Proxy_AutoDetect;
            setProxyUri();
            mUpdateController.BypassProxyOnLocal = UI.Properties.Settings.Default.Proxy_BypassLocal;
            mUpdateController.ProxyUseDefaultCredentials =
              UI.Properties.Settings.Default.Proxy_UseDefaultCredentials;
            mUpdateController.ProxyUserName = UI.Properties.Settings.Default.Proxy_UserName;
            // The proxy password is stored encrypted in settings and decrypted here before use.
            mUpdateController.ProxyPassword = new SymmetricEncryption(mProxySecret).
                Decrypt(UI.Properties.Settings.Default.Proxy_Password);
            mUpdateController.ProxyDomain = UI.Properties.Settings.Default.Proxy_Domain;

            mUpdateController.CheckForUpdateCompleted +=
               new Update.Controller.CheckForUpdateCompletedEventHandler(
                   mUpdateController_CheckForUpdateCompleted);
            mUpdateController.DownloadUpdateProgressChanged +=
              new Update.Controller.DownloadUpdateProgressChangedEventHandler(
                  mUpdateController_DownloadUpdateProgressChanged);
            mUpdateController.DownloadUpdateCompleted +=
              new AsyncCompletedEventHandler(
                  mUpdateController_DownloadUpdateCompleted);
            mUpdateController.UpdateStarting += new Update.Controller.UpdateStartingEventHandler(
                mUpdateController_UpdateStarting);
            mUpdateController.UpdateFound += new Update.Controller.UpdateFoundEventHandler(
                mUpdateController_UpdateFound);
        }

        /// <summary>
        /// Applies the proxy address from the settings to the update controller.
        /// </summary>
        private void setProxyUri()
        {
            Uri proxyAddress;

            // An address that does not parse leaves the controller's previous ProxyAddress
            // untouched.
            if (Uri.TryCreate(UI.Properties.Settings.Default.Proxy_Address, UriKind.RelativeOrAbsolute, out proxyAddress))
            {
                mUpdateController.ProxyAddress = proxyAddress;
            }

        }

        #region Event Handlers

        /// <summary>
        /// Notifies on property changes to the settings object.  This is primarily used so the proxy
        /// can be set immediately upon first save or after a change has been made to the settings.
        /// </summary>
        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each known setting name updates only the matching controller property; any other
            // setting change is ignored.
            switch (e.PropertyName)
            {
                case "Proxy_AutoDetect":
                    mUpdateController.AutoDetectProxy = UI.Properties.Settings.Default.Proxy_AutoDetect;
                    break;
                case "Proxy_Address":
                    setProxyUri();
                    break;
                case "Proxy_BypassLocal":
                    mUpdateController.BypassProxyOnLocal = UI.Properties.Settings.Default.Proxy_BypassLocal;
                    break;
                case "Proxy_UseDefaultCredentials":
                    mUpdateController.ProxyUseDefaultCredentials =
                      UI.Properties.Settings.Default.Proxy_UseDefaultCredentials;
                    break;
                case "Proxy_UserName":
                    mUpdateController.ProxyUserName = UI.Properties.Settings.Default.Proxy_UserName;
                    break;
                case "Proxy_Password":
                    mUpdateController.ProxyPassword = new SymmetricEncryption(mProxySecret).
                        Decrypt(UI.Properties.Settings.Default.Proxy_Password);
                    break;
                case "Proxy_Domain":
                    mUpdateController.ProxyDomain = UI.Properties.Settings.Default.Proxy_Domain;
                    break;
                default:
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Builds a proxy for other web requests from the same settings: with auto-detect on, the
        /// system default proxy is returned; otherwise a WebProxy is filled from the saved address,
        /// bypass flag and credentials.
        /// </summary>
        internal static System.Net.IWebProxy GetProxy()
        {
            if (UI.Properties.Settings.Default.Proxy_AutoDetect)
            {
                return System.Net.WebRequest.DefaultWebProxy;
            }

            System.Net.WebProxy proxy = new System.Net.WebProxy();
            Uri proxyAddress;

            if (Uri.TryCreate(UI.Properties.Settings.Default.Proxy_Address, UriKind.RelativeOrAbsolute, out proxyAddress))
            {
                proxy.Address = proxyAddress;
            }

            proxy.BypassProxyOnLocal = UI.Properties.Settings.Default.Proxy_BypassLocal;
            proxy.UseDefaultCredentials = UI.Properties.Settings.Default.Proxy_UseDefaultCredentials;

            // Explicit credentials are attached only when default credentials are off, using the
            // decrypted password.
            if (!proxy.UseDefaultCredentials)
            {
                System.Net.NetworkCredential credential =
                    new System.Net.NetworkCredential(
                        UI.Properties.Settings.Default.Proxy_UserName,
                        new SymmetricEncryption(mProxySecret).Decrypt(
                              UI.Properties.Settings.Default.Proxy_Password),
                              UI.Properties.Settings.Default.Proxy_Domain);
                proxy.Credentials = credential;
            }

            return proxy;
        }

        private static string mProxySecret = "PROXY_SECRET_PLACEHOLDER";

        /// <summary>
        /// Hands out the single Updater, creating a new one on first use or after Dispose.
        /// </summary>
        public static Updater GetUpdater()
        {
            if (mUpdater == null || mUpdater.mDisposed)
            {
                mUpdater = new Updater();
            }

            return mUpdater;
        }

        public bool IsBusy
        {
            // Reports false when no controller exists.
            get { return mUpdateController == null ? false : mUpdateController.IsBusy; }
        }

        public Exception Error
        {
            get { return mError; }
        }

        public UI.ApplicationContext Context
        {
            set { mContext = value; }
        }

        /// <summary>
        /// Maps the current status to its resource text; states without a case, such as
        /// ApplyUpdateInitiated, give an empty string, and any recorded error overrides the result
        /// with the error text.
        /// </summary>
        public string StatusText
        {
            get
            {
                string result = "";

                switch (mStatus)
                {
                    case UpdateStatus.Idle: result = UI.Properties.Resources.Updater_Status_Idle; break;
                    case UpdateStatus.Checking: result = UI.Properties.Resources.Updater_Status_Checking; break;
                    case UpdateStatus.NoUpdate: result = UI.Properties.Resources.Updater_Status_NoUpdate; break;
                    case UpdateStatus.UpdateAvailableForDownload:
                        result = UI.Properties.Resources.Updater_Status_UpdateAvailableForDownload; break;
                    case UpdateStatus.Downloading: result = UI.Properties.Resources.Updater_Status_Downloading; break;
                    case UpdateStatus.DownloadPaused: result = UI.Properties.Resources.Updater_Status_DownloadPaused; break;
                    case UpdateStatus.ReadyToApply: result = UI.Properties.Resources.Updater_Status_ReadyToApply; break;
                    default: break;
                }

                if (mError != null)
                {
                    result = UI.Properties.Resources.Updater_Status_Error;
                }

                return result;
            }
        }

        public Update.Controller.UpdateInformation CurrentUpdate
        {
            get { return mUpdateController.CurrentUpdate; }
        }

        public Version Version
        {
            get { return mUpdateController.Version; }
        }

        public UpdateStatus Status
        {
            get { return mStatus; }
            // Every assignment raises StatusChanged, even when the value does not change.
            private set
            {
                mStatus = value;

                if (mStatusChanged != null)
                {
                    mStatusChanged(this, new EventArgs());
                }
            }
        }

        public long KBytesDownloaded
        {
            get { return mKbytesDownloaded; }
        }

        public long KBytesTotal
        {
            get { return mKbytesTotal; }
        }

        private int mLastElapsedTime;
        private int mLastEstimatedTimeRemaining;

        /// <summary>
        /// Estimates seconds left from this session's rate: remaining kilobytes divided by
        /// kilobytes downloaded since the start, times the whole seconds elapsed.
        /// For example, with 600 KB left, 200 KB downloaded since the start and 10 seconds elapsed, the
        /// estimate is 3 × 10 = 30 seconds. The figure is recomputed only when that whole-second value
        /// changes; other reads return the cached value.
        /// </summary>
        public TimeSpan EstimatedTimeRemaining
        {
            get
            {
                TimeSpan elapsed = DateTime.Now.Subtract(mInitialTime);
                int elapsedSeconds = (int)elapsed.TotalSeconds;

                if (elapsedSeconds != mLastElapsedTime)
                {
                    // NOTE: due to caching and timing issues, it seems we can actually go *BACKWARDS* on the time 
                    // every so often (if we sample the internals at a bad time).  We do not currently attempt to 
                    // smooth that out--it looks somewhat funny, but not a problem.

                    long bytes = KBytesDownloaded - mInitialKbytes;
                    int estimated = 0;
                    // Before any new kilobytes arrive the estimate stays 0, which also avoids
                    // dividing by zero.
                    if (bytes > 0)
                    {
                        estimated = (int)((Convert.ToDouble(mKbytesTotal - KBytesDownloaded)
                             / Convert.ToDouble(bytes)) * elapsedSeconds);
                    }

                    mLastEstimatedTimeRemaining = estimated;
                    mLastElapsedTime = elapsedSeconds;
                }

                return new TimeSpan(0, 0, 0, mLastEstimatedTimeRemaining);
            }
        }

        public int PercentComplete
        {
            get { return mPercentComplete; }
        }

        /// <summary>
        /// Starts an asynchronous check. Startup checks run only when enabled in settings and when
        /// no other process has this process's name, since the count includes the current process.
        /// </summary>
        public void InitiateBackgroundCheck(bool startup)
        {
            if (startup && !UI.Properties.Settings.Default.Updater_CheckOnStartup)
            {
                return;
            }

            if (startup &&
               System.Diagnostics.Process.GetProcessesByName(
               System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                //Means another instance running == don't do update.
                return;
            }

            // A check may start only from a resting state; while checking, downloading, paused,
            // ready or applying, the call does nothing.
            if (mStatus != UpdateStatus.Idle &&
                mStatus != UpdateStatus.UpdateAvailableForDownload &&
                mStatus != UpdateStatus.Error &&
                mStatus != UpdateStatus.NoUpdate)
            {
                return;
            }

            mIsStartupCheck = startup;
            // Clears the previous error so StatusText no longer reports it.
            mError = null;

            mUpdateController.CheckForUpdateAsync();

            Status = UpdateStatus.Checking;
        }

        /// <summary>
        /// Applies a downloaded update, doing nothing unless the status is ReadyToApply. The status
        /// is set to ApplyUpdateInitiated first so that UpdateStarting can return it to
        /// ReadyToApply if the user keeps the project open. The Context must already be set,
        /// because failures are reported through it.
        /// </summary>
        internal void ApplyUpdate()
        {
            if (mStatus == UpdateStatus.ReadyToApply)
            {
                Status = UpdateStatus.ApplyUpdateInitiated;
                mNotifyIcon.Visible = false;
                try
                {
                    mUpdateController.ApplyUpdate(Update.Controller.ApplyUpdateOptions.PromptForPermission);
                }
                catch (Update.Controller.InstanceShutdownException)
                {
                    mContext.MessageBox(UI.Properties.Resources.Update_Error_InstanceShutdown);
                }
                catch (Update.Controller.UpdateException)
                {
                    mContext.MessageBox(UI.Properties.Resources.Update_Error_General);
                }
            }
        }

        /// <summary>
        /// Cancels a running check or download: a cancelled download becomes DownloadPaused, a
        /// cancelled check returns to Idle. With endProcess, the tray icon is hidden and the tray
        /// window closed as well.
        /// </summary>
        internal void CancelAsync(bool endProcess)
        {
            if (mStatus == UpdateStatus.Downloading ||
                mStatus == UpdateStatus.Checking)
            {
                mUpdateController.CancelAsync();

                if (mStatus == UpdateStatus.Downloading)
                {
                    Status = UpdateStatus.DownloadPaused;
                }
                else
                {
                    Status = UpdateStatus.Idle;
                }
            }

            if (endProcess)
            {
                if (mNotifyIcon != null)
                {
                    mNotifyIcon.Visible = false;
                }
                if (mTrayUI != null)
                {
                    mTrayUI.Close();
                }
            }
        }

        /// <summary>
        /// Narrows the controller's chosen update. An update with the same major and minor version
        /// as the installed one is kept. For an activated product, the update must be posted no
        /// more than 365 days after the licence purchase; if the chosen one is not, the first
        /// listed update that is becomes the choice, or none at all. For example, an update posted
        /// 400 days after purchase gives span.Days of 400 and is replaced. Updates posted before
        /// the purchase give negative spans and always pass.
        /// </summary>
        private void mUpdateController_UpdateFound(
            object sender, Update.Controller.UpdateFoundEventArgs e)
        {
            Version vers = Version;

            // Didn't find a major or minor update, go with patch.
            if ((e.SelectedUpdate.Version.Major == vers.Major) &&
                (e.SelectedUpdate.Version.Minor == vers.Minor))
                return;

            //Check for hard coded built users
            bool isActivated = ProductActivator.IsActivated;

            if (isActivated)
            {
                DateTime activated = LicenseUtility.LicensePurchaseDate.UtcDateTime;
                DateTime latest = e.SelectedUpdate.PostedDateUtc;

                TimeSpan span = latest.Subtract(activated);

                //Posted within a year of the purchase, keep it
                if (span.Days <= 365)
                    return;

                //Otherwise, take the first update posted within a year of the purchase
                e.SelectedUpdate = null;
                for (int i = 0; i < e.AvailableUpdates.Count; i++)
                {
                    DateTime temp = e.AvailableUpdates[i].PostedDateUtc;
                    TimeSpan span2 = temp.Subtract(activated);
                    if (span2.Days <= 365)
                    {
                        e.SelectedUpdate = e.AvailableUpdates[i];
                        return;
                    }
                }
                //Basically, acts as if no update is available
                return;
            }

            //Build user, or some other wierd thing where the internal assembly version doesn't
            //match the installed version.
            e.SelectedUpdate = null;
            // Without activation only an update in the installed major.minor line is allowed; the
            // first one listed wins, and if none exists no update is selected.
            for (int i = 0; i < e.AvailableUpdates.Count; i++)
            {
                // Found a sub market update to the installed version.
                if ((e.AvailableUpdates[i].Version.Major == vers.Major) &&
                    (e.AvailableUpdates[i].Version.Minor == vers.Minor))
                {
                    e.SelectedUpdate = e.AvailableUpdates[i];
                    return;
                }
            }
        }

        private void mUpdateController_ShutdownRequested(object sender,
                                                         System.ComponentModel.CancelEventArgs e)
        {
            System.Windows.Application.Current.MainWindow.Activate();
            e.Cancel = !mContext.CloseProject();
            if (e.Cancel)
            {
                if (mStatus == UpdateStatus.ApplyUpdateInitiated)
                {
                    Status = UpdateStatus.ReadyToApply;
                }
            }
        }

        /// <summary>
        /// Before the update runs, the main window is brought forward and the open project must
        /// close; if it stays open the update is aborted and the status goes back to ReadyToApply
        /// so it can be retried.
        /// </summary>
        private void mUpdateController_UpdateStarting(object sender,
                                                      Update.Controller.UpdateStartingEventArgs e)
        {
            System.Windows.Application.Current.MainWindow.Activate();
            if (!mContext.CloseProject())
            {
                e.Response = Update.Controller.UpdateStartingResponse.UserAborted;
                if (mStatus == UpdateStatus.ApplyUpdateInitiated)
                {
                    Status = UpdateStatus.ReadyToApply;
                }
            }
        }

        /// <summary>
        /// On error mError is recorded and the status becomes Error, so StatusText shows
        /// the error text. A cancelled download changes nothing but the tray window refresh.
        /// </summary>
        private void mUpdateController_DownloadUpdateCompleted(object sender,
                                                          AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                mError = e.Error;
                Status = UpdateStatus.Error;
            }
            else
            {
                if (!e.Cancelled)
                {
                    Status = UpdateStatus.ReadyToApply;
                    mNotifyIcon.Text = UI.Properties.Resources.Update_Notification_UpdateReady;

                    // A finished download opens the tray window if it is not already showing.
                    if (mTrayUI == null)
                    {
                        ShowTrayUI(); //Force user to see it.
                    }
                }
            }

            if (mTrayUI != null)
            {
                mTrayUI.UpdateUI();
            }

            // Resets the baseline so the first progress report of the next download sets a new
            // one.
            mInitialKbytes = 0;
        }

        private void mUpdateController_DownloadUpdateProgressChanged(object sender,
                                                        Update.Controller.DownloadUpdateProgressChangedEventArgs e)
        {
            // Bytes become kilobytes of 1000: 2,500,000 bytes gives 2500.
            mKbytesDownloaded = e.DownloadedBytes / 1000;
            // The first nonzero reading becomes the session baseline, so a resumed download that
            // starts at 1200 KB measures its rate from 1200 KB rather than from zero.
            if (mInitialKbytes == 0)
            {
                mInitialKbytes = mKbytesDownloaded;
            }
            mPercentComplete = e.ProgressPercentage;

            if (mTrayUI != null)
            {
                mTrayUI.UpdateUI();
            }
        }

        /// <summary>
        /// An error sets Error status. A found update records its size in kilobytes, then downloads
        /// at once for a startup check or waits as UpdateAvailableForDownload for a manual one.
        /// Otherwise the status becomes NoUpdate.
        /// </summary>
        private void mUpdateController_CheckForUpdateCompleted(
            object sender, Update.Controller.CheckForUpdateCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                mError = e.Error;
                Status = UpdateStatus.Error;
            }
            else //Success
            {
                if (e.Result)
                {
                    mKbytesTotal = mUpdateController.CurrentUpdate.FileSize / 1000;

                    if (mIsStartupCheck)
                    {
                        showNotifyIcon();
                        StartDownload();
                    }
                    else
                    {
                        Status = UpdateStatus.UpdateAvailableForDownload;
                    }
                }
                else if (e.Error == null)
                {
                    Status = UpdateStatus.NoUpdate;
                }
            }
        }

        /// <summary>
        /// Only called on startup if background updates are enabled.  However, if not specified
        /// at startup, this also allows a manual download start for no update specified.
        /// </summary>
        internal void StartDownload()
        {
            // The tray icon is shown before the download starts, and the start time is taken after
            // the request is made.
            showNotifyIcon();

            mUpdateController.DownloadUpdateAsync();
            Status = UpdateStatus.Downloading;
            mInitialTime = DateTime.Now;
        }

        /// <summary>
        /// Opens a non-modal release-notes window for the current update, owned by the main window.
        /// </summary>
        internal void ShowDetailedUI()
        {
            UI.UpdateWindowDetails detailsWindow = new Ralbevio.LannoRex.Dna.UI.UpdateWindowDetails(CurrentUpdate);
            detailsWindow.Owner = System.Windows.Application.Current.MainWindow;
            detailsWindow.Show();
        }

        internal void ShowTrayUI()
        {
            // While Idle or Checking there is no found update to show, so nothing opens.
            if (Status == UpdateStatus.Idle || Status == UpdateStatus.Checking)
            {
                return;
            }

            // One tray window is built and reused; its Closing handler drops the reference so the
            // next call builds a fresh one.
            if (mTrayUI == null)
            {
                mTrayUI = new UI.UpdateWindowTray(this);
                mTrayUI.Topmost = true;
                mTrayUI.NewVersion = mUpdateController.CurrentUpdate.Version.ToString();
                mTrayUI.Closing += new System.ComponentModel.CancelEventHandler(mTrayUI_Closing);
            }

            mTrayUI.UpdateUI();
            mTrayUI.Show();
        }

        /// <summary>
        /// Unhooks, disposes and forgets the window so ShowTrayUI and the download handlers see it
        /// as gone.
        /// </summary>
        private void mTrayUI_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            mTrayUI.Closing -= new System.ComponentModel.CancelEventHandler(mTrayUI_Closing);
            mTrayUI.Dispose();
            mTrayUI = null;
        }

        private void showNotifyIcon()
        {
            // The icon is created inside mContainer, so disposing the container also disposes it.
            if (mNotifyIcon == null)
            {
                mNotifyIcon = new System.Windows.Forms.NotifyIcon(mContainer);
            }

            mNotifyIcon.Icon = UI.Properties.Resources.LannoRexDnaIcon;
            mNotifyIcon.Text = UI.Properties.Resources.Update_Notification_Downloading;
            mNotifyIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(mNotifyIcon_MouseUp);
            mNotifyIcon.Visible = true;
        }

        /// <summary>
        /// Any mouse button released over the tray icon opens the tray window.
        /// </summary>
        private void mNotifyIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ShowTrayUI();
        }

        /// <summary>
        /// Raised by the Status setter on every status assignment.
        /// </summary>
        internal event EventHandler StatusChanged
        {
            add { mStatusChanged += value; }
            remove { mStatusChanged -= value; }
        }

        #region IDisposable Members

        private bool mDisposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unhooks the static settings event, which would otherwise keep this instance reachable,
        /// along with the controller handlers, then disposes the controller, container, tray window
        /// and icon. mDisposed makes repeat calls do nothing and lets GetUpdater build a new
        /// instance.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.mDisposed)
            {
                if (disposing)
                {
                    UI.Properties.Settings.Default.PropertyChanged -=
                        new PropertyChangedEventHandler(Default_PropertyChanged);

                    if (mUpdateController != null)
                    {
                        mUpdateController.CheckForUpdateCompleted -=
                           new Update.Controller.CheckForUpdateCompletedEventHandler(
                               mUpdateController_CheckForUpdateCompleted);
                        mUpdateController.DownloadUpdateProgressChanged -=
                          new Update.Controller.DownloadUpdateProgressChangedEventHandler(
                              mUpdateController_DownloadUpdateProgressChanged);
                        mUpdateController.DownloadUpdateCompleted -=
                          new AsyncCompletedEventHandler(
                              mUpdateController_DownloadUpdateCompleted);
                        mUpdateController.UpdateStarting -= new Update.Controller.UpdateStartingEventHandler(
                            mUpdateController_UpdateStarting);
                        mUpdateController.Dispose();
                    }
                    mContainer.Dispose();

                    if (mTrayUI != null)
                    {
                        mTrayUI.Dispose();
                    }

                    if (mNotifyIcon != null)
                    {
                        mNotifyIcon.Dispose();
                    }


                    this.mDisposed = true;
                }
            }
        }

        #endregion
    }
}
