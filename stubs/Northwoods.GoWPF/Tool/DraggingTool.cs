/*
 * Stand-in for Northwoods GoXam's DraggingTool (Northwoods.GoXam.Tool): moves the selected nodes
 * (and the members of selected groups) with the mouse, snapping each to the grid through SnapTo;
 * with Control held at the drop it moves copies instead. Dropping onto a group makes the dropped
 * nodes its members (DropOnto). Data of the model's DataFormat dragged in from outside the diagram
 * is copied into the model on DragEnter, moved with the mouse and kept on Drop (or removed again
 * on DragLeave).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Northwoods.GoXam.Model;

namespace Northwoods.GoXam.Tool
{
	public class DraggingTool : DiagramTool
	{
		/// <summary>What the tool remembers of a dragged part: where it was.</summary>
		public class Info
		{
			public Point Point { get; set; }
		}

		public DraggingTool()
		{
			DropOntoEnabled = false;
			DraggableLinks = false;
		}

		public bool DropOntoEnabled { get; set; }
		public bool DraggableLinks { get; set; }

		/// <summary>The parts being moved, with their original locations.</summary>
		public Dictionary<Part, Info> DraggedParts { get; protected set; }

		/// <summary>The copies being moved (Control-drag or external drag), with their start locations.</summary>
		public Dictionary<Part, Info> CopiedParts { get; protected set; }

		private Point mExternalOffset;
		private bool mExternal;

		public override bool CanStart()
		{
			if (!base.CanStart() || Diagram.IsReadOnly || !IsLeftButtonDown() || !IsBeyondDragSize())
				return false;
			Part part = FindPartAt(Diagram.FirstMousePointInModel, true);
			return part != null && part.CanMove() && (!(part is Link) || DraggableLinks);
		}

		public override void DoActivate()
		{
			Part part = FindPartAt(Diagram.FirstMousePointInModel, true);
			if (part != null && !part.IsSelected)
			{
				if (IsControlKeyDown() || IsShiftKeyDown())
					part.IsSelected = true;
				else
					Diagram.SelectedPart = part;
			}
			DraggedParts = ComputeEffectiveCollection(Diagram.SelectedParts.Where(p => p.CanMove()));
			CopiedParts = null;
			StartTransaction("Drag");
			base.DoActivate();
		}

		public override void DoDeactivate()
		{
			StopTransaction();
			DraggedParts = null;
			CopiedParts = null;
			base.DoDeactivate();
		}

		public override void DoMouseMove()
		{
			if (!Active || DraggedParts == null)
				return;
			MoveParts(DraggedParts, Diagram.LastMousePointInModel - Diagram.FirstMousePointInModel);
		}

		public override void DoMouseUp()
		{
			if (Active && DraggedParts != null)
			{
				Vector offset = Diagram.LastMousePointInModel - Diagram.FirstMousePointInModel;
				if (IsControlKeyDown() && Model != null)
				{
					// The originals go back and copies of them are moved instead.
					MoveParts(DraggedParts, new Vector(0, 0));
					ICopyDictionary dict = Diagram.PartManager.CopyParts(DraggedParts.Keys.ToList(), Model);
					CopiedParts = partsFor(dict);
					MoveParts(CopiedParts, offset);
					TransactionResult = "CopySelection";
				}
				else
				{
					MoveParts(DraggedParts, offset);
					TransactionResult = "MoveSelection";
				}
				if (DropOntoEnabled)
					DropOnto(Diagram.LastMousePointInModel);
				if (CopiedParts != null)
				{
					Diagram.ClearSelection();
					foreach (Part p in CopiedParts.Keys)
						p.IsSelected = true;
				}
			}
			StopTool();
		}

		public override void DoCancel()
		{
			if (DraggedParts != null)
				MoveParts(DraggedParts, new Vector(0, 0));
			base.DoCancel();
		}

		/// <summary>The parts to move: the given nodes, the members of given groups, and links when DraggableLinks is set.</summary>
		public virtual Dictionary<Part, Info> ComputeEffectiveCollection(IEnumerable<Part> parts)
		{
			var result = new Dictionary<Part, Info>();
			var queue = new Queue<Part>(parts);
			while (queue.Count > 0)
			{
				Part p = queue.Dequeue();
				if (p == null || p is Adornment || result.ContainsKey(p))
					continue;
				var node = p as Node;
				if (node != null)
				{
					result[node] = new Info() { Point = node.Location };
					var group = node as Group;
					if (group != null)
						foreach (Node m in group.MemberNodes)
							queue.Enqueue(m);
				}
				else if (p is Link && DraggableLinks)
				{
					result[p] = new Info() { Point = new Point(0, 0) };
				}
			}
			return result;
		}

		private Dictionary<Part, Info> partsFor(ICopyDictionary dict)
		{
			var result = new Dictionary<Part, Info>();
			foreach (object n in dict.Copies.Nodes)
			{
				Node node = Diagram.PartManager.FindNodeForData(n, Model);
				if (node != null)
					result[node] = new Info() { Point = node.Location };
			}
			foreach (object l in dict.Copies.Links)
			{
				Link link = Diagram.PartManager.FindLinkForData(l, Model);
				if (link != null)
					result[link] = new Info() { Point = new Point(0, 0) };
			}
			return result;
		}

		/// <summary>Moves each node of the collection to its start location plus the offset, snapped.</summary>
		public virtual void MoveParts(Dictionary<Part, Info> parts, Vector offset)
		{
			if (parts == null)
				return;
			foreach (KeyValuePair<Part, Info> kvp in parts.ToList())
			{
				var node = kvp.Key as Node;
				if (node == null || double.IsNaN(kvp.Value.Point.X))
					continue;
				Point pt = kvp.Value.Point + offset;
				node.Location = SnapTo(node, pt, null, parts);
			}
		}

		/// <summary>
		/// The location a moving node gets for the given point: the nearest grid point when the
		/// diagram snaps to its grid, else the point itself.
		/// </summary>
		protected virtual Point SnapTo(Node moving, Point pt, Node snapper, Dictionary<Part, Info> draggedparts)
		{
			if (Diagram == null || !Diagram.GridSnapEnabled)
				return pt;
			Size cell = Diagram.GridSnapCellSize;
			Point origin = Diagram.GridSnapOrigin;
			if (cell.Width <= 0 || cell.Height <= 0)
				return pt;
			return new Point(origin.X + Math.Round((pt.X - origin.X) / cell.Width) * cell.Width,
				origin.Y + Math.Round((pt.Y - origin.Y) / cell.Height) * cell.Height);
		}

		/// <summary>
		/// Makes the moved nodes members of the group under the point, or of no group when
		/// there is none; nodes whose group moves with them keep it.
		/// </summary>
		protected virtual void DropOnto(Point pt)
		{
			var model = Model as ISubGraphModel;
			Dictionary<Part, Info> moved = CopiedParts ?? DraggedParts;
			if (model == null || moved == null || Diagram.Panel == null)
				return;
			Group target = Diagram.Panel.FindPartAt<Group>(pt, g => !moved.ContainsKey(g), SearchLayers.Nodes);
			object targetData = target != null ? target.Data : null;
			foreach (Node node in moved.Keys.OfType<Node>().ToList())
			{
				object groupdata = model.GetGroupForNode(node.Data);
				if (groupdata != null && moved.Keys.Any(p => p.Data == groupdata))
					continue;
				if (!Equals(groupdata, targetData))
					model.SetGroupNode(node.Data, targetData);
			}
		}

		#region External drag and drop

		/// <summary>True when the drag carries data in the model's format and the diagram may be changed.</summary>
		protected virtual bool MayCopyExternal(DragEventArgs e)
		{
			return e != null && Diagram != null && !Diagram.IsReadOnly && Model != null && Model.Modifiable
				&& e.Data != null && e.Data.GetDataPresent(Model.DataFormat);
		}

		public virtual void DoDragEnter(DragEventArgs e)
		{
			if (!MayCopyExternal(e) || CopiedParts != null)
				return;
			var data = e.Data.GetData(Model.DataFormat) as IDataCollection;
			if (data == null)
				return;
			mExternal = true;
			StartTransaction("ExternalCopy");
			ICopyDictionary dict = Model.AddCollectionCopy(data, null);
			CopiedParts = partsFor(dict);
			Node first = CopiedParts.Keys.OfType<Node>().FirstOrDefault();
			mExternalOffset = first != null && !double.IsNaN(first.Location.X) ? new Point(first.Location.X, first.Location.Y) : new Point(0, 0);
			moveExternal();
			e.Effects = DragDropEffects.Copy;
			e.Handled = true;
		}

		public virtual void DoDragOver(DragEventArgs e)
		{
			if (!mExternal || CopiedParts == null)
				return;
			moveExternal();
			e.Effects = DragDropEffects.Copy;
			e.Handled = true;
		}

		public virtual void DoDragLeave(DragEventArgs e)
		{
			if (!mExternal)
				return;
			mExternal = false;
			CopiedParts = null;
			TransactionResult = null;
			StopTransaction();
		}

		public virtual void DoDrop(DragEventArgs e)
		{
			if (!mExternal || CopiedParts == null)
				return;
			moveExternal();
			if (DropOntoEnabled)
				DropOnto(Diagram.LastMousePointInModel);
			Diagram.ClearSelection();
			foreach (Part p in CopiedParts.Keys)
				p.IsSelected = true;
			TransactionResult = "ExternalCopy";
			StopTransaction();
			mExternal = false;
			CopiedParts = null;
			Diagram.RaiseExternalObjectsDropped(new DiagramEventArgs());
			e.Handled = true;
		}

		/// <summary>The first copied node follows the mouse; the others keep their distance to it.</summary>
		private void moveExternal()
		{
			MoveParts(CopiedParts, Diagram.LastMousePointInModel - mExternalOffset);
		}

		#endregion
	}
}
