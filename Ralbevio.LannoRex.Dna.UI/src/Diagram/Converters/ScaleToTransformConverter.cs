/*
 * Undoes the diagram's zoom for adornments and ports: a panel scale of s gives a transform scaling
 * by 1/s, so they keep their size on screen. A missing, NaN or non-positive scale gives no scaling.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class ScaleToTransformConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double scale = value is double ? (double)value : double.NaN;
			if (double.IsNaN(scale) || double.IsInfinity(scale) || scale <= 0)
			{
				return Transform.Identity;
			}
			ScaleTransform transform = new ScaleTransform(1 / scale, 1 / scale);
			transform.Freeze();
			return transform;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
