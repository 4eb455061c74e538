/*
 * Stand-in for Northwoods GoXam's Diagram control (Northwoods.GoXam): a Control showing the parts
 * the part manager makes for its model, in the layers of a DiagramPanel inside a scroll viewer.
 * It keeps the selection (raising SelectionChanged), the node, group and link templates, the grid
 * settings, and the tools: mouse and drag events go to the current tool, or to the first tool of
 * the mouse-down, mouse-move or mouse-up list that can start. Its command bindings hand Delete,
 * SelectAll, Cut, Copy, Paste, Undo and Redo to the command handler. There is no layout engine: once
 * the parts of a model are made, LayoutCompleted is raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Northwoods.GoXam.Layout;
using Northwoods.GoXam.Model;
using Northwoods.GoXam.Tool;

namespace Northwoods.GoXam
{
	/// <summary>Data templates by category; Default is used for categories not in it.</summary>
	public class DataTemplateDictionary : ResourceDictionary
	{
		public DataTemplate Default { get; set; }

		public DataTemplate FindTemplate(string category)
		{
			if (!string.IsNullOrEmpty(category) && Contains(category))
				return this[category] as DataTemplate ?? Default;
			return Default;
		}
	}

	public class DiagramEventArgs : RoutedEventArgs
	{
		public DiagramEventArgs()
		{
		}
	}

	public class Diagram : Control
	{
		#region Dependency properties and events

		public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(Diagram));

		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(Diagram), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty AllowLinkProperty = DependencyProperty.Register("AllowLink", typeof(bool), typeof(Diagram), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty GridPatternProperty = DependencyProperty.Register("GridPattern", typeof(GridPattern), typeof(Diagram),
			new FrameworkPropertyMetadata(null, (d, e) => ((Diagram)d).placeGridPattern((GridPattern)e.OldValue)));
		public static readonly DependencyProperty GridVisibleProperty = DependencyProperty.Register("GridVisible", typeof(bool), typeof(Diagram),
			new FrameworkPropertyMetadata(false, (d, e) => ((Diagram)d).placeGridPattern(null)));
		public static readonly DependencyProperty GridSnapEnabledProperty = DependencyProperty.Register("GridSnapEnabled", typeof(bool), typeof(Diagram), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty GridSnapCellSizeProperty = DependencyProperty.Register("GridSnapCellSize", typeof(Size), typeof(Diagram), new FrameworkPropertyMetadata(new Size(10, 10)));
		public static readonly DependencyProperty GridSnapOriginProperty = DependencyProperty.Register("GridSnapOrigin", typeof(Point), typeof(Diagram), new FrameworkPropertyMetadata(new Point(0, 0)));
		public static readonly DependencyProperty NodeTemplateProperty = DependencyProperty.Register("NodeTemplate", typeof(DataTemplate), typeof(Diagram), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty GroupTemplateProperty = DependencyProperty.Register("GroupTemplate", typeof(DataTemplate), typeof(Diagram), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty LinkTemplateProperty = DependencyProperty.Register("LinkTemplate", typeof(DataTemplate), typeof(Diagram), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty NodeTemplateDictionaryProperty = DependencyProperty.Register("NodeTemplateDictionary", typeof(DataTemplateDictionary), typeof(Diagram), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty GroupTemplateDictionaryProperty = DependencyProperty.Register("GroupTemplateDictionary", typeof(DataTemplateDictionary), typeof(Diagram), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty LinkTemplateDictionaryProperty = DependencyProperty.Register("LinkTemplateDictionary", typeof(DataTemplateDictionary), typeof(Diagram), new FrameworkPropertyMetadata(null));

		public event SelectionChangedEventHandler SelectionChanged
		{
			add { AddHandler(SelectionChangedEvent, value); }
			remove { RemoveHandler(SelectionChangedEvent, value); }
		}

		public event EventHandler<DiagramEventArgs> LayoutCompleted;
		public event EventHandler<DiagramEventArgs> ClipboardPasted;
		public event EventHandler<DiagramEventArgs> ExternalObjectsDropped;

		#endregion

		private IDiagramModel mModel;
		private PartManager mPartManager;
		private DiagramPanel mPanel;
		private CommandHandler mCommandHandler;
		private readonly ObservableCollection<Part> mSelectedParts = new ObservableCollection<Part>();
		private readonly ObservableCollection<IDiagramTool> mMouseDownTools = new ObservableCollection<IDiagramTool>();
		private readonly ObservableCollection<IDiagramTool> mMouseMoveTools = new ObservableCollection<IDiagramTool>();
		private readonly ObservableCollection<IDiagramTool> mMouseUpTools = new ObservableCollection<IDiagramTool>();
		private IDiagramTool mCurrentTool;
		private readonly ToolManager mDefaultTool;
		private bool mRaisingSelection;
		private bool mLayoutPending;

		/// <summary>The licence key of the diagram library (kept, not checked, by this stand-in).</summary>
		public static string LicenseKey { get; set; }

		public Diagram()
		{
			Focusable = true;
			AllowDrop = true;
			Template = makeDefaultTemplate();
			mDefaultTool = new ToolManager() { Diagram = this };
			mCurrentTool = mDefaultTool;
			mCommandHandler = new CommandHandler(this);

			mMouseDownTools.Add(RelinkingTool = new RelinkingTool());
			mMouseDownTools.Add(LinkReshapingTool = new LinkReshapingTool());
			mMouseDownTools.Add(ResizingTool = new ResizingTool());
			mMouseDownTools.Add(RotatingTool = new RotatingTool());
			mMouseMoveTools.Add(LinkingTool = new LinkingTool());
			mMouseMoveTools.Add(DraggingTool = new DraggingTool());
			mMouseMoveTools.Add(DragSelectingTool = new DragSelectingTool());
			mMouseUpTools.Add(TextEditingTool = new TextEditingTool());
			mMouseUpTools.Add(ClickCreatingTool = new ClickCreatingTool());
			mMouseUpTools.Add(ClickSelectingTool = new ClickSelectingTool());

			PartManager = new PartManager();
			// The diagram's own edit commands (keys, context menus), carried out by its command handler.
			addCommand(ApplicationCommands.Delete, () => CommandHandler.CanDelete(), () => CommandHandler.Delete());
			addCommand(ApplicationCommands.SelectAll, () => CommandHandler.CanSelectAll(), () => CommandHandler.SelectAll());
			addCommand(ApplicationCommands.Cut, () => CommandHandler.CanCut(), () => CommandHandler.Cut());
			addCommand(ApplicationCommands.Copy, () => CommandHandler.CanCopy(), () => CommandHandler.Copy());
			addCommand(ApplicationCommands.Paste, () => CommandHandler.CanPaste(), () => CommandHandler.Paste());
			addCommand(ApplicationCommands.Undo, () => CommandHandler.CanUndo(), () => CommandHandler.Undo());
			addCommand(ApplicationCommands.Redo, () => CommandHandler.CanRedo(), () => CommandHandler.Redo());
			mSelectedParts.CollectionChanged += selectedParts_CollectionChanged;
			// Parts' own controls may handle mouse events; the tools still see them.
			AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(onLeftButtonDown), true);
			AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(onLeftButtonUp), true);
			AddHandler(MouseMoveEvent, new MouseEventHandler(onMouseMove), true);
		}

		private void addCommand(RoutedCommand command, Func<bool> canExecute, Action execute)
		{
			CommandBindings.Add(new CommandBinding(command,
				(sender, e) => { execute(); e.Handled = true; },
				(sender, e) => { e.CanExecute = canExecute(); e.Handled = true; }));
		}

		private static ControlTemplate makeDefaultTemplate()
		{
			var template = new ControlTemplate(typeof(Diagram));
			var border = new FrameworkElementFactory(typeof(Border));
			border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
			border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
			border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
			var scroller = new FrameworkElementFactory(typeof(ScrollViewer));
			scroller.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
			scroller.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
			scroller.SetValue(ScrollViewer.CanContentScrollProperty, false);
			var panel = new FrameworkElementFactory(typeof(DiagramPanel));
			panel.Name = "Panel";
			panel.SetValue(MarginProperty, new TemplateBindingExtension(PaddingProperty));
			panel.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
			panel.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);
			scroller.AppendChild(panel);
			border.AppendChild(scroller);
			template.VisualTree = border;
			return template;
		}

		#region Template and panel

		/// <summary>The DiagramPanel of the control's template (the template is applied on first use).</summary>
		public DiagramPanel Panel
		{
			get
			{
				if (mPanel == null)
					ApplyTemplate();
				return mPanel;
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			DiagramPanel panel = GetTemplateChild("Panel") as DiagramPanel;
			if (panel == null)
				panel = findPanel(VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) : null);
			if (panel == mPanel)
				return;
			mPanel = panel;
			if (mPanel != null)
			{
				mPanel.Diagram = this;
				mPanel.EnsureLayers();
				placeGridPattern(null);
				if (mPartManager != null)
					mPartManager.RebuildParts();
			}
		}

		/// <summary>The first DiagramPanel below the element, in the visual or the logical tree.</summary>
		private static DiagramPanel findPanel(DependencyObject d)
		{
			if (d == null)
				return null;
			var panel = d as DiagramPanel;
			if (panel != null)
				return panel;
			var children = new List<DependencyObject>();
			if (d is Visual)
				for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
					children.Add(VisualTreeHelper.GetChild(d, i));
			foreach (object o in LogicalTreeHelper.GetChildren(d))
				if (o is DependencyObject && !children.Contains((DependencyObject)o))
					children.Add((DependencyObject)o);
			foreach (DependencyObject child in children)
			{
				panel = findPanel(child);
				if (panel != null)
					return panel;
			}
			return null;
		}

		private void placeGridPattern(GridPattern old)
		{
			if (mPanel == null)
				return;
			if (old != null)
				mPanel.Children.Remove(old);
			GridPattern grid = GridPattern;
			if (grid != null)
			{
				grid.Visibility = GridVisible ? Visibility.Visible : Visibility.Collapsed;
				if (!mPanel.Children.Contains(grid))
				{
					var oldParent = VisualTreeHelper.GetParent(grid) as System.Windows.Controls.Panel;
					if (oldParent != null)
						oldParent.Children.Remove(grid);
					mPanel.Children.Insert(0, grid);
				}
			}
		}

		/// <summary>A resource of this control (or of the application), or null.</summary>
		public T FindDefault<T>(string key) where T : class
		{
			return (TryFindResource(key) ?? DefaultTemplates.Find(key)) as T;
		}

		#endregion

		#region Model and parts

		public IDiagramModel Model
		{
			get { return mModel; }
			set
			{
				if (mModel == value)
					return;
				IDiagramModel old = mModel;
				mModel = value;
				ClearSelection();
				if (mPartManager != null)
					mPartManager.OnModelChanged(old, value);
			}
		}

		public PartManager PartManager
		{
			get { return mPartManager; }
			set
			{
				if (mPartManager == value)
					return;
				if (mPartManager != null)
				{
					mPartManager.OnModelChanged(mModel, null);
					mPartManager.Diagram = null;
				}
				mPartManager = value;
				if (mPartManager != null)
				{
					mPartManager.Diagram = this;
					mPartManager.OnModelChanged(null, mModel);
				}
			}
		}

		/// <summary>The diagram's layout; there is no layout engine, so this is only kept.</summary>
		public IDiagramLayout Layout { get; set; }

		public IEnumerable<Node> Nodes { get { return mPartManager != null ? mPartManager.Nodes : Enumerable.Empty<Node>(); } }
		public IEnumerable<Link> Links { get { return mPartManager != null ? mPartManager.Links : Enumerable.Empty<Link>(); } }

		/// <summary>Raises LayoutCompleted once the parts now being made have been arranged.</summary>
		internal void RequestLayoutCompleted()
		{
			if (mLayoutPending)
				return;
			mLayoutPending = true;
			// After the parts are measured and their routes made (which run at Loaded priority).
			Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(CompletePendingLayout));
		}

		/// <summary>
		/// Lays the parts out, routes the links that have no route yet and raises a pending
		/// LayoutCompleted now (used before rendering the diagram off screen).
		/// </summary>
		internal void CompletePendingLayout()
		{
			if (!mLayoutPending)
				return;
			mLayoutPending = false;
			UpdateLayout();
			foreach (Link link in Links)
				if (link.Route.PointsCount == 0)
					link.InvalidateRoute();
			OnLayoutCompleted(new DiagramEventArgs());
		}

		protected virtual void OnLayoutCompleted(DiagramEventArgs e)
		{
			var h = LayoutCompleted;
			if (h != null)
				h(this, e);
		}

		internal void RaiseClipboardPasted(DiagramEventArgs e)
		{
			var h = ClipboardPasted;
			if (h != null)
				h(this, e);
		}

		internal void RaiseExternalObjectsDropped(DiagramEventArgs e)
		{
			var h = ExternalObjectsDropped;
			if (h != null)
				h(this, e);
		}

		public DataTemplate NodeTemplate
		{
			get { return (DataTemplate)GetValue(NodeTemplateProperty); }
			set { SetValue(NodeTemplateProperty, value); }
		}

		public DataTemplate GroupTemplate
		{
			get { return (DataTemplate)GetValue(GroupTemplateProperty); }
			set { SetValue(GroupTemplateProperty, value); }
		}

		public DataTemplate LinkTemplate
		{
			get { return (DataTemplate)GetValue(LinkTemplateProperty); }
			set { SetValue(LinkTemplateProperty, value); }
		}

		public DataTemplateDictionary NodeTemplateDictionary
		{
			get { return (DataTemplateDictionary)GetValue(NodeTemplateDictionaryProperty); }
			set { SetValue(NodeTemplateDictionaryProperty, value); }
		}

		public DataTemplateDictionary GroupTemplateDictionary
		{
			get { return (DataTemplateDictionary)GetValue(GroupTemplateDictionaryProperty); }
			set { SetValue(GroupTemplateDictionaryProperty, value); }
		}

		public DataTemplateDictionary LinkTemplateDictionary
		{
			get { return (DataTemplateDictionary)GetValue(LinkTemplateDictionaryProperty); }
			set { SetValue(LinkTemplateDictionaryProperty, value); }
		}

		#endregion

		#region Options

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		public bool AllowLink
		{
			get { return (bool)GetValue(AllowLinkProperty); }
			set { SetValue(AllowLinkProperty, value); }
		}

		public GridPattern GridPattern
		{
			get { return (GridPattern)GetValue(GridPatternProperty); }
			set { SetValue(GridPatternProperty, value); }
		}

		public bool GridVisible
		{
			get { return (bool)GetValue(GridVisibleProperty); }
			set { SetValue(GridVisibleProperty, value); }
		}

		public bool GridSnapEnabled
		{
			get { return (bool)GetValue(GridSnapEnabledProperty); }
			set { SetValue(GridSnapEnabledProperty, value); }
		}

		public Size GridSnapCellSize
		{
			get { return (Size)GetValue(GridSnapCellSizeProperty); }
			set { SetValue(GridSnapCellSizeProperty, value); }
		}

		public Point GridSnapOrigin
		{
			get { return (Point)GetValue(GridSnapOriginProperty); }
			set { SetValue(GridSnapOriginProperty, value); }
		}

		public CommandHandler CommandHandler
		{
			get { return mCommandHandler; }
			set { mCommandHandler = value ?? new CommandHandler(this); mCommandHandler.Diagram = this; }
		}

		#endregion

		#region Selection

		public ObservableCollection<Part> SelectedParts { get { return mSelectedParts; } }

		/// <summary>The first selected part; setting it makes it the only selected part.</summary>
		public Part SelectedPart
		{
			get { return mSelectedParts.Count > 0 ? mSelectedParts[0] : null; }
			set
			{
				if (value == null)
				{
					ClearSelection();
					return;
				}
				foreach (Part p in mSelectedParts.ToList())
					if (p != value)
						p.IsSelected = false;
				value.IsSelected = true;
			}
		}

		public Node SelectedNode { get { return SelectedPart as Node; } }

		public void ClearSelection()
		{
			foreach (Part p in mSelectedParts.ToList())
				p.IsSelected = false;
			mSelectedParts.Clear();
		}

		/// <summary>Called by a part whose IsSelected changed.</summary>
		internal void OnPartSelectionChanged(Part part)
		{
			if (part.IsSelected && !mSelectedParts.Contains(part))
				mSelectedParts.Add(part);
			else if (!part.IsSelected && mSelectedParts.Contains(part))
				mSelectedParts.Remove(part);
			UpdateAdornments(part);
		}

		private void selectedParts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (mRaisingSelection)
				return;
			try
			{
				mRaisingSelection = true;
				// Parts taken out of (or put into) the collection directly follow it.
				if (e.Action == NotifyCollectionChangedAction.Reset)
				{
					foreach (Part p in Nodes.Cast<Part>().Concat(Links).Where(p => p.IsSelected && !mSelectedParts.Contains(p)).ToList())
						p.IsSelected = false;
				}
				if (e.OldItems != null)
					foreach (Part p in e.OldItems)
						if (!mSelectedParts.Contains(p))
							p.IsSelected = false;
				if (e.NewItems != null)
					foreach (Part p in e.NewItems)
						p.IsSelected = true;
			}
			finally
			{
				mRaisingSelection = false;
			}
			var removed = e.OldItems != null ? e.OldItems.Cast<object>().ToList() : new List<object>();
			var added = e.NewItems != null ? e.NewItems.Cast<object>().ToList() : new List<object>();
			RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
		}

		/// <summary>Lets every tool add, move or remove its adornments for the part.</summary>
		public void UpdateAdornments(Part part)
		{
			if (part == null)
				return;
			if (!(part is Adornment))
			{
				// In this stub only selected nodes get a selection adornment, unlike GoXam, where
				// a selected link is adorned as well.
				bool show = part.IsSelected && part.SelectionAdorned && part is Node;
				Adornment adornment = null;
				FrameworkElement elt = part.SelectionElement;
				if (show && elt != null && Part.IsVisibleElement(elt))
				{
					adornment = part.GetAdornment("Selection");
					DataTemplate templ = part.SelectionAdornmentTemplate ?? FindDefault<DataTemplate>("DefaultSelectionAdornmentTemplate");
					if (adornment == null && templ != null)
						adornment = part.MakeAdornment(elt, templ);
				}
				part.SetAdornment("Selection", adornment);
				if (adornment != null)
					adornment.UpdatePosition();
			}
			foreach (IDiagramTool tool in AllTools)
				tool.UpdateAdornments(part);
		}

		#endregion

		#region Tools

		private IEnumerable<IDiagramTool> AllTools
		{
			get { return mMouseDownTools.Concat(mMouseMoveTools).Concat(mMouseUpTools).Distinct().ToList(); }
		}

		public IList<IDiagramTool> MouseDownTools { get { return mMouseDownTools; } }
		public IList<IDiagramTool> MouseMoveTools { get { return mMouseMoveTools; } }
		public IList<IDiagramTool> MouseUpTools { get { return mMouseUpTools; } }

		/// <summary>The tool handling input now; the default tool when none is running.</summary>
		public IDiagramTool CurrentTool
		{
			get { return mCurrentTool; }
			set
			{
				IDiagramTool old = mCurrentTool;
				if (old == value)
					return;
				if (old != null && old != mDefaultTool)
				{
					if (old.Active)
						old.DoDeactivate();
					old.DoStop();
				}
				mCurrentTool = value ?? mDefaultTool;
				if (mCurrentTool != mDefaultTool)
				{
					if (mCurrentTool.Diagram == null)
						mCurrentTool.Diagram = this;
					mCurrentTool.DoStart();
					mCurrentTool.DoActivate();
				}
			}
		}

		private T replaceTool<T>(T old, T value) where T : class, IDiagramTool
		{
			if (value != null)
				value.Diagram = this;
			foreach (var list in new[] { mMouseDownTools, mMouseMoveTools, mMouseUpTools })
			{
				int i = old != null ? list.IndexOf(old) : -1;
				if (i >= 0)
				{
					if (value != null)
						list[i] = value;
					else
						list.RemoveAt(i);
				}
			}
			return value;
		}

		private LinkingTool mLinkingTool;
		private RelinkingTool mRelinkingTool;
		private LinkReshapingTool mLinkReshapingTool;
		private ResizingTool mResizingTool;
		private RotatingTool mRotatingTool;
		private DraggingTool mDraggingTool;
		private DragSelectingTool mDragSelectingTool;
		private TextEditingTool mTextEditingTool;
		private ClickCreatingTool mClickCreatingTool;
		private ClickSelectingTool mClickSelectingTool;

		public LinkingTool LinkingTool { get { return mLinkingTool; } set { mLinkingTool = replaceTool(mLinkingTool, value); } }
		public RelinkingTool RelinkingTool { get { return mRelinkingTool; } set { mRelinkingTool = replaceTool(mRelinkingTool, value); } }
		public LinkReshapingTool LinkReshapingTool { get { return mLinkReshapingTool; } set { mLinkReshapingTool = replaceTool(mLinkReshapingTool, value); } }
		public ResizingTool ResizingTool { get { return mResizingTool; } set { mResizingTool = replaceTool(mResizingTool, value); } }
		public RotatingTool RotatingTool { get { return mRotatingTool; } set { mRotatingTool = replaceTool(mRotatingTool, value); } }
		public DraggingTool DraggingTool { get { return mDraggingTool; } set { mDraggingTool = replaceTool(mDraggingTool, value); } }
		public DragSelectingTool DragSelectingTool { get { return mDragSelectingTool; } set { mDragSelectingTool = replaceTool(mDragSelectingTool, value); } }
		public TextEditingTool TextEditingTool { get { return mTextEditingTool; } set { mTextEditingTool = replaceTool(mTextEditingTool, value); } }
		public ClickCreatingTool ClickCreatingTool { get { return mClickCreatingTool; } set { mClickCreatingTool = replaceTool(mClickCreatingTool, value); } }
		public ClickSelectingTool ClickSelectingTool { get { return mClickSelectingTool; } set { mClickSelectingTool = replaceTool(mClickSelectingTool, value); } }

		#endregion

		#region Input

		/// <summary>The model point where the mouse button went down.</summary>
		public Point FirstMousePointInModel { get; private set; }

		/// <summary>The model point of the latest mouse event.</summary>
		public Point LastMousePointInModel { get; private set; }

		internal MouseButtonEventArgs LastMouseButtonArgs { get; private set; }
		/// <summary>Whether a control inside a part took the last left button press.</summary>
		internal bool MouseDownHandled { get; private set; }
		internal bool LeftButtonDown { get; private set; }
		internal int ClickCount { get; private set; }

		private Point modelPoint(MouseEventArgs e)
		{
			DiagramPanel panel = Panel;
			return panel != null ? e.GetPosition(panel) : e.GetPosition(this);
		}

		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);
			if (e.ChangedButton == MouseButton.Left)
			{
				LeftButtonDown = true;
				ClickCount = e.ClickCount;
				FirstMousePointInModel = LastMousePointInModel = modelPoint(e);
			}
		}

		private void onLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			LastMouseButtonArgs = e;
			MouseDownHandled = e.Handled;
			// A text box (such as the text editor) keeps the focus and the mouse.
			bool inTextBox = e.OriginalSource is DependencyObject && TreeUtility.FindAncestor<System.Windows.Controls.Primitives.TextBoxBase>((DependencyObject)e.OriginalSource) != null;
			if (!inTextBox)
			{
				if (mCurrentTool == mDefaultTool)
					Focus();
				CaptureMouse();
			}
			mCurrentTool.DoMouseDown();
		}

		private void onMouseMove(object sender, MouseEventArgs e)
		{
			LastMousePointInModel = modelPoint(e);
			LeftButtonDown = e.LeftButton == MouseButtonState.Pressed;
			mCurrentTool.DoMouseMove();
		}

		private void onLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			LastMousePointInModel = modelPoint(e);
			LastMouseButtonArgs = e;
			LeftButtonDown = false;
			mCurrentTool.DoMouseUp();
			if (IsMouseCaptured)
				ReleaseMouseCapture();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Key == Key.Escape && mCurrentTool != mDefaultTool)
			{
				mCurrentTool.DoCancel();
				e.Handled = true;
				return;
			}
			mCurrentTool.DoKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			mCurrentTool.DoKeyUp(e);
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);
			LastMousePointInModel = Panel != null ? e.GetPosition(Panel) : e.GetPosition(this);
			if (DraggingTool != null)
				DraggingTool.DoDragEnter(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			LastMousePointInModel = Panel != null ? e.GetPosition(Panel) : e.GetPosition(this);
			if (DraggingTool != null)
				DraggingTool.DoDragOver(e);
		}

		protected override void OnDragLeave(DragEventArgs e)
		{
			base.OnDragLeave(e);
			if (DraggingTool != null)
				DraggingTool.DoDragLeave(e);
		}

		protected override void OnDrop(DragEventArgs e)
		{
			base.OnDrop(e);
			LastMousePointInModel = Panel != null ? e.GetPosition(Panel) : e.GetPosition(this);
			if (DraggingTool != null)
				DraggingTool.DoDrop(e);
		}

		#endregion
	}
}
