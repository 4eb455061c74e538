/*
 * Works out the inner margin of an accordion node from header, footer, spacing, scroll-bar state
 * and two margins. Each side adds three parts: the node's own margin, the margin the shared
 * scroll-bar converter gives for the current state, and the extra inner margin. The top also adds
 * header height and spacing, and the bottom adds the footer height.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  using System;
  using System.Text;
  using System.Windows;
  using System.Windows.Data;

  class AccordionInnerMarginConverter : IMultiValueConverter {
    /// <summary>
    /// One instance serves all conversions. Its result is cast to Thickness, so it must return one
    /// for a Boolean input.
    /// </summary>
    private static ShowScrollBarToContentMarginConverter mScrollbarConverter = new ShowScrollBarToContentMarginConverter();

    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      // All six values must be present with exactly these types, in this order; otherwise the
      // binding target keeps its current value.
      if(values != null && values.Length == 6 && values[0] is Double
        && values[1] is Double && values[2] is Double && values[3] is Boolean && values[4] is Thickness && values[5] is Thickness) {

        double headerHeight = (double)values[0];
        double footerHeight = (double)values[1];
        double spacing = (double)values[2];
        bool hasScrollBar = (bool)values[3];
        Thickness layernodeInnerMargin = (Thickness)values[4];
        Thickness innerMargin = (Thickness)values[5];

        double left = layernodeInnerMargin.Left;
        double right = layernodeInnerMargin.Right;
        // Example: a node margin of 4 all round, header 20, spacing 2 and inner margin 3 give a
        // top of 4 + 20 + 2 + 3 plus the scroll-bar top, that is 29 plus that amount.
        double top = layernodeInnerMargin.Top + headerHeight + spacing;
        double bottom = layernodeInnerMargin.Bottom + footerHeight;

        Thickness scrollbarThickness = (Thickness)mScrollbarConverter.Convert(hasScrollBar, typeof(Thickness), null, culture);

        left += scrollbarThickness.Left;
        right += scrollbarThickness.Right;
        top += scrollbarThickness.Top;
        bottom += scrollbarThickness.Bottom;

        left += innerMargin.Left;
        right += innerMargin.Right;
        top += innerMargin.Top;
        bottom += innerMargin.Bottom;

        return new Thickness(left, top, right, bottom);
      }

      return Binding.DoNothing;
    }

    /// <summary>
    /// Conversion works one way only: every source is left unchanged, and null target types give
    /// null.
    /// </summary>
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
