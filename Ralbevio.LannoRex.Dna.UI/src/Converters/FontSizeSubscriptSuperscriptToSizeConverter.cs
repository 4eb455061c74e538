/*
 * Gives a preview's font size from four values: the style's size as a ratio to the nominal size
 * (see FloatToScaledDoubleConverter), the surrounding font size, and the subscript and superscript
 * flags. The surrounding size times the ratio (1 when the style sets no size) is taken, and two
 * thirds of it for subscript or superscript text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class FontSizeSubscriptSuperscriptToSizeConverter : IMultiValueConverter
	{
		internal const double ScriptSizeRatio = 2.0 / 3.0;

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null || values.Length < 4 || !(values[1] is double))
			{
				return Binding.DoNothing;
			}
			double ratio = values[0] is double ? (double)values[0] : 1.0;
			double size = (double)values[1] * ratio;
			if (IsSet(values[2]) || IsSet(values[3]))
			{
				size *= ScriptSizeRatio;
			}
			return Math.Max(size, 1.0);
		}

		internal static bool IsSet(object flag)
		{
			return flag is bool && (bool)flag;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
