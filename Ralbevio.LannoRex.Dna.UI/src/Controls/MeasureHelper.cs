/*
 * Parses and formats lengths for the spin box and converts them among twips, points and inches.
 * Parsing tries unit-specific regular expressions, then a plain number or a pattern built from a
 * custom display format, and hands the captured Value group to decimal.TryParse. Formatting nests
 * a number format inside a per-unit format string. All patterns and unit formats come from the
 * resources, so each regex format needs a named Value group and each unit format a {0} slot.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	/// <summary>
	/// Helper class for converting between measurement values and parsing measurement strings
	/// </summary>
	static class MeasureHelper
	{
		#region Fields

		/// <summary>
		/// Number pattern shared by all four regexes below, inserted into each resource format at
		/// {0}.
		/// </summary>
		private static readonly string mNumberRegexPart = Properties.Resources.MeasureUpDown_NumberRegexPart;

		/// <summary>
		/// ExplicitCapture keeps only named groups, which is why callers read Groups["Value"].
		/// </summary>
		private static readonly Regex mNumberRegex = new Regex(
			string.Format( CultureInfo.InvariantCulture, Properties.Resources.MeasureUpDown_NumberRegexFormat, mNumberRegexPart ),
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline );

		private static readonly Regex mTwipsRegex = new Regex(
			string.Format( CultureInfo.InvariantCulture, Properties.Resources.MeasureUpDown_TwipsRegexFormat, mNumberRegexPart ),
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline );

		private static readonly Regex mPointsRegex = new Regex(
			string.Format( CultureInfo.InvariantCulture, Properties.Resources.MeasureUpDown_PointsRegexFormat, mNumberRegexPart ),
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline );

		private static readonly Regex mInchesRegex = new Regex(
			string.Format( CultureInfo.InvariantCulture, Properties.Resources.MeasureUpDown_InchesRegexFormat, mNumberRegexPart ),
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline );

		#endregion


		#region Public Parse Methods

		/// <summary>
		/// Tries twips, then points, then inches, then a bare number, and the first match wins. The
		/// unit stays null for a bare number so the caller can apply its own display units. Returns
		/// false with a value of 0 when nothing matches or the captured text won't parse.
		/// </summary>
		public static bool TryParseMeasurement( string text, IFormatProvider provider, out MeasureUnit? unit, out decimal valueInUnit )
		{
			valueInUnit = 0;
			unit = null;

			Match match = mTwipsRegex.Match( text );
			if( match.Success )
			{
				unit = MeasureUnit.Twips;
				text = match.Groups["Value"].Value;
			}
			else
			{
				match = mPointsRegex.Match( text );
				if( match.Success )
				{
					unit = MeasureUnit.Points;
					text = match.Groups["Value"].Value;
				}
				else
				{
					match = mInchesRegex.Match( text );
					if( match.Success )
					{
						unit = MeasureUnit.Inches;
						text = match.Groups["Value"].Value;
					}
					else
					{
						match = mNumberRegex.Match( text );
						if( match.Success )
						{
							text = match.Groups["Value"].Value;
						}
						else
						{
							return false;
						}
					}
				}
			}

			// The captured text is parsed with the caller's culture; NumberStyles.Number allows a
			// sign, group separators and a decimal point but no exponent.
			return decimal.TryParse( text, NumberStyles.Number, provider, out valueInUnit );
		}

		/// <summary>
		/// Accepts a bare number first. Otherwise it builds an anchored pattern from displayFormat,
		/// whose first "{0}" marks the number, and fails if there is none. displayFormat must not
		/// be null on that path.
		/// </summary>
		public static bool TryParseValue( string text, string displayFormat, CultureInfo provider, out decimal value )
		{
			value = 0;

			// Try to parse the text as a simple number
			Match match = mNumberRegex.Match( text );
			if( match.Success )
			{
				text = match.Groups["Value"].Value;
			}
			else
			{
				const string formatStub = "{0}";

				// Check if the format string has the number placeholder
				int stubPos = displayFormat.IndexOf( formatStub, StringComparison.Ordinal );
				if( stubPos == -1 )
				{
					return false;
				}

				// Use the format string to create a regex
				StringBuilder builder = new StringBuilder();
				builder.Append( "^\\s*" );
				if( stubPos > 0 )
				{
					// The prefix is trimmed and followed by optional whitespace, e.g. "Width: {0}"
					// gives a pattern starting ^\s*Width:\s* before the Value group.
					string prefix = displayFormat.Substring( 0, stubPos ).Trim();
					if( !string.IsNullOrEmpty( prefix ) )
					{
						builder.Append( Regex.Escape( prefix ) );
						builder.Append( "\\s*" );
					}
				}
				builder.Append( "(?<Value>" );
				builder.Append( Properties.Resources.MeasureUpDown_NumberRegexPart );
				builder.Append( ")\\s*" );
				// True when anything follows "{0}", e.g. "{0} cm" has stubPos 0 and length 6; the
				// suffix " cm" is appended untrimmed.
				if( stubPos < displayFormat.Length - 3 ) // the length of "{0}"
				{
					string suffix = displayFormat.Substring( stubPos + formatStub.Length );
					if( !string.IsNullOrEmpty( suffix ) )
					{
						builder.Append( Regex.Escape( suffix ) );
						builder.Append( "\\s*" );
					}
				}
				builder.Append( "$" );

				// See if the text matches the expected format
				match = Regex.Match( text, builder.ToString(), RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline );
				if( match.Success )
				{
					text = match.Groups["Value"].Value;
				}
				else
				{
					return false;
				}
			}

			// Parse the number part
			return decimal.TryParse( text, NumberStyles.Number, provider, out value );
		}

		#endregion


		#region Public Convert Methods


		public static string ToString( int value, MeasureUnit units, int decimalPlaces )
		{
			return ToString( ( decimal )value, units, decimalPlaces );
		}
		public static string ToString( double value, MeasureUnit units, int decimalPlaces )
		{
			// Casting a double outside decimal's range, or NaN, throws OverflowException.
			return ToString( ( decimal )value, units, decimalPlaces );
		}
		public static string ToString( float value, MeasureUnit units, int decimalPlaces )
		{
			return ToString( ( decimal )value, units, decimalPlaces );
		}
		/// <summary>
		/// Converts a measurement into a string
		/// </summary>
		/// <param name="value">The mesaurement value to be formatted</param>
		/// <param name="units">The units for the measurement</param>
		/// <param name="decimalPlaces">The number of decimal places to include</param>
		/// <returns></returns>
		public static string ToString( decimal value, MeasureUnit units, int decimalPlaces )
		{
			// The number format keeps up to decimalPlaces digits and drops trailing zeros, e.g. 2
			// places gives {0:0.##}, so 1.50 shows as 1.5 and 2 shows as 2.
			return string.Format(
				CultureInfo.CurrentCulture,
				getValueFormat( units, "{0:0." + new string( '#', decimalPlaces ) + "}" ),
				value );
		}
		/// <summary>
		/// Wraps a format <see cref="String"/> for a number with the unit format
		/// </summary>
		/// <param name="units"></param>
		/// <param name="valueTextFormat"></param>
		/// <returns></returns>
		private static string getValueFormat( MeasureUnit units, string valueTextFormat )
		{
			// The unit format receives the number format as its argument, so the result is itself
			// a format string that ToString fills with the value. NoUnit and any other value use
			// the no-unit format.
			switch( units )
			{
				case MeasureUnit.Twips:
					return string.Format( CultureInfo.CurrentCulture, Properties.Resources.MeasureUpDown_TwipsFormatFormat, valueTextFormat );
				case MeasureUnit.Points:
					return string.Format( CultureInfo.CurrentCulture, Properties.Resources.MeasureUpDown_PointsFormatFormat, valueTextFormat );
				case MeasureUnit.Inches:
					return string.Format( CultureInfo.CurrentCulture, Properties.Resources.MeasureUpDown_InchesFormatFormat, valueTextFormat );
				default:
					return string.Format( CultureInfo.CurrentCulture, Properties.Resources.MeasureUpDown_NoFormatFormat, valueTextFormat );
			}
		}

		public static int Convert( int value, MeasureUnit fromUnit, MeasureUnit toUnit )
		{
			// Rounds the decimal result with Math.Round's default to-even rule, e.g. 30 twips is
			// 1.5 points and becomes 2, while 50 twips is 2.5 and also becomes 2.
			return ( int )Math.Round( Convert( ( decimal )value, fromUnit, toUnit ) );
		}
		public static double Convert( double value, MeasureUnit fromUnit, MeasureUnit toUnit )
		{
			return ( double )Convert( ( decimal )value, fromUnit, toUnit );
		}
		public static float Convert( float value, MeasureUnit fromUnit, MeasureUnit toUnit )
		{
			return ( float )Convert( ( decimal )value, fromUnit, toUnit );
		}

		/// <summary>
		/// Converts a measurement from one unit to another
		/// </summary>
		/// <param name="value"></param>
		/// <param name="fromUnit"></param>
		/// <param name="toUnit"></param>
		/// <returns></returns>
		public static decimal Convert( decimal value, MeasureUnit fromUnit, MeasureUnit toUnit )
		{
			// Uses 20 twips per point, 1440 per inch and 72 points per inch, e.g. 720 twips is 36
			// points or 0.5 inches. Same-unit pairs and any pair involving NoUnit return the value
			// unchanged.
			if( fromUnit == MeasureUnit.Twips )
			{
				if( toUnit == MeasureUnit.Points )
				{
					return value / 20;
				}
				else if( toUnit == MeasureUnit.Inches )
				{
					return value / DocumentUtility.TwipsPerInch;
				}
				else
				{
					return value;
				}
			}
			else if( fromUnit == MeasureUnit.Points )
			{
				if( toUnit == MeasureUnit.Twips )
				{
					return value * 20;
				}
				else if( toUnit == MeasureUnit.Inches )
				{
					// Decimal division keeps about 28 significant digits, so 1 point becomes
					// 0.01388… inches and converting back may not give exactly 1.
					return value / DocumentUtility.PointsPerInch;
				}
				else
				{
					return value;
				}
			}
			else if( fromUnit == MeasureUnit.Inches )
			{
				if( toUnit == MeasureUnit.Twips )
				{
					return value * DocumentUtility.TwipsPerInch;
				}
				else if( toUnit == MeasureUnit.Points )
				{
					return value * DocumentUtility.PointsPerInch;
				}
				else
				{
					return value;
				}
			}
			else
			{
				return value;
			}
		}
		#endregion
	}

}
