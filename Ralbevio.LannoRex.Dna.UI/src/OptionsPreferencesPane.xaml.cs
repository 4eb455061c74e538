/*
 * The Preferences page of the Options window. It shows the behaviour settings (automatic saving
 * and its interval, the undo history length, the number of recent projects, opening the last
 * project and the Welcome window at start-up) and writes them back in saveSettings, which the
 * window calls on OK. A number that does not parse keeps the stored value.
 */
using System.Globalization;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI {
	internal partial class OptionsPreferencesPane : UserControl, IApplicationOptionsPane {
		public OptionsPreferencesPane() {
			InitializeComponent();

			Settings settings = Settings.Default;
			chkEnableAutoSave.IsChecked = settings.Behavior_EnableAutoSave;
			txtAutoSaveInterval.Text = settings.Behavior_AutoSaveInterval.ToString(CultureInfo.CurrentCulture);
			txtMaxUndoOperations.Text = settings.Behavior_MaxUndoOperations.ToString(CultureInfo.CurrentCulture);
			txtMaxRecentDocuments.Text = settings.MainWindow_MaxRecentDocuments.ToString(CultureInfo.CurrentCulture);
			chkOpenLastProject.IsChecked = settings.Behavior_OpenLastProjectOnStartup;
			chkShowWelcome.IsChecked = settings.ShowWelcomeOnStartup;
		}

		public void saveSettings() {
			Settings settings = Settings.Default;
			settings.Behavior_EnableAutoSave = chkEnableAutoSave.IsChecked == true;
			settings.Behavior_AutoSaveInterval = readNumber(txtAutoSaveInterval, settings.Behavior_AutoSaveInterval);
			settings.Behavior_MaxUndoOperations = readNumber(txtMaxUndoOperations, settings.Behavior_MaxUndoOperations);
			settings.MainWindow_MaxRecentDocuments = readNumber(txtMaxRecentDocuments, settings.MainWindow_MaxRecentDocuments);
			settings.Behavior_OpenLastProjectOnStartup = chkOpenLastProject.IsChecked == true;
			settings.ShowWelcomeOnStartup = chkShowWelcome.IsChecked == true;
			settings.Save();
		}

		private static int readNumber(TextBox box, int storedValue) {
			int value;
			return (int.TryParse(box.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value) && value > 0) ? value : storedValue;
		}
	}
}
