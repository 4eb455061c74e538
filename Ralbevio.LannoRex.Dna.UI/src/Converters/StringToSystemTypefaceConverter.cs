/*
 * Matches a style's font name to the installed typeface of that name (the entry of the system
 * typeface list the font list shows), ignoring case; reading back gives the typeface's name. A
 * name with no installed typeface selects nothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class StringToSystemTypefaceConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string name = value as string;
			if (String.IsNullOrEmpty(name))
			{
				return null;
			}
			foreach (NamedTypeface typeface in FontItemsCollection.Instance.SystemTypefaces)
			{
				if (String.Equals(typeface.DisplayName, name, StringComparison.CurrentCultureIgnoreCase))
				{
					return typeface;
				}
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			NamedTypeface typeface = value as NamedTypeface;
			return typeface == null ? Binding.DoNothing : typeface.DisplayName;
		}
	}
}
