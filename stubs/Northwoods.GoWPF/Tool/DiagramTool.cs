/*
 * Stand-in for Northwoods GoXam's DiagramTool, IDiagramTool and ToolManager
 * (Northwoods.GoXam.Tool). A tool handles the diagram's mouse and keyboard input while it is the
 * diagram's CurrentTool: becoming current calls DoStart and DoActivate, stopping calls
 * DoDeactivate and DoStop. A tool's changes are made in a model transaction it starts in
 * DoActivate and stops in DoDeactivate, committed under TransactionResult or rolled back when
 * that is null. The ToolManager, the default tool, starts the first tool of the diagram's
 * mouse-down, mouse-move or mouse-up list that can start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Northwoods.GoXam.Model;

namespace Northwoods.GoXam.Tool
{
	public interface IDiagramTool
	{
		Diagram Diagram { get; set; }
		bool Active { get; set; }
		bool CanStart();
		void DoStart();
		void DoStop();
		void DoActivate();
		void DoDeactivate();
		void DoCancel();
		void DoMouseDown();
		void DoMouseMove();
		void DoMouseUp();
		void DoKeyDown(KeyEventArgs e);
		void DoKeyUp(KeyEventArgs e);
		void UpdateAdornments(Part part);
	}

	public class DiagramTool : FrameworkElement, IDiagramTool
	{
		public DiagramTool()
		{
			MouseEnabled = true;
		}

		public Diagram Diagram { get; set; }

		public bool Active { get; set; }

		/// <summary>False keeps the tool from starting on mouse input.</summary>
		public bool MouseEnabled { get; set; }

		/// <summary>The name the tool's transaction is committed under; null rolls it back.</summary>
		public string TransactionResult { get; set; }

		protected IDiagramModel Model { get { return Diagram != null ? Diagram.Model : null; } }

		#region Life cycle

		public virtual bool CanStart()
		{
			return Diagram != null && MouseEnabled;
		}

		public virtual void DoStart()
		{
		}

		public virtual void DoStop()
		{
		}

		public virtual void DoActivate()
		{
			Active = true;
		}

		public virtual void DoDeactivate()
		{
			Active = false;
		}

		/// <summary>Gives up: the transaction is rolled back and the tool stops.</summary>
		public virtual void DoCancel()
		{
			TransactionResult = null;
			StopTool();
		}

		/// <summary>Makes the default tool current again (deactivating and stopping this one).</summary>
		public void StopTool()
		{
			if (Diagram != null && Diagram.CurrentTool == this)
				Diagram.CurrentTool = null;
			else if (Active)
				DoDeactivate();
		}

		#endregion

		#region Input

		public virtual void DoMouseDown()
		{
		}

		public virtual void DoMouseMove()
		{
		}

		public virtual void DoMouseUp()
		{
			if (Active)
				StopTool();
		}

		public virtual void DoKeyDown(KeyEventArgs e)
		{
			if (e != null && e.Key == Key.Escape)
				DoCancel();
		}

		public virtual void DoKeyUp(KeyEventArgs e)
		{
		}

		public virtual void UpdateAdornments(Part part)
		{
		}

		#endregion

		#region Transactions

		protected virtual bool StartTransaction(string tname)
		{
			TransactionResult = null;
			return Model != null && Model.StartTransaction(tname);
		}

		protected virtual bool StopTransaction()
		{
			if (Model == null)
				return false;
			if (TransactionResult == null)
				return Model.RollbackTransaction();
			return Model.CommitTransaction(TransactionResult);
		}

		#endregion

		#region Helpers

		protected bool IsLeftButtonDown()
		{
			return Diagram != null && Diagram.LeftButtonDown;
		}

		/// <summary>True once the mouse moved farther than the system drag distance from where it went down.</summary>
		protected bool IsBeyondDragSize()
		{
			if (Diagram == null)
				return false;
			Point a = Diagram.FirstMousePointInModel, b = Diagram.LastMousePointInModel;
			double scale = Diagram.Panel != null && Diagram.Panel.Scale > 0 ? Diagram.Panel.Scale : 1;
			return Math.Abs(a.X - b.X) * scale > SystemParameters.MinimumHorizontalDragDistance
				|| Math.Abs(a.Y - b.Y) * scale > SystemParameters.MinimumVerticalDragDistance;
		}

		protected static bool IsControlKeyDown() { return (Keyboard.Modifiers & ModifierKeys.Control) != 0; }
		protected static bool IsShiftKeyDown() { return (Keyboard.Modifiers & ModifierKeys.Shift) != 0; }

		protected bool IsDoubleClick()
		{
			return Diagram != null && Diagram.ClickCount >= 2;
		}

		/// <summary>The top-most node or link at the model point (selectable ones only, when asked).</summary>
		protected virtual Part FindPartAt(Point p, bool selectable)
		{
			if (Diagram == null || Diagram.Panel == null)
				return null;
			return Diagram.Panel.FindPartAt<Part>(p, part => !selectable || part.CanSelect(), SearchLayers.Parts);
		}

		/// <summary>
		/// The tool handle under the model point among the adornments of the given category: the
		/// smallest element without children of its own that is placed as a handle (by a
		/// SpotPanel.Spot, on a Canvas, or named).
		/// </summary>
		protected FrameworkElement FindToolHandleAt(Point p, string category)
		{
			if (Diagram == null || Diagram.Panel == null)
				return null;
			FrameworkElement best = null;
			double bestArea = double.MaxValue;
			foreach (NodeLayer layer in Diagram.Panel.Layers.OfType<NodeLayer>().Where(l => l.IsTemporary))
			{
				foreach (Adornment adornment in layer.Nodes.OfType<Adornment>().Where(a => a.Category == category && a.Visibility == Visibility.Visible))
				{
					foreach (FrameworkElement fe in TreeUtility.FindDescendants<FrameworkElement>(adornment))
					{
						if (fe.Visibility != Visibility.Visible || !fe.IsHitTestVisible || System.Windows.Media.VisualTreeHelper.GetChildrenCount(fe) > 0)
							continue;
						bool isHandle = fe.ReadLocalValue(SpotPanel.SpotProperty) != DependencyProperty.UnsetValue
							|| System.Windows.Media.VisualTreeHelper.GetParent(fe) is System.Windows.Controls.Canvas
							|| !string.IsNullOrEmpty(fe.Name);
						if (!isHandle)
							continue;
						Rect r = adornment.GetElementBounds(fe);
						r.Inflate(2, 2);
						if (r.Contains(p) && r.Width * r.Height < bestArea)
						{
							best = fe;
							bestArea = r.Width * r.Height;
						}
					}
				}
			}
			return best;
		}

		/// <summary>The element adorned by the adornment holding the given handle.</summary>
		protected FrameworkElement FindAdornedElement(FrameworkElement handle)
		{
			Adornment adornment = TreeUtility.FindAncestor<Adornment>(handle);
			return adornment != null ? adornment.AdornedElement : null;
		}

		/// <summary>Makes or removes the adornment of a category for a part, drawn by a template.</summary>
		protected Adornment UpdateToolAdornment(Part part, string category, bool show, FrameworkElement element, DataTemplate template)
		{
			Adornment adornment = null;
			if (show && element != null && template != null && Part.IsVisibleElement(element))
			{
				adornment = part.GetAdornment(category);
				if (adornment == null)
				{
					adornment = part.MakeAdornment(element, template);
					adornment.Category = category;
				}
			}
			part.SetAdornment(category, adornment);
			if (adornment != null)
				adornment.UpdatePosition();
			return adornment;
		}

		#endregion
	}

	/// <summary>The diagram's default tool: it starts the other tools.</summary>
	public class ToolManager : DiagramTool
	{
		private bool tryStart(IEnumerable<IDiagramTool> tools, Action<IDiagramTool> then)
		{
			foreach (IDiagramTool tool in tools.ToList())
			{
				if (tool == null || tool == this)
					continue;
				if (tool.Diagram == null)
					tool.Diagram = Diagram;
				if (tool.CanStart())
				{
					Diagram.CurrentTool = tool;
					then(tool);
					return true;
				}
			}
			return false;
		}

		public override void DoMouseDown()
		{
			if (Diagram != null)
				tryStart(Diagram.MouseDownTools, t => t.DoMouseDown());
		}

		public override void DoMouseMove()
		{
			if (Diagram != null && IsLeftButtonDown())
				tryStart(Diagram.MouseMoveTools, t => t.DoMouseMove());
		}

		public override void DoMouseUp()
		{
			if (Diagram != null)
				tryStart(Diagram.MouseUpTools, t => t.DoMouseUp());
		}
	}
}
