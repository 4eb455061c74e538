/*
 * Bold for the date/time format that is the editor's stored default, normal weight for any other.
 * The setting is read on every conversion, so updating the binding target after the default has
 * changed moves the bold mark to the new default.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class DefaultDateTimeFormatToFontWeightConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Equals(value, Properties.Settings.Default.DocumentEditor_DefaultDateTimeFormat) ? FontWeights.Bold : FontWeights.Normal;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
