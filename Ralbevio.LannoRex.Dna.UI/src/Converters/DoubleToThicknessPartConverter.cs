/*
 * Turns a single length into a Thickness that has that length on the sides named by the
 * ThicknessParts converter parameter and zero on the others (for example the section title's left
 * margin, which follows the editor's text area).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class DoubleToThicknessPartConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double length = value == null ? 0.0 : System.Convert.ToDouble(value, culture);
			ThicknessParts parts = parameter is ThicknessParts ? (ThicknessParts)parameter : ThicknessParts.All;
			return new Thickness(
				(parts & ThicknessParts.Left) != 0 ? length : 0.0,
				(parts & ThicknessParts.Top) != 0 ? length : 0.0,
				(parts & ThicknessParts.Right) != 0 ? length : 0.0,
				(parts & ThicknessParts.Bottom) != 0 ? length : 0.0);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
