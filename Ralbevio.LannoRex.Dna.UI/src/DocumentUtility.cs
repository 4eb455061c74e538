/*
 * Converts between twips, points, document units and pixels, and translates formatting between the
 * rich-edit control's property objects and the app's CharacterStyleInfo, ParagraphStyleInfo and
 * ListStyleInfo models. Reading methods build a style from a range, leaving a field unset or null
 * when the range holds mixed values. Writing methods push only the fields a style has, and change
 * a property only when it differs. List code reads all nine levels across the selected paragraphs
 * and merges them into one ListStyleInfo. When writing, it either joins the preceding compatible
 * list or creates or updates lists through the editor's internal model, calling InvalidateLists
 * first so cached list wrappers match the model. Zoom, page setup and diagram re-rendering sit
 * alongside and share the same unit conversions.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Linq;
using DevExpress.XtraRichEdit.API.Native;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.UI.Commands;
using Ralbevio.LannoRex.Dna.UI.Diagram;
using Ralbevio.LannoRex.Dna.UI.Properties;
using DevExpress.XtraRichEdit.API.Native.Implementation;

namespace Ralbevio.LannoRex.Dna.UI
{
  using Section = DevExpress.XtraRichEdit.API.Native.Section;

  /// <summary>
  /// Static home for every conversion and formatting routine; its only state is the read-only
  /// converter, the list-format regex, the frozen text decorations and the lazily cached table-id
  /// field.
  /// </summary>
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
  internal static class DocumentUtility
  {
    /// <summary>
    /// Twips, points and editor units all share the inch as base, so every conversion below divides
    /// by one of these constants and multiplies by another.
    /// </summary>
    public const int TwipsPerInch = 1440;
    public const int PointsPerInch = 72;
    /// <summary>
    /// Document units: 300 units make one inch, so 300 units equal 1440 twips, 72 points or 96
    /// pixels at the assumed screen resolution.
    /// </summary>
    public const int UnitsPerInch = 300;

    /// <summary>
    /// Resolution handed to the diagram renderer by EnhanceDiagramDpi when it re-renders embedded
    /// diagrams.
    /// </summary>
    public const double PrintingDiagramDpi = 96.0;

    /// <summary>
    /// Shared converter used by both TwipsToDocumentUnits overloads, so those two follow the
    /// control's own model-unit scale rather than the UnitsPerInch constant.
    /// </summary>
    static readonly DevExpress.XtraRichEdit.Model.DocumentModelUnitDocumentConverter mConverter = new DevExpress.XtraRichEdit.Model.DocumentModelUnitDocumentConverter();

    /// <summary>
    /// Matches a level placeholder "{0}" through "{8}" that is not preceded by another "{", so an
    /// escaped "{{" sequence is left as literal text; the upper digit comes from formatting 8 with
    /// the invariant culture.
    /// </summary>
    static readonly Regex mListLevelFormatRegex = new Regex("(?<!\\{)\\{[0-" + 8.ToString(CultureInfo.InvariantCulture) + "]\\}", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>
    /// Frozen decorations built once in the static constructor and handed out through the
    /// properties below; frozen objects cannot be changed and can be shared across threads.
    /// </summary>
    static readonly TextDecoration mFirstUnderline;
    static readonly TextDecoration mSecondUnderline;
    static readonly TextDecoration mFirstStrikethrough;
    static readonly TextDecoration mSecondStrikethrough;
    static readonly TextDecorationCollection mUnderlineStrikethroughCollection;

    #region Convenvience Methods

    /// <summary>
    /// Worked example: 12 points times 1.3333 gives 16 pixels at the assumed 96 pixels per inch.
    /// </summary>
    public static double PointsToPixels(double value)
    {
      // There are 96 to 120 pixels per inch, we assume 96 pixels per inch.
      // 96 pixels per inch * ( 1 / 72 inches per point ) = 1.3333 pixels per point.
      return value * 1.3333333333333333;
    }

    /// <summary>
    /// Worked example: 300 units (one inch) times 0.32 gives 96 pixels.
    /// </summary>
    public static double DocumentUnitsToPixels(double value)
    {
      // There are 96 to 120 pixels per inch, we assume 96 pixels per inch.
      // ( 1 / 300 inches per document unit ) * 96 pixels per inch = .32 pixels per document unit.
      return value * 0.320;
    }

    /// <summary>
    /// Worked example: 1440 twips (one inch) times 0.0667 gives 96 pixels; 20 twips (one point)
    /// gives about 1.33 pixels.
    /// </summary>
    public static double TwipsToPixels(double value)
    {
      // There are 2 methods here
      // Using inches: ( 1 / 1440 inches per twip ) * 96 pixels per inch = 0.066666 pixels per twip.
      // Using points: ( 1 / 20 points per twip ) * ( 1 / 72 inches per point ) * 96 pixels per point.
      return value * 0.0666666666666666666;
    }

    public static float TwipsToDocumentUnits(float twips)
    {
      // Goes through inches, so 1440 twips is one inch and becomes whatever the converter maps one
      // inch to; the float division keeps fractions of a twip.
      return mConverter.InchesToModelUnitsF(twips / TwipsPerInch);
    }

    public static float PointsToDocumentUnits(float points)
    {
      // Worked example: 12 points / 72 = 0.1667 inch, times 300 = 50 units.
      return points / PointsPerInch * UnitsPerInch;
    }

    public static int TwipsToDocumentUnits(int twips)
    {
      // Integer overload: hands whole twips straight to the converter, so results follow the
      // converter's own rounding rather than this class's float math.
      return mConverter.TwipsToModelUnits(twips);
    }

    public static float DocumentUnitsToTwips(float units)
    {
      // Inverse of the point and twip conversions: 150 units / 300 = 0.5 inch, times 1440 = 720
      // twips. The reading methods use this to report indents and spacing in twips.
      return (units / UnitsPerInch) * TwipsPerInch;
    }

    public static float DocumentUnitsToPoints(float units)
    {
      // Worked example: 150 units / 300 = 0.5 inch, times 72 = 36 points.
      return (units / UnitsPerInch) * PointsPerInch;
    }

    public static float PointsToTwips(float points)
    {
      // Worked example: 12 points / 72 = 0.1667 inch, times 1440 = 240 twips, the same factor of
      // 20 used by the font-size conversions below.
      return (points / PointsPerInch) * TwipsPerInch;
    }

    public static float TwipsToPoints(float twips)
    {
      // Worked example: 240 twips / 1440 times 72 = 12 points.
      return (twips / TwipsPerInch) * PointsPerInch;
    }

    public static double GetOffsetFontSize(double normalFontSize)
    {
      // Size of raised or lowered text as a fraction of the normal size: a 12-point font gives 7.8
      // points.
      return normalFontSize * 0.65;
    }

    public static double GetSubscriptOffset(double subscriptedFontSize)
    {
      // Baseline drop for subscript text, scaled from the already reduced size: 7.8 points gives
      // an offset of about 1.7.
      return subscriptedFontSize * 0.22;
    }

    public static double GetSuperscriptOffset(double superscriptedFontSize)
    {
      // Baseline rise for superscript text, scaled from the reduced size: 7.8 points gives an
      // offset of about 5.2.
      return superscriptedFontSize * 0.6667;
    }

    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
    static DocumentUtility()
    {
      var underline = new TextDecoration();
      underline.Location = TextDecorationLocation.Underline;
      underline.Freeze();
      mFirstUnderline = underline;

      underline = new TextDecoration();
      underline.Location = TextDecorationLocation.Underline;
      underline.PenOffsetUnit = TextDecorationUnit.FontRecommended;
      underline.PenOffset = 2.5;
      underline.Freeze();
      mSecondUnderline = underline;

      var strike = new TextDecoration();
      strike.Location = TextDecorationLocation.Strikethrough;
      strike.PenOffsetUnit = TextDecorationUnit.FontRecommended;
      strike.PenOffset = -0.25;
      strike.Freeze();
      mFirstStrikethrough = strike;

      strike = new TextDecoration();
      strike.Location = TextDecorationLocation.Strikethrough;
      strike.PenOffsetUnit = TextDecorationUnit.FontRecommended;
      strike.PenOffset = 0.25;
      strike.Freeze();
      mSecondStrikethrough = strike;

      // Combined collection holding the stock WPF underline and strikethrough, for text that
      // carries both at once.
      var collection = new TextDecorationCollection();
      collection.Add(TextDecorations.Underline);
      collection.Add(TextDecorations.Strikethrough);
      collection.Freeze();
      mUnderlineStrikethroughCollection = collection;
    }

    public static TextDecoration FirstUnderlineDecoration
    {
      get { return mFirstUnderline; }
    }

    public static TextDecoration SecondUnderlineDecoration
    {
      get { return mSecondUnderline; }
    }

    public static TextDecoration FirstStrikethroughDecoration
    {
      get { return mFirstStrikethrough; }
    }

    public static TextDecoration SecondStrikethroughDecoration
    {
      get { return mSecondStrikethrough; }
    }

    public static TextDecorationCollection UnderlineStrikethroughDecorations
    {
      get { return mUnderlineStrikethroughCollection; }
    }

    /// <summary>
    /// Null falls back to the theme's window-text brush. The command's current brush is replaced
    /// only when it changes, so repeating the same colour never adds it to the recent list a second
    /// time.
    /// </summary>
    public static void UpdateTextColorBrush(SolidColorBrush newBrush, bool isCustomBrush)
    {
      if (newBrush == null)
      {
        newBrush = DynamicBrushes.WindowText;
      }

      if (DocumentCommands.SetCurrentTextColor.CurrentBrush != newBrush)
      {
        DocumentCommands.SetCurrentTextColor.CurrentBrush = newBrush;

        if (isCustomBrush)
        {
          DocumentCommands.SetCurrentTextColor.AddRecentBrush(newBrush);
        }
      }
    }

    /// <summary>
    /// Same pattern as UpdateTextColorBrush, but null falls back to the window brush and the
    /// highlight command holds the current brush; custom brushes go to the recent list kept by
    /// SetCurrentTextColor.
    /// </summary>
    public static void UpdateHighlightColorBrush(SolidColorBrush newBrush, bool isCustomBrush)
    {
      if (newBrush == null)
      {
        newBrush = DynamicBrushes.Window;
      }

      if (DocumentCommands.SetCurrentHighlightColor.CurrentBrush != newBrush)
      {
        DocumentCommands.SetCurrentHighlightColor.CurrentBrush = newBrush;

        if (isCustomBrush)
        {
          DocumentCommands.SetCurrentTextColor.AddRecentBrush(newBrush);
        }
      }
    }

    /// <summary>
    /// Background counterpart of the two methods above: null means the window brush, and custom
    /// brushes are also added to SetCurrentTextColor's recent list.
    /// </summary>
    internal static void UpdateBackgroundColorBrush(SolidColorBrush newBrush, bool isCustomBrush)
    {
      if (newBrush == null)
      {
        newBrush = DynamicBrushes.Window;
      }

      if (DocumentCommands.SetCurrentBackgroundColor.CurrentBrush != newBrush)
      {
        DocumentCommands.SetCurrentBackgroundColor.CurrentBrush = newBrush;

        if (isCustomBrush)
        {
          DocumentCommands.SetCurrentTextColor.AddRecentBrush(newBrush);
        }
      }
    }

    /// <summary>
    /// The conversions below copy the four channels one by one, so alpha is kept in both directions
    /// and a round trip gives back the same ARGB value.
    /// </summary>
    public static Color ToMediaColor(this System.Drawing.Color color)
    {
      return Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    public static System.Drawing.Color ToDrawingColor(this Color color)
    {
      return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    public static Color ToMediaColor(this ColorInfo color)
    {
      return Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    public static System.Drawing.Color ToDrawingColor(this ColorInfo color)
    {
      return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    public static ColorInfo ToColorInfo(this Color color)
    {
      return new ColorInfo(color.A, color.R, color.G, color.B);
    }

    public static ColorInfo ToColorInfo(this System.Drawing.Color color)
    {
      return new ColorInfo(color.A, color.R, color.G, color.B);
    }

    /// <summary>
    /// Draws a preview of the given underline kind across a width by height area, centred
    /// vertically. Either the control's UnderlineType or the app's UnderlineStyle is accepted; the
    /// first is converted to the second, and any other object draws nothing.
    /// </summary>
    public static void DrawUnderlineStyle(DrawingContext drawingContext, object underline, double width, double height, Brush foregroundBrush)
    {
      UnderlineStyle underlineStyle;
      if (underline is UnderlineType)
      {
        underlineStyle = (UnderlineStyle)(UnderlineType)underline;
      }
      else if (underline is UnderlineStyle)
      {
        underlineStyle = (UnderlineStyle)underline;
      }
      else
      {
        return;
      }

      double yPos = height / 2;
      double xEnd = width;

      // Push *.5 guideline set to fix drawing blur on underline and strikethroughs.
      drawingContext.PushGuidelineSet(new GuidelineSet(new double[] { 0.5, xEnd - 0.5 }, new double[] { yPos - 0.5, yPos + 0.5 }));

      // Thick variants use a 2.5-pixel pen. WPF dash arrays are in multiples of pen thickness, so
      // the gaps in the thick dotted and dashed kinds grow in proportion too.
      double thickUnderlineSize = 2.5;

      switch (underlineStyle)
      {
        case UnderlineStyle.Single:
          drawingContext.DrawLine(new Pen(foregroundBrush, 1.0), new Point(0, yPos), new Point(xEnd, yPos));
          break;

        // Double underline: two 1-pixel lines two pixels apart, one above and one below the
        // centre.
        case UnderlineStyle.Double:
          drawingContext.DrawLine(new Pen(foregroundBrush, 1.0), new Point(0, yPos - 1.0), new Point(xEnd, yPos - 1.0));
          drawingContext.DrawLine(new Pen(foregroundBrush, 1.0), new Point(0, yPos + 1.0), new Point(xEnd, yPos + 1.0));
          break;

        case UnderlineStyle.Dotted:
          // A zero-length dash with round caps draws as a dot as wide as the pen, and the 3 gives
          // the gap, so the result is evenly spaced dots.
          drawingContext.DrawLine(new Pen(foregroundBrush, 1.0) { DashCap = PenLineCap.Round, DashStyle = new DashStyle(new double[] { 0.0, 3.0 }, 0) }, new Point(0, yPos), new Point(xEnd, yPos));
          break;

        case UnderlineStyle.ThickDotted:
          drawingContext.DrawLine(new Pen(foregroundBrush, thickUnderlineSize) { DashCap = PenLineCap.Round, DashStyle = new DashStyle(new double[] { 0.0, 3.0 }, 0) }, new Point(0, yPos), new Point(xEnd, yPos));
          break;

        case UnderlineStyle.Dashed:
          drawingContext.DrawLine(new Pen(foregroundBrush, 1.0) { DashCap = PenLineCap.Flat, DashStyle = new DashStyle(new double[] { 2.0, 2.0 }, 0) }, new Point(0, yPos), new Point(xEnd, yPos));
          break;

        case UnderlineStyle.ThickDashed:
          drawingContext.DrawLine(new Pen(foregroundBrush, thickUnderlineSize) { DashCap = PenLineCap.Flat, DashStyle = new DashStyle(new double[] { 2.0, 2.0 }, 0) }, new Point(0, yPos), new Point(xEnd, yPos));
          break;

        case UnderlineStyle.DashDotted:
          // Pattern 3-on, 2-off, 0-on (a dot), 2-off, repeated; the DotDotDash case adds one more
          // dot-and-gap pair.
          drawingContext.DrawLine(new Pen(foregroundBrush, 1.0) { DashCap = PenLineCap.Round, DashStyle = new DashStyle(new double[] { 3.0, 2.0, 0.0, 2.0 }, 0) }, new Point(0, yPos), new Point(xEnd, yPos));
          break;

        case UnderlineStyle.ThickDashDotted:
          drawingContext.DrawLine(new Pen(foregroundBrush, thickUnderlineSize) { DashCap = PenLineCap.Round, DashStyle = new DashStyle(new double[] { 3.0, 2.0, 0.0, 2.0 }, 0) }, new Point(0, yPos), new Point(xEnd, yPos));
          break;

        case UnderlineStyle.DashDotDotted:
          drawingContext.DrawLine(new Pen(foregroundBrush, 1.0) { DashCap = PenLineCap.Round, DashStyle = new DashStyle(new double[] { 3.0, 2.0, 0.0, 2.0, 0.0, 2.0 }, 0) }, new Point(0, yPos), new Point(xEnd, yPos));
          break;

        case UnderlineStyle.ThickDashDotDotted:
          drawingContext.DrawLine(new Pen(foregroundBrush, thickUnderlineSize) { DashCap = PenLineCap.Round, DashStyle = new DashStyle(new double[] { 3.0, 2.0, 0.0, 2.0, 0.0, 2.0 }, 0) }, new Point(0, yPos), new Point(xEnd, yPos));
          break;

        case UnderlineStyle.LongDashed:
          drawingContext.DrawLine(new Pen(foregroundBrush, 1.0) { DashCap = PenLineCap.Flat, DashStyle = new DashStyle(new double[] { 6.0, 3.0 }, 0) }, new Point(0, yPos), new Point(xEnd, yPos));
          break;

        case UnderlineStyle.ThickLongDashed:
          drawingContext.DrawLine(new Pen(foregroundBrush, thickUnderlineSize) { DashCap = PenLineCap.Flat, DashStyle = new DashStyle(new double[] { 6.0, 3.0 }, 0) }, new Point(0, yPos), new Point(xEnd, yPos));
          break;

        case UnderlineStyle.ThickSingle:
          drawingContext.DrawLine(new Pen(foregroundBrush, thickUnderlineSize), new Point(0, yPos), new Point(xEnd, yPos));
          break;

        // The wave is a tiled brush, not a stroked path. One tile holds a diagonal stroke from
        // (0,1) to (3,4) inside a transparent 6 by 6 square that keeps the drawing's bounds fixed.
        // The viewbox crops it to 3 by 5, and FlipX mirrors every second tile, so rising and
        // falling strokes alternate into a zigzag.
        case UnderlineStyle.ThickWave:
        case UnderlineStyle.Wave:
          double thickness = (underlineStyle == UnderlineStyle.ThickWave ? thickUnderlineSize : 1.0);
          Pen wavePen = new Pen(foregroundBrush, thickness) { StartLineCap = PenLineCap.Triangle, EndLineCap = PenLineCap.Triangle };
          DrawingGroup waveGeometry = new DrawingGroup();
          waveGeometry.Children.Add(new GeometryDrawing
          {
            Geometry = new RectangleGeometry(new Rect(0, 0, 6, 6)),
            Brush = Brushes.Transparent
          });
          PathGeometry path = new PathGeometry();
          path.AddGeometry(new LineGeometry(new Point(0, 1), new Point(3, 4)));
          path.Freeze();
          GeometryDrawing waveDrawing = new GeometryDrawing(null, wavePen, path);
          waveDrawing.Freeze();
          waveGeometry.Children.Add(waveDrawing);
          DrawingBrush wavyBrush = new DrawingBrush(waveGeometry);
          wavyBrush.ViewboxUnits = BrushMappingMode.Absolute;
          wavyBrush.ViewportUnits = BrushMappingMode.Absolute;
          wavyBrush.Viewbox = new Rect(0, 0, 3, 5);
          wavyBrush.Viewport = new Rect(1, 0, 3, 6);
          wavyBrush.Stretch = Stretch.None;
          wavyBrush.TileMode = TileMode.FlipX;
          wavyBrush.Freeze();

          // The band is 3 pixels high, from one pixel above the centre line, so the tiled zigzag
          // shows across the full width.
          drawingContext.DrawRectangle(wavyBrush, null, new Rect(0.0, yPos - 1.0, xEnd - 0.0, 3.0));
          break;

        // Same tiling idea as the single wave, with two parallel diagonals three pixels apart in a
        // 6 by 9 tile, painted into a 7-pixel band starting three pixels above the centre.
        case UnderlineStyle.DoubleWave:
          Pen doubleWavePen = new Pen(foregroundBrush, 1.0) { StartLineCap = PenLineCap.Triangle, EndLineCap = PenLineCap.Triangle };
          DrawingGroup doubleWaveGeometry = new DrawingGroup();
          doubleWaveGeometry.Children.Add(new GeometryDrawing
          {
            Geometry = new RectangleGeometry(new Rect(0, 0, 6, 9)),
            Brush = Brushes.Transparent
          });
          PathGeometry firstPath = new PathGeometry();
          firstPath.AddGeometry(new LineGeometry(new Point(0, 1), new Point(3, 4)));
          firstPath.Freeze();
          GeometryDrawing firstWaveDrawing = new GeometryDrawing(null, doubleWavePen, firstPath);
          firstWaveDrawing.Freeze();
          doubleWaveGeometry.Children.Add(firstWaveDrawing);
          PathGeometry secondPath = new PathGeometry();
          secondPath.AddGeometry(new LineGeometry(new Point(0, 4), new Point(3, 7)));
          secondPath.Freeze();
          GeometryDrawing secondWaveDrawing = new GeometryDrawing(null, doubleWavePen, secondPath);
          secondWaveDrawing.Freeze();
          doubleWaveGeometry.Children.Add(secondWaveDrawing);
          DrawingBrush doubleWavyBrush = new DrawingBrush(doubleWaveGeometry);
          doubleWavyBrush.ViewboxUnits = BrushMappingMode.Absolute;
          doubleWavyBrush.ViewportUnits = BrushMappingMode.Absolute;
          doubleWavyBrush.Viewbox = new Rect(0, 0, 3, 8);
          doubleWavyBrush.Viewport = new Rect(1, 4, 3, 9);
          doubleWavyBrush.Stretch = Stretch.None;
          doubleWavyBrush.TileMode = TileMode.FlipX;
          doubleWavyBrush.Freeze();

          drawingContext.DrawRectangle(doubleWavyBrush, null, new Rect(0.0, yPos - 3.0, xEnd - 0.0, 7.0));
          break;
      }

      // Pop guidelines off
      drawingContext.Pop();
    }

    /// <summary>
    /// Strikethrough preview with the same conventions as DrawUnderlineStyle: StrikeoutType or
    /// StrikethroughStyle is accepted, and other objects, or styles other than Single and Double,
    /// draw nothing within the guideline push and pop.
    /// </summary>
    public static void DrawStrikethroughStyle(DrawingContext drawingContext, object strikethrough, double width, double height, Brush foregroundBrush)
    {
      StrikethroughStyle strikethroughStyle;
      if (strikethrough is StrikeoutType)
      {
        strikethroughStyle = (StrikethroughStyle)(StrikeoutType)strikethrough;
      }
      else if (strikethrough is StrikethroughStyle)
      {
        strikethroughStyle = (StrikethroughStyle)strikethrough;
      }
      else
      {
        return;
      }

      double yPos = height / 2;
      double xEnd = width;

      // Push *.5 guideline set to fix drawing blur on underline and strikethroughs.
      drawingContext.PushGuidelineSet(new GuidelineSet(new double[] { 0.5, xEnd - 0.5 }, new double[] { yPos - 0.5, yPos + 0.5 }));

      switch (strikethroughStyle)
      {
        case StrikethroughStyle.Single:
          drawingContext.DrawLine(new Pen(foregroundBrush, 1.0), new Point(0, yPos), new Point(xEnd, yPos));
          break;

        case StrikethroughStyle.Double:
          drawingContext.DrawLine(new Pen(foregroundBrush, 1.0), new Point(0, yPos - 1.0), new Point(xEnd, yPos - 1.0));
          drawingContext.DrawLine(new Pen(foregroundBrush, 1.0), new Point(0, yPos + 1.0), new Point(xEnd, yPos + 1.0));
          break;
      }

      // Pop guidelines off
      drawingContext.Pop();
    }

    /// <summary>
    /// Returns true only when WPF can resolve a glyph typeface and that typeface flags itself as a
    /// symbol font. A missing glyph typeface, or an IOException while loading it, gives false.
    /// </summary>
    public static bool IsSymbolFont(Typeface typeface)
    {
      // The TryGetGlyphTypeface mechanism throws an exception sometimes, which we
      // need to ignore. There are other documented exceptions, but they should not 
      // occur in our application.
      try
      {
        GlyphTypeface glyphTypeface;
        if (typeface.TryGetGlyphTypeface(out glyphTypeface))
        {
          if (glyphTypeface.Symbol)
          {
            return true;
          }
        }
      }
      catch (IOException)
      {
      }

      return false;
    }
    #endregion Convenvience Methods

    #region Convert DevExpress to HMI styles

    /// <summary>
    /// A range may run backwards when the selection was made from right to left, so this returns
    /// whichever end comes earlier; GetLastPosition returns the later one. The list methods use
    /// them to find the first and last paragraph.
    /// </summary>
    internal static DocumentPosition GetFirstPosition(this DocumentRange range)
    {
      if (range.End > range.Start)
      {
        return range.Start;
      }
      return range.End;
    }

    internal static DocumentPosition GetLastPosition(this DocumentRange range)
    {
      if (range.End > range.Start)
      {
        return range.End;
      }
      return range.Start;
    }

    /// <summary>
    /// The character-update object holds the merged properties for the whole range and is disposed
    /// straight after reading, before the style is returned.
    /// </summary>
    internal static CharacterStyleInfo GetCharacterStyle(RichEditorPlus editor, DocumentRange range)
    {
      CharacterStyleInfo style = new CharacterStyleInfo();
      using (IDisposableCharacterProperties props = editor.CreateCharacterUpdate(range))
      {
        DocumentUtility.GetCharacterStyleFromProperties(props, style);
      }
      return style;
    }

    /// <summary>
    /// Nullable properties come back null when the range mixes values, and those fields stay unset
    /// in the style. Font size goes from points to twips: 12 points / 72 times 1440 = 240. Booleans
    /// are copied as nullable values, so mixed ones stay null.
    /// </summary>
    static void GetCharacterStyleFromProperties(CharacterPropertiesBase props, CharacterStyleInfo style)
    {
      style.FontFamily = props.FontName;

      if (props.FontSize != null)
      {
        style.FontSize = props.FontSize.Value / PointsPerInch * TwipsPerInch;
      }

      style.IsSubscript = props.Subscript;
      style.IsSuperscript = props.Superscript;
      style.IsBold = props.Bold;
      style.IsItalic = props.Italic;
      style.IsAllCaps = props.AllCaps;
      style.IsHidden = props.Hidden;

      if (props.Strikeout != null)
      {
        style.StrikethroughStyle = (StrikethroughStyle)props.Strikeout.Value;
      }

      if (props.Underline != null)
      {
        style.UnderlineStyle = (UnderlineStyle)props.Underline.Value;
      }

      // An empty colour is mapped to the style's default here, and ApplyCharacterStyle maps the
      // default back to empty, so reading and writing a colour round-trips.
      if (props.ForeColor != null)
      {
        // If a color is empty, the control is treated as "mixed", so provide a default.
        //
        // NOTE: An empty color is currently a default text color, but will soon be
        // interpreted as an automatically determined foreground color.
        if (props.ForeColor.Value.IsEmpty)
        {
          style.TextColor = CharacterStyleInfo.Default.TextColor;
        }
        else
        {
          style.TextColor = props.ForeColor.Value.ToColorInfo();
        }
      }

      if (props.BackColor != null)
      {
        // If a color is empty, the control is treated as "mixed", so provide a default.
        //
        // NOTE: An empty color is currently a default background color, but will soon be
        // interpreted as an automatically determined background color.
        if (props.BackColor.Value.IsEmpty)
        {
          style.BackgroundColor = CharacterStyleInfo.Default.BackgroundColor;
        }
        else
        {
          style.BackgroundColor = props.BackColor.Value.ToColorInfo();
        }
      }

      if (props.UnderlineColor != null)
      {
        if (props.UnderlineColor.Value.IsEmpty)
        {
          style.UnderlineColor = CharacterStyleInfo.Default.UnderlineColor;
        }
        else
        {
          style.UnderlineColor = props.UnderlineColor.Value.ToColorInfo();
        }
      }
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    internal static void ApplyCharacterStyleToDocument(RichEditorPlus editor, DocumentRange range, CharacterStyleInfo style, bool updateUI)
    {
      using (IDisposableCharacterProperties props = editor.CreateCharacterUpdate(range))
      {
        DocumentUtility.ApplyCharacterStyle(props, style);

        if (style.HasFontFamily)
        {
          if (updateUI)
          {
            NamedTypeface typeface = FontItemsCollection.Instance.Find(style.FontFamily);
            if (typeface != null)
            {
              FontItemsCollection.Instance.AddRecentFont(typeface);
            }
          }
        }
      }
    }

    /// <summary>
    /// Resets the property object first so that only the fields the style has are written. Each
    /// write is skipped when the value already matches, so a partial style leaves the range's other
    /// formatting alone.
    /// </summary>
    public static void ApplyCharacterStyle(CharacterPropertiesBase props, CharacterStyleInfo style)
    {
      props.Reset();

      if (style.HasFontFamily)
      {
        if (style.FontFamily != props.FontName)
        {
          props.FontName = style.FontFamily;
        }
      }

      if (style.HasFontSize)
      {
        // Twips back to points: 240 / 1440 times 72 = 12.
        float units = style.FontSize.Value / TwipsPerInch * PointsPerInch;
        if (units != props.FontSize)
        {
          props.FontSize = units;
        }
      }

      if (style.HasIsSubscript)
      {
        if (style.IsSubscript.Value != props.Subscript)
        {
          props.Subscript = style.IsSubscript.Value;
        }
      }

      if (style.HasIsSuperscript)
      {
        if (style.IsSuperscript.Value != props.Superscript)
        {
          props.Superscript = style.IsSuperscript.Value;
        }
      }

      if (style.HasIsBold)
      {
        if (style.IsBold.Value != props.Bold)
        {
          props.Bold = style.IsBold.Value;
        }
      }

      if (style.HasIsItalic)
      {
        if (style.IsItalic.Value != props.Italic)
        {
          props.Italic = style.IsItalic.Value;
        }
      }

      if (style.HasIsAllCaps)
      {
        if (style.IsAllCaps.Value != props.AllCaps)
        {
          props.AllCaps = style.IsAllCaps.Value;
        }
      }

      if (style.HasIsHidden)
      {
        if (style.IsHidden.Value != props.Hidden)
        {
          props.Hidden = style.IsHidden.Value;
        }
      }

      if (style.HasUnderlineStyle)
      {
        UnderlineType underline = (UnderlineType)style.UnderlineStyle.Value;
        if (underline != props.Underline)
        {
          props.Underline = underline;
        }
      }

      if (style.HasStrikethroughStyle)
      {
        StrikeoutType strikeout = (StrikeoutType)style.StrikethroughStyle.Value;
        if (strikeout != props.Strikeout)
        {
          props.Strikeout = strikeout;
        }
      }

      if (style.HasTextColor)
      {
        // If a color is empty, the control is treated as "mixed", so provide a default.
        //
        // NOTE: An empty color is currently a default text color, but will soon be
        // interpreted as an automatically determined foreground color.
        System.Drawing.Color color;
        // A text colour equal to the default is stored as an empty colour, keeping the paragraph
        // on automatic colour rather than a fixed one; every other value is written as its ARGB
        // equivalent.
        if (style.TextColor.Value == CharacterStyleInfo.Default.TextColor.Value)
        {
          color = System.Drawing.Color.Empty;
        }
        else
        {
          color = style.TextColor.Value.ToDrawingColor();
        }

        if (props.ForeColor != color)
        {
          props.ForeColor = color;
        }
      }

      if (style.HasBackgroundColor)
      {
        // If a color is empty, the control is treated as "mixed", so provide a default.
        //
        // NOTE: An empty color is currently a default background color, but will soon be
        // interpreted as an automatically determined background color.
        System.Drawing.Color color;
        // Same default-to-empty mapping as for text colour, applied to the background.
        if (style.BackgroundColor.Value == CharacterStyleInfo.Default.BackgroundColor.Value)
        {
          color = System.Drawing.Color.Empty;
        }
        else
        {
          color = style.BackgroundColor.Value.ToDrawingColor();
        }

        if (props.BackColor != color)
        {
          props.BackColor = color;
        }
      }

      if (style.HasUnderlineColor)
      {
        // If a color is empty, the control is treated as "mixed", so provide a default.
        //
        // NOTE: An empty color is currently a default underline color, but may soon be
        // interpreted as an automatically determined underline color.
        System.Drawing.Color color;
        // Same default-to-empty mapping, applied to the underline colour.
        if (style.UnderlineColor.Value == CharacterStyleInfo.Default.UnderlineColor.Value)
        {
          color = System.Drawing.Color.Empty;
        }
        else
        {
          color = style.UnderlineColor.Value.ToDrawingColor();
        }

        if (props.UnderlineColor != color)
        {
          props.UnderlineColor = color;
        }
      }
    }

    /// <summary>
    /// Builds a paragraph style in two passes over the same range: first the scalar attributes,
    /// then the tab stops, each with its own property update.
    /// </summary>
    internal static ParagraphStyleInfo GetParagraphStyle(RichEditorPlus editor, DocumentRange range)
    {
      ParagraphStyleInfo style = new ParagraphStyleInfo();

      GetParagraphStyleParagraphAttributes(editor, range, style);
      GetParagraphStyleTabs(editor, range, style);

      return style;
    }

    internal static void GetParagraphStyleParagraphAttributes(RichEditorPlus editor, DocumentRange range, ParagraphStyleInfo style)
    {
      // Every measurement is converted from document units to twips. A value that is null because
      // the range is mixed leaves that field unset.
      using (IDisposableParagraphProperties props = editor.CreateParagraphUpdate(range))
      {
        if (props.Alignment != null)
        {
          style.Alignment = (ParagraphAlignment)props.Alignment.Value;
        }

        if (props.SpacingBefore != null)
        {
          style.TopSpacing = DocumentUtility.DocumentUnitsToTwips(props.SpacingBefore.Value);
        }

        if (props.SpacingAfter != null)
        {
          style.BottomSpacing = DocumentUtility.DocumentUnitsToTwips(props.SpacingAfter.Value);
        }

        if (props.LeftIndent != null)
        {
          style.LeftIndent = DocumentUtility.DocumentUnitsToTwips(props.LeftIndent.Value);
        }

        if (props.RightIndent != null)
        {
          style.RightIndent = DocumentUtility.DocumentUnitsToTwips(props.RightIndent.Value);
        }

        // The first-line indent is stored as a signed twip value: indented is positive and hanging
        // is negative. For example, a hanging indent of 75 units becomes -360 twips. When the type
        // is None, the field is left unset.
        if (props.FirstLineIndentType != null && props.FirstLineIndent != null)
        {
          float direction;
          if (props.FirstLineIndentType.Value != ParagraphFirstLineIndent.None)
          {
            if (props.FirstLineIndentType.Value == ParagraphFirstLineIndent.Indented)
            {
              direction = 1.0f;
            }
            else
            {
              direction = -1.0f;
            }

            style.FirstLineIndent = DocumentUtility.DocumentUnitsToTwips(props.FirstLineIndent.Value) * direction;
          }
        }

        style.SuppressHyphenation = props.SuppressHyphenation;
        style.SuppressLineNumbers = props.SuppressLineNumbers;
        style.TocOutlineLevel = props.OutlineLevel;

        style.LineSpacing = DocumentUtility.GetLineSpacing(props);
      }
    }

    /// <summary>
    /// Returns null when the spacing type is mixed, or when its amount is missing. Named types
    /// become multiples: single is 1.0, sesquialteral is 1.5, double is 2.0. Exactly and AtLeast
    /// carry their amount converted to twips.
    /// </summary>
    internal static LineSpacing? GetLineSpacing(ParagraphPropertiesBase props)
    {
      if (props.LineSpacingType != null)
      {
        if (props.LineSpacingType.Value == ParagraphLineSpacing.Single)
        {
          return new LineSpacing(LineSpacingMode.Percentage, 1.0f);
        }
        if (props.LineSpacingType.Value == ParagraphLineSpacing.Sesquialteral)
        {
          return new LineSpacing(LineSpacingMode.Percentage, 1.5f);
        }
        if (props.LineSpacingType.Value == ParagraphLineSpacing.Double)
        {
          return new LineSpacing(LineSpacingMode.Percentage, 2.0f);
        }
        if (props.LineSpacingType.Value == ParagraphLineSpacing.Multiple && props.LineSpacingMultiplier != null)
        {
          return new LineSpacing(LineSpacingMode.Percentage, props.LineSpacingMultiplier.Value);
        }
        if (props.LineSpacingType.Value == ParagraphLineSpacing.Exactly && props.LineSpacing != null)
        {
          return new LineSpacing(LineSpacingMode.Exact, DocumentUtility.DocumentUnitsToTwips(props.LineSpacing.Value));
        }
        if (props.LineSpacingType.Value == ParagraphLineSpacing.AtLeast && props.LineSpacing != null)
        {
          return new LineSpacing(LineSpacingMode.AtLeast, DocumentUtility.DocumentUnitsToTwips(props.LineSpacing.Value));
        }
      }

      return null;
    }

    /// <summary>
    /// Clears the style's tab list and then refills it with the range's non-deleted tabs, converted
    /// to twips. BeginUpdateTabs and EndUpdateTabs are always paired through finally. A null
    /// collection, returned when the range mixes tabs, leaves the list empty.
    /// </summary>
    internal static void GetParagraphStyleTabs(RichEditorPlus editor, DocumentRange range, ParagraphStyleInfo style)
    {
      using (IDisposableParagraphProperties props = editor.CreateParagraphUpdate(range))
      {
        TabInfoCollection tabs = null;
        try
        {
          tabs = props.BeginUpdateTabs(false);

          style.TabStops.Clear();

          if (tabs != null)
          {
            foreach (TabInfo tab in tabs)
            {
              if (!tab.Deleted)
              {
                style.TabStops.Add(new TabStop((TabStopType)tab.Alignment, (TabStopLeaderType)tab.Leader, DocumentUtility.DocumentUnitsToTwips(tab.Position)));
              }
            }
          }
        }
        finally
        {
          props.EndUpdateTabs(tabs);
        }
      }
    }
    #endregion Convert DevExpress to HMI styles

    #region List Style

    /// <summary>
    /// Merges the list settings of every paragraph in the range into one ListStyleInfo and the two
    /// out values. The first value seen for a setting is recorded, and any later different value
    /// turns it to null, which marks it as mixed. For example, a bullet paragraph followed by a
    /// numbered one gives listType null.
    /// </summary>
    public static ListStyleInfo GetListStyle(RichEditorPlus editor, DocumentRange range, out ListType? listType, out int? listLevel)
    {
      Paragraph firstParagraph = editor.Document.GetParagraph(DocumentUtility.GetFirstPosition(range));
      Paragraph lastParagraph = editor.Document.GetParagraph(DocumentUtility.GetLastPosition(range));

      // Refreshes the cached list wrappers before reading, so the NumberingLists lookups below
      // reflect the current model.
      DocumentUtility.InvalidateLists(editor.Document);

      // Aggregate list types. ex: If the entire selection belongs to the same list, we
      // give it a particular list type.  If the selection is entirely bullets, we give
      // it the bullet list type... in other cases if the types are mixed, the list type
      // is set to null - so it is possible for someone to select more than one paragraph
      // that is not in a list - in which case null would be returned.

      listType = null;
      bool hasListType = false;

      listLevel = null;
      bool hasListLevel = false;

      bool hasListStyle = false;

      ListStyleInfo style = new ListStyleInfo();

      // One flag per level (0 to 8) and per setting. Each flag records that a first value has
      // already been stored, which is what lets a later differing value clear the setting instead
      // of overwriting it.
      bool[] hasType = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasNumberingStyle = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasBullet = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasDisplayFormatString = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasBulletFontName = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasBulletNumberFormat = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasSeparator = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasFirstNumber = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasRelativeRestartLevel = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasNumberPosition = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasTextPosition = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasNoRestart = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasNoBulletResize = new bool[ListStyleInfo.MaxLevelCount];
      bool[] hasConvertPreviousToDecimal = new bool[ListStyleInfo.MaxLevelCount];

      for (int paragraphIndex = firstParagraph.Index; paragraphIndex <= lastParagraph.Index; paragraphIndex++)
      {
        Paragraph paragraph = editor.Document.Paragraphs[paragraphIndex];
        ListType paragraphListType;

        if (paragraph.IsInList)
        {
          NumberingList list = editor.Document.NumberingLists[paragraph.ListIndex];

          // Bullet and simple numbering map directly; every other numbering type counts as Mixed.
          if (list.NumberingType == NumberingType.Bullet)
          {
            paragraphListType = ListType.Bullet;
          }
          else if (list.NumberingType == NumberingType.Simple)
          {
            paragraphListType = ListType.Numbered;
          }
          else
          {
            paragraphListType = ListType.Mixed;
          }

          int paragraphListLevel = paragraph.ListLevel;
          if (!hasListLevel)
          {
            listLevel = paragraphListLevel;
            hasListLevel = true;
          }
          else if (paragraphListLevel != listLevel)
          {
            listLevel = null;
          }
        }
        else
        {
          paragraphListType = ListType.None;
          // A paragraph outside any list makes an already recorded level mixed.
          if (hasListLevel)
          {
            listLevel = null;
          }
        }

        if (!hasListType)
        {
          listType = paragraphListType;
          hasListType = true;
        }
        else if (paragraphListType != listType)
        {
          listType = null;
        }

        if (paragraph.IsInList)
        {
          NumberingList list = editor.Document.NumberingLists[paragraph.ListIndex];
          // Simple lists are checked on level 0 only; multilevel lists on all nine levels.
          bool isSimpleList = list.AbstractNumberingList.NumberingType != NumberingType.MultiLevel;

          if (!hasListStyle)
          {
            style.IsSimpleList = isSimpleList;
            hasListStyle = true;
          }
          else if (isSimpleList != style.IsSimpleList)
          {
            style.IsSimpleList = null;
          }

          int testedLevelCount = isSimpleList ? 1 : ListStyleInfo.MaxLevelCount;

          for (int levelNumber = 0; levelNumber < testedLevelCount; levelNumber++)
          {
            // The level is cloned, changed and written back with SetLevel, so the style's stored
            // level is replaced rather than edited in place.
            ListLevelInfo level = style.GetLevel(levelNumber).Clone();

            OverrideListLevel levelProps = list.Levels[levelNumber];

            ListLevelType type = levelProps.BulletLevel ? ListLevelType.BulletList : ListLevelType.NumberList;
            if (!hasType[levelNumber])
            {
              level.Type = type;
              hasType[levelNumber] = true;
            }
            else if (type != level.Type)
            {
              level.Type = null;
            }

            CharacterStyleInfo characterStyle = new CharacterStyleInfo();
            GetCharacterStyleFromProperties(levelProps.CharacterProperties, characterStyle);

            // For bullet levels, the font name is moved out of the character format and into
            // BulletFontName, so BulletNumberFormat compares only the remaining formatting across
            // paragraphs.
            string bulletFontName;
            if (type == ListLevelType.BulletList)
            {
              bulletFontName = characterStyle.FontFamily;
              characterStyle.FontFamily = null;
            }
            else
            {
              bulletFontName = null;
            }

            if (!hasBulletFontName[levelNumber])
            {
              level.BulletFontName = bulletFontName;
              hasBulletFontName[levelNumber] = true;
            }
            else if (bulletFontName != level.BulletFontName)
            {
              level.BulletFontName = null;
            }

            if (!hasBulletNumberFormat[levelNumber])
            {
              level.BulletNumberFormat = characterStyle;
              hasBulletNumberFormat[levelNumber] = true;
            }
            else if (!characterStyle.Matches(level.BulletNumberFormat))
            {
              level.BulletNumberFormat = null;
            }

            ListNumberStyle numberingStyle = (ListNumberStyle)levelProps.NumberingFormat;
            // Only a value defined in ListNumberStyle is taken as the first recorded value; an
            // undefined value drops to the comparison branch instead.
            if (!hasNumberingStyle[levelNumber] && Enum.IsDefined(typeof(ListNumberStyle), numberingStyle))
            {
              level.NumberingStyle = numberingStyle;
              hasNumberingStyle[levelNumber] = true;
            }
            else if (numberingStyle != level.NumberingStyle)
            {
              level.NumberingStyle = null;
            }

            // The bullet is the first character of the level's display string. An empty string
            // leaves the bullet untouched, while a null string marks it as mixed.
            if (type == ListLevelType.BulletList)
            {
              if (levelProps.DisplayFormatString != null)
              {
                if (levelProps.DisplayFormatString.Length > 0)
                {
                  char bullet = levelProps.DisplayFormatString[0];
                  if (!hasBullet[levelNumber])
                  {
                    level.Bullet = bullet;
                    hasBullet[levelNumber] = true;
                  }
                  else if (bullet != level.Bullet)
                  {
                    level.Bullet = null;
                  }
                }
              }
              else
              {
                level.Bullet = null;
                hasBullet[levelNumber] = true;
              }
            }
            else if (type == ListLevelType.NumberList)
            {
              if (levelProps.DisplayFormatString != null)
              {
                // Number levels compare the format in the app's "#n" form, converted from the
                // control's "{n}" placeholders.
                string formatString = DocumentUtility.ConvertToListLevelFormatString(levelProps.DisplayFormatString);
                if (!hasDisplayFormatString[levelNumber])
                {
                  level.FormatString = formatString;
                  hasDisplayFormatString[levelNumber] = true;
                }
                else if (formatString != level.FormatString)
                {
                  level.FormatString = null;
                }
              }
              else
              {
                level.FormatString = null;
                hasDisplayFormatString[levelNumber] = true;
              }
            }

            char separator = levelProps.Separator;
            if (!hasSeparator[levelNumber])
            {
              level.Separator = separator;
              hasSeparator[levelNumber] = true;
            }
            else if (separator != level.Separator)
            {
              level.Separator = null;
            }

            int first = levelProps.Start;
            if (!hasFirstNumber[levelNumber])
            {
              level.FirstNumber = first;
              hasFirstNumber[levelNumber] = true;
            }
            else if (first != level.FirstNumber)
            {
              level.FirstNumber = null;
            }

            int relativeRestartLevel = levelProps.RelativeRestartLevel;
            if (!hasRelativeRestartLevel[levelNumber])
            {
              level.RelativeRestartLevel = relativeRestartLevel;
              hasRelativeRestartLevel[levelNumber] = true;
            }
            else if (relativeRestartLevel != level.RelativeRestartLevel)
            {
              level.RelativeRestartLevel = null;
            }

            float? paragraphNumberPosition;
            float? paragraphTextPosition;
            // Positions come from the paragraph's own indents, not the level's, so paragraphs with
            // local indent overrides can make the positions mixed.
            getListPositionsInTwips(levelProps, paragraph, out paragraphNumberPosition, out paragraphTextPosition);

            if (!hasNumberPosition[levelNumber])
            {
              if (paragraphNumberPosition.HasValue)
              {
                // The first recorded number position is clamped at zero; later paragraphs are
                // compared against that clamped value.
                level.NumberPosition = Math.Max(0, paragraphNumberPosition.Value);
              }
              else
              {
                level.NumberPosition = null;
              }
              hasNumberPosition[levelNumber] = true;
            }
            else if (paragraphNumberPosition != level.NumberPosition)
            {
              level.NumberPosition = null;
            }

            if (!hasTextPosition[levelNumber])
            {
              level.TextPosition = paragraphTextPosition;
              hasTextPosition[levelNumber] = true;
            }
            else if (paragraphTextPosition != level.TextPosition)
            {
              level.TextPosition = null;
            }

            bool noRestart = levelProps.SuppressRestart;
            if (!hasNoRestart[levelNumber])
            {
              level.DisableNumberingRestart = noRestart;
              hasNoRestart[levelNumber] = true;
            }
            else if (noRestart != level.DisableNumberingRestart)
            {
              level.DisableNumberingRestart = null;
            }

            bool noBulletResize = levelProps.SuppressBulletResize;
            if (!hasNoBulletResize[levelNumber])
            {
              level.DisableBulletResizing = noBulletResize;
              hasNoBulletResize[levelNumber] = true;
            }
            else if (noBulletResize != level.DisableBulletResizing)
            {
              level.DisableBulletResizing = null;
            }

            bool convertPreviousToDecimal = levelProps.ConvertPreviousLevelNumberingToDecimal;
            if (!hasConvertPreviousToDecimal[levelNumber])
            {
              level.ConvertPreviousLevelToDecimal = convertPreviousToDecimal;
              hasConvertPreviousToDecimal[levelNumber] = true;
            }
            else if (convertPreviousToDecimal != level.ConvertPreviousLevelToDecimal)
            {
              level.ConvertPreviousLevelToDecimal = null;
            }

            style.SetLevel(levelNumber, level);
          }
        }
        else
        {
          if (hasListStyle)
          {
            style.IsSimpleList = null;
          }

          for (int levelNumber = 0; levelNumber < ListStyleInfo.MaxLevelCount; levelNumber++)
          {
            ListLevelInfo level = style.GetLevel(levelNumber).Clone();

            if (hasType[levelNumber])
            {
              level.Type = null;
            }

            if (hasBullet[levelNumber])
            {
              level.Bullet = null;
            }

            if (hasBulletFontName[levelNumber])
            {
              level.BulletFontName = null;
            }

            if (hasBulletNumberFormat[levelNumber])
            {
              level.BulletNumberFormat = new CharacterStyleInfo();
            }

            if (hasNumberingStyle[levelNumber])
            {
              level.NumberingStyle = null;
            }

            if (hasDisplayFormatString[levelNumber])
            {
              level.FormatString = null;
            }

            if (hasSeparator[levelNumber])
            {
              level.Separator = null;
            }

            if (hasFirstNumber[levelNumber])
            {
              level.FirstNumber = null;
            }

            if (hasRelativeRestartLevel[levelNumber])
            {
              level.RelativeRestartLevel = null;
            }

            if (hasNumberPosition[levelNumber])
            {
              level.NumberPosition = null;
            }

            if (hasTextPosition[levelNumber])
            {
              level.TextPosition = null;
            }

            if (hasNoRestart[levelNumber])
            {
              level.DisableNumberingRestart = null;
            }

            if (hasNoBulletResize[levelNumber])
            {
              level.DisableBulletResizing = null;
            }

            if (hasConvertPreviousToDecimal[levelNumber])
            {
              level.ConvertPreviousLevelToDecimal = null;
            }

            style.SetLevel(levelNumber, level);
          }
        }
      }

      return style;
    }
    #endregion List Style

    /// <summary>
    /// Turns a control format such as "{0}.{1}" into the app form: each placeholder becomes "#"
    /// plus its digit, and the text between them goes through EscapeNonNumberFormatText. For
    /// example, "{0}.{1}" becomes "#0", the escaped ".", then "#1".
    /// </summary>
    public static string ConvertToListLevelFormatString(string rawFormatString)
    {
      Match match = mListLevelFormatRegex.Match(rawFormatString ?? string.Empty);
      StringBuilder builder = new StringBuilder(rawFormatString.Length + 8);
      int lastMatchEnd = 0;
      while (match != null && match.Success)
      {
        if (match.Index > lastMatchEnd)
        {
          builder.Append(ListLevelInfo.EscapeNonNumberFormatText(rawFormatString.Substring(lastMatchEnd, match.Index - lastMatchEnd)));
        }

        // Every match is exactly three characters, a brace, a digit and a brace, so the next
        // literal text starts three characters past the match.
        lastMatchEnd = match.Index + 3;

        builder.Append('#');
        builder.Append(rawFormatString[(match.Index + 1)]);

        match = match.NextMatch();
      }

      if (lastMatchEnd < rawFormatString.Length)
      {
        builder.Append(ListLevelInfo.EscapeNonNumberFormatText(rawFormatString.Substring(lastMatchEnd, rawFormatString.Length - lastMatchEnd)));
      }

      return builder.ToString();
    }

    #region Apply Document Style

    /// <summary>
    /// Wraps attribute and tab changes in one editor update, so they land together.
    /// </summary>
    internal static void ApplyParagraphStyleToDocument(RichEditorPlus editor, DocumentRange range, ParagraphStyleInfo style)
    {
      using (editor.CreateUpdate())
      {
        ApplyParagraphStyleParagraphAttributesToDocument(editor, range, style);
        ApplyParagraphStyleTabsToDocument(editor, range, style);
      }
    }

    internal static void ApplyParagraphStyleParagraphAttributesToDocument(RichEditorPlus editor, DocumentRange range, ParagraphStyleInfo style)
    {
      using (IDisposableParagraphProperties props = editor.CreateParagraphUpdate(range))
      {
        ApplyParagraphStyleParagraphAttributes(props, style);
      }
    }

    /// <summary>
    /// Inverse of GetParagraphStyleParagraphAttributes: the properties are reset, and each field
    /// the style has is converted from twips to document units and written only when it differs.
    /// </summary>
    public static void ApplyParagraphStyleParagraphAttributes(ParagraphPropertiesBase props, ParagraphStyleInfo style)
    {
      props.Reset();

      if (style.HasAlignment)
      {
        DevExpress.XtraRichEdit.API.Native.ParagraphAlignment alignment = (DevExpress.XtraRichEdit.API.Native.ParagraphAlignment)style.Alignment.Value;
        if (alignment != props.Alignment)
        {
          props.Alignment = alignment;
        }
      }

      if (style.HasTopSpacing)
      {
        float topSpacing = DocumentUtility.TwipsToDocumentUnits(style.TopSpacing.Value);
        if (topSpacing != props.SpacingBefore)
        {
          props.SpacingBefore = topSpacing;
        }
      }

      if (style.HasBottomSpacing)
      {
        float bottomSpacing = DocumentUtility.TwipsToDocumentUnits(style.BottomSpacing.Value);
        if (bottomSpacing != props.SpacingAfter)
        {
          props.SpacingAfter = bottomSpacing;
        }
      }

      if (style.HasLeftIndent)
      {
        float leftIndent = DocumentUtility.TwipsToDocumentUnits(style.LeftIndent.Value);
        if (leftIndent != props.LeftIndent)
        {
          props.LeftIndent = leftIndent;
        }
      }

      if (style.HasRightIndent)
      {
        float rightIndent = DocumentUtility.TwipsToDocumentUnits(style.RightIndent.Value);
        if (rightIndent != props.RightIndent)
        {
          props.RightIndent = rightIndent;
        }
      }

      // The sign of the stored twip value picks the indent type. Zero means None, a positive value
      // means Indented, and a negative one means Hanging with its size negated: -360 twips becomes
      // a hanging indent of TwipsToDocumentUnits(360). When the value is null all three
      // comparisons are false, and the current setting is kept.
      if (style.HasFirstLineIndent)
      {
        ParagraphFirstLineIndent? indentType;
        float? indentSize;
        if (style.FirstLineIndent == 0.0f)
        {
          indentType = ParagraphFirstLineIndent.None;
          indentSize = 0.0f;
        }
        else if (style.FirstLineIndent > 0.0f)
        {
          indentType = ParagraphFirstLineIndent.Indented;
          indentSize = DocumentUtility.TwipsToDocumentUnits(style.FirstLineIndent.Value);
        }
        else if (style.FirstLineIndent < 0.0f)
        {
          indentType = ParagraphFirstLineIndent.Hanging;
          indentSize = DocumentUtility.TwipsToDocumentUnits(style.FirstLineIndent.Value) * -1.0f;
        }
        else
        {
          indentType = props.FirstLineIndentType;
          indentSize = props.FirstLineIndent;
        }

        // Type and size are written together whenever either differs, so they always stay a
        // matching pair.
        if (props.FirstLineIndentType != indentType || props.FirstLineIndent != indentSize)
        {
          props.FirstLineIndentType = indentType;
          props.FirstLineIndent = indentSize;
        }
      }

      if (style.HasSuppressHyphenation)
      {
        if (style.SuppressHyphenation.Value != props.SuppressHyphenation)
        {
          props.SuppressHyphenation = style.SuppressHyphenation.Value;
        }
      }

      if (style.HasSuppressLineNumbers)
      {
        if (style.SuppressLineNumbers.Value != props.SuppressLineNumbers)
        {
          props.SuppressLineNumbers = style.SuppressLineNumbers.Value;
        }
      }

      if (style.HasTocOutlineLevel)
      {
        if (style.TocOutlineLevel.Value != props.OutlineLevel)
        {
          props.OutlineLevel = style.TocOutlineLevel;
        }
      }

      if (style.HasLineSpacing)
      {
        LineSpacing spacing = style.LineSpacing.Value;
        ApplyLineSpacing(props, spacing);
      }
    }

    /// <summary>
    /// Amounts of exactly 1, 1.5 and 2 become the named spacing types, and any other multiple is
    /// stored as Multiple with its multiplier. Exactly and AtLeast convert the amount from twips to
    /// document units, then set type and amount together.
    /// </summary>
    internal static void ApplyLineSpacing(ParagraphPropertiesBase props, LineSpacing spacing)
    {
      if (spacing.Mode == LineSpacingMode.Percentage)
      {
        if (spacing.Amount == 1.0f)
        {
          if (props.LineSpacingType != ParagraphLineSpacing.Single)
          {
            props.LineSpacingType = ParagraphLineSpacing.Single;
          }
        }
        else if (spacing.Amount == 1.5f)
        {
          if (props.LineSpacingType != ParagraphLineSpacing.Sesquialteral)
          {
            props.LineSpacingType = ParagraphLineSpacing.Sesquialteral;
          }
        }
        else if (spacing.Amount == 2.0f)
        {
          if (props.LineSpacingType != ParagraphLineSpacing.Double)
          {
            props.LineSpacingType = ParagraphLineSpacing.Double;
          }
        }
        else
        {
          if (props.LineSpacingType != ParagraphLineSpacing.Multiple || props.LineSpacingMultiplier != spacing.Amount)
          {
            props.LineSpacingType = ParagraphLineSpacing.Multiple;
            props.LineSpacingMultiplier = spacing.Amount;
          }
        }
      }
      else if (spacing.Mode == LineSpacingMode.Exact)
      {
        float exactly = DocumentUtility.TwipsToDocumentUnits(spacing.Amount);
        if (props.LineSpacingType != ParagraphLineSpacing.Exactly || props.LineSpacing != exactly)
        {
          props.LineSpacingType = ParagraphLineSpacing.Exactly;
          props.LineSpacing = exactly;
        }
      }
      else if (spacing.Mode == LineSpacingMode.AtLeast)
      {
        float atLeast = DocumentUtility.TwipsToDocumentUnits(spacing.Amount);
        if (props.LineSpacingType != ParagraphLineSpacing.AtLeast || props.LineSpacing != atLeast)
        {
          props.LineSpacingType = ParagraphLineSpacing.AtLeast;
          props.LineSpacing = atLeast;
        }
      }
    }

    /// <summary>
    /// Runs only when the style carries tab stops. A non-null collection means the range shares one
    /// tab set, and the public API path is used. A null collection means the tabs are mixed, and
    /// each paragraph's internal tab list is then changed directly inside the same editor update.
    /// </summary>
    internal static void ApplyParagraphStyleTabsToDocument(RichEditorPlus editor, DocumentRange range, ParagraphStyleInfo style)
    {
      if (style.HasTabStops)
      {
        bool tabsApplied = false;

        using (editor.CreateUpdate())
        {
          using (IDisposableParagraphProperties props = editor.CreateParagraphUpdate(range))
          {
            TabInfoCollection tabs = props.BeginUpdateTabs(false);

            // If the paragraph has its own tabs, apply them and we're done
            if (tabs != null)
            {
              ApplyParagraphStyleTabs(props, style);
              props.EndUpdateTabs(tabs);
            }
            // If not, deal with tabs at the document level
            else
            {
              tabsApplied = true;
              props.EndUpdateTabs(tabs);
            }
          }

          if (tabsApplied)
          {
            foreach (Paragraph paragraph in editor.Document.GetParagraphs(range))
            {
              NativeParagraph nativeParagraph = paragraph as NativeParagraph;
              if (nativeParagraph != null)
              {
                DevExpress.XtraRichEdit.Model.Paragraph innerParagraph = nativeParagraph.InnerParagraph;
                DevExpress.XtraRichEdit.Model.TabFormattingInfo tabsInfo = innerParagraph.GetTabs();
                
                if (tabsInfo != null)
                {
                  // Work out the setting of tabs we need
                  Dictionary<int, DevExpress.XtraRichEdit.Model.TabInfo> setOfRequiredTabs = new Dictionary<int, DevExpress.XtraRichEdit.Model.TabInfo>();
                  foreach (TabStop tab in style.TabStops)
                  {
                    int position = (int)Math.Round(tab.Offset);
                    setOfRequiredTabs.Add(position, new DevExpress.XtraRichEdit.Model.TabInfo(position, (TabAlignmentType)tab.TabType, (TabLeaderType)tab.LeaderType));
                  }

                  // Now work out how this compares to the tabs we have
                  for (int i = tabsInfo.Count - 1; i >= 0; i--)
                  {
                    DevExpress.XtraRichEdit.Model.TabInfo tab = tabsInfo[i];
                    // If tab doesn't meet our requirements, remove it
                    if (!tab.Deleted && !tab.IsDefault)
                    {
                      // The tab doesn't exist, remove it
                      if (!setOfRequiredTabs.ContainsKey(tab.Position))
                      {
                        tabsInfo.Remove(tab);
                      }
                      // The tab does already exist - make sure it's the same
                      else
                      {
                        DevExpress.XtraRichEdit.Model.TabInfo wantedTab = setOfRequiredTabs[tab.Position];
                        // A tab that already matches in position, alignment and leader is kept,
                        // and struck from the required set so it is not added twice.
                        if (wantedTab.Alignment == tab.Alignment && wantedTab.Leader == tab.Leader)
                        {
                          // The tabs are the same - just remove it from the required tabs
                          setOfRequiredTabs.Remove(tab.Position);
                        }
                        else
                        {
                          // The tab is the same position, but different styles
                          // remove the existing one - the new one will be added in due course
                          tabsInfo.Remove(tab);
                        }
                      }
                    }
                  }

                  // Anything leftover we need to add
                  foreach (DevExpress.XtraRichEdit.Model.TabInfo tab in setOfRequiredTabs.Values)
                  {
                    tabsInfo.Add(tab);
                  }

                  // Finally update the paragraph to contain our set of tabs
                  innerParagraph.SetOwnTabs(tabsInfo);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// API-level entry: opens the paragraph's tab collection, syncs it with the style and always
    /// closes it again in finally.
    /// </summary>
    public static void ApplyParagraphStyleTabs(ParagraphProperties props, ParagraphStyleInfo style)
    {
      TabInfoCollection tabs = null;
      try
      {
        tabs = props.BeginUpdateTabs(false);

        applyParagraphStyleTabs(tabs, style);
      }
      finally
      {
        props.EndUpdateTabs(tabs);
      }
    }

    /// <summary>
    /// Same as the overload above, but for a named paragraph style's tab collection.
    /// </summary>
    public static void ApplyParagraphStyleTabs(NativeParagraphStyle pStyle, ParagraphStyleInfo style)
    {
      TabInfoCollection tabs = null;
      try
      {
        tabs = pStyle.BeginUpdateTabs(false);

        applyParagraphStyleTabs(tabs, style);
      }
      finally
      {
        pStyle.EndUpdateTabs(tabs);
      }
    }

    /// <summary>
    /// Brings the existing collection into line with the required stops in three passes. Exact
    /// matches are kept. Other tabs at a required position are reused by overwriting alignment and
    /// leader, and all remaining tabs are marked deleted. Stops still unmatched are added as new
    /// tabs.
    /// </summary>
    static void applyParagraphStyleTabs(TabInfoCollection tabs, ParagraphStyleInfo style)
    {
      // We have a collection a tabs that represents the exiting tabs and we have
      // another collection of tabs that represents the final set required.

      // Make a copy of the required tabs, which we can change
      List<TabStop> requiredTabs = new List<TabStop>(style.TabStops);

      // If there is no tabs collection, this is usually because there is more
      // than one paragraph in the selection, and they are all different styles
      // in which case there are no existing tabs (just document tabs) so simply
      // create a new empty collection.
      if (tabs == null)
      {
        tabs = new TabInfoCollection();
      }

      // This list will hold the tabs that need to be updates
      List<TabInfo> updateTabs = new List<TabInfo>();

      foreach (TabInfo tab in tabs)
      {
        // Tabs that we need to remove aren't deleted yet
        if (!tab.Deleted)
        {
          bool keepTab = false;

          foreach (TabStop tabStop in requiredTabs)
          {
            // Tab positions are in document units and stop offsets in twips, so each offset is
            // converted before comparing; for example, 720 twips lines up with the tab at
            // TwipsToDocumentUnits(720).
            if (tab.Position == DocumentUtility.TwipsToDocumentUnits(tabStop.Offset) &&
              (int)tab.Alignment == (int)tabStop.TabType &&
              (int)tab.Leader == (int)tabStop.LeaderType)
            {
              // Remove the actual tab from the requirements list and break out of the loop
              requiredTabs.Remove(tabStop);

              // By removing this tab from the required tabs list, we won't try later on to add it to
              // the tabs collection
              keepTab = true;
              break;
            }
          }

          if (!keepTab)
          {
            // The tab is unnecessary
            updateTabs.Add(tab);
          }
        }
        else
        {
          // Mixed property - ensure they all get wiped
          updateTabs.Add(tab);
        }
      }

      // Next loop over the tabs that need to be updates - this provides us with the
      // tab stops that are no longer required
      foreach (TabInfo tab in updateTabs)
      {
        bool tabIsStillRequired = false;
        foreach (TabStop tabStop in requiredTabs)
        {
          // Look for a tab stop with the same offset. If we find one, leave the tab 
          // as-is, but overwrite the alignment and leader - don't touch the position
          if (tab.Position == DocumentUtility.TwipsToDocumentUnits(tabStop.Offset))
          {
            tab.Alignment = (TabAlignmentType)tabStop.TabType;
            tab.Leader = (TabLeaderType)tabStop.LeaderType;
            if (tab.Deleted)
            {
              // This tab is no longer deleted...
              tab.Deleted = false;
            }

            // Need to check that this tab isn't required for any new tab offsets - ommission of this break
            // would result on duplicated tabs
            requiredTabs.Remove(tabStop);
            tabIsStillRequired = true;
            break;
          }
        }

        if (!tabIsStillRequired)
        {
          // This tab is excess to requirements
          tab.Deleted = true;
        }
      }

      // Anything still left in the requirements needs to be new tabs added
      foreach (TabStop tabStop in requiredTabs)
      {
        TabInfo tab = new TabInfo();
        tab.Position = DocumentUtility.TwipsToDocumentUnits(tabStop.Offset);
        tab.Alignment = (TabAlignmentType)tabStop.TabType;
        tab.Leader = (TabLeaderType)tabStop.LeaderType;
        tabs.Add(tab);
      }
    }

    /// <summary>
    /// listType null changes only paragraphs already in a list, and ListType.None takes paragraphs
    /// out of their list; any other value puts every paragraph into a list. The first paragraph
    /// joins the list of the paragraph before it when that list does not conflict with the style.
    /// Otherwise it gets a new list, and later paragraphs join whichever list the previous one
    /// received.
    /// </summary>
    public static void ApplyListStyle(RichEditorPlus editor, DocumentRange range, ListType? listType, int? listLevel, ListStyleInfo style, bool updateEntireLists)
    {
      if (style == null)
      {
        throw new ArgumentNullException("style");
      }

      using (editor.CreateUpdate())
      {
        DocumentUtility.InvalidateLists(editor.Document);

        Paragraph firstParagraph = editor.Document.GetParagraph(DocumentUtility.GetFirstPosition(range));
        Paragraph lastParagraph = editor.Document.GetParagraph(DocumentUtility.GetLastPosition(range));

        // Holds the paragraph whose list the next paragraph should join. It is set to the
        // preceding paragraph when that paragraph's list is compatible.
        Paragraph lastParagraphConsidered = null;
        if (firstParagraph.Index > 0)
        {
          Paragraph previousParagraph = editor.Document.Paragraphs[firstParagraph.Index - 1];
          if (previousParagraph.IsInList)
          {
            if (!listType.HasValue || listType.Value != ListType.None)
            {
              if (style == null || DocumentUtility.ListDoesNotConflict(editor.Document.NumberingLists[previousParagraph.ListIndex], style))
              {
                lastParagraphConsidered = previousParagraph;

                // Just because the preceeding paragraph does not conflict with the
                // original style objects, there are values that we might set that 
                // do not conflict (e.g., null values), but that still need to be
                // reset on the paragraph.  Hence we call UpdateListAttributes.
                if (updateEntireLists && previousParagraph.ListIndex >= 0)
                {
                  UpdateListAttributes(editor.Document.NumberingLists[previousParagraph.ListIndex], style);
                  setParagraphList(editor, listLevel, previousParagraph, editor.Document.NumberingLists[previousParagraph.ListIndex]);
                }
              }
            }
          }
        }

        for (int paragraphIndex = firstParagraph.Index; paragraphIndex <= lastParagraph.Index; paragraphIndex++)
        {
          Paragraph paragraph = editor.Document.Paragraphs[paragraphIndex];

          // The chain breaks when a paragraph was skipped, so a later paragraph starts a new list
          // instead of joining one across the gap.
          if (lastParagraphConsidered != null && lastParagraphConsidered.Index < paragraph.Index - 1)
          {
            lastParagraphConsidered = null;
          }

          bool applyList = false;

          if (!listType.HasValue)
          {
            if (paragraph.ListIndex != -1)
            {
              applyList = true;
            }
          }
          else if (listType.Value != ListType.None)
          {
            applyList = true;
          }
          else
          {
            paragraph.ListIndex = -1;
          }

          if (applyList)
          {
            if (lastParagraphConsidered != null)
            {
              setParagraphList(editor, listLevel, paragraph, editor.Document.NumberingLists[lastParagraphConsidered.ListIndex]);
            }
            else
            {
              NumberingList list;
              // A new abstract list and numbering list are made unless updateEntireLists is set
              // and the paragraph already has a list, in which case that list is updated in place.
              // For example, three plain paragraphs made into bullets give one new list shared by
              // all three.
              if (!updateEntireLists || !paragraph.IsInList)
              {
                AbstractNumberingList abstractList = editor.Document.AbstractNumberingLists.CreateNew();
                list = editor.Document.NumberingLists.CreateNew(abstractList.Index);
                UpdateListAttributes(list, style);
              }
              else
              {
                list = editor.Document.NumberingLists[paragraph.ListIndex];
                UpdateListAttributes(list, style);
              }
              setParagraphList(editor, listLevel, paragraph, list);
            }

            lastParagraphConsidered = paragraph;
          }
        }
      }
    }

    /// <summary>
    /// Moves a paragraph onto the given list through the internal piece table. Any existing
    /// numbering is removed before the new one is added, and the level defaults to the paragraph's
    /// current level. The work is done only when both paragraph and list are native types.
    /// </summary>
    private static void setParagraphList(RichEditorPlus editor, int? listLevel, Paragraph paragraph, NumberingList list)
    {
      NativeParagraph nativeParagraph = paragraph as NativeParagraph;
      NativeAbstractNumberingList nativeList = list.AbstractNumberingList as NativeAbstractNumberingList;
      if (nativeParagraph != null && nativeList != null)
      {
        if (!listLevel.HasValue)
        {
          listLevel = paragraph.ListLevel;
        }

        if (paragraph.ListIndex != -1)
        {
          editor.Model.MainPieceTable.RemoveNumberingFromParagraph(editor.Model.MainPieceTable.Paragraphs[new DevExpress.XtraRichEdit.Model.ParagraphIndex(paragraph.Index)]);
        }

        // Needed to prevent bad error as document api is broken.
        if (list.Index != -1)
        {
          editor.Model.MainPieceTable.AddNumberingListToParagraph(editor.Model.MainPieceTable.Paragraphs[new DevExpress.XtraRichEdit.Model.ParagraphIndex(paragraph.Index)], new DevExpress.XtraRichEdit.Model.NumberingListIndex(list.Index), listLevel.Value);
        }
      }
    }

    /// <summary>
    /// Changes list formatting only, never list membership. Each paragraph already in a list takes
    /// the requested level, and when a style is given its own list is updated and re-attached.
    /// listType is used only to decide whether the preceding paragraph's list is considered.
    /// </summary>
    public static void UpdateListStyle(RichEditorPlus editor, DocumentRange range, ListType? listType, int? listLevel, ListStyleInfo style, bool updateEntireLists)
    {
      Paragraph firstParagraph = editor.Document.GetParagraph(DocumentUtility.GetFirstPosition(range));
      Paragraph lastParagraph = editor.Document.GetParagraph(DocumentUtility.GetLastPosition(range));
      
      using (editor.CreateUpdate())
      {
        DocumentUtility.InvalidateLists(editor.Document);

        Paragraph lastParagraphConsidered = null;
        if (firstParagraph.Index > 0)
        {
          Paragraph previousParagraph = editor.Document.Paragraphs[firstParagraph.Index - 1];
          if (previousParagraph.IsInList)
          {
            if (!listType.HasValue || listType.Value != ListType.None)
            {
              if (style == null || DocumentUtility.ListDoesNotConflict(editor.Document.NumberingLists[previousParagraph.ListIndex], style))
              {
                lastParagraphConsidered = previousParagraph;

                // Just because the preceeding paragraph does not conflict with the
                // original style objects, there are values that we might set that 
                // do not conflict (e.g., null values), but that still need to be
                // reset on the paragraph.  Hence we call UpdateListAttributes.
                if (updateEntireLists && style != null && previousParagraph.ListIndex >= 0)
                {
                  UpdateListAttributes(editor.Document.NumberingLists[previousParagraph.ListIndex], style);
                  setParagraphList(editor, listLevel, previousParagraph, editor.Document.NumberingLists[previousParagraph.ListIndex]);
                }
              }
            }
          }
        }

        for (int paragraphIndex = firstParagraph.Index; paragraphIndex <= lastParagraph.Index; paragraphIndex++)
        {
          Paragraph paragraph = editor.Document.Paragraphs[paragraphIndex];

          if (lastParagraphConsidered != null && lastParagraphConsidered.Index < paragraph.Index - 1)
          {
            lastParagraphConsidered = null;
          }

          if (paragraph.ListIndex != -1)
          {
            if (listLevel.HasValue)
            {
              paragraph.ListLevel = listLevel.Value;
            }

            if (style != null && paragraph.ListIndex >= 0)
            {
              UpdateListAttributes(editor.Document.NumberingLists[paragraph.ListIndex], style);
              setParagraphList(editor, listLevel, paragraph, editor.Document.NumberingLists[paragraph.ListIndex]);
            }
          }
        }
      }
    }

    /// <summary>
    /// For each paragraph it first captures the current attributes, then keeps only the ones that
    /// differ from the project style, so only explicit overrides survive. Left and first-line
    /// indents are dropped because the list supplied them. Numbering is then removed, the paragraph
    /// reset, and the overrides applied again.
    /// </summary>
    public static void RemoveListStyle(Project project, RichEditorPlus editor, DocumentRange range)
    {
      Paragraph firstParagraph = editor.Document.GetParagraph(DocumentUtility.GetFirstPosition(range));
      Paragraph lastParagraph = editor.Document.GetParagraph(DocumentUtility.GetLastPosition(range));

      using (editor.CreateUpdate())
      {
        for (int paragraphIndex = firstParagraph.Index; paragraphIndex <= lastParagraph.Index; paragraphIndex++)
        {
          Paragraph paragraph = editor.Document.Paragraphs[paragraphIndex];

          // When removing list styles, set everything that hasn't been explicitly
          // overridden to 'default'.
          ParagraphStyleInfo paragraphStyle = new ParagraphStyleInfo();
          GetParagraphStyleParagraphAttributes(editor, paragraph.Range, paragraphStyle);

          DevExpress.XtraRichEdit.API.Native.ParagraphStyle paragraphStyleName = paragraph.Style;
          ParagraphStyle style = StyleUtility.FindProjectStyle(project, paragraphStyleName) as ParagraphStyle;
          if (style != null)
          {
            paragraphStyle = paragraphStyle.GetDifferences(style.ParagraphFormatting);
          }

          paragraphStyle.LeftIndent = null;
          paragraphStyle.FirstLineIndent = null;

          // Remove the list from the paragraph - and normalize the rest of the paragraph
          if (paragraph.ListIndex != -1)
          {
            editor.Model.MainPieceTable.RemoveNumberingFromParagraph(editor.Model.MainPieceTable.Paragraphs[new DevExpress.XtraRichEdit.Model.ParagraphIndex(paragraphIndex)]);
          }

          paragraph.Reset();

          using (IDisposableParagraphProperties props = editor.CreateParagraphUpdate(paragraph.Range))
          {
            DocumentUtility.ApplyParagraphStyleParagraphAttributes(props, paragraphStyle);
          }
        }
      }
    }
    #endregion Apply Document Style

    #region Apply Document List Style

    /// <summary>
    /// Writes the style into the list. IsSimpleList, when set, fixes the numbering type and the
    /// number of levels to update (one or nine); otherwise the list's current type decides. Only
    /// fields the style has are written, except character formatting, which is always reset and
    /// applied again.
    /// </summary>
    private static void UpdateListAttributes(NumberingList list, ListStyleInfo style)
    {
      int testedLevelCount;

      if (style.HasIsSimpleList)
      {
        if (!style.IsSimpleList.Value)
        {
          testedLevelCount = ListStyleInfo.MaxLevelCount;
          list.NumberingType = NumberingType.MultiLevel;
        }
        else
        {
          testedLevelCount = 1;

          if (style.GetLevel(0).Type != null)
          {
            if (style.GetLevel(0).Type.Value == ListLevelType.BulletList)
            {
              list.NumberingType = NumberingType.Bullet;
            }
            else if (style.GetLevel(0).Type.Value == ListLevelType.NumberList)
            {
              list.NumberingType = NumberingType.Simple;
            }
          }
        }
      }
      else
      {
        if (list.NumberingType == NumberingType.MultiLevel)
        {
          testedLevelCount = ListStyleInfo.MaxLevelCount;
        }
        else
        {
          testedLevelCount = 1;
        }
      }

      for (int listIndex = 0; listIndex < testedLevelCount; listIndex++)
      {
        ListLevelInfo levelInfo = style.GetLevel(listIndex);

        OverrideListLevel levelProps = list.Levels[listIndex];

        if (levelInfo.HasType)
        {
          if (levelInfo.Type.Value == ListLevelType.BulletList)
          {
            if (levelInfo.HasBullet)
            {
              levelProps.DisplayFormatString = levelInfo.Bullet.Value.ToString();
            }
            else if (levelProps.DisplayFormatString == null || levelProps.DisplayFormatString.Length != 1)
            {
              levelProps.DisplayFormatString = ListLevelInfo.DefaultSimple.Bullet.GetValueOrDefault('•').ToString();
            }
          }
          else if (levelInfo.Type.Value == ListLevelType.NumberList)
          {
            if (levelInfo.HasFormatString)
            {
              levelProps.DisplayFormatString = DocumentUtility.CreateListLevelFormatString(levelInfo.FormatString);
            }
          }
        }

        if (levelInfo.HasNumberingStyle)
        {
          levelProps.NumberingFormat = (NumberingFormat)levelInfo.NumberingStyle.Value;
        }

        if (levelInfo.HasConvertPreviousLevelToDecimal)
        {
          levelProps.ConvertPreviousLevelNumberingToDecimal =
              levelInfo.ConvertPreviousLevelToDecimal.Value;
        }

        if (levelInfo.HasDisableBulletResizing)
        {
          levelProps.SuppressBulletResize = levelInfo.DisableBulletResizing.Value;
        }

        if (levelInfo.HasDisableNumberingRestart)
        {
          levelProps.SuppressRestart = levelInfo.DisableNumberingRestart.Value;
        }

        if (levelInfo.HasFirstNumber)
        {
          levelProps.Start = levelInfo.FirstNumber.Value;
        }

        // Text position becomes the level's left indent. The gap between text and number sets the
        // first-line indent: text 720 and number 360 twips gives a 360-twip hanging indent, while
        // a number right of the text gives an indented one, and equal values give None.
        if (levelInfo.HasTextPosition)
        {
          levelProps.ParagraphProperties.LeftIndent = DocumentUtility.TwipsToDocumentUnits(levelInfo.TextPosition.Value);
          if (levelInfo.HasNumberPosition)
          {
            float firstLineIndentPoints = DocumentUtility.TwipsToDocumentUnits(levelInfo.TextPosition.Value - levelInfo.NumberPosition.Value);

            if (firstLineIndentPoints > 0.0f)
            {
              levelProps.ParagraphProperties.FirstLineIndentType = ParagraphFirstLineIndent.Hanging;
              levelProps.ParagraphProperties.FirstLineIndent = firstLineIndentPoints;
            }
            else if (firstLineIndentPoints < 0.0f)
            {
              levelProps.ParagraphProperties.FirstLineIndentType = ParagraphFirstLineIndent.Indented;
              levelProps.ParagraphProperties.FirstLineIndent = -firstLineIndentPoints;
            }
            else
            {
              levelProps.ParagraphProperties.FirstLineIndentType = ParagraphFirstLineIndent.None;
              levelProps.ParagraphProperties.FirstLineIndent = 0.0f;
            }
          }
        }

        if (levelInfo.HasRelativeRestartLevel)
        {
          levelProps.RelativeRestartLevel = levelInfo.RelativeRestartLevel.Value;
        }

        if (levelInfo.HasSeparator)
        {
          levelProps.Separator = levelInfo.Separator.Value;
        }

        levelProps.CharacterProperties.Reset();
        DocumentUtility.ApplyCharacterStyle(levelProps.CharacterProperties, levelInfo.BulletNumberFormat);

        // The bullet font stored apart by GetListStyle is added back only for bullet levels, after
        // the character style has been applied, so that style cannot overwrite it.
        if (levelInfo.BulletFontName != null && levelInfo.HasType && levelInfo.Type == ListLevelType.BulletList)
        {
          levelProps.CharacterProperties.FontName = levelInfo.BulletFontName;
        }
      }
    }

    // Does the list match stylistically with the style in question
    internal static bool ListDoesNotConflict(NumberingList list, ListStyleInfo style)
    {
      int testedLevelCount;

      if (style.HasIsSimpleList)
      {
        if (!style.IsSimpleList.Value)
        {
          // We're looking at a multilevel list... so make sure all levels get tested
          testedLevelCount = ListStyleInfo.MaxLevelCount;
          if (list.NumberingType != NumberingType.MultiLevel)
          {
            return false;
          }
        }
        else
        {
          // We're looking for a simple list,so make sure we're dealing with a list
          // that only has one level
          testedLevelCount = 1;
          if (list.NumberingType == NumberingType.MultiLevel)
          {
            return false;
          }

          if (style.GetLevel(0).Type != null)
          {
            if (style.GetLevel(0).Type.Value == ListLevelType.BulletList)
            {
              // Simple bullet - they must be the same
              if (list.NumberingType != NumberingType.Bullet)
              {
                return false;
              }
            }
            else if (style.GetLevel(0).Type.Value == ListLevelType.NumberList)
            {
              // Number list - bullet lists don't match in this case
              if (list.NumberingType == NumberingType.Bullet)
              {
                return false;
              }
            }
          }
        }
      }
      else
      {
        // If this is a simple list, make sure to only check one level
        if (list.NumberingType == NumberingType.MultiLevel)
        {
          testedLevelCount = ListStyleInfo.MaxLevelCount;
        }
        else
        {
          testedLevelCount = 1;
        }
      }

      for (int listIndex = 0; listIndex < testedLevelCount; listIndex++)
      {
        ListLevelInfo listInfo = style.GetLevel(listIndex);

        OverrideListLevel levelProps = list.Levels[listIndex];

        if (listInfo.HasType)
        {
          if (listInfo.Type.Value == ListLevelType.BulletList)
          {
            if (!levelProps.BulletLevel)
            {
              return false;
            }
          }
          else if (listInfo.Type.Value == ListLevelType.NumberList)
          {
            if (levelProps.BulletLevel)
            {
              return false;
            }
          }
        }

        if (listInfo.HasNumberingStyle)
        {
          if (levelProps.NumberingFormat != (NumberingFormat)listInfo.NumberingStyle.Value)
          {
            return false;
          }
        }

        if (listInfo.HasType && listInfo.Type == ListLevelType.BulletList && listInfo.HasBullet)
        {
          if (levelProps.DisplayFormatString == null || levelProps.DisplayFormatString.Length == 0 || levelProps.DisplayFormatString[0] != listInfo.Bullet.Value)
          {
            return false;
          }
        }

        if (listInfo.HasConvertPreviousLevelToDecimal)
        {
          if (levelProps.ConvertPreviousLevelNumberingToDecimal !=
              listInfo.ConvertPreviousLevelToDecimal.Value)
          {
            return false;
          }
        }

        if (listInfo.HasDisableBulletResizing)
        {
          if (levelProps.SuppressBulletResize != listInfo.DisableBulletResizing.Value)
          {
            return false;
          }
        }

        if (listInfo.HasDisableNumberingRestart)
        {
          if (levelProps.SuppressRestart != listInfo.DisableNumberingRestart.Value)
          {
            return false;
          }
        }

        if (listInfo.HasFirstNumber)
        {
          if (levelProps.Start != listInfo.FirstNumber.Value)
          {
            return false;
          }
        }

        float? paragraphNumberPosition;
        float? paragraphTextPosition;
        // With no paragraph given, the positions come from the level's own indent settings.
        getListPositionsInTwips(levelProps, null, out paragraphNumberPosition, out paragraphTextPosition);

        if (listInfo.HasNumberPosition)
        {
          if (paragraphNumberPosition != listInfo.NumberPosition.Value)
          {
            return false;
          }
        }

        if (listInfo.HasTextPosition)
        {
          if (paragraphTextPosition != listInfo.TextPosition.Value)
          {
            return false;
          }
        }

        if (listInfo.HasRelativeRestartLevel)
        {
          if (levelProps.RelativeRestartLevel != listInfo.RelativeRestartLevel.Value)
          {
            return false;
          }
        }

        if (listInfo.HasSeparator)
        {
          if (levelProps.Separator != listInfo.Separator.Value)
          {
            return false;
          }
        }

        if (listInfo.HasType && listInfo.Type.Value == ListLevelType.NumberList && listInfo.HasFormatString)
        {
          // The style's "#n" format is turned back into control form before the exact string
          // comparison with the level's display string.
          string listFormatString = CreateListLevelFormatString(listInfo.FormatString);
          if (listFormatString != levelProps.DisplayFormatString)
          {
            return false;
          }
        }
      }

      return true;
    }

    // Needed for text position and bullet position calculation.
    private static void getListPositionsInTwips(ListLevel listLevel, Paragraph paragraph, out float? paragraphNumberPosition, out float? paragraphTextPosition)
    {
      float? leftIndent;
      if (paragraph != null)
      {
        leftIndent = paragraph.LeftIndent;
      }
      else
      {
        leftIndent = listLevel.ParagraphProperties.LeftIndent;
      }

      ParagraphFirstLineIndent? firstLineIndentType;
      if (paragraph != null)
      {
        firstLineIndentType = paragraph.FirstLineIndentType;
      }
      else
      {
        firstLineIndentType = listLevel.ParagraphProperties.FirstLineIndentType;
      }
      
      float? firstLineIndent;
      if (paragraph != null)
      {
        firstLineIndent = paragraph.FirstLineIndent;
      }
      else
      {
        firstLineIndent = listLevel.ParagraphProperties.FirstLineIndent;
      }

      if (leftIndent != null)
      {
        paragraphTextPosition = DocumentUtility.DocumentUnitsToTwips(leftIndent.Value);
        if (firstLineIndentType != null && firstLineIndent != null)
        {
          if (firstLineIndentType.Value == ParagraphFirstLineIndent.None)
          {
            paragraphNumberPosition = paragraphTextPosition;
          }
          else if (firstLineIndentType.Value == ParagraphFirstLineIndent.Hanging)
          {
            paragraphNumberPosition = paragraphTextPosition.Value - DocumentUtility.DocumentUnitsToTwips(firstLineIndent.Value);
          }
          else if (firstLineIndentType.Value == ParagraphFirstLineIndent.Indented)
          {
            paragraphNumberPosition = paragraphTextPosition.Value + DocumentUtility.DocumentUnitsToTwips(firstLineIndent.Value);
          }
          else
          {
            paragraphNumberPosition = null;
          }
        }
        else
        {
          paragraphNumberPosition = null;
        }
      }
      else
      {
        paragraphTextPosition = null;
        paragraphNumberPosition = null;
      }
    }

    /// <summary>
    /// Inverse of ConvertToListLevelFormatString: literal text has each "{" doubled so the control
    /// does not read it as a placeholder, and each level number becomes "{n}" formatted with the
    /// invariant culture.
    /// </summary>
    private static string CreateListLevelFormatString(string styleFormatString)
    {
      return ListLevelInfo.TransformFormatString(styleFormatString, s => s.Replace("{", "{{"), x => "{" + x.ToString(CultureInfo.InvariantCulture) + "}");
    }
    #endregion Apply Document List Style

    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "controlHeight")]
    internal static float GetPageWidthZoom(float controlWidth, float controlHeight, float pageWidth)
    {
      if (pageWidth > 0)
      {
        return controlWidth / pageWidth;
      }
      return 1;
    }

    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "controlHeight")]
    internal static float GetTextWidthZoom(float controlWidth, float controlHeight, float textWidth)
    {
      if (textWidth > 0)
      {
        return controlWidth / textWidth;
      }
      return 1;
    }

    /// <summary>
    /// Compares aspect ratios to find which side limits the fit. For a control of 800x600 (ratio
    /// 1.33) and a page of 850x1100 (ratio 0.77), the control is wider, so height decides: 600 /
    /// 1100 gives 0.545. Any zero or negative size gives 1.
    /// </summary>
    internal static float GetWholePageZoom(float controlWidth, float controlHeight, float pageWidth, float pageHeight)
    {
      if (controlWidth > 0 && controlHeight > 0 && pageWidth > 0 && pageHeight > 0)
      {
        double controlRatio = controlWidth / controlHeight;
        double pageRatio = pageWidth / pageHeight;
        if (controlRatio <= pageRatio)
        {
          return controlWidth / pageWidth;
        }
        else
        {
          return controlHeight / pageHeight;
        }
      }
      return 1;
    }

    /// <summary>
    /// Gets the ID of the specified table. NOTE: This method uses reflection to achieve its purpose.
    /// Hopufully a future version of Dev Express will let us do this legimately using an accessor.
    /// </summary>
    /// <param name="table">The table.</param>
    /// <returns>System.Int32.</returns>
    public static int GetId(this DevExpress.XtraRichEdit.API.Native.Table table)
    {
      if (table == null)
      {
        throw new ArgumentNullException("table");
      }

      ensureTableIdField();
      if (mTableIdField != null)
      {
        return (int)mTableIdField.GetValue(table);
      }
      return 0;
    }

    /// <summary>
    /// Lazily filled cache for the reflected field; it stays null, and the lookup is repeated,
    /// while the field cannot be found.
    /// </summary>
    private static FieldInfo mTableIdField;
    private static void ensureTableIdField()
    {
      if (mTableIdField == null)
      {
        mTableIdField = typeof(DevExpress.XtraRichEdit.API.Native.Table).GetField("m_iTableID", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);
      }
    }

    /// <summary>
    /// Overload that always clears the undo stack afterwards.
    /// </summary>
    internal static void ApplyPageSetup(RichEditorPlus editor, PageSetupInfo pageSetup, float defaultTabSize)
    {
      ApplyPageSetup(editor, pageSetup, defaultTabSize, false);
    }

    internal static void ApplyPageSetup(RichEditorPlus editor, PageSetupInfo pageSetup, float defaultTabSize, bool keepUndoStack)
    {
      if (editor == null)
      {
        throw new ArgumentNullException("editor");
      }
      if (pageSetup == null)
      {
        throw new ArgumentNullException("pageSetup");
      }

      // Inside one update, it sets the document's default tab width, truncated to an int, and
      // applies the page size and margins to every section.
      using (editor.CreateUpdate())
      {
        editor.Model.DocumentProperties.DefaultTabWidth = (int) defaultTabSize;

        foreach (Section section in editor.Document.Sections)
        {
          applyPageSetupToSection(section, pageSetup);
        }
      }

      // Clearing undo means the page setup cannot be undone as an edit unless the caller asked to
      // keep the stack.
      if (!keepUndoStack)
      {
        editor.ClearUndo();
      }
    }

    internal static void ApplyPageSetupToSection(RichEditorPlus editor, Section section, PageSetupInfo pageSetup)
    {
      if (editor == null)
      {
        throw new ArgumentNullException("editor");
      }
      if (section == null)
      {
        throw new ArgumentNullException("section");
      }
      if (pageSetup == null)
      {
        throw new ArgumentNullException("pageSetup");
      }

      // Single-section variant; it always clears the undo stack afterwards.
      using (editor.CreateUpdate())
      {
        applyPageSetupToSection(section, pageSetup);
      }

      editor.ClearUndo();
    }

    /// <summary>
    /// Replaces each embedded diagram image with a fresh rendering at the size it is shown in the
    /// document. When called from another thread, it runs synchronously on the image library's
    /// dispatcher and then returns.
    /// </summary>
    internal static void EnhanceDiagramDpi(RichEditorPlus editor)
    {
      // Marshal invocation to UI thread, because diagram renderings are tied to the UI thread.
      if (ImageLibrary.Dispatcher.Thread != Thread.CurrentThread)
      {
        ImageLibrary.Dispatcher.Invoke(new Action<RichEditorPlus>(EnhanceDiagramDpi), editor);
        return;
      }

      // The image list is copied first because the loop deletes and inserts images in the same
      // document it is walking.
      List<DocumentImage> images = new List<DocumentImage>(editor.Document.GetImages(editor.Document.Range));

      foreach (DocumentImage image in images)
      {
        DiagramInfo diagramInfo = ImageAttachment.GetAttachment(image.Image.NativeImage) as DiagramInfo;
        if (diagramInfo != null)
        {
          // Displayed size in pixels is the original size converted from document units, times the
          // image's scale: 300 units at scale 0.5 gives 48 pixels.
          float width = (float)DocumentUtility.DocumentUnitsToPixels(image.OriginalSize.Width) * image.ScaleX;
          float height = (float)DocumentUtility.DocumentUnitsToPixels(image.OriginalSize.Height) * image.ScaleY;

          // WPF Rendering
          BitmapSource diagram = Ralbevio.LannoRex.Dna.UI.Diagram.DiagramUI.GetDiagramImage(diagramInfo, width, height, PrintingDiagramDpi, false);

          // Encode rendered bitmap
          System.Drawing.Image bitmap;
          // The WPF bitmap is encoded as PNG into memory and read back as a System.Drawing image,
          // which is the type the document's image insert takes.
          using (MemoryStream stream = new MemoryStream())
          {
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(diagram));

            encoder.Save(stream);

            stream.Seek(0, SeekOrigin.Begin);
            using (System.Drawing.Image source = System.Drawing.Image.FromStream(stream))
            {
              bitmap = new System.Drawing.Bitmap(source);
            }
          }

          // Copy attachment data.
          ImageAttachment.SetAttachment(bitmap, diagramInfo);

          // The start offset is read before deleting, so the new image goes back in the same
          // place.
          int imagePosition = image.Range.Start.ToInt();

          editor.Document.Delete(image.Range);
          editor.Document.InsertImage(editor.Document.CreatePosition(imagePosition), bitmap);
        }
      }
    }

    /// <summary>
    /// Page size and all four margins are converted from twips to document units; the landscape
    /// flag is copied as is.
    /// </summary>
    private static void applyPageSetupToSection(Section section, PageSetupInfo pageSetup)
    {
      section.Page.Width = (float)TwipsToDocumentUnits(pageSetup.PageWidth);
      section.Page.Height = (float)TwipsToDocumentUnits(pageSetup.PageHeight);
      section.Page.Landscape = pageSetup.IsLandscape;
      section.Margins.Left = (float)TwipsToDocumentUnits(pageSetup.LeftMargin);
      section.Margins.Top = (float)TwipsToDocumentUnits(pageSetup.TopMargin);
      section.Margins.Right = (float)TwipsToDocumentUnits(pageSetup.RightMargin);
      section.Margins.Bottom = (float)TwipsToDocumentUnits(pageSetup.BottomMargin);
    }

    /// <summary>
    /// Invalidates the lists using reflection.
    /// </summary>
    internal static void InvalidateLists(Document document)
    {
      NativeNumberingListCollection lists = document.NumberingLists as NativeNumberingListCollection;
      NativeAbstractNumberingListCollection abstractLists = document.AbstractNumberingLists as NativeAbstractNumberingListCollection;

      if (lists != null)
      {
        MethodInfo method = lists.GetType().GetMethod("Invalidate", BindingFlags.Instance | BindingFlags.NonPublic);
        if (method != null && method.GetParameters().Length == 0)
        {
          method.Invoke(lists, null);
        }
      }

      if (abstractLists != null)
      {
        MethodInfo method = abstractLists.GetType().GetMethod("Invalidate", BindingFlags.Instance | BindingFlags.NonPublic);
        if (method != null && method.GetParameters().Length == 0)
        {
          method.Invoke(abstractLists, null);
        }
      }
    }
  }
}
