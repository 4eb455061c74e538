/*
 * Hosts an editor pane for one requirement in a window whose size is restored from user settings
 * and saved back to them. The constructor restores the size, and OnClosed saves it and then
 * disposes the editor. OK only sets DialogResult, which closes the window and so reaches OnClosed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for RequirementPropertiesDialog.xaml
    /// </summary>
    partial class RequirementPropertiesDialog : Window
    {
        public RequirementPropertiesDialog()
        {
            WindowUtility.HideIcon(this);
            InitializeComponent();

            // A stored zero means no size was saved, so the XAML size is kept; a saved size is
            // raised to the minimum, e.g. 200 with MinWidth 400 gives 400.
            if (Settings.Default.RequirementDialog_Width != 0.0)
                this.Width = Math.Max(this.MinWidth, Settings.Default.RequirementDialog_Width);
            if (Settings.Default.RequirementDialog_Height != 0.0)
                this.Height = Math.Max(this.MinHeight, Settings.Default.RequirementDialog_Height);

        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public BindingFacade<Requirement> Requirement
        {
            get
            {
                return editor.CurrentRequirement;
            }

            set
            {
                editor.CurrentRequirement = value;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            Settings.Default.RequirementDialog_Width = this.Width;
            Settings.Default.RequirementDialog_Height = this.Height;

            base.OnClosed(e);
            // Disposed last, after the size is saved and the base close has run.
            editor.Dispose();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true; // dispose occurs in OnClosed
        }
    }
}
