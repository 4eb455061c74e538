/*
 * Routes ActionController.JournalChanged to IWeakEventListener objects using WPF's
 * WeakEventManager pattern. Callers use the static AddListener and RemoveListener, which both go
 * through one manager instance per thread. The base class calls StartListening when a controller
 * gets its first listener and StopListening when it has none left. OnJournalChanged hands each
 * event to DeliverEvent, which calls ReceiveWeakEvent on the listeners with this manager's type.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna {
    /// <summary>
    /// The class that manages <see cref="ActionController.JournalChanged"/> events.
    /// </summary>
    /// <remarks>
    /// This class routes the event using a weak event model; that is, the event
    /// that was actually reported by the controller will not carry the
    /// controller as the <c>sender</c>.
    /// </remarks>
    internal class ControllerJournalChangedEventManager : WeakEventManager {

        /// <summary>
        /// Returns the singleton <see cref="ControllerJournalChangedEventManager"/>
        /// for the current thread.
        /// </summary>
        private static ControllerJournalChangedEventManager CurrentManager {
            get {
                // GetCurrentManager is keyed by the manager type. The first access on a thread
                // creates and registers the instance, and later calls on that thread reuse it.
                Type control = typeof( ControllerJournalChangedEventManager );
                ControllerJournalChangedEventManager manager =
                	WeakEventManager.GetCurrentManager( control ) as ControllerJournalChangedEventManager;
                if( manager == null ) {
                    manager = new ControllerJournalChangedEventManager();
                    WeakEventManager.SetCurrentManager( control, manager );
                }
                return manager;
            }
        }

        // Static part
        /// <summary>
        /// Adds an event listener for the specified changed event.
        /// </summary>
        /// <param name="source">
        /// The <see cref="ActionController"/> whose
        /// <see cref="ActionController.JournalChanged"/> is being listened to.
        /// </param>
        /// <param name="listener">
        /// The listener.
        /// </param>
        /// <remarks>
        /// Some implementors of this method may throw a
        /// System.ArgumentException if <i>source</i> is not an object that
        /// the manager supports, if the <i>listener</i> implements an unexpected
        /// interface, or if there are other type mismatches.
        /// The WeakEventManager does not throw for these cases, however.
        /// </remarks>
        public static void AddListener( ActionController source, IWeakEventListener listener ) {
            // Calling the current manager is okay, as it's per-type.
            CurrentManager.ProtectedAddListener( source, listener );
        }

        /// <summary>
        /// Removes a listener from the specified source.
        /// </summary>
        /// <param name="source">
        /// The source containing the event.
        /// </param>
        /// <param name="listener">
        /// The listener.
        /// </param>
        public static void RemoveListener( ActionController source, IWeakEventListener listener ) {
            // Uses the calling thread's manager, which is the one AddListener used only when both
            // are called on the same thread.
            CurrentManager.ProtectedRemoveListener( source, listener );
        }

        /// <summary>
        /// Starts listening for the desired event.
        /// </summary>
        /// <param name="source">The source <see cref="ActionController"/>.</param>
        protected override void StartListening( object source ) {
        	// The cast relies on the source being an ActionController, which the typed AddListener
        	// ensures.
        	ActionController controller = (ActionController) source;
            controller.JournalChanged += OnJournalChanged;
        }

        /// <summary>
        /// Stops listening for the desired event.
        /// </summary>
        /// <param name="source">The source <see cref="ActionController"/>.</param>
        protected override void StopListening( object source ) {
        	ActionController controller = (ActionController) source;
            controller.JournalChanged -= OnJournalChanged;
        }

        /// <summary>
        /// Event handler for when an action journal event changes.
        /// </summary>
        private void OnJournalChanged( object sender, ControllerJournalChangedEventArgs e ) {
            // Passes sender and args on unchanged; listeners recognise these events by checking
            // managerType.
            DeliverEvent( sender, e );
        }
    }
}
