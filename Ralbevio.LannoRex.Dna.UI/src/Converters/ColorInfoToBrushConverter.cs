/*
 * Turns a style colour (a ColorInfo) into a solid brush. With no colour the converter parameter's
 * ColorInfo is used when given, otherwise no brush.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class ColorInfoToBrushConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			object source = value ?? parameter;
			if (!(source is ColorInfo))
			{
				return null;
			}
			ColorInfo color = (ColorInfo)source;
			SolidColorBrush brush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
			brush.Freeze();
			return brush;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			SolidColorBrush brush = value as SolidColorBrush;
			if (brush == null)
			{
				return null;
			}
			return new ColorInfo(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
		}
	}
}
