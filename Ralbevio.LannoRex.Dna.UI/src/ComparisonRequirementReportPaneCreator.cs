/*
 * Opens a requirement comparison report for a fixed set of columns and items against one baseline
 * snapshot. InitializeNewPaneCore looks up the snapshot by its stored id, builds a
 * RequirementReportGenerator and loads it into a DocumentViewerPane under a fresh numeric key.
 * Because MatchesCore never matches, each request gets its own pane. The title provider tracks
 * only the baseline's name.
 */
namespace Ralbevio.LannoRex.Dna.UI {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;

  class ComparisonRequirementReportPaneCreator : ContentPaneCreator {
    /// <summary>
    /// Shared by all instances. getNextId raises it atomically, so keys start at 1 and never repeat
    /// within a run, even across threads.
    /// </summary>
    private static Int64 mReportId = 0;

    private RequirementReportColumn[] mColumns;
    private RequirementReportItem[] mItems;
    private Int64 mBaselineSnapshotId;

    public ComparisonRequirementReportPaneCreator() {
    }

    /// <summary>
    /// Copies both sequences into new arrays, so later changes to the caller's collections do not
    /// reach the report. A null sequence makes the List constructor throw ArgumentNullException.
    /// </summary>
    public ComparisonRequirementReportPaneCreator(IEnumerable<RequirementReportColumn> reportColumns, IEnumerable<RequirementReportItem> reportItems, Int64 baselineSnapshotId) {
      mColumns = new List<RequirementReportColumn>(reportColumns).ToArray();
      mItems = new List<RequirementReportItem>(reportItems).ToArray();
      mBaselineSnapshotId = baselineSnapshotId;
    }

    public RequirementReportColumn[] Columns {
      get { return mColumns; }
      // A null value is stored as an empty array.
      set { mColumns = value ?? new RequirementReportColumn[0]; }
    }

    public RequirementReportItem[] Items {
      get { return mItems; }
      set { mItems = value ?? new RequirementReportItem[0]; }
    }

    public Int64 BaselineSnapshotId {
      get { return mBaselineSnapshotId; }
      set { mBaselineSnapshotId = value; }
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
    protected override ContentPane CreatePaneCore(ApplicationContext context) {
      return new DocumentViewerPane();
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    protected override void InitializeNewPaneCore(ApplicationContext context, ContentPane pane) {
      DocumentViewerPane documentPane = (DocumentViewerPane)pane;

      // IsValidCore requires this id to be among the project's snapshots.
      Snapshot baselineSnapshot = context.Project.Snapshots.GetById(mBaselineSnapshotId);
      RequirementReportGenerator generator = new RequirementReportGenerator(
        context.Project, context.Storage, context.DirectProjectSettings, context.SpecOptions, 
        new RequirementComparisonOptions(context.SpecOptions), mColumns, mItems, baselineSnapshot
      );

      documentPane.LoadDocument(
        generator,
        new IdPair("Comparison Requirement Report", getNextId()),
        null,
        new ReportTitleProvider(baselineSnapshot),
        false // Always regenerate
      );
    }

    private static long getNextId() {
      return System.Threading.Interlocked.Increment(ref mReportId);
    }

    /// <summary>
    /// Every call returns false, so no two report panes are ever treated as the same.
    /// </summary>
    protected override bool MatchesCore(ContentPaneCreator other) {
      return false; // There's no actual content
    }

    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    protected override bool IsValidCore(ApplicationContext context) {
      // The creator is invalid when no project is open or when the baseline snapshot has been
      // removed.
      return context.Project != null && context.Project.Snapshots.ContainsId(mBaselineSnapshotId);
    }

    /// <summary>
    /// Listens only to the baseline's Name. Unlike the spec comparison title provider, it never
    /// raises CloseRequested when the snapshot is deleted.
    /// </summary>
    private class ReportTitleProvider : DocumentInfoProvider, IWeakEventListener {
      private Snapshot mBaselineSnapshot;

      public ReportTitleProvider(Snapshot baselineSnapshot) {
        mBaselineSnapshot = baselineSnapshot;

        if(mBaselineSnapshot != null) {
          PropertyChangedEventManager.AddListener(mBaselineSnapshot, this, "Name");
        }

        resetTitle();
      }

      private void resetTitle() {
        Title = String.Format(
          System.Globalization.CultureInfo.CurrentCulture,
          Properties.Resources.RequirementComparisonTitle_Format,
          getSourceName(mBaselineSnapshot)
        );
      }

      public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
        if(managerType == typeof(PropertyChangedEventManager)) {
          resetTitle();
          return true;
        }
        return false;
      }

      /// <summary>
      /// Uses the name first, then the creation time in local time with the current culture's
      /// general short pattern. "(unknown)" appears only when the snapshot is null.
      /// </summary>
      private static object getSourceName(Snapshot source) {
        if(source != null) {
          if(!String.IsNullOrEmpty(source.Name)) {
            return source.Name;
          }
          return source.CreationDate.ToLocalTime().ToString("g", System.Globalization.CultureInfo.CurrentCulture);
        }
        return "(unknown)";
      }
    }
  }
}
