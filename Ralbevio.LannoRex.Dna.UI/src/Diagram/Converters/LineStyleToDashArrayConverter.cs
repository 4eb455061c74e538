/*
 * Gives the dash pattern a border or line of the given LineStyle is stroked with, in multiples of
 * its thickness; a solid one gets none.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class LineStyleToDashArrayConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is LineStyle))
			{
				return Binding.DoNothing;
			}
			switch ((LineStyle)value)
			{
				case LineStyle.Dash:
					return new DoubleCollection { 4, 2 };
				case LineStyle.Dot:
					return new DoubleCollection { 1, 1 };
				case LineStyle.DashDot:
					return new DoubleCollection { 4, 2, 1, 2 };
				case LineStyle.DashDotDot:
					return new DoubleCollection { 4, 2, 1, 2, 1, 2 };
				default:
					return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
