/*
 * Routes a requirement facade's CustomPropertyChanged event to listeners through the WPF weak
 * event pattern, so the facade holds a reference only to this manager's handler and not to the
 * listeners. AddListener and RemoveListener go through a lazily created manager. The base class
 * calls StartListening when a source gets its first listener and StopListening when its last
 * listener leaves. OnCustomPropertyChanged passes each raised event to DeliverEvent, which calls
 * ReceiveWeakEvent on the listeners that are still alive.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Custom WeakEventManager for the CustomPropertyChanged event of requirements.
	/// </summary>
	internal class CustomPropertyChangedEventManager : WeakEventManager
	{

		#region Constructors

		/// <summary>
		/// Accessor for the static manage instance.
		/// </summary>
		private static CustomPropertyChangedEventManager CurrentManager
		{
			get
			{
				System.Type managerType = typeof(CustomPropertyChangedEventManager);
				// The base class stores the registered manager, so the first access creates and
				// registers one and later accesses reuse it.
				CustomPropertyChangedEventManager manager = WeakEventManager.GetCurrentManager(managerType) as CustomPropertyChangedEventManager;

				// if there's no manager object, create one
				if (manager == null)
				{
					manager = new CustomPropertyChangedEventManager();
					WeakEventManager.SetCurrentManager(managerType, manager);
				}

				return manager;
			}
		}

		#endregion

		/// <summary>
		/// Add a listener to this manager
		/// </summary>
		/// <param name="source">Source of the event...</param>
		/// <param name="listener">Listener for the event...</param>
		public static void AddListener(RequirementFacade source, IWeakEventListener listener)
		{
			CurrentManager.ProtectedAddListener(source, listener);
		}

		/// <summary>
		/// Remove a listener from this manager
		/// </summary>
		/// <param name="source">Source of the event...</param>
		/// <param name="listener">Listener for the event...</param>
		public static void RemoveListener(RequirementFacade source, IWeakEventListener listener)
		{
			CurrentManager.ProtectedRemoveListener(source, listener);
		}

		/// <summary>
		/// <see cref="WeakEventManager.StartListening"/>
		/// </summary>
		protected override void StartListening(object source)
		{
			((RequirementFacade)source).CustomPropertyChanged += new EventHandler<CustomPropertyChangedEventArgs>(OnCustomPropertyChanged);
		}

		/// <summary>
		/// <see cref="WeakEventManager.StopListening"/>
		/// </summary>
		protected override void StopListening(object source)
		{
			((RequirementFacade)source).CustomPropertyChanged -= new EventHandler<CustomPropertyChangedEventArgs>(OnCustomPropertyChanged);
		}

		/// <summary>
		/// Hooked to every source's event; the sender is passed on so that DeliverEvent reaches
		/// only the listeners registered for that source.
		/// </summary>
		private void OnCustomPropertyChanged(object sender, CustomPropertyChangedEventArgs e)
		{
			DeliverEvent(sender, e);
		}
	}
}
