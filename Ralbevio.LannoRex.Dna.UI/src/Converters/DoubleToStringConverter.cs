/*
 * Shows a number (a double, or null for no value) as text in the given culture, formatted with the
 * converter parameter when it is a composite format string such as "{0:N2}"; reading back parses the text in that culture,
 * empty text giving null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class DoubleToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return String.Empty;
			}
			double number = System.Convert.ToDouble(value, culture);
			// Only a composite format such as "{0:N2}" is applied; a plain label passes no format.
			string format = parameter as string;
			return (format == null || !format.Contains("{0")) ? number.ToString(culture) : String.Format(culture, format, number);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text = value as string;
			if (String.IsNullOrEmpty(text) || text.Trim().Length == 0)
			{
				return null;
			}
			double number;
			if (Double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, culture, out number))
			{
				return number;
			}
			return DependencyProperty.UnsetValue;
		}
	}
}
