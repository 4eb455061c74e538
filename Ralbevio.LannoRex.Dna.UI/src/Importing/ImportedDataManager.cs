/*
 * Turns raw imported rows and header names into a grid model of equal-width rows and named
 * columns. ResetData pads every row to the widest row or header count, keeps a copy as the
 * imported defaults, rebuilds Items on the application dispatcher and refills ColumnNames. Each
 * column-name change drops the cached property descriptors, so ItemProperties builds one
 * descriptor per name on its next read. Rows use these descriptors as their bindable columns and
 * call back here for defaults when reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Importing {
	internal partial class ImportedDataManager {
		private IList<PropertyDescriptor> mItemProperties;
		private string[][] mDefaultData;
		/// <summary>
		/// An empty row of full width that is not added to Items.
		/// </summary>
		private ImportedDataItem mDummyItem;
		private ObservableCollection<ImportedDataItem> mItems;
		private ObservableCollection<string> mColumnNames;

		public ImportedDataManager() {
			mItems = new ObservableCollection<ImportedDataItem>();
			mColumnNames = new ObservableCollection<string>();
			mColumnNames.CollectionChanged += mColumnNames_CollectionChanged;
			mDefaultData = new string[0][];
			mDummyItem = new ImportedDataItem(this, new string[0]);
		}

		internal ImportedDataItem DummyItem { get { return mDummyItem; } }
		internal ObservableCollection<ImportedDataItem> Items { get { return mItems; } }
		internal ObservableCollection<string> ColumnNames { get { return mColumnNames; } }

		/// <summary>
		/// Built on first read and cached until the column names change.
		/// </summary>
		internal IList<PropertyDescriptor> ItemProperties {
			get {
				if (mItemProperties == null) {
					buildItemProperties();
				}
				return mItemProperties;
			}
		}

		internal void ResetData(string[] columnNames, string[][] rawData) {
			if (rawData == null) { rawData = new string[0][]; }
			if (columnNames == null) { columnNames = new string[0]; }

			// The width is the longest row, widened to the header count, and a shorter header list
			// is padded with null names. With rows of 2 and 3 cells and one name, the width is 3
			// and the names become [name, null, null].
			var columnCount = 0;
			for (int i = 0; i < rawData.Length; i++) {
				if (rawData[i].Length > columnCount) {
					columnCount = rawData[i].Length;
				}
			}

			if (columnNames == null) {
				columnNames = new string[columnCount];
			}
			else if (columnNames.Length > columnCount) {
				columnCount = columnNames.Length;
			}
			else if (columnNames.Length < columnCount) {
				Array.Resize(ref columnNames, columnCount);
			}

			mDefaultData = new string[rawData.Length][];
			for (int i = 0; i < rawData.Length; i++) {
				// Each row is cloned and padded so that every item has columnCount cells; the
				// padding cells are null.
				var sourceData = (string[])rawData[i].Clone();
				if (sourceData.Length < columnCount) {
					Array.Resize(ref sourceData, columnCount);
				}

				mDefaultData[i] = sourceData;
			}

			mDummyItem = new ImportedDataItem(this, new string[columnCount]);

			// Invoke blocks until the dispatcher thread has replaced the rows, so the collection
			// bound to the grid changes on the UI thread.
			Application.Current.Dispatcher.Invoke(new Action(() => {
				mItems.Clear();
				for (int i = 0; i < mDefaultData.Length; i++) {
					mItems.Add(new ImportedDataItem(this, mDefaultData[i]));
				}
			}));

			mColumnNames.Clear();
			for (int i = 0; i < columnNames.Length; i++) {
				// Blank or whitespace-only names get a default from the resource format with a
				// 1-based number, so column 0 gets number 1.
				var columnName = (columnNames[i] ?? string.Empty).Trim();
				if (string.IsNullOrEmpty(columnName)) {
					columnName = getDefaultColumnName(i);
				}

				mColumnNames.Add(columnName);
			}
		}

		private void mColumnNames_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
			mItemProperties = null;
		}

		#region Utility Methods

		internal static string GetColumnPropertyName(int index) {
			return "C" + index.ToString(CultureInfo.InvariantCulture);
		}

		private static string getDefaultColumnName(int i) {
			return string.Format(CultureInfo.CurrentCulture, Resources.Import_DefaultColumnNameFormat, i + 1);
		}

		internal string GetDefaultData(ImportedDataItem item, int columnIndex) {
			// The item's position in Items picks its row of imported values, so Items must keep
			// the order that ResetData gave it.
			return mDefaultData[mItems.IndexOf(item)][columnIndex];
		}

		private void buildItemProperties() {
			var properties = new PropertyDescriptor[mColumnNames.Count];
			for (int i = 0; i < properties.Length; i++) {
				properties[i] = new ColumnPropertyDescriptor(i);
			}

			mItemProperties = new ReadOnlyCollection<PropertyDescriptor>(properties);
		}

		#endregion

		#region Private Helper Class

		private class ColumnPropertyDescriptor : PropertyDescriptor {
			private int mIndex;

			public ColumnPropertyDescriptor(int index)
				: base(GetColumnPropertyName(index), null) {
				mIndex = index;
			}

			public override bool CanResetValue(object component) {
				return true;
			}

			public override Type ComponentType {
				get { return typeof(ImportedDataItem); }
			}

			public override object GetValue(object component) {
				var item = component as ImportedDataItem;
				return item == null ? null : item[mIndex];
			}

			public override bool IsReadOnly {
				get { return false; }
			}

			public override Type PropertyType {
				get { return typeof(object); }
			}

			public override void ResetValue(object component) {
				var item = component as ImportedDataItem;
				if (item != null) {
					item.Reset(mIndex);
				}
			}

			/// <summary>
			/// Values that are not strings are stored as null.
			/// </summary>
			public override void SetValue(object component, object value) {
				var item = component as ImportedDataItem;
				if (item != null) {
					item[mIndex] = value as string;
				}
			}

			public override bool ShouldSerializeValue(object component) {
				return false;
			}
		}

		#endregion
	}
}
