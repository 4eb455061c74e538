/*
 * Stand-in for Northwoods GoXam's linking tools (Northwoods.GoXam.Tool). LinkingTool draws a
 * temporary link from a port (an element with Node.PortId whose Node.LinkableFrom is true) to the
 * mouse and, released over a port that may be linked to (LinkableTo, within PortGravity), adds
 * link data between the two nodes' data through the model. RelinkingTool moves one end of a
 * selected link to another port by its "RelinkFrom"/"RelinkTo" handles. LinkReshapingTool moves
 * the inner points of a selected link's route by its handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Northwoods.GoXam.Tool
{
	public abstract class LinkingBaseTool : DiagramTool
	{
		protected LinkingBaseTool()
		{
			PortGravity = 10;
		}

		/// <summary>How near (in model units) the mouse must be to a port to link to it.</summary>
		public double PortGravity { get; set; }

		public DataTemplate TemporaryNodeTemplate { get; set; }
		public DataTemplate TemporaryLinkTemplate { get; set; }

		public Node OriginalFromNode { get; protected set; }
		public FrameworkElement OriginalFromPort { get; protected set; }
		public Node OriginalToNode { get; protected set; }
		public FrameworkElement OriginalToPort { get; protected set; }
		public Link OriginalLink { get; protected set; }

		/// <summary>The port the link would now connect to.</summary>
		public FrameworkElement TargetPort { get; protected set; }

		/// <summary>The link drawn while the tool runs; its Data is a stand-in Link the code may tag.</summary>
		public Link TemporaryLink { get; protected set; }

		/// <summary>The port under the point that links may start from (or, for toEnd, end at).</summary>
		protected FrameworkElement FindPortAt(Point p, bool toEnd, double gravity)
		{
			if (Diagram == null || Diagram.Panel == null)
				return null;
			FrameworkElement best = null;
			double bestDist = double.MaxValue;
			foreach (NodeLayer layer in Diagram.Panel.Layers.OfType<NodeLayer>().Where(l => !l.IsTemporary))
			{
				foreach (Node node in layer.Nodes)
				{
					if (node.Visibility != Visibility.Visible)
						continue;
					foreach (FrameworkElement port in node.Ports)
					{
						bool? linkable = toEnd ? Node.GetLinkableTo(port) : Node.GetLinkableFrom(port);
						if (linkable != true || !port.IsVisible)
							continue;
						Rect r = node.GetElementBounds(port);
						double d = distance(r, p);
						if (d <= gravity && d < bestDist)
						{
							best = port;
							bestDist = d;
						}
					}
				}
			}
			return best;
		}

		private static double distance(Rect r, Point p)
		{
			double dx = Math.Max(0, Math.Max(r.Left - p.X, p.X - r.Right));
			double dy = Math.Max(0, Math.Max(r.Top - p.Y, p.Y - r.Bottom));
			return Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>The port within PortGravity of the mouse that the moving end may connect to.</summary>
		protected virtual FrameworkElement FindTargetPort(bool toEnd)
		{
			FrameworkElement port = FindPortAt(Diagram.LastMousePointInModel, toEnd, PortGravity);
			FrameworkElement fixedEnd = toEnd ? OriginalFromPort : OriginalToPort;
			// Any port on the same node as the fixed end is refused here, whatever that node's
			// Node.LinkableSelfNode says, and neither Node.LinkableDuplicates nor
			// Node.LinkableMaxLinks is checked. The GoXam library's linking tools take these
			// settings into account when deciding whether a link is valid.
			if (port != null && fixedEnd != null && TreeUtility.FindAncestor<Node>(port) == TreeUtility.FindAncestor<Node>(fixedEnd))
				return null;
			return port;
		}

		/// <summary>Makes the temporary link in the "Tool" link layer.</summary>
		protected Link MakeTemporaryLink()
		{
			var link = new Link();
			var placeholder = new Link();
			link.Content = new PartManager.PartBinding(link, placeholder);
			link.DataContext = link.Content;
			link.ContentTemplate = TemporaryLinkTemplate;
			if (link.ContentTemplate == null)
				link.Content = new LinkPanel() { Children = { new LinkShape() { Stroke = Brushes.Blue, StrokeThickness = 1 } } };
			link.Diagram = Diagram;
			LinkLayer layer = Diagram.Panel != null ? Diagram.Panel.FindLayer<LinkLayer>(DiagramPanel.ToolLayerName) : null;
			if (layer != null)
				layer.Add(link);
			return link;
		}

		protected void RemoveTemporaryLink()
		{
			if (TemporaryLink != null)
			{
				var layer = TemporaryLink.Layer as LinkLayer;
				if (layer != null)
					layer.Remove(TemporaryLink);
				TemporaryLink = null;
			}
		}

		/// <summary>Moves the temporary link's moving end to the target port or the mouse.</summary>
		protected void UpdateTemporaryLink(bool toEnd)
		{
			if (TemporaryLink == null)
				return;
			if (toEnd)
			{
				TemporaryLink.TemporaryToPort = TargetPort;
				TemporaryLink.TemporaryToPoint = TargetPort == null ? Diagram.LastMousePointInModel : (Point?)null;
			}
			else
			{
				TemporaryLink.TemporaryToPort = TargetPort ?? OriginalFromPort;
				TemporaryLink.TemporaryToPoint = TargetPort == null ? Diagram.LastMousePointInModel : (Point?)null;
				TemporaryLink.TemporaryFromPort = OriginalToPort;
			}
			TemporaryLink.InvalidateRoute();
		}

		public override void DoDeactivate()
		{
			RemoveTemporaryLink();
			if (Active)
				StopTransaction();
			TargetPort = null;
			OriginalLink = null;
			OriginalFromNode = OriginalToNode = null;
			OriginalFromPort = OriginalToPort = null;
			base.DoDeactivate();
		}
	}

	public class LinkingTool : LinkingBaseTool
	{
		/// <summary>The port under the mouse-down point that a new link may start from.</summary>
		public FrameworkElement FindLinkablePort()
		{
			return Diagram != null ? FindPortAt(Diagram.FirstMousePointInModel, false, 0) : null;
		}

		public override bool CanStart()
		{
			return base.CanStart() && !Diagram.IsReadOnly && Diagram.AllowLink && Model != null && Model.Modifiable
				&& IsLeftButtonDown() && FindLinkablePort() != null;
		}

		public override void DoActivate()
		{
			OriginalFromPort = FindLinkablePort();
			OriginalFromNode = TreeUtility.FindAncestor<Node>(OriginalFromPort);
			if (OriginalFromNode == null)
			{
				StopTool();
				return;
			}
			StartTransaction("Linking");
			TemporaryLink = MakeTemporaryLink();
			TemporaryLink.TemporaryFromPort = OriginalFromPort;
			UpdateTemporaryLink(true);
			base.DoActivate();
		}

		public override void DoMouseMove()
		{
			if (!Active)
				return;
			TargetPort = FindTargetPort(true);
			UpdateTemporaryLink(true);
		}

		public override void DoMouseUp()
		{
			if (Active)
			{
				TargetPort = FindTargetPort(true);
				Node toNode = TreeUtility.FindAncestor<Node>(TargetPort);
				if (TargetPort != null && toNode != null && Model != null)
				{
					object linkdata = Model.AddLink(OriginalFromNode.Data, Node.GetPortId(OriginalFromPort), toNode.Data, Node.GetPortId(TargetPort));
					if (linkdata != null)
					{
						TransactionResult = "NewLink";
						Link link = Diagram.PartManager.FindLinkForData(linkdata, Model);
						if (link != null)
							Diagram.SelectedPart = link;
					}
				}
			}
			StopTool();
		}
	}

	public class RelinkingTool : LinkingBaseTool
	{
		public const string ToolCategory = "Relink";

		private bool mRelinkingTo;

		/// <summary>Puts a handle on each end of a selected link.</summary>
		public override void UpdateAdornments(Part part)
		{
			var link = part as Link;
			if (link == null)
				return;
			Adornment adornment = null;
			if (link.IsSelected && link.CanEdit() && Diagram != null && !Diagram.IsReadOnly && link.Route.PointsCount >= 2 && link.VisualElement != null)
			{
				adornment = link.GetAdornment(ToolCategory) ?? link.MakeAdornment(link.VisualElement, null);
				IList<Point> pts = link.Route.Points;
				var canvas = new Canvas();
				canvas.Children.Add(handle("RelinkFrom", pts[0]));
				canvas.Children.Add(handle("RelinkTo", pts[pts.Count - 1]));
				adornment.Content = canvas;
				adornment.Location = new Point(0, 0);
			}
			link.SetAdornment(ToolCategory, adornment);
		}

		internal static Rectangle handle(string name, Point p)
		{
			var r = new Rectangle() { Name = name, Width = 7, Height = 7, Fill = Brushes.Cyan, Stroke = Brushes.Black, StrokeThickness = 1 };
			Canvas.SetLeft(r, p.X - 3.5);
			Canvas.SetTop(r, p.Y - 3.5);
			return r;
		}

		public override bool CanStart()
		{
			return base.CanStart() && !Diagram.IsReadOnly && Model != null && Model.Modifiable && IsLeftButtonDown()
				&& FindToolHandleAt(Diagram.FirstMousePointInModel, ToolCategory) != null;
		}

		public override void DoActivate()
		{
			FrameworkElement h = FindToolHandleAt(Diagram.FirstMousePointInModel, ToolCategory);
			Adornment adornment = h != null ? TreeUtility.FindAncestor<Adornment>(h) : null;
			OriginalLink = adornment != null ? adornment.AdornedPart as Link : null;
			if (OriginalLink == null)
			{
				StopTool();
				return;
			}
			mRelinkingTo = h.Name == "RelinkTo";
			OriginalFromPort = OriginalLink.FromPort;
			OriginalToPort = OriginalLink.ToPort;
			OriginalFromNode = OriginalLink.FromNode;
			OriginalToNode = OriginalLink.ToNode;
			StartTransaction("Relink");
			TemporaryLink = MakeTemporaryLink();
			TemporaryLink.TemporaryFromPort = mRelinkingTo ? OriginalFromPort : OriginalToPort;
			UpdateTemporaryLink(true);
			base.DoActivate();
		}

		public override void DoMouseMove()
		{
			if (!Active)
				return;
			TargetPort = FindTargetPort(mRelinkingTo);
			UpdateTemporaryLink(true);
		}

		public override void DoMouseUp()
		{
			if (Active)
			{
				TargetPort = FindTargetPort(mRelinkingTo);
				Node node = TreeUtility.FindAncestor<Node>(TargetPort);
				if (TargetPort != null && node != null && Model != null)
				{
					if (mRelinkingTo)
						Model.SetLinkToPort(OriginalLink.Data, node.Data, Node.GetPortId(TargetPort));
					else
						Model.SetLinkFromPort(OriginalLink.Data, node.Data, Node.GetPortId(TargetPort));
					TransactionResult = "Relink";
					Link link = OriginalLink;
					link.InvalidateRelationships();
					Diagram.UpdateAdornments(link);
				}
			}
			StopTool();
		}
	}

	public class LinkReshapingTool : DiagramTool
	{
		public const string ToolCategory = "ReshapeLink";

		private Link mLink;
		private int mIndex;
		private List<Point> mOriginalPoints;

		/// <summary>Puts a handle on each inner point of a selected link's route.</summary>
		public override void UpdateAdornments(Part part)
		{
			var link = part as Link;
			if (link == null)
				return;
			Adornment adornment = null;
			if (link.IsSelected && link.CanReshape() && link.Route.PointsCount > 2 && link.VisualElement != null)
			{
				adornment = link.GetAdornment(ToolCategory) ?? link.MakeAdornment(link.VisualElement, null);
				IList<Point> pts = link.Route.Points;
				var canvas = new Canvas();
				for (int i = 1; i < pts.Count - 1; i++)
				{
					Rectangle r = RelinkingTool.handle("Reshape", pts[i]);
					r.Tag = i;
					r.Fill = Brushes.Yellow;
					canvas.Children.Add(r);
				}
				adornment.Content = canvas;
				adornment.Location = new Point(0, 0);
			}
			link.SetAdornment(ToolCategory, adornment);
		}

		public override bool CanStart()
		{
			return base.CanStart() && !Diagram.IsReadOnly && IsLeftButtonDown() && FindToolHandleAt(Diagram.FirstMousePointInModel, ToolCategory) != null;
		}

		public override void DoActivate()
		{
			FrameworkElement h = FindToolHandleAt(Diagram.FirstMousePointInModel, ToolCategory);
			Adornment adornment = h != null ? TreeUtility.FindAncestor<Adornment>(h) : null;
			mLink = adornment != null ? adornment.AdornedPart as Link : null;
			if (mLink == null || !(h.Tag is int))
			{
				StopTool();
				return;
			}
			mIndex = (int)h.Tag;
			mOriginalPoints = mLink.Route.Points.ToList();
			StartTransaction("Reshape");
			base.DoActivate();
		}

		public override void DoDeactivate()
		{
			if (Active)
				StopTransaction();
			mLink = null;
			base.DoDeactivate();
		}

		public override void DoMouseMove()
		{
			if (Active && mIndex < mLink.Route.PointsCount)
				mLink.Route.SetPoint(mIndex, Diagram.LastMousePointInModel);
		}

		public override void DoMouseUp()
		{
			if (Active && mIndex < mLink.Route.PointsCount)
			{
				mLink.Route.SetPoint(mIndex, Diagram.LastMousePointInModel);
				TransactionResult = "ReshapeLink";
				Diagram.UpdateAdornments(mLink);
			}
			StopTool();
		}

		public override void DoCancel()
		{
			if (Active && mOriginalPoints != null)
				mLink.Route.Points = mOriginalPoints;
			base.DoCancel();
		}
	}
}
