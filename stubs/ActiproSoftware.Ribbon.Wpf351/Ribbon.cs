/*
 * Stands in for Actipro's Ribbon and RibbonWindow (ActiproSoftware.Windows.Controls.Ribbon): the
 * ribbon shows its application menu behind a button, its quick access toolbar items, and its tabs
 * (with the tabs of active contextual tab groups) in a plain TabControl; it remembers the
 * selected tab and raises SelectedTabChanged, and saves the quick access toolbar as the Ids of its
 * items. Like a tool bar it is a focus scope, so commands its controls run reach the element with
 * keyboard focus. The window shows "document - application" as its title.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Ribbon.UI;

namespace ActiproSoftware.Windows.Controls.Ribbon
{
	/// <summary>Where the quick access toolbar sits.</summary>
	public enum QuickAccessToolBarLocation
	{
		Above,
		BelowRibbon
	}

	/// <summary>The ribbon: application menu, quick access toolbar and tabs.</summary>
	public class Ribbon : Control
	{
		public static readonly DependencyProperty ApplicationMenuProperty = DependencyProperty.Register(
			"ApplicationMenu", typeof(object), typeof(Ribbon), new FrameworkPropertyMetadata(null, OnApplicationMenuChanged));

		public static readonly DependencyProperty SelectedTabProperty = DependencyProperty.Register(
			"SelectedTab", typeof(Tab), typeof(Ribbon), new FrameworkPropertyMetadata(null, OnSelectedTabChanged));

		public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register(
			"IsMinimized", typeof(bool), typeof(Ribbon), new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty QuickAccessToolBarLocationProperty = DependencyProperty.Register(
			"QuickAccessToolBarLocation", typeof(QuickAccessToolBarLocation), typeof(Ribbon), new FrameworkPropertyMetadata(QuickAccessToolBarLocation.Above));

		public static readonly DependencyProperty TargetContentContainerProperty = DependencyProperty.Register(
			"TargetContentContainer", typeof(object), typeof(Ribbon), new FrameworkPropertyMetadata(null));

		public static readonly RoutedEvent SelectedTabChangedEvent = EventManager.RegisterRoutedEvent(
			"SelectedTabChanged", RoutingStrategy.Bubble, typeof(EventHandler<PropertyChangedRoutedEventArgs<Tab>>), typeof(Ribbon));

		private readonly ObservableCollection<Tab> mTabs = new ObservableCollection<Tab>();
		private readonly ObservableCollection<ContextualTabGroup> mContextualTabGroups = new ObservableCollection<ContextualTabGroup>();
		private readonly ObservableCollection<UIElement> mQuickAccessToolBarCommonItems = new ObservableCollection<UIElement>();
		private readonly ObservableCollection<UIElement> mQuickAccessToolBarItems = new ObservableCollection<UIElement>();
		private readonly ObservableCollection<TabItem> mShownTabs = new ObservableCollection<TabItem>();
		private TabControl mTabControl;
		private bool mSyncingSelection;

		static Ribbon()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Ribbon), new FrameworkPropertyMetadata(typeof(Ribbon)));
			// As for a tool bar, commands of the ribbon's controls that the ribbon doesn't handle go
			// on to the element with keyboard focus in the window.
			FocusManager.IsFocusScopeProperty.OverrideMetadata(typeof(Ribbon), new FrameworkPropertyMetadata(true));
		}

		public Ribbon()
		{
			mTabs.CollectionChanged += OnTabsChanged;
			mContextualTabGroups.CollectionChanged += OnContextualTabGroupsChanged;
			mQuickAccessToolBarItems.CollectionChanged += OnQuickAccessToolBarItemsChanged;
		}

		public object ApplicationMenu
		{
			get { return GetValue(ApplicationMenuProperty); }
			set { SetValue(ApplicationMenuProperty, value); }
		}

		public Collection<Tab> Tabs
		{
			get { return mTabs; }
		}

		public Collection<ContextualTabGroup> ContextualTabGroups
		{
			get { return mContextualTabGroups; }
		}

		/// <summary>The items the user may put on the quick access toolbar, found by Id.</summary>
		public Collection<UIElement> QuickAccessToolBarCommonItems
		{
			get { return mQuickAccessToolBarCommonItems; }
		}

		/// <summary>The items on the quick access toolbar.</summary>
		public Collection<UIElement> QuickAccessToolBarItems
		{
			get { return mQuickAccessToolBarItems; }
		}

		/// <summary>The tabs shown, for the template.</summary>
		public IEnumerable ShownTabs
		{
			get { return mShownTabs; }
		}

		public Tab SelectedTab
		{
			get { return (Tab)GetValue(SelectedTabProperty); }
			set { SetValue(SelectedTabProperty, value); }
		}

		public bool IsMinimized
		{
			get { return (bool)GetValue(IsMinimizedProperty); }
			set { SetValue(IsMinimizedProperty, value); }
		}

		public QuickAccessToolBarLocation QuickAccessToolBarLocation
		{
			get { return (QuickAccessToolBarLocation)GetValue(QuickAccessToolBarLocationProperty); }
			set { SetValue(QuickAccessToolBarLocationProperty, value); }
		}

		/// <summary>The element whose content the ribbon's commands work on.</summary>
		public object TargetContentContainer
		{
			get { return GetValue(TargetContentContainerProperty); }
			set { SetValue(TargetContentContainerProperty, value); }
		}

		public event EventHandler<PropertyChangedRoutedEventArgs<Tab>> SelectedTabChanged
		{
			add { AddHandler(SelectedTabChangedEvent, value); }
			remove { RemoveHandler(SelectedTabChangedEvent, value); }
		}

		/// <summary>The quick access toolbar as the Ids of its items, separated by semicolons.</summary>
		public string SerializeQuickAccessToolBarItems()
		{
			List<string> ids = new List<string>();
			foreach (UIElement item in mQuickAccessToolBarItems)
			{
				ControlBase control = item as ControlBase;
				if ((control != null) && !string.IsNullOrEmpty(control.Id))
					ids.Add(control.Id);
			}
			return string.Join(";", ids.ToArray());
		}

		/// <summary>Fills the quick access toolbar with clones of the common items named in text made by SerializeQuickAccessToolBarItems.</summary>
		public void DeserializeQuickAccessToolBarItems(string text)
		{
			mQuickAccessToolBarItems.Clear();
			if (string.IsNullOrEmpty(text))
				return;
			foreach (string id in text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				foreach (UIElement item in mQuickAccessToolBarCommonItems.ToArray())
				{
					ControlBase control = item as ControlBase;
					if ((control != null) && (control.Id == id))
						mQuickAccessToolBarItems.Add(CloneService.CreateClone(item));
				}
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			if (mTabControl != null)
				mTabControl.SelectionChanged -= OnTabControlSelectionChanged;
			mTabControl = GetTemplateChild("PART_TabControl") as TabControl;
			if (mTabControl != null)
			{
				mTabControl.ItemsSource = mShownTabs;
				mTabControl.SelectionChanged += OnTabControlSelectionChanged;
				SyncSelection();
			}
		}

		protected override IEnumerator LogicalChildren
		{
			get
			{
				ArrayList children = new ArrayList();
				if (this.ApplicationMenu != null)
					children.Add(this.ApplicationMenu);
				children.AddRange(mTabs);
				children.AddRange(mContextualTabGroups);
				return children.GetEnumerator();
			}
		}

		// Rebuilds the tab items: the ribbon's tabs, then those of each active contextual group.
		private void UpdateShownTabs()
		{
			List<Tab> shown = new List<Tab>(mTabs);
			foreach (ContextualTabGroup group in mContextualTabGroups)
			{
				foreach (object item in group.Items)
				{
					Tab tab = item as Tab;
					if (tab == null)
						continue;
					tab.IsContextualTab = true;
					if (group.IsActive)
						shown.Add(tab);
				}
			}

			mSyncingSelection = true;
			try
			{
				foreach (TabItem tabItem in mShownTabs.ToArray())
				{
					if (!shown.Contains((Tab)((ContentPresenter)tabItem.Content).Content))
					{
						((ContentPresenter)tabItem.Content).Content = null;
						mShownTabs.Remove(tabItem);
					}
				}
				for (int index = 0; index < shown.Count; index++)
				{
					TabItem tabItem = mShownTabs.FirstOrDefault(t => ((ContentPresenter)t.Content).Content == shown[index]);
					if (tabItem == null)
					{
						tabItem = new TabItem();
						tabItem.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Label") { Source = shown[index] });
						// A presenter, so the tab keeps its own logical parent.
						tabItem.Content = new ContentPresenter() { Content = shown[index] };
						mShownTabs.Insert(index, tabItem);
					}
					else if (mShownTabs.IndexOf(tabItem) != index)
						mShownTabs.Move(mShownTabs.IndexOf(tabItem), index);
				}
			}
			finally
			{
				mSyncingSelection = false;
			}

			if ((this.SelectedTab == null) || !shown.Contains(this.SelectedTab))
				this.SelectedTab = shown.FirstOrDefault();
			else
				SyncSelection();
		}

		private void SyncSelection()
		{
			if (mTabControl == null)
				return;
			mSyncingSelection = true;
			try
			{
				mTabControl.SelectedItem = mShownTabs.FirstOrDefault(t => ((ContentPresenter)t.Content).Content == this.SelectedTab);
			}
			finally
			{
				mSyncingSelection = false;
			}
		}

		private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (mSyncingSelection || (e.OriginalSource != mTabControl))
				return;
			TabItem tabItem = mTabControl.SelectedItem as TabItem;
			if (tabItem != null)
				this.SelectedTab = ((ContentPresenter)tabItem.Content).Content as Tab;
		}

		private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ChangeLogicalChildren(e);
			UpdateShownTabs();
		}

		private void OnContextualTabGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ChangeLogicalChildren(e);
			if (e.OldItems != null)
				foreach (ContextualTabGroup group in e.OldItems)
					group.IsActiveChanged -= OnContextualTabGroupIsActiveChanged;
			if (e.NewItems != null)
				foreach (ContextualTabGroup group in e.NewItems)
					group.IsActiveChanged += OnContextualTabGroupIsActiveChanged;
			UpdateShownTabs();
		}

		private void OnContextualTabGroupIsActiveChanged(object sender, EventArgs e)
		{
			UpdateShownTabs();
		}

		private void ChangeLogicalChildren(NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
				foreach (object item in e.OldItems)
					RemoveLogicalChild(item);
			if (e.NewItems != null)
				foreach (object item in e.NewItems)
					AddLogicalChild(item);
		}

		// A clone taken off the toolbar tells its original that it is gone.
		private void OnQuickAccessToolBarItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
				foreach (UIElement item in e.OldItems)
					CloneService.DisposeClone(item);
		}

		private static void OnApplicationMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Ribbon ribbon = (Ribbon)d;
			if (e.OldValue != null)
				ribbon.RemoveLogicalChild(e.OldValue);
			if (e.NewValue != null)
				ribbon.AddLogicalChild(e.NewValue);
		}

		private static void OnSelectedTabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Ribbon ribbon = (Ribbon)d;
			ribbon.SyncSelection();
			ribbon.RaiseEvent(new PropertyChangedRoutedEventArgs<Tab>(SelectedTabChangedEvent, (Tab)e.OldValue, (Tab)e.NewValue));
		}
	}

	/// <summary>A window holding a ribbon, titled after its document and application.</summary>
	public class RibbonWindow : Window
	{
		public static readonly DependencyProperty ApplicationNameProperty = DependencyProperty.Register(
			"ApplicationName", typeof(string), typeof(RibbonWindow), new FrameworkPropertyMetadata(null, OnNameChanged));

		public static readonly DependencyProperty DocumentNameProperty = DependencyProperty.Register(
			"DocumentName", typeof(string), typeof(RibbonWindow), new FrameworkPropertyMetadata(null, OnNameChanged));

		public string ApplicationName
		{
			get { return (string)GetValue(ApplicationNameProperty); }
			set { SetValue(ApplicationNameProperty, value); }
		}

		public string DocumentName
		{
			get { return (string)GetValue(DocumentNameProperty); }
			set { SetValue(DocumentNameProperty, value); }
		}

		private static void OnNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RibbonWindow window = (RibbonWindow)d;
			if (string.IsNullOrEmpty(window.DocumentName))
				window.Title = window.ApplicationName ?? string.Empty;
			else if (string.IsNullOrEmpty(window.ApplicationName))
				window.Title = window.DocumentName;
			else
				window.Title = window.DocumentName + " - " + window.ApplicationName;
		}
	}
}
