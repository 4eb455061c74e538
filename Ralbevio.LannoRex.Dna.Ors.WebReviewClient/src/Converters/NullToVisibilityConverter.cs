/*
 * Binding converter that shows an element according to whether the value is null. Parameter "1"
 * shows it for null, "0" shows it for non-null, and any other parameter always collapses it.
 * Converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Converters
{
	public class NullToVisibilityConverter : IValueConverter
	{

		#region IValueConverter Members

		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			if ( ( Equals( parameter?.ToString(), "1" ) && value == null ) || 
				( Equals( parameter?.ToString(), "0" ) && value != null ) )
				return Visibility.Visible;
			else
				return Visibility.Collapsed;
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
