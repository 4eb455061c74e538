/*
 * Maps a System.Drawing ContentAlignment to grid numbers for list items in a ribbon. With
 * parameter "span", the middle alignments give 6 and all others give 1. With "file", TopRight
 * gives 6 and all others give 0. With any other parameter, each of the six corner and side
 * alignments has its own number.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  using System;
  using System.Drawing;
  using System.Windows;
  using System.Windows.Data;

  class RibbonAlignmentToListItemsGridColumnConverter : IValueConverter {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      if(value is ContentAlignment) {
        ContentAlignment align = (ContentAlignment)value;
        string param = parameter as string;

        if(param == "span") {
          switch(align) {
            case ContentAlignment.MiddleLeft:
            case ContentAlignment.MiddleRight:
              return 6;
            default:
              return 1;
          }
        }
        else if(param == "file") {
          switch(align) {
            case ContentAlignment.TopLeft: return 0;
            case ContentAlignment.TopRight: return 6;
            default: return 0;
          }
        }
        else {
          // The three centre alignments have no case here and fall through to DoNothing, as does
          // any value that is not a ContentAlignment.
          switch(align) {
            case ContentAlignment.TopLeft: return 1;
            case ContentAlignment.TopRight: return 5;
            case ContentAlignment.MiddleLeft: return 0;
            case ContentAlignment.MiddleRight: return 0;
            case ContentAlignment.BottomLeft: return 0;
            case ContentAlignment.BottomRight: return 5;
          }
        }
      }
      return Binding.DoNothing;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      return Binding.DoNothing;
    }

    #endregion
  }
}
