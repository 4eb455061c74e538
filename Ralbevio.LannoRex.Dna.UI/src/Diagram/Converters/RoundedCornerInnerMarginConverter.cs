/*
 * Works out the inner margin for a rounded box from its height, width and a margin value. The
 * shorter dimension sets the rounding: half of it plus 0.4 of the margin goes on the two ends
 * along the longer side, and the margin plus 1 goes on the other two sides.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  using System;
  using System.Windows;
  using System.Windows.Data;

  class RoundedCornerInnerMarginConverter : IMultiValueConverter {
    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      if(values != null && values.Length == 3 && values[0] is Double && values[1] is Double && values[2] is Double) {

        double actualHeight = (double)values[0];
        double actualWidth = (double)values[1];
        double innerMargin = (double)values[2];

        // Equal height and width take this branch. Example: height 100, width 40 and margin 5 give
        // (22, 6, 22, 6). Height 30, width 120 and margin 5 take the other branch and give (6, 17,
        // 6, 17).
        if(actualHeight >= actualWidth) {
          return new Thickness(actualWidth / 2 + innerMargin * .4, innerMargin + 1, actualWidth / 2 + innerMargin * .4, innerMargin + 1);
        }
        
        return new Thickness(innerMargin + 1, actualHeight / 2 + innerMargin * .4, innerMargin + 1, actualHeight / 2 + innerMargin * .4);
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
