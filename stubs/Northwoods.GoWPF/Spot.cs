/*
 * Stand-in for Northwoods GoXam's Spot (Northwoods.GoXam): a point relative to a rectangle, given
 * as a fraction of its width and height plus an absolute offset.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Northwoods.GoXam
{
	[System.ComponentModel.TypeConverter(typeof(SpotConverter))]
	public struct Spot : IEquatable<Spot>
	{
		private readonly double mX;
		private readonly double mY;
		private readonly double mOffsetX;
		private readonly double mOffsetY;

		public Spot(double x, double y)
			: this(x, y, 0, 0)
		{
		}

		public Spot(double x, double y, double offx, double offy)
		{
			mX = x;
			mY = y;
			mOffsetX = offx;
			mOffsetY = offy;
		}

		public double X { get { return mX; } }
		public double Y { get { return mY; } }

		/// <summary>True for the default (no spot) value.</summary>
		public bool IsNoSpot { get { return double.IsNaN(mX) || double.IsNaN(mY); } }

		public static readonly Spot None = new Spot(double.NaN, double.NaN);
		public static readonly Spot TopLeft = new Spot(0, 0);
		public static readonly Spot TopCenter = new Spot(0.5, 0);
		public static readonly Spot MiddleTop = TopCenter;
		public static readonly Spot MiddleLeft = new Spot(0, 0.5);
		public static readonly Spot Center = new Spot(0.5, 0.5);
		public static readonly Spot MiddleRight = new Spot(1, 0.5);
		public static readonly Spot BottomCenter = new Spot(0.5, 1);
		public static readonly Spot MiddleBottom = BottomCenter;
		public static readonly Spot BottomRight = new Spot(1, 1);

		/// <summary>The point this spot names within the given rectangle.</summary>
		public Point PointInRect(Rect r)
		{
			if (IsNoSpot)
				return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
			return new Point(r.X + mX * r.Width + mOffsetX, r.Y + mY * r.Height + mOffsetY);
		}

		public bool Equals(Spot other)
		{
			return mX.Equals(other.mX) && mY.Equals(other.mY) && mOffsetX.Equals(other.mOffsetX) && mOffsetY.Equals(other.mOffsetY);
		}

		public override bool Equals(object obj) { return obj is Spot && Equals((Spot)obj); }
		public override int GetHashCode() { return mX.GetHashCode() ^ (mY.GetHashCode() * 31) ^ mOffsetX.GetHashCode() ^ mOffsetY.GetHashCode(); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", mX, mY, mOffsetX, mOffsetY);
		}

		/// <summary>Reads "x y", "x y offx offy" or the name of a static spot such as "Center".</summary>
		public static Spot Parse(string s)
		{
			if (string.IsNullOrWhiteSpace(s))
				return None;
			var f = typeof(Spot).GetField(s.Trim(), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
			if (f != null)
				return (Spot)f.GetValue(null);
			string[] parts = s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			double[] v = new double[4];
			for (int i = 0; i < parts.Length && i < 4; i++)
				v[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);
			return new Spot(v[0], v[1], v[2], v[3]);
		}
	}

	/// <summary>Lets XAML write a Spot as text.</summary>
	public class SpotConverter : System.ComponentModel.TypeConverter
	{
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var s = value as string;
			return s != null ? Spot.Parse(s) : base.ConvertFrom(context, culture, value);
		}
	}
}
