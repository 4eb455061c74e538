/*
 * Hosts a ListSetupEditor in a modal window with one OK button. Level and LevelIndex are exposed
 * as dependency properties for callers to set before showing the dialog or read after it; the XAML
 * hands both to the editor, which edits the level in place. Disposing the dialog disposes the
 * hosted editor.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
    using System;
    using System.Windows;
    /// <summary>
    /// Interaction logic for ListSetupDialog.xaml
    /// </summary>
    internal partial class ListSetupDialog : System.Windows.Window, IDisposable
    {
         public static System.Windows.DependencyProperty LevelProperty = System.Windows.DependencyProperty.Register("Level", typeof(Ralbevio.LannoRex.Dna.ListLevelInfo), typeof(Ralbevio.LannoRex.Dna.UI.ListSetupDialog), new System.Windows.FrameworkPropertyMetadata(((System.Windows.PropertyChangedCallback)(null))));
        /// <summary>
        /// Registered with a default of -1, so LevelIndex reads -1 until a caller sets it.
        /// </summary>
        public static System.Windows.DependencyProperty LevelIndexProperty = System.Windows.DependencyProperty.Register("LevelIndex", typeof(int), typeof(Ralbevio.LannoRex.Dna.UI.ListSetupDialog), new System.Windows.FrameworkPropertyMetadata(-1));
        public ListSetupDialog()
        {
            WindowUtility.HideIcon(this);
            InitializeComponent();
        }
        
        
        public void Dispose()
        {
            this.Dispose(true);
        }
        
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose(bool) is only ever called with true here, and the editor is released
                // only on that path.
                this.editor.Dispose();
            }
        }
        
        public Ralbevio.LannoRex.Dna.ListLevelInfo Level
        {
            get
            {
                return ((Ralbevio.LannoRex.Dna.ListLevelInfo)(this.GetValue(ListSetupDialog.LevelProperty)));
            }
            set
            {
                this.SetValue(ListSetupDialog.LevelProperty, value);
            }
        }
        public int LevelIndex
        {
            get
            {
                return ((int)(this.GetValue(ListSetupDialog.LevelIndexProperty)));
            }
            set
            {
                this.SetValue(ListSetupDialog.LevelIndexProperty, value);
            }
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true. There is no cancel path, so closing through the title bar
            // returns false.
            DialogResult = true;
        }
    }
}
