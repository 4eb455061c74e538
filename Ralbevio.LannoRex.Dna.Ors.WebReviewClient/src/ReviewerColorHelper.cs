/*
 * Hands out a pair of colors per reviewer, a pale fill and a darker name color of the same hue,
 * and moves around the hue wheel on each call. The shared count advances by maxCount / Step per
 * call until Reset starts again from red. Step must be set to a positive value before GetColors is
 * used. hsltoRgb converts hue, saturation and lightness, each in 0..1, into an opaque Color.
 */
using System;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public static class ReviewerColorHelper
    {
        public static void Reset()
        {
            count = 0;
        }

        public static Color[] GetColors()
        {
            // Once count passes maxCount, every later reviewer gets hue 1.0.
            double hue = 1.0;
            if (count <= maxCount)
            {
                hue = (double)count / maxCount;
            }

            // Both colors share the hue at full saturation; lightness 0.7 gives the pale fill and
            // 0.4 the darker name color. For hue 0 the fill is (255, 102, 102) and the name color
            // is (204, 0, 0).
            Color returnColor = hsltoRgb(hue, 1, 0.7);
            Color nameColor = hsltoRgb(hue, 1, 0.4);

            // With Step = 7, each call adds Floor(21 / 7) = 3, so the hues run 0, 3/21, 6/21 and
            // so on.
            count += (int)Math.Floor(Convert.ToDouble(maxCount) / Convert.ToDouble(Step));

            return new Color[] { returnColor, nameColor };
        }

        static int maxCount = 21;
        static int count;

        internal static int Step;

        internal static Color hsltoRgb(double h, double sl, double l)
        {
            double v;
            double r, g, b;

            r = l;   // default to gray
            g = l;
            b = l;
            // v is the strongest channel for this lightness and saturation; when lightness is 0, v
            // is 0 and the gray default stays, which is black.
            v = (l <= 0.5) ? (l * (1.0 + sl)) : (l + sl - l * sl);
            if (v > 0)
            {
                double m;
                double sv;
                int sextant;
                double fract, vsf, mid1, mid2;

                // m is the weakest channel; fract places the hue between the two corner colors of
                // its sextant, and mid1 and mid2 are the rising and falling channels between m and
                // v.
                m = l + l - v;
                sv = (v - m) / v;
                h = (h * 6.0) % 6.0;
                // A hue of exactly 1.0 wraps round to 0 and gives sextant 0, the same red as hue 0.
                sextant = (int)h;
                fract = h - sextant;
                vsf = v * sv * fract;
                mid1 = m + vsf;
                mid2 = v - vsf;
                switch (sextant)
                {
                    case 0:
                        r = v;
                        g = mid1;
                        b = m;
                        break;
                    case 1:
                        r = mid2;
                        g = v;
                        b = m;
                        break;
                    case 2:
                        r = m;
                        g = v;
                        b = mid1;
                        break;
                    case 3:
                        r = m;
                        g = mid2;
                        b = v;
                        break;
                    case 4:
                        r = mid1;
                        g = m;
                        b = v;
                        break;
                    case 5:
                        r = v;
                        g = m;
                        b = mid2;
                        break;
                    default:
                        break;
                }
            }

            // Channels lie in 0..1, so scaling by 255 and rounding with Convert.ToByte gives
            // 0..255.
            byte rb = Convert.ToByte(r * 255.0d);
            byte gb = Convert.ToByte(g * 255.0d);
            byte bb = Convert.ToByte(b * 255.0d);

            return Color.FromArgb((byte)255, rb, gb, bb);
        }
    }
}
