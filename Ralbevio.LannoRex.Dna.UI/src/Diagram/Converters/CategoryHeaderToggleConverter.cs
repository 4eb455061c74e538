/*
 * Chooses Visibility by whether the bound item is a PaletteCategoryHeader. With parameter "r",
 * headers are Visible and other items Collapsed. Any other parameter reverses this, so a null
 * value with no parameter gives Visible.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  using System;
  using System.Windows;
  using System.Windows.Data;

  class CategoryHeaderToggleConverter : IValueConverter {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      if((parameter as string) == "r") {
        return (value is PaletteCategoryHeader) ? Visibility.Visible : Visibility.Collapsed;
      }
      return (value is PaletteCategoryHeader) ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      return Binding.DoNothing;
    }

    #endregion
  }
}
