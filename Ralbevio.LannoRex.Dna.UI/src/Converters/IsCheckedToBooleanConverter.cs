/*
 * Turns a check box's nullable IsChecked into a plain bool (an undetermined state counts as
 * unchecked), and a bool back into IsChecked.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class IsCheckedToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool? isChecked = value as bool?;
			return isChecked ?? false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (bool?)(value as bool? ?? false);
		}
	}
}
