/*
 * Builds the document viewer pane for a specification, showing either the live project or one
 * saved snapshot chosen by id. IsValidCore checks that the source still exists, and MatchesCore
 * tells whether another creator targets the same source. CreatePaneCore returns an empty viewer,
 * and InitializeNewPaneCore loads it. The nested SpecTitleProvider keeps the title in step with
 * the snapshot's name and asks for the pane to close when the snapshot leaves the project.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	class SpecDocumentPaneCreator : ContentPaneCreator
	{
		/// <summary>
		/// Null means the live project; a value is a snapshot id.
		/// </summary>
		long? mSnapshotId;
		
		public SpecDocumentPaneCreator()
		{
		}
		
		public SpecDocumentPaneCreator(long? snapshotId)
		{
			mSnapshotId = snapshotId;
		}
		
		public long? SnapshotId
		{
			get { return mSnapshotId; }
			set { mSnapshotId = value; }
		}
		
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		protected override ContentPane CreatePaneCore(ApplicationContext context)
		{
			return new DocumentViewerPane();
		}
		
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
		protected override void InitializeNewPaneCore(ApplicationContext context, ContentPane pane)
		{
			DocumentViewerPane documentViewerPane = (DocumentViewerPane)pane;
			
			// Falls back to the live project when no id is set or the lookup yields no snapshot.
			Snapshot snapshot;
			if (mSnapshotId.HasValue)
				context.Project.Snapshots.TryGetById(mSnapshotId.Value, out snapshot);
			else
				snapshot = null;
			
			ISpecificationSource specSource;
			if (snapshot != null)
				specSource = snapshot;
			else
				specSource = context.Project;
			
			// The id pair uses 0 for the live project, and the last argument is true only when no
			// snapshot is shown.
			documentViewerPane.LoadDocument(
				new SpecDocumentGenerator(context.Storage, context.SpecOptions, context.DirectProjectSettings,
				                          specSource),
				new IdPair("Spec", (mSnapshotId.HasValue) ? mSnapshotId.Value : 0),
				(snapshot != null) ? (ISpecificationSource)snapshot : (ISpecificationSource)context.Project,
				new SpecTitleProvider(snapshot),
				snapshot == null);
		}
		
		protected override bool MatchesCore(ContentPaneCreator other)
		{
			long? id = mSnapshotId;
			long? otherId = ((SpecDocumentPaneCreator)other).mSnapshotId;
			// Equal only when both ids are absent or both hold the same value. For example, null
			// against 0 gives 0 == 0 by GetValueOrDefault, but HasValue differs, so the result is
			// false.
			return id.GetValueOrDefault() == otherId.GetValueOrDefault() && id.HasValue == otherId.HasValue;
		}
		
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
		protected override bool IsValidCore(ApplicationContext context)
		{
			// Invalid without a project, or when the snapshot id is no longer among the project's
			// snapshots.
			return (context.Project != null) && (!mSnapshotId.HasValue || context.Project.Snapshots.ContainsId(mSnapshotId.Value));
		}
		
		class SpecTitleProvider : DocumentInfoProvider, IWeakEventListener
		{
			Snapshot mSnapshot;
			
			/// <summary>
			/// Subscribes only when a snapshot is given: Name changes retitle the pane, and changes
			/// to the project's snapshot collection check for removal. The weak event managers do
			/// not let the snapshot keep this provider alive.
			/// </summary>
			public SpecTitleProvider(Snapshot snapshot)
			{
				mSnapshot = snapshot;
				if (mSnapshot != null)
				{
					PropertyChangedEventManager.AddListener(mSnapshot, this, "Name");
					CollectionChangedEventManager.AddListener(mSnapshot.Project.Snapshots, this);
				}
				resetTitle();
			}
			
			void resetTitle()
			{
				if (mSnapshot != null)
				{
					string name = mSnapshot.Name;
					// An unnamed snapshot is titled with its creation date, in local time and the
					// current culture's short date format.
					if (String.IsNullOrEmpty(name))
						name = mSnapshot.CreationDate.ToLocalTime().ToString("d", System.Globalization.CultureInfo.CurrentCulture);
					
					Title = String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.Spec_SnapshotTitleFormat, name);
				}
				else
					Title = Properties.Resources.Spec_ProjectTitle;
			}
			
			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType == typeof(PropertyChangedEventManager))
				{
					resetTitle();
					return true;
				}
				else if (managerType == typeof(CollectionChangedEventManager))
				{
					// Requests that the pane close once this snapshot's id has left the
					// collection; other collection changes leave it open.
					if ((mSnapshot != null) && !mSnapshot.Project.Snapshots.ContainsId(mSnapshot.Id))
						OnCloseRequested(EventArgs.Empty);
					return true;
				}
				
				return false;
			}
		}
	}
}
