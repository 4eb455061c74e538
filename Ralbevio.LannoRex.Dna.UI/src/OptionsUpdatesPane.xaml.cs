/*
 * Shows the updater's status and lets the user start a download or apply a ready update. On
 * construction it loads the check-on-startup flag and starts a background check when the updater
 * is idle, has no update, has an error, or has an update waiting. It then draws the UI, and while
 * the pane is loaded it redraws on every StatusChanged. updateUI hides every optional part and
 * then reveals what the current status needs. showDetailsPane writes the update summary to a
 * temporary HTML file, which Unloaded deletes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
   public partial class OptionsUpdatesPane : UserControl, IApplicationOptionsPane
   {
      private Updater mUpdater;

      public OptionsUpdatesPane()
      {
         InitializeComponent();

         loadSettings();

         mUpdater = Updater.GetUpdater();

         // if this is the first time they've gone to the updaters settings pane, and
         // nothing is going on with the Updater, kick off a check.  If something 
         // is going on, the Updater UI should pop up automatically...
         if (mUpdater.Status == UpdateStatus.Idle 
            || mUpdater.Status == UpdateStatus.UpdateAvailableForDownload
            || mUpdater.Status == UpdateStatus.Error
            || mUpdater.Status == UpdateStatus.NoUpdate)
         {
            mUpdater.InitiateBackgroundCheck(false);
         }

         // First draw happens before Loaded; the Loaded handler draws again and subscribes to
         // status changes.
         updateUI();
      }

      void mUpdater_StatusChanged(object sender, EventArgs e)
      {
         updateUI();
      }

      private void updateUI()
      {
         lblStatus.Text = mUpdater.StatusText;

         // Optional parts start hidden, so each status case only turns on what it needs. lblError
         // is reset here as well.
         detailsPane.Visibility = Visibility.Hidden;
         btnDownload.Visibility = Visibility.Hidden;
         btnApplyUpdate.Visibility = Visibility.Hidden;
         lblError.Visibility = Visibility.Hidden;

         lblCurrentVersion.Text = mUpdater.Version.ToString();

         switch (mUpdater.Status)
         {
            case UpdateStatus.Checking:
            case UpdateStatus.Idle:
            case UpdateStatus.NoUpdate:
               detailsPane.Visibility = Visibility.Hidden;
               break;
            case UpdateStatus.Downloading:
               mUpdater.ShowTrayUI();
               showDetailsPane();
               break;
            case UpdateStatus.UpdateAvailableForDownload:
            case UpdateStatus.DownloadPaused:
               btnDownload.Visibility = Visibility.Visible;
               showDetailsPane();
               break;

            case UpdateStatus.ReadyToApply:
               btnApplyUpdate.Visibility = Visibility.Visible;
               showDetailsPane();
               break;

            // Shows the updater's error message; the details pane stays hidden.
            case UpdateStatus.Error:
               lblError.Visibility = Visibility.Visible;
               lblError.Text = mUpdater.Error.Message;
               break;
         }
      }

      private void showDetailsPane()
      {
         lblCurrentVersion.Text = mUpdater.Version.ToString();

         // only show the new stuff if there is an update...
         if (mUpdater.CurrentUpdate != null)
         {
            detailsPane.Visibility = Visibility.Visible;
            lblAvailableVersion.Text = mUpdater.CurrentUpdate.Version.ToString();
            lblPublishDate.Text = mUpdater.CurrentUpdate.PostedDate.ToShortDateString();

         }
         // Remove the summary file written by an earlier draw before writing a new one.
         deleteSummaryFile();
         if (mUpdater.CurrentUpdate == null || string.IsNullOrEmpty(mUpdater.CurrentUpdate.HistoricalSummary))
         {
            // Write returns a path that is loaded into frmSummaryText; Unloaded later deletes the
            // file through Source.LocalPath.
            frmSummaryText.Source = new Uri(WriteContentToHtmlFile.Write(Properties.Resources.Update_NoUpdateSummary));
         }
         else
         {
            frmSummaryText.Source = new Uri(WriteContentToHtmlFile.Write(mUpdater.CurrentUpdate.HistoricalSummary));
         }
         frmSummaryText.Visibility = Visibility.Visible;
      }


      public void loadSettings()
      {
         chkCheckOnStartup.IsChecked = Settings.Default.Updater_CheckOnStartup;
      }

      public void saveSettings()
      {
         // IsChecked is a nullable bool; Value requires it to be non-null.
         Settings.Default.Updater_CheckOnStartup = chkCheckOnStartup.IsChecked.Value;
      }

      private void btnDownload_Click(object sender, RoutedEventArgs e)
      {
         if (mUpdater != null)
         {
            mUpdater.StartDownload();
         }
      }

      /// <summary>
      /// Subscribing here and unsubscribing in Unloaded means the shared updater holds no handler
      /// while the pane is off screen. OptionsWindow reuses panes, so this pair can run many times.
      /// </summary>
      private void UserControl_Loaded(object sender, RoutedEventArgs e)
      {
         updateUI();

         if (mUpdater != null)
            mUpdater.StatusChanged += new EventHandler(mUpdater_StatusChanged);
      }
      private void UserControl_Unloaded(object sender, RoutedEventArgs e)
      {
         if (mUpdater != null)
            mUpdater.StatusChanged -= new EventHandler(mUpdater_StatusChanged);


         // Delete the temp html file
         deleteSummaryFile();
      }

      /// <summary>
      /// Removes the summary file written by showDetailsPane.
      /// </summary>
      private void deleteSummaryFile()
      {
         if (frmSummaryText.Source != null && 
            System.IO.File.Exists(frmSummaryText.Source.LocalPath))
         {
            System.IO.File.Delete(frmSummaryText.Source.LocalPath);
         }
      }

      private void btnApplyUpdate_Click(object sender, RoutedEventArgs e)
      {
         if (mUpdater != null)
         {
            mUpdater.ApplyUpdate();
         }
      }
   }
}
