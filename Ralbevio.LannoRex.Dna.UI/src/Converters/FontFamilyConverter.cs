/*
 * Turns a font name into a FontFamily; with no name it uses the font named by the converter
 * parameter (for example "Times New Roman"), and with neither it leaves the property unset.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class FontFamilyConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is FontFamily)
			{
				return value;
			}
			string name = value as string;
			if (String.IsNullOrEmpty(name))
			{
				name = parameter as string;
			}
			return String.IsNullOrEmpty(name) ? DependencyProperty.UnsetValue : new FontFamily(name);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			FontFamily family = value as FontFamily;
			return family == null ? null : family.Source;
		}
	}
}
