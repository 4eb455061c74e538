/*
 * Builds a frozen preview picture of table-cell borders from twenty-two bound values: two
 * selection flags, the image width and height, and a size, line style and colour for each of six
 * edges. Convert checks and unpacks the values, createBorders picks one of four layout methods,
 * and each layout asks StyleRenderer objects to draw edge bands and then the corners and crossings
 * where edges meet. A junction gets its own joined drawing only when both edges there have equal
 * size and style; otherwise one band runs straight through it. Renderers come from a lazily filled
 * table of constructors, and each must be initialized before its ActualSize is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.XtraRichEdit.API.Native;
using System.Reflection;
namespace Ralbevio.LannoRex.Dna.UI.Converters
{
    /// <summary>
    /// Only Convert is implemented, and ConvertBack throws. The two internal static helpers let
    /// other code measure a border's thickness and draw one horizontal sample line, using the same
    /// renderers as the full preview.
    /// </summary>
    internal class TableBorderLineStyleConverter : IMultiValueConverter
    {
        /// <summary>
        /// The numeric values index the six size/style/colour slots and the renderer array, and
        /// Convert reads the binding values in this same order, so reordering members changes which
        /// bound value feeds which edge. For example InnerHorizontal is 4, so its size, style and
        /// colour arrive at values[16], values[17] and values[18].
        /// </summary>
        enum Border
        {
            Left,
            Top,
            Right,
            Bottom,
            InnerHorizontal,
            InnerVertical,
        }
        #region IMultiValueConverter Members
        /// <summary>
        /// Maps each supported line style to the parameterless constructor of its renderer class.
        /// getRendererCtorTable fills it once on first use, and all instances then share it. Each
        /// lookup invokes the constructor, so every renderer is a new object.
        /// </summary>
        static Dictionary<TableBorderLineStyle, ConstructorInfo> mRendererCtorTable;
        /// <summary>
        /// Returns the total drawn thickness of a border of the given size and style, the same
        /// figure the preview uses as ActualSize for layout. The renderer is built with usable
        /// false, so it is never initialized and only its size formula runs, on the converted size.
        /// For example a Double style whose converted size is 1 gives 1 + 1 + 1 = 3, and a Single
        /// style whose converted size is 2.5 gives 2.
        /// </summary>
        internal static double GetActualBorderSize(float size, TableBorderLineStyle style)
        {
            StyleRenderer renderer = getRenderer(size, style, new ColorInfo(), false, Colors.Transparent);
            double convertedValue = DocumentUtility.TwipsToPixels(size);
            return renderer.GetActualSize(convertedValue);
        }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Exactly 4 + 6 * 3 = 22 values are required: four layout values, then one
            // size/style/colour triple per Border member. Any other count, or a null array,
            // returns Binding.DoNothing, which leaves the binding target unchanged.
            if ((values == null) || (values.Length != 4 + 6 * 3))
                return Binding.DoNothing;
            // The two flags must be boxed bools and the width and height boxed doubles. An int or
            // a float in these slots is rejected rather than converted.
            if (!(values[0] is bool) || !(values[1] is bool) || !(values[2] is double) || !(values[3] is double))
                return Binding.DoNothing;
            bool multirow = (bool)values[0];
            bool multicol = (bool)values[1];
            double width = (double)values[2];
            double height = (double)values[3];
            // These are parallel arrays indexed by Border. A null size or style later makes
            // getRenderer return a DefaultRenderer drawn in the system grey text colour with width
            // 4.
            float?[] sizes = new float?[6];
            TableBorderLineStyle?[] styles = new TableBorderLineStyle?[6];
            ColorInfo?[] colors = new ColorInfo?[6];
            for (int i = 0; i < 6; i++)
            {
                // Triple i starts at 4 + 3i. For Border.Right (2) that is values[10] for the size,
                // values[11] for the style and values[12] for the colour.
                int index = 4 + i * 3;
                // The size must be a boxed float exactly. A boxed double is neither float nor
                // null, so it ends the whole conversion with Binding.DoNothing.
                if (values[index] is float)
                    sizes[i] = (float)(values[index]);
                else if (values[index] == null)
                    sizes[i] = null;
                else
                    return Binding.DoNothing;
                if (values[index + 1] is TableBorderLineStyle)
                    styles[i] = (TableBorderLineStyle)(values[index + 1]);
                else if (values[index + 1] == null)
                    styles[i] = null;
                else
                    return Binding.DoNothing;
                // The colour comes from the third slot of the triple. A null left in colors makes
                // getRenderer fall back to the system grey text colour.
                if (values[index + 2] is ColorInfo)
                    colors[i] = (ColorInfo)(values[index + 2]);
                else if (values[index + 2] == null)
                    colors[i] = null;
                else
                    return Binding.DoNothing;
            }
            // All values have passed their type checks, so only drawing is left, and the result is
            // a frozen ImageSource.
            return createBorders(multirow, multicol, width, height, sizes, styles, colors);
        }
        #endregion
        /// <summary>
        /// Draws one horizontal band of the given style, starting at the origin and running for
        /// width units, as a sample of a single line style. The renderer gets Colors.Transparent as
        /// its background, so no background strip is painted and only the strokes appear; the image
        /// height follows the drawn content. A width of zero or less gives an empty frozen image.
        /// </summary>
        internal static ImageSource CreateHorizontalBorderImage(double width, float size, TableBorderLineStyle style, ColorInfo color)
        {
            DrawingGroup drawingGroup = new DrawingGroup();
            if (width > 0)
            {
                using (DrawingContext context = drawingGroup.Open())
                {
                    StyleRenderer renderer = getRenderer(size, style, color, true, Colors.Transparent);
                    renderer.DrawHorizontalLine(context, 0, 0, width);
                }
            }
            // Freezing the group and then the image makes both read-only and shareable across
            // threads, and nothing is drawn into them after this point.
            drawingGroup.Freeze();
            DrawingImage result = new DrawingImage(drawingGroup);
            result.Freeze();
            return result;
        }
        /// <summary>
        /// Fills the full width by height with the window brush, builds one renderer per edge, and
        /// passes them to the layout that fits the flags. Both flags give a three-by-three grid of
        /// junctions, multirow alone adds only an inner horizontal line, multicol alone only an
        /// inner vertical line, and neither draws a single cell. A width or height of zero or less
        /// skips all drawing and returns an empty frozen image.
        /// </summary>
        ImageSource createBorders(bool multirow, bool multicol, double width, double height, float?[] sizes, TableBorderLineStyle?[] styles, ColorInfo?[] colors)
        {
            DrawingGroup drawingGroup = new DrawingGroup();
            if ((width > 0) && (height > 0))
            {
                using (DrawingContext context = drawingGroup.Open())
                {
					// The background goes down first, so every later band, which paints its own
					// window-coloured strip under its strokes, sits on the same surface.
					context.DrawRectangle(SystemColors.WindowBrush, null, new Rect(0, 0, width, height));
                    // The renderers array is indexed by Border like sizes and styles, and the
                    // layout methods depend on that to pick each edge's renderer.
                    StyleRenderer[] renderers = getStyleRenderers(sizes, styles, colors);
                    if (multirow)
                    {
                        if (multicol)
                            createBordersFull(context, width, height, sizes, styles, colors, renderers);
                        else
                            createBordersMultirow(context, width, height, sizes, styles, colors, renderers);
                    }
                    else
                    {
                        if (multicol)
                            createBordersMulticol(context, width, height, sizes, styles, colors, renderers);
                        else
                            createBordersSimple(context, width, height, sizes, styles, colors, renderers);
                    }
                }
            }
            drawingGroup.Freeze();
            DrawingImage result = new DrawingImage(drawingGroup);
            result.Freeze();
            return result;
        }
        /// <summary>
        /// Draws the two-by-two layout: four outer edges, one inner horizontal and one inner
        /// vertical line, meeting at nine junctions. Each edge is a band of its renderer's
        /// ActualSize. Where the two edges at a junction match, the bands stop short of it and one
        /// renderer draws the junction afterwards. Where they don't match, the top or bottom band,
        /// or a continuous vertical band, runs straight through.
        /// </summary>
        void createBordersFull(DrawingContext context, double width, double height, float?[] sizes, TableBorderLineStyle?[] styles, ColorInfo?[] colors, StyleRenderer[] renderers)
        {
            // The nine junctions are in reading order: [0] upper left, [1] upper centre, [2] upper
            // right, [3] middle left, [4] centre, [5] middle right, [6] lower left, [7] lower
            // centre, [8] lower right. Each entry is true when its two edges share size and style.
            // Colour is not compared, so two matching edges of different colours still get a
            // joined junction in one renderer's colour.
            bool[] matchTable = new bool[]
            {
                matches(sizes, styles, Border.Left, Border.Top),
                matches(sizes, styles, Border.InnerVertical, Border.Top),
                matches(sizes, styles, Border.Right, Border.Top),
                matches(sizes, styles, Border.InnerHorizontal, Border.Left),
                matches(sizes, styles, Border.InnerHorizontal, Border.InnerVertical),
                matches(sizes, styles, Border.InnerHorizontal, Border.Right),
                matches(sizes, styles, Border.Left, Border.Bottom),
                matches(sizes, styles, Border.InnerVertical, Border.Bottom),
                matches(sizes, styles, Border.Right, Border.Bottom),
            };
            // box11_top and box11_bottom hold the x range of the left edge band, box12_left and
            // box12_right that of the centred inner vertical band, and box13_left and box13_right
            // that of the right edge band. The box21, box22 and box23 values hold the y ranges of
            // the top, inner horizontal and bottom bands. Example: width 100, Left ActualSize 1,
            // InnerVertical 3 and Right 1 give x ranges 0..1, 48.5..51.5 and 99..100.
            double box11_top = 0;
            double box11_bottom = renderers[(int)Border.Left].ActualSize;
            double box12_left = (width - renderers[(int)Border.InnerVertical].ActualSize) / 2;
            double box12_right = box12_left + renderers[(int)Border.InnerVertical].ActualSize;
            double box13_left = width - renderers[(int)Border.Right].ActualSize;
            double box13_right = width;
            double box21_top = 0;
            double box21_bottom = renderers[(int)Border.Top].ActualSize;
            // The inner horizontal band is centred vertically: height 60 with an InnerHorizontal
            // ActualSize of 2 gives box22 from 29 to 31. Fractional positions such as 48.5 are
            // left to the guideline sets each drawing pushes.
            double box22_top = (height - renderers[(int)Border.InnerHorizontal].ActualSize) / 2;
            double box22_bottom = box22_top + renderers[(int)Border.InnerHorizontal].ActualSize;
            double box23_top = height - renderers[(int)Border.Bottom].ActualSize;
            // Top edge: when the upper centre junction matches, the band is drawn in two pieces
            // that leave box12_left..box12_right free for DrawUpperCenterIntersection. Each piece
            // stops short of a matching outer corner (box11_bottom or box13_left) and otherwise
            // runs to the image edge (box11_top or box13_right). The vertical bands always start
            // at box21_bottom, so the top band alone covers a non-matching corner.
            if (matchTable[1])
            {
                if (matchTable[0])
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_bottom, box12_left);
                else
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_top, box12_left);
                if (matchTable[2])
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box12_right, box13_left);
                else
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box12_right, box13_right);
            }
            else
            {
                if (matchTable[0])
                {
                    if (matchTable[2])
                        renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_bottom, box13_left);
                    else
                        renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_bottom, box13_right);
                }
                else
                {
                    if (matchTable[2])
                        renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_top, box13_left);
                    else
                        renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_top, box13_right);
                }
            }
            // The bottom edge uses the same four-way choice as the top edge. Entries 7, 6 and 8
            // take the places of 1, 0 and 2, and the band sits at box23_top.
            if (matchTable[7])
            {
                if (matchTable[6])
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_bottom, box12_left);
                else
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_top, box12_left);
                if (matchTable[8])
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box12_right, box13_left);
                else
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box12_right, box13_right);
            }
            else
            {
                if (matchTable[6])
                {
                    if (matchTable[8])
                        renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_bottom, box13_left);
                    else
                        renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_bottom, box13_right);
                }
                else
                {
                    if (matchTable[8])
                        renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_top, box13_left);
                    else
                        renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_top, box13_right);
                }
            }
            // Vertical bands always run from box21_bottom to box23_top, so they never overlap the
            // top or bottom bands. When the inner horizontal line meets the left edge with a
            // matching style, the band splits around box22_top..box22_bottom to make room for
            // DrawMiddleLeftIntersection. Otherwise it runs through, and the inner horizontal line
            // ends against it.
            if (matchTable[3])
            {
                renderers[(int)Border.Left].DrawVerticalLine(context, box11_top, box21_bottom, box22_top);
                renderers[(int)Border.Left].DrawVerticalLine(context, box11_top, box22_bottom, box23_top);
            }
            else
                renderers[(int)Border.Left].DrawVerticalLine(context, box11_top, box21_bottom, box23_top);
            if (matchTable[5])
            {
                renderers[(int)Border.Right].DrawVerticalLine(context, box13_left, box21_bottom, box22_top);
                renderers[(int)Border.Right].DrawVerticalLine(context, box13_left, box22_bottom, box23_top);
            }
            else
                renderers[(int)Border.Right].DrawVerticalLine(context, box13_left, box21_bottom, box23_top);
            // The inner vertical band splits at the centre only when the centre junction matches.
            // Otherwise it runs through the centre, and the inner horizontal pieces, which always
            // stop at box12_left and box12_right, butt against it.
            if (matchTable[4])
            {
                renderers[(int)Border.InnerVertical].DrawVerticalLine(context, box12_left, box21_bottom, box22_top);
                renderers[(int)Border.InnerVertical].DrawVerticalLine(context, box12_left, box22_bottom, box23_top);
            }
            else
                renderers[(int)Border.InnerVertical].DrawVerticalLine(context, box12_left, box21_bottom, box23_top);
            // The inner horizontal line never reaches into the outer columns. Whatever the
            // junction flags are, its two pieces span box11_bottom..box12_left and
            // box12_right..box13_left.
            renderers[(int)Border.InnerHorizontal].DrawHorizontalLine(context, box22_top, box11_bottom, box12_left);
            renderers[(int)Border.InnerHorizontal].DrawHorizontalLine(context, box22_top, box12_right, box13_left);
            // Junctions are drawn after all bands. Each is a square of the drawing renderer's
            // ActualSize at the gap's top-left. A match means equal size and style, so both
            // meeting bands share that ActualSize and the square fills the gap exactly. The
            // renderer, and so the colour, is fixed here: Top for the upper corners and upper
            // centre, Left for lower left, Bottom for lower right and lower centre, Left and Right
            // for the middle sides, and InnerHorizontal for the centre.
            if (matchTable[0])
                renderers[(int)Border.Top].DrawUpperLeftCorner(context, box11_top, box21_top);
            if (matchTable[2])
                renderers[(int)Border.Top].DrawUpperRightCorner(context, box13_left, box21_top);
            if (matchTable[6])
                renderers[(int)Border.Left].DrawLowerLeftCorner(context, box11_top, box23_top);
            if (matchTable[8])
                renderers[(int)Border.Bottom].DrawLowerRightCorner(context, box13_left, box23_top);
            if (matchTable[1])
                renderers[(int)Border.Top].DrawUpperCenterIntersection(context, box12_left, box21_top);
            if (matchTable[7])
                renderers[(int)Border.Bottom].DrawLowerCenterIntersection(context, box12_left, box23_top);
            if (matchTable[3])
                renderers[(int)Border.Left].DrawMiddleLeftIntersection(context, box11_top, box22_top);
            if (matchTable[5])
                renderers[(int)Border.Right].DrawMiddleRightIntersection(context, box13_left, box22_top);
            if (matchTable[4])
                renderers[(int)Border.InnerHorizontal].DrawMiddleCenterIntersection(context, box12_left, box22_top);
        }
        /// <summary>
        /// Draws one column with two rows: the outer edges plus one inner horizontal line, with six
        /// junctions and no inner vertical line. The same rules as in createBordersFull apply: a
        /// matching junction leaves a gap in the bands and is drawn afterwards, and a band runs
        /// through a non-matching one.
        /// </summary>
        void createBordersMultirow(DrawingContext context, double width, double height, float?[] sizes, TableBorderLineStyle?[] styles, ColorInfo?[] colors, StyleRenderer[] renderers)
        {
            // The junction order is [0] upper left, [1] upper right, [2] middle left, [3] middle
            // right, [4] lower left, [5] lower right.
            bool[] matchTable = new bool[]
            {
                matches(sizes, styles, Border.Left, Border.Top),
                matches(sizes, styles, Border.Right, Border.Top),
                matches(sizes, styles, Border.InnerHorizontal, Border.Left),
                matches(sizes, styles, Border.InnerHorizontal, Border.Right),
                matches(sizes, styles, Border.Left, Border.Bottom),
                matches(sizes, styles, Border.Right, Border.Bottom),
            };
            double box11_top = 0;
            double box11_bottom = renderers[(int)Border.Left].ActualSize;
            double box13_left = width - renderers[(int)Border.Right].ActualSize;
            double box13_right = width;
            double box21_top = 0;
            double box21_bottom = renderers[(int)Border.Top].ActualSize;
            double box22_top = (height - renderers[(int)Border.InnerHorizontal].ActualSize) / 2;
            double box22_bottom = box22_top + renderers[(int)Border.InnerHorizontal].ActualSize;
            double box23_top = height - renderers[(int)Border.Bottom].ActualSize;
            // With no upper centre junction, the top band needs only two choices. It starts at
            // box11_bottom when the upper left corner matches, or at 0 otherwise, and it ends at
            // box13_left when the upper right corner matches, or at width otherwise.
            if (matchTable[0])
            {
                if (matchTable[1])
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_bottom, box13_left);
                else
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_bottom, box13_right);
            }
            else
            {
                if (matchTable[1])
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_top, box13_left);
                else
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_top, box13_right);
            }
            if (matchTable[4])
            {
                if (matchTable[5])
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_bottom, box13_left);
                else
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_bottom, box13_right);
            }
            else
            {
                if (matchTable[5])
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_top, box13_left);
                else
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_top, box13_right);
            }
            // The inner horizontal line is drawn in one piece between the side bands, since no
            // inner vertical line crosses it.
            renderers[(int)Border.InnerHorizontal].DrawHorizontalLine(context, box22_top, box11_bottom, box13_left);
            if (matchTable[2])
            {
                renderers[(int)Border.Left].DrawVerticalLine(context, box11_top, box21_bottom, box22_top);
                renderers[(int)Border.Left].DrawVerticalLine(context, box11_top, box22_bottom, box23_top);
            }
            else
                renderers[(int)Border.Left].DrawVerticalLine(context, box11_top, box21_bottom, box23_top);
            if (matchTable[3])
            {
                renderers[(int)Border.Right].DrawVerticalLine(context, box13_left, box21_bottom, box22_top);
                renderers[(int)Border.Right].DrawVerticalLine(context, box13_left, box22_bottom, box23_top);
            }
            else
                renderers[(int)Border.Right].DrawVerticalLine(context, box13_left, box21_bottom, box23_top);
            if (matchTable[0])
                renderers[(int)Border.Top].DrawUpperLeftCorner(context, box11_top, box21_top);
            if (matchTable[1])
                renderers[(int)Border.Top].DrawUpperRightCorner(context, box13_left, box21_top);
            if (matchTable[4])
                renderers[(int)Border.Left].DrawLowerLeftCorner(context, box11_top, box23_top);
            if (matchTable[5])
                renderers[(int)Border.Bottom].DrawLowerRightCorner(context, box13_left, box23_top);
            if (matchTable[2])
                renderers[(int)Border.Left].DrawMiddleLeftIntersection(context, box11_top, box22_top);
            if (matchTable[3])
                renderers[(int)Border.Right].DrawMiddleRightIntersection(context, box13_left, box22_top);
        }
        /// <summary>
        /// Draws one row with two columns: the outer edges plus one inner vertical line, with six
        /// junctions on the top and bottom rows only. The side and inner vertical bands always run
        /// the full height between box21_bottom and box23_top, since no inner horizontal line
        /// crosses them.
        /// </summary>
        void createBordersMulticol(DrawingContext context, double width, double height, float?[] sizes, TableBorderLineStyle?[] styles, ColorInfo?[] colors, StyleRenderer[] renderers)
        {
            // The junction order is [0] upper left, [1] upper centre, [2] upper right, [3] lower
            // left, [4] lower centre, [5] lower right. This differs from createBordersFull, so an
            // index means a different junction in each method.
            bool[] matchTable = new bool[]
            {
                matches(sizes, styles, Border.Left, Border.Top),
                matches(sizes, styles, Border.InnerVertical, Border.Top),
                matches(sizes, styles, Border.Right, Border.Top),
                matches(sizes, styles, Border.Left, Border.Bottom),
                matches(sizes, styles, Border.InnerVertical, Border.Bottom),
                matches(sizes, styles, Border.Right, Border.Bottom),
            };
            double box11_top = 0;
            double box11_bottom = renderers[(int)Border.Left].ActualSize;
            double box12_left = (width - renderers[(int)Border.InnerVertical].ActualSize) / 2;
            double box12_right = box12_left + renderers[(int)Border.InnerVertical].ActualSize;
            double box13_left = width - renderers[(int)Border.Right].ActualSize;
            double box13_right = width;
            double box21_top = 0;
            double box21_bottom = renderers[(int)Border.Top].ActualSize;
            double box23_top = height - renderers[(int)Border.Bottom].ActualSize;
            if (matchTable[1])
            {
                if (matchTable[0])
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_bottom, box12_left);
                else
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_top, box12_left);
                if (matchTable[2])
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box12_right, box13_left);
                else
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box12_right, box13_right);
            }
            else
            {
                if (matchTable[0])
                {
                    if (matchTable[2])
                        renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_bottom, box13_left);
                    else
                        renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_bottom, box13_right);
                }
                else
                {
                    if (matchTable[2])
                        renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_top, box13_left);
                    else
                        renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_top, box13_right);
                }
            }
            // For the bottom band, [4] is the lower centre junction and [3] and [5] are the lower
            // corners. This mirrors how the top band uses [1], [0] and [2].
            if (matchTable[4])
            {
                if (matchTable[3])
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_bottom, box12_left);
                else
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_top, box12_left);
                if (matchTable[5])
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box12_right, box13_left);
                else
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box12_right, box13_right);
            }
            else
            {
                if (matchTable[3])
                {
                    if (matchTable[5])
                        renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_bottom, box13_left);
                    else
                        renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_bottom, box13_right);
                }
                else
                {
                    if (matchTable[5])
                        renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_top, box13_left);
                    else
                        renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_top, box13_right);
                }
            }
            renderers[(int)Border.Left].DrawVerticalLine(context, box11_top, box21_bottom, box23_top);
            renderers[(int)Border.Right].DrawVerticalLine(context, box13_left, box21_bottom, box23_top);
            renderers[(int)Border.InnerVertical].DrawVerticalLine(context, box12_left, box21_bottom, box23_top);
            if (matchTable[0])
                renderers[(int)Border.Top].DrawUpperLeftCorner(context, box11_top, box21_top);
            if (matchTable[2])
                renderers[(int)Border.Top].DrawUpperRightCorner(context, box13_left, box21_top);
            if (matchTable[3])
                renderers[(int)Border.Left].DrawLowerLeftCorner(context, box11_top, box23_top);
            if (matchTable[5])
                renderers[(int)Border.Bottom].DrawLowerRightCorner(context, box13_left, box23_top);
            if (matchTable[1])
                renderers[(int)Border.Top].DrawUpperCenterIntersection(context, box12_left, box21_top);
            if (matchTable[4])
                renderers[(int)Border.Bottom].DrawLowerCenterIntersection(context, box12_left, box23_top);
        }
        /// <summary>
        /// Draws one cell: four edges and four corners, with no inner lines.
        /// </summary>
        void createBordersSimple(DrawingContext context, double width, double height, float?[] sizes, TableBorderLineStyle?[] styles, ColorInfo?[] colors, StyleRenderer[] renderers)
        {
            // The order is [0] upper left, [1] upper right, [2] lower left, [3] lower right.
            // Entries 1 and 3 name their borders in the opposite order to the other layouts, which
            // changes nothing because matches compares both ways alike.
            bool[] matchTable = new bool[]
            {
                matches(sizes, styles, Border.Left, Border.Top),
                matches(sizes, styles, Border.Top, Border.Right),
                matches(sizes, styles, Border.Left, Border.Bottom),
                matches(sizes, styles, Border.Bottom, Border.Right),
            };
            double box11_top = 0;
            double box11_bottom = renderers[(int)Border.Left].ActualSize;
            double box13_left = width - renderers[(int)Border.Right].ActualSize;
            double box13_right = width;
            double box21_top = 0;
            double box21_bottom = renderers[(int)Border.Top].ActualSize;
            double box23_top = height - renderers[(int)Border.Bottom].ActualSize;
            if (matchTable[0])
            {
                if (matchTable[1])
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_bottom, box13_left);
                else
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_bottom, box13_right);
            }
            else
            {
                if (matchTable[1])
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_top, box13_left);
                else
                    renderers[(int)Border.Top].DrawHorizontalLine(context, box21_top, box11_top, box13_right);
            }
            // The bottom band makes the same choices as the top band (start at 0 or box11_bottom,
            // end at box13_left or width), driven by the two lower corners.
            if (matchTable[2])
            {
                if (matchTable[3])
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_bottom, box13_left);
                else
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_bottom, box13_right);
            }
            else
            {
                if (matchTable[3])
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_top, box13_left);
                else
                    renderers[(int)Border.Bottom].DrawHorizontalLine(context, box23_top, box11_top, box13_right);
            }
            // The side bands always span box21_bottom..box23_top, because the top and bottom bands
            // already cover, or leave gaps for, the corner squares.
            renderers[(int)Border.Left].DrawVerticalLine(context, box11_top, box21_bottom, box23_top);
            renderers[(int)Border.Right].DrawVerticalLine(context, box13_left, box21_bottom, box23_top);
            if (matchTable[0])
                renderers[(int)Border.Top].DrawUpperLeftCorner(context, box11_top, box21_top);
            if (matchTable[1])
                renderers[(int)Border.Top].DrawUpperRightCorner(context, box13_left, box21_top);
            if (matchTable[2])
                renderers[(int)Border.Left].DrawLowerLeftCorner(context, box11_top, box23_top);
            if (matchTable[3])
                renderers[(int)Border.Bottom].DrawLowerRightCorner(context, box13_left, box23_top);
        }
        /// <summary>
        /// Appends guideline offsets across a band starting at startOffset, one every half Size, up
        /// to and including ActualSize. Example: Size 2 and ActualSize 6 from 10 give 10, 11, ...,
        /// 16. A renderer of Size 0 adds only startOffset, which also keeps the loop from stepping
        /// by zero.
        /// </summary>
        void addGuidelineOffsets(StyleRenderer renderer, List<double> offsets, double startOffset)
        {
            if (renderer.Size > 0)
            {
                for (double offset = 0; offset <= renderer.ActualSize; offset += renderer.Size / 2)
                {
                    offsets.Add(startOffset + offset);
                }
            }
            else
                offsets.Add(startOffset);
        }
        /// <summary>
        /// Builds the six renderers in Border order. Before creating one, it looks back over
        /// earlier edges for an identical size, style and colour and reuses that instance. With
        /// four identical outer edges, Left's renderer also serves Top, Right and Bottom. New
        /// renderers paint the system window colour under their strokes, which covers whatever lies
        /// beneath each band.
        /// </summary>
        StyleRenderer[] getStyleRenderers(float?[] sizes, TableBorderLineStyle?[] styles, ColorInfo?[] colors)
        {
            StyleRenderer[] result = new StyleRenderer[6];
            for (int i = 0; i < result.Length; i++)
            {
                for (int j = i - 1; j >= 0; j--)
                {
                    if ((sizes[i] == sizes[j]) && (styles[i] == styles[j]) && ((colors[i] == colors[j]) || (colors[i] == null) && (colors[j] == null)))
                    {
                        result[i] = result[j];
                        break;
                    }
                }
                if (result[i] == null)
                    result[i] = getRenderer(sizes[i], styles[i], colors[i], true, SystemColors.WindowColor);
            }
            return result;
        }
        /// <summary>
        /// Returns true when two edges have equal size and equal style. Both are compared as
        /// nullables, so two unset values count as equal, and colour plays no part. A size mismatch
        /// returns false before the styles are read.
        /// </summary>
        bool matches(float?[] sizes, TableBorderLineStyle?[] styles, Border border1, Border border2)
        {
            float? size1 = sizes[(int)border1];
            float? size2 = sizes[(int)border2];
            if (size1 == size2)
            {
                TableBorderLineStyle? style1 = styles[(int)border1];
                TableBorderLineStyle? style2 = styles[(int)border2];
                return style1 == style2;
            }
            return false;
        }
        #region IMultiValueConverter Members
        /// <summary>
        /// Only one-way conversion is provided, and a two-way binding that tries to write back gets
        /// NotSupportedException.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// Picks and prepares the renderer for one edge, testing in this order. A missing size or
        /// style gives a DefaultRenderer in the system grey text colour with width 4, passed
        /// without conversion. A missing colour becomes that grey. A size of zero or less gives an
        /// EmptyRenderer of width 0. None or Nil gives an EmptyRenderer that keeps the converted
        /// width, so the space is still reserved. Any other style uses the constructor table, with
        /// DefaultRenderer for styles not in it. When usable is false nothing is initialized, and
        /// only GetActualSize may be called.
        /// </summary>
        private static StyleRenderer getRenderer(float? size, TableBorderLineStyle? style, ColorInfo? color, bool usable, Color backgroundColor)
        {
            if (!size.HasValue || !style.HasValue)
            {
                StyleRenderer result = new DefaultRenderer();
                if (usable)
                    result.Initialize(DocumentUtility.ToColorInfo(SystemColors.GrayTextColor), 4, backgroundColor);
                return result;
            }
            if (!color.HasValue)
                color = DocumentUtility.ToColorInfo(SystemColors.GrayTextColor);
            if (size.Value <= 0)
            {
                StyleRenderer result = new EmptyRenderer();
                if (usable)
                    result.Initialize(new ColorInfo(), 0, backgroundColor);
                return result;
            }
            if (style.Value == TableBorderLineStyle.None || style.Value == TableBorderLineStyle.Nil)
            {
                StyleRenderer result = new EmptyRenderer();
                if (usable)
                    result.Initialize(new ColorInfo(), DocumentUtility.TwipsToPixels(size.Value), backgroundColor);
                return result;
            }
            Dictionary<TableBorderLineStyle, ConstructorInfo> ctorTable = getRendererCtorTable();
            ConstructorInfo ctor;
            StyleRenderer renderer;
            // ctor.Invoke(null) runs the parameterless constructor, so each call gives a new
            // renderer; the table holds constructors, not instances.
            if (ctorTable.TryGetValue(style.Value, out ctor))
                renderer = (StyleRenderer)ctor.Invoke(null);
            else
                renderer = new DefaultRenderer();
            // Initialize receives the converted size, and InitializeCore then rounds it with
            // GetIntegerSize, so a converted 1.4 becomes a base Size of 1.
            if (usable)
                renderer.Initialize(color.Value, DocumentUtility.TwipsToPixels(size.Value), backgroundColor);
            return renderer;
        }
        /// <summary>
        /// Fills the static table on the first call and returns the same dictionary afterwards.
        /// Each style here may appear only once, because Dictionary.Add throws on a repeated key.
        /// getRenderer falls back to DefaultRenderer for styles not in the table.
        /// </summary>
        private static Dictionary<TableBorderLineStyle, ConstructorInfo> getRendererCtorTable()
        {
            if (mRendererCtorTable == null)
            {
                Dictionary<TableBorderLineStyle, ConstructorInfo> table = new Dictionary<TableBorderLineStyle, ConstructorInfo>();
                addRendererToTable(table, TableBorderLineStyle.Single, typeof(SingleRenderer));
                addRendererToTable(table, TableBorderLineStyle.Double, typeof(DoubleRenderer));
                addRendererToTable(table, TableBorderLineStyle.Triple, typeof(TripleRenderer));
                addRendererToTable(table, TableBorderLineStyle.ThickThinSmallGap, typeof(ThickThinSmallGapRenderer));
                addRendererToTable(table, TableBorderLineStyle.ThinThickSmallGap, typeof(ThinThickSmallGapRenderer));
                addRendererToTable(table, TableBorderLineStyle.ThinThickThinSmallGap, typeof(ThinThickThinSmallGapRenderer));
                addRendererToTable(table, TableBorderLineStyle.ThickThinMediumGap, typeof(ThickThinMediumGapRenderer));
                addRendererToTable(table, TableBorderLineStyle.ThinThickMediumGap, typeof(ThinThickMediumGapRenderer));
                addRendererToTable(table, TableBorderLineStyle.ThinThickThinMediumGap, typeof(ThinThickThinMediumGapRenderer));
                addRendererToTable(table, TableBorderLineStyle.ThickThinLargeGap, typeof(ThickThinLargeGapRenderer));
                addRendererToTable(table, TableBorderLineStyle.ThinThickLargeGap, typeof(ThinThickLargeGapRenderer));
                addRendererToTable(table, TableBorderLineStyle.ThinThickThinLargeGap, typeof(ThinThickThinLargeGapRenderer));
                addRendererToTable(table, TableBorderLineStyle.ThreeDEmboss, typeof(ThreeDEmbossRenderer));
                addRendererToTable(table, TableBorderLineStyle.Wave, typeof(WaveRenderer));
                addRendererToTable(table, TableBorderLineStyle.Dotted, typeof(DotRenderer));
                addRendererToTable(table, TableBorderLineStyle.Dashed, typeof(DashRenderer));
                addRendererToTable(table, TableBorderLineStyle.DotDash, typeof(DotDashRenderer));
                addRendererToTable(table, TableBorderLineStyle.DotDotDash, typeof(DotDotDashRenderer));
                mRendererCtorTable = table;
            }
            return mRendererCtorTable;
        }
        /// <summary>
        /// Stores the parameterless instance constructor that reflection finds for the given
        /// renderer type.
        /// </summary>
        private static void addRendererToTable(Dictionary<TableBorderLineStyle, ConstructorInfo> rendererTable, TableBorderLineStyle style, Type type)
        {
            rendererTable.Add(style, type.GetConstructor(new Type[0]));
        }

        #region StyleRenderer
        /// <summary>
        /// Base class for every line style. Each public Draw method first paints a background
        /// rectangle over the area it covers, then calls the matching Core method for the style's
        /// strokes, so subclasses draw only strokes. A renderer has two sizes: Size, the rounded
        /// base width returned by InitializeCore, and ActualSize, the full band thickness including
        /// all strokes and gaps, which the layouts use for positions. The coordinates passed in are
        /// always the top-left of the band or junction square.
        /// </summary>
        private abstract class StyleRenderer
        {
            protected abstract double GetActualSizeCore(double size);
            protected abstract double InitializeCore(Color color, double size);
            protected abstract void DrawHorizontalLineCore(DrawingContext context, double y, double x1, double x2);
            protected abstract void DrawVerticalLineCore(DrawingContext context, double x, double y1, double y2);
            protected abstract void DrawUpperLeftCornerCore(DrawingContext context, double x, double y);
            protected abstract void DrawUpperRightCornerCore(DrawingContext context, double x, double y);
            protected abstract void DrawLowerLeftCornerCore(DrawingContext context, double x, double y);
            protected abstract void DrawLowerRightCornerCore(DrawingContext context, double x, double y);
            protected abstract void DrawUpperCenterIntersectionCore(DrawingContext context, double x, double y);
            protected abstract void DrawLowerCenterIntersectionCore(DrawingContext context, double x, double y);
            protected abstract void DrawMiddleLeftIntersectionCore(DrawingContext context, double x, double y);
            protected abstract void DrawMiddleRightIntersectionCore(DrawingContext context, double x, double y);
            protected abstract void DrawMiddleCenterIntersectionCore(DrawingContext context, double x, double y);
            private Color mColor;
            /// <summary>
            /// The media colour converted from the ColorInfo given to Initialize.
            /// </summary>
            public Color Color { get { return mColor; } }
            private double mSize;
            /// <summary>
            /// The base width, taken from the return value of InitializeCore; it is 0 until
            /// Initialize runs.
            /// </summary>
            public double Size { get { return mSize; } }
            private double? mActualSize;
            /// <summary>
            /// Computed once from mSize and then cached. The first read must come after Initialize,
            /// because an earlier read would cache the value for a Size of 0. Renderers that
            /// getStyleRenderers shares between edges also share this cached value.
            /// </summary>
            public double ActualSize
            {
                get
                {
                    if (!mActualSize.HasValue)
                        mActualSize = GetActualSizeCore(mSize);
                    return mActualSize.Value;
                }
            }
            /// <summary>
            /// Created only when Initialize receives a background other than transparent. While it
            /// is null, drawBackground does nothing.
            /// </summary>
            private Brush mBackgroundBrush;
            /// <summary>
            /// Rounds a positive width to a whole number with a minimum of 1, and maps zero or
            /// negative widths to 0. Math.Round rounds halves to even, so 0.3 becomes 1, 2.5
            /// becomes 2 and 3.5 becomes 4.
            /// </summary>
            protected static double GetIntegerSize(double size)
            {
                if (size > 0)
                    return Math.Max(1, Math.Round(size));
                return 0;
            }
            /// <summary>
            /// Small gap and thin line widths are a seventh of the base size, so size 7 gives 1,
            /// and size 3 (0.43, which rounds to 0) is raised to 1.
            /// </summary>
            protected static double GetSmallGapSize(double baseSize)
            {
                return GetIntegerSize(baseSize / 7);
            }
            protected static double GetSmallLineSize(double baseSize)
            {
                return GetIntegerSize(baseSize / 7);
            }
            /// <summary>
            /// Medium gap and line widths are half the base size: size 4 gives 2, and size 3 gives
            /// 1.5, which rounds to 2.
            /// </summary>
            protected static double GetMediumGapSize(double baseSize)
            {
                return GetIntegerSize(baseSize / 2);
            }
            protected static double GetMediumLineSize(double baseSize)
            {
                return GetIntegerSize(baseSize / 2);
            }
            /// <summary>
            /// Large-gap styles use a quarter and an eighth of the base size for their two line
            /// widths. Size 8 gives 2 and 1, and any positive size gives at least 1.
            /// </summary>
            protected static double GetLargeGapThickLineSize(double baseSize)
            {
                return GetIntegerSize(baseSize / 4);
            }
            protected static double GetLargeGapThinLineSize(double baseSize)
            {
                return GetIntegerSize(baseSize / 8);
            }
            /// <summary>
            /// The emboss band is twice the base size, so size 2 gives 4.
            /// </summary>
            protected static double Get3DLineSize(double baseSize)
            {
                return GetIntegerSize(baseSize * 2);
            }
            /// <summary>
            /// The emboss gap is 0.35 of the base size, so size 2 gives 0.7, which rounds to 1.
            /// </summary>
            protected static double Get3DGapSize(double baseSize)
            {
                return GetIntegerSize(baseSize * 2 * 0.175);
            }
            /// <summary>
            /// Computes the band thickness for any size without touching the cached ActualSize.
            /// GetActualBorderSize relies on this for renderers that were never initialized.
            /// </summary>
            public double GetActualSize(double size)
            {
                return GetActualSizeCore(size);
            }
            /// <summary>
            /// Must run before any drawing or ActualSize read. The colour is converted first so
            /// InitializeCore can build frozen brushes and pens from it, and the value
            /// InitializeCore returns, the rounded size, becomes Size.
            /// </summary>
            public void Initialize(ColorInfo color, double size, Color backgroundColor)
            {
                mColor = DocumentUtility.ToMediaColor(color);
                mSize = InitializeCore(mColor, size);
                if (backgroundColor != Colors.Transparent)
                {
                    mBackgroundBrush = new SolidColorBrush(backgroundColor);
                    mBackgroundBrush.Freeze();
                }
            }
            /// <summary>
            /// Fills the rectangle from (x1, y1) to (x2, y2) with the background brush. A guideline
            /// set on its edges snaps the fill to device pixels, so no half-covered seams appear
            /// next to neighbouring bands.
            /// </summary>
            private void drawBackground(DrawingContext context, double x1, double y1, double x2, double y2)
            {
                if (mBackgroundBrush != null)
                {
                    context.PushGuidelineSet(new GuidelineSet(new double[] { x1, x2 }, new double[] { y1, y2 }));
                    context.DrawRectangle(mBackgroundBrush, null, new Rect(x1, y1, x2 - x1, y2 - y1));
                    context.Pop();
                }
            }
            /// <summary>
            /// A junction background is a square of side ActualSize, the same as the gap the
            /// layouts leave when two equal bands meet.
            /// </summary>
            private void drawBackgroundCorner(DrawingContext context, double x, double y)
            {
                drawBackground(context, x, y, x + ActualSize, y + ActualSize);
            }
            /// <summary>
            /// y is the top of the band and x1..x2 its horizontal extent. The background fills the
            /// full ActualSize height before the style's strokes go over it.
            /// </summary>
            public void DrawHorizontalLine(DrawingContext context, double y, double x1, double x2)
            {
                drawBackground(context, x1, y, x2, y + ActualSize);
                DrawHorizontalLineCore(context, y, x1, x2);
            }
            /// <summary>
            /// x is the left side of the band. As with horizontal lines, the background goes down
            /// first and the strokes follow.
            /// </summary>
            public void DrawVerticalLine(DrawingContext context, double x, double y1, double y2)
            {
                drawBackground(context, x, y1, x + ActualSize, y2);
                DrawVerticalLineCore(context, x, y1, y2);
            }
            /// <summary>
            /// Every junction method takes the same two steps: a background square of side
            /// ActualSize at (x, y), then the style's own join.
            /// </summary>
            public void DrawUpperLeftCorner(DrawingContext context, double x, double y)
            {
                drawBackgroundCorner(context, x, y);
                DrawUpperLeftCornerCore(context, x, y);
            }
            public void DrawUpperRightCorner(DrawingContext context, double x, double y)
            {
                drawBackgroundCorner(context, x, y);
                DrawUpperRightCornerCore(context, x, y);
            }
            public void DrawLowerLeftCorner(DrawingContext context, double x, double y)
            {
                drawBackgroundCorner(context, x, y);
                DrawLowerLeftCornerCore(context, x, y);
            }
            public void DrawLowerRightCorner(DrawingContext context, double x, double y)
            {
                drawBackgroundCorner(context, x, y);
                DrawLowerRightCornerCore(context, x, y);
            }
            public void DrawUpperCenterIntersection(DrawingContext context, double x, double y)
            {
                drawBackgroundCorner(context, x, y);
                DrawUpperCenterIntersectionCore(context, x, y);
            }
            public void DrawLowerCenterIntersection(DrawingContext context, double x, double y)
            {
                drawBackgroundCorner(context, x, y);
                DrawLowerCenterIntersectionCore(context, x, y);
            }
            public void DrawMiddleLeftIntersection(DrawingContext context, double x, double y)
            {
                drawBackgroundCorner(context, x, y);
                DrawMiddleLeftIntersectionCore(context, x, y);
            }
            public void DrawMiddleRightIntersection(DrawingContext context, double x, double y)
            {
                drawBackgroundCorner(context, x, y);
                DrawMiddleRightIntersectionCore(context, x, y);
            }
            public void DrawMiddleCenterIntersection(DrawingContext context, double x, double y)
            {
                drawBackgroundCorner(context, x, y);
                DrawMiddleCenterIntersectionCore(context, x, y);
            }
        }

        /// <summary>
        /// A solid line made of one stroke; Size and ActualSize are both the rounded width.
        /// </summary>
        private class SingleRenderer : StyleRenderer
        {
            private Brush mBrush;
            private Pen mPen;
            protected override double GetActualSizeCore(double size)
            {
                return GetIntegerSize(size);
            }
            protected override double InitializeCore(Color color, double size)
            {
                size = GetIntegerSize(size);
                mBrush = new SolidColorBrush(color);
                mBrush.Freeze();
                // The pen width equals Size, so one stroke fills the whole band.
                mPen = new Pen(mBrush, size);
                mPen.Freeze();
                return size;
            }
            /// <summary>
            /// The stroke runs along the band's centre line. Size 3 at y 10 draws at y 11.5 and
            /// covers 10 to 13, and the guideline set on 10 and 13 keeps those edges on pixel
            /// boundaries.
            /// </summary>
            protected override void DrawHorizontalLineCore(DrawingContext context, double y, double x1, double x2)
            {
                context.PushGuidelineSet(new GuidelineSet(new double[] { x1, x2 }, new double[] { y, y + Size }));
                y += Size / 2;
                context.DrawLine(mPen, new Point(x1, y), new Point(x2, y));
                context.Pop();
            }
            protected override void DrawVerticalLineCore(DrawingContext context, double x, double y1, double y2)
            {
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + Size }, new double[] { y1, y2 }));
                x += Size / 2;
                context.DrawLine(mPen, new Point(x, y1), new Point(x, y2));
                context.Pop();
            }
            /// <summary>
            /// Every corner and crossing of a single line is a filled square of side Size, since
            /// the bands meeting there are solid.
            /// </summary>
            private void drawCorner(DrawingContext context, double x, double y)
            {
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + Size }, new double[] { y, y + Size }));
                context.DrawRectangle(mBrush, null, new Rect(x, y, Size, Size));
                context.Pop();
            }
            protected override void DrawUpperLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
            protected override void DrawUpperRightCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
            protected override void DrawLowerLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
            protected override void DrawLowerRightCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
            protected override void DrawUpperCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
            protected override void DrawLowerCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
            protected override void DrawMiddleLeftIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
            protected override void DrawMiddleRightIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
            protected override void DrawMiddleCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
        }
        /// <summary>
        /// Draws exactly like SingleRenderer. getRenderer uses it for edges with no size or style
        /// and for styles missing from the constructor table.
        /// </summary>
        private class DefaultRenderer : SingleRenderer
        {
        }
        /// <summary>
        /// Draws no strokes. Its ActualSize still reserves band space (0 for a zero size, the
        /// rounded width for None or Nil), and the base class still paints the background over that
        /// space.
        /// </summary>
        private class EmptyRenderer : StyleRenderer
        {
            protected override double GetActualSizeCore(double size)
            {
                return GetIntegerSize(size);
            }
            protected override double InitializeCore(Color color, double size)
            {
                return GetIntegerSize(size);
            }
            protected override void DrawHorizontalLineCore(DrawingContext context, double y, double x1, double x2)
            {
            }
            protected override void DrawVerticalLineCore(DrawingContext context, double x, double y1, double y2)
            {
            }
            protected override void DrawUpperLeftCornerCore(DrawingContext context, double x, double y)
            {
            }
            protected override void DrawUpperRightCornerCore(DrawingContext context, double x, double y)
            {
            }
            protected override void DrawLowerLeftCornerCore(DrawingContext context, double x, double y)
            {
            }
            protected override void DrawLowerRightCornerCore(DrawingContext context, double x, double y)
            {
            }
            protected override void DrawUpperCenterIntersectionCore(DrawingContext context, double x, double y)
            {
            }
            protected override void DrawLowerCenterIntersectionCore(DrawingContext context, double x, double y)
            {
            }
            protected override void DrawMiddleLeftIntersectionCore(DrawingContext context, double x, double y)
            {
            }
            protected override void DrawMiddleRightIntersectionCore(DrawingContext context, double x, double y)
            {
            }
            protected override void DrawMiddleCenterIntersectionCore(DrawingContext context, double x, double y)
            {
            }
        }
        private abstract class DoubleRendererBase : StyleRenderer
        {
            private Brush mBrush;
            private Pen mPen1;
            private Pen mPen2;
            protected abstract double GetLineSize1Core(double baseSize);
            protected abstract double GetLineSize2Core(double baseSize);
            protected abstract double GetGapSizeCore(double baseSize);
            /// <summary>
            /// These are recomputed from Size on each read rather than stored, so they hold valid
            /// values only after Initialize has set Size.
            /// </summary>
            protected double LineSize1 { get { return GetLineSize1(Size); } }
            protected double LineSize2 { get { return GetLineSize2(Size); } }
            protected double GapSize { get { return GetGapSize(Size); } }
            protected double GetLineSize1(double baseSize)
            {
                return GetIntegerSize(GetLineSize1Core(baseSize));
            }
            protected double GetLineSize2(double baseSize)
            {
                return GetIntegerSize(GetLineSize2Core(baseSize));
            }
            protected double GetGapSize(double baseSize)
            {
                return GetIntegerSize(GetGapSizeCore(baseSize));
            }
            /// <summary>
            /// The thickness is the sum of the three rounded parts: DoubleRenderer at size 2 gives
            /// 2 + 2 + 2 = 6.
            /// </summary>
            protected override double GetActualSizeCore(double size)
            {
                return GetLineSize1(size) + GetLineSize2(size) + GetGapSize(size);
            }
            /// <summary>
            /// Both pens share one frozen brush, and their widths are the rounded line sizes for
            /// the rounded base size.
            /// </summary>
            protected override double InitializeCore(Color color, double size)
            {
                size = GetIntegerSize(size);
                mBrush = new SolidColorBrush(color);
                mBrush.Freeze();
                mPen1 = new Pen(mBrush, GetLineSize1(size));
                mPen1.Freeze();
                mPen2 = new Pen(mBrush, GetLineSize2(size));
                mPen2.Freeze();
                return size;
            }
            protected override void DrawHorizontalLineCore(DrawingContext context, double y, double x1, double x2)
            {
                drawHLine1(context, y, x1, x2);
                drawHLine2(context, y, x1, x2);
            }
			protected override void DrawVerticalLineCore(DrawingContext context, double x, double y1, double y2)
            {
                drawVLine1(context, x, y1, y2);
                drawVLine2(context, x, y1, y2);
            }
            protected override void DrawUpperLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawHLine1(context, y, x, x + ActualSize);
                drawVLine1(context, x, y, y + ActualSize);
                drawCornerLowerRight(context, x, y);
            }
			protected override void DrawUpperRightCornerCore(DrawingContext context, double x, double y)
            {
                drawHLine1(context, y, x, x + ActualSize);
                drawVLine2(context, x, y, y + ActualSize);
                drawCornerLowerLeft(context, x, y);
            }
			protected override void DrawLowerLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawHLine2(context, y, x, x + ActualSize);
                drawVLine1(context, x, y, y + ActualSize);
                drawCornerUppeRight(context, x, y);
            }
			protected override void DrawLowerRightCornerCore(DrawingContext context, double x, double y)
            {
                drawHLine2(context, y, x, x + ActualSize);
                drawVLine2(context, x, y, y + ActualSize);
                drawCornerUpperLeft(context, x, y);
            }
			/// <summary>
			/// At the upper centre crossing, the top edge's outer strand runs straight across. The
			/// vertical double line breaks its inner strand, leaving only the two squares where it
			/// crosses the vertical strands.
			/// </summary>
			protected override void DrawUpperCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawHLine1(context, y, x, x + ActualSize);
                drawCornerLowerLeft(context, x, y);
                drawCornerLowerRight(context, x, y);
            }
			protected override void DrawLowerCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawHLine2(context, y, x, x + ActualSize);
                drawCornerUpperLeft(context, x, y);
                drawCornerUppeRight(context, x, y);
            }
			/// <summary>
			/// At the middle left crossing, the outer vertical strand runs through. The horizontal
			/// line's two strands end against the inner vertical strand in two squares.
			/// </summary>
			protected override void DrawMiddleLeftIntersectionCore(DrawingContext context, double x, double y)
            {
                drawVLine1(context, x, y, y + ActualSize);
                drawCornerUppeRight(context, x, y);
                drawCornerLowerRight(context, x, y);
            }
			protected override void DrawMiddleRightIntersectionCore(DrawingContext context, double x, double y)
            {
                drawVLine2(context, x, y, y + ActualSize);
                drawCornerUpperLeft(context, x, y);
                drawCornerLowerLeft(context, x, y);
            }
			/// <summary>
			/// At the centre crossing no strand runs through. Only the four squares where each
			/// horizontal strand crosses each vertical strand are filled, so both gaps stay open
			/// and form a cross.
			/// </summary>
			protected override void DrawMiddleCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCornerUpperLeft(context, x, y);
                drawCornerUppeRight(context, x, y);
                drawCornerLowerLeft(context, x, y);
                drawCornerLowerRight(context, x, y);
            }
            private void drawHLine1(DrawingContext context, double y, double x1, double x2)
            {
                context.PushGuidelineSet(new GuidelineSet(new double[] { x1, x2 }, new double[] { y, y + LineSize1 }));
                y += LineSize1 / 2;
                context.DrawLine(mPen1, new Point(x1, y), new Point(x2, y));
                context.Pop();
            }
            private void drawHLine2(DrawingContext context, double y, double x1, double x2)
            {
                y += LineSize1 + GapSize;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x1, x2 }, new double[] { y, y + LineSize2 }));
                y += LineSize2 / 2;
                context.DrawLine(mPen2, new Point(x1, y), new Point(x2, y));
                context.Pop();
            }
            private void drawVLine1(DrawingContext context, double x, double y1, double y2)
            {
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize1 }, new double[] { y1, y2 }));
                x += LineSize1 / 2;
                context.DrawLine(mPen1, new Point(x, y1), new Point(x, y2));
                context.Pop();
            }
            private void drawVLine2(DrawingContext context, double x, double y1, double y2)
            {
                x += LineSize1 + GapSize;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize2 }, new double[] { y1, y2 }));
                x += LineSize2 / 2;
                context.DrawLine(mPen2, new Point(x, y1), new Point(x, y2));
                context.Pop();
            }
            private void drawCornerUpperLeft(DrawingContext context, double x, double y)
            {
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize1 }, new double[] { y, y + LineSize1 }));
                context.DrawRectangle(mBrush, null, new Rect(x, y, LineSize1, LineSize1));
                context.Pop();
            }
            private void drawCornerUppeRight(DrawingContext context, double x, double y)
            {
                x += LineSize1 + GapSize;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize2 }, new double[] { y, y + LineSize1 }));
                context.DrawRectangle(mBrush, null, new Rect(x, y, LineSize2, LineSize1));
                context.Pop();
            }
            private void drawCornerLowerLeft(DrawingContext context, double x, double y)
            {
                y += LineSize1 + GapSize;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize1 }, new double[] { y, y + LineSize2 }));
                context.DrawRectangle(mBrush, null, new Rect(x, y, LineSize1, LineSize2));
                context.Pop();
            }
            private void drawCornerLowerRight(DrawingContext context, double x, double y)
            {
                x += LineSize1 + GapSize;
                y += LineSize1 + GapSize;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize2 }, new double[] { y, y + LineSize2 }));
                context.DrawRectangle(mBrush, null, new Rect(x, y, LineSize2, LineSize2));
                context.Pop();
            }
        }
        /// <summary>
        /// Both strands and the gap equal the base size, so size 1 gives a band of 3.
        /// </summary>
        private class DoubleRenderer : DoubleRendererBase
        {
            protected override double GetLineSize1Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetLineSize2Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetGapSizeCore(double baseSize)
            {
                return baseSize;
            }
        }
        private abstract class TripleRendererBase : StyleRenderer
        {
            protected abstract double GetLineSize1Core(double baseSize);
            protected abstract double GetLineSize2Core(double baseSize);
            protected abstract double GetLineSize3Core(double baseSize);
            protected abstract double GetGapSize1Core(double baseSize);
            protected abstract double GetGapSize2Core(double baseSize);
            protected double LineSize1 { get { return GetLineSize1(Size); } }
            protected double LineSize2 { get { return GetLineSize2(Size); } }
            protected double LineSize3 { get { return GetLineSize3(Size); } }
            protected double GapSize1 { get { return GetGapSize1(Size); } }
            protected double GapSize2 { get { return GetGapSize2(Size); } }
            protected double GetLineSize1(double baseSize)
            {
                return GetIntegerSize(GetLineSize1Core(baseSize));
            }
            protected double GetLineSize2(double baseSize)
            {
                return GetIntegerSize(GetLineSize2Core(baseSize));
            }
            protected double GetLineSize3(double baseSize)
            {
                return GetIntegerSize(GetLineSize3Core(baseSize));
            }
            protected double GetGapSize1(double baseSize)
            {
                return GetIntegerSize(GetGapSize1Core(baseSize));
            }
            protected double GetGapSize2(double baseSize)
            {
                return GetIntegerSize(GetGapSize2Core(baseSize));
            }
            /// <summary>
            /// TripleRenderer at size 1 gives 1 + 1 + 1 + 1 + 1 = 5, and
            /// ThinThickThinSmallGapRenderer at size 7 gives 1 + 7 + 1 + 1 + 1 = 11.
            /// </summary>
            protected override double GetActualSizeCore(double size)
            {
                return GetLineSize1(size) + GetLineSize2(size) + GetLineSize3(size) + GetGapSize1(size) + GetGapSize2(size);
            }
            private Brush mBrush;
            private Pen mPen1;
            private Pen mPen2;
            private Pen mPen3;
            protected override double InitializeCore(Color color, double size)
            {
                size = GetIntegerSize(size);
                mBrush = new SolidColorBrush(color);
                mBrush.Freeze();
                mPen1 = new Pen(mBrush, GetLineSize1(size));
                mPen1.Freeze();
                mPen2 = new Pen(mBrush, GetLineSize2(size));
                mPen2.Freeze();
                mPen3 = new Pen(mBrush, GetLineSize3(size));
                mPen3.Freeze();
                return size;
            }
            protected override void DrawHorizontalLineCore(DrawingContext context, double y, double x1, double x2)
            {
                drawHLine1(context, y, x1, x2);
                drawHLine2(context, y, x1, x2);
                drawHLine3(context, y, x1, x2);
            }
			protected override void DrawVerticalLineCore(DrawingContext context, double x, double y1, double y2)
            {
                drawVLine1(context, x, y1, y2);
                drawVLine2(context, x, y1, y2);
                drawVLine3(context, x, y1, y2);
            }
			/// <summary>
			/// Upper left at (0, 0) with all parts 1: the outer L fills row 0 and column 0, the
			/// middle L starts at 2 and runs to 5 along row 2 and column 2, and the innermost
			/// square is at (4, 4).
			/// </summary>
			protected override void DrawUpperLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawHLine1(context, y, x, x + ActualSize);
                drawVLine1(context, x, y, y + ActualSize);
                drawHLine2(context, y, x + LineSize1 + GapSize1, x + ActualSize);
                drawVLine2(context, x, y + LineSize1 + GapSize1, y + ActualSize);
                drawCornerLowerRight(context, x, y);
            }
			protected override void DrawUpperRightCornerCore(DrawingContext context, double x, double y)
            {
                drawHLine1(context, y, x, x + ActualSize);
                drawVLine3(context, x, y, y + ActualSize);
                drawHLine2(context, y, x, x + ActualSize - LineSize3 - GapSize2);
                drawVLine2(context, x, y + LineSize1 + GapSize1, y + ActualSize);
                drawCornerLowerLeft(context, x, y);
            }
			protected override void DrawLowerLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawHLine3(context, y, x, x + ActualSize);
                drawVLine1(context, x, y, y + ActualSize);
                drawHLine2(context, y, x + LineSize1 + GapSize1, x + ActualSize);
                drawVLine2(context, x, y, y + ActualSize - LineSize3 - GapSize2);
                drawCornerUpperRight(context, x, y);
            }
			protected override void DrawLowerRightCornerCore(DrawingContext context, double x, double y)
            {
                drawHLine3(context, y, x, x + ActualSize);
                drawVLine3(context, x, y, y + ActualSize);
                drawHLine2(context, y, x, x + ActualSize - LineSize3 - GapSize2);
                drawVLine2(context, x, y, y + ActualSize - LineSize3 - GapSize2);
                drawCornerUpperLeft(context, x, y);
            }
			/// <summary>
			/// At the upper centre crossing, the outer and middle horizontal strands both run
			/// straight across, and the vertical middle strand starts at the horizontal middle
			/// strand. The innermost horizontal strand ends in two squares against the outer
			/// vertical strands.
			/// </summary>
			protected override void DrawUpperCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawHLine1(context, y, x, x + ActualSize);
                drawHLine2(context, y, x, x + ActualSize);
                drawVLine2(context, x, y + LineSize1 + GapSize1, y + ActualSize);
                drawCornerLowerLeft(context, x, y);
                drawCornerLowerRight(context, x, y);
            }
			protected override void DrawLowerCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawHLine3(context, y, x, x + ActualSize);
                drawHLine2(context, y, x, x + ActualSize);
                drawVLine2(context, x, y, y + ActualSize - LineSize3 - GapSize2);
                drawCornerUpperLeft(context, x, y);
                drawCornerUpperRight(context, x, y);
            }
			protected override void DrawMiddleLeftIntersectionCore(DrawingContext context, double x, double y)
            {
                drawVLine1(context, x, y, y + ActualSize);
                drawVLine2(context, x, y, y + ActualSize);
                drawHLine2(context, y, x + LineSize1 + GapSize1, x + ActualSize);
                drawCornerUpperRight(context, x, y);
                drawCornerLowerRight(context, x, y);
            }
			protected override void DrawMiddleRightIntersectionCore(DrawingContext context, double x, double y)
            {
                drawVLine3(context, x, y, y + ActualSize);
                drawVLine2(context, x, y, y + ActualSize);
                drawHLine2(context, y, x, x + ActualSize - LineSize3 - GapSize2);
                drawCornerUpperLeft(context, x, y);
                drawCornerLowerLeft(context, x, y);
            }
			/// <summary>
			/// At the centre crossing, both middle strands run straight through the square and
			/// cross each other. The four crossings of the outer strands are single squares,
			/// leaving the gaps open.
			/// </summary>
			protected override void DrawMiddleCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawHLine2(context, y, x, x + ActualSize);
                drawVLine2(context, x, y, y + ActualSize);
                drawCornerUpperLeft(context, x, y);
                drawCornerUpperRight(context, x, y);
                drawCornerLowerLeft(context, x, y);
                drawCornerLowerRight(context, x, y);
            }
            private void drawHLine1(DrawingContext context, double y, double x1, double x2)
            {
                context.PushGuidelineSet(new GuidelineSet(new double[] { x1, x2 }, new double[] { y, y + LineSize1 }));
                y += LineSize1 / 2;
                context.DrawLine(mPen1, new Point(x1, y), new Point(x2, y));
                context.Pop();
            }
            private void drawHLine2(DrawingContext context, double y, double x1, double x2)
            {
                y += LineSize1 + GapSize1;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x1, x2 }, new double[] { y, y + LineSize2 }));
                y += LineSize2 / 2;
                context.DrawLine(mPen2, new Point(x1, y), new Point(x2, y));
                context.Pop();
            }
            private void drawHLine3(DrawingContext context, double y, double x1, double x2)
            {
                y += LineSize1 + GapSize1 + LineSize2 + GapSize2;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x1, x2 }, new double[] { y, y + LineSize3 }));
                y += LineSize3 / 2;
                context.DrawLine(mPen3, new Point(x1, y), new Point(x2, y));
                context.Pop();
            }
            private void drawVLine1(DrawingContext context, double x, double y1, double y2)
            {
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize1 }, new double[] { y1, y2 }));
                x += LineSize1 / 2;
                context.DrawLine(mPen1, new Point(x, y1), new Point(x, y2));
                context.Pop();
            }
            private void drawVLine2(DrawingContext context, double x, double y1, double y2)
            {
                x += LineSize1 + GapSize1;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize2 }, new double[] { y1, y2 }));
                x += LineSize2 / 2;
                context.DrawLine(mPen2, new Point(x, y1), new Point(x, y2));
                context.Pop();
            }
            private void drawVLine3(DrawingContext context, double x, double y1, double y2)
            {
                x += LineSize1 + GapSize1 + LineSize2 + GapSize2;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize3 }, new double[] { y1, y2 }));
                x += LineSize3 / 2;
                context.DrawLine(mPen3, new Point(x, y1), new Point(x, y2));
                context.Pop();
            }
            private void drawCornerUpperLeft(DrawingContext context, double x, double y)
            {
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize1 }, new double[] { y, y + LineSize1 }));
                context.DrawRectangle(mBrush, null, new Rect(x, y, LineSize1, LineSize1));
                context.Pop();
            }
            private void drawCornerUpperRight(DrawingContext context, double x, double y)
            {
                x += LineSize1 + GapSize1 + LineSize2 + GapSize2;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize3 }, new double[] { y, y + LineSize1 }));
                context.DrawRectangle(mBrush, null, new Rect(x, y, LineSize3, LineSize1));
                context.Pop();
            }
            private void drawCornerLowerLeft(DrawingContext context, double x, double y)
            {
                y += LineSize1 + GapSize1 + LineSize2 + GapSize2;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize1 }, new double[] { y, y + LineSize3 }));
                context.DrawRectangle(mBrush, null, new Rect(x, y, LineSize1, LineSize3));
                context.Pop();
            }
            private void drawCornerLowerRight(DrawingContext context, double x, double y)
            {
                x += LineSize1 + GapSize1 + LineSize2 + GapSize2;
                y += LineSize1 + GapSize1 + LineSize2 + GapSize2;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + LineSize3 }, new double[] { y, y + LineSize3 }));
                context.DrawRectangle(mBrush, null, new Rect(x, y, LineSize3, LineSize3));
                context.Pop();
            }
        }
        /// <summary>
        /// All five parts equal the base size.
        /// </summary>
        private class TripleRenderer : TripleRendererBase
        {
            protected override double GetLineSize1Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetLineSize2Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetLineSize3Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetGapSize1Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetGapSize2Core(double baseSize)
            {
                return baseSize;
            }
        }
        private class ThinThickSmallGapRenderer : DoubleRendererBase
        {
            protected override double GetLineSize1Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetLineSize2Core(double baseSize)
            {
                return GetSmallLineSize(baseSize);
            }
            protected override double GetGapSizeCore(double baseSize)
            {
                return GetSmallGapSize(baseSize);
            }
        }
        private class ThickThinSmallGapRenderer : DoubleRendererBase
        {
            protected override double GetLineSize1Core(double baseSize)
            {
                return GetSmallLineSize(baseSize);
            }
            protected override double GetLineSize2Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetGapSizeCore(double baseSize)
            {
                return GetSmallGapSize(baseSize);
            }
        }
        /// <summary>
        /// Seventh-size outer strands and gaps surround a full-size middle strand.
        /// </summary>
        private class ThinThickThinSmallGapRenderer : TripleRendererBase
        {
            protected override double GetLineSize1Core(double baseSize)
            {
                return GetSmallLineSize(baseSize);
            }
            protected override double GetLineSize2Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetLineSize3Core(double baseSize)
            {
                return GetSmallLineSize(baseSize);
            }
            protected override double GetGapSize1Core(double baseSize)
            {
                return GetSmallGapSize(baseSize);
            }
            protected override double GetGapSize2Core(double baseSize)
            {
                return GetSmallGapSize(baseSize);
            }
        }
        private class ThinThickMediumGapRenderer : DoubleRendererBase
        {
            protected override double GetLineSize1Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetLineSize2Core(double baseSize)
            {
                return GetMediumLineSize(baseSize);
            }
            protected override double GetGapSizeCore(double baseSize)
            {
                return GetMediumGapSize(baseSize);
            }
        }
        private class ThickThinMediumGapRenderer : DoubleRendererBase
        {
            protected override double GetLineSize1Core(double baseSize)
            {
                return GetMediumLineSize(baseSize);
            }
            protected override double GetLineSize2Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetGapSizeCore(double baseSize)
            {
                return GetMediumGapSize(baseSize);
            }
        }
        /// <summary>
        /// Half-size outer strands and gaps surround a full-size middle strand: size 4 gives 2 + 4
        /// + 2 + 2 + 2 = 12.
        /// </summary>
        private class ThinThickThinMediumGapRenderer : TripleRendererBase
        {
            protected override double GetLineSize1Core(double baseSize)
            {
                return GetMediumLineSize(baseSize);
            }
            protected override double GetLineSize2Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetLineSize3Core(double baseSize)
            {
                return GetMediumLineSize(baseSize);
            }
            protected override double GetGapSize1Core(double baseSize)
            {
                return GetMediumGapSize(baseSize);
            }
            protected override double GetGapSize2Core(double baseSize)
            {
                return GetMediumGapSize(baseSize);
            }
        }
        private class ThinThickLargeGapRenderer : DoubleRendererBase
        {
            protected override double GetLineSize1Core(double baseSize)
            {
                return GetLargeGapThickLineSize(baseSize);
            }
            protected override double GetLineSize2Core(double baseSize)
            {
                return GetLargeGapThinLineSize(baseSize);
            }
            protected override double GetGapSizeCore(double baseSize)
            {
                return baseSize;
            }
        }
        /// <summary>
        /// The widths of ThinThickLargeGapRenderer with the two strands swapped: an eighth first, a
        /// quarter second.
        /// </summary>
        private class ThickThinLargeGapRenderer : DoubleRendererBase
        {
            protected override double GetLineSize1Core(double baseSize)
            {
                return GetLargeGapThinLineSize(baseSize);
            }
            protected override double GetLineSize2Core(double baseSize)
            {
                return GetLargeGapThickLineSize(baseSize);
            }
            protected override double GetGapSizeCore(double baseSize)
            {
                return baseSize;
            }
        }
        /// <summary>
        /// Eighth-size outer strands, a quarter-size middle strand and two full-size gaps: size 8
        /// gives 1 + 2 + 1 + 8 + 8 = 20.
        /// </summary>
        private class ThinThickThinLargeGapRenderer : TripleRendererBase
        {
            protected override double GetLineSize1Core(double baseSize)
            {
                return GetLargeGapThinLineSize(baseSize);
            }
            protected override double GetLineSize2Core(double baseSize)
            {
                return GetLargeGapThickLineSize(baseSize);
            }
            protected override double GetLineSize3Core(double baseSize)
            {
                return GetLargeGapThinLineSize(baseSize);
            }
            protected override double GetGapSize1Core(double baseSize)
            {
                return baseSize;
            }
            protected override double GetGapSize2Core(double baseSize)
            {
                return baseSize;
            }
        }
        /// <summary>
        /// Draws one solid stroke twice the base size wide. Corners and crossings are smaller
        /// squares, which leave a background strip along their right and bottom sides.
        /// </summary>
        private class ThreeDEmbossRenderer : StyleRenderer
        {
            /// <summary>
            /// Through ActualSize this receives the rounded Size, so size 2 gives a band of 4.
            /// </summary>
            protected override double GetActualSizeCore(double size)
            {
                return Get3DLineSize(size);
            }
            private Brush mBrush;
            private Pen mMainPen;
            protected override double InitializeCore(Color color, double size)
            {
                size = GetIntegerSize(size);
                // The pen is twice the rounded size, but InitializeCore still returns the rounded
                // size. So Size stays the base value, while ActualSize is the doubled thickness.
                double lineSize = Get3DLineSize(size);
                mBrush = new SolidColorBrush(color);
                mBrush.Freeze();
                mMainPen = new Pen(mBrush, lineSize);
                mMainPen.Freeze();
                return size;
            }
            protected override void DrawHorizontalLineCore(DrawingContext context, double y, double x1, double x2)
            {
                // The stroke is centred in the band and is as wide as ActualSize, so it covers the
                // band completely.
                context.PushGuidelineSet(new GuidelineSet(new double[] { x1, x2 }, new double[] { y, y + ActualSize }));
                y += ActualSize / 2;
                context.DrawLine(mMainPen, new Point(x1, y), new Point(x2, y));
                context.Pop();
            }
			protected override void DrawVerticalLineCore(DrawingContext context, double x, double y1, double y2)
            {
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + ActualSize }, new double[] { y1, y2 }));
                x += ActualSize / 2;
                context.DrawLine(mMainPen, new Point(x, y1), new Point(x, y2));
                context.Pop();
            }
            private void drawCorner(DrawingContext context, double x, double y)
            {
                // unit is the band minus the emboss gap: Size 2 gives 4 - 1 = 3, a 3 by 3 square
                // in the 4 by 4 junction.
                double unit = ActualSize - Get3DGapSize(Size);
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + unit }, new double[] { y, y + unit }));
                context.DrawRectangle(mBrush, null, new Rect(x, y, unit, unit));
                context.Pop();
            }
			protected override void DrawUpperLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawUpperRightCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawLowerLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawLowerRightCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawUpperCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawLowerCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawMiddleLeftIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawMiddleRightIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawMiddleCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
        }
        /// <summary>
        /// Draws a zigzag that fills a band three times the rounded base size, by tiling a drawing
        /// brush that holds one V of the wave. InitializeCore builds and freezes the horizontal and
        /// vertical brushes once, and drawing then only fills rectangles with them.
        /// </summary>
        private class WaveRenderer : StyleRenderer
        {
            protected override double GetActualSizeCore(double size)
            {
                return GetIntegerSize(size) * 3;
            }
            private DrawingBrush mHorizontalBrush;
            private DrawingBrush mVerticalBrush;
            private SolidColorBrush mCornerBrush;
            protected override double InitializeCore(Color color, double size)
            {
                size = GetIntegerSize(size);
                // scalledSize equals ActualSize, the band thickness, so a base size of 1 gives 3.
                double scalledSize = size * 3;
                mCornerBrush = new SolidColorBrush(color);
                mCornerBrush.Freeze();
                // The wave is stroked with a width-1 pen whatever the border size; only the
                // zigzag's height and period grow with it.
                Pen wavePen = new Pen(mCornerBrush, 1);
                wavePen.StartLineCap = PenLineCap.Triangle;
                wavePen.EndLineCap = PenLineCap.Triangle;
                wavePen.Freeze();
                DrawingGroup horizontalGroup = new DrawingGroup();
                // The transparent rectangle, from the origin to 4s by 3s (s = scalledSize), gives
                // the drawing an extent that covers the whole Viewbox region selected below.
                GeometryDrawing horizontalDrawing = new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, scalledSize * 4, scalledSize * 3)));
                horizontalDrawing.Freeze();
                horizontalGroup.Children.Add(horizontalDrawing);
                // One V runs from (s, s) down to (2s, 2s) and back up to (3s, s).
                horizontalDrawing = new GeometryDrawing(null, wavePen, new PathGeometry(new PathFigure[] {
                        new PathFigure(new Point(scalledSize, scalledSize),
                            new PathSegment[] {
                                new LineSegment(new Point(scalledSize + scalledSize, scalledSize + scalledSize), true),
                                new LineSegment(new Point(scalledSize * 2 + scalledSize, scalledSize), true),
                            }, false), }));
                horizontalDrawing.Freeze();
                horizontalGroup.Children.Add(horizontalDrawing);
                horizontalGroup.Freeze();
                mHorizontalBrush = new DrawingBrush(horizontalGroup);
                mHorizontalBrush.TileMode = TileMode.Tile;
                mHorizontalBrush.Stretch = Stretch.None;
                mHorizontalBrush.ViewboxUnits = BrushMappingMode.Absolute;
                // Viewbox (s, s, 2s, 2s) cuts out exactly that V, and the Viewport repeats it
                // every 2s. With s 3, each 6-wide tile holds a V from (0, 0) to (3, 3) to (6, 0).
                // The band is only s tall, so each tile shows just the height of the V.
                mHorizontalBrush.Viewbox = new Rect(scalledSize, scalledSize, scalledSize * 2, scalledSize * 2);
                mHorizontalBrush.ViewportUnits = BrushMappingMode.Absolute;
                mHorizontalBrush.Viewport = new Rect(0, 0, scalledSize * 2, scalledSize * 2);
                mHorizontalBrush.Freeze();

                // The vertical brush is the same V turned on its side, from (s, s) to (2s, 2s) to
                // (s, 3s), tiled every 2s down the band.
                DrawingGroup verticalGroup = new DrawingGroup();
                GeometryDrawing verticalDrawing = new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, scalledSize * 3, scalledSize * 4)));
                verticalDrawing.Freeze();
                verticalGroup.Children.Add(verticalDrawing);
                verticalDrawing = new GeometryDrawing(null, wavePen, new PathGeometry(new PathFigure[] {
                        new PathFigure(new Point(scalledSize, scalledSize),
                            new PathSegment[] {
                                new LineSegment(new Point(scalledSize + scalledSize, scalledSize + scalledSize), true),
                                new LineSegment(new Point(scalledSize, scalledSize * 2 + scalledSize), true),
                            }, false), }));
                verticalDrawing.Freeze();
                verticalGroup.Children.Add(verticalDrawing);
                verticalGroup.Freeze();
                mVerticalBrush = new DrawingBrush(verticalGroup);
                mVerticalBrush.TileMode = TileMode.Tile;
                mVerticalBrush.Stretch = Stretch.None;
                mVerticalBrush.ViewboxUnits = BrushMappingMode.Absolute;
                mVerticalBrush.Viewbox = new Rect(scalledSize, scalledSize, scalledSize * 2, scalledSize * 2);
                mVerticalBrush.ViewportUnits = BrushMappingMode.Absolute;
                mVerticalBrush.Viewport = new Rect(0, 0, scalledSize * 2, scalledSize * 2);
                mVerticalBrush.Freeze();
                return size;
            }
            /// <summary>
            /// The translation moves the brush's absolute tile grid down to y, so the wave starts
            /// at the top of the band. Horizontally the grid stays anchored at x 0, which keeps
            /// separately drawn pieces of one line in phase.
            /// </summary>
            protected override void DrawHorizontalLineCore(DrawingContext context, double y, double x1, double x2)
            {
                context.PushTransform(new TranslateTransform(0, y));
                context.DrawRectangle(mHorizontalBrush, null, new Rect(x1, 0, x2 - x1, ActualSize));
                context.Pop();
            }
			/// <summary>
			/// As in the horizontal case on the other axis, the grid moves to x, and the vertical
			/// phase stays tied to y 0.
			/// </summary>
			protected override void DrawVerticalLineCore(DrawingContext context, double x, double y1, double y2)
            {
                context.PushTransform(new TranslateTransform(x, 0));
                context.DrawRectangle(mVerticalBrush, null, new Rect(0, y1, ActualSize, y2 - y1));
                context.Pop();
            }
            /// <summary>
            /// Both waves are drawn across the junction square, then a solid square of side Size
            /// covers its top-left. That square is a third of the junction's side: Size 1 in a 3 by
            /// 3 junction.
            /// </summary>
            private void drawCorner(DrawingContext context, double x, double y)
            {
                double unit = Size;
                DrawHorizontalLineCore(context, y, x, x + ActualSize);
                DrawVerticalLineCore(context, x, y, y + ActualSize);
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + unit }, new double[] { y, y + unit }));
                context.DrawRectangle(mCornerBrush, null, new Rect(x, y, unit, unit));
                context.Pop();
            }
			protected override void DrawUpperLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawUpperRightCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawLowerLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawLowerRightCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawUpperCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawLowerCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawMiddleLeftIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawMiddleRightIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawMiddleCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
        }
        /// <summary>
        /// Dotted and dashed styles. GetPattern supplies alternating dash and gap lengths, which
        /// are used as given and not scaled by the border size. Each dash becomes a bar across the
        /// band's full thickness, and a drawing brush tiles the pattern along the band. The band is
        /// ActualSize thick, and the pattern repeats every sum of its lengths.
        /// </summary>
        private abstract class PatternRendererBase : StyleRenderer
        {
            protected abstract double[] GetPattern();
            protected override double GetActualSizeCore(double size)
            {
                return GetIntegerSize(size);
            }
            private DrawingBrush mHorizontalBrush;
            private DrawingBrush mVerticalBrush;
            private SolidColorBrush mCornerBrush;
            /// <summary>
            /// Makes the number of entries even so they can be read as (dash, gap) pairs. Null or
            /// empty becomes a two-entry array of zeros, and an odd-length pattern gets a trailing
            /// gap of 0, so { 2, 2, 6 } becomes { 2, 2, 6, 0 }.
            /// </summary>
            private double[] getNormalizedPattern()
            {
                double[] pattern = GetPattern();
                if ((pattern == null) || (pattern.Length == 0))
                    pattern = new double[2];
                else if (pattern.Length % 2 == 1)
                    Array.Resize<double>(ref pattern, pattern.Length + 1);
                return pattern;
            }
            protected override double InitializeCore(Color color, double size)
            {
                size = GetIntegerSize(size);
                double[] pattern = getNormalizedPattern();
                mCornerBrush = new SolidColorBrush(color);
                mCornerBrush.Freeze();
                // offsets[i] is where dash i starts, and totalWidth ends as the pattern period.
                // DotDashRenderer's { 2, 2, 6, 2 } gives offsets 0 and 4 and a period of 12.
                double totalWidth = 0;
                double[] offsets = new double[pattern.Length / 2];
                Pen[] lines = new Pen[pattern.Length / 2];
                int index;
                for (index = 0; index < lines.Length; index++)
                {
                    offsets[index] = totalWidth;
                    // The pen width is the dash length, so a stroke drawn across the band at the
                    // dash's centre paints a bar exactly that long. Square caps extend the stroke
                    // past both band edges so the bar covers the whole thickness, and the excess
                    // falls outside the tile's Viewbox.
                    Pen pen = new Pen(mCornerBrush, pattern[index * 2]);
                    pen.StartLineCap = PenLineCap.Square;
                    pen.EndLineCap = PenLineCap.Square;
                    pen.Freeze();
                    lines[index] = pen;
                    totalWidth += pattern[index * 2];
                    totalWidth += pattern[index * 2 + 1];
                }
                DrawingGroup horizontalGroup = new DrawingGroup();
                GeometryDrawing horizontalDrawing = new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, totalWidth, size)));
                horizontalDrawing.Freeze();
                horizontalGroup.Children.Add(horizontalDrawing);
                for (int i = 0; i < lines.Length; i++)
                {
                    // Each dash is a stroke at offsets[i] + dash / 2 running from the top to the
                    // bottom of the tile. For DotDash's 6-long dash at offset 4 that is x 7,
                    // covering 4 to 10.
                    horizontalDrawing = new GeometryDrawing(null, lines[i], new PathGeometry(new PathFigure[] {
                        new PathFigure(new Point(offsets[i] + pattern[i * 2] / 2, 0),
                            new PathSegment[] {
                                new LineSegment(new Point(offsets[i] + pattern[i * 2] / 2, size), true),
                            }, false), }));
                    horizontalDrawing.Freeze();
                    horizontalGroup.Children.Add(horizontalDrawing);
                }
                horizontalGroup.Freeze();
                mHorizontalBrush = new DrawingBrush(horizontalGroup);
                mHorizontalBrush.TileMode = TileMode.Tile;
                mHorizontalBrush.Stretch = Stretch.None;
                mHorizontalBrush.ViewboxUnits = BrushMappingMode.Absolute;
                // Viewbox and Viewport are the same period-by-size rectangle, so tiles appear at
                // their natural scale, one period apart, from the local origin.
                mHorizontalBrush.Viewbox = new Rect(0, 0, totalWidth, size);
                mHorizontalBrush.ViewportUnits = BrushMappingMode.Absolute;
                mHorizontalBrush.Viewport = new Rect(0, 0, totalWidth, size);
                mHorizontalBrush.Freeze();

                // The vertical brush repeats the construction with the axes swapped: a
                // size-by-period tile with horizontal bars.
                DrawingGroup verticalGroup = new DrawingGroup();
                GeometryDrawing verticalDrawing = new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, size, totalWidth)));
                verticalDrawing.Freeze();
                verticalGroup.Children.Add(verticalDrawing);
                for (int i = 0; i < lines.Length; i++)
                {
                    verticalDrawing = new GeometryDrawing(null, lines[i], new PathGeometry(new PathFigure[] {
                        new PathFigure(new Point(0, offsets[i] + pattern[i * 2] / 2),
                            new PathSegment[] {
                                new LineSegment(new Point(size, offsets[i] + pattern[i * 2] / 2), true),
                            }, false), }));
                    verticalDrawing.Freeze();
                    verticalGroup.Children.Add(verticalDrawing);
                }
                verticalGroup.Freeze();
                mVerticalBrush = new DrawingBrush(verticalGroup);
                mVerticalBrush.TileMode = TileMode.Tile;
                mVerticalBrush.Stretch = Stretch.None;
                mVerticalBrush.ViewboxUnits = BrushMappingMode.Absolute;
                mVerticalBrush.Viewbox = new Rect(0, 0, size, totalWidth);
                mVerticalBrush.ViewportUnits = BrushMappingMode.Absolute;
                mVerticalBrush.Viewport = new Rect(0, 0, size, totalWidth);
                mVerticalBrush.Freeze();
                return size;
            }
            /// <summary>
            /// Translates to y and fills the band with the tiled brush. The tile grid stays
            /// anchored at x 0, so the phase does not depend on x1. The loop collects guideline x
            /// positions at dash boundaries, starting at x1 and repeating the pattern until x2 is
            /// passed, and the guideline set also pins the band's top and bottom at 0 and
            /// ActualSize.
            /// </summary>
            protected override void DrawHorizontalLineCore(DrawingContext context, double y, double x1, double x2)
            {
                context.PushTransform(new TranslateTransform(0, y));
                double[] pattern = getNormalizedPattern();
                List<double> offsets = new List<double>();
                double totalWidth = x1;
                while (totalWidth < x2)
                {
                    for (int i = 0; i < pattern.Length / 2; i++)
                    {
                        offsets.Add(totalWidth);
                        totalWidth += pattern[i * 2];
                        offsets.Add(totalWidth);
                        totalWidth += pattern[i * 2 + 1] - 1;
                    }
                }
                context.PushGuidelineSet(new GuidelineSet(offsets.ToArray(), new double[] { 0, ActualSize }));
                context.DrawRectangle(mHorizontalBrush, null, new Rect(x1, 0, x2 - x1, ActualSize));
                context.Pop();
                // The two pops undo the guideline set and then the translation, the reverse of the
                // order they were pushed.
                context.Pop();
            }
			/// <summary>
			/// The vertical counterpart translates to x and collects guidelines along y from y1 to
			/// y2.
			/// </summary>
			protected override void DrawVerticalLineCore(DrawingContext context, double x, double y1, double y2)
            {
                context.PushTransform(new TranslateTransform(x, 0));
                double[] pattern = getNormalizedPattern();
                List<double> offsets = new List<double>();
                double totalWidth = y1;
                while (totalWidth < y2)
                {
                    for (int i = 0; i < pattern.Length / 2; i++)
                    {
                        offsets.Add(totalWidth);
                        totalWidth += pattern[i * 2];
                        offsets.Add(totalWidth);
                        totalWidth += pattern[i * 2 + 1] - 1;
                    }
                }
                context.PushGuidelineSet(new GuidelineSet(new double[] { 0, ActualSize }, offsets.ToArray()));
                context.DrawRectangle(mVerticalBrush, null, new Rect(0, y1, ActualSize, y2 - y1));
                context.Pop();
                context.Pop();
            }
            /// <summary>
            /// Pattern junctions are solid squares of side Size. Here Size equals ActualSize, so
            /// the square fills the whole junction.
            /// </summary>
            private void drawCorner(DrawingContext context, double x, double y)
            {
                double unit = Size;
                context.PushGuidelineSet(new GuidelineSet(new double[] { x, x + unit }, new double[] { y, y + unit }));
                context.DrawRectangle(mCornerBrush, null, new Rect(x, y, unit, unit));
                context.Pop();
            }
			protected override void DrawUpperLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawUpperRightCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawLowerLeftCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawLowerRightCornerCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawUpperCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawLowerCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawMiddleLeftIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawMiddleRightIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
			protected override void DrawMiddleCenterIntersectionCore(DrawingContext context, double x, double y)
            {
                drawCorner(context, x, y);
            }
        }
        /// <summary>
        /// Two-unit dots with two-unit gaps, a period of 4.
        /// </summary>
        private class DotRenderer : PatternRendererBase
        {
            protected override double[] GetPattern()
            {
                return new double[] { 2, 2 };
            }
        }
        /// <summary>
        /// Six-unit dashes with two-unit gaps, a period of 8.
        /// </summary>
        private class DashRenderer : PatternRendererBase
        {
            protected override double[] GetPattern()
            {
                return new double[] { 6, 2 };
            }
        }
        /// <summary>
        /// A dot and then a dash, each followed by a two-unit gap, a period of 12.
        /// </summary>
        private class DotDashRenderer : PatternRendererBase
        {
            protected override double[] GetPattern()
            {
                return new double[] { 2, 2, 6, 2 };
            }
        }
        /// <summary>
        /// Two dots and then a dash, each followed by a two-unit gap, a period of 16.
        /// </summary>
        private class DotDotDashRenderer : PatternRendererBase
        {
            protected override double[] GetPattern()
            {
                return new double[] { 2, 2, 2, 2, 6, 2 };
            }
        }
        #endregion
    }
}
