/*
 * Shows a float style value divided by the converter parameter: with 1 or -1 it shows an indent in
 * its own units with a chosen sign (so a hanging indent of -288 shows as 288), with a nominal size
 * such as 15 it gives a font size as a ratio to that size. No value leaves the target unset;
 * reading back multiplies by the parameter again.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class FloatToScaledDoubleConverter : IValueConverter
	{
		private static double getScale(object parameter)
		{
			double scale = parameter == null ? 1.0 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
			return scale == 0 ? 1.0 : scale;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return DependencyProperty.UnsetValue;
			}
			return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) / getScale(parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return null;
			}
			return (float)(System.Convert.ToDouble(value, CultureInfo.InvariantCulture) * getScale(parameter));
		}
	}
}
