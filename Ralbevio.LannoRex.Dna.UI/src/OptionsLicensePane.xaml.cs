/*
 * Options page that shows the current license state and lets the user apply a new key. On
 * construction it shows either the commercial key or an evaluation message with the days left. It
 * also reveals the activation control when a commercial license is not yet activated. Applying a
 * key updates the same label and control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.UI.Controls;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal partial class OptionsLicensePane : UserControl, IApplicationOptionsPane
    {
        public OptionsLicensePane()
        {
            InitializeComponent();

            loadSettings();
        }

        /// <summary>
        /// The label shows the key only for a commercial license; any other license type shows the
        /// unlicensed format filled with the remaining evaluation days. The activation control
        /// starts collapsed in XAML and is made visible only here or after a key is applied.
        /// </summary>
        public void loadSettings()
        {
            if (LicenseUtility.LicenseType == LicenseType.Commercial)
            {
                lblCurrentLicenseKey.Text = LicenseUtility.LicenseKey;
            }
            else
            {
                lblCurrentLicenseKey.Text = String.Format(System.Globalization.CultureInfo.CurrentUICulture, Properties.Resources.Licensing_UnlicensedFormat, LicenseUtility.RemainingEvaluationDays);
            }
            if (LicenseUtility.LicenseType == LicenseType.Commercial && !ProductActivator.IsActivated)
            {
                ctlActivation.Visibility = Visibility.Visible;
            }
        }

        public void saveSettings()
        {
        }

        private void btnLicense_Click(object sender, RoutedEventArgs e)
        {
            // Saving previous License Key for Debugging
            Settings.Default.PreviousLicenseKey = LicenseUtility.LicenseKey;
            // The previous key is saved before the new key is tried, so it is kept in settings
            // even if the attempt fails.
            Settings.Default.Save();

            // The trimmed text is written back to the box, so the checks below and the displayed
            // text use the same value.
            txtNewLicenseKey.Text = txtNewLicenseKey.Text.Trim();

            // Any result other than Unlicensed counts as accepted, and the label then shows the
            // key that LicenseUtility now holds.
            if (LicenseUtility.TrySetLicenseKey(txtNewLicenseKey.Text) != LicenseType.Unlicensed)
            {
                lblCurrentLicenseKey.Text = LicenseUtility.LicenseKey;
                if (!ProductActivator.IsActivated)
                {
                    // The activation control is reset before it is shown, so it starts fresh for
                    // the new key.
                    ctlActivation.Reset();
                    ctlActivation.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // If entered string is not a valid license key, display alert - unless the user is trying to remove the current license (replace with an empty string).
                if (String.IsNullOrEmpty(txtNewLicenseKey.Text))
                {
                    lblCurrentLicenseKey.Text = "";
                }
                else
                {
                    // A non-empty key that was rejected shows the failure message in place of the
                    // current key.
                    lblCurrentLicenseKey.Text = Properties.Resources.Licensing_Unsuccessful;
                }
            }           
        }
    }
}
