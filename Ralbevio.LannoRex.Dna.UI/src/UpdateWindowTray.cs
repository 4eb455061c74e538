/*
 * The small always-on-top window opened from the update tray icon. It shows the version being
 * fetched, the updater's status, the download progress with its size and time left, and offers to
 * pause or resume the download, show the release notes, or install a downloaded update. The
 * Updater builds it once, calls UpdateUI whenever its figures change and disposes it on closing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class UpdateWindowTray : Window, IDisposable
    {
        private Updater mUpdater;
        private string mNewVersion;
        private TextBlock lblVersion = new TextBlock();
        private TextBlock lblStatus = new TextBlock();
        private ProgressBar prgDownload = new ProgressBar();
        private TextBlock lblProgress = new TextBlock();
        private Button btnPauseResume = new Button();
        private Button btnDetails = new Button();
        private Button btnApply = new Button();

        public UpdateWindowTray(Updater updater)
        {
            if (updater == null)
            {
                throw new ArgumentNullException("updater");
            }
            mUpdater = updater;

            WindowUtility.HideIcon(this);
            Title = Properties.Resources.Update_Notification_Downloading;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.Manual;

            prgDownload.Height = 16;
            prgDownload.Width = 300;
            prgDownload.Margin = new Thickness(0, 6, 0, 2);
            btnDetails.Content = "_Details";
            btnApply.Content = "_Install";
            btnPauseResume.Click += new RoutedEventHandler(btnPauseResume_Click);
            btnDetails.Click += delegate { mUpdater.ShowDetailedUI(); };
            btnApply.Click += delegate { mUpdater.ApplyUpdate(); };

            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            buttons.Margin = new Thickness(0, 8, 0, 0);
            foreach (Button button in new Button[] { btnPauseResume, btnDetails, btnApply })
            {
                button.MinWidth = 75;
                button.Margin = new Thickness(6, 0, 0, 0);
                buttons.Children.Add(button);
            }

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(10);
            lblVersion.FontWeight = FontWeights.Bold;
            panel.Children.Add(lblVersion);
            panel.Children.Add(lblStatus);
            panel.Children.Add(prgDownload);
            panel.Children.Add(lblProgress);
            panel.Children.Add(buttons);
            Content = panel;

            Loaded += delegate
            {
                // Placed in the bottom-right corner of the work area, above the tray.
                Left = SystemParameters.WorkArea.Right - ActualWidth - 8;
                Top = SystemParameters.WorkArea.Bottom - ActualHeight - 8;
            };
        }

        /// <summary>
        /// Version of the update being fetched, shown as the window's heading.
        /// </summary>
        public string NewVersion
        {
            get { return mNewVersion; }
            set
            {
                mNewVersion = value;
                lblVersion.Text = string.Format(CultureInfo.CurrentUICulture,
                    Properties.Resources.Update_UpdateSummaryTitleFormat, value);
            }
        }

        /// <summary>
        /// Redraws status, progress and buttons from the updater.
        /// </summary>
        public void UpdateUI()
        {
            UpdateStatus status = mUpdater.Status;
            bool downloading = status == UpdateStatus.Downloading;

            lblStatus.Text = mUpdater.StatusText;
            prgDownload.Value = status == UpdateStatus.ReadyToApply ? 100 : mUpdater.PercentComplete;
            lblProgress.Text = string.Format(CultureInfo.CurrentUICulture, "{0:N0} KB / {1:N0} KB",
                mUpdater.KBytesDownloaded, mUpdater.KBytesTotal);
            if (downloading)
            {
                lblProgress.Text += "    " + string.Format(CultureInfo.CurrentUICulture,
                    Properties.Resources.Update_RemainingDownloadTimeFormat, mUpdater.EstimatedTimeRemaining);
            }

            btnPauseResume.Content = downloading ? Properties.Resources.Update_Button_Pause
                : Properties.Resources.Update_Button_Resume;
            btnPauseResume.Visibility = downloading || status == UpdateStatus.DownloadPaused
                || status == UpdateStatus.UpdateAvailableForDownload ? Visibility.Visible : Visibility.Collapsed;
            btnApply.Visibility = status == UpdateStatus.ReadyToApply ? Visibility.Visible : Visibility.Collapsed;
            btnDetails.IsEnabled = mUpdater.CurrentUpdate != null;
        }

        private void btnPauseResume_Click(object sender, RoutedEventArgs e)
        {
            if (mUpdater.Status == UpdateStatus.Downloading)
            {
                mUpdater.CancelAsync(false);
            }
            else
            {
                mUpdater.StartDownload();
            }
            UpdateUI();
        }

        /// <summary>
        /// Drops the link to the updater; the window itself holds no other resources.
        /// </summary>
        public void Dispose()
        {
            mUpdater = null;
        }
    }
}
