/*
 * Converts colours between RGB bytes and hue, saturation and luminance fractions, so a colour can
 * be adjusted in HSL and turned back into a Color. FromColor scales the channels to 0–1 and
 * derives the three fractions from the largest and smallest channel. ToColor rebuilds each channel
 * from the hue shifted by a third, with the alpha supplied by the caller.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI {
	/// <summary>
	/// Represents a color using the hue-saturation-luminance color representation scheme.
	/// </summary>
	internal struct Hsl {
		/// <summary>
		/// The hue value, as a fraction from 0.0 to 1.0.
		/// </summary>
		public double H;
		/// <summary>
		/// The saturation value, as a fraction from 0.0 to 1.0.
		/// </summary>
		public double S;
		/// <summary>
		/// The luminance value, as a fraction from 0.0 to 1.0.
		/// </summary>
		public double L;

		/// <summary>
		/// Creates an Hsl value from a Color structure.
		/// </summary>
		public static Hsl FromColor(Color color) {
			double r = color.R / 255.0;
			double g = color.G / 255.0;
			double b = color.B / 255.0;
			double max = Math.Max(
                            Math.Max(r, g), b);
			double min = Math.Min(
                            Math.Min(r, g), b);
			double delta = max - min;
			double h, s;
			double l = (max + min) / 2;
			// Greys, black and white have max equal to min; hue and saturation are set to 0, which
			// also avoids dividing by a zero delta.
			if (max == min) {
				h = 0;
				s = 0;
			}
			else {
				// Hue is measured in sixths from the dominant channel. For example, pure red
				// 255,0,0 gives r 1, delta 1, h 0, l 0.5 and s = 1/(2-1) = 1.
				if (max == r) {
					if (g >= b)
						h = (g - b) / delta;
					else
						h = 6 + (g - b) / delta;
				}
				else if (max == g)
					h = 2 + (b - r) / delta;
				else
					h = 4 + (r - g) / delta;
				h = h / 6.0;
				if (h < 0)
					h++;
				if (l < 0.5)
					s = delta / (max + min);
				else
					s = delta / (2 - (max + min));
			}
			return new Hsl(h, s, l);
		}

		/// <summary>
		/// Creates an Hsl color from its H, S, and L values.
		/// </summary>
		/// <param name="h">The hue value.</param>
		/// <param name="s">The saturation value.</param>
		/// <param name="l">The luminance value.</param>
		public Hsl(double h, double s, double l) {
			this.H = h;
			this.S = s;
			this.L = l;
		}

		/// <summary>
		/// Converts this HSL value to a Color structure.
		/// </summary>
		/// <param name="a">The alpha value of the resulting color.</param>
		public Color ToColor(byte a) {
			double h = this.H;
			double s = this.S;
			double l = this.L;
			double m1;
			if (l < 0.5)
				m1 = l * (1 + s);
			else
				m1 = l + s - l * s;
			double m2 = 2 * l - m1;
			double rh = h;
			// Red uses hue plus a third. For H 0, S 1, L 0.5: m1 is 1 and m2 is 0, red at 1/3
			// gives 255, green at 0 gives 0, and blue at -1/3 wraps to 2/3 and gives 0, so 255,0,0
			// comes back.
			double r = getColorComponent(m1, m2, rh + (1.0 / 3));
			double g = getColorComponent(m1, m2, rh);
			double b = getColorComponent(m1, m2, rh - (1.0 / 3));
			return Color.FromArgb(a, (byte)(r), (byte)(g), (byte)(b));
		}

		/// <summary>
		/// Gets one of RGB components for this color from its hue value.
		/// </summary>
		/// <param name="q">A provisional intensity, based on the luminance and saturation values
		/// of this color.</param>
		/// <param name="p">A provisional intensity, based on the luminance and saturation values
		/// of this color.</param>
		/// <param name="tc">One of the hues, Hue+120 degrees, Hue, or Hue-120 degrees.</param>
		private static byte getColorComponent(double q, double p, double tc) {
			// Normalize to 0.0-1.0
			if (tc > 1)
				tc = tc - 1;
			else if (tc < 0)
				tc = tc + 1;

			// Piecewise ramp over the hue circle: rising below 1/6, flat at q up to 1/2, falling
			// until 2/3, then flat at p.
			if (tc < 1.0 / 6.0) {
				// The byte casts truncate rather than round, so an intensity of 0.5 yields 127.
				return (byte)(((p + ((q - p) * 6) * (tc))) * 255.0);
			}
			else if (tc < 1.0 / 2.0) {
				return (byte)((q) * 255.0);
			}
			else if (tc < 2.0 / 3.0) {
				return (byte)((p + ((q - p) * 6) * (2.0 / 3.0 - tc)) * 255.0);
			}
			else {
				return (byte)((p) * 255.0);
			}
		}
	}
}
