/*
 * Place a LinkingPort from its anchor side. AnchorPositionToPortSpotConverter gives the spot in the
 * middle of that side, used as the port's alignment and as the spot links leave and enter by;
 * AnchorShapeAlignmentToPortSpotConverter gives the same spot on the node from the anchor and the
 * shape's values (anchor, shape, content alignment, width, height); AnchorPositionToPortIdConverter
 * names the port after its side ("Top", "Right", "Bottom", "Left"), the name a line stores as its
 * FromItemPort or ToItemPort.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Northwoods.GoXam;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal class AnchorPositionToPortSpotConverter : IValueConverter
	{
		internal static Spot GetSpot(AnchorPosition position)
		{
			switch (position)
			{
				case AnchorPosition.Right:
					return Spot.MiddleRight;
				case AnchorPosition.Bottom:
					return Spot.MiddleBottom;
				case AnchorPosition.Left:
					return Spot.MiddleLeft;
				default:
					return Spot.MiddleTop;
			}
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is AnchorPosition ? (object)GetSpot((AnchorPosition)value) : Binding.DoNothing;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	internal class AnchorShapeAlignmentToPortSpotConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null || values.Length < 1 || !(values[0] is AnchorPosition))
			{
				return Binding.DoNothing;
			}
			return AnchorPositionToPortSpotConverter.GetSpot((AnchorPosition)values[0]);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	internal class AnchorPositionToPortIdConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is AnchorPosition ? value.ToString() : Binding.DoNothing;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			AnchorPosition position;
			return Enum.TryParse(value as string, out position) ? (object)position : Binding.DoNothing;
		}
	}
}
