/*
 * Combines several change monitors into one saved-or-not flag for a project. The undo controller
 * monitor is always present. When non-undoable objects are monitored, a snapshot monitor, an
 * online review monitor and an invitee monitor are added. A private Listener subscribes weakly to
 * the IsChangedChanged event of each sub-monitor, and any event makes handleChange recompute
 * IsChanged as the OR of all of them. ResetIsChanged clears every sub-monitor under the project's
 * state lock. Dispose detaches the listener before it disposes the sub-monitors.
 */
using System;
using Ralbevio.LannoRex.Dna.Properties;
using System.Windows;

namespace Ralbevio.LannoRex.Dna
{
    /// <summary>
    /// Encapsulates change detection logic below the application level.
    /// </summary>
    public class ProjectChangeMonitor : ISimpleChangeMonitor, IDisposable
    {
        private Project mProject;
        /// <summary>
        /// Kept here because the weak event manager holds its listeners only weakly; without this
        /// reference the Listener could be collected and changes would stop arriving.
        /// </summary>
        private IDisposable mListener;
        private ControllerChangeMonitor mMonitor;
        /// <summary>
        /// Cached result of the last recompute, so IsChanged does not query the sub-monitors.
        /// </summary>
        private bool mIsChanged;
        /// <summary>
        /// True only while ResetIsChanged is clearing the sub-monitors.
        /// </summary>
        private bool mIsChanging;
        private SnapshotChangeMonitor mNonUndoableMonitor;
        private OnlineReviewChangeMonitor mOnlineReviewMonitor;
        private OrsInviteeChangeMonitor mOrsInviteeMonitor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectChangeMonitor"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="monitorNonUndoableObjects">Whether to monitor non-undoable objects.</param>
        public ProjectChangeMonitor(Project project, bool monitorNonUndoableObjects)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            // A non-null mProject also marks this monitor as not disposed; checkDisposed and
            // handleChange both test it.
            this.mProject = project;

            // Create changes monitor
            this.mMonitor = new ControllerChangeMonitor(ActionController.GetProjectController(this.mProject));
            // The optional monitors must exist before the Listener is created, because the
            // Listener subscribes only to the ones that are non-null when it is built.
            if (monitorNonUndoableObjects)
            {
                this.mNonUndoableMonitor = new SnapshotChangeMonitor(this.mProject);
                this.mOnlineReviewMonitor = new OnlineReviewChangeMonitor(this.mProject);
                this.mOrsInviteeMonitor = new OrsInviteeChangeMonitor(this.mProject);
            }

            // Create and store listener
            this.mListener = new Listener(this);
        }

