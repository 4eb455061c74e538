/*
 * Converters of the snap guide lines that need the diagram control's own constants: the location
 * of a margin line from its two entity coordinates, and a line's opacity, which is full when the
 * dragged item is aligned with it and fades out as the on-screen distance grows to the snap
 * distance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	public partial class DiagramControl
	{
		/// <summary>
		/// The point (X, Y) from the two bound coordinates.
		/// </summary>
		private class MeasuredLineLocationConverter : IMultiValueConverter
		{
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
			{
				if (values != null && values.Length == 2 && values[0] is double && values[1] is double)
				{
					return new Point((double)values[0], (double)values[1]);
				}
				return Binding.DoNothing;
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// The values are the line's distance in model units and the panel scale. Example: a distance
		/// of 2 at scale 2 is 4 pixels, which at a snap distance of 10 gives an opacity of 0.6.
		/// </summary>
		private class SnaplineOpacityConverter : IMultiValueConverter
		{
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
			{
				if (values != null && values.Length == 2 && values[0] is double && values[1] is double)
				{
					double scale = (double)values[1];
					if (double.IsNaN(scale) || scale <= 0)
					{
						scale = 1;
					}
					double screenDistance = Math.Abs((double)values[0]) * scale;
					if (double.IsNaN(screenDistance) || screenDistance >= SnaplineMinDistance)
					{
						return 0.0;
					}
					return 1.0 - screenDistance / SnaplineMinDistance;
				}
				return Binding.DoNothing;
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}
	}
}
