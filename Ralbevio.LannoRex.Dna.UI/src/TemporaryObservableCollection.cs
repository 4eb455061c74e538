/*
 * Wraps an existing list behind the generic and non-generic list interfaces and forwards every
 * read and write straight to it. Collection and property change notifications from the wrapped
 * list are picked up through weak event managers and raised again with the wrapper as sender.
 * Bindings to the wrapper therefore see changes, while the wrapped list holds no strong reference
 * back to it. Unhook drops those subscriptions; after that, the wrapper still forwards calls but
 * no longer reports changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Provides an observable list wrapper that can have it's contents replaced without
	/// invalidating XAML bindings.
	/// </summary>
	/// <typeparam name="T">The type of item contained in the collection.</typeparam>
	/// <remarks>
	/// Because it is ok for an object in the binding path to be null, you can still refer
	/// to an underlying property on the wrapper if you really need to. But because of the
	/// way XAML bindings are bound, the index item properties will by default be referenced
	/// on this collection. So you may need to annotate the Path property with ElementName
	/// blocks like so:
	/// {Binding Path=Project.Categories/Category.Name, ElementName=TopCategory}
	/// For normal usage, you don't need to worry about this.
	/// </remarks>
	internal class TemporaryObservableCollection<T> : NotifyPropertyChanged, IList<T>, IList, INotifyCollectionChanged, IWeakEventListener
	{
		/// <summary>
		/// The wrapped list, set once in the constructor; every member delegates to it.
		/// </summary>
		private IList<T> mList;

		/// <summary>
		/// Initializes a new instance of the TemporaryObservableCollection.
		/// </summary>
		/// <param name="list">The underlying list that this collection will wrap.</param>
		public TemporaryObservableCollection(IList<T> list)
		{
			// The non-generic IList members cast mList to IList, so a list without that interface
			// is rejected here rather than failing later on a cast.
			if (!(list is IList))
				throw new ArgumentException(Properties.Resources.ArgumentException_InvalidList, "list");

			INotifyCollectionChanged listCollectionChanged = list as INotifyCollectionChanged;
			INotifyPropertyChanged listPropertyChanged = list as INotifyPropertyChanged;

			if (listCollectionChanged != null)
				CollectionChangedEventManager.AddListener(listCollectionChanged, this);
			if (listPropertyChanged != null)
			{
				// Only Count and indexer changes are forwarded; other property notifications of
				// the wrapped list are never subscribed.
				PropertyChangedEventManager.AddListener(listPropertyChanged, this, "Count");
				PropertyChangedEventManager.AddListener(listPropertyChanged, this, "Item[]");
			}

			mList = list;
		}

		/// <summary>
		/// This method unsubscribes events that are listened to on the underlying
		/// list, allowing this collection to be garbage collected. Call it when you want to change
		/// the underlying collection (for example when the dialog closes but the binding hasn't
		/// finished culling yet).
		/// </summary>
		public void Unhook()
		{
			// Removes exactly what the constructor added, so it must use the same list and the
			// same Count and Item[] names.
			INotifyCollectionChanged listCollectionChanged = mList as INotifyCollectionChanged;
			INotifyPropertyChanged listPropertyChanged = mList as INotifyPropertyChanged;

			if (listCollectionChanged != null)
				CollectionChangedEventManager.RemoveListener(listCollectionChanged, this);
			if (listPropertyChanged != null)
			{
				PropertyChangedEventManager.RemoveListener(listPropertyChanged, this, "Count");
				PropertyChangedEventManager.RemoveListener(listPropertyChanged, this, "Item[]");
			}
		}

		#region IList<T> Members

		public int IndexOf(T item)
		{
			return mList.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			mList.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			mList.RemoveAt(index);
		}

		public T this[int index]
		{
			get
			{
				return mList[index];
			}
			set
			{
				mList[index] = value;
			}
		}

		#endregion

		#region ICollection<T> Members

		public void Add(T item)
		{
			mList.Add(item);
		}

		public void Clear()
		{
			mList.Clear();
		}

		public bool Contains(T item)
		{
			return mList.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			mList.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get
			{
				return mList.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return mList.IsReadOnly;
			}
		}

		public bool Remove(T item)
		{
			return mList.Remove(item);
		}

		#endregion

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		#endregion

		#region IList Members

		/// <summary>
		/// The cast always succeeds because the constructor checked for IList; the returned index
		/// comes from the wrapped list.
		/// </summary>
		public int Add(object value)
		{
			return ((IList)mList).Add(value);
		}

		public bool Contains(object value)
		{
			return ((IList)mList).Contains(value);
		}

		public int IndexOf(object value)
		{
			return ((IList)mList).IndexOf(value);
		}

		public void Insert(int index, object value)
		{
			((IList)mList).Insert(index, value);
		}

		public bool IsFixedSize
		{
			get
			{
				return ((IList)mList).IsFixedSize;
			}
		}

		public void Remove(object value)
		{
			((IList)mList).Remove(value);
		}

		object IList.this[int index]
		{
			get
			{
				return ((IList)mList)[index];
			}
			set
			{
				((IList)mList)[index] = value;
			}
		}

		#endregion

		#region ICollection Members

		public void CopyTo(Array array, int index)
		{
			((IList)mList).CopyTo(array, index);
		}

		public bool IsSynchronized
		{
			get
			{
				return ((IList)mList).IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return ((IList)mList).SyncRoot;
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		#endregion

		#region INotifyCollectionChanged Members

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Raised with this wrapper as sender, not the wrapped list, so listeners see the
		/// collection they bound to.
		/// </summary>
		private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (CollectionChanged != null)
				CollectionChanged(this, e);
		}

		#endregion

		#region IWeakEventListener Members

		/// <summary>
		/// Called by the weak event managers. Returns true for the two managers this class
		/// subscribes to, even when the arguments are not of the expected type, and false for any
		/// other manager.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(CollectionChangedEventManager))
			{
				NotifyCollectionChangedEventArgs collectionEventArgs = e as NotifyCollectionChangedEventArgs;
				if (collectionEventArgs != null)
					OnCollectionChanged(collectionEventArgs);
				return true;
			}
			if (managerType == typeof(PropertyChangedEventManager))
			{
				PropertyChangedEventArgs propertyEventArgs = e as PropertyChangedEventArgs;
				// Hands the Count or Item[] change to the inherited OnPropertyChanged.
				if (propertyEventArgs != null)
					OnPropertyChanged(propertyEventArgs);
				return true;
			}

			return false;
		}

		#endregion
	}
}
