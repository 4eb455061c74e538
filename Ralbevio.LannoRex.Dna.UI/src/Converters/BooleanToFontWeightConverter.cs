/*
 * Bold for a true flag, normal weight otherwise (including no value).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class BooleanToFontWeightConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only a boxed true gives Bold; false, null or a value of another type gives Normal.
			return value is bool && (bool)value ? FontWeights.Bold : FontWeights.Normal;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// OpenType weights are compared, so Bold (700) and anything heavier read back as true,
			// while SemiBold (600) and lighter read back as false.
			return value is FontWeight && ((FontWeight)value).ToOpenTypeWeight() >= FontWeights.Bold.ToOpenTypeWeight();
		}
	}
}
