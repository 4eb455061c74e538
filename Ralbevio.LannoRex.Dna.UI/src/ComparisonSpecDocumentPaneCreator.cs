/*
 * Opens a document pane that compares two specification sources. Each side is either a stored
 * snapshot, chosen by id, or the live project when its id is null. IsValidCore checks that both
 * sources can still be found. CreatePaneCore makes an empty DocumentViewerPane, and
 * InitializeNewPaneCore resolves the sources, builds a SpecDocumentGenerator and loads it.
 * MatchesCore treats creators with the same pair of ids as the same pane. The nested title
 * provider keeps the pane title in step with snapshot names and raises a close request when a
 * compared snapshot leaves the project.
 */
namespace Ralbevio.LannoRex.Dna.UI {
  using System;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;
  using System.Windows;

  class ComparisonSpecDocumentPaneCreator : ContentPaneCreator {
    /// <summary>
    /// Null means the live project is used for that side. The parameterless constructor leaves both
    /// ids null.
    /// </summary>
    private Int64? mBaselineSnapshotId;
    private Int64? mComparisonSnapshotId;

    public ComparisonSpecDocumentPaneCreator() {
    }

    public ComparisonSpecDocumentPaneCreator(Int64? baselineSnapshotId, Int64? comparisonSnapshotId) {
      mBaselineSnapshotId = baselineSnapshotId;
      mComparisonSnapshotId = comparisonSnapshotId;
    }

    public Int64? BaselineSnapshotId {
      get { return mBaselineSnapshotId; }
      set { mBaselineSnapshotId = value; }
    }

    public Int64? ComparisonSnapshotId {
      get { return mComparisonSnapshotId; }
      set { mComparisonSnapshotId = value; }
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
    protected override ContentPane CreatePaneCore(ApplicationContext context) {
      return new DocumentViewerPane();
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    protected override void InitializeNewPaneCore(ApplicationContext context, ContentPane pane) {
      DocumentViewerPane documentPane = (DocumentViewerPane)pane;

      // Each side is resolved on its own, so either side may be the project. A non-null id must
      // exist in the project's snapshots, which IsValidCore checks.
      ISpecificationSource baseline = getSpecSource(context, mBaselineSnapshotId);
      ISpecificationSource comparison = getSpecSource(context, mComparisonSnapshotId);
      SpecDocumentGenerator generator = new SpecDocumentGenerator(context.Storage, context.SpecOptions, context.DirectProjectSettings, new SpecComparisonOptions(context.SpecOptions), baseline, comparison);

      // The document key joins the baseline's IdPair text with the comparison's IdType and uses
      // the comparison's Id as its number. Only Snapshot sources reach the title provider; a
      // project side becomes null there. The last argument is true whenever either side is the
      // live project.
      documentPane.LoadDocument(
        generator,
        new IdPair("Comparison-" + baseline.IdPair.ToString() + comparison.IdType, comparison.Id), 
        null,
        new SpecTitleProvider(baseline as Snapshot, comparison as Snapshot),
        (!(baseline is Snapshot) || !(comparison is Snapshot))
      );
    }

    /// <summary>
    /// A reused pane is initialised again in full, so it gets a new generator and a new title
    /// provider for the same ids.
    /// </summary>
    protected override void InitializeMatchingPaneCore(ApplicationContext context, ContentPane pane) {
      InitializeNewPaneCore(context, pane);
    }

    /// <summary>
    /// Example: a null id gives context.Project itself, while an id of 42 gives the snapshot with
    /// that id.
    /// </summary>
    private static ISpecificationSource getSpecSource(ApplicationContext context, Int64? snapshotId) {
      if (snapshotId.HasValue) {
        return context.Project.Snapshots.GetById(snapshotId.Value);
      }
      return context.Project;
    }

    /// <summary>
    /// Two Int64? values are equal when both are null or both hold the same number, so a creator
    /// for project against project matches another one.
    /// </summary>
    protected override Boolean MatchesCore(ContentPaneCreator other) {
      ComparisonSpecDocumentPaneCreator otherCreator = (ComparisonSpecDocumentPaneCreator)other;
      return mBaselineSnapshotId == otherCreator.mBaselineSnapshotId && mComparisonSnapshotId == otherCreator.mComparisonSnapshotId;
    }

    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    protected override Boolean IsValidCore(ApplicationContext context) {
      return context.Project != null
        && (!mBaselineSnapshotId.HasValue || context.Project.Snapshots.ContainsId(mBaselineSnapshotId.Value))
        && (!mComparisonSnapshotId.HasValue || context.Project.Snapshots.ContainsId(mComparisonSnapshotId.Value));
    }

    /// <summary>
    /// Builds the pane title from the names of both sides and tracks them through weak events, so
    /// the snapshots and their collection do not keep this provider alive.
    /// </summary>
    private class SpecTitleProvider : DocumentInfoProvider, IWeakEventListener {
      private Snapshot mBaselineSnapshot;
      private Snapshot mComparisonSnapshot;

      public SpecTitleProvider(Snapshot baselineSnapshot, Snapshot comparisonSnapshot) {
        mBaselineSnapshot = baselineSnapshot;
        mComparisonSnapshot = comparisonSnapshot;

        // A null snapshot here means that side is the project, which has no name to track.
        if(mBaselineSnapshot != null) {
          PropertyChangedEventManager.AddListener(mBaselineSnapshot, this, "Name");
          CollectionChangedEventManager.AddListener(mBaselineSnapshot.Project.Snapshots, this);
        }
        if(mComparisonSnapshot != null) {
          PropertyChangedEventManager.AddListener(mComparisonSnapshot, this, "Name");
          CollectionChangedEventManager.AddListener(mComparisonSnapshot.Project.Snapshots, this);
        }

        // Sets the first title at once; after that, only events call resetTitle.
        resetTitle();
      }

      private void resetTitle() {
        Title = String.Format(
          CultureInfo.CurrentCulture,
          Properties.Resources.ComparisonSpec_TitleFormat,
          getSourceName(mBaselineSnapshot), 
              getSourceName(mComparisonSnapshot));
      }

      /// <summary>
      /// A Name change only rebuilds the title. Any change to a snapshot collection checks whether
      /// either compared snapshot is gone, and if so raises CloseRequested without touching the
      /// title. Returning false for any other manager reports the event as not handled.
      /// </summary>
      public Boolean ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {

        if(managerType == typeof(PropertyChangedEventManager)) {
          resetTitle();
          return true;
        }
        else if(managerType == typeof(CollectionChangedEventManager)) {
          if((mBaselineSnapshot != null && !mBaselineSnapshot.Project.Snapshots.ContainsId(mBaselineSnapshot.Id))
            || (mComparisonSnapshot != null && !mComparisonSnapshot.Project.Snapshots.ContainsId(mComparisonSnapshot.Id))) {
            OnCloseRequested(EventArgs.Empty);
          }
          return true;
        }

        return false;
      }

      /// <summary>
      /// Prefers the snapshot's name. Without a name it falls back to the creation time, shown in
      /// local time with the current culture's general short pattern. The fixed text stands for the
      /// project side.
      /// </summary>
      private static object getSourceName(Snapshot source) {
        if(source != null) {
          if(!String.IsNullOrEmpty(source.Name)) {
            return source.Name;
          }
          return source.CreationDate.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
        }
        return "Current Project";
      }
    }
  }
}
