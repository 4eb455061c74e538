/*
 * Gives a brush of the bound colour while a flag is true and a transparent brush while it is
 * false.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  using System;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Media;

  class BooleanAndColorToBrushConverter : IMultiValueConverter {
    /// <summary>
    /// The colour-to-brush step is left to ColorToBrushConverter. Each instance of this converter
    /// keeps its own copy, unlike the ribbon tab converters, which share a static one.
    /// </summary>
    private ColorToBrushConverter mConverter = new ColorToBrushConverter();
        
    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      // Values of the wrong types or count leave the binding target unchanged.
      if(values != null && values.Length == 2 && values[0] is Boolean && values[1] is Color) {
        Boolean show = (Boolean)values[0];
        Color colorTemp = (Color)values[1];

        if(show) {
          return mConverter.Convert(colorTemp, typeof(Brush), null, culture);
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
