/*
 * Presents an unsorted list as a read-only list kept in sorted order. The constructor copies and
 * sorts the inner list, then listens to it through a weak event manager. Each add, remove or
 * replace is applied to the sorted copy as single Add or Remove notifications, and a reset sorts
 * everything again. Order comes from CompareItems, which derived classes override; null items
 * always sort first. Every change method throws NotSupportedException, because the copy only
 * mirrors the inner list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Wraps a list that is unsorted with a list that is sorted.
	/// </summary>
	/// <typeparam name="T">The item type.</typeparam>
	internal class SortedWrapperList<T> : NotifyPropertyChanged, IList<T>, INotifyCollectionChanged, IDisposable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SortedWrapperList&lt;T>"/> class.
		/// </summary>
		/// <param name="innerList">The list to wrap.</param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public SortedWrapperList(IList<T> innerList)
		{
			// A null list is rejected before any listener is attached.
			if(innerList == null)
				throw new ArgumentNullException("innerList");

			// The field keeps the listener alive for as long as this list lives; the weak event
			// manager holds only a weak reference to it.
			mListener = new Listener(this);
			mInnerList = innerList;
			// The starting capacity is 20 more than the current count, so the first 20 additions
			// need no regrowth.
			mSortedList = new List<T>(innerList.Count + 20);

			INotifyCollectionChanged notifyCollectionChanged = mInnerList as INotifyCollectionChanged;
			if(notifyCollectionChanged != null)
				CollectionChangedEventManager.AddListener(notifyCollectionChanged, mListener);

			// Resort calls the overridable CompareItems before a derived constructor's body runs,
			// so an override must not depend on fields that body sets.
			Resort();
		}

		///<summary>
		///Releases unmanaged and - optionally - managed resources.
		///</summary>
		public void Dispose()
		{
			// There is no finalizer, so the inner list stops being watched only when Dispose is
			// called.
			Dispose(true);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				INotifyCollectionChanged notifyCollectionChanged = mInnerList as INotifyCollectionChanged;
				if (notifyCollectionChanged != null)
					CollectionChangedEventManager.RemoveListener(notifyCollectionChanged, mListener);
			}
		}

		#region IList<T> Members

		/// <summary>
		/// Determines the index of a specific item in the list.
		/// </summary>
		/// <param name="item">The object to locate.</param>
		/// <returns>The index of <paramref name="item"/> if found in the list; otherwise, -1.</returns>
		public int IndexOf(T item)
		{
			// Searches the sorted copy, so the index follows sorted order, not the position in the
			// inner list.
			return mSortedList.IndexOf(item);
		}

		/// <summary>
		/// Inserts an item to the list at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
		/// <param name="item">The object to insert into the list.</param>
		void IList<T>.Insert(int index, T item)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		void IList<T>.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the item at the specified index.
		/// </summary>
		/// <returns>The item at the index.</returns>
		public T this[int index]
		{
			get { return mSortedList[index]; }
		}

		/// <summary>
		/// Gets or sets the item at the specified index.
		/// </summary>
		/// <returns>The item at the index.</returns>
		/// <exception cref="NotSupportedException">Always thrown.</exception>
		T IList<T>.this[int index]
		{
			get { return this[index]; }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		/// <param name="item">The object to add to the collection.</param>
		/// <exception cref="NotSupportedException">Always thrown.</exception>
		void ICollection<T>.Add(T item)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		/// <exception cref="NotSupportedException">Always thrown.</exception>
		void ICollection<T>.Clear()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Determines whether the collection contains a specific value.
		/// </summary>
		/// <param name="item">The object to locate in the collection.</param>
		/// <returns>
		/// 	<c>true</c> if <paramref name="item"/> is found in the collection; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(T item)
		{
			return mSortedList.Contains(item);
		}

		/// <summary>
		/// Copies the elements of the collection to an array, starting at a particular array index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the elements copied from collection. The <see cref="Array"/> must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
		public void CopyTo(T[] array, int arrayIndex)
		{
			mSortedList.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the number of elements contained in the collection.
		/// </summary>
		public int Count
		{
			get { return mSortedList.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get { return true; }
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the collection.
		/// </summary>
		/// <param name="item">The object to remove from the collection.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="item"/> was successfully removed from the collection; otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="NotSupportedException">Always thrown.</exception>
		bool ICollection<T>.Remove(T item)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="IEnumerator&lt;T&gt;"/> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<T> GetEnumerator()
		{
			return mSortedList.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Resorts the collection.
		/// </summary>
		protected void Resort()
		{
			// Rebuilds the copy from scratch, so it recovers from any change the incremental path
			// did not mirror.
			mSortedList.Clear();
			foreach(T item in mInnerList)
				mSortedList.Add(item);

			// List.Sort is not stable, so items that compare equal may end up in any order.
			mSortedList.Sort(compareItemsWrapper);

			OnPropertyChanged("Count");
			OnPropertyChanged("Item[]");
			// A single Reset tells bound views to reread the whole list rather than track
			// positions.
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Compares two items for sorting.
		/// </summary>
		/// <param name="a">The first item to compare.</param>
		/// <param name="b">The second item to compare</param>
		/// <returns>Zero if <paramref name="a"/> and <paramref name="b"/> are equal; a value greater
		/// than zero if <paramref name="a"/> comes after <paramref name="b"/>; or a value less than
		/// zero if <paramref name="a"/> comes before <paramref name="b"/>.</returns>
		private int compareItemsWrapper(T a, T b)
		{
			// Nulls never reach CompareItems: a null sorts before any item, and two nulls are
			// equal.
			if(a == null)
			{
				if(b == null)
					return 0;
				else
					return -1;
			}
			else
			{
				if(b == null)
					return 1;
				else
					return CompareItems(a, b);
			}
		}

		/// <summary>
		/// Compares two items for sorting.
		/// </summary>
		/// <param name="a">The first item to compare.</param>
		/// <param name="b">The second item to compare</param>
		/// <returns>Zero if <paramref name="a"/> and <paramref name="b"/> are equal; a value greater
		/// than zero if <paramref name="a"/> comes after <paramref name="b"/>; or a value less than
		/// zero if <paramref name="a"/> comes before <paramref name="b"/>.</returns>
		protected virtual int CompareItems(T a, T b)
		{
			return Comparer<T>.Default.Compare(a, b);
		}

		/// <summary>
		/// Each changed item raises its own Count, Item[] and collection events, so a change of
		/// three items produces three notifications.
		/// </summary>
		private void handleCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			int index;

			if(e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
			{
				// Items are found by IndexOf in the sorted copy, because the inner list's old
				// index does not match the sorted index; an item not present is skipped with no
				// event.
				foreach (T item in e.OldItems)
				{
					index = mSortedList.IndexOf(item);
					if (index >= 0)
					{
						mSortedList.RemoveAt(index);

						OnPropertyChanged("Count");
						OnPropertyChanged("Item[]");
						OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
					}
				}
			}

			// A Replace removes the old items above and then inserts the new ones at their sorted
			// positions. A Move changes nothing here, since the order comes from the comparer, not
			// from the inner list.
			if(e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
				foreach(T item in e.NewItems)
				{
					index = findNewItemIndex(item);
					// Inserting at the binary search position keeps the copy sorted without a full
					// sort.
					mSortedList.Insert(index, item);

					OnPropertyChanged("Count");
					OnPropertyChanged("Item[]");
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
				}

			// A Reset carries no items, so the whole copy is rebuilt.
			if(e.Action == NotifyCollectionChangedAction.Reset)
				Resort();
		}

		/// <summary>
		/// Binary search for the insert position. With the default comparer on [1, 3, 5] and new
		/// item 4: middle 1 (3) gives i = 2, middle 2 (5) gives j = 1, the loop ends and 4 goes in
		/// at 2, giving [1, 3, 4, 5].
		/// </summary>
		private int findNewItemIndex(T newItem)
		{
			// An empty list takes the item at position 0 without any comparison.
			if(mSortedList.Count == 0)
				return 0;

			int i = 0;
			int j = mSortedList.Count - 1;

			int comparison;
			do
			{
				int middle = (j + i) / 2;
				comparison = compareItemsWrapper(newItem, mSortedList[middle]);

				// On an equal comparison the item goes at that middle index, in front of the equal
				// item it matched.
				if(comparison > 0)
					i = middle + 1;
				else if(comparison < 0)
					j = middle - 1;
				else
					return middle;
			} while(i <= j && comparison != 0);

			// When the loop ends without a match, i is the first position whose item sorts after
			// the new one, or Count if none does.
			return i;
		}

		/// <summary>
		/// Occurs when the collection has been changed.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Raises the <see cref="CollectionChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="NotifyCollectionChangedEventArgs"/> containing event arguments.</param>
		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			NotifyCollectionChangedEventHandler handler = CollectionChanged;
			if (handler != null)
				handler(this, e);
		}

		private IList<T> mInnerList;
		private List<T> mSortedList;
		private Listener mListener;

		private class Listener : IWeakEventListener
		{
			private SortedWrapperList<T> mOwner;

			public Listener(SortedWrapperList<T> owner)
			{
				mOwner = owner;
			}

			#region IWeakEventListener Members

			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType == typeof(CollectionChangedEventManager))
				{
					// An event that carries other arguments is treated as a Reset, so the list is
					// fully sorted again.
					mOwner.handleCollectionChanged(e as NotifyCollectionChangedEventArgs ??
						new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
					// Returning true tells the manager that the event was handled.
					return true;
				}
				else
					return false;
			}

			#endregion
		}
	}
}
