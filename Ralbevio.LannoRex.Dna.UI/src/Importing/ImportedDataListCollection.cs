/*
 * Presents a read-only, change-notifying view over a ListCollectionView of imported rows for
 * binding, and substitutes a single placeholder item from the manager once a change leaves the
 * source empty. It listens to the source's collection and property change events through weak
 * event managers, so the view does not keep this wrapper alive, and raises them again as its own.
 * While the placeholder array is set, every read member (indexer, Count, IndexOf, enumeration,
 * CopyTo) answers from it instead of the source. All mutating members throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	internal sealed class ImportedDataListCollection : NotifyPropertyChanged, IList<ImportedDataItem>, IList, INotifyCollectionChanged, IWeakEventListener
	{
		private ListCollectionView mSource;
		private ImportedDataManager mManager;
		/// <summary>
		/// Holds exactly one placeholder item while the source is empty after a change, and is null
		/// otherwise; it starts null, so no placeholder appears until the first collection change
		/// arrives.
		/// </summary>
		private ImportedDataItem[] mDummyItems;
		private object mSyncRoot;

		internal ImportedDataListCollection(ListCollectionView source, ImportedDataManager manager)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			if (manager == null)
				throw new ArgumentNullException("manager");

			mSource = source;
			mManager = manager;

			CollectionChangedEventManager.AddListener(source, this);
			PropertyChangedEventManager.AddListener(source, this, String.Empty);
		}

		/// <summary>
		/// Swaps the current placeholder for whatever the manager's DummyItem now returns and
		/// reports it as a Replace at index 0; does nothing when no placeholder is shown.
		/// </summary>
		internal void Reset()
		{
			if (mDummyItems != null)
			{
				var old = mDummyItems[0];
				mDummyItems = new ImportedDataItem[] { mManager.DummyItem };
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, mDummyItems[0], old, 0));
			}
		}

		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(CollectionChangedEventManager))
			{
				var eventArgs = e as NotifyCollectionChangedEventArgs;
				// The placeholder is removed before the source's event is forwarded so that the
				// indices in the forwarded arguments line up with the source; for example, when an
				// empty source gains one row, listeners first see a Remove of the placeholder at 0
				// and then the source's Add at 0.
				if (mDummyItems != null && mSource.Count > 0)
				{
					var old = mDummyItems[0];

					mDummyItems = null;

					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, old, 0));
				}

				if (eventArgs != null)
				{
					OnCollectionChanged(eventArgs);
				}
				else
				{
					// Event arguments of any other type become a Reset, so listeners re-read the
					// whole list.
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
				}

				// Checked after forwarding, so a source that has just become empty is followed by
				// an Add of the placeholder at 0.
				if (mDummyItems == null && mSource.Count == 0)
				{
					mDummyItems = new ImportedDataItem[] { mManager.DummyItem };

					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)mDummyItems, 0));
				}

				return true;
			}
			else if (managerType == typeof(PropertyChangedEventManager))
			{
				var eventArgs = e as PropertyChangedEventArgs;
				if (eventArgs != null)
				{
					OnPropertyChanged(eventArgs);
				}
				else
				{
					// An empty property name tells bindings that all properties may have changed.
					OnPropertyChanged(String.Empty);
				}

				return true;
			}

			return false;
		}

		public ImportedDataItem this[int index]
		{
			get
			{
				if (mDummyItems != null)
					return mDummyItems[index];

				return (ImportedDataItem)mSource.GetItemAt(index);
			}
		}

		public int IndexOf(ImportedDataItem item)
		{
			if (mDummyItems != null)
			{
				if (item == mDummyItems[0])
					return 0;

				return -1;
			}

			return mSource.IndexOf(item);
		}

		void IList<ImportedDataItem>.Insert(int index, ImportedDataItem item)
		{
			throw new NotSupportedException();
		}

		void IList<ImportedDataItem>.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		ImportedDataItem IList<ImportedDataItem>.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		void ICollection<ImportedDataItem>.Add(ImportedDataItem item)
		{
			throw new NotSupportedException();
		}

		void ICollection<ImportedDataItem>.Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(ImportedDataItem item)
		{
			return IndexOf(item) != -1;
		}

		public void CopyTo(ImportedDataItem[] array, int arrayIndex)
		{
			((ICollection)this).CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get
			{
				if (mDummyItems != null)
					return mDummyItems.Length;

				return mSource.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		bool ICollection<ImportedDataItem>.Remove(ImportedDataItem item)
		{
			throw new NotSupportedException();
		}

		int IList.Add(object value)
		{
			throw new NotSupportedException();
		}

		void IList.Clear()
		{
			throw new NotSupportedException();
		}

		bool IList.Contains(object value)
		{
			return Contains((ImportedDataItem)value);
		}

		int IList.IndexOf(object value)
		{
			return IndexOf((ImportedDataItem)value);
		}

		public void Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		bool IList.IsFixedSize
		{
			get
			{
				return false;
			}
		}

		void IList.Remove(object value)
		{
			throw new NotSupportedException();
		}

		void IList.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		object IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		void ICollection.CopyTo(Array array, int index)
		{
			if (mDummyItems != null)
			{
				mDummyItems.CopyTo(array, index);
			}
			else
			{
				// A snapshot is built through the indexer, casting each source item, and then
				// copied to the target array in one call.
				var newArray = new ImportedDataItem[mSource.Count];

				for (int i = 0; i < newArray.Length; i++)
				{
					newArray[i] = this[i];
				}

				newArray.CopyTo(array, index);
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				// Created lazily; CompareExchange keeps only the first object if two threads race,
				// so every caller gets the same lock object.
				if (mSyncRoot == null)
					System.Threading.Interlocked.CompareExchange(ref mSyncRoot, new object(), null);

				return mSyncRoot;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			var handler = CollectionChanged;

			if (handler != null)
				handler(this, e);
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public IEnumerator<ImportedDataItem> GetEnumerator()
		{
			// Each source item is cast only as it is yielded, so a source item of another type
			// throws InvalidCastException partway through enumeration.
			if (mDummyItems != null)
				yield return mDummyItems[0];
			else
			{
				foreach (object item in mSource)
					yield return (ImportedDataItem)item;
			}
		}
	}
}
