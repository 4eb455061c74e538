/*
 * Shows the value of a yes/no custom property with the BooleanProperty_True and
 * BooleanProperty_False texts; no value shows as empty text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class BooleanPropertyToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is bool))
			{
				return String.Empty;
			}
			return (bool)value ? Resources.BooleanProperty_True : Resources.BooleanProperty_False;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text = value as string;
			if (String.Equals(text, Resources.BooleanProperty_True, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
			if (String.Equals(text, Resources.BooleanProperty_False, StringComparison.CurrentCultureIgnoreCase))
			{
				return false;
			}
			return null;
		}
	}
}
