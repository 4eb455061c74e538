/*
 * Tracks whether the project's online reviews have changed since the last reset. The flag is set
 * when the OnlineReviews collection changes, or when the Title or IsClosed property of any review
 * in it changes, and IsChangedChanged is raised when the flag flips. mWatchedReviews records which
 * reviews carry property listeners, so each one can be unsubscribed on removal, on a collection
 * reset, or on Dispose. After Dispose clears mProject, IsChanged and ResetIsChanged throw
 * ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
	public class OnlineReviewChangeMonitor : ISimpleChangeMonitor, IDisposable
	{
		public OnlineReviewChangeMonitor(Project project)
		{
			if (project == null)
			{
				throw new ArgumentNullException("project");
			}

			mProject = project;
			mListener = new Listener(this);

			mWatchedReviews = new List<OnlineReview>();
			// Existing reviews are subscribed before the collection listener is added, so the
			// watched list starts out equal to the collection.
			foreach (OnlineReview review in mProject.OnlineReviews)
			{
				mWatchedReviews.Add(review);
				addEvents(review);
			}

			CollectionChangedEventManager.AddListener(mProject.OnlineReviews, mListener);
		}

		private Project mProject;
		private bool mIsChanged;
		private bool mIsChanging;

		private Listener mListener;
		/// <summary>
		/// Needed because a Reset notification carries no old items, so the reviews to unsubscribe
		/// must come from this list.
		/// </summary>
		private List<OnlineReview> mWatchedReviews;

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

			// Only a true-to-false change raises the event, after the lock is released.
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

			// This additional effort is needed to stay up to date on
			// non-essential properties (i.e., title, isclosed).
			// We wouldn't need to do this if we could guarantee that:
			// (1) the project OnlineReviews collection is readonly; or
			// (2) all change to the review collection are handled through
			//     changing the OnlineReviews themselves (as is the design
			//     goal, but, due to historical coding practice, not a
			//     guarantee)
			if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Replace runs this block and the next, so replacing review A with B unsubscribes
                // and drops A, then adds and subscribes B. A Move matches no block: the watched
                // set stays the same, but the flag is still set above.
                foreach (OnlineReview oldReview in e.OldItems)
                {
					removeEvents(oldReview);
					mWatchedReviews.Remove(oldReview);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (OnlineReview newReview in e.NewItems)
                {
					mWatchedReviews.Add(newReview);
					addEvents(newReview);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
				// Unsubscribes everything watched, then rebuilds the list from the collection's
				// current contents.
				foreach (OnlineReview review in mWatchedReviews)
				{
					removeEvents(review);
				}
				mWatchedReviews.Clear();
				foreach (OnlineReview review in mProject.OnlineReviews)
				{
					mWatchedReviews.Add(review);
					addEvents(review);
				}
            }
		}

		private void addEvents(OnlineReview review)
		{
			// Only these two property names are watched, so other property changes on a review do
			// not set the flag.
			PropertyChangedEventManager.AddListener(review, mListener, "Title");
			PropertyChangedEventManager.AddListener(review, mListener, "IsClosed");
		}

		private void removeEvents(OnlineReview review)
		{
			PropertyChangedEventManager.RemoveListener(review, mListener, "Title");
			PropertyChangedEventManager.RemoveListener(review, mListener, "IsClosed");
		}

		private void handleChange()
		{
			if (mProject == null)
			{
				return;
			}

			// The event fires only on the false-to-true flip, and after disposal the method does
			// nothing.
			bool priorState = IsChanged;
			mIsChanged = true;

			if (IsChanged != priorState)
			{
				OnIsChangedChanged(EventArgs.Empty);
			}
		}

		private class Listener : IWeakEventListener
		{
			public Listener(OnlineReviewChangeMonitor owner)
			{
				mOwner = owner;
			}

			private OnlineReviewChangeMonitor mOwner;

			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType == typeof(CollectionChangedEventManager))
				{
					NotifyCollectionChangedEventArgs ecce = e as NotifyCollectionChangedEventArgs;
					if (ecce != null)
					{
						mOwner.handleCollectionChange(ecce);
					}
					return true;
				}
				else if (managerType == typeof(PropertyChangedEventManager))
				{
					mOwner.handleChange();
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
					// Each review's property listeners are removed along with the collection
					// listener before mProject is cleared to mark the monitor disposed.
					CollectionChangedEventManager.RemoveListener(mProject.OnlineReviews, mListener);
					foreach (OnlineReview review in mWatchedReviews)
					{
						removeEvents(review);
					}
					mWatchedReviews.Clear();
					mProject = null;
				}
			}
		}

		#endregion
	}
}
