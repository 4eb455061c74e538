using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Provides a weak event handler for changes of an <seealso cref="ActionController"/>.
	/// </summary>
	public class ControllerChangeEventWatcher : IDisposable
	{
		private ActionController mController;
		private Listener mListener;

		/// <summary>
		/// Initializes a ControllerChangeEventWatcher instance to watch the specified
		/// controller.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="controller"/> is <c>null</c>.
		/// </exception>
		public ControllerChangeEventWatcher(ActionController controller)
		{
			if (controller == null)
				throw new ArgumentNullException("controller");

			mController = controller;

			mListener = new Listener(this);
			ControllerJournalChangedEventManager.AddListener(mController, mListener);
		}

		private void handleChange()
		{
			if (mController == null)
				return;

			OnControllerStateChanged(EventArgs.Empty);
		}

		#region IDisposable Members

		/// <summary>
		/// Immediately deregisters the change event listener.
		/// </summary>
		/// <remarks>
		/// Call <see cref="Dispose()"/> if the instance is still referenced to,
		/// otherwise you can't dispose it. Note that you can use the GC even if
		/// this instance is not disposed, the automatic dereferencing is only
		/// left out as a optimization path for deterministic disposing.
		/// </remarks>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Immediately deregisters the change event listener.
		/// </summary>
		/// <remarks>
		/// Call <see cref="Dispose()"/> if the instance is still referenced to,
		/// otherwise you can't dispose it. Note that you can use the GC even if
		/// this instance is not disposed, the automatic dereferencing is only
		/// left out as a optimization path for deterministic disposing.
		/// </remarks>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing && mController != null)
			{
				ControllerJournalChangedEventManager.RemoveListener(mController, mListener);
				mController = null;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Raises the <see cref="ControllerStateChanged"/> event.
		/// </summary>
		/// <param name="e">Additional event data.</param>
		protected virtual void OnControllerStateChanged(EventArgs e)
		{
			EventHandler handler = ControllerStateChanged;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raised every time some change occured in the controller.
		/// </summary>
		/// <remarks>
		/// The event is raised for changes like adding new edit actions,
		/// doing one undo step and so on.
		/// </remarks>
		public event EventHandler ControllerStateChanged;

		#endregion

		private class Listener : IWeakEventListener
		{
			private ControllerChangeEventWatcher mOwner;

			public Listener(ControllerChangeEventWatcher owner)
			{
				mOwner = owner;
			}

			#region IWeakEventListener Members

			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType == typeof(ControllerJournalChangedEventManager))
				{
					mOwner.handleChange();

					return true;
				}
				else
					return false;
			}

			#endregion
		}
	}
}
