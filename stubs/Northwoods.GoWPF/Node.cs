/*
 * Stand-in for Northwoods GoXam's Node, Group and Adornment (Northwoods.GoXam). A node is placed by
 * its layer at its Location, less the offset of its LocationSpot; Location, the ports' PortId,
 * FromSpot and ToSpot and the rotation Angle are attached properties, set (usually bound to the
 * data) on the root element of the node's template. A group is a node whose data is a group. An
 * adornment is a node drawn over an element of another part (selection handles, tool handles,
 * snaplines), kept in a temporary layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Northwoods.GoXam
{
	public class Node : Part
	{
		public static readonly DependencyProperty LocationProperty = DependencyProperty.RegisterAttached("Location", typeof(Point), typeof(Node),
			new FrameworkPropertyMetadata(new Point(double.NaN, double.NaN), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onPlacementChanged));
		public static readonly DependencyProperty LocationSpotProperty = DependencyProperty.RegisterAttached("LocationSpot", typeof(Spot), typeof(Node),
			new FrameworkPropertyMetadata(Spot.TopLeft, onPlacementChanged));
		public static readonly DependencyProperty LocationElementNameProperty = DependencyProperty.RegisterAttached("LocationElementName", typeof(string), typeof(Node),
			new FrameworkPropertyMetadata(null, onPlacementChanged));
		public static readonly DependencyProperty AngleProperty = DependencyProperty.RegisterAttached("Angle", typeof(double), typeof(Node),
			new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onPlacementChanged));
		public static readonly DependencyProperty IsLinkLabelProperty = DependencyProperty.RegisterAttached("IsLinkLabel", typeof(bool), typeof(Node), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty MinSizeProperty = DependencyProperty.RegisterAttached("MinSize", typeof(Size), typeof(Node), new FrameworkPropertyMetadata(new Size(1, 1)));
		public static readonly DependencyProperty MaxSizeProperty = DependencyProperty.RegisterAttached("MaxSize", typeof(Size), typeof(Node), new FrameworkPropertyMetadata(new Size(double.PositiveInfinity, double.PositiveInfinity)));

		// Port settings, on the elements of a node's template that links connect to.
		public static readonly DependencyProperty PortIdProperty = DependencyProperty.RegisterAttached("PortId", typeof(string), typeof(Node), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty FromSpotProperty = DependencyProperty.RegisterAttached("FromSpot", typeof(Spot), typeof(Node), new FrameworkPropertyMetadata(Spot.None));
		public static readonly DependencyProperty ToSpotProperty = DependencyProperty.RegisterAttached("ToSpot", typeof(Spot), typeof(Node), new FrameworkPropertyMetadata(Spot.None));
		public static readonly DependencyProperty LinkableFromProperty = DependencyProperty.RegisterAttached("LinkableFrom", typeof(bool?), typeof(Node), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty LinkableToProperty = DependencyProperty.RegisterAttached("LinkableTo", typeof(bool?), typeof(Node), new FrameworkPropertyMetadata(null));

		public static Point GetLocation(DependencyObject d) { return (Point)d.GetValue(LocationProperty); }
		public static void SetLocation(DependencyObject d, Point v) { d.SetValue(LocationProperty, v); }
		public static double GetAngle(DependencyObject d) { return (double)d.GetValue(AngleProperty); }
		public static void SetAngle(DependencyObject d, double v) { d.SetValue(AngleProperty, v); }
		public static Size GetMinSize(DependencyObject d) { return (Size)d.GetValue(MinSizeProperty); }
		public static Size GetMaxSize(DependencyObject d) { return (Size)d.GetValue(MaxSizeProperty); }
		public static string GetPortId(DependencyObject d) { return (string)d.GetValue(PortIdProperty); }
		public static bool? GetLinkableFrom(DependencyObject d) { return (bool?)d.GetValue(LinkableFromProperty); }
		public static void SetLinkableFrom(DependencyObject d, bool? v) { d.SetValue(LinkableFromProperty, v); }
		public static bool? GetLinkableTo(DependencyObject d) { return (bool?)d.GetValue(LinkableToProperty); }
		public static void SetLinkableTo(DependencyObject d, bool? v) { d.SetValue(LinkableToProperty, v); }

		private static void onPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Node node = d as Node ?? TreeUtility.FindAncestor<Node>(d);
			if (node != null)
				node.OnPlacementChanged();
		}

		/// <summary>
		/// Re-arranges the layer, re-routes the connected links and moves the adornments.
		/// </summary>
		protected virtual void OnPlacementChanged()
		{
			var layer = Layer;
			if (layer != null)
				layer.InvalidateArrange();
			if (Diagram != null && Diagram.PartManager != null)
				foreach (Link link in Diagram.PartManager.GetLinksConnected(this))
					link.InvalidateRoute();
			UpdateAdornmentPositions();
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			OnPlacementChanged();
		}

		/// <summary>The model point of the node's LocationSpot.</summary>
		public Point Location
		{
			get { return GetOption<Point>(LocationProperty); }
			set
			{
				FrameworkElement root = VisualElement;
				if (root != null && (root.ReadLocalValue(LocationProperty) != DependencyProperty.UnsetValue || System.Windows.Data.BindingOperations.IsDataBound(root, LocationProperty)))
					root.SetCurrentValue(LocationProperty, value);
				else
					SetValue(LocationProperty, value);
			}
		}

		public Spot LocationSpot
		{
			get { return GetOption<Spot>(LocationSpotProperty); }
			set { SetValue(LocationSpotProperty, value); }
		}

		public string LocationElementName
		{
			get { return GetOption<string>(LocationElementNameProperty); }
			set { SetValue(LocationElementNameProperty, value); }
		}

		public bool IsLinkLabel
		{
			get { return GetOption<bool>(IsLinkLabelProperty); }
			set { SetValue(IsLinkLabelProperty, value); }
		}

		/// <summary>The element whose LocationSpot Location names.</summary>
		public FrameworkElement LocationElement
		{
			get
			{
				string name = LocationElementName;
				return (string.IsNullOrEmpty(name) ? null : FindNamedDescendant(name)) ?? VisualElement;
			}
		}

		/// <summary>The top-left corner of the node, from Location and LocationSpot.</summary>
		public override Point Position
		{
			get
			{
				Point loc = Location;
				if (double.IsNaN(loc.X) || double.IsNaN(loc.Y))
					return new Point(0, 0);
				Spot spot = LocationSpot;
				FrameworkElement elt = LocationElement;
				Point offset;
				if (elt != null && elt != VisualElement && IsAncestorOf(elt))
				{
					Point inElt = spot.PointInRect(new Rect(0, 0, elt.ActualWidth, elt.ActualHeight));
					try
					{
						offset = elt.TranslatePoint(inElt, this);
					}
					catch (InvalidOperationException)
					{
						offset = inElt;
					}
				}
				else
				{
					offset = spot.PointInRect(new Rect(0, 0, ActualWidth, ActualHeight));
				}
				return new Point(loc.X - offset.X, loc.Y - offset.Y);
			}
		}

		/// <summary>The rotation of the given element of this node, in degrees.</summary>
		public virtual double GetAngle(UIElement elt)
		{
			if (elt == null)
				elt = VisualElement;
			if (elt == null)
				return 0;
			if (elt.ReadLocalValue(AngleProperty) != DependencyProperty.UnsetValue || System.Windows.Data.BindingOperations.IsDataBound(elt, AngleProperty))
				return (double)elt.GetValue(AngleProperty);
			var rt = elt.RenderTransform as RotateTransform;
			return rt != null ? rt.Angle : 0;
		}

		/// <summary>Rotates the given element of this node.</summary>
		public virtual void SetAngle(UIElement elt, double angle)
		{
			if (elt == null)
				elt = VisualElement;
			if (elt == null)
				return;
			if (elt.ReadLocalValue(AngleProperty) != DependencyProperty.UnsetValue || System.Windows.Data.BindingOperations.IsDataBound(elt, AngleProperty))
				elt.SetCurrentValue(AngleProperty, angle);
			else
			{
				elt.RenderTransformOrigin = new Point(0.5, 0.5);
				elt.RenderTransform = new RotateTransform(angle);
			}
		}

		/// <summary>The element of this node with the given PortId; the node's root when there is none.</summary>
		public FrameworkElement FindPort(string portid, bool toport)
		{
			FrameworkElement port = FindDescendant(e => e.ReadLocalValue(PortIdProperty) != DependencyProperty.UnsetValue && GetPortId(e) == portid);
			if (port == null && string.IsNullOrEmpty(portid))
				port = VisualElement;
			return port;
		}

		/// <summary>The elements of this node that are ports.</summary>
		public IEnumerable<FrameworkElement> Ports
		{
			get
			{
				var result = new List<FrameworkElement>();
				var queue = new Queue<DependencyObject>();
				queue.Enqueue(this);
				while (queue.Count > 0)
				{
					DependencyObject d = queue.Dequeue();
					var fe = d as FrameworkElement;
					if (fe != null && fe.ReadLocalValue(PortIdProperty) != DependencyProperty.UnsetValue)
						result.Add(fe);
					int n = VisualTreeHelper.GetChildrenCount(d);
					for (int i = 0; i < n; i++)
						queue.Enqueue(VisualTreeHelper.GetChild(d, i));
				}
				if (result.Count == 0 && VisualElement != null)
					result.Add(VisualElement);
				return result;
			}
		}

		/// <summary>The group whose member this node's data is.</summary>
		public Group ContainingSubGraph
		{
			get
			{
				if (Diagram == null || Diagram.Model == null || Diagram.PartManager == null)
					return null;
				object groupdata = Diagram.Model.GetGroupForNode(Data);
				return groupdata == null ? null : Diagram.PartManager.FindNodeForData(groupdata, Diagram.Model) as Group;
			}
		}
	}

	/// <summary>A node whose data is a group of other node data.</summary>
	public class Group : Node
	{
		/// <summary>The nodes whose data are members of this group.</summary>
		public IEnumerable<Node> MemberNodes
		{
			get
			{
				if (Diagram == null || Diagram.PartManager == null)
					return Enumerable.Empty<Node>();
				return Diagram.PartManager.Nodes.Where(n => n.ContainingSubGraph == this).ToList();
			}
		}
	}

	/// <summary>A node drawn over an element of another part.</summary>
	public class Adornment : Node
	{
		public Adornment()
		{
			LayerName = DiagramPanel.ToolLayerName;
		}

		private Point? mAutoLocation;

		/// <summary>The element this adornment is drawn over.</summary>
		public FrameworkElement AdornedElement { get; set; }

		/// <summary>The part holding the adorned element.</summary>
		public Part AdornedPart { get; set; }

		/// <summary>
		/// Places the adornment over its adorned element: the adorned element's top-left corner
		/// when no Location was given, with the adorned element's size.
		/// </summary>
		internal void UpdatePosition()
		{
			if (AdornedPart != null && AdornedElement != null && AdornedPart.IsAncestorOf(AdornedElement))
			{
				Rect r = AdornedPart.GetElementBounds(AdornedElement);
				FrameworkElement root = VisualElement;
				if (root != null && double.IsNaN(root.Width) && ReadLocalValue(WidthProperty) == DependencyProperty.UnsetValue)
				{
					root.MinWidth = r.Width;
					root.MinHeight = r.Height;
				}
				// Follows the adorned element until someone else sets a Location.
				Point loc = Location;
				if (double.IsNaN(loc.X) || (mAutoLocation.HasValue && loc == mAutoLocation.Value))
				{
					mAutoLocation = r.TopLeft;
					Location = r.TopLeft;
				}
			}
			var layer = Layer;
			if (layer != null)
				layer.InvalidateArrange();
		}
	}
}
