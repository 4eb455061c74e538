/*
 * Stand-in for Northwoods GoXam's Link and Route (Northwoods.GoXam). A link is the part of one link
 * data object; its ends are the nodes of the data's from and to node data, found through the model
 * and the part manager. Its Route holds the points of the line in model coordinates: the points
 * the data gave, else a straight (or, for Orthogonal routing, a three-segment) line between the
 * two ports. There is no routing engine: a route only re-attaches its ends when a node moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Northwoods.GoXam
{
	public enum Routing
	{
		Normal,
		Orthogonal
	}

	public class Link : Part
	{
		/// <summary>
		/// The route of a link, set in the link's template on its LinkPanel (or left to the
		/// link's own default route).
		/// </summary>
		public static readonly DependencyProperty RouteProperty = DependencyProperty.RegisterAttached("Route", typeof(Route), typeof(Link),
			new FrameworkPropertyMetadata(null));

		public static Route GetRoute(DependencyObject d) { return (Route)d.GetValue(RouteProperty); }
		public static void SetRoute(DependencyObject d, Route v) { d.SetValue(RouteProperty, v); }

		private readonly Route mDefaultRoute = new Route();

		public Route Route
		{
			get
			{
				Route route = null;
				FrameworkElement root = VisualElement;
				if (root != null)
					route = GetRoute(root);
				if (route == null)
					route = GetRoute(this) ?? mDefaultRoute;
				route.Link = this;
				return route;
			}
		}

		public Node FromNode
		{
			get { return findEnd(true); }
		}

		public Node ToNode
		{
			get { return findEnd(false); }
		}

		public FrameworkElement FromPort
		{
			get
			{
				Node n = FromNode;
				return n == null ? null : n.FindPort(Diagram.Model.GetFromParameterForLink(Data) as string, false);
			}
		}

		public FrameworkElement ToPort
		{
			get
			{
				Node n = ToNode;
				return n == null ? null : n.FindPort(Diagram.Model.GetToParameterForLink(Data) as string, true);
			}
		}

		/// <summary>Ends given explicitly, for links not bound to model data (the tools' temporary links).</summary>
		internal FrameworkElement TemporaryFromPort { get; set; }
		internal FrameworkElement TemporaryToPort { get; set; }
		internal Point? TemporaryToPoint { get; set; }

		private Node findEnd(bool from)
		{
			if (Diagram == null || Diagram.Model == null || Diagram.PartManager == null)
				return null;
			object nodedata = from ? Diagram.Model.GetFromNodeForLink(Data) : Diagram.Model.GetToNodeForLink(Data);
			return nodedata == null ? null : Diagram.PartManager.FindNodeForData(nodedata, Diagram.Model);
		}

		/// <summary>Re-reads the ends of the link from its data and re-routes it.</summary>
		public void InvalidateRelationships()
		{
			InvalidateRoute();
		}

		public void InvalidateRoute()
		{
			Route.InvalidateRoute();
		}

		public override Rect Bounds
		{
			get { return Route.Bounds; }
		}

		/// <summary>True when the point is within the given distance of the route.</summary>
		public bool IsNear(Point p, double distance)
		{
			IList<Point> pts = Route.Points;
			for (int i = 0; i + 1 < pts.Count; i++)
				if (Route.DistanceToSegment(p, pts[i], pts[i + 1]) <= distance)
					return true;
			return false;
		}
	}

	/// <summary>The points of a link's line, in model coordinates.</summary>
	public class Route : FrameworkElement
	{
		private List<Point> mPoints = new List<Point>();
		private bool mUpdating;

		public static readonly DependencyProperty RoutingProperty = DependencyProperty.Register("Routing", typeof(Routing), typeof(Route),
			new FrameworkPropertyMetadata(Routing.Normal, (d, e) => ((Route)d).InvalidateRoute()));

		public Routing Routing
		{
			get { return (Routing)GetValue(RoutingProperty); }
			set { SetValue(RoutingProperty, value); }
		}

		/// <summary>The link this route belongs to.</summary>
		public Link Link { get; internal set; }

		/// <summary>The points of the line; setting them keeps them until a node end moves.</summary>
		public IList<Point> Points
		{
			get { return mPoints; }
			set
			{
				mPoints = value == null ? new List<Point>() : new List<Point>(value);
				OnPointsChanged();
			}
		}

		public int PointsCount { get { return mPoints.Count; } }

		public void SetPoint(int i, Point p)
		{
			mPoints[i] = p;
			OnPointsChanged();
			updateData();
		}

		public Rect Bounds
		{
			get
			{
				if (mPoints.Count == 0)
					return Rect.Empty;
				double minx = mPoints.Min(p => p.X), miny = mPoints.Min(p => p.Y);
				double maxx = mPoints.Max(p => p.X), maxy = mPoints.Max(p => p.Y);
				return new Rect(minx, miny, maxx - minx, maxy - miny);
			}
		}

		/// <summary>The point halfway along the line.</summary>
		public Point MidPoint
		{
			get
			{
				int seg;
				double frac;
				return pointAtHalf(out seg, out frac);
			}
		}

		/// <summary>The direction, in degrees, of the line at MidPoint.</summary>
		public double MidAngle
		{
			get
			{
				if (mPoints.Count < 2)
					return 0;
				int seg;
				double frac;
				pointAtHalf(out seg, out frac);
				Point a = mPoints[seg], b = mPoints[seg + 1];
				return Angle(a, b);
			}
		}

		internal static double Angle(Point a, Point b)
		{
			double angle = Math.Atan2(b.Y - a.Y, b.X - a.X) * 180 / Math.PI;
			return angle < 0 ? angle + 360 : angle;
		}

		private Point pointAtHalf(out int seg, out double frac)
		{
			seg = 0;
			frac = 0;
			if (mPoints.Count == 0)
				return new Point(0, 0);
			if (mPoints.Count == 1)
				return mPoints[0];
			double total = 0;
			for (int i = 0; i + 1 < mPoints.Count; i++)
				total += (mPoints[i + 1] - mPoints[i]).Length;
			double half = total / 2, run = 0;
			for (int i = 0; i + 1 < mPoints.Count; i++)
			{
				double len = (mPoints[i + 1] - mPoints[i]).Length;
				if (run + len >= half && len > 0)
				{
					seg = i;
					frac = (half - run) / len;
					return mPoints[i] + (mPoints[i + 1] - mPoints[i]) * frac;
				}
				run += len;
			}
			seg = mPoints.Count - 2;
			return mPoints[mPoints.Count - 1];
		}

		internal static double DistanceToSegment(Point p, Point a, Point b)
		{
			Vector ab = b - a;
			double len2 = ab.LengthSquared;
			if (len2 == 0)
				return (p - a).Length;
			double t = Math.Max(0, Math.Min(1, Vector.Multiply(p - a, ab) / len2));
			return (p - (a + ab * t)).Length;
		}

		/// <summary>
		/// Re-attaches the ends of the line to the ports of the link's nodes. Points in between
		/// are kept; with fewer than three points the line is made straight (or orthogonal).
		/// </summary>
		public void InvalidateRoute()
		{
			if (mUpdating || Link == null)
				return;
			Point? start, end;
			findEnds(out start, out end);
			if (!start.HasValue || !end.HasValue)
				return;
			var pts = new List<Point>();
			if (mPoints.Count > 2)
			{
				pts.AddRange(mPoints);
				pts[0] = start.Value;
				pts[pts.Count - 1] = end.Value;
			}
			else if (Routing == Routing.Orthogonal)
			{
				double midx = (start.Value.X + end.Value.X) / 2;
				pts.Add(start.Value);
				pts.Add(new Point(midx, start.Value.Y));
				pts.Add(new Point(midx, end.Value.Y));
				pts.Add(end.Value);
			}
			else
			{
				pts.Add(start.Value);
				pts.Add(end.Value);
			}
			if (pts.SequenceEqual(mPoints))
				return;
			mPoints = pts;
			OnPointsChanged();
			updateData();
		}

		private void updateData()
		{
			Link link = Link;
			if (link != null && link.Diagram != null && link.Diagram.PartManager != null && link.Diagram.PartManager.UpdatesRouteDataPoints && link.Layer != null && !link.Layer.IsTemporary)
			{
				try
				{
					mUpdating = true;
					link.Diagram.PartManager.CallUpdateRouteDataPoints(link);
				}
				finally
				{
					mUpdating = false;
				}
			}
		}

		private void findEnds(out Point? start, out Point? end)
		{
			start = null;
			end = null;
			Link link = Link;
			FrameworkElement fromPort = link.TemporaryFromPort ?? link.FromPort;
			FrameworkElement toPort = link.TemporaryToPort ?? (link.TemporaryToPoint.HasValue ? null : link.ToPort);
			Rect? fromRect = portBounds(fromPort);
			Rect? toRect = portBounds(toPort);
			if (toRect == null && link.TemporaryToPoint.HasValue)
				toRect = new Rect(link.TemporaryToPoint.Value, new Size(0, 0));
			if (fromRect == null || toRect == null)
				return;
			Point fromCenter = center(fromRect.Value), toCenter = center(toRect.Value);
			start = endPoint(fromPort, fromRect.Value, toCenter, Node.FromSpotProperty);
			end = endPoint(toPort, toRect.Value, fromCenter, Node.ToSpotProperty);
		}

		private static Rect? portBounds(FrameworkElement port)
		{
			if (port == null)
				return null;
			Part part = TreeUtility.FindAncestor<Part>(port);
			if (part == null)
				return null;
			return part.GetElementBounds(port);
		}

		private static Point center(Rect r)
		{
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		/// <summary>The port's spot if it has one, else where the line to the other end leaves the port's bounds.</summary>
		private static Point endPoint(FrameworkElement port, Rect r, Point other, DependencyProperty spotProperty)
		{
			if (port != null)
			{
				Spot spot = (Spot)port.GetValue(spotProperty);
				if (!spot.IsNoSpot)
					return spot.PointInRect(r);
			}
			Point c = center(r);
			Vector v = other - c;
			if (r.Width <= 0 || r.Height <= 0 || v.Length == 0)
				return c;
			double tx = v.X != 0 ? (r.Width / 2) / Math.Abs(v.X) : double.PositiveInfinity;
			double ty = v.Y != 0 ? (r.Height / 2) / Math.Abs(v.Y) : double.PositiveInfinity;
			double t = Math.Min(1, Math.Min(tx, ty));
			return c + v * t;
		}

		/// <summary>Redraws the link's panel and shapes.</summary>
		protected virtual void OnPointsChanged()
		{
			Link link = Link;
			if (link == null)
				return;
			var root = link.VisualElement;
			if (root != null)
			{
				root.InvalidateMeasure();
				root.InvalidateArrange();
				foreach (var shape in TreeUtility.FindDescendants<LinkShape>(root))
					shape.InvalidateGeometry();
			}
			var layer = link.Layer;
			if (layer != null)
				layer.InvalidateArrange();
			link.UpdateAdornmentPositions();
		}
	}
}
