/*
 * Converts WPF colours to and from '#AARRGGBB' hex text by packing alpha, red, green and blue into
 * one 32-bit integer, with alpha in the high byte. Null, empty or unprefixed text comes back as
 * Colors.Transparent.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.Diagram
{
  internal static class ColorHelper
  {
    private const string Prefix = "#";

    #region Methods

    public static string ToXmlString( Color color )
    {
      // Example: alpha 255, red 16, green 32 and blue 48 pack to 0xFF102030 and print as
      // '#FF102030'; X8 pads the result to eight digits.
      return Prefix + ((uint)ToInt32( color )).ToString( "X8", CultureInfo.InvariantCulture );
    }

    public static Color FromXmlString( string text )
    {
      if( !string.IsNullOrEmpty( text ) && text.StartsWith( Prefix, StringComparison.Ordinal ) )
      {
        // Text after the prefix that is not hexadecimal makes UInt32.Parse throw FormatException.
        return FromInt32(
          (int)UInt32.Parse(
            text.Substring( Prefix.Length ), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture ) );
      }

      return Colors.Transparent;
    }

    public static Color FromInt32( int value )
    {
      return Color.FromArgb( (byte)((value & 0xff000000) >> 24),
        (byte)((value & 0x00ff0000) >> 16),
        (byte)((value & 0x0000ff00) >> 8),
        (byte)(value & 0x000000ff) );
    }

    public static int ToInt32( Color color )
    {
      // Alpha lands in the top byte, so any alpha of 128 or more gives a negative int.
      return color.A << 24 | color.R << 16 | color.G << 8 | color.B;
    }

    #endregion Methods
  }
}
