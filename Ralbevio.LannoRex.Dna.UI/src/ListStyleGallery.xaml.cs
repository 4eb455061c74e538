/*
 * Shows one kind of a project's list styles in a ribbon popup gallery and keeps the view in step
 * with the project. The three dependency properties feed a private ListStyleCollection set as
 * CategorizedItemsSource. Changing Project or IncludeNone updates that collection, while changing
 * ListStyleType replaces it. The collection wraps each matching DocumentListStyle, optionally
 * after a "none" entry, and listens weakly to the project's DocumentListStyles so added, removed
 * and replaced styles are mirrored at matching positions. Previews are enabled only for multilevel
 * styles. A picked style goes to the command in a ListStyleWrapperValueCommandParameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Collections;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for ListStyleGallery.xaml
	/// </summary>
	partial class ListStyleGallery : PopupGallery
	{

		/// <summary>Backing store for the Project property</summary>
		public static DependencyProperty ProjectProperty =
			DependencyProperty.Register("Project", typeof(Project), typeof(ListStyleGallery),
		   new FrameworkPropertyMetadata((Project)null, OnProjectChanged));
		/// <summary>Backing store for the IncludeNone property</summary>
		public static DependencyProperty IncludeNoneProperty =
			DependencyProperty.Register("IncludeNone", typeof(bool), typeof(ListStyleGallery),
		   new FrameworkPropertyMetadata(true, OnIncludeNoneChanged));
		/// <summary>Backing store for the ListStyleType property</summary>
		public static DependencyProperty ListStyleTypeProperty =
			DependencyProperty.Register("ListStyleType", typeof(ListType), typeof(ListStyleGallery),
		   new FrameworkPropertyMetadata(ListType.Bullet, OnListStyleTypeChanged));



		/// <summary>
		/// Property Changed Event
		/// </summary>
		private static void OnProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Assumes CategorizedItemsSource still holds the ListStyleCollection put there by the
			// constructor or OnListStyleTypeChanged; handing it the project detaches it from the
			// old one and rebuilds.
			ListStyleCollection tempList = ((ListStyleCollection)((ListStyleGallery)d).CategorizedItemsSource);
			tempList.Project = (Project)e.NewValue;
		}
		/// <summary>
		/// Property Changed Event
		/// </summary>
		private static void OnIncludeNoneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListStyleCollection tempList = ((ListStyleCollection)((ListStyleGallery)d).CategorizedItemsSource);
			tempList.IncludeNone = (bool)e.NewValue;
		}
		/// <summary>
		/// Property Changed Event
		/// </summary>
		private static void OnListStyleTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListStyleGallery gallery = (ListStyleGallery)d;
			// A new collection is needed because ListStyleCollection takes its list type only in
			// its constructor; Project and IncludeNone are copied so the new one shows the same
			// project with the same none setting.
			ListStyleCollection tempList = new ListStyleCollection(gallery.ListStyleType);
			tempList.Project = gallery.Project;
			tempList.IncludeNone = gallery.IncludeNone;
			gallery.CategorizedItemsSource = tempList;
		}

		public ListStyleGallery(ListType listType)
		{
			
			InitializeComponent();
			this.CommandParameter = new ListStyleWrapperValueCommandParameter();

			// When listType equals the default Bullet no change callback runs, so the collection
			// assigned below is what ensures CategorizedItemsSource is set; for other types it
			// replaces the one the callback built.
			this.ListStyleType = listType;
			
			// Create a binding between the ListStyleType and IsPreviewEnabled
			this.SetBinding(GalleryBase.IsPreviewEnabledProperty,
				new Binding("ListStyleType") { Source = this, Mode = BindingMode.OneWay, Converter = new ListTypeToIsPreviewEnabledConverter() });

			this.CategorizedItemsSource = new ListStyleCollection(listType);
		}

		/// <summary>Gets or sets the project whose list styles are shown.</summary>
		public Project Project
		{
			get { return (Project)GetValue(ProjectProperty); }
			set { SetValue(ProjectProperty, value); }
		}

		/// <summary>Gets or sets whether a "none" item is included.</summary>
		public bool IncludeNone
		{
			get { return (bool)GetValue(IncludeNoneProperty); }
			set { SetValue(IncludeNoneProperty, value); }
		}

		/// <summary>Gets or sets the kind of list styles shown.</summary>
		public ListType ListStyleType
		{
			get { return (ListType)GetValue(ListStyleTypeProperty); }
			set { SetValue(ListStyleTypeProperty, value); }
		}
		
		/// <summary>
		/// Maps Multilevel to true and every other ListType to false; a value that is not a
		/// ListType yields Binding.DoNothing, which leaves IsPreviewEnabled unchanged. It is used
		/// one way only.
		/// </summary>
		private class ListTypeToIsPreviewEnabledConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value is ListType)
				{
					if ((ListType)value == ListType.Multilevel)
						return true;
					else
						return false;
				}
				return Binding.DoNothing;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}

		#region ListStyleCollection
		/// <summary>
		/// A read-only list for the gallery to bind to: the explicit mutating IList members throw
		/// NotSupportedException, and contents change only through the project's styles, announced
		/// by CollectionChanged plus Count and Item[] notifications.
		/// </summary>
		private class ListStyleCollection : NotifyPropertyChanged, IList<ListStyleWrapper>, INotifyCollectionChanged, IWeakEventListener
		{
			private Project mProject;
			private ListType mListType;
			private bool mIncludeNone;
			private List<ListStyleWrapper> mList;
			/// <summary>
			/// True while a weak listener is registered on mProject.DocumentListStyles; it keeps
			/// rebuild from registering twice and tells empty whether there is a listener to
			/// remove.
			/// </summary>
			private bool mIsConnected;

			public ListStyleCollection(ListType listType)
			{
				this.mList = new List<ListStyleWrapper>();
				this.mListType = listType;
				this.mIncludeNone = true;
			}

			public event NotifyCollectionChangedEventHandler CollectionChanged;

			public Project Project
			{
				get { return mProject; }
				set
				{
					// empty must run before mProject is replaced because it removes the listener
					// from the current project's collection; assigning the same project again
					// still clears and rebuilds.
					empty(true);
					mProject = value;
					rebuild();
				}
			}

			public bool IncludeNone
			{
				get { return mIncludeNone; }
				set
				{
					if (value != mIncludeNone)
					{
						mIncludeNone = value;
						// While not connected the list is empty and rebuild reads the flag later;
						// while connected the none wrapper always sits at index 0, so it is
						// inserted or removed there directly.
						if (mIsConnected)
						{
							if (mIncludeNone)
							{
								mList.Insert(0, NoneWrapper);
								OnPropertyChanged("Count");
								OnPropertyChanged("Item[]");
								OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, mList[0], 0));
							}
							else
							{
								ListStyleWrapper removedNone = mList[0];
								mList.RemoveAt(0);
								OnPropertyChanged("Count");
								OnPropertyChanged("Item[]");
								OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedNone, 0));
							}
						}
					}
				}
			}

			#region Private members
			/// <summary>
			/// Null for ListType.None, but rebuild never connects for that type and the setter
			/// inserts only when connected, so the null never reaches the list.
			/// </summary>
			private ListStyleWrapper NoneWrapper
			{
				get
				{
					if (mListType == ListType.Bullet)
						return ListStyleWrapper.BulletNone;
					else if (mListType == ListType.Numbered)
						return ListStyleWrapper.NumberingNone;
					else if (mListType == ListType.Multilevel)
						return ListStyleWrapper.MultilevelNone;
					return null;
				}
			}

			/// <summary>
			/// Detaches from the project and clears the list; callers that rebuild at once pass
			/// false, because rebuild raises its own Reset.
			/// </summary>
			private void empty(bool raiseEvent)
			{
				if (mProject != null && mIsConnected)
				{
					CollectionChangedEventManager.RemoveListener(mProject.DocumentListStyles, this);
					mIsConnected = false;
				}
				if (mList.Count > 0)
				{
					mList.Clear();

					// Raise events
					if (raiseEvent)
					{
						OnPropertyChanged("Count");
						OnPropertyChanged("Item[]");
						OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
					}
				}
			}

			private void rebuild()
			{
				// Does nothing without a project, for ListType.None, or when already connected;
				// otherwise fills the list in project order, the none entry first when wanted,
				// then each style that passes filterStyle appended at the end.
				if (mProject != null && mListType != ListType.None && !mIsConnected)
				{
					mIsConnected = true;
					CollectionChangedEventManager.AddListener(mProject.DocumentListStyles, this);
					if (mIncludeNone)
						mList.Insert(0, NoneWrapper);

					foreach (DocumentListStyle style in mProject.DocumentListStyles)
					{
						if (filterStyle(style))
							add(style, mList.Count);
					}

					// Raise events
					OnPropertyChanged("Count");
					OnPropertyChanged("Item[]");
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
				}
			}
			private void add(DocumentListStyle style, int index)
			{
				ListStyleWrapper item = new ListStyleWrapper();
				item.Style = style;
				item.Lock();
				mList.Insert(index, item);
			}

			private void handleListChanged(NotifyCollectionChangedEventArgs e)
			{
				// Removing
				if (e.Action == NotifyCollectionChangedAction.Remove ||
					e.Action == NotifyCollectionChangedAction.Replace)
				{
					// Only project items before OldStartingIndex are compared, so this finds where
					// the first removed style sat; matching removed styles are contiguous in
					// mList, so each one is removed at that same index.
					int indexInList = findIndexInList(e.OldStartingIndex);
					ListStyleWrapper[] removedItems = new ListStyleWrapper[e.OldItems.Count];
					int i = 0;
					foreach (DocumentListStyle style in e.OldItems)
					{
						if (filterStyle(style))
						{
							removedItems[i++] = mList[indexInList];
							mList.RemoveAt(indexInList);
						}
					}
					Array.Resize(ref removedItems, i);

					// Raise events
					if (i > 0)
					{
						OnPropertyChanged("Count");
						OnPropertyChanged("Item[]");
						OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItems, indexInList));
					}
				}

				// Adding
				if (e.Action == NotifyCollectionChangedAction.Add ||
					e.Action == NotifyCollectionChangedAction.Replace)
				{
					// For Replace this runs after the removal above, at the same position; the
					// i-th kept style goes to indexInList + i, keeping kept styles contiguous and
					// in project order.
					int indexInList = findIndexInList(e.NewStartingIndex);
					ListStyleWrapper[] addedItems = new ListStyleWrapper[e.NewItems.Count];
					int i = 0;
					foreach (DocumentListStyle style in e.NewItems)
					{
						if (filterStyle(style))
						{
							add(style, indexInList + i);
							addedItems[i] = mList[indexInList + i];
							i++;
						}
					}
					Array.Resize(ref addedItems, i);

					// Raise events
					if (i > 0)
					{
						OnPropertyChanged("Count");
						OnPropertyChanged("Item[]");
						OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedItems, indexInList));
					}
				}

				// Move
				if (e.Action == NotifyCollectionChangedAction.Move)
				{
					// Easiest thing to do is to just reset everything.
					empty(false);
					rebuild();
				}

				// Reset
				if (e.Action == NotifyCollectionChangedAction.Reset)
				{
					empty(false);
					rebuild();
				}
			}

			/// <summary>
			/// Walks the project styles before indexInProject and steps past each one that matches
			/// the next wrapper, which relies on mList holding wrappers in project order. Example:
			/// project [A bullet, B number, C bullet] in a bullet gallery with none gives mList
			/// [None, A, C]; for index 2 the walk starts at 1, A matches (2), B does not, so C's
			/// place is 2.
			/// </summary>
			private int findIndexInList(int indexInProject)
			{
				int indexInList;
				if (mIncludeNone)
					indexInList = 1;
				else
					indexInList = 0;
				for (int i = 0; i < indexInProject && indexInList < mList.Count; i++)
				{
					if (mProject.DocumentListStyles[i] == mList[indexInList].Style)
						indexInList++;
				}
				return indexInList;
			}

			/// <summary>
			/// Multilevel galleries take styles whose formatting is not a simple list; bullet and
			/// number galleries take simple lists whose level 0 type is Bullet or Number. Null
			/// styles, null formatting and ListType.None are rejected.
			/// </summary>
			private bool filterStyle(DocumentListStyle style)
			{
				if (style != null && style.Formatting != null)
				{
					if (mListType == ListType.Multilevel)
					{
						return !style.Formatting.IsSimpleList.Value;
					}
					else if (style.Formatting.IsSimpleList.Value)
					{
						if (mListType == ListType.Bullet)
							return style.Formatting.Level0.Type.Value == ListLevelType.BulletList;
						else if (mListType == ListType.Numbered)
							return style.Formatting.Level0.Type.Value == ListLevelType.NumberList;
					}
				}
				return false;
			}

			private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
			{
				if (CollectionChanged != null)
					CollectionChanged(this, e);
			}
			#endregion

			#region IList<ListStyleWrapper> Members

			public int IndexOf(ListStyleWrapper item)
			{
				return mList.IndexOf(item);
			}

			void IList<ListStyleWrapper>.Insert(int index, ListStyleWrapper item)
			{
				throw new NotSupportedException();
			}

			void IList<ListStyleWrapper>.RemoveAt(int index)
			{
				throw new NotSupportedException();
			}

			ListStyleWrapper IList<ListStyleWrapper>.this[int index]
			{
				get { return this[index]; }
				set { throw new NotSupportedException(); }
			}

			public ListStyleWrapper this[int index]
			{
				get { return mList[index]; }
			}

			#endregion

			#region ICollection<ListStyleWrapper> Members

			void ICollection<ListStyleWrapper>.Add(ListStyleWrapper item)
			{
				throw new NotSupportedException();
			}

			void ICollection<ListStyleWrapper>.Clear()
			{
				throw new NotSupportedException();
			}

			public bool Contains(ListStyleWrapper item)
			{
				return IndexOf(item) >= 0;
			}

			void ICollection<ListStyleWrapper>.CopyTo(ListStyleWrapper[] array, int arrayIndex)
			{
				mList.CopyTo(0, array, arrayIndex, Count);
			}

			public int Count
			{
				get { return mList.Count; }
			}

			public bool IsReadOnly
			{
				get { return true; }
			}

			bool ICollection<ListStyleWrapper>.Remove(ListStyleWrapper item)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region IEnumerable<ListStyleWrapper> Members

			public IEnumerator<ListStyleWrapper> GetEnumerator()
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

			#region IWeakEventListener Members

			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				// Only collection changes from DocumentListStyles are handled; any other manager
				// gets false, meaning the event was not handled here.
				if (managerType == typeof(CollectionChangedEventManager))
				{
					NotifyCollectionChangedEventArgs args = e as NotifyCollectionChangedEventArgs;
					// Event data of another type is treated as a Reset, which rebuilds the whole
					// list.
					if (args == null)
						args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
					handleListChanged(args);
					return true;
				}
				else
				{
					return false;
				}
			}

			#endregion
		}
		#endregion
	}
}
