/*
 * Stores a fixed sequence of WPF points and converts it to and from a compact text form of "x,y"
 * pairs joined by semicolons. XmlConvert does the number conversion in both directions, so the
 * text does not depend on the current culture. The list copies its input when it is built and
 * throws NotSupportedException from every IList member that would change it. The file also defines
 * a property attribute that carries a single undo flag and is compared by that flag's value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Xml;

namespace Ralbevio.LannoRex.Dna.Diagram {
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public sealed class PointList : IList<Point> {
        const char PointDivider = ';';
        const char XYDivider = ',';

        /// <summary>
        /// Null or empty text gives an empty list. Example: "1,2;3.5,4" splits into "1,2" and
        /// "3.5,4", which become (1,2) and (3.5,4).
        /// </summary>
        internal static PointList FromXmlString(String text) {
            if (String.IsNullOrEmpty(text)) return new PointList(new Point[0]);

            // get individual point strings (non-trimmed)
            String[] pointStrings = text.Split(new char[] { PointDivider }, StringSplitOptions.RemoveEmptyEntries);
            Point[] points = new Point[pointStrings.Length];
            int count = 0;
            for (int i = 0; i < points.Length; i++) {
                // find XYDivider
                int xyIndex = pointStrings[i].IndexOf(XYDivider);
                // Skips an entry with no comma, a leading comma or a trailing comma, so both
                // substrings below are non-empty; "3," and ",4" are both skipped.
                if (xyIndex <= 0 || xyIndex >= pointStrings[i].Length - 1) continue;
                // create point
                Debug.Assert(xyIndex > 0);
                var sx = pointStrings[i].Substring(0, xyIndex);
                double x = XmlConvert.ToDouble(sx);
                var sy = pointStrings[i].Substring(xyIndex + 1);
                double y = XmlConvert.ToDouble(sy);
                points[count++] = new Point(x, y);
            }
            Array.Resize(ref points, count);
            return new PointList(points);
        }

        /// <summary>
        /// Copies the sequence into a private array, so later changes to the source do not reach
        /// this list. Null gives an empty list.
        /// </summary>
        public PointList(IEnumerable<Point> list) {
            if (list != null) {
                mPoints = new List<Point>(list).ToArray();
            } else {
                mPoints = new Point[0];
            }
        }
        /// <summary>
        /// Also copies the params array, so the caller can change its own array afterwards without
        /// affecting the list.
        /// </summary>
        public PointList(params Point[] list) {
            if (list != null && list.Length > 0) {
                mPoints = new List<Point>(list).ToArray();
            } else {
                mPoints = new Point[0];
            }
        }

        /// <summary>
        /// Produces the text that FromXmlString reads, with no trailing separator. Points (1,2) and
        /// (3.5,4) give "1,2;3.5,4". An empty list gives an empty string, which reads back as an
        /// empty list.
        /// </summary>
        internal String ToXmlString() {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < mPoints.Length; i++) {
                if (i > 0)
                    sb.Append(PointDivider);
                sb.Append(XmlConvert.ToString(mPoints[i].X));
                sb.Append(XYDivider);
                sb.Append(XmlConvert.ToString(mPoints[i].Y));
            }
            return sb.ToString();
        }

        #region IList<Point> interface
        public Point this[int index] {
            get { return mPoints[index]; }
        }

        int IList<Point>.IndexOf(Point item) {
            return Array.IndexOf(mPoints, item);
        }

        /// <summary>
        /// Every member that would change the list throws NotSupportedException, which matches
        /// IsReadOnly returning true.
        /// </summary>
        void IList<Point>.Insert(int index, Point item) {
            throw new NotSupportedException();
        }

        void IList<Point>.RemoveAt(int index) {
            throw new NotSupportedException();
        }

        Point IList<Point>.this[int index] {
            get { return mPoints[index]; }
            set { throw new NotSupportedException(); }
        }

        void ICollection<Point>.Add(Point item) {
            throw new NotSupportedException();
        }

        void ICollection<Point>.Clear() {
            throw new NotSupportedException();
        }

        bool ICollection<Point>.Contains(Point item) {
            return (Array.IndexOf(mPoints, item) != -1);
        }

        /// <summary>
        /// Copies all points starting at arrayIndex; Array.Copy throws if the target is null or too
        /// short.
        /// </summary>
        void ICollection<Point>.CopyTo(Point[] array, int arrayIndex) {
            Array.Copy(mPoints, 0, array, arrayIndex, mPoints.Length);
        }

        public int Count {
            get { return mPoints.Length; }
        }

        bool ICollection<Point>.IsReadOnly {
            get { return true; }
        }

        bool ICollection<Point>.Remove(Point item) {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return mPoints.GetEnumerator();
        }

        IEnumerator<Point> IEnumerable<Point>.GetEnumerator() {
            foreach (Point p in mPoints) {
                yield return p;
            }
        }
        #endregion

        private Point[] mPoints;
    }

    /// <summary>
    /// The attribute carries a single flag that is fixed at construction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    internal sealed class SupportsDiagramCollectionUndoAttribute : Attribute {
        public SupportsDiagramCollectionUndoAttribute(bool supportsUndo) {
            mSupportsUndo = supportsUndo;
        }

        public bool SupportsUndo {
            get { return mSupportsUndo; }
        }

        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        public static readonly SupportsDiagramCollectionUndoAttribute Default = new SupportsDiagramCollectionUndoAttribute(false);

        /// <summary>
        /// Only the flag is compared, and the hash code uses the same flag, so any instance built
        /// with false equals Default.
        /// </summary>
        public override bool Equals(object obj) {
            SupportsDiagramCollectionUndoAttribute other = obj as SupportsDiagramCollectionUndoAttribute;
            if (other == null) return false;
            if (mSupportsUndo != other.mSupportsUndo) return false;
            return true;
        }
        public override int GetHashCode() {
            return mSupportsUndo.GetHashCode();
        }

        private readonly bool mSupportsUndo;
    }
}
