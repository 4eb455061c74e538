/*
 * Delivers the static StyleUtility.StyleDialogClosed event to listeners through WPF's weak event
 * manager, so the static event holds no strong reference to them. The event has no source object,
 * so one private object serves as the source key for every listener. WPF calls StartListening when
 * the first listener registers and StopListening once none remain.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// A weak event for the StyleUtility StyleDialogClosed event.
	/// </summary>
	class StyleDialogClosedEventManager : WeakEventManager
	{
		private static StyleDialogClosedEventManager CurrentManager
		{
			get
			{
				var type = typeof(StyleDialogClosedEventManager);
				// There is one manager for this type, created and registered on first use and then
				// reused.
				var manager = GetCurrentManager(type) as StyleDialogClosedEventManager;

				if (manager == null)
				{
					manager = new StyleDialogClosedEventManager();
					SetCurrentManager(type, manager);
				}

				return manager;
			}
		}

		public static void AddListener(IWeakEventListener listener)
		{
			CurrentManager.ProtectedAddListener(mSource, listener);
		}

		public static void RemoveListener(IWeakEventListener listener)
		{
			CurrentManager.ProtectedRemoveListener(mSource, listener);
		}

		protected override void StartListening(object source)
		{
			StyleUtility.StyleDialogClosed += OnStyleDialogClosed;
		}

		protected override void StopListening(object source)
		{
			StyleUtility.StyleDialogClosed -= OnStyleDialogClosed;
		}

		private void OnStyleDialogClosed(object sender, EventArgs e)
		{
			DeliverEvent(mSource, e);
		}

		private static object mSource = new object();
	}
}
