/*
 * Shows six project-level specification settings as checkboxes and writes them back when OK is
 * pressed. The constructor copies each value from the context's DirectProjectSettings into its
 * checkbox. The OK handler assigns every value back while listening to PropertyChanged on the
 * same DirectProjectSettings, and calls ForceDirty only if at least one event fired. Pressing OK
 * with nothing altered therefore leaves the project unmarked, and closing the dialog any other way
 * writes nothing back.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Ralbevio.LannoRex.Dna;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for SpecOptionsDialog.xaml
    /// </summary>
    internal partial class SpecOptionsDialog
    {
        #region Fields

        private ApplicationContext mContext = null;
        
        #endregion //Fields

        #region Constructors
        public SpecOptionsDialog(ApplicationContext context)
        {
            // The context is checked before InitializeComponent, so a null context fails before
            // any UI is built.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            WindowUtility.HideIcon(this);
            this.InitializeComponent();

            mContext = context;

            chkPageBreaks.IsChecked = mContext.DirectProjectSettings.IncludeSectionPageBreaks;
            chkRelatedSectionLinks.IsChecked = mContext.DirectProjectSettings.IncludeRelatedSectionLinks;
            chkDefinedRequirements.IsChecked = mContext.DirectProjectSettings.IncludeDefinedRequirementLists;

            chkStructuredNumbering.IsChecked = mContext.DirectProjectSettings.InsertStructuredNumbering;
            chkEnableTitlePage.IsChecked = mContext.DirectProjectSettings.TreatFirstSectionAsTitlePage;

            chkCreateSnapshotWhenSharing.IsChecked = mContext.DirectProjectSettings.SaveSnapshotWhenSharing;
        }
        #endregion //Constructors

        #region Private Methods

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Try to detect if something has changed by listening to the PropertyChanged
            // event while the settings are written back. Only when a change happens
            // the context is marked as dirty.

            bool hasChange = false;
            // The lambda captures the local hasChange, so any PropertyChanged raised during the
            // assignments below sets it.
            PropertyChangedEventHandler handler = (s, args) => { hasChange = true; };
            try
            {
                mContext.DirectProjectSettings.PropertyChanged += handler;

                // IsChecked is a nullable bool; comparing with true maps both false and the
                // indeterminate null to false.
                mContext.DirectProjectSettings.IncludeSectionPageBreaks = chkPageBreaks.IsChecked == true;
                mContext.DirectProjectSettings.IncludeRelatedSectionLinks = chkRelatedSectionLinks.IsChecked == true;
                mContext.DirectProjectSettings.IncludeDefinedRequirementLists = chkDefinedRequirements.IsChecked == true;

                mContext.DirectProjectSettings.InsertStructuredNumbering = chkStructuredNumbering.IsChecked == true;
                mContext.DirectProjectSettings.TreatFirstSectionAsTitlePage = chkEnableTitlePage.IsChecked == true;

                mContext.DirectProjectSettings.SaveSnapshotWhenSharing = chkCreateSnapshotWhenSharing.IsChecked == true;
            }
            finally
            {
                // Unsubscribing in finally removes the handler even if a setter throws, so later,
                // unrelated changes to DirectProjectSettings cannot reach this handler.
                mContext.DirectProjectSettings.PropertyChanged -= handler;
            }

            if (hasChange)
            {
                mContext.ForceDirty();
            }

            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }
        #endregion //Private Methods
    }
}
