/*
 * Stores items keyed by a pair of a string type name and a long number, using two levels: an outer
 * dictionary maps each type name to an inner dictionary, and the inner dictionary maps the number
 * to the item. Every operation, whether it gets an IdPair or the two parts, finds the inner
 * dictionary through getIdTable. That helper turns a null type name into the empty string and
 * creates inner tables only on writes. A running total is kept beside the tables, so Count does
 * not need to add them up, and Remove drops an inner table once it is empty. The key and value
 * collections are read-only views, created on first use and cached, that walk the live tables
 * rather than copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
    /// <summary>
    /// A dictionary of items with IDs in the form <see cref="IdPair"/>.
    /// </summary>
    /// <typeparam name="TItem">The type of the items in the table.</typeparam>
    /// <remarks>
    /// <para>This dictionary stores items that have <see cref="IdPair"/> keys. This provides
    /// a significant memory savings over a traditional <see cref="Dictionary{TKey,TValue}"/>.
    /// <c>TValue</c> is equivalent to <typeparamref name="TItem"/>. Note that although
    /// <see cref="IdPair"/> is a structure,
    /// <a href="http://msdn.microsoft.com/library/aa887677.aspx">reference type size
    /// optimizations</a> make this class the best bet.</para>
    /// <para>You can access values either by using a full <see cref="IdPair"/>,
    /// or with separate ID type and ID value arguments.</para>
    /// </remarks>
    public sealed class IdentifiedObjectDictionary<TItem> : IDictionary<IdPair, TItem>
    {
        /// <summary>
        /// Each inner table maps the number to the item, and a null type name is stored under the
        /// empty string. Remove deletes an inner table when its last item goes, so no entry here is
        /// an empty table.
        /// </summary>
        private Dictionary<string, Dictionary<long, TItem>> mTypeTable;
        /// <summary>
        /// Total number of items across all inner tables, so Count is O(1). Every write path must
        /// keep it in step with the tables. For example, Add of an existing pair throws inside the
        /// inner Add before the increment runs, so the total stays unchanged.
        /// </summary>
        private int mCount;
        /// <summary>
        /// Views are cached on first use of Keys or Values. They read the owner's tables on every
        /// call, so one instance stays correct across Clear and later changes.
        /// </summary>
        private KeyCollection mKeyCollection;
        private ValueCollection mValueCollection;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public IdentifiedObjectDictionary()
        {
            mTypeTable = new Dictionary<string, Dictionary<long, TItem>>();
        }

        /// <summary>
        /// Adds an item to the table.
        /// </summary>
        /// <param name="idType">The ID type of the item.</param>
        /// <param name="idValue">The ID value of the item.</param>
        /// <param name="value">The value of the item.</param>
        /// <exception cref="ArgumentException">An item with the specified <paramref name="idType"/>/<paramref name="idValue"/> pair already exists.</exception>
        public void Add(string idType, long idValue, TItem value)
        {
            // With create true, a new type name gets a new inner table. Dictionary.Add throws
            // ArgumentException for a number that already exists, and because that happens before
            // the increment, the count stays accurate.
            getIdTable(idType, true).Add(idValue, value);
            mCount++;
        }

        /// <summary>
        /// Determines whether the table contains the specified item ID.
        /// </summary>
        /// <param name="idType">The ID type of the item.</param>
        /// <param name="idValue">The ID value of the item.</param>
        /// <returns><see langword="true"/> if the table contains the specified item; otherwise <see langword="false"/>.</returns>
        public bool ContainsId(string idType, long idValue)
        {
            // create is false so that a lookup never adds an empty inner table; an unknown type
            // name comes back as null.
            Dictionary<long, TItem> idTable = getIdTable(idType, false);
            return idTable != null && idTable.ContainsKey(idValue);
        }

        /// <summary>
        /// Removes the item with the specified ID from the table.
        /// </summary>
        /// <param name="idType">The ID type of the item.</param>
        /// <param name="idValue">The ID value of the item.</param>
        /// <returns>True if the item is successfully removed; false if the specified item was not found.</returns>
        public bool Remove(string idType, long idValue)
        {
            Dictionary<long, TItem> idTable = getIdTable(idType, false);
            if (idTable != null && idTable.Remove(idValue))
            {
                // Drops the inner table when its last item is removed, which keeps the outer table
                // free of empty entries. The same null-to-empty folding as in getIdTable is
                // applied so that the right key is removed.
                if (idTable.Count == 0)
                {
                    mTypeTable.Remove(idType ?? string.Empty);
                }
                // The count drops only after the inner Remove succeeded, so removing a pair that
                // is not there leaves it unchanged.
                mCount--;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the item with the specified ID.
        /// </summary>
        /// <param name="idType">The ID type of the item.</param>
        /// <param name="idValue">The ID value of the item.</param>
        /// <param name="item">The value of the item, if found.</param>
        /// <returns><see langword="true"/> if the table contains the specified item; otherwise <see langword="false"/>.</returns>
        public bool TryGetValue(string idType, long idValue, out TItem item)
        {
            Dictionary<long, TItem> idTable = getIdTable(idType, false);
            if (idTable != null)
            {
                return idTable.TryGetValue(idValue, out item);
            }
            // No table exists for this type name, so this reports not found with the default
            // value, matching Dictionary.TryGetValue.
            item = default(TItem);
            return false;
        }

        /// <summary>
        /// Gets or sets the specified item.
        /// </summary>
        /// <param name="idType">The ID type of the item.</param>
        /// <param name="idValue">The ID value of the item.</param>
        /// <value>The value of the item.</value>
        /// <exception cref="KeyNotFoundException">The item was not found.</exception>
        [SuppressMessage("Microsoft.Design", "CA1023:IndexersShouldNotBeMultidimensional")]
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public TItem this[string idType, long idValue]
        {
            get
            {
                // An unknown type name throws KeyNotFoundException below. A known type name with
                // an unknown number throws the same exception from the inner indexer.
                Dictionary<long, TItem> idTable = getIdTable(idType, false);
                if (idTable != null)
                {
                    return idTable[idValue];
                }
                throw new KeyNotFoundException();
            }
            set
            {
                // The setter adds or replaces. The count grows only when the number is new for
                // this type name, so setting the same pair twice raises it once.
                Dictionary<long, TItem> idTable = getIdTable(idType, true);
                if (!idTable.ContainsKey(idValue))
                {
                    mCount++;
                }
                idTable[idValue] = value;
            }
        }

        /// <summary>
        /// Finds the inner table for a type name, treating null as the empty string, so null and
        /// empty share one bucket. With create false it returns null on a miss. With create true it
        /// adds and returns a new table, so write paths always get a table to fill.
        /// </summary>
        private Dictionary<long, TItem> getIdTable(string idType, bool create)
        {
            Dictionary<long, TItem> idTable;
            if (!mTypeTable.TryGetValue(idType ?? string.Empty, out idTable))
            {
                if (create)
                {
                    idTable = new Dictionary<long, TItem>();
                    mTypeTable.Add(idType ?? string.Empty, idTable);
                }
            }
            return idTable;
        }

        #region IDictionary<IdPair,TItem> Members

        /// <summary>
        /// Adds a key/value pair to the <see cref="IdentifiedObjectDictionary{T}"/>.
        /// </summary>
        /// <param name="key">The pair of values that identifies the object. Must not be a null reference (Nothing in Visual Basic) and must not already exist in the collection.</param>
        /// <param name="value">The value of the element to add. Cannot be a null reference (Nothing in Visual Basic).</param>
        /// <exception cref="ArgumentException">An element with the specified key already exists in the <see cref="IdentifiedObjectDictionary{T}"/> object.</exception>
        public void Add(IdPair key, TItem value)
        {
            // Each IdPair member splits the key into its type name and number and forwards to the
            // two-argument form. Both key forms therefore share the same null folding and the same
            // count upkeep.
            Add(key.IdType, key.Value, value);
        }

        /// <summary>
        /// Determines whether a key is present in the <see cref="IdentifiedObjectDictionary{T}"/>.
        /// </summary>
        /// <param name="key">The pair of values that identifies the object.</param>
        /// <returns>true if the <see cref="IdentifiedObjectDictionary{T}"/> contains an element with the specified key; otherwise, false.</returns>
        /// <exception cref="ArgumentNullException">key is a null reference (Nothing in Visual Basic).</exception>
        public bool ContainsKey(IdPair key)
        {
            return ContainsId(key.IdType, key.Value);
        }

        /// <summary>
        /// Remove the object with the specified value from the collection.
        /// </summary>
        /// <param name="key">The pair of values that identifies the object.</param>
        /// <returns>true if the object is successfully removed; otherwise, false. This method also returns false if item was not found in the original collection.</returns>
        public bool Remove(IdPair key)
        {
            return Remove(key.IdType, key.Value);
        }

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The pair of values that identifies the object.</param>
        /// <param name="value">When this method returns, contains the value associated with the specified key, if the key is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
        /// <returns>true if the <see cref="IdentifiedObjectDictionary{T}"/> contains an element with the specified key; otherwise, false.</returns>
        /// <exception cref="ArgumentNullException">key is a null reference (Nothing in Visual Basic).</exception>
        public bool TryGetValue(IdPair key, out TItem value)
        {
            return TryGetValue(key.IdType, key.Value, out value);
        }

        /// <summary>
        /// Gets or sets the specified item.
        /// </summary>
        /// <param name="key">The pair of values that identifies the object.</param>
        /// <value>The value of the item.</value>
        /// <exception cref="KeyNotFoundException">The item was not found.</exception>
        public TItem this[IdPair key]
        {
            get
            {
                // A missing pair throws KeyNotFoundException instead of returning a default;
                // TryGetValue is the way to probe.
                return this[key.IdType, key.Value];
            }
            set
            {
                this[key.IdType, key.Value] = value;
            }
        }

        /// <summary>
        /// Gets an <see cref="ICollection{T}"/> containing the keys of the <see cref="IdentifiedObjectDictionary{T}"/>.
        /// </summary>
        /// <value>An <see cref="ICollection{T}"/> containing the keys of the <see cref="IdentifiedObjectDictionary{T}"/>.</value>
        public ICollection<IdPair> Keys
        {
            get
            {
                if (mKeyCollection == null)
                {
                    mKeyCollection = new KeyCollection(this);
                }
                return mKeyCollection;
            }
        }

        /// <summary>Gets an <see cref="ICollection{T}"/> containing the values in the <see cref="IdentifiedObjectDictionary{T}"/>.</summary>
        /// <value>An <see cref="ICollection{T}"/> containing the values in the <see cref="IdentifiedObjectDictionary{T}"/>.</value>
        public ICollection<TItem> Values
        {
            get
            {
                if (mValueCollection == null)
                {
                    mValueCollection = new ValueCollection(this);
                }
                return mValueCollection;
            }
        }

        #endregion

        #region ICollection<KeyValuePair<IdPair,TItem>> Members

        void ICollection<KeyValuePair<IdPair, TItem>>.Add(KeyValuePair<IdPair, TItem> item)
        {
            // Adding through the collection interface goes through Add, so a duplicate key throws
            // rather than overwriting.
            Add(item.Key.IdType, item.Key.Value, item.Value);
        }

        /// <summary>
        /// Removes all items from the <see cref="IdentifiedObjectDictionary{T}"/>.
        /// </summary>
        public void Clear()
        {
            // Clearing the outer table discards every inner table at once. The cached key and
            // value views stay usable because they read mTypeTable on demand.
            mTypeTable.Clear();
            mCount = 0;
        }

        bool ICollection<KeyValuePair<IdPair, TItem>>.Contains(KeyValuePair<IdPair, TItem> item)
        {
            // A pair counts as contained only if the key exists and the stored value equals the
            // given value under the default equality comparer. A matching key with a different
            // value gives false.
            Dictionary<long, TItem> idTable = getIdTable(item.Key.IdType, false);
            TItem value;
            if (idTable != null && idTable.TryGetValue(item.Key.Value, out value))
            {
                return EqualityComparer<TItem>.Default.Equals(value, item.Value);
            }
            return false;
        }

        /// <summary>
        /// Gets the total number of items at all levels of the hierarchy that are contained in the <see cref="IdentifiedObjectDictionary{T}"/>.
        /// </summary>
        /// <value>The total number of items at all levels of the hierarchy that are contained in the <see cref="IdentifiedObjectDictionary{T}"/>.</value>
        public int Count
        {
            get
            {
                return mCount;
            }
        }

        /// <summary>
        /// Only this interface view reports the dictionary as writable; the key and value views
        /// report read-only.
        /// </summary>
        bool ICollection<KeyValuePair<IdPair, TItem>>.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        bool ICollection<KeyValuePair<IdPair, TItem>>.Remove(KeyValuePair<IdPair, TItem> item)
        {
            Dictionary<long, TItem> itemTable = getIdTable(item.Key.IdType, false);
            TItem value;
            // Removes only when both the key and the value match. The final step goes through
            // Remove so that dropping an emptied inner table and lowering the count happen in one
            // place.
            if (itemTable != null && itemTable.TryGetValue(item.Key.Value, out value) && EqualityComparer<TItem>.Default.Equals(value, item.Value))
            {
                return Remove(item.Key.IdType, item.Key.Value);
            }
            return false;
        }

        void ICollection<KeyValuePair<IdPair, TItem>>.CopyTo(KeyValuePair<IdPair, TItem>[] array, int arrayIndex)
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
            // Checks that there is room for all items before writing any, so a failure leaves the
            // array untouched. Example: with array length 10, arrayIndex 7 and 4 items, 7 + 4 = 11
            // > 10, so it throws.
            if (arrayIndex + mCount > array.Length)
            {
                throw new ArgumentException(Resources.ArgumentException_NotEnoughSpaceFromIndexInArray);
            }
            // Writes all items of one type name, then the items of the next. Dictionary gives no
            // ordering guarantee, so callers should not depend on the order.
            foreach (KeyValuePair<string, Dictionary<long, TItem>> tablePair in mTypeTable)
            {
                foreach (KeyValuePair<long, TItem> itemPair in tablePair.Value)
                {
                    array[arrayIndex++] = new KeyValuePair<IdPair, TItem>(new IdPair(tablePair.Key, itemPair.Key), itemPair.Value);
                }
            }
        }

        #endregion

        #region IEnumerable<KeyValuePair<IdPair,TItem>> Members

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="IdentifiedObjectDictionary{T}"/>.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<KeyValuePair<IdPair, TItem>> GetEnumerator()
        {
            // Deferred iterator over the live tables that rebuilds each IdPair from the outer and
            // inner keys, so an item added with a null type name comes back with the empty string.
            // Changing the dictionary during enumeration makes the underlying Dictionary
            // enumerator throw InvalidOperationException.
            foreach (KeyValuePair<string, Dictionary<long, TItem>> tablePair in mTypeTable)
            {
                foreach (KeyValuePair<long, TItem> itemPair in tablePair.Value)
                {
                    yield return new KeyValuePair<IdPair, TItem>(new IdPair(tablePair.Key, itemPair.Key), itemPair.Value);
                }
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Nested Collection Classes

        /// <summary>
        /// Live, read-only view of the owner's keys. It holds no data of its own, and every
        /// mutating member throws NotSupportedException.
        /// </summary>
        private class KeyCollection : ICollection<IdPair>, IEnumerable
        {
            private IdentifiedObjectDictionary<TItem> mOwner;

            public KeyCollection(IdentifiedObjectDictionary<TItem> owner)
            {
                mOwner = owner;
            }

            #region ICollection<IdPair> Members

            /// <summary>
            /// Uses the owner's hashed lookup, unlike ValueCollection.Contains, which scans.
            /// </summary>
            public bool Contains(IdPair item)
            {
                return mOwner.ContainsKey(item);
            }

            public void CopyTo(IdPair[] array, int arrayIndex)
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
                // Reads the owner's private count directly and applies the same all-or-nothing
                // space check as the owner's CopyTo.
                if (arrayIndex + mOwner.mCount > array.Length)
                {
                    throw new ArgumentException(Resources.ArgumentException_NotEnoughSpaceFromIndexInArray);
                }
                foreach (KeyValuePair<string, Dictionary<long, TItem>> tablePair in mOwner.mTypeTable)
                {
                    foreach (KeyValuePair<long, TItem> itemPair in tablePair.Value)
                    {
                        array[arrayIndex++] = new IdPair(tablePair.Key, itemPair.Key);
                    }
                }
            }

            public int Count
            {
                get
                {
                    return mOwner.Count;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            public void Add(IdPair item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Remove(IdPair item)
            {
                throw new NotSupportedException();
            }

            #endregion

            #region IEnumerable<IdPair> Members

            /// <summary>
            /// Walks the outer table, then each inner table, the same way as the owner's
            /// enumerator, so keys come out in the same order as the owner's pairs.
            /// </summary>
            public IEnumerator<IdPair> GetEnumerator()
            {
                foreach (KeyValuePair<string, Dictionary<long, TItem>> tablePair in mOwner.mTypeTable)
                {
                    foreach (KeyValuePair<long, TItem> itemPair in tablePair.Value)
                    {
                        yield return new IdPair(tablePair.Key, itemPair.Key);
                    }
                }
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion
        }

        /// <summary>
        /// Live, read-only view of the owner's items; every mutating member throws
        /// NotSupportedException.
        /// </summary>
        private class ValueCollection : ICollection<TItem>, IEnumerable
        {
            private IdentifiedObjectDictionary<TItem> mOwner;

            public ValueCollection(IdentifiedObjectDictionary<TItem> owner)
            {
                mOwner = owner;
            }

            #region ICollection<TItem> Members

            public bool Contains(TItem item)
            {
                // Values are not indexed, so this is a linear scan over every item with the
                // default equality comparer, and its cost grows with Count.
                foreach (TItem listItem in this)
                {
                    if (EqualityComparer<TItem>.Default.Equals(item, listItem))
                    {
                        return true;
                    }
                }
                return false;
            }

            public void CopyTo(TItem[] array, int arrayIndex)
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
                if (arrayIndex + mOwner.mCount > array.Length)
                {
                    throw new ArgumentException(Resources.ArgumentException_NotEnoughSpaceFromIndexInArray);
                }
                foreach (Dictionary<long, TItem> table in mOwner.mTypeTable.Values)
                {
                    foreach (TItem item in table.Values)
                    {
                        array[arrayIndex++] = item;
                    }
                }
            }

            public int Count
            {
                get
                {
                    return mOwner.Count;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            public void Add(TItem item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Remove(TItem item)
            {
                throw new NotSupportedException();
            }

            #endregion

            #region IEnumerable<TItem> Members

            /// <summary>
            /// Yields values in the same outer-then-inner order as KeyCollection, so the nth key
            /// and the nth value belong together as long as nothing changes in between.
            /// </summary>
            public IEnumerator<TItem> GetEnumerator()
            {
                foreach (Dictionary<long, TItem> table in mOwner.mTypeTable.Values)
                {
                    foreach (TItem item in table.Values)
                    {
                        yield return item;
                    }
                }
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion
        }

        #endregion
    }
}
