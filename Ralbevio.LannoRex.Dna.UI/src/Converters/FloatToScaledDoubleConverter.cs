/*
 * Shows a float style value divided by the converter parameter: with 1 or -1 it shows an indent in
 * its own units with a chosen sign (so a hanging indent of -288 shows as 288), with a nominal size
 * such as 15 it gives a font size as a ratio to that size, as a decimal for a decimal target and as
 * text for a text target (20 shows twips as points). No value leaves the target unset; reading
 * back multiplies by the parameter again.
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
			double result = System.Convert.ToDouble(value, CultureInfo.InvariantCulture) / getScale(parameter);
			// A text box's Text takes no number.
			if (targetType == typeof(string))
			{
				return result.ToString(CultureInfo.InvariantCulture);
			}
			// An up-down's CurrentValue is a decimal property and takes no double.
			return targetType == typeof(decimal) ? (object)System.Convert.ToDecimal(result) : result;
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
