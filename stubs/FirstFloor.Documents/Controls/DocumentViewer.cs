/*
 * Stand-in for FirstFloor.Documents.Controls.DocumentViewer, the Silverlight XPS viewer control.
 * It is WPF's DocumentViewer showing the fixed document sequence of its DataSource, with the
 * members the review client uses: the current page (PageNumber 1-based, PageIndex 0-based), the
 * text Selection, BringIntoView for a text position or a point on a page, and FixedPageLoaded for
 * each page the viewer shows. The selection follows the mouse: pressing the left button over a
 * page's text and releasing it elsewhere on text selects the characters between the two points.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace FirstFloor.Documents.Controls
{
	/// <summary>Shows the pages of an XPS document.</summary>
	public class DocumentViewer : System.Windows.Controls.DocumentViewer
	{
		public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
			"DataSource", typeof(XpsDocumentDataSource), typeof(DocumentViewer),
			new PropertyMetadata(null, OnDataSourceChanged));

		private readonly TextSelection mSelection = new TextSelection();
		private readonly Dictionary<FixedPage, int> mPageNumbers = new Dictionary<FixedPage, int>();
		private TextPointer mSelectionAnchor;

		public DocumentViewer()
		{
			PageViewsChanged += DocumentViewer_PageViewsChanged;
		}

		/// <summary>The source of the document shown.</summary>
		public XpsDocumentDataSource DataSource
		{
			get { return (XpsDocumentDataSource)GetValue(DataSourceProperty); }
			set { SetValue(DataSourceProperty, value); }
		}

		/// <summary>The text selected in the viewer.</summary>
		public TextSelection Selection
		{
			get { return mSelection; }
		}

		/// <summary>1-based number of the page in view.</summary>
		public int PageNumber
		{
			get { return MasterPageNumber; }
		}

		/// <summary>0-based index of the page in view.</summary>
		public int PageIndex
		{
			get { return Math.Max(0, MasterPageNumber - 1); }
		}

		/// <summary>Raised for each page the viewer lays out for display.</summary>
		public event EventHandler<FixedPageLoadedEventArgs> FixedPageLoaded;

		/// <summary>Scrolls the page holding the position into view.</summary>
		public void BringIntoView(TextPointer position)
		{
			if (position != null && Document != null)
			{
				GoToPage(position.PageNumber);
			}
		}

		/// <summary>Scrolls to a page and then down by the offset (page coordinates).</summary>
		public void BringIntoView(int pageNumber, Point offset)
		{
			if (Document == null)
			{
				return;
			}
			GoToPage(pageNumber);
			UpdateLayout();
			VerticalOffset = VerticalOffset + offset.Y * Zoom / 100.0;
		}

		/// <summary>An empty selection follows the page in view, so it stands for that page.</summary>
		protected override void OnMasterPageNumberChanged()
		{
			base.OnMasterPageNumberChanged();
			if (mSelection.IsEmpty && mSelection.Start.PageNumber != PageNumber && PageNumber > 0)
			{
				TextPointer pageStart = new TextPointer(PageNumber, 0);
				mSelection.Select(pageStart, pageStart, string.Empty);
			}
		}

		private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DocumentViewer viewer = (DocumentViewer)d;
			XpsDocumentDataSource oldSource = e.OldValue as XpsDocumentDataSource;
			if (oldSource != null)
			{
				oldSource.DocumentChanged -= viewer.DataSource_DocumentChanged;
			}
			XpsDocumentDataSource newSource = e.NewValue as XpsDocumentDataSource;
			if (newSource != null)
			{
				newSource.DocumentChanged += viewer.DataSource_DocumentChanged;
			}
			viewer.DataSource_DocumentChanged(newSource, EventArgs.Empty);
		}

		private void DataSource_DocumentChanged(object sender, EventArgs e)
		{
			mSelection.Unselect();
			mPageNumbers.Clear();
			Document = DataSource != null ? DataSource.Document : null;
		}

		private void DocumentViewer_PageViewsChanged(object sender, EventArgs e)
		{
			foreach (DocumentPageView view in PageViews)
			{
				// Page views are reused while scrolling, so each view reports every page it connects.
				view.PageConnected -= PageView_PageConnected;
				view.PageConnected += PageView_PageConnected;
				PageView_PageConnected(view, EventArgs.Empty);
			}
		}

		private void PageView_PageConnected(object sender, EventArgs e)
		{
			DocumentPageView view = (DocumentPageView)sender;
			if (view.DocumentPage == null)
			{
				return;
			}
			FixedPage page = view.DocumentPage.Visual as FixedPage;
			if (page == null)
			{
				return;
			}
			mPageNumbers[page] = view.PageNumber + 1;
			FixedPageLoadedEventArgs args = new FixedPageLoadedEventArgs(page, view.PageNumber + 1);
			EventHandler<FixedPageLoadedEventArgs> handler = FixedPageLoaded;
			if (handler != null)
			{
				handler(this, args);
			}
			if (DataSource != null)
			{
				DataSource.OnFixedPageLoaded(args);
			}
		}

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonDown(e);
			mSelectionAnchor = hitTest(e.GetPosition(this));
		}

		protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonUp(e);
			TextPointer anchor = mSelectionAnchor;
			mSelectionAnchor = null;
			TextPointer end = anchor != null ? hitTest(e.GetPosition(this)) : null;
			if (anchor == null || end == null || anchor == end)
			{
				if (!mSelection.IsEmpty)
				{
					mSelection.Unselect();
				}
				return;
			}
			TextPointer first = anchor < end ? anchor : end;
			TextPointer last = anchor < end ? end : anchor;
			mSelection.Select(first, last, getText(first, last));
		}

		/// <summary>The text position under a point of the viewer, or null when there is no text.</summary>
		private TextPointer hitTest(Point point)
		{
			Glyphs glyphs = null;
			VisualTreeHelper.HitTest(this, null, result =>
			{
				glyphs = result.VisualHit as Glyphs;
				return glyphs != null ? HitTestResultBehavior.Stop : HitTestResultBehavior.Continue;
			}, new PointHitTestParameters(point));
			if (glyphs == null)
			{
				return null;
			}
			DependencyObject parent = VisualTreeHelper.GetParent(glyphs);
			while (parent != null && !(parent is FixedPage))
			{
				parent = VisualTreeHelper.GetParent(parent);
			}
			FixedPage page = parent as FixedPage;
			int pageNumber;
			if (page == null || !mPageNumbers.TryGetValue(page, out pageNumber))
			{
				return null;
			}
			int index = PageText.GetTextIndex(page, glyphs, TranslatePoint(point, glyphs));
			return index < 0 ? null : new TextPointer(pageNumber, index);
		}

		/// <summary>The text between two positions, from the pages that are loaded.</summary>
		private string getText(TextPointer first, TextPointer last)
		{
			StringBuilder text = new StringBuilder();
			for (int pageNumber = first.PageNumber; pageNumber <= last.PageNumber; pageNumber++)
			{
				foreach (KeyValuePair<FixedPage, int> page in mPageNumbers)
				{
					if (page.Value != pageNumber)
					{
						continue;
					}
					string pageText = PageText.GetText(page.Key);
					int start = pageNumber == first.PageNumber ? Math.Min(first.TextIndex, pageText.Length) : 0;
					int end = pageNumber == last.PageNumber ? Math.Min(last.TextIndex, pageText.Length) : pageText.Length;
					if (end > start)
					{
						text.Append(pageText, start, end - start);
					}
					break;
				}
			}
			return text.ToString();
		}
	}
}
