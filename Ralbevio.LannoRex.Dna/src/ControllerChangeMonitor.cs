/*
 * Tracks whether an ActionController's undo/redo journal has moved away from the last reset point.
 * It keeps a signed step count, mVersion, that is 0 exactly when nothing has changed. A private
 * Listener receives journal events through ControllerJournalChangedEventManager and passes them to
 * handleChange. handleChange adjusts the count and raises IsChangedChanged whenever IsChanged
 * flips. ResetIsChanged sets a new reference point while holding the controller's
 * JournalChangeLock.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna {
	/// <summary>
	/// Provides a class which monitors a <see cref="ActionController"/> for changes.
	/// </summary>
	public class ControllerChangeMonitor: ISimpleChangeMonitor, IDisposable {

		/// <summary>
		/// Initializes a new instance of the <see cref="ControllerChangeMonitor"/> class.
		/// </summary>
		/// <param name="controller">
		/// The controller to monitor.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="controller"/> is <see langword="null"/>.
		/// </exception>
		public ControllerChangeMonitor( ActionController controller ) {
			if( controller == null ) { throw new ArgumentNullException( "controller" ); }
			mController = controller;
			// The monitor keeps the listener in a field because weak event managers hold listeners
			// only weakly; the listener in turn holds the monitor strongly.
			mListener = new Listener( this );
			ControllerJournalChangedEventManager.AddListener( mController, mListener );
		}

		/// <summary>
		/// Gets whether the controller's state has changed
		/// since the last pass of the monitor.
		/// </summary>
		public bool IsChanged {
			get { checkDisposed(); return mVersion != 0; }
		}

		/// <summary>
		/// Resets the monitor.
		/// </summary>
		public void ResetIsChanged() {
			checkDisposed();
			bool oldChanged = IsChanged;
			// A reset is refused while the controller is changing its journal or while another
			// reset is running. The finally block clears mIsChanging even if SealCurrentAction
			// throws, and the event is raised only after the lock is released.
			lock( mController.JournalChangeLock ) {
				if( mController.IsChangingJournal || mIsChanging ) { throw new InvalidOperationException( Properties.Resources.InvalidOperationException_CannotResetControllerIsChangedWhileWorking ); }
				try {
					mIsChanging = true;
					mVersion = 0;
					mController.SealCurrentAction();
				} finally { mIsChanging = false; }
			}
			if( IsChanged != oldChanged ) { OnIsChangedChanged( EventArgs.Empty ); }
		}

		private void OnIsChangedChanged( EventArgs e ) {
			EventHandler evt = IsChangedChanged;
			if( evt != null) { evt( this, e ); }
		}

		private void handleChange( ControllerJournalChangedEventArgs e ) {
			if( mController == null) { return; }

			bool oldIsChanged = IsChanged;

			switch( e.ChangeType ) {
				case ControllerJournalChangeType.Do:
					// Do saves the previous count for UndoRestore and adds e.Count. For example:
					// after a reset, Do 2 gives 2, Undo 2 gives 0 (unchanged again), and one more
					// Undo gives -1. A Do on a negative count replaces it with ActionJournal.Count
					// + 1 instead of adding, and ExecuteDirect does the same.
					mHeldVersion = mVersion;
					if( mVersion >= 0 ) { mVersion += e.Count; }	// Exclude when negative, negative means forced changed.
					else { mVersion = mController.ActionJournal.Count + 1; }
					break;
				case ControllerJournalChangeType.Undo:
					mVersion -= e.Count;
					break;
				case ControllerJournalChangeType.Redo:
					mVersion += e.Count;
					break;
				case ControllerJournalChangeType.ExecuteDirect:
					mVersion = mController.ActionJournal.Count + 1;
					break;
				case ControllerJournalChangeType.UndoRestore:
					// Goes back to the count saved by the most recent Do.
					mVersion = mHeldVersion;
					break;
			}

			if( IsChanged != oldIsChanged ) { OnIsChangedChanged( EventArgs.Empty ); }
		}
		#region IDisposable Members

		/// <inheritdoc/>
		public void Dispose() {
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		// Throws ObjectDisposed if we're disposed.
		private void checkDisposed() {
			if( mController == null) { throw new ObjectDisposedException( GetType().Name ); }
		}

		/// <summary>
		/// Disposes of the object.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose( bool disposing ) {
			// After disposal mController is null, so handleChange ignores late events and the
			// public members throw ObjectDisposedException.
			if( disposing && mController != null) {
				ControllerJournalChangedEventManager.RemoveListener( mController, mListener );
				mController = null;
			}
		}
		#endregion

		/// <inheritdoc/>
		public event EventHandler IsChangedChanged;

		// The controller we are listening on.
		private ActionController mController;

		// The version of the journal.
		private int mVersion;

		// Used when "undoing" a group to restore the version.
		private int mHeldVersion;

		// Whether we are making a change right now.
		private bool mIsChanging;

		// Our listener for journal changes.
		private Listener mListener;

		#region Listener
		// Our listener which simply forwards the messages to the owner.
		private class Listener : IWeakEventListener {
			public Listener( ControllerChangeMonitor owner ) {
				mOwner = owner;
			}

			public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e ) {
				// Returns true for this manager's events even when the args are of another type;
				// only ControllerJournalChangedEventArgs reach the owner.
				if( managerType == typeof( ControllerJournalChangedEventManager ) ) {
					ControllerJournalChangedEventArgs journalArgs = e as ControllerJournalChangedEventArgs;
					if( journalArgs != null) { mOwner.handleChange( journalArgs ); }
					return true;
				}
				return false;
			}

			private ControllerChangeMonitor mOwner;
		}
		#endregion
	}
}
