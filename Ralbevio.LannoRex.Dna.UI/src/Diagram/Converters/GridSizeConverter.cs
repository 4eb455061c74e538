/*
 * Turns the diagram's grid size (one number, in diagram units) into the square snapping cell the
 * diagram control uses; a size below 1 becomes 1.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class GridSizeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return Binding.DoNothing;
			}
			double size = Math.Max(System.Convert.ToDouble(value, culture), 1.0);
			return new Size(size, size);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is Size ? (object)(int)Math.Round(((Size)value).Width) : Binding.DoNothing;
		}
	}
}
