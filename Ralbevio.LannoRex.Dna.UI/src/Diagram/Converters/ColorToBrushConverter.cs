/*
 * Turns a colour into a frozen solid brush of that colour, and a solid brush back into its colour.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class ColorToBrushConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Color)
			{
				SolidColorBrush brush = new SolidColorBrush((Color)value);
				brush.Freeze();
				return brush;
			}
			return Binding.DoNothing;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			SolidColorBrush brush = value as SolidColorBrush;
			return brush != null ? (object)brush.Color : Binding.DoNothing;
		}
	}
}
