/*
 * Stands in for Actipro's WPF docking (ActiproSoftware.Windows.Controls.Docking): the dock site
 * lays its tool window containers and its workspace side by side with splitters; tool windows and
 * document windows are tabs of their containers (document windows of the tabbed MDI host). A
 * window activates by becoming the selected tab, closes by leaving its container (the dock site
 * then raises WindowClosed), and a tool window opens again where it was. A right click on a
 * window's tab shows a context menu with Close, after WindowContextMenu let the program add to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Docking
{
	/// <summary>The kind of context menu a docking window shows.</summary>
	public enum DockingContextMenuType
	{
		/// <summary>The menu of a window's tab.</summary>
		ToolWindow
	}

	/// <summary>Routed event data naming a docking window.</summary>
	public class DockingWindowEventArgs : RoutedEventArgs
	{
		public DockingWindowEventArgs(RoutedEvent routedEvent, DockingWindow window) : base(routedEvent)
		{
			this.Window = window;
		}

		public DockingWindow Window { get; private set; }
	}

	/// <summary>Routed event data for a docking window's context menu about to open.</summary>
	public class DockingWindowContextMenuEventArgs : DockingWindowEventArgs
	{
		public DockingWindowContextMenuEventArgs(RoutedEvent routedEvent, DockingWindow window, System.Windows.Controls.ContextMenu contextMenu, DockingContextMenuType contextMenuType)
			: base(routedEvent, window)
		{
			this.ContextMenu = contextMenu;
			this.ContextMenuType = contextMenuType;
		}

		public System.Windows.Controls.ContextMenu ContextMenu { get; private set; }

		public DockingContextMenuType ContextMenuType { get; private set; }
	}

	/// <summary>The root of the docking layout; it raises the windows' events.</summary>
	public class DockSite : ContentControl
	{
		public static readonly RoutedEvent WindowClosedEvent = EventManager.RegisterRoutedEvent(
			"WindowClosed", RoutingStrategy.Bubble, typeof(EventHandler<DockingWindowEventArgs>), typeof(DockSite));

		public static readonly RoutedEvent WindowContextMenuEvent = EventManager.RegisterRoutedEvent(
			"WindowContextMenu", RoutingStrategy.Bubble, typeof(EventHandler<DockingWindowContextMenuEventArgs>), typeof(DockSite));

		public event EventHandler<DockingWindowEventArgs> WindowClosed
		{
			add { AddHandler(WindowClosedEvent, value); }
			remove { RemoveHandler(WindowClosedEvent, value); }
		}

		public event EventHandler<DockingWindowContextMenuEventArgs> WindowContextMenu
		{
			add { AddHandler(WindowContextMenuEvent, value); }
			remove { RemoveHandler(WindowContextMenuEvent, value); }
		}

		/// <summary>The open document windows.</summary>
		public IList<DocumentWindow> DocumentWindows
		{
			get
			{
				TabbedMdiHost host = this.MdiHost;
				return (host == null) ? new List<DocumentWindow>() : host.Items.OfType<DocumentWindow>().ToList();
			}
		}

		/// <summary>The open tool windows.</summary>
		public IList<ToolWindow> ToolWindows
		{
			get { return FindLogical<ToolWindowContainer>(this).SelectMany(c => c.Items.OfType<ToolWindow>()).ToList(); }
		}

		internal TabbedMdiHost MdiHost
		{
			get { return FindLogical<TabbedMdiHost>(this).FirstOrDefault(); }
		}

		internal static IEnumerable<T> FindLogical<T>(DependencyObject parent) where T : DependencyObject
		{
			foreach (object child in LogicalTreeHelper.GetChildren(parent))
			{
				DependencyObject element = child as DependencyObject;
				if (element == null)
					continue;
				if (element is T)
					yield return (T)element;
				foreach (T descendant in FindLogical<T>(element))
					yield return descendant;
			}
		}

		internal static DockSite FindDockSite(DependencyObject element)
		{
			while ((element != null) && !(element is DockSite))
				element = LogicalTreeHelper.GetParent(element) ?? ((element is Visual) ? VisualTreeHelper.GetParent(element) : null);
			return (DockSite)element;
		}
	}

	/// <summary>Lays its children side by side with splitters between them; a workspace takes the rest of the room.</summary>
	public class SplitContainer : Grid
	{
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			UIElement[] children = this.Children.Cast<UIElement>().ToArray();
			this.ColumnDefinitions.Clear();
			for (int index = 0; index < children.Length; index++)
			{
				if (index > 0)
				{
					this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
					GridSplitter splitter = new GridSplitter() { Width = 4, HorizontalAlignment = HorizontalAlignment.Stretch, ResizeBehavior = GridResizeBehavior.PreviousAndNext };
					Grid.SetColumn(splitter, this.ColumnDefinitions.Count - 1);
					this.Children.Add(splitter);
				}
				bool fills = children[index] is Workspace;
				this.ColumnDefinitions.Add(new ColumnDefinition() { Width = fills ? new GridLength(1, GridUnitType.Star) : new GridLength(250) });
				Grid.SetColumn(children[index], this.ColumnDefinitions.Count - 1);
			}
		}
	}

	/// <summary>The part of the layout holding the documents.</summary>
	public class Workspace : ContentControl
	{
	}

	/// <summary>Holds tool windows as tabs.</summary>
	public class ToolWindowContainer : TabControl
	{
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is DockingWindow;
		}
	}

	/// <summary>Holds document windows as tabs.</summary>
	public class TabbedMdiHost : TabControl
	{
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is DockingWindow;
		}
	}

	/// <summary>A window of the dock site: a tab showing its title over its content.</summary>
	public abstract class DockingWindow : TabItem
	{
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
			"Title", typeof(string), typeof(DockingWindow), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
			"Description", typeof(string), typeof(DockingWindow), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
			"ImageSource", typeof(ImageSource), typeof(DockingWindow), new FrameworkPropertyMetadata(null));

		protected DockingWindow()
		{
			SetBinding(HeaderProperty, new System.Windows.Data.Binding("Title") { Source = this });
			SetBinding(ToolTipProperty, new System.Windows.Data.Binding("Description") { Source = this });
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public string Description
		{
			get { return (string)GetValue(DescriptionProperty); }
			set { SetValue(DescriptionProperty, value); }
		}

		public ImageSource ImageSource
		{
			get { return (ImageSource)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}

		/// <summary>The dock site the window belongs to.</summary>
		public DockSite DockSite { get; internal set; }

		/// <summary>Whether the window is in a container.</summary>
		public bool IsOpen
		{
			get { return this.Container != null; }
		}

		internal ItemsControl Container
		{
			get { return ItemsControl.ItemsControlFromItemContainer(this) ?? (LogicalTreeHelper.GetParent(this) as ItemsControl); }
		}

		/// <summary>Brings the window to front as the selected tab of its container.</summary>
		public void Activate()
		{
			if (!this.IsOpen)
				Open();
			this.IsSelected = true;
			UIElement content = this.Content as UIElement;
			if (content != null)
				Dispatcher.BeginInvoke(new Action(() => content.Focus()), System.Windows.Threading.DispatcherPriority.Input);
		}

		/// <summary>Shows the window again.</summary>
		public virtual void Open() { }

		/// <summary>Takes the window out of its container and raises the dock site's WindowClosed.</summary>
		public void Close()
		{
			ItemsControl container = this.Container;
			DockSite dockSite = this.DockSite ?? DockSite.FindDockSite(this);
			if (container == null)
				return;
			OnClosing(container);
			container.Items.Remove(this);
			if (dockSite != null)
				dockSite.RaiseEvent(new DockingWindowEventArgs(DockSite.WindowClosedEvent, this));
			OnClosed();
		}

		/// <summary>Called after the window left its container and WindowClosed was raised.</summary>
		protected virtual void OnClosed() { }

		/// <summary>Called before the window leaves its container.</summary>
		protected virtual void OnClosing(ItemsControl container)
		{
			if (this.DockSite == null)
				this.DockSite = DockSite.FindDockSite(this);
		}

		protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseRightButtonUp(e);
			DockSite dockSite = this.DockSite ?? DockSite.FindDockSite(this);
			System.Windows.Controls.ContextMenu menu = new System.Windows.Controls.ContextMenu();
			MenuItem closeItem = new MenuItem() { Header = "Close" };
			closeItem.Click += (sender, args) => Close();
			menu.Items.Add(closeItem);
			if (dockSite != null)
				dockSite.RaiseEvent(new DockingWindowContextMenuEventArgs(DockSite.WindowContextMenuEvent, this, menu, DockingContextMenuType.ToolWindow));
			menu.PlacementTarget = this;
			menu.IsOpen = true;
			e.Handled = true;
		}
	}

	/// <summary>A tool window, in a tool window container.</summary>
	public class ToolWindow : DockingWindow
	{
		private ItemsControl mLastContainer;
		private int mLastIndex;

		/// <summary>Puts the window back into the container it was closed from.</summary>
		public override void Open()
		{
			if (this.IsOpen || (mLastContainer == null))
				return;
			mLastContainer.Items.Insert(Math.Min(mLastIndex, mLastContainer.Items.Count), this);
			this.IsSelected = true;
		}

		protected override void OnClosing(ItemsControl container)
		{
			base.OnClosing(container);
			mLastContainer = container;
			mLastIndex = container.Items.IndexOf(this);
		}
	}

	/// <summary>A document window, in the dock site's tabbed MDI host.</summary>
	public class DocumentWindow : DockingWindow
	{
		public DocumentWindow() { }

		/// <summary>Creates the window and opens it in the dock site's tabbed MDI host.</summary>
		public DocumentWindow(DockSite dockSite, string name, string title, ImageSource imageSource, object content)
		{
			if (dockSite == null)
				throw new ArgumentNullException("dockSite");
			this.DockSite = dockSite;
			if (!string.IsNullOrEmpty(name))
				this.Name = name;
			this.Title = title;
			this.ImageSource = imageSource;
			this.Content = content;
			Open();
		}

		/// <summary>A closed document window lets its content go, so it can be shown again elsewhere.</summary>
		protected override void OnClosed()
		{
			this.Content = null;
		}

		/// <summary>Puts the window into the dock site's tabbed MDI host.</summary>
		public override void Open()
		{
			if (this.IsOpen || (this.DockSite == null))
				return;
			TabbedMdiHost host = this.DockSite.MdiHost;
			if (host == null)
				throw new InvalidOperationException("The dock site has no tabbed MDI host.");
			host.Items.Add(this);
		}
	}
}
