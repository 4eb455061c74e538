/*
 * Exposes an observable list of ActionExecutionInfo entries as a read-only list of the
 * ISystemAction each entry holds, without copying: every read goes to the wrapped list and takes
 * the entry's Action. The constructor subscribes to the list's change and property events and
 * raises them again from this object. In change notifications it converts item lists from entries
 * to actions, so listeners see the same element type the indexer returns. Every mutating IList
 * member throws NotSupportedException. The handler lists for both events are updated with a
 * compare-and-swap loop instead of a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
    /// <summary>
    /// Represents a read-only collection of <see cref="ISystemAction"/> objects.
    /// </summary>
    /// <remarks>
    /// <note>This class should be considered read-only. Modifying any data in instances
    /// of this class will result in undefined behavior.</note>
    /// </remarks>
    public sealed class ReadOnlyActionCollection : IList<ISystemAction>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private ObservableCollection<ActionExecutionInfo> mList;

        internal ReadOnlyActionCollection(ObservableCollection<ActionExecutionInfo> list)
        {
            // The wrapped list is shared, not copied, so later changes to it show through here.
            // Its events hold references to this wrapper's handlers, so the wrapper stays
            // reachable as long as the list does.
            mList = list;
            mList.CollectionChanged += new NotifyCollectionChangedEventHandler(mList_CollectionChanged);
            ((INotifyPropertyChanged)mList).PropertyChanged += new PropertyChangedEventHandler(mList_PropertyChanged);
        }

        /// <summary>
        /// Gets the index of a specific <see cref="ISystemAction"/> object.
        /// </summary>
        /// <param name="item">The <see cref="ISystemAction"/> to find.</param>
        /// <returns>The index of the specified <see cref="ISystemAction"/>.</returns>
        public int IndexOf(ISystemAction item)
        {
            // Count is read once into i. Matching is by reference on the action, so a different
            // but equal action is not found. Absence returns -1, which Contains relies on.
            for (int i = mList.Count, j = 0; j < i; j++)
            {
                if (ReferenceEquals(mList[j].Action, item))
                {
                    return j;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        /// <param name="index">The index of the item to retrieve.</param>
        /// <returns>The item at the specified index.</returns>
        public ISystemAction this[int index]
        {
            get
            {
                return mList[index].Action;
            }
        }

        /// <summary>
        /// Determines if a <see cref="ISystemAction"/> object is in the collection.
        /// </summary>
        /// <param name="item">The <see cref="ISystemAction"/> to search for.</param>
        /// <returns>True if the <see cref="ISystemAction"/> is found; otherwise, false.</returns>
        public bool Contains(ISystemAction item)
        {
            return IndexOf(item) != -1;
        }

        /// <summary>
        /// Copies the <see cref="ISystemAction"/> objects to a single-dimensional array, starting
        /// at the specified array index.
        /// </summary>
        /// <param name="array">The array to which element are to be copied.</param>
        /// <param name="arrayIndex">The zero-based index in the destination array at which copying begins.</param>
        public void CopyTo(ISystemAction[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, Resources.ArgumentOutOfRangeException_MustBeNonNegative);
            }
            if (array.Rank > 1)
            {
                throw new ArgumentException(Resources.ArgumentException_ArrayMustBeSingleDimensional, "array");
            }
            // Checks room for every action before any write. Example: with length 5, arrayIndex 2
            // and 4 actions, 2 + 4 = 6 > 5, so it throws.
            if (arrayIndex + mList.Count > array.Length)
            {
                throw new ArgumentException(Resources.ArgumentException_NotEnoughSpaceFromIndexInArray);
            }
            foreach (ActionExecutionInfo info in mList)
            {
                array[arrayIndex++] = info.Action;
            }
        }

        /// <summary>
        /// Gets the number of items in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator<ISystemAction> GetEnumerator()
        {
            // Deferred: each entry's Action is read as enumeration proceeds, so changing the
            // wrapped list mid-enumeration makes its enumerator throw.
            foreach (ActionExecutionInfo info in mList)
            {
                yield return info.Action;
            }
        }

        bool ICollection<ISystemAction>.IsReadOnly
        {
            get
            {
                return true;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The IList indexer is implemented explicitly so that the public indexer can stay
        /// get-only.
        /// </summary>
        ISystemAction IList<ISystemAction>.this[int index]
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

        void ICollection<ISystemAction>.Add(ISystemAction item)
        {
            throw new NotSupportedException();
        }

        void IList<ISystemAction>.Insert(int index, ISystemAction item)
        {
            throw new NotSupportedException();
        }

        void ICollection<ISystemAction>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<ISystemAction>.Remove(ISystemAction item)
        {
            throw new NotSupportedException();
        }

        void IList<ISystemAction>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        void mList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Events that carry items are rebuilt with action lists in place of entries, keeping
            // the original indexes. An event with neither list is passed on unchanged, but with
            // this object as sender.
            if (e.NewItems != null || e.OldItems != null)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, translateList(e.NewItems), e.NewStartingIndex));
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, translateList(e.OldItems), e.OldStartingIndex));
                        break;

                    case NotifyCollectionChangedAction.Move:
                        // The Move form takes the moved items, then the new index, then the old
                        // index.
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, translateList(e.OldItems), e.NewStartingIndex, e.OldStartingIndex));
                        break;

                    case NotifyCollectionChangedAction.Replace:
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, translateList(e.NewItems), translateList(e.OldItems), e.NewStartingIndex));
                        break;

                    // Reset is raised without items, because the Reset form of the event data
                    // accepts no item list.
                    case NotifyCollectionChangedAction.Reset:
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                        break;
                }
            }
            else
            {
                OnCollectionChanged(e);
            }
        }

        /// <summary>
        /// Forwards the wrapped list's property notifications unchanged, with this object as
        /// sender. This holds because Count and the indexer here mirror the list one to one.
        /// </summary>
        void mList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e);
        }

        /// <summary>
        /// Builds a new array of each entry's Action in the same order, so indexes in the event
        /// still line up. Null in gives null out. Each element must be an ActionExecutionInfo, or
        /// the cast throws InvalidCastException.
        /// </summary>
        private static IList translateList(IList list)
        {
            if (list == null)
            {
                return null;
            }
            ISystemAction[] newList = new ISystemAction[list.Count];
            for (int i = 0; i < newList.Length; i++)
            {
                newList[i] = ((ActionExecutionInfo)list[i]).Action;
            }
            return newList;
        }

        private NotifyCollectionChangedEventHandler mCollectionChanged;
        private PropertyChangedEventHandler mPropertyChanged;

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copies the field to a local so that a removal on another thread between the null
            // check and the call cannot leave a null delegate to invoke.
            NotifyCollectionChangedEventHandler handler = mCollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = mPropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                // Lock-free subscribe: builds the combined delegate from the value just read and
                // stores it only if the field still holds that value. If another thread changed
                // the field meanwhile, CompareExchange returns the newer value and the loop
                // retries with it. Delegates are immutable, so no subscriber is lost.
                NotifyCollectionChangedEventHandler current = mCollectionChanged;
                NotifyCollectionChangedEventHandler comparand;
                do
                {
                    comparand = current;
                    NotifyCollectionChangedEventHandler newValue = (NotifyCollectionChangedEventHandler)Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref mCollectionChanged, newValue, comparand);
                } while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                // Uses the same retry loop as add, with Delegate.Remove. Removing a handler that
                // was never added leaves the list unchanged.
                NotifyCollectionChangedEventHandler current = mCollectionChanged;
                NotifyCollectionChangedEventHandler comparand;
                do
                {
                    comparand = current;
                    NotifyCollectionChangedEventHandler newValue = (NotifyCollectionChangedEventHandler)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref mCollectionChanged, newValue, comparand);
                } while (!ReferenceEquals(current, comparand));
            }
        }

        /// <summary>
        /// PropertyChanged is public only through the interface. It forwards to the private event
        /// below, which keeps the handler list in mPropertyChanged.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                PropertyChanged += value;
            }
            remove
            {
                PropertyChanged -= value;
            }
        }

        private event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current = mPropertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = current;
                    PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref mPropertyChanged, newValue, comparand);
                } while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                PropertyChangedEventHandler current = mPropertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = current;
                    PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref mPropertyChanged, newValue, comparand);
                } while (!ReferenceEquals(current, comparand));
            }
        }
    }
}
