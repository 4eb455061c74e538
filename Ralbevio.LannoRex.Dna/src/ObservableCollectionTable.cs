/*
 * An ObservableCollection that can also look its items up by id. A Dictionary maps each item's Id
 * to the item and is kept in step through the Collection hooks (InsertItem, RemoveItem, SetItem,
 * ClearItems), which derived collections may override as long as they call the base. Items are
 * expected to keep their Id while they are in the table. IndexOfId searches the list for the item
 * found by id, so it always reflects moves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// An observable collection of identified objects with lookup by id.
	/// </summary>
	/// <typeparam name="T">The type of the items.</typeparam>
	public class ObservableCollectionTable<T> : ObservableCollection<T> where T : IIdentifiedObject
	{
		private Dictionary<long, T> mTable = new Dictionary<long, T>();

		/// <summary>
		/// Gets the item with the specified id.
		/// </summary>
		/// <exception cref="KeyNotFoundException">No item has the id.</exception>
		public T GetById(long id)
		{
			return mTable[id];
		}

		/// <summary>
		/// Gets the item with the specified id, if there is one.
		/// </summary>
		public bool TryGetById(long id, out T item)
		{
			return mTable.TryGetValue(id, out item);
		}

		/// <summary>
		/// Determines whether an item with the specified id is in the collection.
		/// </summary>
		public bool ContainsId(long id)
		{
			return mTable.ContainsKey(id);
		}

		/// <summary>
		/// Returns the index of the item with the specified id, or -1.
		/// </summary>
		public int IndexOfId(long id)
		{
			T item;
			if (!mTable.TryGetValue(id, out item))
				return -1;
			return IndexOf(item);
		}

		/// <summary>
		/// Removes the item with the specified id.
		/// </summary>
		/// <returns><c>true</c> if an item was removed; otherwise, <c>false</c>.</returns>
		public bool RemoveById(long id)
		{
			int index = IndexOfId(id);
			if (index < 0)
				return false;
			RemoveAt(index);
			return true;
		}

		/// <summary>
		/// Replaces the item with the same id in place, or appends the item when there is none.
		/// </summary>
		public void AddOrReplaceById(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			int index = IndexOfId(item.Id);
			if (index < 0)
				Add(item);
			else
				this[index] = item;
		}

		protected override void InsertItem(int index, T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			// An id that is already present makes Dictionary.Add throw ArgumentException.
			mTable.Add(item.Id, item);
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			mTable.Remove(this[index].Id);
			base.RemoveItem(index);
		}

		protected override void SetItem(int index, T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			T old = this[index];
			if (old.Id != item.Id && mTable.ContainsKey(item.Id))
				throw new ArgumentException("An item with the same id is already in the collection.", "item");
			mTable.Remove(old.Id);
			mTable.Add(item.Id, item);
			base.SetItem(index, item);
		}

		protected override void ClearItems()
		{
			mTable.Clear();
			base.ClearItems();
		}
	}
}
