/*
 * Defines one WeakEventManager per event the controller needs, all built on the same pattern. Each
 * manager is a per-type singleton kept by the WPF weak event manager table. It subscribes one
 * ordinary handler to a list when that list gets its first listener and hands every raised event
 * to the listeners via DeliverEvent, which calls their ReceiveWeakEvent with the manager's type.
 * The listeners are held weakly, so the list's events do not keep the controller alive.
 */
using System.Windows;
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal partial class ListDragController
	{
		/// <summary>
		/// Forwards PreviewMouseDown from a UIElement to weakly held listeners.
		/// </summary>
		private class PreviewMouseDownEventManager : WeakEventManager
		{
			/// <summary>
			/// Returns the manager registered for this type, creating and registering one on first
			/// use so all callers share a single instance.
			/// </summary>
			private static PreviewMouseDownEventManager CurrentManager
			{
				get
				{
					var managerType = typeof(PreviewMouseDownEventManager);
					var manager = GetCurrentManager(managerType) as PreviewMouseDownEventManager;

					if (manager == null)
					{
						manager = new PreviewMouseDownEventManager();
						SetCurrentManager(managerType, manager);
					}

					return manager;
				}
			}

			/// <summary>
			/// The first listener added for a source makes the base class call StartListening for
			/// that source.
			/// </summary>
			public static void AddListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			/// <summary>
			/// Removing the last listener for a source leads the base class to call StopListening
			/// for it.
			/// </summary>
			public static void RemoveListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			/// <summary>
			/// The cast holds because AddListener only accepts UIElement sources.
			/// </summary>
			protected override void StartListening (object source)
			{
				( (UIElement) source ).PreviewMouseDown += this.OnPreviewMouseDown;
			}

			protected override void StopListening (object source)
			{
				( (UIElement) source ).PreviewMouseDown -= this.OnPreviewMouseDown;
			}

			private void OnPreviewMouseDown (object sender, MouseButtonEventArgs e)
			{
				// Delivers the event to every live listener registered for this sender.
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards PreviewMouseUp the same way, so a released button clears the pending drag.
		/// </summary>
		private class PreviewMouseUpEventManager : WeakEventManager
		{
			private static PreviewMouseUpEventManager CurrentManager
			{
				get
				{
					var managerType = typeof(PreviewMouseUpEventManager);
					var manager = GetCurrentManager(managerType) as PreviewMouseUpEventManager;

					if (manager == null)
					{
						manager = new PreviewMouseUpEventManager();
						SetCurrentManager(managerType, manager);
					}

					return manager;
				}
			}

			public static void AddListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening (object source)
			{
				( (UIElement) source ).PreviewMouseUp += this.OnPreviewMouseUp;
			}

			protected override void StopListening (object source)
			{
				( (UIElement) source ).PreviewMouseUp -= this.OnPreviewMouseUp;
			}

			private void OnPreviewMouseUp (object sender, MouseButtonEventArgs e)
			{
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards PreviewMouseMove, which drives the drag-distance check that starts a drag.
		/// </summary>
		private class PreviewMouseMoveEventManager : WeakEventManager
		{
			private static PreviewMouseMoveEventManager CurrentManager
			{
				get
				{
					var managerType = typeof(PreviewMouseMoveEventManager);
					var manager = GetCurrentManager(managerType) as PreviewMouseMoveEventManager;

					if (manager == null)
					{
						manager = new PreviewMouseMoveEventManager();
						SetCurrentManager(managerType, manager);
					}

					return manager;
				}
			}

			public static void AddListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening (object source)
			{
				( (UIElement) source ).PreviewMouseMove += this.OnPreviewMouseMove;
			}

			protected override void StopListening (object source)
			{
				( (UIElement) source ).PreviewMouseMove -= this.OnPreviewMouseMove;
			}

			private void OnPreviewMouseMove (object sender, MouseEventArgs e)
			{
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards PreviewKeyDown, which lets Escape cancel a pending drag.
		/// </summary>
		private class PreviewKeyDownEventManager : WeakEventManager
		{
			private static PreviewKeyDownEventManager CurrentManager
			{
				get
				{
					var managerType = typeof(PreviewKeyDownEventManager);
					var manager = GetCurrentManager(managerType) as PreviewKeyDownEventManager;

					if (manager == null)
					{
						manager = new PreviewKeyDownEventManager();
						SetCurrentManager(managerType, manager);
					}

					return manager;
				}
			}

			public static void AddListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening (object source)
			{
				( (UIElement) source ).PreviewKeyDown += this.OnPreviewKeyDown;
			}

			protected override void StopListening (object source)
			{
				( (UIElement) source ).PreviewKeyDown -= this.OnPreviewKeyDown;
			}

			private void OnPreviewKeyDown (object sender, KeyEventArgs e)
			{
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards DragEnter, where the first drop markers are created.
		/// </summary>
		private class DragEnterEventManager : WeakEventManager
		{
			private static DragEnterEventManager CurrentManager
			{
				get
				{
					var managerType = typeof(DragEnterEventManager);
					var manager = GetCurrentManager(managerType) as DragEnterEventManager;

					if (manager == null)
					{
						manager = new DragEnterEventManager();
						SetCurrentManager(managerType, manager);
					}

					return manager;
				}
			}

			public static void AddListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening (object source)
			{
				( (UIElement) source ).DragEnter += this.OnDragEnter;
			}

			protected override void StopListening (object source)
			{
				( (UIElement) source ).DragEnter -= this.OnDragEnter;
			}

			private void OnDragEnter (object sender, DragEventArgs e)
			{
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards DragLeave, where the markers are removed.
		/// </summary>
		private class DragLeaveEventManager : WeakEventManager
		{
			private static DragLeaveEventManager CurrentManager
			{
				get
				{
					var managerType = typeof(DragLeaveEventManager);
					var manager = GetCurrentManager(managerType) as DragLeaveEventManager;

					if (manager == null)
					{
						manager = new DragLeaveEventManager();
						SetCurrentManager(managerType, manager);
					}

					return manager;
				}
			}

			public static void AddListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening (object source)
			{
				( (UIElement) source ).DragLeave += this.OnDragLeave;
			}

			protected override void StopListening (object source)
			{
				( (UIElement) source ).DragLeave -= this.OnDragLeave;
			}

			private void OnDragLeave (object sender, DragEventArgs e)
			{
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards DragOver, which updates the markers, scrolls and raises the controller's own
		/// DragOver.
		/// </summary>
		private class DragOverEventManager : WeakEventManager
		{
			private static DragOverEventManager CurrentManager
			{
				get
				{
					var managerType = typeof(DragOverEventManager);
					var manager = GetCurrentManager(managerType) as DragOverEventManager;

					if (manager == null)
					{
						manager = new DragOverEventManager();
						SetCurrentManager(managerType, manager);
					}

					return manager;
				}
			}

			public static void AddListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening (object source)
			{
				( (UIElement) source ).DragOver += this.OnDragOver;
			}

			protected override void StopListening (object source)
			{
				( (UIElement) source ).DragOver -= this.OnDragOver;
			}

			private void OnDragOver (object sender, DragEventArgs e)
			{
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards Drop, which hands the drop to the controller's Drop handlers.
		/// </summary>
		private class DropEventManager : WeakEventManager
		{
			private static DropEventManager CurrentManager
			{
				get
				{
					var managerType = typeof(DropEventManager);
					var manager = GetCurrentManager(managerType) as DropEventManager;

					if (manager == null)
					{
						manager = new DropEventManager();
						SetCurrentManager(managerType, manager);
					}

					return manager;
				}
			}

			public static void AddListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener (UIElement source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening (object source)
			{
				( (UIElement) source ).Drop += this.OnDrop;
			}

			protected override void StopListening (object source)
			{
				( (UIElement) source ).Drop -= this.OnDrop;
			}

			/// <summary>
			/// Both the source and the event arguments pass through unchanged, so the listener
			/// checks the sender itself.
			/// </summary>
			private void OnDrop (object sender, DragEventArgs e)
			{
				this.DeliverEvent(sender, e);
			}
		}
	}
}
