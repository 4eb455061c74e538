/*
 * Presents a project's category tree as a flat, depth-first list in which each category is
 * followed by all its descendants, optionally preceded by a blank entry. Every flattened
 * subcategory collection is recorded in mWatchedCollections with its owner and followed through
 * weak collection-changed events. Each change in any of them is applied to the flat list at the
 * mapped position and re-raised as one CollectionChanged notification, with indices shifted past
 * the blank entry. Callers cannot modify the list; every mutating member throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class FlatCategoryCollection : IList<object>, INotifyCollectionChanged, IWeakEventListener
	{
		private Project mProject;
		private List<Category> mList;
		/// <summary>
		/// Maps every flattened subcategory collection to the category owning it, or to null for
		/// the project's root collection; the handlers pass this owner to mapItemIndex.
		/// </summary>
		private Dictionary<ReferenceTargetCollection<Category, Category>, Category> mWatchedCollections;
		private int mVersion;
		/// <summary>
		/// 1 when a blank entry occupies public index 0, else 0; public indices are mList indices
		/// plus this value.
		/// </summary>
		private int mOffset;

		public FlatCategoryCollection(Project project, bool includeBlank)
		{
			if (project == null)
				throw new ArgumentNullException("project");

			if (includeBlank)
				mOffset = 1;

			mList = new List<Category>();
			mWatchedCollections = new Dictionary<ReferenceTargetCollection<Category, Category>, Category>();
			mProject = project;

			int index = 0;
			this.insertCategoryItems(null, project.RootSubcategories, ref index);
		}

		public Project Project
		{
			get
			{
				return mProject;
			}
		}

		/// <summary>
		/// Detaches from the subcategory collections of mList[startIndex, endIndex); a removed
		/// range holds whole subtrees, so descendants are detached too. This must run before the
		/// range leaves mList.
		/// </summary>
		private void unhookListeners(int startIndex, int endIndex)
		{
			for (int index = startIndex; index < endIndex; index++)
			{
				Category category = mList[index];
				if (category != null)
				{
					CollectionChangedEventManager.RemoveListener(category.Subcategories, this);
					mWatchedCollections.Remove(category.Subcategories);
				}
			}
		}

		/// <summary>
		/// Registers the collection before flattening it; insertItems recurses back here for each
		/// child, so one call leaves the whole subtree in depth-first order with index pointing
		/// just past it.
		/// </summary>
		private void insertCategoryItems(Category parent, ReferenceTargetCollection<Category, Category> subitems, ref int index)
		{
			if (subitems == null)
				throw new ArgumentNullException("subitems");

			mWatchedCollections[subitems] = parent;
			CollectionChangedEventManager.AddListener(subitems, this);
			this.insertItems(subitems, ref index);
		}

		private void insertItems(IEnumerable items, ref int index)
		{
			if (items == null)
				throw new ArgumentNullException("items");

			foreach (Category category in items)
			{
				mList.Insert(index++, category);
				if (category != null)
					this.insertCategoryItems(category, category.Subcategories, ref index);
			}
		}

		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(System.Collections.Specialized.CollectionChangedEventManager))
			{
				ReferenceTargetCollection<Category, Category> subitems = sender as ReferenceTargetCollection<Category, Category>;
				if (subitems != null)
					this.handleCollectionChanged(subitems, (NotifyCollectionChangedEventArgs)e);

				return true;
			}

			return false;
		}

		private void handleCollectionChanged(ReferenceTargetCollection<Category, Category> subitems, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					this.handleAdd(subitems, e);
					break;

				case NotifyCollectionChangedAction.Remove:
					this.handleRemove(subitems, e);
					break;

				case NotifyCollectionChangedAction.Replace:
					this.handleReplace(subitems, e);
					break;

				case NotifyCollectionChangedAction.Move:
					this.handleMove(subitems, e);
					break;

				case NotifyCollectionChangedAction.Reset:
					this.handleReset();
					break;
			}
		}

		private void handleAdd(ReferenceTargetCollection<Category, Category> subitems, NotifyCollectionChangedEventArgs e)
		{
			Category parent = mWatchedCollections[subitems];
			// -1 means the parent is no longer in the flat list, so the change is ignored.
			int index = this.mapItemIndex(parent, countCategories(subitems, e.NewStartingIndex));

			if (index == -1)
				return;

			int newIndex = index;
			this.insertItems(e.NewItems, ref newIndex);

			// Counts the recursively inserted descendants too: adding one category that has two
			// subcategories gives 3.
			int itemsLength = newIndex - index;

			mVersion++;
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
				new List<Category>(this.enumerateRawSection(index, itemsLength)), index + mOffset));
		}

		private void handleRemove(ReferenceTargetCollection<Category, Category> subitems, NotifyCollectionChangedEventArgs e)
		{
			Category parent = mWatchedCollections[subitems];

			int categoryOldStartingIndex = countCategories(subitems, e.OldStartingIndex);
			int startIndex = this.mapItemIndex(parent, categoryOldStartingIndex);
			if (startIndex == -1)
				return;

			int oldItemsCount = countCategories(e.OldItems, e.OldItems.Count);

			// mList still holds the removed block, so mapping the sibling position just after the
			// removed items yields its end; one removed child with two descendants spans three
			// entries.
			int endIndex = this.mapItemIndex(parent, categoryOldStartingIndex + oldItemsCount);

			this.unhookListeners(startIndex, endIndex);

			int itemsLength = endIndex - startIndex;
			List<Category> removedItems = new List<Category>(this.enumerateRawSection(startIndex, itemsLength));
			mList.RemoveRange(startIndex, itemsLength);

			mVersion++;
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
				removedItems, startIndex + mOffset));
		}

		private void handleReplace(ReferenceTargetCollection<Category, Category> subitems, NotifyCollectionChangedEventArgs e)
		{
			// Replace args carry OldItems and NewItems at one position, so this raises two
			// notifications.
			this.handleRemove(subitems, e);
			this.handleAdd(subitems, e);
		}

		private void handleMove(ReferenceTargetCollection<Category, Category> subitems, NotifyCollectionChangedEventArgs e)
		{
			Category parent = mWatchedCollections[subitems];

			int oldItemsCount = countCategories(e.OldItems, e.OldItems.Count);

			int oldOffset;
			int newOffset;
			// The source already holds the new order when notified, so when the block moved toward
			// the front the siblings before its old index include it; the offsets correct the old
			// or the new position for that.
			if (e.NewStartingIndex < e.OldStartingIndex)
			{
				oldOffset = -oldItemsCount;
				newOffset = 0;
			}
			else
			{
				oldOffset = 0;
				newOffset = -oldItemsCount;
			}

			int categoryOldStartingIndex = countCategories(subitems, e.OldStartingIndex);

			int oldStartIndex = this.mapItemIndex(parent, categoryOldStartingIndex + oldOffset);
			if (oldStartIndex == -1)
				return;

			int oldEndIndex = this.mapItemIndex(parent, categoryOldStartingIndex + oldItemsCount + oldOffset);

			int itemsLength = oldEndIndex - oldStartIndex;
			List<Category> movedItems = new List<Category>(this.enumerateRawSection(oldStartIndex, itemsLength));
			mList.RemoveRange(oldStartIndex, itemsLength);

			int newStartIndex = this.mapItemIndex(parent, countCategories(subitems, countCategories(subitems, e.NewStartingIndex) + newOffset));
			mList.InsertRange(newStartIndex, movedItems);

			mVersion++;
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, movedItems, newStartIndex + mOffset, oldStartIndex + mOffset));
		}

		private void handleReset()
		{
			// Every watched collection is detached before the whole list is rebuilt from the root.
			foreach (ReferenceTargetCollection<Category, Category> source in mWatchedCollections.Keys)
				CollectionChangedEventManager.RemoveListener(source, this);

			mWatchedCollections.Clear();
			mList.Clear();

			int index = 0;
			this.insertCategoryItems(null, mProject.RootSubcategories, ref index);

			mVersion++;
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Counts the Category instances seen while walking subitems, stopping once the running
		/// item count reaches originalIndex; null entries add nothing.
		/// </summary>
		private static int countCategories(IEnumerable subitems, int originalIndex)
		{
			int oldIndexOffset = 0;
			int itemCount = 0;
			foreach (object item in subitems)
			{
				if (itemCount >= originalIndex)
					break;
				itemCount++;

				if (item is Category)
					oldIndexOffset++;
			}

			return oldIndexOffset;
		}

		/// <summary>
		/// Returns the flat index of parent's child number offset (from 0), or, when offset equals
		/// the child count, the index just past parent's last descendant; returns -1 if parent is
		/// absent or has fewer children. A null parent means the root, starting at 0.
		/// </summary>
		private int mapItemIndex(Category parent, int offset)
		{
			int index;
			if (parent != null)
			{
				index = mList.IndexOf(parent) + 1;	// Skip the category being changed
				if (index == 0)
					return -1;
			}
			else
			{
				index = 0;
			}

			if (offset == 0)
				return index;

			int remainingOffset = offset;
			int parentDepth = parent != null ? (parent.Depth + 1) : 0;

			do
			{
				Category item = mList[index];

				// Descendants of earlier children are passed over. Example, offset 1 with children
				// A (which has child A1) and B: A drops remaining to 0, A1 is skipped, B drops it
				// to -1 and B's index is returned.
				if (item.ParentCategory == parent)
				{
					remainingOffset--;
					if (remainingOffset == -1)
						return index;
				}
				else if (item.Depth < parentDepth)
				{
					// Leaving the subtree after exactly offset children gives the end position,
					// where an appended child goes.
					if (remainingOffset == 0)
						return index;

					return -1;
				}

				index++;

			} while (index < mList.Count);

			if (remainingOffset == 0)
				return index;
			else
				return -1;
		}

		private IEnumerable<Category> enumerateRawSection(int startIndex, int count)
		{
			int endIndex = startIndex + count;
			for (int index = startIndex; index < endIndex; index++)
				yield return mList[index];
		}

		public int IndexOf(object item)
		{
			Category category = item as Category;
			if (category != null)
			{
				int index = mList.IndexOf(category);
				return index >= 0 ? index + mOffset : -1;
			}

			if (mOffset == 1)
				if (item is EmptyCategory)
					return 0;

			return -1;
		}

		public void Insert(int index, object item)
		{
			throw new NotSupportedException();
		}

		public void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		public object this[int index]
		{
			get
			{
				if (mOffset == 1)
				{
					if (index == 0)
						return EmptyCategory.Instance;
					else
						return mList[index - mOffset];
				}
				else
					return mList[index];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public void Add(object item)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(object item)
		{
			return ((IList<object>)this).IndexOf(item) >= 0;
		}

		public void CopyTo(object[] array, int arrayIndex)
		{
			// Snapshots through the indexer so the blank entry is included, then copies into the
			// caller's array.
			object[] copy = new object[((IList<object>)this).Count];
			for (int index = ((IList<object>)this).Count - 1; index >= 0; index--)
				copy[index] = ((IList<object>)this)[index];

			copy.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get
			{
				return mList.Count + mOffset;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		public bool Remove(object item)
		{
			throw new NotSupportedException();
		}

		public IEnumerator<object> GetEnumerator()
		{
			// Captured at the start and checked before each category, so a change made during
			// iteration throws on the next step.
			int version = mVersion;

			if (mOffset == 1)
				yield return EmptyCategory.Instance;

			foreach (Category item in mList)
			{
				if (version != mVersion)
					throw new InvalidOperationException(Resources.InvalidOperationException_CannotEnumerateChangedCollection);

				yield return item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (this.CollectionChanged != null)
				this.CollectionChanged(this, e);
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;
	}
}
