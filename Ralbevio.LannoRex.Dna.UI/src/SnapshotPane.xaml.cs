/*
 * A document pane for one snapshot: it hosts an auto-persisting SnapshotEditor and buttons that
 * open specification and comparison documents. It listens weakly for two things. One is Name
 * changes on its snapshot, which refresh the title. The other is changes to the project's snapshot
 * collection; when the shown snapshot is no longer in the project, the pane closes itself. The
 * title is the snapshot name, or its local creation time when the name is empty.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Represents a content pane that displays snapshot content.
	/// </summary>
	internal partial class SnapshotPane : ContentPane, IWeakEventListener, IDisposable
	{
		/// <summary>
		/// Identifies the <see cref="Snapshot"/> dependency property.
		/// </summary>
		public static DependencyProperty SnapshotProperty = DependencyProperty.Register("Snapshot",
			typeof(Snapshot), typeof(SnapshotPane), new FrameworkPropertyMetadata(null, OnSnapshotChanged));

		/// <summary>
		/// Initializes a new instance of the <see cref="SnapshotPane"/> class.
		/// </summary>
		public SnapshotPane()
		{
			InitializeComponent();
		}

		///<summary>
		///Releases unmanaged and - optionally - managed resources.
		///</summary>
		public void Dispose()
		{
			// Only the Name listener on the snapshot is removed here; the editor is disposed after
			// it.
			if(Snapshot != null)
				PropertyChangedEventManager.RemoveListener(Snapshot, this, "Name");

			editor.Dispose();
		}

		/// <summary>
		/// Gets or sets the snapshot to display.
		/// </summary>
		public Snapshot Snapshot
		{
			get { return (Snapshot)GetValue(SnapshotProperty); }
			set { SetValue(SnapshotProperty, value); }
		}

		private static void OnSnapshotChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Snapshot oldSnapshot = (Snapshot)e.OldValue;
			SnapshotPane pane = (SnapshotPane)d;

			// Dropping the listener on the old snapshot stops its renames from changing this
			// pane's title.
			if(oldSnapshot != null)
				PropertyChangedEventManager.RemoveListener(oldSnapshot, pane, "Name");

			Snapshot snapshot = (Snapshot)e.NewValue;
			if(snapshot != null)
				PropertyChangedEventManager.AddListener(snapshot, pane, "Name");

			// Refreshes the title at once, since the new snapshot's name may differ even before
			// any rename event.
			pane.ResetTitle();
		}

		/// <summary>
		/// Processes the project when the <see cref="ContentPane.Project"/> property changes.
		/// </summary>
		/// <param name="oldProject">The project being unbound.</param>
		/// <param name="project">The project being bound.</param>
		protected override void BindToProject(Project oldProject, Project project)
		{
			// One pane listens to one project's snapshot collection at a time; switching projects
			// moves the listener.
			if(oldProject != null)
				CollectionChangedEventManager.RemoveListener(oldProject.Snapshots, this);

			if(project != null)
				CollectionChangedEventManager.AddListener(project.Snapshots, this);
		}

		/// <summary>
		/// Calculates the image source for the pane.
		/// </summary>
		/// <returns>The image source for the pane.</returns>
		protected override ImageSource CalculateImageSource()
		{
			return Images.Snapshot;
		}

		/// <summary>
		/// Calculates the title for the pane.
		/// </summary>
		/// <returns>The title for the pane.</returns>
		protected override string CalculateTitle()
		{
			if(Snapshot != null)
			{
				if(!String.IsNullOrEmpty(Snapshot.Name))
					return Snapshot.Name;

				DateTimeOffset creationDate = Snapshot.CreationDate;
				// With no name, the title is the creation time in local time, using the current
				// culture's short date plus short time pattern.
				return creationDate.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
			}

			return String.Empty;
		}

		#region IWeakEventListener Members

		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			// Set inside try and acted on in finally, so the pane closes only after the event has
			// been marked handled.
			bool removePane = false;

			try
			{
				if(managerType == typeof(CollectionChangedEventManager))
				{
					RootItemCollection<Snapshot> snapshots = sender as RootItemCollection<Snapshot>;
					if(snapshots != null)
					{
						// Any collection change triggers the check, but only the loss of this
						// snapshot's identifier leads to closing.
						if(Snapshot != null && !Context.Project.Snapshots.ContainsId(Snapshot.Id))
							removePane = true;
					}

					// Returns true even for senders of another type, so the manager treats every
					// collection event as handled.
					return true;
				}
				else if(managerType == typeof(PropertyChangedEventManager))
				{
					// Only the Name property is subscribed to, so any property event reaching here
					// is a rename.
					ResetTitle();

					return true;
				}
				else
					return false;
			}
			finally
			{
				// Without a Context there is no manager to close through, so the pane stays open.
				if(removePane && Context != null)
					Context.ContentPaneManager.ClosePane(this);
			}
		}

		#endregion

		private void btnGenerateSpec_Click(object sender, ExecuteRoutedEventArgs e)
		{
			if(Context != null && Context.Project != null)
			{
				// With no snapshot, the specification pane is opened with a null identifier.
				if(Snapshot != null)
					Context.ContentPaneManager.ShowPane(new SpecDocumentPaneCreator(Snapshot.Id));
				else
					Context.ContentPaneManager.ShowPane(new SpecDocumentPaneCreator((long?)null));
			}
		}

		private void btnGenerateComparison_Click(object sender, ExecuteRoutedEventArgs e)
		{
			if (Context != null && Context.Project != null)
			{
				// The dialog gets the current snapshot, which may be null; the pane opens only
				// when the dialog returns true.
				ComparisonDialog dlg = new ComparisonDialog(Context, Snapshot, true);
				if (Context.ShowDialog(dlg) == true)
				{
					// Each side passes its identifier, or null when that snapshot is absent.
					Context.ContentPaneManager.ShowPane(new ComparisonSpecDocumentPaneCreator(Snapshot != null ? (long?)Snapshot.Id : null, dlg.ComparisonSnapshot != null ? (long?)dlg.ComparisonSnapshot.Id : null));
				}
			}
		}
	}
}
