/*
 * Places an item's text by its ContentAlignment: gives the horizontal alignment, vertical alignment
 * or text alignment the target property takes, from the alignment's column or row.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	/// <summary>
	/// Maps a System.Drawing ContentAlignment to the WPF alignment type that the binding target
	/// asks for. The alignment's row decides vertical placement, and its column decides horizontal
	/// and text placement.
	/// </summary>
	internal class ContentAlignmentConverter : IValueConverter
	{
		/// <summary>
		/// Each ContentAlignment member is its own bit, so each mask gathers one column or row. A
		/// value that matches neither mask of a pair is centred; for example, MiddleCenter gives
		/// Center both ways.
		/// </summary>
		private const ContentAlignment Lefts = ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft;
		private const ContentAlignment Rights = ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight;
		private const ContentAlignment Tops = ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight;
		private const ContentAlignment Bottoms = ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is ContentAlignment))
			{
				return Binding.DoNothing;
			}
			ContentAlignment alignment = (ContentAlignment)value;
			if (targetType == typeof(VerticalAlignment))
			{
				return (alignment & Tops) != 0 ? VerticalAlignment.Top : (alignment & Bottoms) != 0 ? VerticalAlignment.Bottom : VerticalAlignment.Center;
			}
			if (targetType == typeof(TextAlignment))
			{
				return (alignment & Lefts) != 0 ? TextAlignment.Left : (alignment & Rights) != 0 ? TextAlignment.Right : TextAlignment.Center;
			}
			// Any target type other than the two above gets a HorizontalAlignment.
			return (alignment & Lefts) != 0 ? HorizontalAlignment.Left : (alignment & Rights) != 0 ? HorizontalAlignment.Right : HorizontalAlignment.Center;
		}

		/// <summary>
		/// Conversion runs one way only, so writing back through the binding throws.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
