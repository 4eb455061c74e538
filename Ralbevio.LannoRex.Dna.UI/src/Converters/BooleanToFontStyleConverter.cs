/*
 * Italic for a true flag, normal style otherwise (including no value).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class BooleanToFontStyleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only a boxed true gives Italic; false, null or a value of another type gives Normal.
			return value is bool && (bool)value ? FontStyles.Italic : FontStyles.Normal;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Reading back, any style other than Normal, such as Italic or Oblique, counts as
			// true; a non-FontStyle value gives false.
			return value is FontStyle && (FontStyle)value != FontStyles.Normal;
		}
	}
}
