/*
 * The value mappings an ImportColumn owns. Each mapping added is checked against the column's
 * type (a null value takes the column's fallback), and while it is in the collection its
 * MappedValueChanging event is relayed through the weak event manager so the column can refuse a
 * value its type can't hold.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	public sealed partial class ImportColumn
	{
		private ValueMappingCollection mValueMappings;

		private sealed class ValueMappingCollection : ObservableCollection<ValueMapping>, IWeakEventListener
		{
			private readonly ImportColumn mOwner;

			public ValueMappingCollection(ImportColumn owner)
			{
				mOwner = owner;
			}

			protected override void InsertItem(int index, ValueMapping item)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}
				mOwner.handleNewMapping(item);
				base.InsertItem(index, item);
				MappedValueChangingEventManager.AddListener(item, this);
			}

			protected override void SetItem(int index, ValueMapping item)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}
				mOwner.handleNewMapping(item);
				MappedValueChangingEventManager.RemoveListener(this[index], this);
				base.SetItem(index, item);
				MappedValueChangingEventManager.AddListener(item, this);
			}

			protected override void RemoveItem(int index)
			{
				MappedValueChangingEventManager.RemoveListener(this[index], this);
				base.RemoveItem(index);
			}

			protected override void ClearItems()
			{
				foreach (ValueMapping mapping in this)
				{
					MappedValueChangingEventManager.RemoveListener(mapping, this);
				}
				base.ClearItems();
			}

			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType != typeof(MappedValueChangingEventManager))
				{
					return false;
				}
				mOwner.handleMappingChanging(((MappedValueChangingEventArgs)e).NewValue);
				return true;
			}
		}
	}
}
