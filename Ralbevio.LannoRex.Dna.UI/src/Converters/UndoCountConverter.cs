/*
 * Turns the index of the hovered action in an undo or redo list into the caption below the list,
 * such as "Undo 3 Actions": CountFormat takes the number of actions, which is the index plus one.
 * With nothing hovered the caption is empty.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class UndoCountConverter : IValueConverter
	{
		private string mCountFormat = "{0}";

		public string CountFormat
		{
			get { return mCountFormat; }
			set { mCountFormat = value; }
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is int) || (int)value < 0)
			{
				return String.Empty;
			}
			return String.Format(culture, mCountFormat ?? "{0}", (int)value + 1);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
