/*
 * Marks a project as changed when snapshots are added, removed, replaced, moved or reset, or when
 * the Name of any snapshot changes. The flag only ever goes to true on its own and returns to
 * false only through ResetIsChanged. Weak subscriptions run through a private Listener to the
 * project's snapshot collection and to each snapshot's Name property. The monitor keeps its own
 * list of watched snapshots so that the Name subscriptions can still be removed when the
 * collection is reset or the monitor is disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
    public class SnapshotChangeMonitor : ISimpleChangeMonitor, IDisposable
    {
        private Project mProject;
        private Listener mListener;
        private bool mIsChanged;
        private bool mIsChanging;
        /// <summary>
        /// Snapshots that currently carry a Name subscription; after a Reset action the event
        /// arguments hold no old items, so this list is the only record of what to unsubscribe.
        /// </summary>
        private List<Snapshot> mWatchedSnapshots;

        /// <summary>
        /// Initializes a new instance of the <see cref="SnapshotChangeMonitor"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        public SnapshotChangeMonitor(Project project)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            this.mProject = project;

            // Create and store listener
            this.mListener = new Listener(this);

            // The listener must exist before any subscription, because the weak managers register
            // that instance.
            this.mWatchedSnapshots = new List<Snapshot>();
            foreach (Snapshot snapshot in this.mProject.Snapshots)
            {
                this.mWatchedSnapshots.Add(snapshot);
                PropertyChangedEventManager.AddListener(snapshot, this.mListener, "Name");
            }

            // Subscribing after the loop means the initial snapshots do not mark the project as
            // changed.
            CollectionChangedEventManager.AddListener(this.mProject.Snapshots, this.mListener);
        }

        /// <summary>
        /// Gets whether the snapshot has changes that should be saved.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                this.checkDisposed();

                return this.mIsChanged;
            }
        }

        /// <summary>
        /// Resets the change monitor so that <see cref="IsChanged"/> returns false.
        /// </summary>
        public void ResetIsChanged()
        {
            this.checkDisposed();

            // Same guarded reset as in ProjectChangeMonitor, but there are no sub-monitors, so the
            // flag is simply cleared.
            bool wasChanged = this.IsChanged;

            lock (this.mProject.StateChangeLock)
            {
                if (this.mIsChanging)
                    throw new InvalidOperationException(Resources.InvalidOperationException_CannotResetStateIsChangedWhileWorking);

                try
                {
                    this.mIsChanging = true;
                    this.mIsChanged = false;
                }
                finally
                {
                    this.mIsChanging = false;
                }
            }

            if (this.IsChanged != wasChanged)
                this.OnIsChangedChanged(EventArgs.Empty);
        }

        private void OnIsChangedChanged(EventArgs e)
        {
            EventHandler handler = this.IsChangedChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raised when the state of <see cref="IsChanged"/> changes.
        /// </summary>
        public event EventHandler IsChangedChanged;

        /// <summary>
        /// Any collection change marks the project as changed first; the Name subscriptions are
        /// then brought in line with the new contents.
        /// </summary>
        private void handleCollectionChange(NotifyCollectionChangedEventArgs e)
        {
            this.handleChange();

            // Replace passes through both this block and the next, which swaps the subscription
            // from the old snapshot to the new one; Move changes no membership and only marks the
            // change.
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (Snapshot item in e.OldItems)
                {
                    PropertyChangedEventManager.RemoveListener(item, this.mListener, "Name");
                    this.mWatchedSnapshots.Remove(item);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (Snapshot item in e.NewItems)
                {
                    this.mWatchedSnapshots.Add(item);
                    PropertyChangedEventManager.AddListener(item, this.mListener, "Name");
                }
            }

            // Reset drops every watched subscription and then re-subscribes to every snapshot in
            // the current collection.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (Snapshot item in this.mWatchedSnapshots)
                {
                    PropertyChangedEventManager.RemoveListener(item, this.mListener, "Name");
                }
                this.mWatchedSnapshots.Clear();
                foreach (Snapshot item in this.mProject.Snapshots)
                {
                    this.mWatchedSnapshots.Add(item);
                    PropertyChangedEventManager.AddListener(item, this.mListener, "Name");
                }
            }
        }

        private void handleChange()
        {
            // Don't handle a change when the project is disposed
            if (this.mProject == null)
                return;

            bool wasChanged = this.IsChanged;
            // The flag is only ever set to true here, so repeated renames raise IsChangedChanged
            // just once until the next reset.
            this.mIsChanged = true;
            if (this.IsChanged != wasChanged)
                this.OnIsChangedChanged(EventArgs.Empty);
        }

        #region IDisposable Members

        private void checkDisposed()
        {
            if (this.mProject == null)
                throw new ObjectDisposedException(this.GetType().Name);
        }

        /// <summary>
        /// Releases the resources used by the monitor.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.mProject != null)
                {
                    // Unsubscribes from the collection and from each watched snapshot before
                    // mProject is cleared, because clearing it is what marks the monitor as
                    // disposed.
                    CollectionChangedEventManager.RemoveListener(this.mProject.Snapshots, this.mListener);
                    foreach (Snapshot item in this.mWatchedSnapshots)
                    {
                        PropertyChangedEventManager.RemoveListener(item, this.mListener, "Name");
                    }
                    this.mWatchedSnapshots.Clear();

                    this.mProject = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Encapsulates methods for managing all the events the <see cref="SnapshotChangeMonitor"/>
        /// listens to.
        /// </summary>
        private class Listener : IWeakEventListener
        {
            /// <summary>
            /// Strong reference to the owner; the weak managers hold this listener only weakly, and
            /// the owner's mListener field keeps it alive.
            /// </summary>
            private SnapshotChangeMonitor mOwner;

            /// <summary>
            /// Initializes a new instance of the <see cref="Listener"/> class.
            /// </summary>
            /// <param name="owner">The owner.</param>
            public Listener(SnapshotChangeMonitor owner)
            {
                this.mOwner = owner;
            }

            /// <summary>
            /// Receives events from the centralized event manager.
            /// </summary>
            /// <param name="managerType">The type of the <see cref="T:System.Windows.WeakEventManager"/> calling this method.</param>
            /// <param name="sender">Object that originated the event.</param>
            /// <param name="e">Event data.</param>
            /// <returns>
            /// true if the listener handled the event. It is considered an error by the <see cref="T:System.Windows.WeakEventManager"/> handling in WPF to register a listener for an event that the listener does not handle. Regardless, the method should return false if it receives an event that it does not recognize or handle.
            /// </returns>
            public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
            {
                // Collection events are reported as handled even when their arguments are not
                // NotifyCollectionChangedEventArgs.
                if (managerType == typeof(CollectionChangedEventManager)) 
                {
                    NotifyCollectionChangedEventArgs args = e as NotifyCollectionChangedEventArgs;
                    if (args != null)
                        this.mOwner.handleCollectionChange(args);
                    return true;
                }
                else if (managerType == typeof(PropertyChangedEventManager))
                {
                    // Only Name changes were subscribed, so every property event here counts as a
                    // change.
                    this.mOwner.handleChange();
                    return true;
                }
                else
                    return false;
            }
        }
    }
}
