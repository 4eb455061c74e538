/*
 * Describes a requirement report that opens in a new document viewer pane. The creator keeps its
 * own arrays of columns and items. When asked for a pane, it creates a DocumentViewerPane and
 * loads a RequirementReportGenerator built from the context's project, storage and settings
 * together with those arrays. Each report gets a fresh number from a shared counter and never
 * matches an existing pane, so every request opens a separate report, and one can be created only
 * while a project is open.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.Docking;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

#endregion

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class RequirementReportPaneCreator : ContentPaneCreator
    {
        #region Initialization

        /// <summary>
        /// This constructor leaves both arrays null; only the property setters turn null into an
        /// empty array.
        /// </summary>
        public RequirementReportPaneCreator()
        {
        }

        public RequirementReportPaneCreator(IEnumerable<RequirementReportColumn> reportColumns, 
                IEnumerable<RequirementReportItem> reportItems)
        {
            // The sequences are copied into new arrays, so later changes to the caller's
            // collections do not reach the report.
            mColumns = new List<RequirementReportColumn>(reportColumns).ToArray();
            mItems = new List<RequirementReportItem>(reportItems).ToArray();
        }

        #endregion


        #region Properties

        public RequirementReportColumn[] Columns
        {
            get { return mColumns; }
            set { mColumns = value ?? new RequirementReportColumn[0]; }
        }

        public RequirementReportItem[] Items
        {
            get { return mItems; }
            set { mItems = value ?? new RequirementReportItem[0]; }
        }

        #endregion


        #region Overrides

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        protected override ContentPane CreatePaneCore(ApplicationContext context)
        {
            return new DocumentViewerPane();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void InitializeNewPaneCore(ApplicationContext context, ContentPane pane)
        {
            var documentViewerPane = (DocumentViewerPane)pane;
            documentViewerPane.LoadDocument(
                new RequirementReportGenerator(context.Project, 
                                               context.Storage, 
                                               context.DirectProjectSettings, 
                                               context.SpecOptions, 
                                               null, 
                                               mColumns, 
                                               mItems, 
                                               null),
                new IdPair("Requirement Report", getNextId()), 
                context.Project, 
                new ReportTitleProvider(),
                false);
        }

        private static long getNextId()
        {
            // The shared counter is incremented atomically, so concurrent callers get distinct
            // values: 1 for the first report, 2 for the next, and so on.
            return System.Threading.Interlocked.Increment(ref mReportId);
        }

        protected override bool MatchesCore(ContentPaneCreator other)
        {
            return false; // Allow as many requirement reports as the user wants.
        }

        /// <summary>
        /// A report requires an open project; the context itself is dereferenced without a null
        /// check.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override bool IsValidCore(ApplicationContext context)
        {
            return context.Project != null;
        }

        #endregion
        
        #region Private Classes
        /// <summary>
        /// Gives every report pane the same fixed title; only the number in its IdPair differs.
        /// </summary>
        private class ReportTitleProvider : DocumentInfoProvider
        {
            public ReportTitleProvider()
            {
                Title = "Requirement Report";
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Shared by all creators and starts at zero, so the first report is numbered 1.
        /// </summary>
        private static long mReportId;

        private RequirementReportColumn[] mColumns;
        private RequirementReportItem[] mItems;
        #endregion
    }
}
