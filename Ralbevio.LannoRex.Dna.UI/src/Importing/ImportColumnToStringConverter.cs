/*
 * Names an import column: the values are its ImportColumnType and its custom property name. A
 * custom property column is named after its property; any other after its type.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	public class ImportColumnToStringConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			ImportColumnType columnType = values.Length > 0 ? values[0] as ImportColumnType : null;
			string propertyName = values.Length > 1 ? values[1] as string : null;
			if (columnType == null)
			{
				return String.Empty;
			}
			if (columnType.CustomPropertyType.HasValue && !String.IsNullOrEmpty(propertyName))
			{
				return propertyName;
			}
			return columnType.Name;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
