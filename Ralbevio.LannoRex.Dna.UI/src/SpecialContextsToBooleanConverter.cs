/*
 * Turns the main window's SpecialContexts into the IsActive state of one contextual tab group:
 * true when the flags include the group's context, given as the converter parameter. MainWindow
 * reads that parameter back from the binding to find the group of a context.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI {
	internal class SpecialContextsToBooleanConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (value is SpecialContexts && parameter is SpecialContexts) {
				SpecialContexts context = (SpecialContexts)parameter;
				return (context != SpecialContexts.None) && ((((SpecialContexts)value) & context) == context);
			}
			return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return Binding.DoNothing;
		}
	}
}
