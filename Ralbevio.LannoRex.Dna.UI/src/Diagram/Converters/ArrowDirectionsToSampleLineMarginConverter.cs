/*
 * Turns the start and end ArrowDirection into left and right margins for a sample line. Across
 * gives 7 and any other direction gives 2; for example, Across and Down give Thickness(7,0,2,0).
 * Any input other than two directions leaves the target unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Ralbevio.LannoRex.Dna.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class ArrowDirectionsToSampleLineMarginConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values != null && values.Length == 2 && values[0] is ArrowDirection && values[1] is ArrowDirection)
			{
				ArrowDirection angle = (ArrowDirection)values[0];
				ArrowDirection angle2 = (ArrowDirection)values[1];
				return new Thickness(getHorizontalDistance(angle), 0d, getHorizontalDistance(angle2), 0d);
			}
			return Binding.DoNothing;
		}
		
		private static double getHorizontalDistance(ArrowDirection direction)
		{
			if (direction == ArrowDirection.Across)
			{
				return 7d;
			}
			else
			{
				return 2d;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
            // One-way binding: every target receives Binding.DoNothing, so nothing is written
            // back.
            if (targetTypes != null)
			{
                object[] values = new object[targetTypes.Length];
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = Binding.DoNothing;
				}
				return values;
			}
			return null;
		}
	}
}
