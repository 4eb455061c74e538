/*
 * Options pane with an empty layout that implements the options-pane contract with load and save
 * calls that do nothing, so showing or confirming the options changes nothing here.
 */
namespace Ralbevio.LannoRex.Dna.UI {
    partial class OptionsResourcesPane : IApplicationOptionsPane {
        public OptionsResourcesPane() {
            InitializeComponent();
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
    }
}
