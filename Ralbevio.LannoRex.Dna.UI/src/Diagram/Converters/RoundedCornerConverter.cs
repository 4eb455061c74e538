/*
 * Gives a CornerRadius of half the smaller of two numbers. Example: 30 and 100 give 15 on every
 * corner. Any other count of values, or a value that is not a Double, leaves the target unchanged.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  using System;
  using System.Linq;
  using System.Windows;
  using System.Windows.Data;

  class RoundedCornerConverter : IMultiValueConverter {
    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      if(values != null && values.Length == 2 && values[0] is Double && values[1] is Double) {
        return new CornerRadius(Math.Min((double)values[0], (double)values[1]) / 2);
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
