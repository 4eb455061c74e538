/*
 * Passes on only the top-left and top-right rounding of a CornerRadius and zeroes both bottom
 * corners; for example (4,4,4,4) becomes (4,4,0,0).
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
  class TopCornersRadiusConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is CornerRadius)
      {
        CornerRadius original = (CornerRadius)value;
        return new CornerRadius(original.TopLeft, original.TopRight, 0, 0);
      }
      // Input that is not a CornerRadius leaves the target unchanged.
      return Binding.DoNothing;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Converting back is never done, so the binding is one-way.
      return Binding.DoNothing;
    }

    #endregion
  }
}
