/*
 * Multiplies a number by a factor. As a single-value converter, the parameter is the factor; as a
 * multi-value converter, the second value is. The single-value Convert forwards to the multi-value
 * one with the parameter as the second value.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  using System;
  using System.Windows;
  using System.Windows.Data;

  class DoubleMultiplyConverter : IValueConverter, IMultiValueConverter {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      return Convert(new object[] { value, parameter }, targetType, null, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      return Binding.DoNothing;
    }

    #endregion

    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      if (values != null && values.Length == 2 
        && values[0] is Double) {

        // A factor that is neither a Double nor a String stays 0. A factor of 0, whether given or
        // parsed, returns DoNothing rather than 0.
        double param = 0;
        double val = (double)values[0];

        if (values[1] is Double) {
          param = (double)values[1];
        } else if (values[1] is String) {
          // The text is parsed with the invariant culture, so "0.5" works whatever the UI culture;
          // text that does not parse leaves the target unchanged. Example: 40 with "0.5" gives 20.
          if (!Double.TryParse((string)values[1],
            System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out param)) {
            return Binding.DoNothing;
          }
        }
        if (param != 0) {
          return val * param;
        }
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
