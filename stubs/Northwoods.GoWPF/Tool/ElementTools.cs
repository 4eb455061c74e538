/*
 * Stand-in for Northwoods GoXam's ResizingTool, RotatingTool and TextEditingTool
 * (Northwoods.GoXam.Tool). The resizing and rotating tools show handle adornments on a selected
 * node that allows it; dragging a "Resize" handle (a SpotPanel.Spot of the adorned element) sets
 * the element's new size and the node's location, dragging the "Rotate" handle sets the angle of
 * the element. The text-editing tool puts a TextBox over a clicked, editable TextBlock of a
 * selected part (or the TextBox of its editor template) and writes the text back through the
 * TextBlock's binding.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Northwoods.GoXam.Tool
{
	/// <summary>
	/// Each of the three tools looks up what it works on in DoActivate and starts its transaction
	/// there, or calls StopTool when it finds no adorned node, element or part; DoDeactivate stops
	/// the transaction only while Active and clears what the tool remembered. The resizing and
	/// rotating tools apply a new size or angle on every mouse move and set TransactionResult on
	/// mouse up, so the change is committed; DoCancel first restores OriginalBounds or
	/// OriginalAngle and then rolls back. The text-editing tool commits only when AcceptText finds
	/// changed text. Escape cancels the edit, while Enter (needing Control when the editor accepts
	/// returns), a lost focus or a mouse-down outside the editor accepts it, and mAccepting keeps
	/// AcceptText from running inside itself.
	/// </summary>
	public class ResizingTool : DiagramTool
	{
		public const string ToolCategory = "Resize";

		private Point mOriginalLocation;

		public FrameworkElement Handle { get; protected set; }
		public FrameworkElement AdornedElement { get; protected set; }
		public Node AdornedNode { get; protected set; }

		/// <summary>The bounds of the adorned element when resizing started, in model coordinates.</summary>
		public Rect OriginalBounds { get; protected set; }

		public override void UpdateAdornments(Part part)
		{
			var node = part as Node;
			if (node == null || node is Adornment)
				return;
			bool show = part.IsSelected && part.CanResize() && Diagram != null && Diagram.SelectedParts.Count == 1;
			string name = (string)(part.VisualElement != null ? part.VisualElement.GetValue(Part.ResizeElementNameProperty) : null);
			FrameworkElement elt = (string.IsNullOrEmpty(name) ? null : part.FindNamedDescendant(name)) ?? part.SelectionElement;
			DataTemplate templ = part.ResizeAdornmentTemplate ?? (Diagram != null ? Diagram.FindDefault<DataTemplate>("DefaultResizeAdornmentTemplate") : null);
			UpdateToolAdornment(part, ToolCategory, show, elt, templ);
		}

		public override bool CanStart()
		{
			return base.CanStart() && !Diagram.IsReadOnly && IsLeftButtonDown() && FindToolHandleAt(Diagram.FirstMousePointInModel, ToolCategory) != null;
		}

		public override void DoActivate()
		{
			Handle = FindToolHandleAt(Diagram.FirstMousePointInModel, ToolCategory);
			Adornment adornment = Handle != null ? TreeUtility.FindAncestor<Adornment>(Handle) : null;
			AdornedElement = FindAdornedElement(Handle);
			AdornedNode = adornment != null ? adornment.AdornedPart as Node : null;
			if (AdornedNode == null || AdornedElement == null)
			{
				StopTool();
				return;
			}
			OriginalBounds = AdornedNode.GetElementBounds(AdornedElement);
			mOriginalLocation = AdornedNode.Location;
			StartTransaction("Resize");
			base.DoActivate();
		}

		public override void DoDeactivate()
		{
			if (Active)
				StopTransaction();
			Handle = null;
			AdornedElement = null;
			AdornedNode = null;
			base.DoDeactivate();
		}

		public override void DoMouseMove()
		{
			if (Active)
				DoResize(ComputeResize(Diagram.LastMousePointInModel, handleSpot, minSize, maxSize, true));
		}

		public override void DoMouseUp()
		{
			if (Active)
			{
				DoResize(ComputeResize(Diagram.LastMousePointInModel, handleSpot, minSize, maxSize, true));
				TransactionResult = "Resize";
			}
			StopTool();
		}

		public override void DoCancel()
		{
			if (Active)
				DoResize(OriginalBounds);
			base.DoCancel();
		}

		private Spot handleSpot { get { return Handle != null ? SpotPanel.GetSpot(Handle) : Spot.BottomRight; } }
		private Size minSize { get { return AdornedNode != null ? Node.GetMinSize(AdornedNode.VisualElement ?? (DependencyObject)AdornedNode) : new Size(1, 1); } }
		private Size maxSize { get { return AdornedNode != null ? Node.GetMaxSize(AdornedNode.VisualElement ?? (DependencyObject)AdornedNode) : new Size(double.PositiveInfinity, double.PositiveInfinity); } }

		/// <summary>
		/// The new bounds when the handle at the spot is dragged to newPoint: the edges the spot
		/// lies on follow the point, within the minimum and maximum size.
		/// </summary>
		protected virtual Rect ComputeResize(Point newPoint, Spot spot, Size min, Size max, bool reshape)
		{
			Rect r = OriginalBounds;
			double left = r.Left, top = r.Top, right = r.Right, bottom = r.Bottom;
			if (spot.X <= 0) left = Math.Min(newPoint.X, right - min.Width);
			else if (spot.X >= 1) right = Math.Max(newPoint.X, left + min.Width);
			if (spot.Y <= 0) top = Math.Min(newPoint.Y, bottom - min.Height);
			else if (spot.Y >= 1) bottom = Math.Max(newPoint.Y, top + min.Height);
			double w = Math.Min(max.Width, right - left), h = Math.Min(max.Height, bottom - top);
			if (spot.X <= 0) left = right - w;
			if (spot.Y <= 0) top = bottom - h;
			if (!reshape && r.Width > 0 && r.Height > 0)
			{
				double ratio = r.Width / r.Height;
				if (w / h > ratio) w = h * ratio; else h = w / ratio;
			}
			return new Rect(left, top, Math.Max(0, w), Math.Max(0, h));
		}

		/// <summary>Gives the adorned element the new size and moves the node by how far the bounds moved.</summary>
		protected virtual void DoResize(Rect r)
		{
			if (AdornedElement == null || AdornedNode == null)
				return;
			AdornedElement.SetCurrentValue(FrameworkElement.WidthProperty, r.Width);
			AdornedElement.SetCurrentValue(FrameworkElement.HeightProperty, r.Height);
			AdornedNode.Location = new Point(mOriginalLocation.X + (r.X - OriginalBounds.X), mOriginalLocation.Y + (r.Y - OriginalBounds.Y));
			AdornedNode.Remeasure();
			if (Diagram != null)
				Diagram.UpdateAdornments(AdornedNode);
		}
	}

	public class RotatingTool : DiagramTool
	{
		public const string ToolCategory = "Rotate";

		public RotatingTool()
		{
			SnapAngleMultiple = 45;
			SnapAngleEpsilon = 2;
		}

		public double SnapAngleMultiple { get; set; }
		public double SnapAngleEpsilon { get; set; }

		public FrameworkElement AdornedElement { get; protected set; }
		public Node AdornedNode { get; protected set; }
		public double OriginalAngle { get; protected set; }

		public override void UpdateAdornments(Part part)
		{
			var node = part as Node;
			if (node == null || node is Adornment)
				return;
			bool show = part.IsSelected && part.CanRotate() && Diagram != null && Diagram.SelectedParts.Count == 1;
			DataTemplate templ = part.RotateAdornmentTemplate ?? (Diagram != null ? Diagram.FindDefault<DataTemplate>("DefaultRotateAdornmentTemplate") : null);
			UpdateToolAdornment(part, ToolCategory, show, part.SelectionElement, templ);
		}

		public override bool CanStart()
		{
			return base.CanStart() && !Diagram.IsReadOnly && IsLeftButtonDown() && FindToolHandleAt(Diagram.FirstMousePointInModel, ToolCategory) != null;
		}

		public override void DoActivate()
		{
			FrameworkElement handle = FindToolHandleAt(Diagram.FirstMousePointInModel, ToolCategory);
			Adornment adornment = handle != null ? TreeUtility.FindAncestor<Adornment>(handle) : null;
			AdornedElement = FindAdornedElement(handle);
			AdornedNode = adornment != null ? adornment.AdornedPart as Node : null;
			if (AdornedNode == null || AdornedElement == null)
			{
				StopTool();
				return;
			}
			OriginalAngle = AdornedNode.GetAngle(AdornedElement);
			StartTransaction("Rotate");
			base.DoActivate();
		}

		public override void DoDeactivate()
		{
			if (Active)
				StopTransaction();
			AdornedElement = null;
			AdornedNode = null;
			base.DoDeactivate();
		}

		public override void DoMouseMove()
		{
			if (Active)
				DoRotate(ComputeRotate(Diagram.LastMousePointInModel));
		}

		public override void DoMouseUp()
		{
			if (Active)
			{
				DoRotate(ComputeRotate(Diagram.LastMousePointInModel));
				TransactionResult = "Rotate";
			}
			StopTool();
		}

		public override void DoCancel()
		{
			if (Active)
				DoRotate(OriginalAngle);
			base.DoCancel();
		}

		/// <summary>The angle from the adorned element's center to the point, snapped near multiples of SnapAngleMultiple.</summary>
		protected virtual double ComputeRotate(Point newPoint)
		{
			Rect r = AdornedNode.GetElementBounds(AdornedElement);
			Point c = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
			double angle = Route.Angle(c, newPoint);
			if (SnapAngleMultiple > 0 && SnapAngleEpsilon > 0)
			{
				double rem = angle % SnapAngleMultiple;
				if (rem < SnapAngleEpsilon)
					angle -= rem;
				else if (SnapAngleMultiple - rem < SnapAngleEpsilon)
					angle += SnapAngleMultiple - rem;
			}
			return angle >= 360 ? angle - 360 : angle;
		}

		protected virtual void DoRotate(double newangle)
		{
			if (AdornedNode == null)
				return;
			AdornedNode.SetAngle(AdornedElement, newangle);
			if (Diagram != null)
				Diagram.UpdateAdornments(AdornedNode);
		}
	}

	public class TextEditingTool : DiagramTool
	{
		public const string ToolCategory = "TextEditing";

		private TextBox mEditor;
		private bool mAccepting;

		public TextBlock TextBlock { get; set; }
		public Part AdornedPart { get; protected set; }
		public Adornment EditorAdornment { get; protected set; }

		/// <summary>Draws the editor when set (its TextBox edits the text); else a plain TextBox does.</summary>
		public DataTemplate EditorTemplate { get; set; }

		/// <summary>What the editor template is drawn for: the adorned part's data unless overridden.</summary>
		protected virtual object MakeEditorContent()
		{
			return EditorAdornment.Content;
		}

		public override bool CanStart()
		{
			// A click that a control of the part took (such as a button) is the control's.
			if (!base.CanStart() || Diagram.IsReadOnly || Diagram.MouseDownHandled || IsBeyondDragSize() || Model == null || !Model.Modifiable)
				return false;
			return findTextBlock(Diagram.LastMousePointInModel) != null;
		}

		private TextBlock findTextBlock(Point p)
		{
			Part part = FindPartAt(p, true);
			if (part == null || !part.IsSelected)
				return null;
			return part.FindDescendant(fe => fe is TextBlock && Part.GetTextEditable(fe) && fe.IsVisible && part.GetElementBounds(fe).Contains(p)) as TextBlock;
		}

		public override void DoActivate()
		{
			if (TextBlock == null && Diagram != null)
				TextBlock = findTextBlock(Diagram.LastMousePointInModel);
			AdornedPart = TextBlock != null ? TreeUtility.FindAncestor<Part>(TextBlock) : null;
			if (AdornedPart == null)
			{
				StopTool();
				return;
			}
			StartTransaction("TextEdit");
			EditorAdornment = AdornedPart.MakeAdornment(TextBlock, EditorTemplate);
			if (EditorTemplate != null)
			{
				EditorAdornment.Content = MakeEditorContent();
				EditorAdornment.DataContext = EditorAdornment.Content;
				EditorAdornment.ApplyTemplate();
				mEditor = EditorAdornment.FindDescendant(fe => fe is TextBox) as TextBox;
			}
			if (mEditor == null)
			{
				mEditor = new TextBox()
				{
					AcceptsReturn = TextBlock.TextWrapping != TextWrapping.NoWrap,
					TextWrapping = TextBlock.TextWrapping,
					MinWidth = 20,
				};
				EditorAdornment.Content = mEditor;
			}
			mEditor.Text = TextBlock.Text;
			mEditor.KeyDown += editor_KeyDown;
			mEditor.LostKeyboardFocus += editor_LostKeyboardFocus;
			EditorAdornment.LocationSpot = Spot.Center;
			EditorAdornment.Location = AdornedPart.GetElementPoint(TextBlock, Spot.Center);
			AdornedPart.SetAdornment(ToolCategory, EditorAdornment);
			base.DoActivate();
			mEditor.Dispatcher.BeginInvoke(new Action(() => { mEditor.Focus(); mEditor.SelectAll(); }), System.Windows.Threading.DispatcherPriority.Input);
		}

		public override void DoDeactivate()
		{
			if (mEditor != null)
			{
				mEditor.KeyDown -= editor_KeyDown;
				mEditor.LostKeyboardFocus -= editor_LostKeyboardFocus;
			}
			if (AdornedPart != null)
				AdornedPart.SetAdornment(ToolCategory, null);
			if (Active)
				StopTransaction();
			mEditor = null;
			EditorAdornment = null;
			AdornedPart = null;
			TextBlock = null;
			base.DoDeactivate();
			if (Diagram != null)
				Diagram.Focus();
		}

		public override void DoMouseDown()
		{
			if (Active && mEditor != null && !mEditor.IsMouseOver)
				AcceptText();
		}

		public override void DoMouseUp()
		{
		}

		private void editor_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				e.Handled = true;
				DoCancel();
			}
			else if (e.Key == Key.Enter && (!mEditor.AcceptsReturn || (Keyboard.Modifiers & ModifierKeys.Control) != 0))
			{
				e.Handled = true;
				AcceptText();
			}
		}

		private void editor_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (Active)
				AcceptText();
		}

		/// <summary>Writes the edited text into the TextBlock's bound source (or its Text) and stops.</summary>
		public virtual void AcceptText()
		{
			if (mAccepting || !Active || mEditor == null || TextBlock == null)
				return;
			try
			{
				mAccepting = true;
				string text = mEditor.Text;
				if (text != TextBlock.Text)
				{
					BindingExpression be = TextBlock.GetBindingExpression(TextBlock.TextProperty);
					PropertyInfo pi = be != null && be.ResolvedSource != null && be.ResolvedSourcePropertyName != null
						? be.ResolvedSource.GetType().GetProperty(be.ResolvedSourcePropertyName) : null;
					if (pi != null && pi.CanWrite && pi.PropertyType == typeof(string))
						pi.SetValue(be.ResolvedSource, text, null);
					else
						TextBlock.SetCurrentValue(TextBlock.TextProperty, text);
					TransactionResult = "TextEdit";
				}
				StopTool();
			}
			finally
			{
				mAccepting = false;
			}
		}
	}
}
