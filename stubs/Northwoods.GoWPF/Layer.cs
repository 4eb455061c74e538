/*
 * Stand-in for Northwoods GoXam's layers and diagram panel (Northwoods.GoXam). A Layer is a panel
 * of parts that places each part at its model position; a NodeLayer holds nodes (and adornments),
 * a LinkLayer links. The DiagramPanel holds the layers one over another, scales them, finds
 * layers by Id and parts at a point or in a rectangle, and renders itself to a bitmap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Northwoods.GoXam
{
	[Flags]
	public enum SearchLayers
	{
		Nodes = 1,
		Links = 2,
		Parts = Nodes | Links,
		Temporary = 4
	}

	public abstract class Layer : Panel
	{
		public static readonly DependencyProperty IdProperty = DependencyProperty.Register("Id", typeof(string), typeof(Layer), new FrameworkPropertyMetadata(string.Empty));
		public static readonly DependencyProperty IsTemporaryProperty = DependencyProperty.Register("IsTemporary", typeof(bool), typeof(Layer), new FrameworkPropertyMetadata(false));

		/// <summary>The name parts use (in LayerName) to be put into this layer.</summary>
		public string Id
		{
			get { return (string)GetValue(IdProperty); }
			set { SetValue(IdProperty, value); }
		}

		/// <summary>True for layers of tool visuals, which are not saved, selected or searched by default.</summary>
		public bool IsTemporary
		{
			get { return (bool)GetValue(IsTemporaryProperty); }
			set { SetValue(IsTemporaryProperty, value); }
		}

		public DiagramPanel Panel { get { return VisualTreeHelper.GetParent(this) as DiagramPanel; } }

		public Diagram Diagram
		{
			get
			{
				DiagramPanel panel = Panel;
				return panel != null ? panel.Diagram : TreeUtility.FindAncestor<Diagram>(this);
			}
		}

		internal IEnumerable<Part> Parts { get { return InternalChildren.OfType<Part>(); } }

		protected void AddPart(Part part)
		{
			if (part == null || InternalChildren.Contains(part))
				return;
			var old = VisualTreeHelper.GetParent(part) as Panel;
			if (old != null)
				old.Children.Remove(part);
			if (part.Diagram == null)
				part.Diagram = Diagram;
			InternalChildren.Add(part);
		}

		protected void RemovePart(Part part)
		{
			if (part != null)
				InternalChildren.Remove(part);
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			var inf = new Size(double.PositiveInfinity, double.PositiveInfinity);
			double w = 0, h = 0;
			foreach (UIElement child in InternalChildren)
			{
				child.Measure(inf);
				var part = child as Part;
				Point p = part != null ? part.Position : new Point(0, 0);
				w = Math.Max(w, p.X + child.DesiredSize.Width);
				h = Math.Max(h, p.Y + child.DesiredSize.Height);
			}
			return new Size(w, h);
		}

		/// <summary>Each part goes to its model position, with its desired size.</summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			foreach (UIElement child in InternalChildren)
			{
				var part = child as Part;
				Point p = part != null ? part.Position : new Point(0, 0);
				child.Arrange(new Rect(p, child.DesiredSize));
			}
			return finalSize;
		}
	}

	public class NodeLayer : Layer
	{
		public IEnumerable<Node> Nodes { get { return InternalChildren.OfType<Node>().ToList(); } }

		public void Add(Node node)
		{
			AddPart(node);
		}

		public void Remove(Node node)
		{
			RemovePart(node);
		}
	}

	public class LinkLayer : Layer
	{
		public IEnumerable<Link> Links { get { return InternalChildren.OfType<Link>().ToList(); } }

		public void Add(Link link)
		{
			AddPart(link);
		}

		public void Remove(Link link)
		{
			RemovePart(link);
		}
	}

	/// <summary>
	/// The panel of a diagram holding its layers. Model coordinates are the panel's own
	/// coordinates; Scale zooms the panel.
	/// </summary>
	public class DiagramPanel : Panel
	{
		/// <summary>The Id of the temporary layers for tool visuals and adornments.</summary>
		public const string ToolLayerName = "Tool";

		public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(DiagramPanel),
			new FrameworkPropertyMetadata(1.0, (d, e) => ((DiagramPanel)d).onScaleChanged()));

		private readonly ScaleTransform mScaleTransform = new ScaleTransform(1, 1);

		public DiagramPanel()
		{
			LayoutTransform = mScaleTransform;
			Background = Brushes.Transparent;
		}

		public Diagram Diagram { get; internal set; }

		public double Scale
		{
			get { return (double)GetValue(ScaleProperty); }
			set { SetValue(ScaleProperty, value); }
		}

		public event EventHandler ScaleChanged;

		private void onScaleChanged()
		{
			double s = Scale;
			if (double.IsNaN(s) || s <= 0)
				s = 1;
			mScaleTransform.ScaleX = s;
			mScaleTransform.ScaleY = s;
			syncWithViewport();
			var h = ScaleChanged;
			if (h != null)
				h(this, EventArgs.Empty);
		}

		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(Point), typeof(DiagramPanel),
			new FrameworkPropertyMetadata(new Point(0, 0), (d, e) => ((DiagramPanel)d).onPositionChanged()));

		private ScrollViewer mScrollViewer;
		private bool mSyncingPosition;

		private ScrollViewer ScrollViewer
		{
			get
			{
				ScrollViewer sv = TreeUtility.FindAncestor<ScrollViewer>(VisualTreeHelper.GetParent(this));
				if (sv != mScrollViewer)
				{
					if (mScrollViewer != null)
						mScrollViewer.ScrollChanged -= scrollViewer_ScrollChanged;
					mScrollViewer = sv;
					if (sv != null)
						sv.ScrollChanged += scrollViewer_ScrollChanged;
				}
				return sv;
			}
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);
			syncWithViewport();
		}

		private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			syncWithViewport();
		}

		/// <summary>
		/// Keeps Position on the viewport's top-left model point, and the panel at least as large
		/// as the viewport, so elements sized to the panel span the visible area.
		/// </summary>
		private void syncWithViewport()
		{
			ScrollViewer sv = ScrollViewer;
			if (sv == null)
				return;
			double s = Scale > 0 ? Scale : 1;
			MinWidth = sv.ViewportWidth / s;
			MinHeight = sv.ViewportHeight / s;
			try
			{
				mSyncingPosition = true;
				SetCurrentValue(PositionProperty, new Point(sv.HorizontalOffset / s, sv.VerticalOffset / s));
			}
			finally
			{
				mSyncingPosition = false;
			}
		}

		private void onPositionChanged()
		{
			if (mSyncingPosition)
				return;
			ScrollViewer sv = ScrollViewer;
			if (sv != null)
			{
				Point p = Position;
				sv.ScrollToHorizontalOffset(p.X * Scale);
				sv.ScrollToVerticalOffset(p.Y * Scale);
			}
		}

		/// <summary>The model point shown at the top-left corner of the viewport.</summary>
		public Point Position
		{
			get { return (Point)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}

		/// <summary>The part of the model shown in the viewport.</summary>
		public Rect ViewportBounds
		{
			get
			{
				ScrollViewer sv = ScrollViewer;
				double s = Scale > 0 ? Scale : 1;
				Size size = sv != null ? new Size(sv.ViewportWidth, sv.ViewportHeight) : RenderSize;
				return new Rect(Position, new Size(size.Width / s, size.Height / s));
			}
		}

		public IEnumerable<Layer> Layers { get { return InternalChildren.OfType<Layer>(); } }

		/// <summary>Adds the default layers when the template declared none.</summary>
		internal void EnsureLayers()
		{
			if (!Layers.OfType<NodeLayer>().Any(l => string.IsNullOrEmpty(l.Id)))
				Children.Add(new NodeLayer());
			if (!Layers.OfType<LinkLayer>().Any(l => string.IsNullOrEmpty(l.Id)))
				Children.Insert(0, new LinkLayer());
			if (!Layers.OfType<LinkLayer>().Any(l => l.Id == ToolLayerName))
				Children.Add(new LinkLayer() { Id = ToolLayerName, IsTemporary = true });
			if (!Layers.OfType<NodeLayer>().Any(l => l.Id == ToolLayerName))
				Children.Add(new NodeLayer() { Id = ToolLayerName, IsTemporary = true });
		}

		public T FindLayer<T>(string id) where T : Layer
		{
			return Layers.OfType<T>().FirstOrDefault(l => (l.Id ?? string.Empty) == (id ?? string.Empty));
		}

		private IEnumerable<Layer> searchedLayers(SearchLayers which)
		{
			return Layers.Reverse().Where(l =>
				(l.IsTemporary ? (which & SearchLayers.Temporary) != 0
					: ((l is NodeLayer && (which & SearchLayers.Nodes) != 0) || (l is LinkLayer && (which & SearchLayers.Links) != 0))));
		}

		/// <summary>The top-most part at the model point that matches the predicate.</summary>
		public T FindPartAt<T>(Point p, Predicate<T> pred, SearchLayers layers) where T : Part
		{
			foreach (Layer layer in searchedLayers(layers))
			{
				foreach (T part in layer.Parts.Reverse().OfType<T>())
				{
					if (part.Visibility != Visibility.Visible)
						continue;
					var link = part as Link;
					bool hit = link != null ? link.IsNear(p, 4) : part.Bounds.Contains(p);
					if (hit && (pred == null || pred(part)))
						return part;
				}
			}
			return null;
		}

		/// <summary>The parts within (or, when partly is true, overlapping) the model rectangle.</summary>
		public IEnumerable<T> FindPartsIn<T>(Rect r, bool partly, Predicate<T> pred, SearchLayers layers) where T : Part
		{
			var result = new List<T>();
			foreach (Layer layer in searchedLayers(layers))
				foreach (T part in layer.Parts.OfType<T>())
				{
					Rect b = part.Bounds;
					if (b.IsEmpty || part.Visibility != Visibility.Visible)
						continue;
					if ((partly ? r.IntersectsWith(b) : r.Contains(b)) && (pred == null || pred(part)))
						result.Add(part);
				}
			return result;
		}

		/// <summary>
		/// Renders the model area starting at position, at the given scale, to a bitmap of the
		/// given pixel size and resolution. Pending routes and LayoutCompleted are finished first.
		/// </summary>
		public BitmapSource MakeBitmap(Size pixelSize, double dpi, Point position, double scale)
		{
			if (Diagram != null)
				Diagram.CompletePendingLayout();
			UpdateLayout();
			if (dpi <= 0)
				dpi = 96;
			if (scale <= 0 || double.IsNaN(scale))
				scale = 1;
			int w = Math.Max(1, (int)Math.Ceiling(pixelSize.Width));
			int h = Math.Max(1, (int)Math.Ceiling(pixelSize.Height));
			var visual = new DrawingVisual();
			using (DrawingContext dc = visual.RenderOpen())
			{
				var brush = new VisualBrush(this)
				{
					Stretch = Stretch.None,
					AlignmentX = AlignmentX.Left,
					AlignmentY = AlignmentY.Top,
					ViewboxUnits = BrushMappingMode.Absolute,
					Viewbox = new Rect(position, new Size(w / scale * 96 / dpi, h / scale * 96 / dpi)),
					ViewportUnits = BrushMappingMode.Absolute,
					Viewport = new Rect(0, 0, w * 96 / dpi, h * 96 / dpi),
				};
				dc.DrawRectangle(brush, null, new Rect(0, 0, w * 96 / dpi, h * 96 / dpi));
			}
			var bmp = new RenderTargetBitmap(w, h, dpi, dpi, PixelFormats.Pbgra32);
			bmp.Render(visual);
			bmp.Freeze();
			return bmp;
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			var inf = new Size(double.PositiveInfinity, double.PositiveInfinity);
			double w = 0, h = 0;
			foreach (UIElement child in InternalChildren)
			{
				child.Measure(inf);
				w = Math.Max(w, child.DesiredSize.Width);
				h = Math.Max(h, child.DesiredSize.Height);
			}
			return new Size(w, h);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			foreach (UIElement child in InternalChildren)
				child.Arrange(new Rect(new Point(0, 0), new Size(Math.Max(finalSize.Width, child.DesiredSize.Width), Math.Max(finalSize.Height, child.DesiredSize.Height))));
			return finalSize;
		}
	}
}
