/*
 * Shows a decimal (such as an import column filter value) as text in the user's current culture,
 * the culture in which the filter parses the cells; reading back parses the text the same way, and
 * text that is no number leaves the value as it was.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class DecimalToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return System.Convert.ToString(value, CultureInfo.CurrentCulture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			decimal number;
			if (Decimal.TryParse(value as string, NumberStyles.Number, CultureInfo.CurrentCulture, out number))
			{
				return number;
			}
			return DependencyProperty.UnsetValue;
		}
	}
}
