/*
 * Presents an ObservableCollectionTable as a list that outside code can read but not change. Code
 * that holds the table can still modify it, and those changes show through. The ID lookups cast
 * the base class's wrapped Items back to that table and forward to it; the cast cannot fail
 * because the only constructor takes such a table. The change event is exposed again as internal
 * so that code in this assembly can subscribe directly, while outside code reaches it through
 * INotifyCollectionChanged.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Ralbevio.LannoRex.Dna
{
    /// <summary>
    /// Represents a collection of objects which can be modified by code but not
    /// directly by users.
    /// </summary>
    /// <typeparam name="T">The type of item contained in the list.</typeparam>
    public class RootItemCollection<T> : ReadOnlyObservableCollection<T> where T : IIdentifiedObject
    {
        internal RootItemCollection(ObservableCollectionTable<T> list) : base(list)
        {
        }

        /// <summary>
        /// Gets an item with the specified ID.
        /// </summary>
        /// <param name="id">The ID of the item.</param>
        /// <returns>The item with the specified ID.</returns>
        /// <exception cref="KeyNotFoundException">The item was not found.</exception>
        public T GetById(long id)
        {
            // Lookup and the not-found handling happen in the table. TryGetById and ContainsId are
            // the ways to test for an ID without an exception.
            return ((ObservableCollectionTable<T>)Items).GetById(id);
        }

        /// <summary>
        /// Gets an item with the specified ID.
        /// </summary>
        /// <param name="id">The ID of the item.</param>
        /// <param name="item">The item, if found.</param>
        /// <returns>True if the item was found; otherwise, false.</returns>
        public bool TryGetById(long id, out T item)
        {
            return ((ObservableCollectionTable<T>)Items).TryGetById(id, out item);
        }

        /// <summary>
        /// Determines if an item with the specified ID is in the collection.
        /// </summary>
        /// <param name="id">The ID of the item.</param>
        /// <returns>True if an item with the specified ID is in the collection; otherwise, false.</returns>
        public bool ContainsId(long id)
        {
            return ((ObservableCollectionTable<T>)Items).ContainsId(id);
        }

        /// <summary>
        /// Returns the index of the specified item, given its ID.
        /// </summary>
        /// <param name="id">The ID of the item to search for.</param>
        /// <returns>The index of the specified item, or -1 if the specified item was not found.</returns>
        public int IndexOfId(long id)
        {
            return ((ObservableCollectionTable<T>)Items).IndexOfId(id);
        }

        /// <summary>
        /// Hides the base's protected event with an internal one that forwards to it, so these
        /// subscribers share one handler list with the interface event.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2222:DoNotDecreaseInheritedMemberVisibility")]
        internal new event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                base.CollectionChanged += value;
            }
            remove
            {
                base.CollectionChanged -= value;
            }
        }
    }
}
