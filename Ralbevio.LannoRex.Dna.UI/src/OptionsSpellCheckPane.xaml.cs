/*
 * Edits spell-check settings on a copy: loading binds a copy of the current settings and fills
 * both editors from the live settings, and saving writes both editors into the copy before
 * applying it back. Nothing reaches the live settings until saveSettings runs.
 */
namespace Ralbevio.LannoRex.Dna.UI {
    public partial class OptionsSpellCheckPane : IApplicationOptionsPane {
        public OptionsSpellCheckPane() {
            InitializeComponent();
            loadSettings();
        }

        #region IApplicationOptionsPane Members

        public void loadSettings() {
            DataContext = SpellCheckHelper.CurrentSettings.CreateCopy();
            customDictionaryEditor.LoadFrom(SpellCheckHelper.CurrentSettings);
            autoCorrectTableEditor.LoadFrom(SpellCheckHelper.CurrentSettings);
        }

        public void saveSettings() {
            var settings = (SpellCheckSettings)DataContext;
            autoCorrectTableEditor.SaveTo(settings);
            customDictionaryEditor.SaveTo(settings);
            SpellCheckHelper.CurrentSettings.ApplyCopy(settings);
        }

        #endregion
    }
}
