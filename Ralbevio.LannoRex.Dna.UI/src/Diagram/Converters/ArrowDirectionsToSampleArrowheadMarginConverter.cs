/*
 * Computes the top margin of a sample arrowhead from two ArrowDirection values and two Arrowhead
 * values. The converter parameter, "from" or "to", selects the case. Any other parameter or
 * mismatched values leave the target unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Ralbevio.LannoRex.Dna.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class ArrowDirectionsToSampleArrowheadMarginConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The values must arrive in this order: first direction, second direction, first
			// arrowhead, second arrowhead.
			if (values != null && values.Length == 4 && values[0] is ArrowDirection && values[1] is ArrowDirection && values[2] is Arrowhead && values[3] is Arrowhead)
			{
				string arrowParameter = parameter as string;
				ArrowDirection angle = (ArrowDirection)values[0];
				ArrowDirection angle2 = (ArrowDirection)values[1];
				Arrowhead head = (Arrowhead)values[2];
				Arrowhead head2 = (Arrowhead)values[3];
				// With "from", only the first direction and first arrowhead count. Across gives a
				// top margin of 1.5 for Closed and 2.5 otherwise; any other direction gives no
				// margin.
				if (arrowParameter == "from")
				{
					if (angle == ArrowDirection.Across)
					{
						if (head == Arrowhead.Closed)
						{
							return new Thickness(0d, 1.5, 0d, 0d);
						}
						else
						{
							return new Thickness(0d, 2.5, 0d, 0d);
						}
					}
					else
					{
						return new Thickness(0d);
					}
				}
				else if (arrowParameter == "to")
				{
					// With "to", a first direction of Down gives a top margin of 3 for a Closed
					// head and 2 otherwise.
					if (angle == ArrowDirection.Down)
					{
						if (head == Arrowhead.Closed)
						{
							return new Thickness(0d, 3d, 0d, 0d);
						}
						else
						{
							return new Thickness(0d, 2d, 0d, 0d);
						}
					}
					else
					{
						// This exact combination also gets a top margin of 2. For example, Across
						// with Down and Both with Both gives Thickness(0,2,0,0).
						if (head == Arrowhead.Both && head2 == Arrowhead.Both && angle == ArrowDirection.Across && angle2 == ArrowDirection.Down)
						{
							return new Thickness(0d, 2d, 0d, 0d);
						}
						else
						{
							return new Thickness(0d);
						}
					}
				}
			}
			return Binding.DoNothing;
		}

		private static double getHorizontalDistance(ArrowDirection direction)
		{
			if (direction == ArrowDirection.Across)
			{
				return 6d;
			}
			else
			{
				return 1d;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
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
