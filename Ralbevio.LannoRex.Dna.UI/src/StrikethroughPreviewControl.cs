/*
 * Draws a small preview of one strikethrough style in a 16-unit-high element. When the style is
 * "none" it shows a localized label, and for any other style it asks DocumentUtility to draw it.
 */
using System.Windows;
using System.Windows.Media;
using DevExpress.XtraRichEdit.API.Native;
using System.Windows.Documents;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Displays the text style exitance preview text.
    /// </summary>
    internal class StrikethroughPreviewControl : FrameworkElement
    {
        #region Dependency Properties

        /// <summary>
        /// Strikethrough style dependency property.
        /// </summary>
        public static DependencyProperty StrikethroughStyleProperty;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="StrikethroughPreviewControl"/> class.
        /// </summary>
        static StrikethroughPreviewControl()
        {
            // Register dependency properties
            StrikethroughStyleProperty = DependencyProperty.Register("StrikethroughStyle", typeof(object), typeof(StrikethroughPreviewControl),
                new FrameworkPropertyMetadata(Ralbevio.LannoRex.Dna.StrikethroughStyle.None, FrameworkPropertyMetadataOptions.AffectsRender));

            // Override dependency property metadata
            HeightProperty.OverrideMetadata(typeof(StrikethroughPreviewControl),
                new FrameworkPropertyMetadata(16.0));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the strikethrough style to preview.
        /// </summary>
        public object StrikethroughStyle
        {
            get { return this.GetValue(StrikethroughStyleProperty); }
            set { this.SetValue(StrikethroughStyleProperty, value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Measures the desired size of the control.
        /// </summary>
        /// <param name="availableSize">Available layout size.</param>
        /// <returns>Actual desired size.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // An explicit Width or Height is used as is. Otherwise the available size is used, and
            // an unbounded size becomes 0; inside a horizontal StackPanel, for example, an unsized
            // control measures 0 wide.
            double width = this.Width;
            if (double.IsNaN(width))
            {
                width = availableSize.Width;
                if (double.IsNaN(width) || double.IsInfinity(width))
                    width = 0;
            }
            double height = this.Height;
            if (double.IsNaN(height))
            {
                height = availableSize.Height;
                if (double.IsNaN(height) || double.IsInfinity(height))
                    height = 0;
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Draws content.
        /// </summary>
        /// <param name="drawingContext">An object that describes the drawing content.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Strikethrough = none
            if (((this.StrikethroughStyle is Ralbevio.LannoRex.Dna.StrikethroughStyle == true) &&
                ((Ralbevio.LannoRex.Dna.StrikethroughStyle)this.StrikethroughStyle == Ralbevio.LannoRex.Dna.StrikethroughStyle.None)) ||
                ((this.StrikethroughStyle is StrikeoutType == true) &&
                ((StrikeoutType)this.StrikethroughStyle == StrikeoutType.None)))
            {
                // The label uses the inherited text font settings, so it matches the surrounding
                // text.
                Typeface typeface = new Typeface(TextElement.GetFontFamily(this), TextElement.GetFontStyle(this),
                    TextElement.GetFontWeight(this), TextElement.GetFontStretch(this));
                drawingContext.DrawText(new FormattedText(Properties.Resources.Underline_NoneName,
                    CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
                    TextElement.GetFontSize(this), TextElement.GetForeground(this)), new Point());
            }
            // Strikethrough = other
            else
            {
                // The drawing fills the whole rendered area and uses the inherited foreground
                // brush.
                DocumentUtility.DrawStrikethroughStyle(drawingContext, this.StrikethroughStyle,
                    this.RenderSize.Width, this.RenderSize.Height, TextElement.GetForeground(this));
            }
        }
        #endregion
    }
}
