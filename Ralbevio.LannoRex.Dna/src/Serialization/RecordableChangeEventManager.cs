/*
 * Delivers Project.RecordableChange to listeners through WPF weak events, so a listener is not
 * kept alive merely because the project is. The single manager is created lazily and registered
 * with WeakEventManager. It hooks a project's event when that project gets its first listener and
 * unhooks it after the last listener is removed.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.Serialization
{
	internal class RecordableChangeEventManager : WeakEventManager
	{
		private static RecordableChangeEventManager CurrentManager
		{
			get
			{
				Type managerType = typeof(RecordableChangeEventManager);
				RecordableChangeEventManager manager = WeakEventManager.GetCurrentManager(managerType) as RecordableChangeEventManager;
				if (manager == null)
				{
					manager = new RecordableChangeEventManager();
					WeakEventManager.SetCurrentManager(managerType, manager);
				}
				return manager;
			}
		}

		public static void AddListener(Project source, IWeakEventListener listener)
		{
			CurrentManager.ProtectedAddListener(source, listener);
		}

		public static void RemoveListener(Project source, IWeakEventListener listener)
		{
			CurrentManager.ProtectedRemoveListener(source, listener);
		}

		protected override void StartListening(object source)
		{
			((Project)source).RecordableChange += OnRecordableChange;
		}

		protected override void StopListening(object source)
		{
			((Project)source).RecordableChange -= OnRecordableChange;
		}

		private void OnRecordableChange(object sender, RecordableChangeEventArgs e)
		{
			// DeliverEvent passes the event to every listener still alive for this sender.
			DeliverEvent(sender, e);
		}
	}
}
