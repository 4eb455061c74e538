/*
 * An observable list that can also look items up by id. A List keeps the order, and a Dictionary
 * maps each id to its item and last known index. Items whose IAssignedIdentity reports no valid id
 * live only in the list; when the collection is built with handleIdChanges, it subscribes to their
 * IdAssigned event and adds them to the table once they have an id. Inserts, removals and moves
 * that shift items mark the stored indexes stale instead of rewriting them, and ensureIndexes
 * rebuilds them before index lookups. Each change raises PropertyChanged for Count and/or Item[]
 * plus a matching CollectionChanged event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class IndexingObservableCollectionTable<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged where T : class, IIdentifiedObject
	{
		#region Nested Types (1)

		/// <summary>
		/// Pairs an item with its position in mList. While mIndexesInvalid is true, that position
		/// may be out of date.
		/// </summary>
		private struct ItemInfo
		{
			#region Fields (2)

			public int Index;
			public T Item;

			#endregion Fields
		}

		#endregion Nested Types

		#region Fields (6)

		private List<T> mList;
		private Dictionary<long, ItemInfo> mTable;
		/// <summary>
		/// True after a change that shifted items, meaning the Index values in mTable may no longer
		/// match positions in mList.
		/// </summary>
		private bool mIndexesInvalid;
		/// <summary>
		/// When true, items added without a valid id are watched for IdAssigned so they can enter
		/// mTable later.
		/// </summary>
		private bool mHandleIdChanges;
		/// <summary>
		/// Backing delegates for the hand-written event accessors below.
		/// </summary>
		private PropertyChangedEventHandler PropertyChangedEvent;
		private NotifyCollectionChangedEventHandler CollectionChangedEvent;
		#endregion Fields

		#region Constructors (2)

		internal IndexingObservableCollectionTable()
			: this(false)
		{
		}

		internal IndexingObservableCollectionTable(bool handleIdChanges)
		{
			mList = new List<T>();
			mTable = new Dictionary<long, ItemInfo>();
			mHandleIdChanges = handleIdChanges;
		}

		#endregion Constructors

		#region Methods (25)

		// Public Methods (13) 

		public T GetById(long id)
		{
			// The Dictionary indexer throws KeyNotFoundException when the id is absent; TryGetById
			// is the non-throwing form.
			return mTable[id].Item;
		}

		public bool TryGetById(long id, out T item)
		{
			ItemInfo info;
			if (mTable.TryGetValue(id, out info))
			{
				item = info.Item;
				return true;
			}
			else
			{
				item = null;
				return false;
			}
		}

		public bool RemoveById(long id)
		{
			ItemInfo info;
			if (mTable.TryGetValue(id, out info))
			{
				// Goes through Remove, which finds the position and raises the change events.
				Remove(info.Item);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Replaces the stored item in place, keeping its position, when the id is already present,
		/// and appends otherwise. Items without a valid id are rejected with ArgumentException.
		/// </summary>
		public void AddOrReplaceById(T item)
		{
			if (!hasValidId(item))
			{
				throw new ArgumentException(Resources.InvalidOperationException_MissingId);
			}
			// Indexes must be current here, because info.Index is used as the list position for
			// the replacement.
			ensureIndexes();
			ItemInfo info;
			if (mTable.TryGetValue(item.Id, out info))
			{
				mTable[item.Id] = new ItemInfo { Item = item, Index = info.Index };
				mList[info.Index] = item;
				// Moves any IdAssigned subscription from the old item to the new one. For items
				// with a valid id, these calls do nothing.
				handleItemRemoved(info.Item);
				handleItemAdded(item);
				OnPropertyChanged("Item[]");
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, info.Item, info.Index));
			}
			else
			{
				Add(item);
			}
		}

		public int IndexOfId(long id)
		{
			// Rebuilds stale indexes first, so the returned position matches mList.
			ensureIndexes();
			ItemInfo info;
			if (mTable.TryGetValue(id, out info))
			{
				return info.Index;
			}
			else
			{
				return -1;
			}
		}

		public bool ContainsId(long id)
		{
			// Needs no index rebuild, because it only checks whether the key exists.
			return mTable.ContainsKey(id);
		}

		public void Move(int oldIndex, int newIndex)
		{
			// Moving an item to its own position changes nothing and raises no events.
			if (oldIndex != newIndex)
			{
				T item = mList[oldIndex];
				mList.RemoveAt(oldIndex);
				mList.Insert(newIndex, item);
				// Every item between the two positions shifts, so all stored indexes are marked
				// stale rather than fixed one by one.
				mIndexesInvalid = true;
				OnPropertyChanged("Item[]");
				// Arguments go in the order item, new index, old index, which is the order this
				// Move constructor takes.
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex));
			}
		}

		/// <summary>
		/// Walks every list position and writes it into that item's table entry, skipping items
		/// without a valid id because they have no entry. The cost is linear in Count, paid once
		/// after any number of shifting changes.
		/// </summary>
		private void ensureIndexes()
		{
			if (mIndexesInvalid)
			{
				for (int i = mList.Count - 1; i >= 0; --i)
				{
					if (hasValidId(mList[i]))
					{
						// ItemInfo is a struct, so the copy is changed and then written back to
						// the table.
						ItemInfo item = mTable[mList[i].Id];
						item.Index = i;
						mTable[mList[i].Id] = item;
					}
				}
				mIndexesInvalid = false;
			}
		}

		/// <summary>
		/// Items that do not implement IAssignedIdentity always count as having a valid id; only
		/// implementers can report lacking one.
		/// </summary>
		private static bool hasValidId(T item)
		{
			IAssignedIdentity assignedId = item as IAssignedIdentity;
			return (assignedId == null || assignedId.HasValidId);
		}

		// IList<T> (13) 

		public int IndexOf(T item)
		{
			// A null item returns -1 instead of throwing.
			if (item == null)
			{
				return -1;
			}
			if (hasValidId(item))
			{
				// The position comes from the table by id, so a different object with the same id
				// yields the stored item's position.
				return IndexOfId(item.Id);
			}
			else
			{
				// Without a valid id, this falls back to a linear search using the items' Equals.
				return mList.IndexOf(item);
			}
		}

		public void Insert(int index, T item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			mList.Insert(index, item);
			// Only an insert before the end shifts later items. For example, with Count 3, an
			// insert at 3 makes Count 4, and 3 < 3 is false, so indexes stay valid.
			if (index < mList.Count - 1)
			{
				mIndexesInvalid = true;
			}
			if (hasValidId(item))
			{
				// An id that is already in the table makes Dictionary.Add throw ArgumentException.
				mTable.Add(item.Id, new ItemInfo { Item = item, Index = index });
			}
			handleItemAdded(item);
			OnPropertyChanged("Count");
			OnPropertyChanged("Item[]");
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		public void RemoveAt(int index)
		{
			T item = mList[index];
			mList.RemoveAt(index);
			handleItemRemoved(item);
			if (hasValidId(item))
			{
				mTable.Remove(item.Id);
			}
			// Removing the last item shifts nothing. For example, with Count 4, removing at 3
			// leaves Count 3, and 3 < 3 is false.
			if (index < mList.Count)
			{
				mIndexesInvalid = true;
			}
			OnPropertyChanged("Count");
			OnPropertyChanged("Item[]");
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
		}

		public T this[int index]
		{
			get
			{
				return mList[index];
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("item");
				}
				// The old item loses its subscription and table entry before the new item takes
				// the slot.
				T oldItem = this[index];
				handleItemRemoved(oldItem);
				if (hasValidId(oldItem))
				{
					mTable.Remove(oldItem.Id);
				}
				mList[index] = value;
				if (hasValidId(value))
				{
					// With a valid id, the new entry records its index directly.
					mTable.Add(value.Id, new ItemInfo { Item = value, Index = index });
				}
				else
				{
					if (index < mList.Count - 1)
					{
						mIndexesInvalid = true;
					}
				}
				handleItemAdded(value);
				OnPropertyChanged("Item[]");
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
			}
		}

		public void Add(T item)
		{
			// Appending through Insert shares its null check, table update and events.
			Insert(mList.Count, item);
		}

		public void Clear()
		{
			foreach (T item in mList)
			{
				handleItemRemoved(item);
			}
			mList.Clear();
			mTable.Clear();
			// With both stores empty, nothing can be stale. A single Reset is raised instead of
			// one removal per item.
			mIndexesInvalid = false;
			OnPropertyChanged("Count");
			OnPropertyChanged("Item[]");
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public bool Contains(T item)
		{
			if (item == null)
			{
				return false;
			}
			if (hasValidId(item))
			{
				ItemInfo info;
				// True only if the table holds this exact instance, not merely another object with
				// the same id.
				return mTable.TryGetValue(item.Id, out info) && ReferenceEquals(info.Item, item);
			}
			return mList.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			mList.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return mList.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(T item)
		{
			// Uses IndexOf, so for items with a valid id the position comes from the table.
			int index = IndexOf(item);
			if (index >= 0)
			{
				RemoveAt(index);
				return true;
			}
			else
			{
				return false;
			}
		}

		// IEnumerable<T> (1) 

		public IEnumerator<T> GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		#region IList Members

		int IList.Add(object value)
		{
			Add(checkType(value));
			// The position where Add appended, which is the last slot.
			return mList.Count - 1;
		}

		bool IList.Contains(object value)
		{
			return Contains(checkType(value));
		}

		int IList.IndexOf(object value)
		{
			return IndexOf(checkType(value));
		}

		void IList.Insert(int index, object value)
		{
			Insert(index, checkType(value));
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		void IList.Remove(object value)
		{
			Remove(checkType(value));
		}

		object IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				this[index] = checkType(value);
			}
		}

		/// <summary>
		/// Null passes through as null, so Insert and the indexer throw ArgumentNullException,
		/// while Contains and IndexOf return false and -1. A non-null value of another type throws
		/// ArgumentException.
		/// </summary>
		private T checkType(object value)
		{
			if (value == null)
			{
				return null;
			}
			T t = value as T;
			if (t != null)
			{
				return t;
			}
			else
			{
				throw new ArgumentException("Invalid type.");
			}
		}

		#endregion

		#region ICollection Members

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)mList).CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return ((ICollection)mList).IsSynchronized; }
		}

		object ICollection.SyncRoot
		{
			get { return ((ICollection)mList).SyncRoot; }
		}

		// IEnumerable Members

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		private void handleItemAdded(T item)
		{
			// Subscribes only when tracking is on and the item still lacks a valid id.
			if (mHandleIdChanges && !hasValidId(item))
			{
				IAssignedIdentity assignedId = item as IAssignedIdentity;
				if (assignedId != null)
				{
					assignedId.IdAssigned += item_IdAssigned;
				}
			}
		}

		private void handleItemRemoved(T oldItem)
		{
			// Mirrors handleItemAdded so the event handler is detached from items that leave the
			// collection.
			if (mHandleIdChanges && !hasValidId(oldItem))
			{
				IAssignedIdentity assignedId = oldItem as IAssignedIdentity;
				if (assignedId != null)
				{
					assignedId.IdAssigned -= item_IdAssigned;
				}
			}
		}

		#region Events

		public event PropertyChangedEventHandler PropertyChanged
		{
			// Lock-free add: the handler is combined with the current delegate and published with
			// CompareExchange, retrying whenever another thread changed the field in between.
			add
			{
				PropertyChangedEventHandler old, now;
				do
				{
					old = PropertyChangedEvent;
					PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(old, value);
					now = Interlocked.CompareExchange(ref PropertyChangedEvent, combined, old);
				}
				while (old != now);
			}
			remove
			{
				PropertyChangedEventHandler old, now;
				do
				{
					old = PropertyChangedEvent;
					PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)Delegate.Remove(old, value);
					now = Interlocked.CompareExchange(ref PropertyChangedEvent, remaining, old);
				}
				while (old != now);
			}
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			// Same compare-and-retry pattern as PropertyChanged, applied to the collection-changed
			// delegate.
			add
			{
				NotifyCollectionChangedEventHandler handler, newValue;
				do
				{
					handler = CollectionChangedEvent;
					NotifyCollectionChangedEventHandler combined = (NotifyCollectionChangedEventHandler)Delegate.Combine(handler, value);
					newValue = Interlocked.CompareExchange(ref CollectionChangedEvent, combined, handler);
				}
				while (handler != newValue);
			}
			remove
			{
				NotifyCollectionChangedEventHandler handler, newValue;
				do
				{
					handler = CollectionChangedEvent;
					NotifyCollectionChangedEventHandler remaining = (NotifyCollectionChangedEventHandler)Delegate.Remove(handler, value);
					newValue = Interlocked.CompareExchange(ref CollectionChangedEvent, remaining, handler);
				}
				while (handler != newValue);
			}
		}
		
		#endregion
		#region INotifyPropertyChanged Members

		protected void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// The delegate is read into a local once, so a concurrent unsubscribe cannot turn it
			// null between the check and the call.
			PropertyChangedEventHandler handler = PropertyChangedEvent;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion

		#region INotifyCollectionChanged Members

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			NotifyCollectionChangedEventHandler handler = CollectionChangedEvent;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion
		/// <summary>
		/// When a tracked item receives its id, it enters the table at its current list position,
		/// found by linear search. The handler then unsubscribes itself, so it runs once per item.
		/// </summary>
		void item_IdAssigned(object sender, EventArgs e)
		{
			T item = (T)sender;
			mTable.Add(item.Id, new ItemInfo
			{
				Item = item,
				Index = mList.IndexOf(item)
			});
			((IAssignedIdentity)sender).IdAssigned -= item_IdAssigned;
		}
		#endregion Methods
	}
}
