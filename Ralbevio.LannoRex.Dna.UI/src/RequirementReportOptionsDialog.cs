/*
 * Loads the two report settings from the project settings into checkboxes and, on OK, writes both
 * back. It marks the project dirty only if DirectProjectSettings raised PropertyChanged while the
 * two values were being assigned.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
    partial class RequirementReportOptionsDialog
    {
        private ApplicationContext mContext;

        public RequirementReportOptionsDialog(ApplicationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            WindowUtility.HideIcon(this);
            this.InitializeComponent();

            mContext = context;
            this.chkTitlePage.IsChecked = mContext.DirectProjectSettings.IncludeRequirementTitlePage;
            this.chkDescription.IsChecked = mContext.DirectProjectSettings.AlwaysShowRequirementDescriptions;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            bool hasChange = false;
            // The lambda captures the local flag, so any PropertyChanged that DirectProjectSettings
            // raises during the two assignments below sets it to true.
            PropertyChangedEventHandler changedHandler = (s, args) => hasChange = true;
            try
            {
                mContext.DirectProjectSettings.PropertyChanged += changedHandler;
                // GetValueOrDefault turns an unchecked or indeterminate (null) checkbox into
                // false.
                mContext.DirectProjectSettings.IncludeRequirementTitlePage = this.chkTitlePage.IsChecked.GetValueOrDefault();
                mContext.DirectProjectSettings.AlwaysShowRequirementDescriptions = this.chkDescription.IsChecked.GetValueOrDefault();
            }
            finally
            {
                // Detaching in finally means the handler never stays attached to
                // DirectProjectSettings, even if a setter throws.
                mContext.DirectProjectSettings.PropertyChanged -= changedHandler;
            }

            if (hasChange)
            {
                mContext.ForceDirty();
            }

            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }
    }
}
