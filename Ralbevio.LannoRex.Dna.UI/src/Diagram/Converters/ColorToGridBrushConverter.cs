/*
 * Builds a grid-line brush from a color by shifting its Hsl L value while keeping the alpha. With
 * "d", L moves by 0.5 and with "l" by 0.2, always toward the opposite half; any other parameter
 * returns the color unchanged as a brush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class ColorToGridBrushConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is Color)
			{
				Color color = (Color)value;
				Hsl hslColor = Hsl.FromColor(color);
				string colorParameter = parameter as string;
				if (colorParameter == "d")
				{
					// The direction depends on which half L is in. With L at 0.7, "d" gives 0.2
					// and "l" gives 0.5; with L at 0.3, "d" gives 0.8.
					if (hslColor.L >= 0.5)
					{
						hslColor.L = hslColor.L - 0.5;
					}
					else
					{
						hslColor.L = hslColor.L + 0.5;
					}
				}
				else if (colorParameter == "l")
				{
					if (hslColor.L >= 0.5)
					{
						hslColor.L = hslColor.L - 0.2;
					}
					else
					{
						hslColor.L = hslColor.L + 0.2;
					}
				}
				return new SolidColorBrush(hslColor.ToColor(color.A));
			}
			return Binding.DoNothing;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
