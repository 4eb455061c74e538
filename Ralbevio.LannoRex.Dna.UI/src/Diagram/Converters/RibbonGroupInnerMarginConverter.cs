/*
 * Adds a ribbon group's caption height to the bottom of its inner margin and leaves the other
 * three sides as given.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  class RibbonGroupInnerMarginConverter : IMultiValueConverter {
    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      if(values != null && values.Length == 2 && values[0] is Double && values[1] is Thickness) {

        double captionHeight = (double)values[0];
        Thickness innerMargin = (Thickness)values[1];

        // Example: a caption of 22 and a margin of (3, 3, 3, 3) give (3, 3, 3, 25).
        return new Thickness(innerMargin.Left, innerMargin.Top, innerMargin.Right, captionHeight + innerMargin.Bottom);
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
