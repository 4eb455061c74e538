/*
 * Shows a whole number (a long, or null for no value) as text in the given culture; reading back
 * parses the text in that culture, empty text giving null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class LongToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return String.Empty;
			}
			return System.Convert.ToInt64(value, culture).ToString(culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text = value as string;
			if (String.IsNullOrEmpty(text) || text.Trim().Length == 0)
			{
				return null;
			}
			long number;
			if (Int64.TryParse(text, NumberStyles.Integer | NumberStyles.AllowThousands, culture, out number))
			{
				return number;
			}
			return DependencyProperty.UnsetValue;
		}
	}
}
