/*
 * Stand-in for FirstFloor.Documents.Annotations.Annotation and TextAnnotation. An annotation has a
 * type name and a list of authors and reports property changes; one not tied to text (such as ink)
 * draws itself on each page through RenderPageAnnotation. A text annotation covers one or
 * more text ranges and draws itself over each run of glyphs it covers through
 * RenderGlyphsAnnotation, which the annotation service calls while it renders a page.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Xml.Linq;

namespace FirstFloor.Documents.Annotations
{
	/// <summary>A note attached to a document.</summary>
	public abstract class Annotation : INotifyPropertyChanged
	{
		private readonly Collection<string> mAuthors = new Collection<string>();

		protected Annotation(XName annotationType)
		{
			AnnotationType = annotationType;
		}

		/// <summary>The kind of annotation, e.g. {namespace}Highlight.</summary>
		public XName AnnotationType { get; private set; }

		public Collection<string> Authors
		{
			get { return mAuthors; }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Draws an annotation that is not tied to text on a page the viewer shows; draws nothing by
		/// default.
		/// </summary>
		protected virtual void RenderPageAnnotation(AnnotationRenderContext context)
		{
		}

		internal void RenderPage(AnnotationRenderContext context)
		{
			RenderPageAnnotation(context);
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>An annotation on ranges of the document's text.</summary>
	public abstract class TextAnnotation : Annotation
	{
		private readonly Collection<TextRange> mTextRanges = new Collection<TextRange>();

		protected TextAnnotation(XName annotationType) : base(annotationType)
		{
		}

		public Collection<TextRange> TextRanges
		{
			get { return mTextRanges; }
		}

		/// <summary>
		/// Draws the annotation over one run of glyphs; rectangle is the covered part of the run in
		/// page coordinates. Draws nothing by default.
		/// </summary>
		protected virtual void RenderGlyphsAnnotation(AnnotationRenderContext context, System.Windows.Documents.Glyphs glyphs, Rect rectangle)
		{
		}

		internal void Render(AnnotationRenderContext context, System.Windows.Documents.Glyphs glyphs, Rect rectangle)
		{
			RenderGlyphsAnnotation(context, glyphs, rectangle);
		}
	}
}
