/*
 * Turns three bound values into a visibility: Visible only when the first is true and the other
 * two are the same object reference, otherwise Collapsed. Unusable input leaves the target
 * unchanged, and nothing converts back.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	class TreeViewItemIsEditingConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values != null && values.Length == 3 && values[0] is bool)
			{
				return (bool)values[0] && (values[1] == values[2]) ? Visibility.Visible : Visibility.Collapsed;
			}
			return Binding.DoNothing;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return new object[] { Binding.DoNothing, Binding.DoNothing, Binding.DoNothing };
		}

		#endregion
	}
}
