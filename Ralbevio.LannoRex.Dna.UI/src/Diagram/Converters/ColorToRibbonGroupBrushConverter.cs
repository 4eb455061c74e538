/*
 * Builds a frozen vertical gradient brush from two colours for a ribbon group. The second colour
 * sits at the top, a blend of both at a fifth of the height, and the first colour at the bottom.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters {
  class ColorToRibbonGroupBrushConverter : IMultiValueConverter {
    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      if(values != null && values.Length == 2 && values[0] is Color && values[1] is Color) {
        Color color1 = (Color)values[0];
        Color color2 = (Color)values[1];

        LinearGradientBrush outlineBrush = new LinearGradientBrush();
        outlineBrush.StartPoint = new Point(0, 0);
        outlineBrush.EndPoint = new Point(0, 1);
        // Weight of the first colour in the blend, out of 255. Each channel is (second × 155 +
        // first × 100) / 255 with integer division. Example: a red of 200 in the second colour and
        // 0 in the first gives 31000 / 255 = 121.
        int mix = 100;
        outlineBrush.GradientStops.Add(new GradientStop(color2, 0.0));
        outlineBrush.GradientStops.Add(new GradientStop(Color.FromArgb(
          (byte)((color2.A * (255 - mix) + color1.A * mix) / 255),
          (byte)((color2.R * (255 - mix) + color1.R * mix) / 255),
          (byte)((color2.G * (255 - mix) + color1.G * mix) / 255),
          (byte)((color2.B * (255 - mix) + color1.B * mix) / 255)), 0.2));
        outlineBrush.GradientStops.Add(new GradientStop(color1, 1.0));
        // Freezing makes the brush unchangeable, so it can be shared across threads.
        outlineBrush.Freeze();
        return outlineBrush;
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
