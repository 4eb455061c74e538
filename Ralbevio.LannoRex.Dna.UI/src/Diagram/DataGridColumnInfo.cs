/*
 * Holds the display state of one cell of a data-grid row: its column index, what it shows (text,
 * image, drop-down arrow; supplied by the subclass) and whether it needs a left gridline, worked
 * out from the owning control's settings. The row passes the control's property changes on
 * through HandlePropertyChanged.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Represents a cell in a row of a diagram grid.
	/// </summary>
	internal abstract class DataGridColumnInfo : NotifyPropertyChanged
	{
		private DataGridItemInfo mRow;
		private int mIndex;

		protected DataGridColumnInfo(DataGridItemInfo row, int index)
		{
			mRow = row;
			mIndex = index;
		}

		/// <summary>
		/// Gets the row this cell belongs to.
		/// </summary>
		public DataGridItemInfo Row
		{
			get { return mRow; }
		}

		/// <summary>
		/// Gets the index of this cell's column.
		/// </summary>
		public int Index
		{
			get { return mIndex; }
		}

		public virtual string Text
		{
			get { return null; }
		}

		public virtual ImageSource Image
		{
			get { return null; }
		}

		public virtual bool ShowDropdownArrow
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the cell needs a gridline on its left.
		/// </summary>
		public bool NeedsLeftGridline
		{
			get { return mRow.Info.Control.ShowVerticalGridLines && mIndex > 0; }
		}

		internal virtual void HandlePropertyChanged(PropertyChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "ShowVerticalGridLines")
			{
				OnPropertyChanged("NeedsLeftGridline");
			}
		}
	}
}
