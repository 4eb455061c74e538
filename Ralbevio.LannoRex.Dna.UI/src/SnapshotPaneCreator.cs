/*
 * Links a snapshot, by its identifier, to the pane that edits it. The pane manager creates a blank
 * SnapshotPane through CreatePaneCore and then fills it in InitializeNewPaneCore by looking the
 * identifier up in the context's project. MatchesCore compares identifiers, so two creators for
 * the same snapshot count as the same pane. IsValidCore reports false once there is no project or
 * the snapshot is gone, so a pane that cannot be filled is refused.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Provides support for creating panes that display snapshot content.
	/// </summary>
	internal class SnapshotPaneCreator : ContentPaneCreator
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SnapshotPaneCreator"/> class.
		/// </summary>
		public SnapshotPaneCreator()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SnapshotPaneCreator"/> class.
		/// </summary>
		/// <param name="snapshotId">The identifier of the snapshot to edit within the pane.</param>
		public SnapshotPaneCreator(long snapshotId)
		{
			// The pane itself is not built here; only the identifier is kept until the manager
			// asks for a pane.
			mSnapshotId = snapshotId;
		}

		/// <summary>
		/// Gets or sets the identifier of the snapshot to edit within the pane.
		/// </summary>
		public long SnapshotId
		{
			get { return mSnapshotId; }
			set { mSnapshotId = value; }
		}

		/// <summary>
		/// Creates the pane to present by the creator.
		/// </summary>
		/// <param name="context">The context in which the pane will live.</param>
		/// <returns>The new pane that was created.</returns>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		protected override ContentPane CreatePaneCore(ApplicationContext context)
		{
			// The pane starts with no snapshot; InitializeNewPaneCore supplies it once the pane
			// exists.
			return new SnapshotPane();
		}

		/// <summary>
		/// Initialize a newly-created pane.
		/// </summary>
		/// <param name="context">The context in which the pane will live.</param>
		/// <param name="pane">The pane to initialize.</param>
		/// <remarks>This method is called after <see cref="CreatePane"/> is called.</remarks>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override void InitializeNewPaneCore(ApplicationContext context, ContentPane pane)
		{
			// The cast assumes CreatePaneCore made this pane, since that method always returns a
			// SnapshotPane.
			SnapshotPane snapshotPane = (SnapshotPane)pane;
			// Only the stored identifier reaches the pane, so whatever the project holds under
			// that identifier at this moment is what gets edited.
			snapshotPane.Snapshot = context.Project.Snapshots.GetById(mSnapshotId);
		}

		/// <summary>
		/// Returns a value indicating if this pane, and the state of this pane, matches another.
		/// </summary>
		/// <param name="other">The creator to check.</param>
		/// <returns>A value indicating if the this pane, and the state of this pane, matches another.</returns>
		protected override bool MatchesCore(ContentPaneCreator other)
		{
			// The cast assumes the other creator is also a SnapshotPaneCreator; identifiers 7 and
			// 7 match, while 7 and 8 give two separate panes.
			return mSnapshotId == ((SnapshotPaneCreator)other).mSnapshotId;
		}

		/// <summary>
		/// Returns a value indicating if this creator instance represents a valid state.
		/// </summary>
		/// <param name="context">The context in which the pane will live.</param>
		/// <returns>
		/// <c>true</c> if valid; otherwise, <c>false</c>.
		/// </returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override bool IsValidCore(ApplicationContext context)
		{
			// The project is checked first, so a context with no open project gives false instead
			// of touching Snapshots.
			return context.Project != null && context.Project.Snapshots.ContainsId(mSnapshotId);
		}

		/// <summary>
		/// Stays 0 when the parameterless constructor is used and SnapshotId is never set.
		/// </summary>
		private long mSnapshotId;
	}
}
