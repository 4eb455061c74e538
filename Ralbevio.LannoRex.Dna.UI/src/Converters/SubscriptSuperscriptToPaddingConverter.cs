/*
 * Shifts subscript and superscript preview text: the values are the subscript and superscript
 * flags, the style's size as a ratio to the nominal size, and the surrounding font size. The shift
 * is a third of the full-size text height; superscript text gets it as bottom padding (raised),
 * subscript text as top padding (lowered).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class SubscriptSuperscriptToPaddingConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null || values.Length < 4 || !(values[3] is double))
			{
				return Binding.DoNothing;
			}
			double ratio = values[2] is double ? (double)values[2] : 1.0;
			double shift = (double)values[3] * ratio / 3.0;
			if (FontSizeSubscriptSuperscriptToSizeConverter.IsSet(values[1]))
			{
				return new Thickness(0, 0, 0, shift);
			}
			if (FontSizeSubscriptSuperscriptToSizeConverter.IsSet(values[0]))
			{
				return new Thickness(0, shift, 0, 0);
			}
			return new Thickness(0);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
