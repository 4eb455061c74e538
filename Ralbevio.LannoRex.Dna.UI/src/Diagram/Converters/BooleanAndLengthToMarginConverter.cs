/*
 * Turns a flag and a length into a margin that puts the length on one side. The parameter plays
 * two roles: a Thickness is the default margin, while a string picks the side ("t", "l" or "b"),
 * with anything else meaning the right side.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  class BooleanAndLengthToMarginConverter : IMultiValueConverter {
    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      if(values != null && values.Length == 2 && values[0] is Boolean && values[1] is Double) {
        Boolean show = (Boolean)values[0];
        double length = (double)values[1];
        Thickness defaultThickness;
        // A string parameter is not a Thickness, so with a side code the other three sides are
        // always 0. With a Thickness parameter the switch finds no string and sets the right side.
        if(parameter is Thickness)
          defaultThickness = (Thickness)parameter;
        else
          defaultThickness = new Thickness(0);

        // Example: true, 8 and "t" give (0, 8, 0, 0). False gives the default margin whatever the
        // length.
        if(show) {
          switch(parameter as string) {
            case "t":
              return new Thickness(defaultThickness.Left, length, defaultThickness.Right, defaultThickness.Bottom);
            case "l":
              return new Thickness(length, defaultThickness.Top, defaultThickness.Right, defaultThickness.Bottom);
            case "b":
              return new Thickness(defaultThickness.Left, defaultThickness.Top, defaultThickness.Right, length);
            default:
              return new Thickness(defaultThickness.Left, defaultThickness.Top, length, defaultThickness.Bottom);
          }
        }
        return defaultThickness;
      }
      return Binding.DoNothing;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
      if(targetTypes != null) {
        object[] targets = new object[targetTypes.Length];
        for(int i = 0 ; i < targets.Length ; ++i) {
          targets[i] = Binding.DoNothing;
        }
        return targets;
      }
      return null;
    }

    #endregion
  }
}
