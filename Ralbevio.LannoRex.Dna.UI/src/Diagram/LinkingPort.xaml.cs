/*
 * Code-behind for a connection port whose position, alignment, port id and link spots are all
 * derived through converters from its own anchor and shape properties. The constructor loads the
 * XAML, captures the path's default stroke and the LinkingBrush resource, then wires the bindings.
 * The IsLinking callback swaps between those two brushes and thicknesses while a link is being
 * drawn. The port also scales with the surrounding diagram panel.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    internal partial class LinkingPort
    {
        /// <summary>
        /// Changing it re-evaluates Spot, Alignment, PortId, FromSpot and ToSpot through the
        /// constructor's bindings, and AffectsRender forces a redraw.
        /// </summary>
        public static DependencyProperty AnchorPositionProperty = DependencyProperty.Register("AnchorPosition", typeof(AnchorPosition), typeof(LinkingPort),
            new FrameworkPropertyMetadata(AnchorPosition.Top, FrameworkPropertyMetadataOptions.AffectsRender));
        public static DependencyProperty ShapeProperty = DependencyProperty.Register("Shape", typeof(Ralbevio.LannoRex.Dna.Diagram.Shape), typeof(LinkingPort),
            new FrameworkPropertyMetadata(Ralbevio.LannoRex.Dna.Diagram.Shape.Rectangle));
        /// <summary>
        /// Uses the System.Drawing alignment enum rather than a WPF type; it only feeds the Spot
        /// converter.
        /// </summary>
        public static DependencyProperty ShapeContentAlignmentProperty = DependencyProperty.Register("ShapeContentAlignment", typeof(ContentAlignment), typeof(LinkingPort),
            new FrameworkPropertyMetadata(ContentAlignment.MiddleCenter));
        /// <summary>
        /// Width and height default to 0 and reach the Spot converter together with the shape and
        /// its alignment.
        /// </summary>
        public static DependencyProperty ShapeWidthProperty = DependencyProperty.Register("ShapeWidth", typeof(double), typeof(LinkingPort),
            new FrameworkPropertyMetadata(0.0));
        public static DependencyProperty ShapeHeightProperty = DependencyProperty.Register("ShapeHeight", typeof(double), typeof(LinkingPort),
            new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// The callback runs only when the value actually changes, so setting the current value
        /// again leaves the stroke untouched.
        /// </summary>
        public static DependencyProperty IsLinkingProperty = DependencyProperty.Register("IsLinking", typeof(bool), typeof(LinkingPort), 
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsLinkingChanged)));


        /// <summary>
        /// The XAML path's stroke as loaded, restored when linking ends.
        /// </summary>
        private Brush mDefaultStroke;
        /// <summary>
        /// Taken from the LinkingBrush resource and applied while IsLinking is true.
        /// </summary>
        private Brush mLinkingStroke;

        /// <summary>
        /// Highlighting uses the linking brush at thickness 3. Leaving it restores the captured
        /// stroke at thickness 1, so after the first toggle any other thickness set in XAML is
        /// replaced by 1.
        /// </summary>
        private static void OnIsLinkingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var port = (LinkingPort)d;
            if( port.IsLinking )
            {
                port.path.Stroke = port.mLinkingStroke;
                port.path.StrokeThickness = 3;
            }
            else
            {
                port.path.Stroke = port.mDefaultStroke;
                port.path.StrokeThickness = 1;
            }
        }

        public LinkingPort()
        {
            // Must run first: the path field is only assigned once the XAML is loaded, and the
            // default stroke is read from it on the next line.
            this.InitializeComponent();
            
            mDefaultStroke = path.Stroke;
            // FindResource throws if no LinkingBrush resource is reachable, so construction fails
            // without it.
            mLinkingStroke = (Brush)FindResource("LinkingBrush");

            // The ancestor lookup resolves only once the port sits inside a DiagramControl; until
            // then the binding has no source and the transform stays at its default.
            SetBinding(LayoutTransformProperty, new Binding("Panel.Scale") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DiagramControl), 1), Converter = (IValueConverter)FindResource("ScaleToTransformConverter") });

            // Source = this binds to the port's own properties rather than its DataContext; the
            // converter receives anchor, shape, content alignment, width and height in that order.
            SetBinding(Northwoods.GoXam.SpotPanel.SpotProperty, new MultiBinding() { Converter = (IMultiValueConverter)FindResource("AnchorShapeAlignmentToPortSpotConverter"), Bindings = { 
                new Binding("AnchorPosition") { Source = this },
                new Binding("Shape") { Source = this },
                new Binding("ShapeContentAlignment") { Source = this },
                new Binding("ShapeWidth") { Source = this },
                new Binding("ShapeHeight") {Source = this}
            }});
            // Alignment, FromSpot and ToSpot pass the same AnchorPosition through the same
            // converter, so all three take the same converted value.
            SetBinding(Northwoods.GoXam.SpotPanel.AlignmentProperty, new Binding("AnchorPosition") { Source = this, Converter = (IValueConverter)FindResource("AnchorPositionToPortSpotConverter") } );
            // The port id is derived from AnchorPosition too, so changing the anchor also changes
            // the id this port exposes on its node.
            SetBinding(Northwoods.GoXam.Node.PortIdProperty, new Binding("AnchorPosition") { Source = this, Converter = (IValueConverter)FindResource("AnchorPositionToPortIdConverter") });
            SetBinding(Northwoods.GoXam.Node.FromSpotProperty, new Binding("AnchorPosition") { Source = this, Converter = (IValueConverter)FindResource("AnchorPositionToPortSpotConverter") });
            SetBinding(Northwoods.GoXam.Node.ToSpotProperty, new Binding("AnchorPosition") { Source = this, Converter = (IValueConverter)FindResource("AnchorPositionToPortSpotConverter") });
        }

        public AnchorPosition AnchorPosition
        {
            get { return (AnchorPosition)GetValue(AnchorPositionProperty); }
            set { SetValue(AnchorPositionProperty, value); }
        }
        public Ralbevio.LannoRex.Dna.Diagram.Shape Shape
        {
            get { return (Ralbevio.LannoRex.Dna.Diagram.Shape)GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }

        public ContentAlignment ShapeContentAlignment
        {
            get { return (ContentAlignment)GetValue(ShapeContentAlignmentProperty); }
            set { SetValue(ShapeContentAlignmentProperty, value); }
        }
        public double ShapeWidth
        {
            get { return (double)GetValue(ShapeWidthProperty); }
            set { SetValue(ShapeWidthProperty, value); }
        }
        public double ShapeHeight
        {
            get { return (double)GetValue(ShapeHeightProperty); }
            set { SetValue(ShapeHeightProperty, value); }
        }
        public bool IsLinking
        {
            get { return (bool)GetValue(IsLinkingProperty); }
            set { SetValue(IsLinkingProperty, value); }
        }
    }
}