        /// <summary>
        /// Gets whether the project has changes that should be saved.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                checkDisposed();
                return this.mIsChanged;
            }
        }

        /// <summary>
        /// Resets the change monitor so that <see cref="IsChanged"/> returns false.
        /// </summary>
        public void ResetIsChanged()
        {
            checkDisposed();

            // Captured before the reset so that the event fires only if the net state actually
            // changed.
            bool wasChanged = this.IsChanged;

            lock (this.mProject.StateChangeLock)
            {
                // The lock can be taken again on the same thread, so this flag is what rejects a
                // nested reset started from inside the sub-monitor resets below.
                if (this.mIsChanging)
                    throw new InvalidOperationException(Resources.InvalidOperationException_CannotResetStateIsChangedWhileWorking);
                    
                try
                {
                    this.mIsChanging = true;
                    this.mIsChanged = false;
                    // Resetting a sub-monitor may raise its own event, which reaches handleChange
                    // and recomputes mIsChanged from the monitors' current states.
                    this.mMonitor.ResetIsChanged();
                    if (this.mNonUndoableMonitor != null)
                        this.mNonUndoableMonitor.ResetIsChanged();
                    if (this.mOnlineReviewMonitor != null)
                        this.mOnlineReviewMonitor.ResetIsChanged();
                    if (this.mOrsInviteeMonitor != null)
                        this.mOrsInviteeMonitor.ResetIsChanged();
                }
                finally
                {
                    this.mIsChanging = false;
                }
            }

            // The event is raised outside the lock, so handlers do not run while the project's
            // state lock is held.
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
        /// Runs whenever any sub-monitor reports a change and returns early after Dispose, when
        /// late weak events may still arrive.
        /// </summary>
        private void handleChange()
        {
            // Don't handle a change when the project is disposed
            if (this.mProject == null)
                return;

            bool wasChanged = this.IsChanged;
            // For example, if the controller monitor is clean after a save but a snapshot was then
            // renamed, the snapshot monitor reports true, IsChanged turns true and
            // IsChangedChanged fires once.
            this.mIsChanged = this.mMonitor.IsChanged || (this.mNonUndoableMonitor != null && this.mNonUndoableMonitor.IsChanged)
                || (this.mOnlineReviewMonitor != null && this.mOnlineReviewMonitor.IsChanged)
                || (this.mOrsInviteeMonitor != null && this.mOrsInviteeMonitor.IsChanged);
            // While ResetIsChanged is working, it raises the event itself once the lock is released.
            if (this.IsChanged != wasChanged && !this.mIsChanging)
                this.OnIsChangedChanged(EventArgs.Empty);
        }
        
        #region IDisposable Members

        /// <summary>
        /// Disposed state is tested through mProject, which Dispose sets to null.
        /// </summary>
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
                // The null check makes a second Dispose do nothing.
                if (this.mProject != null)
                {
                    // The listener goes first so that no change event reaches handleChange while
                    // the sub-monitors are being disposed.
                    this.mListener.Dispose();
                    this.mMonitor.Dispose();
                    if (this.mNonUndoableMonitor != null)
                        this.mNonUndoableMonitor.Dispose();
                    if (this.mOnlineReviewMonitor != null)
                        this.mOnlineReviewMonitor.Dispose();
                    if (this.mOrsInviteeMonitor != null)
                        this.mOrsInviteeMonitor.Dispose();
                    this.mProject = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Encapsulates methods for managing all the events the <see cref="ProjectChangeMonitor"/>
        /// listens to.
        /// </summary>
        private sealed class Listener : IWeakEventListener, IDisposable
        {
            private ProjectChangeMonitor mOwner;

            /// <summary>
            /// Initializes a new instance of the <see cref="Listener"/> class.
            /// </summary>
            /// <param name="owner">The owner.</param>
            public Listener(ProjectChangeMonitor owner)
            {
                this.mOwner = owner;

                // Listen for changes to the controller monitor
                SimpleChangeMonitorEventManager.AddListener(this.mOwner.mMonitor, this);

                // Listen for changes to the snapshot monitor
                if (this.mOwner.mNonUndoableMonitor != null)
                    SimpleChangeMonitorEventManager.AddListener(this.mOwner.mNonUndoableMonitor, this);
                if (this.mOwner.mOnlineReviewMonitor != null)
                    SimpleChangeMonitorEventManager.AddListener(this.mOwner.mOnlineReviewMonitor, this);
                if (this.mOwner.mOrsInviteeMonitor != null)
                    SimpleChangeMonitorEventManager.AddListener(this.mOwner.mOrsInviteeMonitor, this);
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
                // The sender is not inspected: an event from any sub-monitor triggers a full
                // recompute.
                if (managerType == typeof(SimpleChangeMonitorEventManager))
                {
                    this.mOwner.handleChange();
                    return true;
                }
                else
                    return false;
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Removes the same subscriptions the constructor made, based on which optional
            /// monitors are present.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (disposing)
                {
                    SimpleChangeMonitorEventManager.RemoveListener(this.mOwner.mMonitor, this);

                    if (this.mOwner.mNonUndoableMonitor != null)
                        SimpleChangeMonitorEventManager.RemoveListener(this.mOwner.mNonUndoableMonitor, this);
                    if (this.mOwner.mOnlineReviewMonitor != null)
                        SimpleChangeMonitorEventManager.RemoveListener(this.mOwner.mOnlineReviewMonitor, this);
                    if (this.mOwner.mOrsInviteeMonitor != null)
                        SimpleChangeMonitorEventManager.RemoveListener(this.mOwner.mOrsInviteeMonitor, this);
                }
            }
        }
    }
}
