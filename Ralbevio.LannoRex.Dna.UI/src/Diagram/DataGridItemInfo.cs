/*
 * Holds the display state of one data-grid row: its index, its cells, and whether it is the
 * header, selected, alternately coloured or needs a top gridline, all worked out from the owning
 * control's settings. HandlePropertyChanged takes the control's property changes, recomputes
 * selection and raises the notifications for the derived properties. It then passes every change
 * on to the row's cells, so Init must supply the cells first. PerformClick toggles the control's
 * selected index inside a diagram transaction.
 */
using System.ComponentModel;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Represents a row in a diagram grid.
	/// </summary>
	internal class DataGridItemInfo: NotifyPropertyChanged, IClickableUIElement
	{	// Don't forget about DiagramGridRow!
		private DataGridInfo mInfo;
		private int mIndex;
		private bool mIsSelected;
		private DataGridColumnInfo[] mColumns;

		public DataGridItemInfo(DataGridInfo info, int index)
		{
			mInfo = info;
			mIndex = index;
			// Row 0 is the header when headers are shown, so it never counts as selected; with
			// headers shown and SelectedItemIndex 0, no row is selected.
			mIsSelected = ((mInfo.Control.SelectedItemIndex == mIndex) && ((mIndex > 0) || (!mInfo.Control.ShowColumnHeaders)));
		}

		internal void Init(DataGridColumnInfo[] columns)
		{
			mColumns = columns;
		}

		/// <summary>
		/// Gets the index of this row.
		/// </summary>
		public int Index
		{
			get { return mIndex; }
		}

		/// <summary>
		/// Gets the info this row belongs to.
		/// </summary>
		public DataGridInfo Info
		{
			get { return mInfo; }
		}

		/// <summary>
		/// Gets a value indicating whether this item is the column header.
		/// </summary>
		public bool IsColumnHeader
		{
			get { return (mInfo.Control.ShowColumnHeaders) && (mIndex == 0); }
		}
		
		/// <summary>
		/// Gets a value indicating whether the item needs a top gridline.
		/// </summary>
		public bool NeedsTopGridline
		{
			get { return (mInfo.Control.ShowHorizontalGridLines) && (mIndex > 0); }
		}

		/// <summary>
		/// Gets a value indicating whether this item should be rendered with a different color when <see cref="Ralbevio.LannoRex.Dna.Diagram.DataGrid.AlternateRowColors"/> is enabled.
		/// </summary>
		public bool IsAlternateColor
		{
			// Either way the parity check picks the second, fourth and later data rows. With
			// headers, data starts at index 1, so indices 2 and 4 alternate; without headers, data
			// starts at 0, so indices 1 and 3 do.
			get { return (mInfo.Control.AlternateRowColors) && (!IsColumnHeader) && (mIndex % 2 == (mInfo.Control.ShowColumnHeaders ? 0 : 1)); }
		}

		/// <summary>
		/// Gets a value indicating whether this item is selected.
		/// </summary>
		public bool IsSelected
		{
			get { return mIsSelected; }
		}

		/// <summary>
		/// Gets the columns in this item.
		/// </summary>
		public DataGridColumnInfo[] Columns
		{
			get { return mColumns; }
		}

		/// <summary>
		/// Performs a command that results from selecting this item.
		/// </summary>
		public void PerformClick()
		{
			using (var transaction = mInfo.Diagram.CreateTransaction(Resources.Diagram_SetSelectedGridRow))
			{
				// Clicking the row that is already selected clears the selection with -1; the
				// change is made inside a transaction named by a resource string and then
				// committed.
				if (mInfo.Control.SelectedItemIndex == mIndex)
				{
					mInfo.Control.SelectedItemIndex = -1;
				}
				else
				{
					mInfo.Control.SelectedItemIndex = mIndex;
				}
				transaction.Commit();
			}
		}
		
		/// <summary>
		/// Sets the flag without checking the control or raising a notification; the next selection
		/// or header change recomputes it.
		/// </summary>
		internal void ForceSelected()
		{
			mIsSelected = true;
		}
		
		internal void HandlePropertyChanged(PropertyChangedEventArgs e)
		{
			// A null or empty property name means every property may have changed, so each branch
			// below also runs for it.
			if ((string.IsNullOrEmpty(e.PropertyName)) || (e.PropertyName == "SelectedItemIndex") || (e.PropertyName == "ShowColumnHeaders"))
			{
				bool oldIsSelected = mIsSelected;
				mIsSelected = ((mInfo.Control.SelectedItemIndex == mIndex) && ((mIndex > 0) || (!mInfo.Control.ShowColumnHeaders)));
				if (oldIsSelected != mIsSelected)
					OnPropertyChanged("IsSelected");
			}
			if ((string.IsNullOrEmpty(e.PropertyName)) || (e.PropertyName == "AlternateRowColors"))
			{
				OnPropertyChanged("IsAlternateColor");
			}
			if ((string.IsNullOrEmpty(e.PropertyName)) || (e.PropertyName == "ShowColumnHeaders"))
			{
				OnPropertyChanged("IsAlternateColor");
				OnPropertyChanged("IsColumnHeader");
			}
			if ((string.IsNullOrEmpty(e.PropertyName)) || (e.PropertyName == "ShowHorizontalGridLines"))
			{
				OnPropertyChanged("NeedsTopGridline");
			}

			// Every change is passed on to the cells, so mColumns must already have been set by
			// Init.
			for (int i = 0; i < mColumns.Length; i++)
			{
				mColumns[i].HandlePropertyChanged(e);
			}
		}
	}
}
