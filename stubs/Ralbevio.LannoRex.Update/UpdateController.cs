/*
 * Stand-in for the outside updater library's UpdateController. It reads the feed manifest
 * "updates.xml" at UpdateLocation (an http/https address or a folder), offers the updates newer than
 * the host program through UpdateFound, downloads the chosen package with progress into the temp
 * folder, and ApplyUpdate runs that package once UpdateStarting lets it, then ends the program so
 * the package can replace its files. Events are raised on the thread that started the operation.
 *
 * Manifest: <updates><update version="1.2.0.0" posted="2009-01-31" size="1234" file="Setup.msi">
 * release notes</update>...</updates>; file is absolute or relative to UpdateLocation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml;

namespace Ralbevio.LannoRex.Update.Controller
{
    public class UpdateController : IDisposable
    {
        private WebClient mDownloadClient;
        private Thread mCheckThread;
        private volatile bool mCheckCancelled;
        private string mDownloadedFile;

        public event CheckForUpdateCompletedEventHandler CheckForUpdateCompleted;
        public event UpdateFoundEventHandler UpdateFound;
        public event DownloadUpdateProgressChangedEventHandler DownloadUpdateProgressChanged;
        public event AsyncCompletedEventHandler DownloadUpdateCompleted;
        public event UpdateStartingEventHandler UpdateStarting;

        public Guid ApplicationId { get; set; }
        public string UpdateLocation { get; set; }
        public string UpdateLocationUserName { get; set; }
        public string UpdateLocationPassword { get; set; }
        public string UpdateLocationDomain { get; set; }

        /// <summary>
        /// RSA public key (XML) of the publisher's packages.
        /// </summary>
        public string PublicKeyToken { get; set; }
        public bool UseHostAssemblyVersion { get; set; }
        public bool EnableAutoChaining { get; set; }
        public UpdateElevationType ElevationType { get; set; }

        public bool AutoDetectProxy { get; set; }
        public Uri ProxyAddress { get; set; }
        public bool BypassProxyOnLocal { get; set; }
        public bool ProxyUseDefaultCredentials { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyPassword { get; set; }
        public string ProxyDomain { get; set; }

        /// <summary>
        /// The update chosen by the last successful check; null before one.
        /// </summary>
        public UpdateInformation CurrentUpdate { get; private set; }

        public bool IsBusy
        {
            get { return (mCheckThread != null && mCheckThread.IsAlive) || (mDownloadClient != null && mDownloadClient.IsBusy); }
        }

        /// <summary>
        /// Installed version: that of the host (entry) assembly.
        /// </summary>
        public Version Version
        {
            get
            {
                Assembly host = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return host.GetName().Version;
            }
        }

        private Uri locationUri(string relative)
        {
            string location = UpdateLocation ?? "";
            Uri baseUri = Directory.Exists(location) ? new Uri(Path.GetFullPath(location) + Path.DirectorySeparatorChar)
                : new Uri(location.TrimEnd('/') + "/");
            return new Uri(baseUri, relative);
        }

        private WebClient createClient()
        {
            WebClient client = new WebClient();
            if (!string.IsNullOrEmpty(UpdateLocationUserName))
            {
                client.Credentials = new NetworkCredential(UpdateLocationUserName, UpdateLocationPassword, UpdateLocationDomain);
            }
            if (AutoDetectProxy)
            {
                client.Proxy = WebRequest.DefaultWebProxy;
            }
            else if (ProxyAddress != null && ProxyAddress.IsAbsoluteUri)
            {
                WebProxy proxy = new WebProxy(ProxyAddress, BypassProxyOnLocal);
                proxy.UseDefaultCredentials = ProxyUseDefaultCredentials;
                if (!ProxyUseDefaultCredentials && !string.IsNullOrEmpty(ProxyUserName))
                {
                    proxy.Credentials = new NetworkCredential(ProxyUserName, ProxyPassword, ProxyDomain);
                }
                client.Proxy = proxy;
            }
            else
            {
                client.Proxy = null;
            }
            return client;
        }

        /// <summary>
        /// Reads the manifest on a worker thread; UpdateFound (when newer updates exist) and then
        /// CheckForUpdateCompleted are raised on the calling thread.
        /// </summary>
        public void CheckForUpdateAsync()
        {
            if (IsBusy)
            {
                throw new InvalidOperationException("The update controller is busy.");
            }
            AsyncOperation operation = AsyncOperationManager.CreateOperation(null);
            mCheckCancelled = false;
            mCheckThread = new Thread(delegate()
            {
                List<UpdateInformation> updates = new List<UpdateInformation>();
                Exception error = null;
                try
                {
                    XmlDocument manifest = new XmlDocument();
                    using (WebClient client = createClient())
                    {
                        manifest.LoadXml(client.DownloadString(locationUri("updates.xml")));
                    }
                    Version installed = Version;
                    foreach (XmlElement element in manifest.SelectNodes("/updates/update"))
                    {
                        UpdateInformation info = UpdateInformation.FromXml(element);
                        if (info.Version > installed)
                        {
                            updates.Add(info);
                        }
                    }
                    // Newest first: the first entry is the default choice.
                    updates.Sort(delegate(UpdateInformation a, UpdateInformation b) { return b.Version.CompareTo(a.Version); });
                }
                catch (Exception ex)
                {
                    error = new UpdateException(ex.Message, ex);
                }
                operation.PostOperationCompleted(delegate { completeCheck(updates, error); }, null);
            });
            mCheckThread.IsBackground = true;
            mCheckThread.Start();
        }

        private void completeCheck(List<UpdateInformation> updates, Exception error)
        {
            mCheckThread = null;
            bool found = false;
            if (error == null && !mCheckCancelled && updates.Count > 0)
            {
                UpdateFoundEventArgs args = new UpdateFoundEventArgs(updates.AsReadOnly(), updates[0]);
                if (UpdateFound != null)
                {
                    UpdateFound(this, args);
                }
                if (args.SelectedUpdate != null)
                {
                    CurrentUpdate = args.SelectedUpdate;
                    mDownloadedFile = null;
                    found = true;
                }
            }
            if (CheckForUpdateCompleted != null)
            {
                CheckForUpdateCompleted(this, new CheckForUpdateCompletedEventArgs(found, error, mCheckCancelled));
            }
        }

        /// <summary>
        /// Downloads the current update's package into the temp folder, reporting progress.
        /// </summary>
        public void DownloadUpdateAsync()
        {
            if (CurrentUpdate == null)
            {
                throw new InvalidOperationException("No update has been found to download.");
            }
            if (IsBusy)
            {
                throw new InvalidOperationException("The update controller is busy.");
            }
            string folder = Path.Combine(Path.GetTempPath(), "Ralbevio.LannoRex.Update", ApplicationId.ToString("N"));
            Directory.CreateDirectory(folder);
            Uri source = locationUri(CurrentUpdate.FileLocation);
            string target = Path.Combine(folder, Path.GetFileName(source.LocalPath));

            mDownloadClient = createClient();
            mDownloadClient.DownloadProgressChanged += delegate(object sender, DownloadProgressChangedEventArgs e)
            {
                long total = e.TotalBytesToReceive > 0 ? e.TotalBytesToReceive : CurrentUpdate.FileSize;
                int percent = total > 0 ? (int)(e.BytesReceived * 100 / total) : e.ProgressPercentage;
                if (DownloadUpdateProgressChanged != null)
                {
                    DownloadUpdateProgressChanged(this, new DownloadUpdateProgressChangedEventArgs(percent, e.BytesReceived));
                }
            };
            mDownloadClient.DownloadFileCompleted += delegate(object sender, AsyncCompletedEventArgs e)
            {
                WebClient client = mDownloadClient;
                mDownloadClient = null;
                client.Dispose();
                mDownloadedFile = (e.Error == null && !e.Cancelled) ? target : null;
                if (DownloadUpdateCompleted != null)
                {
                    DownloadUpdateCompleted(this, e);
                }
            };
            mDownloadClient.DownloadFileAsync(source, target);
        }

        /// <summary>
        /// Cancels a running check or download; its completed event reports the cancellation.
        /// </summary>
        public void CancelAsync()
        {
            mCheckCancelled = true;
            if (mDownloadClient != null)
            {
                mDownloadClient.CancelAsync();
            }
        }

        /// <summary>
        /// Runs the downloaded package: asks the user first when told to, then raises
        /// UpdateStarting, which may abort; once the package has started the program ends.
        /// </summary>
        public void ApplyUpdate(ApplyUpdateOptions options)
        {
            if (mDownloadedFile == null || !File.Exists(mDownloadedFile))
            {
                throw new UpdateException("No downloaded update is ready to apply.");
            }
            if (options == ApplyUpdateOptions.PromptForPermission &&
                System.Windows.Forms.MessageBox.Show(
                    string.Format("Version {0} has been downloaded. Install it now? The program will close.", CurrentUpdate.Version),
                    "Update", System.Windows.Forms.MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }
            UpdateStartingEventArgs args = new UpdateStartingEventArgs();
            if (UpdateStarting != null)
            {
                UpdateStarting(this, args);
            }
            if (args.Response == UpdateStartingResponse.UserAborted)
            {
                return;
            }
            ProcessStartInfo start = new ProcessStartInfo(mDownloadedFile);
            start.UseShellExecute = true;
            if (ElevationType == UpdateElevationType.AutoElevate)
            {
                start.Verb = "runas";
            }
            try
            {
                Process.Start(start);
            }
            catch (Exception ex)
            {
                throw new UpdateException(ex.Message, ex);
            }
            try
            {
                Environment.Exit(0);
            }
            catch (System.Security.SecurityException ex)
            {
                throw new InstanceShutdownException(ex.Message);
            }
        }

        public void Dispose()
        {
            CancelAsync();
            if (mDownloadClient != null)
            {
                mDownloadClient.Dispose();
                mDownloadClient = null;
            }
        }
    }
}
