/*
 * Shows the licence key, order number and running application version, and starts the logo
 * animation once the pane loads. It has no editable settings, so the options-pane load and save
 * calls do nothing.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI {
    partial class OptionsAboutPane : IApplicationOptionsPane {
        public OptionsAboutPane() {
            InitializeComponent();

            lblLicenseKey.Text = LicenseUtility.LicenseKey;
            lblOrderNumber.Text = LicenseUtility.OrderNumber;
            // The version comes from the updater's version value, formatted with its default
            // ToString.
            lblVersionNumber.Text = Updater.GetUpdater().Version.ToString();
        }

        #region IApplicationOptionsPane Members

        /// <summary>
        /// Performs no action because no settings are configurable in this pane.
        /// </summary>
        public void loadSettings() {
            // No-op
        }

        /// <summary>
        /// Performs no action because no settings are configurable in this pane.
        /// </summary>
        public void saveSettings() {
            // No-op
        }

        #endregion

        /// <summary>
        /// Runs on Loaded rather than in the constructor, so the animation starts only when the
        /// pane is actually placed in a live visual tree.
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e) {
            logo.Animate();
        }
    }
}
