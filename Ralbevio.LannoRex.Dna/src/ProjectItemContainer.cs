/*
 * Immutable record of where an item sits: the ID of its parent, its position under that parent,
 * and the item itself, all fixed by the constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// A struct that stores location information of project items (namespaces, templates, and references).
	/// </summary>
	/// <typeparam name="T">The type of item being stored.</typeparam>
	internal struct ItemLocationInfo<T>
	{
		/// <summary>
		/// A default instance, made without the constructor, holds parent ID 0, index 0 and the
		/// default value of the item type.
		/// </summary>
		private long mParentId;
		private int mIndex;
		private T mItem;

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemLocationInfo&lt;T&gt;"/> struct.
		/// </summary>
		/// <param name="parentId">The ID of the item's parent.</param>
		/// <param name="index">The index of the item.</param>
		/// <param name="item">The item.</param>
		public ItemLocationInfo(long parentId, int index, T item)
		{
			mParentId = parentId;
			mIndex = index;
			mItem = item;
		}

		/// <summary>
		/// Gets the ID of the item's parent.
		/// </summary>
		public long ParentId
		{
			get
			{
				return mParentId;
			}
		}

		/// <summary>
		/// Gets the index of the item.
		/// </summary>
		public int Index
		{
			get
			{
				return mIndex;
			}
		}

		/// <summary>
		/// Gets the item.
		/// </summary>
		public T Item
		{
			get
			{
				return mItem;
			}
		}
	}
}
