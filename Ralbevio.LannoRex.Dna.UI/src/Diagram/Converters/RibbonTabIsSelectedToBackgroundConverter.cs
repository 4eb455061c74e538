/*
 * Gives a ribbon tab's background: a solid brush of the group colour while the tab is selected and
 * a transparent brush otherwise. The checks and colour conversion match the border brush
 * converter.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  using System;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Media;

  class RibbonTabIsSelectedToBackgroundConverter : IMultiValueConverter {
    private static ColorToBrushConverter mConverter = new ColorToBrushConverter();

    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      // Both values must be present with these exact types; anything else leaves the target as it
      // is.
      if (values != null && values.Length == 2 
        && values[0] is Boolean && values[1] is Color) {
        Boolean isSelected = (Boolean)values[0];
        Color groupColor = (Color)values[1];
        
        if (isSelected) {
          return (Brush)mConverter.Convert(groupColor, typeof(Brush), null, culture);
        }
        return Brushes.Transparent;
      }
      return Binding.DoNothing;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
      if (targetTypes != null) {
        object[] targets = new object[targetTypes.Length];
        for (int i = 0 ; i < targets.Length ; ++i) {
          targets[i] = Binding.DoNothing;
        }
        return targets;
      }
      return null;
    }

    #endregion
  }
}
