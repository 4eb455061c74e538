/*
 * Keeps a flag that records whether the project's OrsInvitees collection has changed since the
 * last reset, and raises IsChangedChanged whenever that flag flips. It listens through
 * CollectionChangedEventManager with a private listener. Dispose removes that listener and clears
 * mProject, after which IsChanged and ResetIsChanged throw ObjectDisposedException.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
	public class OrsInviteeChangeMonitor : ISimpleChangeMonitor, IDisposable
	{
		public OrsInviteeChangeMonitor(Project project)
		{
			if (project == null)
			{
				throw new ArgumentNullException("project");
			}

			mProject = project;
			mListener = new Listener(this);
			CollectionChangedEventManager.AddListener(mProject.OrsInvitees, mListener);
		}

		private Project mProject;
		private bool mIsChanged;
		private bool mIsChanging;

		/// <summary>
		/// The event manager holds its listeners only weakly, so this field keeps the listener
		/// alive for as long as the monitor.
		/// </summary>
		private Listener mListener;

		public bool IsChanged
		{
			get
			{
				checkDisposed();
				return mIsChanged;
			}
		}

		public void ResetIsChanged()
		{
			checkDisposed();

			// Only a true-to-false change raises the event, and it is raised after the lock is
			// released.
			bool priorState = IsChanged;
			lock (mProject.StateChangeLock)
			{
				if (mIsChanging)
				{
					throw new InvalidOperationException(Resources.InvalidOperationException_CannotResetStateIsChangedWhileWorking);
				}

				try
				{
					mIsChanging = true;
					mIsChanged = false;
				}
				finally
				{
					mIsChanging = false;
				}
			}

			if (IsChanged != priorState)
			{
				OnIsChangedChanged(EventArgs.Empty);
			}
		}

		private void OnIsChangedChanged(EventArgs e)
		{
			EventHandler handlers = IsChangedChanged;
			if (handlers != null)
			{
				handlers(this, e);
			}
		}
		public event EventHandler IsChangedChanged;

		private void handleCollectionChange(NotifyCollectionChangedEventArgs e)
		{
			handleChange();
		}

		/// <summary>
		/// Any collection action counts as a change, and after disposal the method does nothing.
		/// The event fires only on the false-to-true flip, so repeated changes raise it once until
		/// the next reset.
		/// </summary>
		private void handleChange()
		{
			if (mProject == null)
			{
				return;
			}

			bool priorState = IsChanged;
			mIsChanged = true;

			if (IsChanged != priorState)
			{
				OnIsChangedChanged(EventArgs.Empty);
			}
		}

		private class Listener : IWeakEventListener
		{
			public Listener(OrsInviteeChangeMonitor owner)
			{
				mOwner = owner;
			}

			private OrsInviteeChangeMonitor mOwner;

			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType == typeof(CollectionChangedEventManager))
				{
					NotifyCollectionChangedEventArgs ecce = e as NotifyCollectionChangedEventArgs;
					if (ecce != null)
					{
						mOwner.handleCollectionChange(ecce);
					}
					// Returns true for collection events even when the arguments are of another
					// type, and false for any other manager.
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		#region Object liveness/disposal

		private void checkDisposed()
		{
			if (mProject == null)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (mProject != null)
				{
					CollectionChangedEventManager.RemoveListener(mProject.OrsInvitees, mListener);
					mProject = null;
				}
			}
		}

		#endregion
	}
}
