/*
 * Shows an update's version and release notes in a small window. The notes, or a fallback text
 * when the update has none, are written to an HTML file that the frame loads; when the window
 * closes that file is deleted. Closing is done by the button, which, being the cancel button, also
 * responds to Escape.
 */
using System;
using System.IO;
using System.Windows;
using WinForms = System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
    public partial class UpdateWindowDetails : Window
    {
        #region Constructor

        /// <summary>
        /// Throws ArgumentNullException when no update information is given.
        /// </summary>
        public UpdateWindowDetails(Update.Controller.UpdateInformation info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The icon is hidden before the XAML content is loaded.
            WindowUtility.HideIcon(this);

            InitializeComponent();
            lblVersion.Content = string.Format(System.Globalization.CultureInfo.CurrentUICulture,
                Properties.Resources.Update_UpdateSummaryTitleFormat, info.Version);

            if (string.IsNullOrEmpty(info.HistoricalSummary))
            {
                // WriteContentToHtmlFile.Write returns the path of the written file, which the
                // frame loads as its source.
                frmSummaryText.Source = new Uri(WriteContentToHtmlFile.Write(Properties.Resources.Update_NoUpdateSummary));
            }
            else
            {
                frmSummaryText.Source = new Uri(WriteContentToHtmlFile.Write(info.HistoricalSummary));
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Removes the temporary HTML file through the frame's source path; an IOException while
        /// deleting is ignored so closing is never blocked.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (frmSummaryText.Source != null &&
                File.Exists(frmSummaryText.Source.OriginalString))
            {
                try
                {
                    File.Delete(frmSummaryText.Source.OriginalString);
                }
                catch (IOException)
                {
                    //swallow, just trying to clean up
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
