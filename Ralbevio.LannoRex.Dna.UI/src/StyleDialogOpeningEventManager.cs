/*
 * Routes the static StyleUtility.StyleDialogOpening event to weakly held listeners. The event has
 * no source object, so every listener is registered against one private placeholder object.
 * WeakEventManager calls StartListening for the first listener and StopListening after the last
 * one.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class StyleDialogOpeningEventManager : WeakEventManager
	{
		/// <summary>
		/// Created on first use and registered per type, so every call reaches one shared manager.
		/// </summary>
		private static StyleDialogOpeningEventManager CurrentManager
		{
			get
			{
				Type type = typeof(StyleDialogOpeningEventManager);
				StyleDialogOpeningEventManager manager = GetCurrentManager(type) as StyleDialogOpeningEventManager;
				if (manager == null)
				{
					manager = new StyleDialogOpeningEventManager();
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
			StyleUtility.StyleDialogOpening += OnStyleDialogOpening;
		}

		protected override void StopListening(object source)
		{
			StyleUtility.StyleDialogOpening -= OnStyleDialogOpening;
		}

		private void OnStyleDialogOpening(object sender, EventArgs e)
		{
			DeliverEvent(mSource, e);
		}

		private static object mSource = new object();
	}
}
