/*
 * Give the brush a mockup control part is drawn with from its enabled flag and its normal brush:
 * an enabled control keeps the brush, a disabled one gets a greyed version of it. A disabled
 * background is the colour's grey washed halfway to white, a disabled border its grey taken halfway
 * to mid grey, and disabled content (text and glyphs) the system grey-text colour. The values are
 * the flag and the SolidColorBrush.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal abstract class BooleanToUIElementBrushConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values != null && values.Length == 2 && values[0] is bool && values[1] is SolidColorBrush)
			{
				SolidColorBrush brush = (SolidColorBrush)values[1];
				if ((bool)values[0])
				{
					return brush;
				}
				SolidColorBrush disabled = new SolidColorBrush(GetDisabledColor(brush.Color));
				disabled.Freeze();
				return disabled;
			}
			return Binding.DoNothing;
		}

		protected abstract Color GetDisabledColor(Color color);

		/// <summary>
		/// Grey of the colour's luminance, moved toward the target by the amount (0 to 1), keeping
		/// the colour's alpha.
		/// </summary>
		protected static Color Blend(Color color, Color target, double amount)
		{
			byte grey = (byte)Math.Round(0.299 * color.R + 0.587 * color.G + 0.114 * color.B);
			return Color.FromArgb(color.A,
				(byte)Math.Round(grey + (target.R - grey) * amount),
				(byte)Math.Round(grey + (target.G - grey) * amount),
				(byte)Math.Round(grey + (target.B - grey) * amount));
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	internal class BooleanToUIElementBackgroundBrushConverter : BooleanToUIElementBrushConverter
	{
		protected override Color GetDisabledColor(Color color)
		{
			return Blend(color, Colors.White, 0.5);
		}
	}

	internal class BooleanToUIElementBorderBrushConverter : BooleanToUIElementBrushConverter
	{
		protected override Color GetDisabledColor(Color color)
		{
			return Blend(color, Colors.Gray, 0.5);
		}
	}

	internal class BooleanToUIElementContentBrushConverter : BooleanToUIElementBrushConverter
	{
		protected override Color GetDisabledColor(Color color)
		{
			return Color.FromArgb(color.A, SystemColors.GrayTextColor.R, SystemColors.GrayTextColor.G, SystemColors.GrayTextColor.B);
		}
	}
}
