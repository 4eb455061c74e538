/*
 * Builds the text decorations of a preview from four values: the underline style, the
 * strikethrough style, the underline colour and the text colour. Underlines are drawn in the
 * underline colour, else the text colour, else black; thick styles use a double-width pen, dotted
 * and dashed styles the matching dash pattern, and double styles two lines. Strikethroughs use the
 * text colour.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	using UnderlineStyle = global::Ralbevio.LannoRex.Dna.UnderlineStyle;
	using StrikethroughStyle = global::Ralbevio.LannoRex.Dna.StrikethroughStyle;

	/// <summary>
	/// Gathers underline and strikethrough decorations into one collection that a preview's
	/// TextDecorations can take.
	/// </summary>
	public class StyleToGlobalDecorationsConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			TextDecorationCollection decorations = new TextDecorationCollection();
			// With fewer than four values the result is an empty collection that has not been
			// frozen, so the preview shows no decorations.
			if (values == null || values.Length < 4)
			{
				return decorations;
			}
			Color textColor = values[3] is ColorInfo ? toColor((ColorInfo)values[3]) : Colors.Black;
			// The text colour is worked out first because an underline with no colour of its own
			// falls back to it.
			Color underlineColor = values[2] is ColorInfo ? toColor((ColorInfo)values[2]) : textColor;

			if (values[0] is UnderlineStyle && (UnderlineStyle)values[0] != UnderlineStyle.None)
			{
				addUnderline(decorations, (UnderlineStyle)values[0], underlineColor);
			}
			if (values[1] is StrikethroughStyle && (StrikethroughStyle)values[1] != StrikethroughStyle.None)
			{
				// Strikethroughs use a one-pixel pen in the text colour. They ignore the underline
				// colour and are never thickened or dashed.
				Pen pen = new Pen(new SolidColorBrush(textColor), 1);
				if ((StrikethroughStyle)values[1] == StrikethroughStyle.Double)
				{
					// A double strikethrough draws the same pen 1.5 pixels to each side of the
					// normal strikethrough line, so the two lines are 3 pixels apart.
					decorations.Add(new TextDecoration(TextDecorationLocation.Strikethrough, pen, -1.5, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel));
					decorations.Add(new TextDecoration(TextDecorationLocation.Strikethrough, pen, 1.5, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel));
				}
				else
				{
					decorations.Add(new TextDecoration(TextDecorationLocation.Strikethrough, pen, 0, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel));
				}
			}
			// Freezing makes the returned collection read-only, so whatever binds to it cannot
			// change it.
			decorations.Freeze();
			return decorations;
		}

		private static Color toColor(ColorInfo color)
		{
			return Color.FromArgb(color.A, color.R, color.G, color.B);
		}

		private static void addUnderline(TextDecorationCollection decorations, UnderlineStyle style, Color color)
		{
			string name = style.ToString();
			// The style is sorted by its enum name. For example, ThickDash gets a 2-pixel pen with
			// the Dash pattern.
			bool thick = name.StartsWith("Thick", StringComparison.Ordinal);
			Pen pen = new Pen(new SolidColorBrush(color), thick ? 2 : 1);
			// Longer names are tested first because "DashDotDot" also contains "DashDot", "Dash"
			// and "Dot". For ThickDashDotDot the first test matches, giving a 2-pixel DashDotDot
			// pen.
			if (name.Contains("DashDotDot"))
				pen.DashStyle = DashStyles.DashDotDot;
			else if (name.Contains("DashDot"))
				pen.DashStyle = DashStyles.DashDot;
			else if (name.Contains("Dash"))
				pen.DashStyle = DashStyles.Dash;
			else if (name.Contains("Dot"))
				pen.DashStyle = DashStyles.Dot;

			// Both double styles draw the same pen twice, at offsets of 0 and 2 pixels.
			if (style == UnderlineStyle.Double || style == UnderlineStyle.DoubleWave)
			{
				decorations.Add(new TextDecoration(TextDecorationLocation.Underline, pen, 0, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel));
				decorations.Add(new TextDecoration(TextDecorationLocation.Underline, pen, 2, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel));
			}
			else
			{
				decorations.Add(new TextDecoration(TextDecorationLocation.Underline, pen, 0, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel));
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
