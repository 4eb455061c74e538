/*
 * Yields the converter parameter when the bool is true and 0 when it is false. The result is
 * always a double because the conditional's type is double. The parameter must be a boxed double;
 * a string parameter leaves the target unchanged.
 */
using System;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class BooleanToDoubleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is bool && parameter is double)
			{
				return (bool)value ? (double)parameter : 0;
			}
			return Binding.DoNothing;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
