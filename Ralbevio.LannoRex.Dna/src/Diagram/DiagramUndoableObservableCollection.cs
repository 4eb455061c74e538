/*
 * Observable collection that relays model changes from its items. An item that is both
 * INotifyPropertyChanged and IChangeDataValue is subscribed when inserted or replaced and
 * unsubscribed when removed or cleared. Each ModelChangedEventArgs such an item raises is copied
 * with Data set to the item and raised again as ItemPropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using Northwoods.GoXam.Model;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	internal class DiagramUndoableObservableCollection<T> : ObservableCollection<T>, IDiagramUndoableObservableCollection
	{
		public DiagramUndoableObservableCollection()
		{	
		}

		/// <summary>
		/// Clearing is raised before anything is removed, so handlers still see the items. Each
		/// item is unhooked here because clearing does not go through RemoveItem.
		/// </summary>
		protected override void ClearItems()
		{
			OnClearing(EventArgs.Empty);

			foreach (T item in this)
				unhookItem(item);

			base.ClearItems();
		}

		public event EventHandler Clearing;
		public event PropertyChangedEventHandler ItemPropertyChanged;

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			hookItem(item);
		}

		protected override void RemoveItem(int index)
		{
			// An out-of-range index skips unhooking and is left for the base call to reject.
			if (index >= 0 && index < Count)
				unhookItem(this[index]);

			base.RemoveItem(index);
		}

		protected override void SetItem(int index, T item)
		{
			if (index >= 0 && index < Count)
				unhookItem(this[index]);

			base.SetItem(index, item);
			hookItem(this[index]);
		}

		private void hookItem(T item)
		{
			var notifier = item as INotifyPropertyChanged;
			if ((notifier != null) && (notifier is IChangeDataValue))
				notifier.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
		}

		private void unhookItem(T item)
		{
			var notifier = item as INotifyPropertyChanged;
			if ((notifier != null) && (notifier is IChangeDataValue))
				notifier.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);
		}

		void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var changed = e as ModelChangedEventArgs;
			// Plain PropertyChangedEventArgs carry no old and new values and are dropped.
			if ((sender is T) && (changed != null))
				OnItemPropertyChanged(new ModelChangedEventArgs(changed) { Data = sender});
		}

		protected virtual void OnClearing(EventArgs e)
		{
			if (Clearing != null)
				Clearing(this, e);
		}

		protected virtual void OnItemPropertyChanged(ModelChangedEventArgs e)
		{
			if (ItemPropertyChanged != null)
				ItemPropertyChanged(this, e);
		}
	}
}
