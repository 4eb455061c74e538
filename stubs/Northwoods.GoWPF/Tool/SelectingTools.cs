/*
 * Stand-in for Northwoods GoXam's selecting and creating tools (Northwoods.GoXam.Tool):
 * ClickSelectingTool selects the part clicked (Control toggles, Shift adds, the background clears
 * the selection); DragSelectingTool draws a box while the mouse is dragged over the background and
 * selects the parts inside it; ClickCreatingTool adds a copy of PrototypeData where the background
 * is (double-)clicked.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Northwoods.GoXam.Model;

namespace Northwoods.GoXam.Tool
{
	public class ClickSelectingTool : DiagramTool
	{
		public override bool CanStart()
		{
			return base.CanStart() && !IsBeyondDragSize();
		}

		public override void DoMouseUp()
		{
			if (Active && Diagram != null)
			{
				Part part = FindPartAt(Diagram.LastMousePointInModel, true);
				if (IsControlKeyDown())
				{
					if (part != null)
						part.IsSelected = !part.IsSelected;
				}
				else if (IsShiftKeyDown())
				{
					if (part != null)
						part.IsSelected = true;
				}
				else if (part == null)
				{
					Diagram.ClearSelection();
				}
				else if (!part.IsSelected || Diagram.SelectedParts.Count > 1)
				{
					Diagram.SelectedPart = part;
				}
			}
			StopTool();
		}
	}

	public class DragSelectingTool : DiagramTool
	{
		private Adornment mBox;

		/// <summary>Draws the selection box; a dashed rectangle when not given.</summary>
		public DataTemplate BoxTemplate { get; set; }

		/// <summary>When set, parts partly inside the box are selected too.</summary>
		public bool Include { get; set; }

		public override bool CanStart()
		{
			return base.CanStart() && IsLeftButtonDown() && IsBeyondDragSize() && FindPartAt(Diagram.FirstMousePointInModel, true) == null;
		}

		public override void DoActivate()
		{
			base.DoActivate();
			mBox = new Adornment();
			if (BoxTemplate != null)
				mBox.ContentTemplate = BoxTemplate;
			else
				mBox.Content = new Border() { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };
			NodeLayer layer = Diagram.Panel != null ? Diagram.Panel.FindLayer<NodeLayer>(DiagramPanel.ToolLayerName) : null;
			if (layer != null)
				layer.Add(mBox);
			updateBox();
		}

		public override void DoDeactivate()
		{
			if (mBox != null)
			{
				var layer = mBox.Layer as NodeLayer;
				if (layer != null)
					layer.Remove(mBox);
				mBox = null;
			}
			base.DoDeactivate();
		}

		public override void DoMouseMove()
		{
			if (Active)
				updateBox();
		}

		public override void DoMouseUp()
		{
			if (Active)
				SelectInRect(ComputeBoxBounds());
			StopTool();
		}

		protected Rect ComputeBoxBounds()
		{
			return new Rect(Diagram.FirstMousePointInModel, Diagram.LastMousePointInModel);
		}

		private void updateBox()
		{
			if (mBox == null)
				return;
			Rect r = ComputeBoxBounds();
			mBox.Location = r.TopLeft;
			mBox.Width = r.Width;
			mBox.Height = r.Height;
		}

		/// <summary>Selects the selectable parts in the rectangle (added to the selection with Control or Shift).</summary>
		public virtual void SelectInRect(Rect r)
		{
			if (Diagram == null || Diagram.Panel == null)
				return;
			if (!IsControlKeyDown() && !IsShiftKeyDown())
				Diagram.ClearSelection();
			foreach (Part part in Diagram.Panel.FindPartsIn<Part>(r, Include, p => p.CanSelect(), SearchLayers.Parts))
				part.IsSelected = true;
		}
	}

	public class ClickCreatingTool : DiagramTool
	{
		public ClickCreatingTool()
		{
			DoubleClick = true;
		}

		/// <summary>The node data copied for each new node; nothing is created while it is null.</summary>
		public object PrototypeData { get; set; }

		public bool DoubleClick { get; set; }

		public override bool CanStart()
		{
			return base.CanStart() && PrototypeData != null && !Diagram.IsReadOnly && Model != null && Model.Modifiable
				&& (!DoubleClick || IsDoubleClick()) && !IsBeyondDragSize() && FindPartAt(Diagram.LastMousePointInModel, false) == null;
		}

		public override void DoMouseUp()
		{
			if (Active)
				InsertNode(Diagram.LastMousePointInModel);
			StopTool();
		}

		/// <summary>Adds a copy of PrototypeData with its node at the given model point.</summary>
		public virtual Node InsertNode(Point loc)
		{
			StartTransaction("Create Node");
			Node node = null;
			try
			{
				var coll = new DataCollection();
				coll.AddNode(PrototypeData);
				ICopyDictionary dict = Model.AddCollectionCopy(coll, null);
				object copy = dict.FindCopiedNode(PrototypeData);
				node = Diagram.PartManager.FindNodeForData(copy, Model);
				if (node != null)
				{
					node.Location = loc;
					Diagram.SelectedPart = node;
				}
				TransactionResult = "Create Node";
			}
			finally
			{
				StopTransaction();
			}
			return node;
		}
	}
}
