/*
 * Stand-in for FirstFloor.Documents.Annotations.AnnotationService, which shows the annotations of
 * a store on the pages of a document viewer. For each page the viewer shows, it adds an annotation
 * layer and an adorner layer on top of the page and lets every text annotation draw itself over
 * the glyph runs its ranges cover (character positions count through the page's Glyphs elements
 * in order), and every other annotation (such as ink) draw itself on the page. Pages are drawn again when the store or an annotation changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using FirstFloor.Documents.Annotations.Storage;
using FirstFloor.Documents.Controls;
using DocumentViewer = FirstFloor.Documents.Controls.DocumentViewer;

namespace FirstFloor.Documents.Annotations
{
	/// <summary>Shows the annotations of a store on a document viewer's pages.</summary>
	public class AnnotationService
	{
		private const string LayerTag = PageText.LayerTag;

		private readonly DocumentViewer mViewer;
		private readonly Dictionary<int, FixedPage> mPages = new Dictionary<int, FixedPage>();
		private readonly List<Annotation> mWatched = new List<Annotation>();
		private AnnotationStore mStore;

		public AnnotationService(DocumentViewer viewer)
		{
			if (viewer == null)
			{
				throw new ArgumentNullException("viewer");
			}
			mViewer = viewer;
			mViewer.FixedPageLoaded += Viewer_FixedPageLoaded;
		}

		public bool IsEnabled
		{
			get { return mStore != null; }
		}

		/// <summary>Starts showing the annotations of the store.</summary>
		public void Enable(AnnotationStore store)
		{
			if (store == null)
			{
				throw new ArgumentNullException("store");
			}
			Disable();
			mStore = store;
			mStore.StoreChanged += Store_StoreChanged;
			Store_StoreChanged(mStore, EventArgs.Empty);
		}

		/// <summary>Stops showing annotations and removes them from the pages.</summary>
		public void Disable()
		{
			if (mStore == null)
			{
				return;
			}
			mStore.StoreChanged -= Store_StoreChanged;
			watch(new Annotation[0]);
			mStore = null;
			renderAll();
		}

		private void Store_StoreChanged(object sender, EventArgs e)
		{
			watch(mStore);
			renderAll();
		}

		private void watch(IEnumerable<Annotation> annotations)
		{
			foreach (Annotation annotation in mWatched)
			{
				annotation.PropertyChanged -= Annotation_PropertyChanged;
			}
			mWatched.Clear();
			mWatched.AddRange(annotations);
			foreach (Annotation annotation in mWatched)
			{
				annotation.PropertyChanged += Annotation_PropertyChanged;
			}
		}

		private void Annotation_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			renderAll();
		}

		private void Viewer_FixedPageLoaded(object sender, FixedPageLoadedEventArgs e)
		{
			FixedPage page = e.FixedPage;
			int pageNumber = e.PageNumber;
			mPages[pageNumber] = page;
			// Drawn once the page is laid out, so glyph positions are known.
			mViewer.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
			{
				FixedPage current;
				if (mPages.TryGetValue(pageNumber, out current) && current == page)
				{
					render(page, pageNumber);
				}
			}));
		}

		private void renderAll()
		{
			foreach (KeyValuePair<int, FixedPage> page in mPages)
			{
				render(page.Value, page.Key);
			}
		}

		private void render(FixedPage page, int pageNumber)
		{
			for (int i = page.Children.Count - 1; i >= 0; i--)
			{
				FrameworkElement element = page.Children[i] as FrameworkElement;
				if (element != null && LayerTag.Equals(element.Tag))
				{
					page.Children.RemoveAt(i);
				}
			}
			if (mStore == null)
			{
				return;
			}

			Canvas annotationLayer = new Canvas { Tag = LayerTag, IsHitTestVisible = false };
			Canvas adornerLayer = new Canvas { Tag = LayerTag };
			page.Children.Add(annotationLayer);
			page.Children.Add(adornerLayer);
			AnnotationRenderContext context = new AnnotationRenderContext(page, pageNumber, annotationLayer, adornerLayer);

			List<Glyphs> glyphs = PageText.GetGlyphs(page);

			foreach (Annotation annotation in mStore)
			{
				TextAnnotation textAnnotation = annotation as TextAnnotation;
				if (textAnnotation == null)
				{
					annotation.RenderPage(context);
					continue;
				}
				foreach (TextRange range in textAnnotation.TextRanges)
				{
					renderRange(textAnnotation, range, context, glyphs);
				}
			}
		}

		private static void renderRange(TextAnnotation annotation, TextRange range, AnnotationRenderContext context, List<Glyphs> glyphs)
		{
			if (range == null || range.IsEmpty)
			{
				return;
			}
			TextPointer first = range.Start < range.End ? range.Start : range.End;
			TextPointer last = range.Start < range.End ? range.End : range.Start;
			int pageNumber = context.PageNumber;
			if (pageNumber < first.PageNumber || pageNumber > last.PageNumber)
			{
				return;
			}
			int start = first.PageNumber == pageNumber ? first.TextIndex : 0;
			int end = last.PageNumber == pageNumber ? last.TextIndex : int.MaxValue;

			int offset = 0;
			foreach (Glyphs run in glyphs)
			{
				int length = run.UnicodeString.Length;
				int from = Math.Max(start, offset) - offset;
				int to = Math.Min(end, offset + length) - offset;
				if (from < to)
				{
					Rect? rectangle = getRectangle(run, from, to, context.Page);
					if (rectangle.HasValue)
					{
						annotation.Render(context, run, rectangle.Value);
					}
				}
				offset += length;
			}
		}

		/// <summary>The box of characters [from, to) of a glyph run, in page coordinates.</summary>
		private static Rect? getRectangle(Glyphs glyphs, int from, int to, FixedPage page)
		{
			try
			{
				GlyphRun run = glyphs.ToGlyphRun();
				if (run == null)
				{
					return null;
				}
				Rect box = run.ComputeAlignmentBox();
				int glyphFrom = glyphIndex(run, from);
				int glyphTo = glyphIndex(run, to);
				double x0 = 0, x1 = 0;
				for (int i = 0; i < run.AdvanceWidths.Count; i++)
				{
					if (i < glyphFrom) x0 += run.AdvanceWidths[i];
					if (i < glyphTo) x1 += run.AdvanceWidths[i];
				}
				if (run.BidiLevel % 2 == 1)
				{
					x0 = -x0;
					x1 = -x1;
				}
				Rect rectangle = new Rect(
					new Point(run.BaselineOrigin.X + x0, run.BaselineOrigin.Y + box.Top),
					new Point(run.BaselineOrigin.X + x1, run.BaselineOrigin.Y + box.Bottom));
				return glyphs.TransformToAncestor(page).TransformBounds(rectangle);
			}
			catch (InvalidOperationException)
			{
				// The glyphs are not (yet) part of the page's visual tree, or their font is missing.
				return null;
			}
		}

		private static int glyphIndex(GlyphRun run, int characterIndex)
		{
			if (run.ClusterMap == null || run.ClusterMap.Count == 0)
			{
				return Math.Min(characterIndex, run.AdvanceWidths.Count);
			}
			if (characterIndex >= run.ClusterMap.Count)
			{
				return run.AdvanceWidths.Count;
			}
			return run.ClusterMap[characterIndex];
		}
	}
}
