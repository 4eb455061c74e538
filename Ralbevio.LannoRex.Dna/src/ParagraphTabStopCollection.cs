/*
 * Keeps a paragraph's tab stops sorted by offset and reports every change through property and
 * collection change events. Add allows at most one stop per offset. After Lock is called, every
 * change throws, and IsReadOnly reports the lock. Changes go only through Add, Remove, RemoveAt
 * and Clear; indexed set and positional Insert throw, because they could break the order. Saving
 * writes each stop through a private per-item serializer, and loading rebuilds the sorted list,
 * letting later stops replace earlier ones at the same offset.
 */
namespace Ralbevio.LannoRex.Dna {
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Collections;
    using System.ComponentModel;

    using Serialization;

    /// <summary>
    /// Represents an ordered collection of TabStops.
    /// </summary>
    public sealed class ParagraphTabStopCollection :
            IList<TabStop>, INotifyCollectionChanged, INotifyPropertyChanged, IDnaSerializable {

        /// <summary>
        /// A one-way flag: Lock sets it and nothing clears it.
        /// </summary>
        private bool mIsLocked;

        /// <summary>
        /// Kept in ascending Offset order by addToList.
        /// </summary>
        private List<TabStop> mList;

        internal ParagraphTabStopCollection() {
            mList = new List<TabStop>();
        }

        public bool IsLocked {
            get { return mIsLocked; }
        }

        /// <summary>
        /// Raises IsLocked only on the first call; later calls do nothing.
        /// </summary>
        internal void Lock() {
            if (!this.IsLocked) {
                mIsLocked = true;
                this.OnPropertyChanged("IsLocked");
            }
        }

        #region Checks

        private void checkLocked() {
            if (mIsLocked) {
                throw new InvalidOperationException(
                    Properties.Resources.InvalidOperationException_CannotModifyLockedStyle);
            }
        }

        #endregion

        #region Offset Lookup

        // We search from back to front so that the last tab we see is first in priority
        public int IndexOfOffset(TabStop item) {
            // Matches on offset alone, ignoring tab and leader type. Add and Load both keep
            // offsets unique, so at most one match exists.
            for (int index = mList.Count - 1; index >= 0; index--) {
                if (mList[index].Offset == item.Offset) {
                    return index;
                }
            }
            return -1;
        }

        public bool ContainsOffset(TabStop item) {
            return this.IndexOfOffset(item) >= 0;
        }

        private void checkExistingOffset(TabStop item) {
            if (this.IndexOfOffset(item) >= 0) {
                throw new ArgumentException(
                    Properties.Resources.ArgumentException_DuplicateTabStopOffset, "item");
            }
        }

        /// <summary>
        /// Inserts before the first stop with a strictly greater offset and returns that index. For
        /// example, offsets 10, 20, 30 with a new 25 give index 2, and an offset beyond all others
        /// is appended at Count. It does no lock check, duplicate check or notification; callers
        /// handle those.
        /// </summary>
        private int addToList(TabStop item) {
            int insertIndex = mList.Count;

            // do a linear search for the insert point
            float itemOffset = item.Offset;

            for (int index = mList.Count, i=0; i < index; i++) {
                if (mList[i].Offset > itemOffset) {
                    insertIndex = i;
                    break;
                }
            }

            // Insert the item at the given index
            mList.Insert(insertIndex, item);

            return insertIndex;
        }

        #endregion

        #region IList<TabStop> Members

        /// <summary>
        /// IndexOf, Contains and Remove use TabStop equality, while IndexOfOffset and
        /// ContainsOffset compare only offsets.
        /// </summary>
        public int IndexOf(TabStop item) {
            return mList.IndexOf(item);
        }

        public void RemoveAt(int index) {
            this.checkLocked();
            // An out-of-range index throws here, before anything is removed or raised. "Item[]" is
            // the property name WPF bindings watch for indexer changes.
            TabStop value = mList[index];
            mList.RemoveAt(index);

            this.OnPropertyChanged("Count");
            this.OnPropertyChanged("Item[]");
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Remove, value, index));
        }

        public TabStop this[int index] {
            get {
                return mList[index];
            }
        }

        /// <summary>
        /// The explicit implementation keeps the public indexer read-only, and setting through
        /// IList&lt;TabStop&gt; always throws.
        /// </summary>
        TabStop IList<TabStop>.this[int index] {
            get {
                return this[index];
            }
            set {
                throw new NotSupportedException(); // TabStops are currently immutable
            }
        }

        void IList<TabStop>.Insert(int index, TabStop item) {
            throw new NotSupportedException();  // sorted insertion only should take place
        }

        #endregion

        #region ICollection<TabStop> Members

        /// <summary>
        /// The lock is checked before duplicates, so a locked collection throws
        /// InvalidOperationException even for a duplicate offset. The Add event carries the sorted
        /// insert index, not the end of the list.
        /// </summary>
        public void Add(TabStop item) {
            this.checkLocked();
            this.checkExistingOffset(item);

            int insertIndex = this.addToList(item);

            this.OnPropertyChanged("Count");
            this.OnPropertyChanged("Item[]");
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add, item, insertIndex));
        }

        /// <summary>
        /// When the list is already empty, nothing is raised, but a locked collection still throws.
        /// </summary>
        public void Clear() {
            this.checkLocked();

            if (mList.Count > 0) {
                mList.Clear();

                this.OnPropertyChanged("Count");
                this.OnPropertyChanged("Item[]");
                this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset));
            }
        }

        public bool Contains(TabStop item) {
            return mList.Contains(item);
        }

        /// <summary>
        /// Null, a negative index, a multi-dimensional array and too little room all throw before
        /// anything is copied.
        /// </summary>
        public void CopyTo(TabStop[] array, int arrayIndex) {
            if (array == null) {
                throw new ArgumentNullException("array");
            }
            if (arrayIndex < 0) {
                throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, Properties.Resources.ArgumentOutOfRangeException_MustBeNonNegative);
            }
            if (array.Rank > 1) {
                throw new ArgumentException(Properties.Resources.ArgumentException_ArrayMustBeSingleDimensional, "array");
            }
            if (arrayIndex + mList.Count > array.Length) {
                throw new ArgumentException(Properties.Resources.ArgumentException_NotEnoughSpaceFromIndexInArray);
            }

            foreach (TabStop tab in mList) {
                array[arrayIndex++] = tab;
            }
        }

        public int Count {
            get {
                return mList.Count;
            }
        }

        public bool IsReadOnly {
            get { return mIsLocked; }
        }

        /// <summary>
        /// The lock is checked before searching, so a locked collection throws even when item is
        /// absent. When the item is not found, false is returned and no events fire.
        /// </summary>
        public bool Remove(TabStop item) {
            this.checkLocked();
            int index = mList.IndexOf(item);
            if (index >= 0) {
                this.RemoveAt(index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Iterates mList directly, so changing the collection during enumeration makes the list
        /// enumerator throw on the next step.
        /// </summary>
        public IEnumerator<TabStop> GetEnumerator() {
            foreach (TabStop item in mList) {
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }

        #endregion

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void OnPropertyChanged(string propertyName) {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler.Invoke(this, e);
            }
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null) {
                handler.Invoke(this, e);
            }
        }

        #region IDnaSerializable Members

        void IDnaSerializable.Save(IDnaSerializationContext context) {
            // Stops are written in list order, so saved data lists them by ascending offset.
            foreach (TabStop tabStop in this) {
                context.WriteItem("TabStop", new TabStopSerializer { TabStop = tabStop });
            }
        }

        void IDnaSerializable.Load(IDnaDeserializationContext context) {
            this.checkLocked();
            // Contents are replaced without a per-item Remove event for the cleared stops; a
            // single Reset at the end announces the new contents.
            mList.Clear();
            TabStopSerializer serializer = new TabStopSerializer();

            // Reads items one after another until NextItem returns something other than "TabStop".
            while (context.NextItem() == "TabStop") {
                context.ReadItem(serializer);
                TabStop tabStop = serializer.TabStop;

                // We read the item in directly rather than adding it to ensure that we
                // don't get overridden tabs
                int index = this.IndexOfOffset(tabStop);
                // A stop whose offset is already present replaces the earlier one, so the last
                // such stop in the data wins. RemoveAt raises its own Remove notification during
                // the load.
                if (index >= 0) {
                    this.RemoveAt(index);
                }
                this.addToList(tabStop);
            }

            this.OnPropertyChanged("Count");
            this.OnPropertyChanged("Item[]");
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion

        #region Serializers

        /// <summary>
        /// Adapts one TabStop to IDnaSerializable. Load assigns a new TabStop to the field, so a
        /// single serializer can be reused for every item.
        /// </summary>
        private class TabStopSerializer : IDnaSerializable {

            public TabStop TabStop;

            #region IDnaSerializable Members

            void IDnaSerializable.Save(IDnaSerializationContext context) {
                // Enum values are stored by name; Enum.Parse in Load throws ArgumentException on a
                // name the enum lacks.
                context.WriteData("TabType", this.TabStop.TabType.ToString());
                context.WriteData("LeaderType", this.TabStop.LeaderType.ToString());
                context.WriteData("Offset", this.TabStop.Offset);
            }

            void IDnaSerializable.Load(IDnaDeserializationContext context) {
                TabStopType type = (TabStopType)Enum.Parse(typeof(TabStopType), context.ReadString("TabType"));
                TabStopLeaderType leader = (TabStopLeaderType)Enum.Parse(typeof(TabStopLeaderType), context.ReadString("LeaderType"));
                int offset = context.ReadInt32("Offset");

                this.TabStop = new TabStop(type, leader, offset);
            }

            #endregion
        }

        #endregion
    }
}
