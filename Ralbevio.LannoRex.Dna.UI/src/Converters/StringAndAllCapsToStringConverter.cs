/*
 * Takes the preview text and the style's all-caps flag (a nullable bool) and gives the text in
 * upper case when the flag is true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class StringAndAllCapsToStringConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			string text = values.Length > 0 ? values[0] as string : null;
			if (text == null)
			{
				return String.Empty;
			}
			bool allCaps = values.Length > 1 && values[1] is bool && (bool)values[1];
			return allCaps ? text.ToUpper(culture ?? CultureInfo.CurrentCulture) : text;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
