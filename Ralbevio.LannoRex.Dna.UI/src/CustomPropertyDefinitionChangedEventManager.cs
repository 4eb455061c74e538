/*
 * Forwards CustomPropertyDefinition.PropertyChanged to IWeakEventListener listeners through the
 * WPF weak event pattern, so a definition does not hold strong references to its listeners. One
 * manager instance is created lazily and registered with WeakEventManager.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	class CustomPropertyDefinitionChangedEventManager : WeakEventManager
	{
		/// <summary>
		/// Reuses the registered manager if one exists; otherwise it creates one and registers it
		/// under this type.
		/// </summary>
		private static CustomPropertyDefinitionChangedEventManager CurrentManager
		{
			get
			{
				Type managerType = typeof(CustomPropertyDefinitionChangedEventManager);
				CustomPropertyDefinitionChangedEventManager manager = GetCurrentManager(managerType) as CustomPropertyDefinitionChangedEventManager;
				if(manager == null)
				{
					manager = new CustomPropertyDefinitionChangedEventManager();
					SetCurrentManager(managerType, manager);
				}
				return manager;
			}
		}

		public static void AddListener(CustomPropertyDefinition source, IWeakEventListener listener)
		{
			CurrentManager.ProtectedAddListener(source, listener);
		}

		public static void RemoveListener(CustomPropertyDefinition source, IWeakEventListener listener)
		{
			CurrentManager.ProtectedRemoveListener(source, listener);
		}

		/// <summary>
		/// WeakEventManager calls this when the first listener is added for a source, and calls
		/// StopListening when the last one is removed.
		/// </summary>
		protected override void StartListening(object source)
		{
			((CustomPropertyDefinition) source).PropertyChanged += OnPropertyChanged;
		}

		protected override void StopListening(object source)
		{
			((CustomPropertyDefinition)source).PropertyChanged -= OnPropertyChanged;
		}

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// DeliverEvent calls ReceiveWeakEvent, with this manager's type, on each listener
			// registered for the sender.
			this.DeliverEvent(sender, e);
		}
	}
}
