/*
 * Gives a ribbon tab's border brush: a solid brush of the group colour when the tab is selected, a
 * transparent one when it is not, and no change for values of the wrong type or count. The colour
 * conversion goes through one ColorToBrushConverter shared by all instances, and its result is
 * cast to Brush.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  using System;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Media;

  class RibbonTabIsSelectedToBorderBrushConverter : IMultiValueConverter {
    private static ColorToBrushConverter mConverter = new ColorToBrushConverter();

    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      if(values != null && values.Length == 2 && values[0] is Boolean && values[1] is Color) {
        Boolean isSelected = (Boolean)values[0];
        Color groupColor = (Color)values[1];

        if(isSelected) {
          return (Brush)mConverter.Convert(groupColor, typeof(Brush), null, culture);
        }
        return Brushes.Transparent;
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
