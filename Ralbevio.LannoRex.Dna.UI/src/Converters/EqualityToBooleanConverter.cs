/*
 * True when the bound value equals the converter parameter (for example a snap mode being Grid).
 * Reading back gives the parameter for true and leaves the source alone for false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class EqualityToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Equals(value, parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is bool && (bool)value ? parameter : Binding.DoNothing;
		}
	}
}
