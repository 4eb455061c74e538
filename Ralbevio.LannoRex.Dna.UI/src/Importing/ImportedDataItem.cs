/*
 * Wraps one imported row so a data-bound grid can treat each column as its own property. The row
 * keeps a private copy of its strings. Its property descriptors come from the owning
 * ImportedDataManager, one per column name, while all other type metadata is borrowed from the
 * NotifyPropertyChanged type. Editing a cell raises change notices for both the indexer and the
 * column property, and Reset pulls the originally imported value back from the manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralbevio.LannoRex.Dna.UI.Importing {
	internal class ImportedDataItem : NotifyPropertyChanged, ICustomTypeDescriptor {
		/// <summary>
		/// Shared by every row and used for all non-property metadata, so only the property list
		/// depends on the column layout.
		/// </summary>
		private static ICustomTypeDescriptor mTypeDescriptor = TypeDescriptor.GetProvider(typeof(NotifyPropertyChanged)).GetTypeDescriptor(typeof(NotifyPropertyChanged));
		private ImportedDataManager mManager;
		private string[] mData;

		public ImportedDataItem(ImportedDataManager manager, string[] data) {
			mManager = manager;
			// Copying keeps grid edits out of the array passed in, which for normal rows is the
			// manager's stored imported data that Reset reads back.
			mData = (string[])data.Clone();
		}

		internal int Columns { get { return mData.Length; } }

		public string this[int index] {
			get { return mData[index]; }
			set {
				// Notices fire only on a real change: "Item[]" serves indexer bindings and the
				// column name serves descriptor bindings such as C2.
				if (value != mData[index]) {
					mData[index] = value;
					OnPropertyChanged("Item[]");
					OnPropertyChanged(ImportedDataManager.GetColumnPropertyName(index));
				}
			}
		}

		internal void Reset(int index) {
			this[index] = mManager.GetDefaultData(this, index);
		}

		#region ICustomTypeDescriptor Members

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
			var columns = mManager.ItemProperties;
			var filtered = getFilteredProperties(columns, attributes);
			if (filtered != null) {
				return new PropertyDescriptorCollection(filtered.ToArray());
			}

			return new PropertyDescriptorCollection(columns.ToArray());
		}

		/// <summary>
		/// Copies lazily: the original list is returned unless some property fails, and the earlier
		/// passing ones are copied only at the first failure. For C0, C1 and C2 with only C1
		/// failing, the copy starts at i = 1 as [C0], and C2 is then appended.
		/// </summary>
		private static IList<PropertyDescriptor> getFilteredProperties(IList<PropertyDescriptor> allProperties, Attribute[] attributes) {
			var filteredProperties = (List<PropertyDescriptor>)null;
			var copied = false;
			for (int i = 0, c = allProperties.Count; i < c; i++) {
				if (attributes != null && attributes.Length > 0 && !hasAllAttributes(allProperties[i].Attributes, attributes)) {
					if (!copied) {
						filteredProperties = new List<PropertyDescriptor>();
						for (int j = 0; j < i; j++) {
							filteredProperties.Add(allProperties[j]);
						}

						copied = true;
					}
				}
				else if (copied) {
					filteredProperties.Add(allProperties[i]);
				}
			}

			return filteredProperties ?? allProperties;
		}

		/// <summary>
		/// A needed attribute that the property lacks still matches when it is the default value of
		/// its attribute type.
		/// </summary>
		private static bool hasAllAttributes(AttributeCollection currentAttributes, Attribute[] neededAttributes) {
			for (int i = 0; i < neededAttributes.Length; i++) {
				var att = currentAttributes[neededAttributes[i].GetType()];
				if (att == null) {
					if (!neededAttributes[i].IsDefaultAttribute()) {
						return false;
					}
				}
				else if (!neededAttributes[i].Match(att)) {
					return false;
				}
			}

			return true;
		}

		public PropertyDescriptorCollection GetProperties() {
			return new PropertyDescriptorCollection(mManager.ItemProperties.ToArray());
		}

		public AttributeCollection GetAttributes() {
			return mTypeDescriptor.GetAttributes();
		}

		public string GetClassName() {
			return mTypeDescriptor.GetClassName();
		}

		public string GetComponentName() {
			return mTypeDescriptor.GetComponentName();
		}

		public TypeConverter GetConverter() {
			return mTypeDescriptor.GetConverter();
		}

		public EventDescriptor GetDefaultEvent() {
			return mTypeDescriptor.GetDefaultEvent();
		}

		public PropertyDescriptor GetDefaultProperty() {
			return mTypeDescriptor.GetDefaultProperty();
		}

		public object GetEditor(Type editorBaseType) {
			return mTypeDescriptor.GetEditor(editorBaseType);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes) {
			return mTypeDescriptor.GetEvents(attributes);
		}

		public EventDescriptorCollection GetEvents() {
			return mTypeDescriptor.GetEvents();
		}

		/// <summary>
		/// Always the row itself, because the column values live in this object.
		/// </summary>
		public object GetPropertyOwner(PropertyDescriptor pd) {
			return this;
		}

		#endregion
	}
}
