/*
 * Stand-in for Northwoods GoXam's element panels (Northwoods.GoXam): LinkPanel, the panel of a link
 * template, which draws its LinkShape children along the route, puts arrowheads at the ends and
 * the other children (labels) at the middle of the route moved by their Offset; SpotPanel, which
 * puts each child at a Spot of its first child (tool handles around an adorned element);
 * NodePanel, NodeShape and NodeFigure, a shape drawn from a named figure; GridPattern, the
 * diagram's background grid; and TreeUtility, visual tree searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Northwoods.GoXam
{
	/// <summary>
	/// Lays out and draws the parts of link and node templates: LinkPanel stretches its LinkShape
	/// children, which draw the link's route as a polyline, turns arrowhead children to lie along
	/// the first or last route segment, and centres other children on the route's midpoint moved by
	/// their Offset. SpotPanel fills itself with its first child and aligns each other child at a
	/// Spot of it, NodeShape draws its NodePanel figure (a rectangle when unset), and GridPattern
	/// draws lines every CellSize. TreeUtility walks up through visual, logical and templated
	/// parents and down through visual children breadth-first, and this Arrowhead offers only None
	/// and Standard, where GoXam's Arrowhead enum has many more kinds.
	/// </summary>
	public enum Arrowhead
	{
		None,
		Standard
	}

	public class LinkPanel : Panel
	{
		public static readonly DependencyProperty OffsetProperty = DependencyProperty.RegisterAttached("Offset", typeof(Point), typeof(LinkPanel),
			new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.AffectsParentArrange));
		public static readonly DependencyProperty ToArrowProperty = DependencyProperty.RegisterAttached("ToArrow", typeof(Arrowhead), typeof(LinkPanel),
			new FrameworkPropertyMetadata(Arrowhead.None, FrameworkPropertyMetadataOptions.AffectsParentArrange));
		public static readonly DependencyProperty FromArrowProperty = DependencyProperty.RegisterAttached("FromArrow", typeof(Arrowhead), typeof(LinkPanel),
			new FrameworkPropertyMetadata(Arrowhead.None, FrameworkPropertyMetadataOptions.AffectsParentArrange));

		public static Point GetOffset(DependencyObject d) { return (Point)d.GetValue(OffsetProperty); }
		public static void SetOffset(DependencyObject d, Point v) { d.SetValue(OffsetProperty, v); }
		public static Arrowhead GetToArrow(DependencyObject d) { return (Arrowhead)d.GetValue(ToArrowProperty); }
		public static void SetToArrow(DependencyObject d, Arrowhead v) { d.SetValue(ToArrowProperty, v); }
		public static Arrowhead GetFromArrow(DependencyObject d) { return (Arrowhead)d.GetValue(FromArrowProperty); }
		public static void SetFromArrow(DependencyObject d, Arrowhead v) { d.SetValue(FromArrowProperty, v); }

		/// <summary>The route of the link this panel draws.</summary>
		public Route Route
		{
			get
			{
				Link link = TreeUtility.FindAncestor<Link>(this);
				return link != null ? link.Route : Link.GetRoute(this);
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			var inf = new Size(double.PositiveInfinity, double.PositiveInfinity);
			foreach (UIElement child in InternalChildren)
				child.Measure(inf);
			Route route = Route;
			Rect b = route != null ? route.Bounds : Rect.Empty;
			return b.IsEmpty ? new Size(0, 0) : new Size(Math.Max(0, b.Right), Math.Max(0, b.Bottom));
		}

		/// <summary>
		/// The panel's coordinates are model coordinates (its link sits at the layer's origin).
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			Route route = Route;
			IList<Point> pts = route != null ? route.Points : new List<Point>();
			foreach (UIElement child in InternalChildren)
			{
				Size ds = child.DesiredSize;
				if (child is LinkShape)
				{
					child.Arrange(new Rect(new Point(0, 0), new Size(Math.Max(ds.Width, finalSize.Width), Math.Max(ds.Height, finalSize.Height))));
					continue;
				}
				Arrowhead to = GetToArrow(child), from = GetFromArrow(child);
				if ((to != Arrowhead.None || from != Arrowhead.None) && pts.Count >= 2)
				{
					bool atEnd = to != Arrowhead.None;
					Point tip = atEnd ? pts[pts.Count - 1] : pts[0];
					Point before = atEnd ? pts[pts.Count - 2] : pts[1];
					child.RenderTransformOrigin = new Point(1, 0.5);
					child.RenderTransform = new RotateTransform(Route.Angle(before, tip));
					child.Arrange(new Rect(new Point(tip.X - ds.Width, tip.Y - ds.Height / 2), ds));
					continue;
				}
				Point mid = route != null ? route.MidPoint : new Point(0, 0);
				Point off = GetOffset(child);
				child.Arrange(new Rect(new Point(mid.X + off.X - ds.Width / 2, mid.Y + off.Y - ds.Height / 2), ds));
			}
			return finalSize;
		}
	}

	/// <summary>Draws the route of the link it belongs to.</summary>
	public class LinkShape : Shape
	{
		private Geometry mGeometry;

		internal void InvalidateGeometry()
		{
			mGeometry = null;
			InvalidateMeasure();
			InvalidateVisual();
		}

		protected override Geometry DefiningGeometry
		{
			get
			{
				if (mGeometry == null)
				{
					Link link = TreeUtility.FindAncestor<Link>(this);
					IList<Point> pts = link != null ? link.Route.Points : null;
					var geo = new StreamGeometry();
					if (pts != null && pts.Count >= 2)
					{
						using (StreamGeometryContext ctx = geo.Open())
						{
							ctx.BeginFigure(pts[0], false, false);
							ctx.PolyLineTo(pts.Skip(1).ToList(), true, true);
						}
					}
					geo.Freeze();
					mGeometry = geo;
				}
				return mGeometry;
			}
		}
	}

	/// <summary>
	/// Puts each child after the first at the Spot of the first child; the first child fills
	/// the panel.
	/// </summary>
	public class SpotPanel : Panel
	{
		public static readonly DependencyProperty SpotProperty = DependencyProperty.RegisterAttached("Spot", typeof(Spot), typeof(SpotPanel),
			new FrameworkPropertyMetadata(Spot.Center, FrameworkPropertyMetadataOptions.AffectsParentArrange));
		public static readonly DependencyProperty AlignmentProperty = DependencyProperty.RegisterAttached("Alignment", typeof(Spot), typeof(SpotPanel),
			new FrameworkPropertyMetadata(Spot.Center, FrameworkPropertyMetadataOptions.AffectsParentArrange));

		public static Spot GetSpot(DependencyObject d) { return (Spot)d.GetValue(SpotProperty); }
		public static void SetSpot(DependencyObject d, Spot v) { d.SetValue(SpotProperty, v); }
		public static Spot GetAlignment(DependencyObject d) { return (Spot)d.GetValue(AlignmentProperty); }

		protected override Size MeasureOverride(Size availableSize)
		{
			Size main = new Size(0, 0);
			for (int i = 0; i < InternalChildren.Count; i++)
			{
				UIElement child = InternalChildren[i];
				child.Measure(i == 0 ? availableSize : new Size(double.PositiveInfinity, double.PositiveInfinity));
				if (i == 0)
					main = child.DesiredSize;
			}
			return main;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			var r = new Rect(new Point(0, 0), finalSize);
			for (int i = 0; i < InternalChildren.Count; i++)
			{
				UIElement child = InternalChildren[i];
				if (i == 0)
				{
					child.Arrange(r);
					continue;
				}
				Point p = GetSpot(child).PointInRect(r);
				Spot align = GetAlignment(child);
				Size ds = child.DesiredSize;
				Point a = align.PointInRect(new Rect(new Point(0, 0), ds));
				child.Arrange(new Rect(new Point(p.X - a.X, p.Y - a.Y), ds));
			}
			return finalSize;
		}
	}

	/// <summary>A named outline a NodeShape can be drawn with.</summary>
	public class NodeFigure
	{
		private readonly Func<Rect, Geometry> mMake;

		private NodeFigure(string name, Func<Rect, Geometry> make)
		{
			Name = name;
			mMake = make;
		}

		public string Name { get; private set; }

		public Geometry MakeGeometry(Rect r) { return mMake(r); }

		public static readonly NodeFigure Rectangle = new NodeFigure("Rectangle", r => new RectangleGeometry(r));

		public override string ToString() { return Name; }
	}

	/// <summary>Holds the Figure setting a NodeShape inside it draws.</summary>
	public class NodePanel : Panel
	{
		public static readonly DependencyProperty FigureProperty = DependencyProperty.RegisterAttached("Figure", typeof(NodeFigure), typeof(NodePanel),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

		public static NodeFigure GetFigure(DependencyObject d) { return (NodeFigure)d.GetValue(FigureProperty); }

		protected override Size MeasureOverride(Size availableSize)
		{
			Size size = new Size(0, 0);
			foreach (UIElement child in InternalChildren)
			{
				child.Measure(availableSize);
				size = new Size(Math.Max(size.Width, child.DesiredSize.Width), Math.Max(size.Height, child.DesiredSize.Height));
			}
			return size;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			foreach (UIElement child in InternalChildren)
				child.Arrange(new Rect(new Point(0, 0), finalSize));
			return finalSize;
		}
	}

	/// <summary>A shape drawn from its NodePanel.Figure (a rectangle without one).</summary>
	public class NodeShape : Shape
	{
		protected override Geometry DefiningGeometry
		{
			get
			{
				double w = double.IsNaN(Width) ? ActualWidth : Width;
				double h = double.IsNaN(Height) ? ActualHeight : Height;
				var r = new Rect(0, 0, Math.Max(0, w), Math.Max(0, h));
				NodeFigure figure = NodePanel.GetFigure(this);
				return (figure ?? NodeFigure.Rectangle).MakeGeometry(r);
			}
		}
	}

	/// <summary>Draws a grid of lines, every CellSize, behind the diagram.</summary>
	public class GridPattern : Panel
	{
		public static readonly DependencyProperty CellSizeProperty = DependencyProperty.Register("CellSize", typeof(Size), typeof(GridPattern),
			new FrameworkPropertyMetadata(new Size(10, 10), FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(GridPattern),
			new FrameworkPropertyMetadata(Brushes.LightGray, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(GridPattern),
			new FrameworkPropertyMetadata(0.5, FrameworkPropertyMetadataOptions.AffectsRender));

		public Size CellSize
		{
			get { return (Size)GetValue(CellSizeProperty); }
			set { SetValue(CellSizeProperty, value); }
		}

		public Brush Stroke
		{
			get { return (Brush)GetValue(StrokeProperty); }
			set { SetValue(StrokeProperty, value); }
		}

		public double StrokeThickness
		{
			get { return (double)GetValue(StrokeThicknessProperty); }
			set { SetValue(StrokeThicknessProperty, value); }
		}

		protected override void OnRender(DrawingContext dc)
		{
			base.OnRender(dc);
			Size cell = CellSize;
			if (cell.Width < 1 || cell.Height < 1 || Stroke == null)
				return;
			var pen = new Pen(Stroke, StrokeThickness);
			double w = ActualWidth, h = ActualHeight;
			for (double x = 0; x <= w; x += cell.Width)
				dc.DrawLine(pen, new Point(x, 0), new Point(x, h));
			for (double y = 0; y <= h; y += cell.Height)
				dc.DrawLine(pen, new Point(0, y), new Point(w, y));
		}
	}

	/// <summary>Searches of the visual tree (and, where there is no visual parent, the logical tree).</summary>
	public static class TreeUtility
	{
		/// <summary>The element itself or its nearest ancestor of the given type.</summary>
		public static T FindAncestor<T>(DependencyObject elt) where T : class
		{
			DependencyObject d = elt;
			while (d != null)
			{
				var t = d as T;
				if (t != null)
					return t;
				DependencyObject parent = (d is Visual || d is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetParent(d) : null;
				if (parent == null)
					parent = LogicalTreeHelper.GetParent(d);
				if (parent == null && d is FrameworkElement)
					parent = ((FrameworkElement)d).TemplatedParent;
				d = parent;
			}
			return null;
		}

		/// <summary>Every visual descendant of the given type.</summary>
		public static IEnumerable<T> FindDescendants<T>(DependencyObject elt) where T : class
		{
			var result = new List<T>();
			var queue = new Queue<DependencyObject>();
			if (elt != null)
				queue.Enqueue(elt);
			while (queue.Count > 0)
			{
				DependencyObject d = queue.Dequeue();
				var t = d as T;
				if (t != null && d != elt)
					result.Add(t);
				if (d is Visual)
				{
					int n = VisualTreeHelper.GetChildrenCount(d);
					for (int i = 0; i < n; i++)
						queue.Enqueue(VisualTreeHelper.GetChild(d, i));
				}
			}
			return result;
		}
	}
}
