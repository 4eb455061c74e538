/*
 * A grid cell whose text, image and drop-down arrow flag are fixed when it is created and are
 * returned unchanged by the overridden DataGridColumnInfo properties.
 */
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Represents a column with a text cell.
	/// </summary>
	internal class DataGridTextColumn: DataGridColumnInfo
	{
		private string mText;
		private ImageSource mImage;
		private bool mShowDropDownArrow;
		
		/// <summary>
		/// The values are only stored; nothing here checks them or raises change notifications.
		/// </summary>
		public DataGridTextColumn(DataGridItemInfo row, int index, string text, ImageSource image, bool showDropDownArrow) : base(row, index)
		{
			mText = text;
			mImage = image;
			mShowDropDownArrow = showDropDownArrow;
		}

		public override string Text
		{
			get { return mText; }
		}

		public override ImageSource Image
		{
			get { return mImage; }
		}

		public override bool ShowDropdownArrow
		{
			get { return mShowDropDownArrow; }
		}
	}
}
