/*
 * Keeps, for each object, the net change (Added, Changed or Removed) that a project's
 * recordable-change events have reported since the last MarkAllUnchanged. The constructor
 * subscribes through RecordableChangeEventManager. Each delivered event is folded by handleChange
 * into a dictionary that is created only when needed. GetObjectStatus and GetRemovedObjects read
 * that dictionary. Dispose unsubscribes and marks the monitor disposed; after that, queries throw
 * and late events are ignored.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.Serialization {
	/// <summary>
	/// A class that monitors <see cref="IRecordable"/> changes within a project.
	/// </summary>
	internal class RecordableChangeMonitor: IWeakEventListener, IDisposable {

		/// <summary>
		/// Initializes a new instance of the <see cref="RecordableChangeMonitor"/> class.
		/// </summary>
		/// <param name="project">
		/// The project to monitor.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="project"/> is <see langword="null"/>.
		/// </exception>
		public RecordableChangeMonitor( Project project ) {
			if( project == null) { throw new ArgumentNullException( "project" ); }
			mProject = project;
			// The subscription goes through a weak event manager, so the project's event does not
			// keep this monitor alive; Dispose removes the listener explicitly.
			RecordableChangeEventManager.AddListener( mProject, this );
		}

		/// <summary>
		/// Gets the <see cref="RecordableChangeAction"/> for the
		/// specified target object.
		/// </summary>
		/// <param name="objectToCheck">
		/// The object to check.
		/// </param>
		/// <returns>
		/// The <see cref="RecordableChangeAction"/> which has been taken on the
		/// object since the last call to <see cref="MarkAllUnchanged"/>.
		/// </returns>
		public RecordableChangeAction GetObjectStatus( Object objectToCheck ) {
			checkDisposed();
			RecordableChangeAction ret;
			// An object that was never reported, or whose reports left no status, gives None.
			if( mChangeTable != null && mChangeTable.TryGetValue( objectToCheck, out ret ) ) { return ret; }
			return RecordableChangeAction.None;
		}

		/// <summary>
		/// Marks all objects in the project as unchanged.
		/// </summary>
		public void MarkAllUnchanged() {
			checkDisposed();
			// Dropping the whole table is how every object becomes unchanged; the next recorded
			// change creates it again.
			mChangeTable = null;
		}

		// Throws ObjectDisposed if we're disposed.
		private void checkDisposed() {
			if( mProject == null) { throw new ObjectDisposedException( GetType().Name ); }
		}

		// Processes a change to the project and updates our recordable objects
		// appropriately.
		private void handleChange( object changedObject, RecordableChangeAction action ) {
			if( mProject == null) { return; }

			RecordableChangeAction oldStatus;
			// A Changed report never overwrites Added or Removed, while Added and Removed replace
			// any earlier status. For example, Added then Changed stays Added, and Removed then
			// Added becomes Added. Any other action keeps the old status.
			if( mChangeTable == null || mChangeTable.TryGetValue( changedObject, out oldStatus ) == false ) {
				oldStatus = RecordableChangeAction.None;
			}
			RecordableChangeAction newStatus = oldStatus;

			switch( action ) {
				case RecordableChangeAction.Changed:
					if( oldStatus != RecordableChangeAction.Added && oldStatus != RecordableChangeAction.Removed ) {
						newStatus = RecordableChangeAction.Changed;
					}
					break;
				case RecordableChangeAction.Added:
					newStatus = RecordableChangeAction.Added;
					break;
				case RecordableChangeAction.Removed:
					newStatus = RecordableChangeAction.Removed;
					break;
			}

			// Now we set the status.
			if( newStatus != RecordableChangeAction.None ) {
				if( mChangeTable == null ) { mChangeTable = new Dictionary<Object, RecordableChangeAction>(); }
				mChangeTable[changedObject] = newStatus;
			} else if( mChangeTable != null) {
				mChangeTable.Remove( changedObject );
				if( mChangeTable.Count == 0) { mChangeTable = null; }
			}
		}

		#region IWeakEventListener Members

		/// <inheritdoc/>
		public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e ) {
			// Events from other manager types return false; events from this manager return true
			// even when the args are not RecordableChangeEventArgs.
			if( managerType == typeof( RecordableChangeEventManager ) ) {
				RecordableChangeEventArgs evt = e as RecordableChangeEventArgs;
				if( evt != null ) { handleChange( evt.ChangedObject, evt.Action ); }
				return true;
			}
			return false;
		}
		#endregion

		#region IDisposable Members

		/// <inheritdoc/>
		public void Dispose() {
			if( mProject != null) {
				RecordableChangeEventManager.RemoveListener( mProject, this );
				mProject = null;
			}
			GC.SuppressFinalize( this );
		}
		#endregion

		/// <summary>
		/// Gets an enumerable that lists all objects in the project
		/// that have been removed.
		/// </summary>
		public IEnumerable<object> GetRemovedObjects() {
			// This is an iterator, so the disposed check runs when enumeration starts, not when
			// the method is called.
			checkDisposed();
			if( mChangeTable != null ) {
				foreach( KeyValuePair<object,RecordableChangeAction> pair in mChangeTable ) {
					if( pair.Value == RecordableChangeAction.Removed ) { yield return pair.Key; }
				}
			}
		}

		private Dictionary<Object, RecordableChangeAction> mChangeTable;
		private Project mProject;
	}
}
