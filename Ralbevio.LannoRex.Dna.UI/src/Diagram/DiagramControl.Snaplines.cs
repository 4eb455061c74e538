/*
 * Builds the guide lines that appear while a shape is dragged, and the offset arithmetic used to
 * snap shapes to them. SnapTargetEntity's helpers compare a dragged shape's edges with target
 * lines along one axis at a time, and keep the smallest correction for X and for Y. Snapline is a
 * GoXam Adornment that positions nothing itself: its location, length, opacity and visibility are
 * all data-bound to a SnapSourceEntity and to the diagram panel's position and scale, so it
 * follows any change to either without further calls. Edge and centre lines take their length from
 * the visible panel divided by the zoom scale. Margin and source lines take their length from
 * measured entity values. Templates are read from the diagram's resources once per line type and
 * cached in a static table shared by every Snapline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.ComponentModel;
using Northwoods.GoXam;
using Northwoods.GoXam.Model;
using Ralbevio.LannoRex.Dna.UI.Converters;

namespace Ralbevio.LannoRex.Dna.UI.Diagram {
    public partial class DiagramControl {

        #region General Snap-to stuff

        private partial class SnapTargetEntity : SnapSourceEntity {

            /// <summary>
            /// Bit-flag containment test: true only when every flag in neededLimits is also set in
            /// limits. For example, limits Left|Right with neededLimits Left gives
            /// (Left|Right)&amp;Left == Left, which is true. With neededLimits Left|Top it gives
            /// Left, which is not equal, so false. An empty neededLimits is always satisfied.
            /// </summary>
            private bool hasLimits(SupportedSnaplines limits, SupportedSnaplines neededLimits) {
                return (limits & neededLimits) == neededLimits;
            }

            #region Point Calculation 
            /// <summary>
            /// Keeps, per axis, whichever snap offset has the smaller magnitude, writing it into
            /// result and leaving the other coordinate as it was. Callers fold every candidate
            /// through this, so result must start with offsets no candidate should beat by
            /// accident. Example: result (8, 5); an X candidate of -3 replaces X, giving (-3, 5); a
            /// Y candidate of 6 is ignored because |6| is not below |5|. On a tie the earlier value
            /// stays.
            /// </summary>
            private void getBestSnapPoint(SnapToPoint newPoint, ref Point result) {
                // IsY selects the axis, so a Y offset is only ever compared against result.Y and
                // never touches X.
                if (newPoint.IsY) {
                    if (Math.Abs(newPoint.Value) < Math.Abs(result.Y)) {
                        result = new Point(result.X, newPoint.Value);
                    }
                } else {
                    if (Math.Abs(newPoint.Value) < Math.Abs(result.X)) {
                        result = new Point(newPoint.Value, result.Y);
                    }
                }
            }

            /// <summary>
            /// Open-interval overlap test on one axis. The comparisons are strict, so ranges that
            /// only touch do not count: 0..10 against 10..20 gives false, 0..10 against 5..20 gives
            /// true. A zero-width source range inside the target range still counts as overlapping.
            /// </summary>
            private bool hasOverlap(double sourceLeft, double sourceRight, double targetLeft, double targetRight) {
                return sourceLeft < targetRight
                    && sourceRight > targetLeft;
            }

            /// <summary>
            /// Horizontal offset that moves the source coordinate onto the target coordinate,
            /// tagged as an X offset. Example: source edge at 100, target line at 112 gives +12, a
            /// move to the right; source 112 with target 100 gives -12.
            /// </summary>
            private SnapToPoint getSnapOffsetToLineX(double source, double target) {
                double value = target - source;
                return new SnapToPoint(value, false);
            }

            /// <summary>
            /// Same subtraction as the X version, but tagged IsY so getBestSnapPoint compares it
            /// against the Y component. Example: source 40, target 35 gives -5, a move up by 5.
            /// </summary>
            private SnapToPoint getSnapOffsetToLineY(double source, double target) {
                double value = target - source;
                return new SnapToPoint(value, true);
            }

            /// <summary>
            /// Re-reads the outer margin from the node whenever the attached value changes, so
            /// later snap calculations use the current thickness instead of a stale cached copy.
            /// </summary>
            private void visual_OuterMarginChanged(object sender, EventArgs e) {
                mOuterMarginThickness = DiagramControl.GetOuterSnaplineMargin(mNode);
            }

            /// <summary>
            /// Inner-margin counterpart of the outer handler; it refreshes the cached inner
            /// thickness from the same node.
            /// </summary>
            private void visual_InnerMarginChanged(object sender, EventArgs e) {
                mInnerMarginThickness = DiagramControl.GetInnerSnaplineMargin(mNode);
            }

            /// <summary>
            /// One candidate snap offset along a single axis. Value is the signed distance to move
            /// (target minus source), and IsY tells which axis it belongs to.
            /// </summary>
            private struct SnapToPoint {
                public SnapToPoint(double value, bool isY) {
                    this.Value = value;
                    this.IsY = isY;
                }
                public double Value;
                public bool IsY;

            }
            #endregion
        }
        #endregion

        #region Snapline

        private partial class Snapline : Adornment {
            /// <summary>
            /// Creates one adornment for one kind of guide line and wires every visual property to
            /// bindings. After construction the line moves, resizes, fades and hides itself as the
            /// entity or the panel changes, with no further calls needed. The entity is both the
            /// template's data and the source of every positional binding.
            /// </summary>
            public Snapline(DiagramControl diagram, SnapSourceEntity entity, SnaplineType type) {
                mType = type;
                this.LayerName = "Snapline";
                // Setting Content to the entity makes it the data the template's own bindings
                // resolve against.
                this.Content = entity;
                // The template is chosen by line type and cached statically, so only the first
                // line of each type triggers a resource lookup.
                this.ContentTemplate = getTemplate(diagram, type);
                this.Category = "Snapline";

                // With the spot at TopLeft, the Location bound below is the adornment's top-left
                // corner. A vertical line therefore starts at its bound X, and a horizontal line
                // starts at its bound Y.
                this.LocationSpot = Spot.TopLeft;
                this.Remeasure();

                // The switch fills these in. sizeProperty stays null for lines whose length comes
                // from measured bindings, and sizeName stays null for lines that do not fade; each
                // null skips the matching binding after the switch.
                String sizeName = null;
                DependencyProperty sizeProperty = null;
                switch (type) {
                    // Edge and centre lines span the whole visible area. X comes from the entity,
                    // and Y comes from the panel's Position, the model-space top-left of the
                    // viewport, so the line always starts at the top edge of the view.
                    case SnaplineType.Left:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mVerticalLineLocationConverter,
                                Bindings = {
                                    new Binding("Left") { Source = entity },
                                    new Binding("Panel.Position") { Source = diagram }
                                }
                            }
                            );
                        // The height is bound after the switch to the panel's visible extent in
                        // model units, so the line reaches the bottom of the view at any zoom.
                        sizeProperty = Node.HeightProperty;
                        // Names the entity property holding this line's distance, which feeds the
                        // opacity binding after the switch.
                        sizeName = "LeftDistance";
                        break;
                    case SnaplineType.Right:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mVerticalLineLocationConverter,
                                Bindings = {
                                    new Binding("Right") { Source = entity },
                                    new Binding("Panel.Position") { Source = diagram }
                                }
                            }
                            );
                        sizeProperty = Node.HeightProperty;
                        sizeName = "RightDistance";
                        break;
                    // Same viewport-spanning layout as Left and Right, but placed at the entity's
                    // horizontal centre.
                    case SnaplineType.CenterVertical:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mVerticalLineLocationConverter,
                                Bindings = {
                                    new Binding("CenterX") { Source = entity },
                                    new Binding("Panel.Position") { Source = diagram }
                                }
                            }
                            );
                        sizeProperty = Node.HeightProperty;
                        sizeName = "CenterXDistance";
                        break;
                    #region Top
                    // Horizontal lines mirror the vertical case: Y comes from the entity, and X
                    // from the viewport's left edge. Width is bound to the visible width so the
                    // line crosses the whole view.
                    case SnaplineType.Top:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mHorizontalLineLocationConverter,
                                Bindings = {
                                    new Binding("Top") { Source = entity },
                                    new Binding("Panel.Position") { Source = diagram }
                                }
                            }
                            );
                        sizeProperty = Node.WidthProperty;
                        sizeName = "TopDistance";
                        break;
                    #endregion
                    #region Bottom
                    case SnaplineType.Bottom:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mHorizontalLineLocationConverter,
                                Bindings = {
                                    new Binding("Bottom") { Source = entity },
                                    new Binding("Panel.Position") { Source = diagram }
                                }
                            }
                            );
                        sizeProperty = Node.WidthProperty;
                        sizeName = "BottomDistance";
                        break;
                    #endregion
                    #region CenterHorizontal
                    case SnaplineType.CenterHorizontal:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mHorizontalLineLocationConverter,
                                Bindings = {
                                    new Binding("CenterY") { Source = entity },
                                    new Binding("Panel.Position") { Source = diagram }
                                }
                            }
                            );
                        sizeProperty = Node.WidthProperty;
                        sizeName = "CenterYDistance";
                        break;
                    #endregion
                    // Margin lines do not span the view. They are placed through the
                    // measured-location converter from two entity values, and they are only as
                    // long as the entity's extent on the other axis.
                    case SnaplineType.OuterLeft:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("OuterLeft") { Source = entity },
                                    new Binding("Top") { Source = entity } //Already includes the top margin; don't use CenterY!
                                }
                            }
                            );
                        // Length runs from the entity's Top to its Bottom inclusive: the
                        // measured-size converter returns Bottom - Top + 1, never less than 0.
                        this.VisualElement.SetBinding(Node.HeightProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                Bindings = {
                                    new Binding("Top") { Source = entity },
                                    new Binding("Bottom") { Source = entity } //Already includes the bottom margin; don't use CenterY!
                                }
                            }
                            );
                        // Only sizeName is set here, so this line fades with distance, but
                        // sizeProperty stays null and its length is never replaced by the viewport
                        // size.
                        sizeName = "OuterLeftDistance";
                        break;
                    case SnaplineType.OuterRight:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("OuterRight") { Source = entity },
                                    new Binding("Top") { Source = entity } //Already includes the top margin; don't use CenterY!
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.HeightProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                Bindings = {
                                    new Binding("Top") { Source = entity },
                                    new Binding("Bottom") { Source = entity } //Already includes the bottom margin; don't use CenterY!
                                }
                            }
                            );
                        sizeName = "OuterRightDistance";
                        break;
                    case SnaplineType.OuterTop:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("Left") { Source = entity }, //Already includes the left margin; don't use CenterX!
                                    new Binding("OuterTop") { Source = entity }
                                }
                            }
                            );
                        // Width uses the same inclusive Left-to-Right measurement that the
                        // vertical margin lines use for height.
                        this.VisualElement.SetBinding(Node.WidthProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                ConverterParameter = "A",
                                Bindings = {
                                    new Binding("Left") { Source = entity }, //Already includes the left margin; don't use CenterX!
                                    new Binding("Right") { Source = entity } //Already includes the right margin; don't use CenterX!
                               }
                            }
                            );
                        sizeName = "OuterTopDistance";
                        break;
                    case SnaplineType.OuterBottom:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("Left") { Source = entity }, //Already includes the left margin; don't use CenterX!
                                    new Binding("OuterBottom") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.WidthProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                Bindings = {
                                    new Binding("Left") { Source = entity },
                                    new Binding("Right") { Source = entity }
                                }
                            }
                            );
                        sizeName = "OuterBottomDistance";
                        break;
                    // Inner margin lines are bounded by the inner rectangle on both axes: placed
                    // at InnerLeft and InnerTop, with a height from InnerTop to InnerBottom.
                    case SnaplineType.InnerLeft:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("InnerLeft") { Source = entity },
                                    new Binding("InnerTop") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.HeightProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                Bindings = {
                                    new Binding("InnerTop") { Source = entity },
                                    new Binding("InnerBottom") { Source = entity }
                                }
                            }
                            );
                        // Hidden unless the entity asks for inner vertical margins.
                        // BooleanToVisibilityConverter maps true to Visible and false to
                        // Collapsed, so a hidden line takes no space and draws nothing.
                        this.VisualElement.SetBinding(Node.VisibilityProperty,
                            new Binding("ShowInnerVerticalMargins") { Source = entity, Converter = mVisibilityConverter }
                        );
                        sizeName = "InnerLeftDistance";
                        break;
                    case SnaplineType.InnerRight:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("InnerRight") { Source = entity },
                                    new Binding("InnerTop") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.HeightProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                Bindings = {
                                    new Binding("InnerTop") { Source = entity },
                                    new Binding("InnerBottom") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.VisibilityProperty,
                            new Binding("ShowInnerVerticalMargins") { Source = entity, Converter = mVisibilityConverter }
                        );
                        sizeName = "InnerRightDistance";
                        break;
                    // The horizontal inner lines start at InnerLeft and are as wide as InnerLeft
                    // to InnerRight. Their visibility follows the separate horizontal flag, so
                    // each orientation can be shown on its own.
                    case SnaplineType.InnerTop:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("InnerLeft") { Source = entity },
                                    new Binding("InnerTop") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.WidthProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                ConverterParameter = "A",
                                Bindings = {
                                    new Binding("InnerLeft") { Source = entity },
                                    new Binding("InnerRight") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.VisibilityProperty,
                            new Binding("ShowInnerHorizontalMargins") { Source = entity, Converter = mVisibilityConverter }
                        );
                        sizeName = "InnerTopDistance";
                        break;
                    // Same as InnerTop, but placed at InnerBottom. It shares the horizontal
                    // visibility flag, so the two horizontal inner lines always appear or hide
                    // together.
                    case SnaplineType.InnerBottom:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("InnerLeft") { Source = entity },
                                    new Binding("InnerBottom") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.WidthProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                Bindings = {
                                    new Binding("InnerLeft") { Source = entity },
                                    new Binding("InnerRight") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.VisibilityProperty,
                            new Binding("ShowInnerHorizontalMargins") { Source = entity, Converter = mVisibilityConverter }
                        );
                        sizeName = "InnerBottomDistance";
                        break;
                    #region Source
                    #region Top/Bottom
                    // Source lines outline the dragged shape itself: placed on its own edge, and
                    // sized to its own extent.
                    case SnaplineType.SourceLeft:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("Left") { Source = entity },
                                    new Binding("Top") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.HeightProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                Bindings = {
                                    new Binding("Top") { Source = entity },
                                    new Binding("Bottom") { Source = entity }
                                }
                            }
                            );
                        // Neither sizeName nor sizeProperty is set for source lines, so they never
                        // get the opacity or viewport-size bindings and keep the template's
                        // opacity whatever the distance.
                        break;
                    case SnaplineType.SourceRight:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("Right") { Source = entity },
                                    new Binding("Top") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.HeightProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                Bindings = {
                                    new Binding("Top") { Source = entity },
                                    new Binding("Bottom") { Source = entity }
                                }
                            }
                            );
                        break;
                    #endregion
                    #region Left/Right
                    // A horizontal source edge starts at the shape's Left and is as wide as Left
                    // to Right inclusive.
                    case SnaplineType.SourceTop:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("Left") { Source = entity },
                                    new Binding("Top") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.WidthProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                ConverterParameter = "A",
                                Bindings = {
                                    new Binding("Left") { Source = entity },
                                    new Binding("Right") { Source = entity }
                               }
                            }
                            );
                        break;
                    case SnaplineType.SourceBottom:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("Left") { Source = entity },
                                    new Binding("Bottom") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.WidthProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                Bindings = {
                                    new Binding("Left") { Source = entity },
                                    new Binding("Right") { Source = entity }
                               }
                            }
                            );
                        break;
                    #endregion

                    #region CenterVertical/CenterHorizontal
                    // The vertical centre source line sits at CenterX and runs from Top to Bottom,
                    // the same length as the shape's vertical edge lines.
                    case SnaplineType.SourceCenterVertical:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("CenterX") { Source = entity },
                                    new Binding("Top") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.HeightProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                Bindings = {
                                    new Binding("Top") { Source = entity },
                                    new Binding("Bottom") { Source = entity }
                                }
                            }
                            );
                        break;

                    // The horizontal centre source line sits at CenterY and runs from Left to
                    // Right.
                    case SnaplineType.SourceCenterHorizontal:
                        this.VisualElement.SetBinding(Node.LocationProperty,
                            new MultiBinding() {
                                Converter = mMeasuredLineLocationConverter,
                                Bindings = {
                                    new Binding("Left") { Source = entity },
                                    new Binding("CenterY") { Source = entity }
                                }
                            }
                            );
                        this.VisualElement.SetBinding(Node.WidthProperty,
                            new MultiBinding() {
                                Converter = mMeasuredSizeConverter,
                                Bindings = {
                                    new Binding("Left") { Source = entity },
                                    new Binding("Right") { Source = entity }
                                }
                            }
                            );
                        break;
                    #endregion
                    #endregion
                }

                // Only the viewport-spanning lines reach this binding. The path is built from the
                // size property's registered name, so the line's length follows the panel's actual
                // extent along that same axis, divided by the zoom scale.
                if (sizeProperty != null) {
                    this.VisualElement.SetBinding(sizeProperty,
                        new MultiBinding() {
                            Converter = mSizeConverter,
                            Bindings = {
                                new Binding("Panel.Actual" + sizeProperty.Name) { Source = diagram },
                                new Binding("Panel.Scale") { Source = diagram }
                            }
                        }
                    );
                }


                if (sizeName != null) {
                    // Only lines that set a distance name get this binding. The entity's distance
                    // and the panel scale both feed the opacity converter, so opacity is
                    // recomputed whenever either value changes.
                    this.VisualElement.SetBinding(Node.OpacityProperty,
                        new MultiBinding() {
                            Converter = mOpacityConverter,
                            Bindings = {
                                    new Binding(sizeName) { Source = entity },
                                    new Binding("Panel.Scale") { Source = diagram }
                            } }
                        );
                }
            }

            #region Static stuff

            /// <summary>
            /// The converters are shared static instances used by every Snapline. The ones shown
            /// keep no state, so reusing them across lines and diagrams does not mix their results.
            /// </summary>
            private static HorizontalLineLocationConverter mHorizontalLineLocationConverter =
                new HorizontalLineLocationConverter();
            private static VerticalLineLocationConverter mVerticalLineLocationConverter =
                new VerticalLineLocationConverter();
            private static MeasuredLineLocationConverter mMeasuredLineLocationConverter =
                new MeasuredLineLocationConverter();
            private static LineSizeConverter mSizeConverter =
                new LineSizeConverter();
            private static MeasuredLineSizeConverter mMeasuredSizeConverter =
                new MeasuredLineSizeConverter();
            private static SnaplineOpacityConverter mOpacityConverter =
                new SnaplineOpacityConverter();
            /// <summary>
            /// The standard WPF converter used for the inner-margin flags: true becomes Visible,
            /// false becomes Collapsed.
            /// </summary>
            private static BooleanToVisibilityConverter mVisibilityConverter =
                new BooleanToVisibilityConverter();
            /// <summary>
            /// Static cache from line type to template, filled lazily by getTemplate. Because it is
            /// static, the template found through the first diagram that asks for a type is reused
            /// by every later Snapline of that type.
            /// </summary>
            private static Dictionary<SnaplineType, DataTemplate> mTemplateTable
                = new Dictionary<SnaplineType, DataTemplate>();

            #region Converters
            // This class implements IMultiValueConverter.
            private class LineSizeConverter : IMultiValueConverter {
                /// <summary>
                /// Turns an on-screen length in pixels into model units by dividing by the zoom
                /// scale. Example: an actual height of 600 at scale 2 gives 300 model units, which
                /// fills the 600-pixel view once scaled back up. At scale 0.5 the same view needs
                /// 1200 units.
                /// </summary>
                public Object Convert(Object[] values, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture) {
                    if (values != null
                        && values.Length == 2
                        && values[0] is double
                        && values[1] is double) {
                        double lineSize = (double)values[0];
                        double scale = (double)values[1];

                        return lineSize / scale;
                    }
                    // Returning Binding.DoNothing leaves the target's current value unchanged
                    // while any input is missing or not a double, for example before the panel has
                    // been measured.
                    return Binding.DoNothing;
                }

                public Object[] ConvertBack(Object value, System.Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture) {
                    throw new NotImplementedException();
                }
            }

            private class MeasuredLineSizeConverter : IMultiValueConverter {
                /// <summary>
                /// Inclusive length between two coordinates, never negative. Example: start 40 and
                /// end 100 give 61. Start 100 and end 90 give max(-9, 0) = 0, so an inverted range
                /// produces an empty line instead of a negative size.
                /// </summary>
                public Object Convert(Object[] values, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture) {
                    if (values != null
                        && values.Length == 2
                        && values[0] is double
                        && values[1] is double) {
                        double start = (double)values[0];
                        double end = (double)values[1];

                        // The +1 makes the line cover both end coordinates. Without the clamp, a
                        // start beyond the end would produce a negative size.
                        return Math.Max(end - start + 1, 0);
                    }
                    return Binding.DoNothing;
                }

                public Object[] ConvertBack(Object value, System.Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture) {
                    throw new NotImplementedException();
                }
            }

            private class HorizontalLineLocationConverter : IMultiValueConverter {
                /// <summary>
                /// Location for a horizontal line: Y from the entity's value, and X from the
                /// panel's Position. Example: position (120, 40) with a Top of 75 gives (120, 75),
                /// the left edge of the view at the line's height.
                /// </summary>
                public Object Convert(Object[] values, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture) {
                    if (values != null
                        && values.Length == 2
                        && values[0] is double
                        && values[1] is Point) {
                        double y = (double)values[0];
                        return new Point(((Point)values[1]).X, y);
                    }
                    // If either value is missing or has the wrong type, the line keeps its
                    // previous location instead of receiving an invalid point.
                    return Binding.DoNothing;
                }
                public Object[] ConvertBack(Object value, System.Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture) {
                    throw new NotImplementedException();
                }
            }

            private class VerticalLineLocationConverter : IMultiValueConverter {
                /// <summary>
                /// Vertical counterpart: X from the entity's value, and Y from the panel's
                /// Position. Example: an X of 210 with position (120, 40) gives (210, 40), the top
                /// of the view at the line's X.
                /// </summary>
                public Object Convert(Object[] values, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture) {
                    if (values != null
                        && values.Length == 2
                        && values[0] is double
                        && values[1] is Point) {
                        double x = (double)values[0];
                        Point location = (Point)values[1];

                        return new Point(x, location.Y);
                    }
                    return Binding.DoNothing;
                }
                public Object[] ConvertBack(Object value, System.Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture) {
                    throw new NotImplementedException();
                }
            }
            #endregion
            #endregion
            #region Templates

            /// <summary>
            /// Looks up the template once per line type and caches it. FindResource searches upward
            /// from the diagram through its resources and the application's, and throws when the
            /// key is absent, so every key returned by getTemplateKey must be defined as a
            /// DataTemplate.
            /// </summary>
            private static DataTemplate getTemplate(DiagramControl diagram, SnaplineType type) {
                DataTemplate template;
                if (!mTemplateTable.TryGetValue(type, out template)) {
                    String key = getTemplateKey(type);
                    template = (DataTemplate)diagram.FindResource(key);
                    // Add runs only after a failed TryGetValue on the same key, so a type is never
                    // added twice within one lookup.
                    mTemplateTable.Add(type, template);
                }
                return template;
            }



            /// <summary>
            /// Maps each line type to a resource key. Paired edges share a template by orientation
            /// and kind, for example Top and Bottom, or InnerLeft and InnerRight, so a new line
            /// type also needs a case here and a matching resource.
            /// </summary>
            private static String getTemplateKey(SnaplineType type) {
                switch (type) {
                    case SnaplineType.Top:
                    case SnaplineType.Bottom:
                        return "HorizontalEdgeSnaplineTemplate";
                    case SnaplineType.Left:
                    case SnaplineType.Right:
                        return "VerticalEdgeSnaplineTemplate";
                    case SnaplineType.InnerTop:
                    case SnaplineType.InnerBottom:
                        return "HorizontalInnerMarginSnaplineTemplate";
                    case SnaplineType.InnerLeft:
                    case SnaplineType.InnerRight:
                        return "VerticalInnerMarginSnaplineTemplate";
                    case SnaplineType.OuterTop:
                    case SnaplineType.OuterBottom:
                        return "HorizontalOuterMarginSnaplineTemplate";
                    case SnaplineType.OuterLeft:
                    case SnaplineType.OuterRight:
                        return "VerticalOuterMarginSnaplineTemplate";
                    case SnaplineType.CenterHorizontal:
                        return "HorizontalCenterSnaplineTemplate";
                    case SnaplineType.CenterVertical:
                        return "VerticalCenterSnaplineTemplate";
                    case SnaplineType.SourceTop:
                    case SnaplineType.SourceBottom:
                        return "HorizontalEdgeSourceSnaplineTemplate";
                    case SnaplineType.SourceLeft:
                    case SnaplineType.SourceRight:
                        return "VerticalEdgeSourceSnaplineTemplate";
                    case SnaplineType.SourceCenterHorizontal:
                        return "HorizontalCenterSourceSnaplineTemplate";
                    case SnaplineType.SourceCenterVertical:
                        return "VerticalCenterSourceSnaplineTemplate";
                };
                return null;
            }
            #endregion
            /// <summary>
            /// Assigned once in the constructor and never changed afterward. The bindings set up
            /// there are also fixed to this type.
            /// </summary>
            private SnaplineType mType;
            /// <summary>
            /// Read-only access to the kind of line this adornment draws, for code that needs to
            /// tell the lines of one entity apart.
            /// </summary>
            public SnaplineType SnaplineType { get { return mType; } }
        }
        #endregion
    }
}
