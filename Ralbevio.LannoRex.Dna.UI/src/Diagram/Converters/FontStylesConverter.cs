/*
 * Draws an item's FontStyles flags: gives the font weight, font style or text decorations the
 * target property takes (bold, italic, underline).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	/// <summary>
	/// Turns the diagram's FontStyles flags into the WPF value the target property asks for,
	/// testing one flag per target type. Bold is tested for FontWeight, Italic for FontStyle, and
	/// Underline for any other type.
	/// </summary>
	internal class FontStylesConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is Dna.Diagram.FontStyles))
			{
				return Binding.DoNothing;
			}
			Dna.Diagram.FontStyles styles = (Dna.Diagram.FontStyles)value;
			if (targetType == typeof(FontWeight))
			{
				return (styles & Dna.Diagram.FontStyles.Bold) != 0 ? FontWeights.Bold : FontWeights.Normal;
			}
			if (targetType == typeof(FontStyle))
			{
				return (styles & Dna.Diagram.FontStyles.Italic) != 0 ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
			}
			// Any other target type is treated as text decorations. Without Underline the result
			// is null, which leaves the text undecorated.
			return (styles & Dna.Diagram.FontStyles.Underline) != 0 ? TextDecorations.Underline : null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
