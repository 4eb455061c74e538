/*
 * Presents a read-only, observable view over a flat list of palette items mixed with category
 * headers. mRawList keeps every row in the order given, and mIndexes holds the ascending raw
 * positions currently visible; the indexer, enumerator and Count all read through mIndexes.
 * SetContents replaces everything and raises Reset. SetFilter recomputes the visible positions,
 * and IndexUpdater merges them into mIndexes with fine-grained Add and Remove notifications.
 * Header expand and collapse events arrive through a weak event manager and insert or remove just
 * that category's rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    /// <summary>
    /// Implements IWeakEventListener so a header's event holds no strong reference to the
    /// collection.
    /// </summary>
    internal class PaletteItemCollection : NotifyPropertyChanged, IList<object>, INotifyCollectionChanged, IWeakEventListener
    {
        public PaletteItemCollection()
        {
            mRawList = new List<object>();
            mIndexes = new List<int>();
        }

        /// <summary>
        /// A null filter builds a searcher over the empty string; the visible set is then
        /// recomputed from the raw list and merged into the current one.
        /// </summary>
        public void SetFilter(string filter)
        {
            mFilter = filter;
            mSearcher = new TextSearcher(mFilter ?? string.Empty, true);
            updateIndexesByFilter();
        }

        public void ClearContents()
        {
            // Same as SetContents with no items: headers are detached, the list empties and a
            // Reset is raised.
            SetContents(new object[0]);
        }

        public void SetContents(params object[] items)
        {
            // The cast is required, because without it this call would bind to this params
            // overload again.
            SetContents((IEnumerable)items);
        }

        public void SetContents(IEnumerable items)
        {
            // Listeners on the outgoing headers are removed before the list is cleared, because
            // afterwards those headers can no longer be found.
            foreach (var item in mRawList)
            {
                var category = item as PaletteCategoryHeader;
                if (category != null)
                    IsExpandedChangedEventManager.RemoveListener(category, this);
            }
            mRawList.Clear();
            // Clear any existing filter
            mFilter = null;

            // A null sequence leaves the list empty.
            if (items != null)
            {
                foreach (var item in items)
                {
                    mRawList.Add(item);
                    var category = item as PaletteCategoryHeader;
                    if (category != null)
                        IsExpandedChangedEventManager.AddListener(category, this);
                }
            }

            // Every header and every row under an expanded header or before any header becomes
            // visible, one index per position in order, whatever the previous filter.
            mIndexes.Clear();
            PaletteCategoryHeader currentHeader = null;
            for (int sourceIndex = 0; sourceIndex < mRawList.Count; sourceIndex++)
            {
                var header = mRawList[sourceIndex] as PaletteCategoryHeader;
                if (header != null)
                    currentHeader = header;
                if (header != null || currentHeader == null || currentHeader.IsExpanded)
                    mIndexes.Add(sourceIndex);
            }

            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            // Reset makes bound views re-read the whole list instead of applying a diff.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #region PRIVATE 

        #region IndexUpdater

        /// <summary>
        /// Merges a new ascending list of visible raw positions into mIndexes in place. Consecutive
        /// insertions and removals are grouped into single Add or Remove notifications. Each
        /// notification is raised when its run ends, so its index matches the list as it stands at
        /// that moment.
        /// </summary>
        private class IndexUpdater
        {
            private PaletteItemCollection mCollection;
            private List<int> mOldIndexes;
            private List<int> mNewIndexes;
            /// <summary>
            /// Start of the pending run of inserted entries, or -1 when none is pending.
            /// </summary>
            private int mFirstAddedIndex;
            /// <summary>
            /// Start of the pending run of entries to remove, or -1; those entries stay in the list
            /// until the run is flushed.
            /// </summary>
            private int mFirstRemovedIndex;
            /// <summary>
            /// Cursor into the list being edited; it moves back by a run's length when that run is
            /// cut out before it.
            /// </summary>
            private int mOldPosition;
            private int mNewPosition;

            public static void UpdateIndexes(PaletteItemCollection collection, List<int> newIndexes)
            {
                // A fresh updater per call keeps run state from carrying over between updates.
                var updater = new IndexUpdater();
                updater.updateIndexes(collection, newIndexes);
            }

            private IndexUpdater()
            {
            }

            private void updateIndexes(PaletteItemCollection collection, List<int> newIndexes)
            {
                mCollection = collection;
                // This is the collection's own mIndexes list, so every insert and removal below
                // edits the visible view directly.
                mOldIndexes = collection.mIndexes;
                mNewIndexes = newIndexes;
                mFirstAddedIndex = -1;
                mFirstRemovedIndex = -1;
                mOldPosition = 0;
                mNewPosition = 0;
                // Both lists are ascending, so one pass compares their heads. Example: old
                // [0,1,2,3] and new [0,3,4]. Entries 1 and 2 start a removal run that is flushed
                // at 3 as one Remove of two items at position 1. Then 4 is appended and flushed as
                // an Add at position 2, leaving [0,3,4].
                while (mOldPosition < mOldIndexes.Count && mNewPosition < newIndexes.Count)
                {
                    // A smaller new value is absent from the old list, so it is inserted here. Any
                    // pending removal run ends at this point and is flushed first so that
                    // positions stay consistent.
                    if (newIndexes[mNewPosition] < mOldIndexes[mOldPosition])
                    {
                        // Insert new index
                        finishRemovedIndexes(mOldPosition);
                        mOldIndexes.Insert(mOldPosition, newIndexes[mNewPosition]);
                        if (mFirstAddedIndex == -1)
                            mFirstAddedIndex = mOldPosition;
                        ++mNewPosition;
                        ++mOldPosition;
                    }
                    else if (newIndexes[mNewPosition] > mOldIndexes[mOldPosition])
                    {
                        // Remove old index
                        finishAddedIndexes(mOldPosition);
                        // A larger new value means the old entry is not wanted. It is only marked
                        // here, after flushing any adds run, because that run cannot continue past
                        // a removal.
                        if (mFirstRemovedIndex == -1)
                            mFirstRemovedIndex = mOldPosition;
                        ++mOldPosition;
                    }
                    else
                    {
                        // An entry present in both lists ends any pending run of either kind.
                        finishAddedIndexes(mOldPosition);
                        finishRemovedIndexes(mOldPosition);
                        ++mNewPosition;
                        ++mOldPosition;
                    }
                }

                // Old entries past the end of the new list are all marked for removal.
                while (mOldPosition < mOldIndexes.Count)
                {
                    finishAddedIndexes(mOldPosition);
                    if (mFirstRemovedIndex == -1)
                        mFirstRemovedIndex = mOldPosition;
                    ++mOldPosition;
                }

                // New entries past the end of the old list are appended; flushing removals first
                // puts the append position after any removed tail.
                while (mNewPosition < mNewIndexes.Count)
                {
                    finishRemovedIndexes(mOldPosition);
                    mOldIndexes.Insert(mOldPosition, newIndexes[mNewPosition]);
                    if (mFirstAddedIndex == -1)
                        mFirstAddedIndex = mOldPosition;
                    ++mNewPosition;
                    ++mOldPosition;
                }

                // Final flush for runs that reached the end of the list.
                finishRemovedIndexes(mOldIndexes.Count);
                finishAddedIndexes(mOldIndexes.Count);
            }

            /// <summary>
            /// The run's entries are already in the list, so this only notifies, reading the items
            /// back through their raw positions. One item uses the single-item Add form, and a
            /// longer run uses the list form.
            /// </summary>
            private void finishAddedIndexes(int endIndex)
            {
                if (mFirstAddedIndex >= 0)
                {
                    var count = endIndex - mFirstAddedIndex;
                    if (count > 0)
                    {
                        mCollection.OnPropertyChanged("Count");
                        mCollection.OnPropertyChanged("Item[]");
                        if (count == 1)
                        {
                            mCollection.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, mCollection.mRawList[mOldIndexes[mFirstAddedIndex]], mFirstAddedIndex));
                        }
                        else
                        {
                            var newItems = new object[count];
                            for (int index = 0; index < newItems.Length; index++)
                            {
                                newItems[index] = mCollection.mRawList[mOldIndexes[(mFirstAddedIndex + index)]];
                            }
                            mCollection.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems, mFirstAddedIndex));
                        }
                    }
                    mFirstAddedIndex = -1;
                }
            }

            /// <summary>
            /// Cuts the run out of the list before notifying, so handlers see a list that already
            /// matches the event.
            /// </summary>
            private void finishRemovedIndexes(int endIndex)
            {
                if (mFirstRemovedIndex >= 0)
                {
                    var count = endIndex - mFirstRemovedIndex;
                    if (count > 0)
                    {
                        if (count == 1)
                        {
                            var oldItem = mCollection.mRawList[mOldIndexes[mFirstRemovedIndex]];
                            mOldIndexes.RemoveAt(mFirstRemovedIndex);
                            mCollection.OnPropertyChanged("Count");
                            mCollection.OnPropertyChanged("Item[]");
                            mCollection.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItem, mFirstRemovedIndex));
                        }
                        else
                        {
                            var oldItems = new object[count];
                            for (int index = 0; index < oldItems.Length; index++)
                            {
                                oldItems[index] = mCollection.mRawList[mOldIndexes[mFirstRemovedIndex + index]];
                            }
                            mOldIndexes.RemoveRange(mFirstRemovedIndex, count);
                            mCollection.OnPropertyChanged("Count");
                            mCollection.OnPropertyChanged("Item[]");
                            mCollection.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItems, mFirstRemovedIndex));
                        }
                        // Pulls the cursor back so it still points at the same entry after the run
                        // before it was removed.
                        mOldPosition -= count;
                    }
                    mFirstRemovedIndex = -1;
                }
            }
        }

        #endregion

        #region IsExpandedChangedEventManager

        /// <summary>
        /// Weak event pattern: a header holds a strong reference only to this manager, which
        /// delivers IsExpandedChanged to the collection through ReceiveWeakEvent.
        /// </summary>
        private class IsExpandedChangedEventManager : WeakEventManager
        {
            private static IsExpandedChangedEventManager CurrentManager
            {
                get
                {
                    var type = typeof(IsExpandedChangedEventManager);
                    // Created on first use and registered, so later calls find the same instance.
                    var manager = GetCurrentManager(type) as IsExpandedChangedEventManager;
                    if (manager == null)
                    {
                        manager = new IsExpandedChangedEventManager();
                        SetCurrentManager(type, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(PaletteCategoryHeader source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(PaletteCategoryHeader source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            /// <summary>
            /// The base class calls this when a header gets its first listener, and StopListening
            /// undoes it once the last listener is gone.
            /// </summary>
            protected override void StartListening(object source)
            {
                ((PaletteCategoryHeader)source).IsExpandedChanged += OnIsExpandedChanged;
            }

            protected override void StopListening(object source)
            {
                ((PaletteCategoryHeader)source).IsExpandedChanged -= OnIsExpandedChanged;
            }

            private void OnIsExpandedChanged(object sender, EventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }

        #endregion

        /// <summary>
        /// Builds the visible positions from scratch. A header is listed only when some item below
        /// it matches, and it is added just before its first match. A matching item is listed only
        /// when its header is expanded or when no header precedes it, so a collapsed category with
        /// matches still shows its header. Example: [H collapsed, a, b, H2 expanded, c], with a and
        /// c matching, gives [0,3,4].
        /// </summary>
        private void updateIndexesByFilter()
        {
            var newIndexes = new List<int>();
            PaletteCategoryHeader currentHeader = null;
            int currentHeaderIndex = -1;
            for (int index = 0; index < mRawList.Count; index++)
            {
                var header = mRawList[index] as PaletteCategoryHeader;
                if (header != null)
                {
                    currentHeader = header;
                    currentHeaderIndex = index;
                }
                else
                {
                    var item = mRawList[index] as PaletteItem;
                    // A row that is not a PaletteItem reaches matchesFilter as null, which counts
                    // as a match.
                    if (matchesFilter(item, currentHeader))
                    {
                        if (currentHeaderIndex != -1)
                        {
                            newIndexes.Add(currentHeaderIndex);
                            currentHeaderIndex = -1;
                        }
                        if (currentHeader == null || currentHeader.IsExpanded)
                            newIndexes.Add(index);
                    }
                }
            }
            IndexUpdater.UpdateIndexes(this, newIndexes);
        }
        private bool matchesFilter(PaletteItem item, PaletteCategoryHeader header)
        {
            // No filter, no searcher yet, non-PaletteItem rows and unnamed items always match.
            // Otherwise the searcher decides from the item name plus the category name when a
            // header precedes the item.
            if (string.IsNullOrEmpty(mFilter) || mSearcher == null || item == null || string.IsNullOrEmpty(item.Name))
                return true;
            var matcher = mSearcher.CreateMultiMatcher();
            matcher.AddMatchText(item.Name);
            if (header != null)
                matcher.AddMatchText(header.CategoryName);
            return matcher.Matches;
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // We only subscribe to IsExpandedChanged event
            if (managerType == typeof(IsExpandedChangedEventManager))
            {
                // Positions come from the raw list; a header not found there, giving -1, is
                // ignored.
                var sourceIndex = mRawList.IndexOf(sender);
                var header = sender as PaletteCategoryHeader;
                if (header != null && sourceIndex >= 0)
                {
                    // Rows up to the next header that pass the filter are inserted right after
                    // the header's visible entry, in raw order, so mIndexes stays ascending; they
                    // are announced in one Add.
                    if (header.IsExpanded)
                    {
                        // Show all but filtered items below the header
                        var indexInsertPosition = mIndexes.IndexOf(sourceIndex) + 1;
                        // We go until the next header
                        var sourcePosition = sourceIndex + 1;
                        // Counts inserted entries so that each one lands after the previous one.
                        int positionOffset = 0;
                        var newItems = new List<object>();
                        while (sourcePosition < mRawList.Count)
                        {
                            var nextHeader = mRawList[sourcePosition] as PaletteCategoryHeader;
                            if (nextHeader != null)
                                break;
                            var item = mRawList[sourcePosition] as PaletteItem;
                            if (matchesFilter(item, header))
                            {
                                newItems.Add(mRawList[sourcePosition]);
                                mIndexes.Insert(indexInsertPosition + positionOffset, sourcePosition);
                                ++positionOffset;
                            }
                            ++sourcePosition;
                        }
                        if (newItems.Count > 0)
                        {
                            OnPropertyChanged("Count");
                            OnPropertyChanged("Item[]");
                            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems.ToArray(), indexInsertPosition));
                        }
                    }
                    else
                    {
                        // Checking if collapsed has any impact
                        var indexPosition = mIndexes.IndexOf(sourceIndex);
                        if (indexPosition != -1)
                        {
                            ++indexPosition;
                            // Walks the raw rows under the header, comparing each with the visible
                            // entry just after the header. Because visible entries are ascending,
                            // a match means that row is shown, so it is cut out and the next
                            // visible entry moves into the same slot. Example: visible [0,1,3]
                            // under header 0, with row 2 filtered out, removes rows 1 and 3 as one
                            // Remove at position 1.
                            var sourcePosition = sourceIndex + 1;
                            var removedItems = new List<object>();
                            while (sourcePosition < mRawList.Count)
                            {
                                var nextHeader = mRawList[sourcePosition] as PaletteCategoryHeader;
                                if (nextHeader != null)
                                    break;
                                if (indexPosition < mIndexes.Count)
                                {
                                    if (mIndexes[indexPosition] == sourcePosition)
                                    {
                                        removedItems.Add(mRawList[sourcePosition]);
                                        mIndexes.RemoveAt(indexPosition);
                                    }
                                }
                                ++sourcePosition;
                            }
                            if (removedItems.Count > 0)
                            {
                                OnPropertyChanged("Count");
                                OnPropertyChanged("Item[]");
                                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItems.ToArray(), indexPosition));
                            }
                        }
                    }
                }
                // True tells the weak event manager the event was handled; events from other
                // manager types return false.
                return true;
            }
            return false;
        }
        #endregion

        #region IList

        public object this[int index]
        {
            get
            {
                // Maps a view position from 0 to Count - 1 to its raw row.
                return mRawList[mIndexes[index]];
            }
        }
        public int IndexOf(object item)
        {
            // Linear search by reference equality over the visible rows only, so a hidden item
            // returns -1.
            for (int index = 0; index < Count; index++)
            {
                if (this[index] == item)
                    return index;
            }
            return -1;
        }
        /// <summary>
        /// Content changes only through SetContents, SetFilter and header events, so the IList and
        /// ICollection editing members all throw NotSupportedException.
        /// </summary>
        void IList<object>.Insert(int index, object item)
        {
            throw new NotSupportedException();
        }
        void IList<object>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }
        object IList<object>.this[int index]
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
        #endregion

        #region ICollection

        void ICollection<object>.Add(object item)
        {
            throw new NotSupportedException();
        }
        void ICollection<object>.Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(object item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(object[] array, int arrayIndex)
        {
            // Snapshots the visible rows into a temporary list, then copies them in view order.
            new List<object>(this).CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return mIndexes.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        bool ICollection<object>.Remove(object item)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IEnumerable

        /// <summary>
        /// Yields the visible rows in view order; if mIndexes changes during enumeration, the List
        /// enumerator throws.
        /// </summary>
        public IEnumerator<object> GetEnumerator()
        {
            foreach (var index in mIndexes)
            {
                yield return mRawList[index];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region INotifyCollectionChanged
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion

        /// <summary>
        /// Null or empty means no filtering; SetContents resets it to null.
        /// </summary>
        private string mFilter;
        /// <summary>
        /// Every row and header in the order supplied and never reordered; mIndexes stores
        /// positions into this list.
        /// </summary>
        private List<object> mRawList;
        /// <summary>
        /// Ascending raw positions of the rows currently shown; Count is its length.
        /// </summary>
        private List<int> mIndexes;
        /// <summary>
        /// Null until the first SetFilter call.
        /// </summary>
        private TextSearcher mSearcher;
    }
}
