/*
 * Stand-in for the Xceed DataGridCollectionView: a collection view over any list of items that
 * sorts, groups and filters them. It mirrors its source (following the source's change
 * notifications), takes its item properties from the source (ITypedList) or the item type, and
 * keeps one auto-filter value list per item property: an item passes when its value is among the
 * chosen values of every filtered property (AutoFilterMode.And) or of any of them (Or).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
	/// <summary>How the auto-filters of several properties combine.</summary>
	public enum AutoFilterMode
	{
		And,
		Or
	}

	/// <summary>Which items the distinct values of a property are taken from.</summary>
	public enum DistinctValuesConstraint
	{
		All,
		Filtered
	}

	/// <summary>A property of the items of a DataGridCollectionView.</summary>
	public class DataGridItemPropertyBase
	{
		private readonly DataGridCollectionView mView;

		internal DataGridItemPropertyBase(DataGridCollectionView view, PropertyDescriptor descriptor)
		{
			mView = view;
			Descriptor = descriptor;
		}

		internal PropertyDescriptor Descriptor { get; private set; }

		public string Name
		{
			get { return Descriptor.Name; }
		}

		/// <summary>Whether the distinct values of the property are offered for filtering.</summary>
		public bool CalculateDistinctValues { get; set; }

		/// <summary>The distinct values of the property, in the items the view's constraint names.</summary>
		public IList<object> DistinctValues
		{
			get { return mView.GetDistinctValues(this); }
		}

		internal object GetValue(object item)
		{
			return item != null ? Descriptor.GetValue(item) : null;
		}
	}

	/// <summary>The item properties of a DataGridCollectionView, found by name.</summary>
	public class DataGridItemPropertyCollection : ReadOnlyCollection<DataGridItemPropertyBase>
	{
		internal DataGridItemPropertyCollection(IList<DataGridItemPropertyBase> list)
			: base(list)
		{
		}

		/// <summary>The property with the name, or null.</summary>
		public DataGridItemPropertyBase this[string name]
		{
			get { return this.FirstOrDefault(p => p.Name == name); }
		}
	}

	/// <summary>A sorted, grouped and filtered view of a list of items.</summary>
	public class DataGridCollectionView : ListCollectionView, IList
	{
		private readonly object mSource;
		private readonly ObservableCollection<object> mMirror;
		private readonly DataGridItemPropertyCollection mItemProperties;
		private readonly Dictionary<string, IList> mAutoFilterValues = new Dictionary<string, IList>();
		private AutoFilterMode mAutoFilterMode = AutoFilterMode.And;

		public DataGridCollectionView(object source)
			: this(source, new ObservableCollection<object>())
		{
		}

		private DataGridCollectionView(object source, ObservableCollection<object> mirror)
			: base(mirror)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			mSource = source;
			mMirror = mirror;
			foreach (object item in (IEnumerable)source)
				mMirror.Add(item);
			INotifyCollectionChanged notify = source as INotifyCollectionChanged;
			if (notify != null)
				CollectionChangedEventManager.AddListener(notify, new SourceListener(this));

			List<DataGridItemPropertyBase> properties = new List<DataGridItemPropertyBase>();
			foreach (PropertyDescriptor descriptor in findProperties(source))
			{
				properties.Add(new DataGridItemPropertyBase(this, descriptor));
				ObservableCollection<object> values = new ObservableCollection<object>();
				values.CollectionChanged += autoFilterValues_CollectionChanged;
				mAutoFilterValues[descriptor.Name] = values;
			}
			mItemProperties = new DataGridItemPropertyCollection(properties);
			Filter = passesAutoFilters;
		}


		public DataGridItemPropertyCollection ItemProperties
		{
			get { return mItemProperties; }
		}

		/// <summary>For each item property, the values an item may have to pass; empty lists don't filter.</summary>
		public IDictionary<string, IList> AutoFilterValues
		{
			get { return mAutoFilterValues; }
		}

		public AutoFilterMode AutoFilterMode
		{
			get { return mAutoFilterMode; }
			set
			{
				if (mAutoFilterMode != value)
				{
					mAutoFilterMode = value;
					Refresh();
				}
			}
		}

		public DistinctValuesConstraint DistinctValuesConstraint { get; set; }

		internal IList<object> GetDistinctValues(DataGridItemPropertyBase property)
		{
			IEnumerable<object> items = DistinctValuesConstraint == DistinctValuesConstraint.Filtered ? this.Cast<object>() : mMirror;
			List<object> values = new List<object>();
			foreach (object item in items)
			{
				object value = property.GetValue(item);
				if (!values.Contains(value))
					values.Add(value);
			}
			values.Sort((a, b) => a == null ? (b == null ? 0 : -1) : b == null ? 1
				: System.Collections.Comparer.Default.Compare(a is IComparable && a.GetType() == b.GetType() ? a : Convert.ToString(a), a is IComparable && a.GetType() == b.GetType() ? b : Convert.ToString(b)));
			return values;
		}

		private bool passesAutoFilters(object item)
		{
			bool anyFilter = false;
			foreach (DataGridItemPropertyBase property in mItemProperties)
			{
				IList values = mAutoFilterValues[property.Name];
				if (values.Count == 0)
					continue;
				anyFilter = true;
				bool passes = values.Contains(property.GetValue(item));
				if (mAutoFilterMode == AutoFilterMode.And && !passes)
					return false;
				if (mAutoFilterMode == AutoFilterMode.Or && passes)
					return true;
			}
			return !anyFilter || mAutoFilterMode == AutoFilterMode.And;
		}

		#region IList (the items in view order; read-only)

		object IList.this[int index]
		{
			get { return GetItemAt(index); }
			set { throw new NotSupportedException(); }
		}

		bool IList.IsReadOnly
		{
			get { return true; }
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		int IList.Add(object value)
		{
			throw new NotSupportedException();
		}

		void IList.Clear()
		{
			throw new NotSupportedException();
		}

		void IList.Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		void IList.Remove(object value)
		{
			throw new NotSupportedException();
		}

		void IList.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		void ICollection.CopyTo(Array array, int index)
		{
			foreach (object item in this)
				array.SetValue(item, index++);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this; }
		}

		#endregion

		private void autoFilterValues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Refresh();
		}

		private static IEnumerable<PropertyDescriptor> findProperties(object source)
		{
			ITypedList typed = source as ITypedList;
			if (typed != null)
				return typed.GetItemProperties(null).Cast<PropertyDescriptor>();
			Type itemType = null;
			foreach (Type type in source.GetType().GetInterfaces())
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
					itemType = type.GetGenericArguments()[0];
			}
			if (itemType == null || itemType == typeof(object))
			{
				object first = ((IEnumerable)source).Cast<object>().FirstOrDefault();
				if (first != null)
					return TypeDescriptor.GetProperties(first).Cast<PropertyDescriptor>();
				return Enumerable.Empty<PropertyDescriptor>();
			}
			return TypeDescriptor.GetProperties(itemType).Cast<PropertyDescriptor>();
		}

		/// <summary>Replays a change of the source on the mirrored list.</summary>
		private void onSourceChanged(NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewStartingIndex >= 0 && e.NewStartingIndex <= mMirror.Count)
					{
						for (int i = 0; i < e.NewItems.Count; i++)
							mMirror.Insert(e.NewStartingIndex + i, e.NewItems[i]);
						return;
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					if (e.OldStartingIndex >= 0 && e.OldStartingIndex + e.OldItems.Count <= mMirror.Count)
					{
						for (int i = 0; i < e.OldItems.Count; i++)
							mMirror.RemoveAt(e.OldStartingIndex);
						return;
					}
					if (e.OldItems != null)
					{
						foreach (object item in e.OldItems)
							mMirror.Remove(item);
						return;
					}
					break;
				case NotifyCollectionChangedAction.Replace:
					if (e.NewStartingIndex >= 0 && e.NewStartingIndex + e.NewItems.Count <= mMirror.Count)
					{
						for (int i = 0; i < e.NewItems.Count; i++)
							mMirror[e.NewStartingIndex + i] = e.NewItems[i];
						return;
					}
					break;
			}
			mMirror.Clear();
			foreach (object item in (IEnumerable)mSource)
				mMirror.Add(item);
		}

		private class SourceListener : System.Windows.IWeakEventListener
		{
			private readonly WeakReference mView;

			public SourceListener(DataGridCollectionView view)
			{
				mView = new WeakReference(view);
				view.mListener = this;
			}

			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				DataGridCollectionView view = mView.Target as DataGridCollectionView;
				if (view != null)
					view.onSourceChanged((NotifyCollectionChangedEventArgs)e);
				return true;
			}
		}

		/// <summary>Keeps the weak listener alive as long as the view.</summary>
		private SourceListener mListener;
	}
}
