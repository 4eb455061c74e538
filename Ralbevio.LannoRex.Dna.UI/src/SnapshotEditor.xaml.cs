/*
 * Shows and edits a snapshot's name and comment in two text boxes. Setting Snapshot binds both
 * boxes one way to the snapshot's Name and Comment. With AutoPersist on, each keystroke is written
 * back as a snapshot action through the project's action controller and the box is rebound to the
 * stored value. With AutoPersist off, the text stays local, and callers read SnapshotName and
 * SnapshotComment or call Persist themselves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Represents an editor the allows a snapshot to be edited.
	/// </summary>
	internal partial class SnapshotEditor : IDisposable
	{
		/// <summary>
		/// Identifies the <see cref="Snapshot"/> dependency property.
		/// </summary>
		public static DependencyProperty SnapshotProperty = DependencyProperty.Register("Snapshot",
			typeof(Snapshot), typeof(SnapshotEditor), new FrameworkPropertyMetadata(null, OnSnapshotChanged));

		/// <summary>
		/// Identifies the <see cref="AutoPersist"/> dependency property.
		/// </summary>
		public static DependencyProperty AutoPersistProperty = DependencyProperty.Register("AutoPersist",
			typeof(bool), typeof(SnapshotEditor), new FrameworkPropertyMetadata(false, OnAutoPersistChanged));

		/// <summary>
		/// Initializes a new instance of the <see cref="SnapshotEditor"/> class.
		/// </summary>
		public SnapshotEditor()
		{
			InitializeComponent();

			// Marks the name box as the starting element for focus through FocusHelper.
			FocusHelper.SetInitialElement(this, txtName);
		}

		/// <summary>
		/// Gets or sets a value indicating if changes to the control are automatically stored into the
		/// underlying snapshots.
		/// </summary>
		public bool AutoPersist
		{
			get { return (bool)GetValue(AutoPersistProperty); }
			set { SetValue(AutoPersistProperty, value); }
		}

		/// <summary>
		/// Gets or sets the snapshot to edit.
		/// </summary>
		public Snapshot Snapshot
		{
			get { return (Snapshot)GetValue(SnapshotProperty); }
			set { SetValue(SnapshotProperty, value); }
		}

		/// <summary>
		/// Gets the text for the snapshot name.
		/// </summary>
		public string SnapshotName
		{
			get { return txtName.Text; }
		}

		/// <summary>
		/// Gets the text for the snapshot comment.
		/// </summary>
		public string SnapshotComment
		{
			get { return txtComment.Text; }
		}

		private static void OnSnapshotChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((SnapshotEditor)d).update();
		}

		private static void OnAutoPersistChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Turning AutoPersist on writes any text already typed at once; turning it off writes
			// nothing.
			if((bool)e.NewValue)
				((SnapshotEditor)d).Persist();
		}

		internal void Persist()
		{
			if(Snapshot != null)
			{
				// The name is written before the comment, so two separate actions run in that
				// order.
				persistName();
				persistComment();
			}
		}

		private void update()
		{
			// A null snapshot leaves both boxes and their current bindings untouched.
			if(Snapshot != null)
			{
				// One-way binding shows the stored name without writing to it; every write goes
				// through persistName instead.
				txtName.SetBinding(TextBox.TextProperty, new Binding("Name")
					{
						Source = Snapshot,
						Mode = BindingMode.OneWay
					});

				txtComment.SetBinding(TextBox.TextProperty, new Binding("Comment")
					{
						Source = Snapshot,
						Mode = BindingMode.OneWay
					});
			}
		}

		private void persistName()
		{
			// The text comparison skips the action when nothing differs, which also ends the loop
			// that rebinding in txtName_TextChanged could otherwise start.
			if(Snapshot != null && txtName.Text != Snapshot.Name)
				ActionController.GetProjectController(Snapshot.Project).Execute(
					SnapshotActions.Name(Snapshot, txtName.Text));
		}

		private void persistComment()
		{
			if(Snapshot != null && txtComment.Text != Snapshot.Comment)
				ActionController.GetProjectController(Snapshot.Project).Execute(
					SnapshotActions.Comment(Snapshot, txtComment.Text));
		}

		private void txtName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			if(AutoPersist)
			{
				persistName();

				// Rebinding re-reads Name from the snapshot. If the stored value differs from the
				// typed text, TextChanged fires again, persistName finds them equal and does
				// nothing, and the loop stops.
				txtName.SetBinding(TextBox.TextProperty, new Binding("Name")
					{
						Source = Snapshot,
						Mode = BindingMode.OneWay
					});
			}
		}

		private void txtComment_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			if(AutoPersist)
			{
				persistComment();

				// Same rebinding as for the name: the box shows the comment the action actually
				// stored, and the equality check in persistComment ends any repeat.
				txtComment.SetBinding(TextBox.TextProperty, new Binding("Comment")
					{
						Source = Snapshot,
						Mode = BindingMode.OneWay
					});
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		public void Dispose()
		{
			// Both boxes are released here, so the editor should not take text input after
			// Dispose.
			WpfTextBoxAdapter.EndSpellChecking(txtName);
			WpfTextBoxAdapter.EndSpellChecking(txtComment);
		}

		#endregion
	}
}
