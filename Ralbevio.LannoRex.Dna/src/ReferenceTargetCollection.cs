/*
 * Presents a list of project references as a read-only list of their targets, resolving each
 * reference against the owning project every time an element is read, searched or enumerated. The
 * public IList and ICollection mutators throw NotSupportedException. Owners change the list
 * through the internal reference methods, which route into the private InsertItem, SetItem,
 * MoveItem, RemoveItem and ClearItems. Each of those updates the backing list and raises
 * PropertyChanged and CollectionChanged so bound views follow. An element whose reference does not
 * resolve reads as whatever GetTarget returns, which can be null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Security;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
	public class ReferenceTargetCollection<TOwner, TTarget>
		: IList<TTarget>, INotifyCollectionChanged, INotifyPropertyChanged
		where TTarget : IProjectItem
	{
		private List<ProjectReference<TOwner, TTarget>> mReferenceList;
		/// <summary>
		/// The project passed to every GetTarget call; it is set once by the constructor, which
		/// rejects null.
		/// </summary>
		private Project mProject;

		public ReferenceTargetCollection(Project project)
		{
			if(project == null)
			{
				throw new ArgumentNullException("project");
			}
			this.mProject = project;
			this.mReferenceList = new List<ProjectReference<TOwner, TTarget>>();
		}

		public int IndexOf(TTarget item)
		{
			Int32 count = this.Count;
			// Linear scan that resolves every reference: a null item matches the first reference
			// whose target resolves to null, and any other item is matched with the default
			// equality comparer for TTarget.
			if(item == null)
			{
				for(int i = 0; i < count; i++)
				{
					if(mReferenceList[i].GetTarget(this.mProject) == null)
					{
						return i;
					}
				}
			}
			else
			{
				for(int j = 0; j < count; j++)
				{
					if(EqualityComparer<TTarget>.Default.Equals(item, mReferenceList[j].GetTarget(this.mProject)))
					{
						return j;
					}
				}
			}
			return -1;
		}

		public bool Contains(TTarget item)
		{
			return !(this.IndexOf(item) == -1);
		}

		public TTarget this[int index]
		{
			get
			{
				return this.mReferenceList[index].GetTarget(this.mProject);
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		internal ProjectReference<TOwner, TTarget> GetReferenceAt(int index)
		{
			return this.mReferenceList[index];
		}

		internal ProjectReference<TOwner, TTarget> GetReferenceToTarget(TTarget target)
		{
			// Searches by resolved target, so it returns the first matching reference, or null
			// when no element resolves to target.
			int index = this.IndexOf(target);
			if(index >= 0)
			{
				return this.mReferenceList[index];
			}
			return null;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void ICollection<TTarget>.Add(TTarget item)
		{
			throw new NotSupportedException();
		}
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IList<TTarget>.Insert(Int32 index, TTarget item)
		{
			throw new NotSupportedException();
		}
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void ICollection<TTarget>.Clear()
		{
			throw new NotSupportedException();
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		Boolean ICollection<TTarget>.Remove(TTarget item)
		{
			throw new NotSupportedException();
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IList<TTarget>.RemoveAt(Int32 index)
		{
			throw new NotSupportedException();
		}

		internal void AddReference(ProjectReference<TOwner, TTarget> reference)
		{
			this.InsertItem(this.Count, reference);
		}
		
		internal void InsertReference(Int32 index, ProjectReference<TOwner, TTarget> reference)
		{
			this.InsertItem(index, reference);
		}

		internal void ReplaceReference(Int32 index, ProjectReference<TOwner, TTarget> reference)
		{
			this.SetItem(index, reference);
		}

		internal void MoveReference(Int32 oldIndex, Int32 newIndex)
		{
			this.MoveItem(oldIndex, newIndex);
		}

		internal void RemoveReferenceAt(Int32 index)
		{
			this.RemoveItem(index);
		}

		internal Int32 IndexOfReference(ProjectReference<TOwner, TTarget> reference)
		{
			return this.mReferenceList.IndexOf(reference);
		}
		
		internal Boolean RemoveReference(ProjectReference<TOwner, TTarget> reference)
		{
			// Searches the references themselves rather than their resolved targets, unlike
			// RemoveTarget, and returns false when the reference is absent.
			Int32 index = this.mReferenceList.IndexOf(reference);
			if(index >= 0)
			{
				this.RemoveItem(index);
				return true;
			}
			return false;
		}

		internal Boolean RemoveTarget(TTarget item)
		{
			Int32 index = this.IndexOf(item);
			if(index >= 0)
			{
				this.RemoveItem(index);
				return true;
			}

			return false;
		}
		
		internal void ClearReferences()
		{
			this.ClearItems();
		}

		private void InsertItem(Int32 index, ProjectReference<TOwner, TTarget> reference)
		{
			// The target is resolved only to fill the Add notification, which carries null if the
			// reference does not resolve.
			TTarget item = reference.GetTarget(this.mProject);
			this.mReferenceList.Insert(index, reference);
			this.OnPropertyChanged("Count");
			this.OnPropertyChanged("Item[]");
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}
		
		private void SetItem(Int32 index, ProjectReference<TOwner, TTarget> reference)
		{
			// Replacing leaves Count unchanged, so only Item[] and a Replace notification are
			// raised.
			TTarget originalItem = this[index];
			TTarget newItem = reference.GetTarget(this.mProject);
			this.mReferenceList[index] = reference;
			this.OnPropertyChanged("Item[]");
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItem, originalItem, index));
		}

		private void MoveItem(Int32 oldIndex, Int32 newIndex)
		{
			ProjectReference<TOwner, TTarget> reference = this.mReferenceList[oldIndex];
			TTarget error = this[oldIndex];
			this.mReferenceList.RemoveAt(oldIndex);
			// Insert uses newIndex in the list as it is after the removal: moving index 0 to 2 in
			// A,B,C,D gives B,C,A,D.
			this.mReferenceList.Insert(newIndex, reference);
			this.OnPropertyChanged("Item[]");
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, error, newIndex, oldIndex));
		}

		private void RemoveItem(Int32 index)
		{
			// The removed target is resolved before removal, because afterwards the index points
			// at the next element.
			TTarget item = this[index];
			this.mReferenceList.RemoveAt(index);
			this.OnPropertyChanged("Count");
			this.OnPropertyChanged("Item[]");
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
		}

		private void ClearItems()
		{
			this.mReferenceList.Clear();
			this.OnPropertyChanged("Count");
			this.OnPropertyChanged("Item[]");
			// A Reset notification carries no items, so listeners must re-read the whole list.
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public void CopyTo(TTarget[] array, Int32 arrayIndex)
		{
			if(array == null)
			{
				throw new ArgumentNullException("array");
			}
 
			if(arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, Resources.ArgumentOutOfRangeException_MustBeNonNegative);
			}
 
			if(array.Rank > 1)
			{
				throw new ArgumentException(Resources.ArgumentException_ArrayMustBeSingleDimensional, "array");
			}
 
			// Checks there is room for every element: with 3 elements, an array of length 5 and
			// arrayIndex 3, 3+3 exceeds 5 and it throws.
			if(arrayIndex + this.mReferenceList.Count > array.Length)
			{
				throw new ArgumentException(Resources.ArgumentException_NotEnoughSpaceFromIndexInArray);
			}
 
			foreach(TTarget item in this)
			{
				array[arrayIndex++] = item;
			}
		}
		
		public Int32 Count
		{
			get
			{
				return this.mReferenceList.Count;
			}
		}
		
		public Boolean IsReadOnly
		{
			get
			{
				// Always true, matching the throwing ICollection mutators; changes go only through
				// the internal methods.
				return true;
			}
		}

		public IEnumerator<TTarget> GetEnumerator()
		{
			// Resolves each target lazily as the caller iterates; changing the list during
			// iteration makes the List enumerator throw InvalidOperationException.
			foreach(ProjectReference<TOwner, TTarget> reference in this.mReferenceList)
			{
				yield return reference.GetTarget(this.mProject);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// Copies the handler to a local so an unsubscribe between the null check and the call
			// cannot cause a NullReferenceException.
			NotifyCollectionChangedEventHandler handler = this.CollectionChanged;
			if(handler != null)
			{
				handler(this, e);
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		private void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if(handler != null)
			{
				handler(this, e);
			}
		}

		#region INotifyCollectionChanged Members

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
