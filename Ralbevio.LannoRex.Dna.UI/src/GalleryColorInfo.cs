/*
 * Holds a colour and its text description as one value-type entry for a colour gallery. Equals,
 * GetHashCode and both operators look only at the colour, so the description never affects
 * comparison or hashing.
 */
using System;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI {
    struct GalleryColorInfo : IEquatable<GalleryColorInfo> {
        private Color mColor;
        private string mDescription;

        public GalleryColorInfo(Color color, string description) {
            mColor = color;
            mDescription = description;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public Color Color {
            get { return mColor; }
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            set { mColor = value; }
        }

        public string Description {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            get { return mDescription; }
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            set { mDescription = value; }
        }

        #region IEquatable Members
        /// <summary>
        /// Null or any object that is not a boxed GalleryColorInfo compares unequal.
        /// </summary>
        public override bool Equals(object obj) {
            return ((obj is GalleryColorInfo)
                        ? Equals((GalleryColorInfo)obj)
                        : false);
        }
        



        public bool Equals(GalleryColorInfo other) {
            // The description is ignored, so (Red, "Red") equals (Red, "Crimson").
            return mColor == other.mColor;
        }
        
        public override int GetHashCode() {
            // The hash uses the colour alone, matching Equals, so equal entries always hash alike.
            return mColor.GetHashCode();
        }

        public static bool operator ==(GalleryColorInfo x, GalleryColorInfo y) {
            return x.Equals(y);
        }

        public static bool operator !=(GalleryColorInfo x, GalleryColorInfo y) {
            return !x.Equals(y);
        }
        #endregion
    }
}
