/*
 * Gives the room a mockup element's content leaves for its vertical scroll bar: the system scroll
 * bar width on the right when the element shows one, nothing otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class ShowScrollBarToContentMarginConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool showScrollBar = value is bool && (bool)value;
			return showScrollBar ? new Thickness(0, 0, SystemParameters.VerticalScrollBarWidth, 0) : new Thickness(0);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
