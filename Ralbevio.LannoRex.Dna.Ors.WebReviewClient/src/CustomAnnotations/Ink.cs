/*
 * Ink annotation of a comment: the strokes a reviewer drew on one page (PageNumber, 1-based), in
 * that page's coordinates, drawn there when the viewer shows it. InkFactory turns it into XML and
 * back for the comment's annotation data.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Xml.Linq;
using FirstFloor.Documents.Annotations;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations
{
    public class Ink : Annotation
    {
        public static readonly XName TypeInk = XName.Get("Ink", "http://schemas.firstfloorsoftware.com/2009/annotations");

        private StrokeCollection mStrokes = new StrokeCollection();
        private int mPageNumber;

        public Ink() : base(TypeInk)
        {
        }

        public StrokeCollection Strokes
        {
            get { return mStrokes; }
            set
            {
                mStrokes = value ?? new StrokeCollection();
                OnPropertyChanged("Strokes");
            }
        }

        public int PageNumber
        {
            get { return mPageNumber; }
            set
            {
                if (mPageNumber != value)
                {
                    mPageNumber = value;
                    OnPropertyChanged("PageNumber");
                }
            }
        }

        protected override void RenderPageAnnotation(AnnotationRenderContext context)
        {
            if (context.PageNumber == PageNumber)
            {
                context.AnnotationLayer.Children.Add(new InkPresenter { Strokes = Strokes });
            }
        }
    }
}
