using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Stores information about a color.
	/// The channels are 8 bit and unmanaged color stored with a device dependent ARGB value.
	/// This means that the colors can be used in color management supported environments
	/// such as the Windows Presentation Framework by specifying <see cref="Colorspace.DeviceN"/>.
	/// </summary>
	public struct ColorInfo : IEquatable<ColorInfo>
	{
		/// <summary>
		/// The format of the XML string prepended to the color stored in 16-radix.
		/// </summary>
		private const string FormatPrefix = "#";

		/// <summary>
		/// Raw storage for the actual data converted to ulong for easy shifting.
		/// </summary>
		private ulong mData;

		internal static ColorInfo FromXmlContentString(string value)
		{
			if (value.StartsWith(FormatPrefix, StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(FormatPrefix.Length);

				long colorValue = long.Parse(value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
				return new ColorInfo(colorValue);
			}
			else
			{
				throw new FormatException();
			}
		}

		/// <overloads>
		/// Initializes a new ColorInfo structure.
		/// </overloads>
		/// <param name="a">Alpha channel.</param>
		/// <param name="r">Red channel.</param>
		/// <param name="g">Green channel.</param>
		/// <param name="b">Blue channel.</param>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly")]
		public ColorInfo(byte a, byte r, byte g, byte b) : this((long)((int)r | (int)g << 8 | (int)b << 16 | (int)a << 24))
		{
		}

		/// <summary>
		/// Initializes a new ColorInfo structure.
		/// </summary>
		/// <param name="colorValue">The color value to set. Only 32 bits will be used and other will be ignored,
		/// i.e. <c>ColorInfo.ColorValue == (uint)initializationValue</c>.</param>
		private ColorInfo(long colorValue)
		{
			// Although we operate with a long on this argument, we actually only use the last four
			// bytes of it. And we'd like to have an unsigned type.
			mData = (ulong)colorValue & 0xFFFFFFFF;
		}

		/// <summary>
		/// Gets the red channel.
		/// </summary>
		public byte R
		{
			get { return (byte)(mData & 0xFF); }
		}

		/// <summary>
		/// Gets the green channel.
		/// </summary>
		public byte G
		{
			get { return (byte)((mData >>  8) & 0xFF); }
		}

		/// <summary>
		/// Gets the blue channel.
		/// </summary>
		public byte B
		{
			get { return (byte)((mData >> 16) & 0xFF); }
		}

		/// <summary>
		/// Gets the alpha channel.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "A")]
		public byte A
		{
			get { return (byte)((mData >> 24) & 0xFF); }
		}

		/// <summary>
		/// Gets the "32-bit ARGB value" of this color as a <c>long</c>.
		/// Only 32 bits will be used and other will be ignored,
		/// i.e. <c>aColor.ColorValue == (uint)aColor.ColorValue</c>.
		/// </summary>
		internal long ColorValue
		{
			get { return (long)mData & 0xFFFFFFFF; }
		}

		#region Equality

		public override bool Equals(object obj)
		{
			return obj is ColorInfo && Equals((ColorInfo)obj);
		}

		public bool Equals(ColorInfo other)
		{
			return mData == other.mData;
		}

		public override int GetHashCode()
		{
			return mData.GetHashCode();
		}

		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly")]
		public static bool operator ==(ColorInfo x, ColorInfo y)
		{
			return x.Equals(y);
		}

		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly")]
		public static bool operator !=(ColorInfo x, ColorInfo y)
		{
			return !x.Equals(y);
		}

		#endregion

		internal string ToXmlContentString()
		{
			return string.Format(CultureInfo.InvariantCulture,
				"{0}{1:X8}",
				FormatPrefix,
				mData & 0xFFFFFFFF);
		}
	}
}
