/*
 * Keeps a read-only, observable list of the sources a document can be compared against. When no
 * SpecSource is set, the project itself comes first; after it come the project's snapshots, newest
 * first, leaving out any snapshot whose IdPair equals SpecSource. Setting Project or SpecSource
 * rebuilds the whole list and raises a Reset. After that, a weak listener on Project.Snapshots
 * patches the list in place, raising a single Add or Remove when one item changes and a Reset when
 * several do. The IList write members throw NotSupportedException, so the contents change only
 * through these two properties and the snapshot collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	public sealed class ComparisonBaselineCollection : DependencyObject, IList<ISpecificationSource>, INotifyCollectionChanged, IWeakEventListener, INotifyPropertyChanged
	{
		#region Private Data Members
		/// <summary>
		/// The backing list that callers see through the indexer and enumerator; it is filled only
		/// from mSnapshots and the project, never from outside.
		/// </summary>
		private List<ISpecificationSource> mList = new List<ISpecificationSource>();
		
		// IDs of the project's snapshots, kept so that removed Snapshot objects can still be
		// matched when the snapshot collection reports changes.
		private List<long> mSnapshots;
		#endregion

		#region ProjectProperty
		public static readonly DependencyProperty ProjectProperty = DependencyProperty.Register("Project",
																								typeof(Project),
																								typeof(ComparisonBaselineCollection),
																								new FrameworkPropertyMetadata(OnProjectChanged));
		public Project Project
		{
			get { return (Project)GetValue(ProjectProperty); }
			set { SetValue(ProjectProperty, value); }
		}

		/// <summary>
		/// Passes the old value so the listener on the previous project's snapshot collection can
		/// be detached before a new one is attached.
		/// </summary>
		private static void OnProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ComparisonBaselineCollection)d).handleProjectChanged((Project)e.OldValue);
		}
		#endregion

		#region SpecSourceProperty
		public static readonly DependencyProperty SpecSourceProperty = DependencyProperty.Register("SpecSource",
																									typeof(ISpecificationSource),
																									typeof(ComparisonBaselineCollection),
																									new FrameworkPropertyMetadata(OnSpecSourceChanged));
		public ISpecificationSource SpecSource
		{
			get { return (ISpecificationSource)GetValue(SpecSourceProperty); }
			set { SetValue(SpecSourceProperty, value); }
		}

		private static void OnSpecSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ComparisonBaselineCollection)d).handleSpecSourceChanged();
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Full rebuild, used for a Project change, a SpecSource change and a Reset from the
		/// snapshot collection. Detaching before attaching matters when oldProject is the current
		/// project, as it is when called from handleSpecSourceChanged. Without it the same
		/// collection would be listened to twice, and each change would be applied twice.
		/// </summary>
		private void handleProjectChanged(Project oldProject)
		{
			if (oldProject != null)
			{
				CollectionChangedEventManager.RemoveListener(oldProject.Snapshots, this);
			}

			// Captured before clearing so that Count is reported only if the rebuilt list has a
			// different length. Item[] is raised in every case because the entries may differ even
			// when the length is the same.
			int oldCount = Count;

			mList.Clear();

			if (Project != null)
			{
				// mSnapshots must be filled first, because rebuildList reads the snapshots back by
				// these IDs.
				rebuildSnapshots();
				rebuildList();

				CollectionChangedEventManager.AddListener(Project.Snapshots, this);
			}

			OnPropertyChanged("Item[]");
			if (Count != oldCount)
			{
				OnPropertyChanged("Count");
			}

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Records the ID of every current snapshot. This runs only when Project is set; otherwise
		/// the previous ID list is left as it was.
		/// </summary>
		private void rebuildSnapshots()
		{
			mSnapshots = new List<long>(Project.Snapshots.Count);
			foreach (var snapshot in Project.Snapshots)
			{
				mSnapshots.Add(snapshot.Id);
			}
		}

		private void rebuildList()
		{
			if (Project != null)
			{
				if (mSnapshots != null)
				{
					foreach (long snapshotId in mSnapshots)
					{
						Snapshot snapshot = Project.Snapshots.GetById(snapshotId);
						// Leaves out the snapshot that is itself the document being compared,
						// matched by IdPair rather than by reference.
						if (SpecSource == null || SpecSource.IdPair != snapshot.IdPair)
						{
							mList.Add(snapshot);
						}
					}

					// Sorts newest first by negating the date comparison: snapshots created on
					// days 3, 7 and 5 end up in the order 7, 5, 3. The casts hold because only
					// snapshots are in the list at this point; the project is inserted after
					// sorting.
					mList.Sort(delegate(ISpecificationSource x, ISpecificationSource y)
					{
						Snapshot s1 = (Snapshot)x;
						Snapshot s2 = (Snapshot)y;

						return -s1.CreationDate.CompareTo(s2.CreationDate);
					});
				}

				// With no SpecSource, the live project is offered as the first entry, ahead of
				// every snapshot.
				if (SpecSource == null)
				{
					mList.Insert(0, Project);
				}
			}
		}

		/// <summary>
		/// A different SpecSource changes which snapshot is excluded and whether the project
		/// appears, so the whole list is rebuilt.
		/// </summary>
		private void handleSpecSourceChanged()
		{
			handleProjectChanged(Project);
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void handleSnapshotsChanged(NotifyCollectionChangedEventArgs e)
		{
			if (Project == null) return;

			// Replace is handled as a removal followed by an addition, so both blocks below run
			// for it.
			if (e.Action == NotifyCollectionChangedAction.Remove ||
				e.Action == NotifyCollectionChangedAction.Replace)
			{
				Snapshot firstRemovedSnapshot = null;
				int firstRemovedIndex = -1;
				bool removedMultipleSnapshots = false;

				foreach (Snapshot oldSnapshot in e.OldItems)
				{
					// Matched by reference, because a removed Snapshot can no longer be looked up
					// in the project by ID. An old item that is not in the list, such as the
					// excluded SpecSource snapshot, is skipped, but its ID is still dropped.
					int index = mList.FindIndex(delegate(ISpecificationSource spec) { return spec == oldSnapshot; });
					if (index >= 0)
					{
						if (firstRemovedSnapshot == null)
						{
							firstRemovedSnapshot = oldSnapshot;
							firstRemovedIndex = index;
						}
						else if (!removedMultipleSnapshots)
						{
							removedMultipleSnapshots = true;
						}

						mList.RemoveAt(index);
					}

					mSnapshots.Remove(oldSnapshot.Id);
				}

				if (firstRemovedSnapshot != null)
				{
					OnPropertyChanged("Count");
					OnPropertyChanged("Item[]");

					// A single Remove notice describes only one item and one index, so removing
					// two or more items raises a Reset instead.
					if (removedMultipleSnapshots)
					{
						OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
					}
					else
					{
						OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, firstRemovedSnapshot, firstRemovedIndex));
					}
				}
			}
			
			if (e.Action == NotifyCollectionChangedAction.Add ||
				e.Action == NotifyCollectionChangedAction.Replace)
			{
				Snapshot firstInsertedSnapshot = null;
				int firstInsertedIndex = -1;
				bool insertedMultipleSnapshots = false;

				foreach (Snapshot newSnapshot in e.NewItems)
				{
					mSnapshots.Add(newSnapshot.Id);

					// The snapshot that is itself the document being compared is left out, as in
					// rebuildList.
					if (SpecSource != null && SpecSource.IdPair == newSnapshot.IdPair)
					{
						continue;
					}

					// This next chunk of code inserts new Snapshots in their date order.
					int index = 0;
					// Walks past the project entry and any newer snapshots, stopping at the first
					// snapshot older than the new one. For example, in [Project, day 5, day 3] a
					// day 4 snapshot stops at index 2 and goes between them. A snapshot older than
					// all others goes at the end, and one with an equal date goes after the
					// existing one.
					for (; index < mList.Count; index++)
					{
						Snapshot snapshot = mList[index] as Snapshot;
						if (snapshot != null && snapshot.CreationDate < newSnapshot.CreationDate)
						{
							break;
						}
					}
					mList.Insert(index, newSnapshot);

					if (firstInsertedSnapshot == null)
					{
						firstInsertedSnapshot = newSnapshot;
						firstInsertedIndex = index;
					}
					else if (!insertedMultipleSnapshots)
					{
						insertedMultipleSnapshots = true;
					}
				}

				if (firstInsertedSnapshot != null)
				{
					OnPropertyChanged("Count");
					OnPropertyChanged("Item[]");

					if (insertedMultipleSnapshots)
					{
						OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
					}
					else
					{
						OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, firstInsertedSnapshot, firstInsertedIndex));
					}
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				handleProjectChanged(Project);
			}
		}
		#endregion

		#region IList<ISpecificationSource> Members
		public ISpecificationSource this[int index]
		{
			get
			{
				return mList[index];
			}
		}
		#endregion

		#region IWeakEventListener Members
		/// <summary>
		/// Returns true for every CollectionChangedEventManager event so the manager treats it as
		/// handled. Only events whose sender is the current project's Snapshots collection are
		/// applied, which ignores events from a collection watched earlier.
		/// </summary>
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(CollectionChangedEventManager))
			{
				NotifyCollectionChangedEventArgs args = e as NotifyCollectionChangedEventArgs;
				if (args != null && sender == Project.Snapshots)
				{
					handleSnapshotsChanged(args);
				}
				return true;
			}
			return false;
		}
		#endregion

		#region IList<ISpecificationSource> Members

		public int IndexOf(ISpecificationSource item)
		{
			return mList.IndexOf(item);
		}

		void IList<ISpecificationSource>.Insert(int index, ISpecificationSource item)
		{
			throw new NotSupportedException();
		}

		void IList<ISpecificationSource>.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		ISpecificationSource IList<ISpecificationSource>.this[int index]
		{
			get { return this[index]; }
			set { throw new NotSupportedException(); }
		}

		#endregion

		#region ICollection<ISpecificationSource> Members

		public bool Contains(ISpecificationSource item)
		{
			return IndexOf(item) >= 0;
		}

		public void CopyTo(ISpecificationSource[] array, int arrayIndex)
		{
			// Copies the whole list starting at arrayIndex, so the array needs room for Count
			// items from that index on.
			mList.CopyTo(0, array, arrayIndex, Count);
		}

		public int Count
		{
			get { return mList.Count; }
		}

		/// <summary>
		/// Reported as read-only to binding and collection callers, matching the write members that
		/// throw.
		/// </summary>
		public bool IsReadOnly
		{
			get { return true; }
		}

		bool ICollection<ISpecificationSource>.Remove(ISpecificationSource item)
		{
			throw new NotSupportedException();
		}

		void ICollection<ISpecificationSource>.Add(ISpecificationSource item)
		{
			throw new NotSupportedException();
		}

		void ICollection<ISpecificationSource>.Clear()
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IEnumerable<ISpecificationSource> Members

		public IEnumerator<ISpecificationSource> GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members
		
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region Event Handling
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			NotifyCollectionChangedEventHandler handler = CollectionChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(String propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		private void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion
	}
}
