/*
 * Stand-in for Northwoods GoXam's Part (Northwoods.GoXam): the visual of one node or link data
 * object, a ContentPresenter whose Content is the PartManager.PartBinding of its data and whose
 * ContentTemplate draws it. A part knows its diagram and layer, can be selected, carries its
 * adornments by category, and reads its options (selectable, resizable, rotatable, ...) from
 * attached properties on the root element of its template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Northwoods.GoXam
{
	public class Part : ContentPresenter
	{
		private readonly Dictionary<string, Adornment> mAdornments = new Dictionary<string, Adornment>();

		#region Dependency properties

		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(Part),
			new FrameworkPropertyMetadata(false, (d, e) => ((Part)d).OnIsSelectedChanged()));

		public static readonly DependencyProperty CategoryProperty = DependencyProperty.Register("Category", typeof(string), typeof(Part),
			new FrameworkPropertyMetadata(string.Empty));

		// Options read from the root element of the part's template (or from the part itself).
		public static readonly DependencyProperty LayerNameProperty = DependencyProperty.RegisterAttached("LayerName", typeof(string), typeof(Part), new FrameworkPropertyMetadata(string.Empty));
		public static readonly DependencyProperty SelectableProperty = DependencyProperty.RegisterAttached("Selectable", typeof(bool), typeof(Part), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty DeletableProperty = DependencyProperty.RegisterAttached("Deletable", typeof(bool), typeof(Part), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty CopyableProperty = DependencyProperty.RegisterAttached("Copyable", typeof(bool), typeof(Part), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty MovableProperty = DependencyProperty.RegisterAttached("Movable", typeof(bool), typeof(Part), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty ResizableProperty = DependencyProperty.RegisterAttached("Resizable", typeof(bool), typeof(Part), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty RotatableProperty = DependencyProperty.RegisterAttached("Rotatable", typeof(bool), typeof(Part), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty ReshapableProperty = DependencyProperty.RegisterAttached("Reshapable", typeof(bool), typeof(Part), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty TextEditableProperty = DependencyProperty.RegisterAttached("TextEditable", typeof(bool), typeof(Part), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty SelectionAdornedProperty = DependencyProperty.RegisterAttached("SelectionAdorned", typeof(bool), typeof(Part), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty SelectionElementNameProperty = DependencyProperty.RegisterAttached("SelectionElementName", typeof(string), typeof(Part), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ResizeElementNameProperty = DependencyProperty.RegisterAttached("ResizeElementName", typeof(string), typeof(Part), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty SelectionAdornmentTemplateProperty = DependencyProperty.RegisterAttached("SelectionAdornmentTemplate", typeof(DataTemplate), typeof(Part), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ResizeAdornmentTemplateProperty = DependencyProperty.RegisterAttached("ResizeAdornmentTemplate", typeof(DataTemplate), typeof(Part), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty RotateAdornmentTemplateProperty = DependencyProperty.RegisterAttached("RotateAdornmentTemplate", typeof(DataTemplate), typeof(Part), new FrameworkPropertyMetadata(null));

		public static string GetLayerName(DependencyObject d) { return (string)d.GetValue(LayerNameProperty); }
		public static void SetLayerName(DependencyObject d, string v) { d.SetValue(LayerNameProperty, v); }
		public static bool GetSelectable(DependencyObject d) { return (bool)d.GetValue(SelectableProperty); }
		public static void SetSelectable(DependencyObject d, bool v) { d.SetValue(SelectableProperty, v); }
		public static bool GetResizable(DependencyObject d) { return (bool)d.GetValue(ResizableProperty); }
		public static void SetResizable(DependencyObject d, bool v) { d.SetValue(ResizableProperty, v); }
		public static bool GetRotatable(DependencyObject d) { return (bool)d.GetValue(RotatableProperty); }
		public static void SetRotatable(DependencyObject d, bool v) { d.SetValue(RotatableProperty, v); }
		public static bool GetReshapable(DependencyObject d) { return (bool)d.GetValue(ReshapableProperty); }
		public static void SetReshapable(DependencyObject d, bool v) { d.SetValue(ReshapableProperty, v); }
		public static bool GetTextEditable(DependencyObject d) { return (bool)d.GetValue(TextEditableProperty); }
		public static void SetTextEditable(DependencyObject d, bool v) { d.SetValue(TextEditableProperty, v); }
		public static bool GetSelectionAdorned(DependencyObject d) { return (bool)d.GetValue(SelectionAdornedProperty); }
		public static void SetSelectionAdorned(DependencyObject d, bool v) { d.SetValue(SelectionAdornedProperty, v); }

		#endregion

		/// <summary>
		/// An option set on the template's root element wins over the part's own value.
		/// </summary>
		protected T GetOption<T>(DependencyProperty dp)
		{
			FrameworkElement root = VisualElement;
			if (root != null && root.ReadLocalValue(dp) != DependencyProperty.UnsetValue)
				return (T)root.GetValue(dp);
			return (T)GetValue(dp);
		}

		/// <summary>The data this part shows: the data of its PartBinding, else its Content.</summary>
		public object Data
		{
			get
			{
				var binding = Content as PartManager.PartBinding;
				return binding != null ? binding.Data : Content;
			}
		}

		/// <summary>The diagram whose part manager made this part.</summary>
		public Diagram Diagram { get; internal set; }

		/// <summary>The layer holding this part.</summary>
		public Layer Layer { get { return VisualTreeHelper.GetParent(this) as Layer; } }

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		public string Category
		{
			get { return (string)GetValue(CategoryProperty); }
			set { SetValue(CategoryProperty, value); }
		}

		public string LayerName
		{
			get { return GetOption<string>(LayerNameProperty); }
			set { SetValue(LayerNameProperty, value); }
		}

		public DataTemplate SelectionAdornmentTemplate
		{
			get { return GetOption<DataTemplate>(SelectionAdornmentTemplateProperty); }
			set { SetValue(SelectionAdornmentTemplateProperty, value); }
		}

		public DataTemplate ResizeAdornmentTemplate
		{
			get { return GetOption<DataTemplate>(ResizeAdornmentTemplateProperty); }
			set { SetValue(ResizeAdornmentTemplateProperty, value); }
		}

		public DataTemplate RotateAdornmentTemplate
		{
			get { return GetOption<DataTemplate>(RotateAdornmentTemplateProperty); }
			set { SetValue(RotateAdornmentTemplateProperty, value); }
		}

		public bool SelectionAdorned { get { return GetOption<bool>(SelectionAdornedProperty); } }

		/// <summary>The root element of the part's template.</summary>
		public FrameworkElement VisualElement
		{
			get
			{
				if (VisualTreeHelper.GetChildrenCount(this) == 0)
					ApplyTemplate();
				return VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as FrameworkElement : null;
			}
		}

		/// <summary>The element named by SelectionElementName, else the template's root element.</summary>
		public FrameworkElement SelectionElement
		{
			get
			{
				string name = GetOption<string>(SelectionElementNameProperty);
				return (string.IsNullOrEmpty(name) ? null : FindNamedDescendant(name)) ?? VisualElement;
			}
		}

		#region Tree search

		/// <summary>The first element below this part with the given name.</summary>
		public FrameworkElement FindNamedDescendant(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			return FindDescendant(e => e.Name == name);
		}

		/// <summary>The first element below this part (breadth first) that matches.</summary>
		public FrameworkElement FindDescendant(Predicate<FrameworkElement> pred)
		{
			var queue = new Queue<DependencyObject>();
			queue.Enqueue(this);
			while (queue.Count > 0)
			{
				DependencyObject d = queue.Dequeue();
				var fe = d as FrameworkElement;
				if (fe != null && fe != this && pred(fe))
					return fe;
				if (d is Visual || d is System.Windows.Media.Media3D.Visual3D)
				{
					int n = VisualTreeHelper.GetChildrenCount(d);
					for (int i = 0; i < n; i++)
						queue.Enqueue(VisualTreeHelper.GetChild(d, i));
				}
			}
			return null;
		}

		/// <summary>The nearest visual (or logical) ancestor of the given type, the element itself included.</summary>
		public static T FindAncestor<T>(DependencyObject elt) where T : class
		{
			return TreeUtility.FindAncestor<T>(elt);
		}

		/// <summary>True when the element and all its ancestors up to its part are visible.</summary>
		public static bool IsVisibleElement(FrameworkElement elt)
		{
			DependencyObject d = elt;
			while (d != null)
			{
				var ui = d as UIElement;
				if (ui != null && ui.Visibility != Visibility.Visible)
					return false;
				if (d is Part)
					return true;
				d = VisualTreeHelper.GetParent(d);
			}
			return elt != null;
		}

		#endregion

		#region Geometry

		/// <summary>The point of a spot of the given element, in model coordinates.</summary>
		public Point GetElementPoint(FrameworkElement elt, Spot spot)
		{
			if (elt == null)
				elt = VisualElement ?? this;
			var r = new Rect(0, 0, elt.ActualWidth, elt.ActualHeight);
			Point p = spot.PointInRect(r);
			return ToModel(elt, p);
		}

		/// <summary>The bounds of the given element, in model coordinates.</summary>
		public Rect GetElementBounds(FrameworkElement elt)
		{
			if (elt == null)
				elt = VisualElement ?? this;
			Point a = ToModel(elt, new Point(0, 0));
			Point b = ToModel(elt, new Point(elt.ActualWidth, elt.ActualHeight));
			return new Rect(a, b);
		}

		/// <summary>Converts a point of an element of this part to model coordinates.</summary>
		internal Point ToModel(UIElement elt, Point p)
		{
			Layer layer = Layer;
			if (layer != null)
			{
				try
				{
					return elt.TranslatePoint(p, layer);
				}
				catch (InvalidOperationException)
				{
				}
			}
			Point pos = Position;
			Point inPart = elt == this ? p : safeTranslate(elt, p, this);
			return new Point(pos.X + inPart.X, pos.Y + inPart.Y);
		}

		private static Point safeTranslate(UIElement elt, Point p, UIElement to)
		{
			try
			{
				return elt.TranslatePoint(p, to);
			}
			catch (InvalidOperationException)
			{
				return p;
			}
		}

		/// <summary>The top-left corner of this part in model coordinates, as its layer arranges it.</summary>
		public virtual Point Position
		{
			get { return new Point(0, 0); }
		}

		/// <summary>The area this part covers, in model coordinates.</summary>
		public virtual Rect Bounds
		{
			get
			{
				Point p = Position;
				return new Rect(p.X, p.Y, ActualWidth, ActualHeight);
			}
		}

		/// <summary>Measures the part again after its content changed size.</summary>
		public void Remeasure()
		{
			InvalidateMeasure();
			var layer = Layer;
			if (layer != null)
				layer.InvalidateMeasure();
		}

		#endregion

		#region Permissions

		private bool diagramAllows
		{
			get { return Diagram == null || !Diagram.IsReadOnly; }
		}

		public virtual bool CanSelect() { return GetOption<bool>(SelectableProperty) && (Layer == null || !Layer.IsTemporary); }
		public virtual bool CanDelete() { return diagramAllows && GetOption<bool>(DeletableProperty); }
		public virtual bool CanCopy() { return GetOption<bool>(CopyableProperty); }
		public virtual bool CanMove() { return diagramAllows && GetOption<bool>(MovableProperty); }
		public virtual bool CanResize() { return diagramAllows && GetOption<bool>(ResizableProperty); }
		public virtual bool CanRotate() { return diagramAllows && GetOption<bool>(RotatableProperty); }
		public virtual bool CanReshape() { return diagramAllows && GetOption<bool>(ReshapableProperty); }
		public virtual bool CanEdit() { return diagramAllows; }

		#endregion

		#region Selection and adornments

		/// <summary>
		/// Keeps the diagram's selection in step and lets every tool update its adornments for
		/// this part.
		/// </summary>
		protected virtual void OnIsSelectedChanged()
		{
			if (Diagram != null)
				Diagram.OnPartSelectionChanged(this);
		}

		public IEnumerable<Adornment> Adornments { get { return mAdornments.Values.ToList(); } }

		public Adornment GetAdornment(string category)
		{
			Adornment a;
			return mAdornments.TryGetValue(category ?? string.Empty, out a) ? a : null;
		}

		/// <summary>
		/// Replaces the adornment of the given category; the old one leaves its layer, the new one
		/// goes to the layer its LayerName names (the "Tool" layer by default).
		/// </summary>
		public void SetAdornment(string category, Adornment adornment)
		{
			category = category ?? string.Empty;
			Adornment old = GetAdornment(category);
			if (old == adornment)
				return;
			if (old != null)
			{
				mAdornments.Remove(category);
				var layer = old.Layer as NodeLayer;
				if (layer != null)
					layer.Remove(old);
			}
			if (adornment != null)
			{
				adornment.Category = category;
				adornment.AdornedPart = this;
				adornment.Diagram = Diagram;
				mAdornments[category] = adornment;
				if (Diagram != null && Diagram.Panel != null && adornment.Layer == null)
				{
					string name = adornment.LayerName;
					NodeLayer layer = Diagram.Panel.FindLayer<NodeLayer>(string.IsNullOrEmpty(name) ? DiagramPanel.ToolLayerName : name)
						?? Diagram.Panel.FindLayer<NodeLayer>(DiagramPanel.ToolLayerName);
					if (layer != null)
						layer.Add(adornment);
				}
			}
		}

		/// <summary>Makes an adornment for an element of this part, drawn by the given template.</summary>
		public virtual Adornment MakeAdornment(FrameworkElement selelt, DataTemplate templ)
		{
			var adornment = new Adornment();
			adornment.AdornedElement = selelt;
			adornment.AdornedPart = this;
			adornment.Diagram = Diagram;
			adornment.Content = new PartManager.PartBinding(adornment, Data);
			adornment.DataContext = adornment.Content;
			adornment.ContentTemplate = templ;
			return adornment;
		}

		/// <summary>Repositions the adornments after the part moved or changed size.</summary>
		internal void UpdateAdornmentPositions()
		{
			foreach (Adornment a in mAdornments.Values)
				a.UpdatePosition();
		}

		#endregion
	}
}
