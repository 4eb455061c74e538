/*
 * Highlight annotation of a comment on text: a translucent box in the reviewer's colour (Background)
 * over each run of covered glyphs, with a FixedPageComment over it that opens the comment on hover
 * and selects it on click. Changing Background redraws the page, which is how the selected comment
 * is shown in the reviewer's selection colour.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using FirstFloor.Documents.Annotations;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations
{
    public class HighlightEx : TextAnnotation
    {
        private Color mBackground = Colors.Yellow;
        public static readonly XName TypeHighlight = XName.Get("Highlight", "http://schemas.firstfloorsoftware.com/2009/annotations");

        public HighlightEx() : base(TypeHighlight)
        {
        }

        public Color Background
        {
            set
            {
                if (mBackground != value)
                {
                    mBackground = value;
                    OnPropertyChanged("Background");
                }
            }
            get
            {
                return mBackground;
            }
        }

        protected override void RenderGlyphsAnnotation(AnnotationRenderContext context, Glyphs glyphs, Rect rectangle)
        {
            var box = new Rectangle
                          {
                              Width = rectangle.Width,
                              Height = rectangle.Height,
                              Fill = new SolidColorBrush(mBackground),
                              Opacity = 0.5
                          };
            System.Windows.Controls.Canvas.SetLeft(box, rectangle.Left);
            System.Windows.Controls.Canvas.SetTop(box, rectangle.Top);
            FixedPageComment adornerComment = new FixedPageComment(rectangle, context.Page, this);

            context.AnnotationLayer.Children.Add(box);
            context.AnnotationAdornerLayer.Children.Add(adornerComment);
        }
    }
}
