/*
 * Maps an Arrowhead to a sample line's stroke thickness: Both gives 1.7, Closed gives 0.3, and
 * every other value gives 0. Non-Arrowhead input leaves the target unchanged, and ConvertBack
 * never writes back.
 */
using System;
using System.Windows.Data;
using Ralbevio.LannoRex.Dna.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class ArrowheadToSampleLineStrokeThicknessConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is Arrowhead)
			{
				Arrowhead arrowhead = (Arrowhead)value;
				if (arrowhead == Arrowhead.Both)
				{
					return 1.7;
				}
				else if (arrowhead == Arrowhead.Closed)
				{
					return 0.3;
				}
				else
				{
					return 0d;
				}
			}
			return Binding.DoNothing;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
