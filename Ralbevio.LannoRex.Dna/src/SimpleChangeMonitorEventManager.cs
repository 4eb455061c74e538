/*
 * Weak event manager for the IsChangedChanged event of ISimpleChangeMonitor, so a monitor's
 * listeners are held only weakly. AddListener and RemoveListener route through the manager
 * registered for the current thread. WPF calls StartListening when the first listener for a source
 * is added and StopListening when the last one is removed.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna
{
    internal class SimpleChangeMonitorEventManager : WeakEventManager
    {
        /// <summary>
        /// Creates and registers the manager the first time it is needed; later calls get the
        /// registered instance through GetCurrentManager.
        /// </summary>
        private static SimpleChangeMonitorEventManager CurrentManager
        {
            get
            {
                Type managerType = typeof(SimpleChangeMonitorEventManager);
                SimpleChangeMonitorEventManager manager = GetCurrentManager(managerType) as SimpleChangeMonitorEventManager;
                if (manager == null)
                {
                    manager = new SimpleChangeMonitorEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        public static void AddListener(ISimpleChangeMonitor source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(ISimpleChangeMonitor source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            // A single source-level handler is attached, and DeliverEvent forwards each raise to
            // every weak listener registered for that source.
            ((ISimpleChangeMonitor)source).IsChangedChanged += OnIsChangedChanged;
        }

        protected override void StopListening(object source)
        {
            ((ISimpleChangeMonitor)source).IsChangedChanged -= OnIsChangedChanged;
        }

        private void OnIsChangedChanged(object sender, EventArgs e)
        {
            this.DeliverEvent(sender, e);
        }
    }
}
