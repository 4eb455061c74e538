/*
 * Shows a cell value of an import column as its column type displays it: the values are the
 * ImportColumnType and the value to show.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	internal class ImportColumnDisplayValueConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			ImportColumnType columnType = values.Length > 0 ? values[0] as ImportColumnType : null;
			if (columnType == null)
			{
				return String.Empty;
			}
			return columnType.GetDisplayValue(values.Length > 1 ? values[1] : null);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
