/*
 * A text annotation type, identified by the TypeStrikethrough XName, that draws a line through
 * each rendered glyph run in LineColor and adds a FixedPageComment adorner over the same
 * rectangle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using FirstFloor.Documents;
using FirstFloor.Documents.Annotations;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations
{
    public class Strikethrough : TextAnnotation
    {
        private Color mLineColor;
        public static readonly XName TypeStrikethrough = XName.Get("Strikethrough", "http://schemas.firstfloorsoftware.com/2009/annotations");

        public Strikethrough() : base(TypeStrikethrough)
        {
            
        }

        public Color LineColor 
        {
            set
            {
                // PropertyChanged fires only when the color actually changes;
                // Comment.GetSerializedAnnotation sets this to the reviewer's color.
                if (mLineColor != value)
                {
                    mLineColor = value;
                    OnPropertyChanged("LineColor");
                }
            }
            get
            {
                return mLineColor;
            }
        }

        protected override void RenderGlyphsAnnotation(AnnotationRenderContext context, Glyphs glyphs, Rect rectangle)
        {
            var line = new Line
                           {
                               Stroke = glyphs.Fill,
                               StrokeThickness = 3,
                               X1 = rectangle.Left,
                               Y1 = (rectangle.Top + rectangle.Bottom) / 2,
                               X2 = rectangle.Right,
                               Y2 = (rectangle.Top + rectangle.Bottom) / 2
                           };
            // This replaces the glyph fill set above, so the stroke always uses the annotation's
            // LineColor.
            line.Stroke = new SolidColorBrush(mLineColor);
            FixedPageComment adornerComment = new FixedPageComment(rectangle, context.Page, this);
            
            context.AnnotationLayer.Children.Add(line);
            // The line goes to the annotation layer, and the adorner goes to the separate adorner
            // layer.
            context.AnnotationAdornerLayer.Children.Add(adornerComment);
        }
    }
}
