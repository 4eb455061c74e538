/*
 * An immutable value pairing a spacing mode with an amount, which is twips for Exact and AtLeast
 * or a percentage for Percentage. It converts to and from a compact XML text form in which a
 * suffix marks the mode. Validation happens only in the constructor, which FromXmlContentString
 * also goes through, so parsed values obey the same limits as values built in code.
 */
using System;
using System.Xml;
using System.Globalization;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Defines a line spacing (leading) setting for a paragraph's text.
	/// </summary>
	public struct LineSpacing : IEquatable<LineSpacing>
	{
		private const string AtLeastSuffix = "+";
		private const string PercentageSuffix = "%";
		LineSpacingMode mMode;
		float mAmount;

		/// <summary>
		/// The suffix selects the mode: "150%" gives Percentage 150, "240+" gives AtLeast 240, and
		/// "240" gives Exact 240. XmlConvert parses the number culture-independently. Null or empty
		/// input throws FormatException, and number text XmlConvert can't parse also throws.
		/// </summary>
		internal static LineSpacing FromXmlContentString(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				LineSpacingMode mode;
				if (value.EndsWith(PercentageSuffix, StringComparison.Ordinal))
				{
					mode = LineSpacingMode.Percentage;
					value = value.Substring(0, value.Length - PercentageSuffix.Length);
				}
				else if (value.EndsWith(AtLeastSuffix, StringComparison.Ordinal))
				{
					mode = LineSpacingMode.AtLeast;
					value = value.Substring(0, value.Length - AtLeastSuffix.Length);
				}
				else
				{
					mode = LineSpacingMode.Exact;
				}

				float dpAmount = XmlConvert.ToSingle(value);
				return new LineSpacing(mode, dpAmount);
			}

			throw new FormatException();
		}

		/// <summary>
		/// Initializes a new line spacing setting.
		/// </summary>
		/// <param name="mode">The mode for the spacing setting.</param>
		/// <param name="amountInTwipsOrPercent">For <see cref="P:Mode"/> type <see cref="F:LineSpacingMode.Exact"/> and <see cref="F:LineSpacingMode.AtLeast"/>, a value measured in twentieths of a point (1/1440 inch).
		/// For <see cref="F:LineSpacingMode.Percentage"/>, a percentage value.</param>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Twips")]
		public LineSpacing(LineSpacingMode mode, float amountInTwipsOrPercent)
		{
			// Rejects integers cast to the enum that match no defined member, before any range
			// test.
			if (!Enum.IsDefined(typeof(LineSpacingMode), mode))
				throw new InvalidEnumArgumentException("mode", (int)mode, typeof(LineSpacingMode));

			// Percentage amounts must lie between 0 and 10000 inclusive; Exact and AtLeast amounts
			// only need to be non-negative.
			if (mode == LineSpacingMode.Percentage)
			{
				if (amountInTwipsOrPercent < 0 || amountInTwipsOrPercent > 10000)
					throw new ArgumentOutOfRangeException("amountInTwipsOrPercent", amountInTwipsOrPercent,
						string.Format(CultureInfo.CurrentCulture, Properties.Resources.ArgumentOutOfRangeException_MinMax, 1, 10000));
			}
			else
			{
				if (amountInTwipsOrPercent < 0)
					throw new ArgumentOutOfRangeException("amountInTwipsOrPercent", amountInTwipsOrPercent,
						string.Format(CultureInfo.CurrentCulture, Properties.Resources.ArgumentOutOfRangeException_MinMax, 20, 32000));
			}

			mMode = mode;
			mAmount = amountInTwipsOrPercent;
		}

		/// <summary>
		/// Gets the mode for this spacing setting.
		/// </summary>
		public LineSpacingMode Mode
		{
			get { return mMode; }
		}

		/// <summary>
		/// Gets the amount for this spacing setting.
		/// </summary>
		/// <remarks>
		/// For <see cref="P:Mode"/> type <see cref="F:LineSpacingMode.Exact"/> and <see cref="F:LineSpacingMode.AtLeast"/>, a value measured in twentieths of a point (1/1440 inch).
		/// For <see cref="F:LineSpacingMode.Percentage"/>, a percentage value.
		/// </remarks>
		public float Amount
		{
			get { return mAmount; }
		}

		/// <inheritdoc/>
		public bool Equals(LineSpacing other)
		{
			// Uses exact float comparison, so 12 and 12.000001 are different settings.
			return other.mMode == mMode && other.mAmount == mAmount;
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			return (obj is LineSpacing) && Equals((LineSpacing)obj);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			// Shifts the mode into higher bits so that equal amounts in different modes usually
			// hash differently.
			return mAmount.GetHashCode() ^ (mMode.GetHashCode() << 20);
		}

		/// <summary>
		/// Inverse of FromXmlContentString: XmlConvert writes the amount culture-independently and
		/// the suffix records the mode, so AtLeast 240 becomes "240+" and parses back to the same
		/// value.
		/// </summary>
		internal string ToXmlContentString()
		{
			string suffix;
			if (mMode == LineSpacingMode.Percentage)
				suffix = PercentageSuffix;
			else if (mMode == LineSpacingMode.AtLeast)
				suffix = AtLeastSuffix;
			else
				suffix = string.Empty;

			return XmlConvert.ToString(mAmount) + suffix;
		}

		/// <inheritdoc/>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
		public static bool operator ==(LineSpacing x, LineSpacing y)
		{
			return x.Equals(y);
		}

		/// <inheritdoc/>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
		public static bool operator !=(LineSpacing x, LineSpacing y)
		{
			return !x.Equals(y);
		}
	}
}
