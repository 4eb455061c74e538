/*
 * Blends two colors into one brush. The first color is weighted by a factor and the second
 * receives the rest. An optional enabled flag together with a "content", "background" or "border"
 * parameter first passes both colors through the matching state converters.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class ColorToFadedBrushConverter : IMultiValueConverter
	{
		private static ColorToBrushConverter mColorConverter = new ColorToBrushConverter();
		private static BooleanToUIElementBackgroundBrushConverter mBackgroundConverter = new BooleanToUIElementBackgroundBrushConverter();
		private static BooleanToUIElementBorderBrushConverter mBorderConverter = new BooleanToUIElementBorderBrushConverter();
		private static BooleanToUIElementContentBrushConverter mContentConverter = new BooleanToUIElementContentBrushConverter();

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Expected values are the first color, the second color (each a Color or a
			// SolidColorBrush), a double factor, and an optional bool.
			if (values != null && values.Length >= 3 && values[2] is double)
			{
				Color color1;
				if (values[0] is Color)
				{
					color1 = (Color)values[0];
				}
				else if (values[0] is SolidColorBrush)
				{
					color1 = ((SolidColorBrush)values[0]).Color;
				}
				else
				{
					return Binding.DoNothing;
				}
				Color color2;
				if (values[1] is Color)
				{
					color2 = (Color)values[1];
				}
				else if (values[1] is SolidColorBrush)
				{
					color2 = ((SolidColorBrush)values[1]).Color;
				}
				else
				{
					return Binding.DoNothing;
				}
				double factor = (double)values[2];

				bool isEnabled = true;
				IMultiValueConverter converter = null;
				string converterParameter = parameter as string;
				// The state converter is applied only when both the parameter and a bool fourth
				// value are present. An unknown parameter sets isEnabled but applies no converter.
				if (!string.IsNullOrEmpty(converterParameter) && values.Length >= 4 && values[3] is bool)
				{
					if (converterParameter == "content")
					{
						converter = mContentConverter;
					}
					else if (converterParameter == "background")
					{
						converter = mBackgroundConverter;
					}
					else if (converterParameter == "border")
					{
						converter = mBorderConverter;
					}
					isEnabled = (bool)values[3];
				}
				if (converter != null)
				{
					// The first color goes through the converter chosen by the parameter. The
					// result replaces the color only when that converter returns a
					// SolidColorBrush.
					SolidColorBrush solidBrush = converter.Convert(new object[] { isEnabled, mColorConverter.Convert(color1, typeof(SolidColorBrush), null, culture) }, typeof(SolidColorBrush), null, culture) as SolidColorBrush;
					if (solidBrush != null)
					{
						color1 = solidBrush.Color;
					}
					// The second color always goes through the background converter, whichever
					// converter the parameter chose.
					solidBrush = mBackgroundConverter.Convert(new object[] { isEnabled, mColorConverter.Convert(color2, typeof(SolidColorBrush), null, culture) }, typeof(SolidColorBrush), null, culture) as SolidColorBrush;
					if (solidBrush != null)
					{
						color2 = solidBrush.Color;
					}
				}

				return new SolidColorBrush(Color.FromArgb(
					fade(color1.A, color2.A, factor),
					fade(color1.R, color2.R, factor),
					fade(color1.G, color2.G, factor),
					fade(color1.B, color2.B, factor)));
			}
			return Binding.DoNothing;
		}

		/// <summary>
		/// Moves linearly from the second color toward the first. With color 200, fadeColor 100 and
		/// amount 0.25, this gives 100 + 100 × 0.25 = 125. An amount of 1 returns the first color
		/// and 0 returns the second. The result is clamped to 0–255 and truncated by the byte cast.
		/// </summary>
		private byte fade(double color, double fadeColor, double colorAmount)
		{
			return (byte)Math.Min(255, Math.Max(0, fadeColor + (color - fadeColor) * colorAmount));
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
            if (targetTypes != null)
			{
                object[] values = new object[targetTypes.Length];
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = Binding.DoNothing;
				}
				return values;
			}
			return null;
		}
	}
}
