/*
 * Stand-in for FirstFloor.Documents.Annotations.AnnotationRenderContext: what an annotation draws
 * on while a page is rendered - the page, a layer for marks under the pointer (AnnotationLayer)
 * and a layer above it for interactive adorners (AnnotationAdornerLayer).
 */
using System.Windows.Controls;
using System.Windows.Documents;

namespace FirstFloor.Documents.Annotations
{
	/// <summary>The page and layers an annotation is drawn on.</summary>
	public class AnnotationRenderContext
	{
		internal AnnotationRenderContext(FixedPage page, int pageNumber, Canvas annotationLayer, Canvas adornerLayer)
		{
			Page = page;
			PageNumber = pageNumber;
			AnnotationLayer = annotationLayer;
			AnnotationAdornerLayer = adornerLayer;
		}

		public FixedPage Page { get; private set; }

		/// <summary>1-based number of the page.</summary>
		public int PageNumber { get; private set; }

		public Canvas AnnotationLayer { get; private set; }

		public Canvas AnnotationAdornerLayer { get; private set; }
	}
}
