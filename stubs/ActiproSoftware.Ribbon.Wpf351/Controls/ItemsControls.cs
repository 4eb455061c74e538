/*
 * Stands in for Actipro's ribbon item containers (ActiproSoftware.Windows.Controls.Ribbon.
 * Controls): Tab, Group, ContextualTabGroup, Menu, ContextMenu, ApplicationMenu and the ribbon
 * StackPanel. They are plain WPF items controls and panels carrying a label; a menu closes when a
 * command in it ran.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
	/// <summary>A ribbon tab: a row of groups under a label.</summary>
	public class Tab : ItemsControl
	{
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
			"Label", typeof(string), typeof(Tab), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty IsContextualTabProperty = DependencyProperty.Register(
			"IsContextualTab", typeof(bool), typeof(Tab), new FrameworkPropertyMetadata(false));

		static Tab()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Tab), new FrameworkPropertyMetadata(typeof(Tab)));
		}

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		/// <summary>Whether the tab belongs to a contextual tab group.</summary>
		public bool IsContextualTab
		{
			get { return (bool)GetValue(IsContextualTabProperty); }
			set { SetValue(IsContextualTabProperty, value); }
		}
	}

	/// <summary>A labelled group of controls on a tab.</summary>
	public class Group : ItemsControl
	{
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
			"Label", typeof(string), typeof(Group), new FrameworkPropertyMetadata(null));

		static Group()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Group), new FrameworkPropertyMetadata(typeof(Group)));
		}

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}
	}

	/// <summary>Tabs shown only while the group is active.</summary>
	public class ContextualTabGroup : ItemsControl
	{
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
			"Label", typeof(string), typeof(ContextualTabGroup), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
			"IsActive", typeof(bool), typeof(ContextualTabGroup), new FrameworkPropertyMetadata(false, OnIsActiveChanged));

		/// <summary>Raised when IsActive changes, so the ribbon can show or hide the group's tabs.</summary>
		internal event EventHandler IsActiveChanged;

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		public bool IsActive
		{
			get { return (bool)GetValue(IsActiveProperty); }
			set { SetValue(IsActiveProperty, value); }
		}

		private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ContextualTabGroup group = (ContextualTabGroup)d;
			EventHandler handler = group.IsActiveChanged;
			if (handler != null)
				handler(group, EventArgs.Empty);
		}
	}

	/// <summary>A vertical list of ribbon controls, as in a popup.</summary>
	public class Menu : ItemsControl
	{
		public Menu() { }
	}

	/// <summary>A context menu that can hold ribbon controls and closes when one runs its command.</summary>
	public class ContextMenu : System.Windows.Controls.ContextMenu
	{
		public ContextMenu()
		{
			AddHandler(Button.ClickEvent, new EventHandler<ExecuteRoutedEventArgs>(OnItemClick));
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return (item is UIElement) || base.IsItemItsOwnContainerOverride(item);
		}

		private void OnItemClick(object sender, ExecuteRoutedEventArgs e)
		{
			this.IsOpen = false;
		}
	}

	/// <summary>The ribbon's application menu: its items beside additional content.</summary>
	public class ApplicationMenu : ItemsControl
	{
		public static readonly DependencyProperty AdditionalContentProperty = DependencyProperty.Register(
			"AdditionalContent", typeof(object), typeof(ApplicationMenu), new FrameworkPropertyMetadata(null));

		static ApplicationMenu()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ApplicationMenu), new FrameworkPropertyMetadata(typeof(ApplicationMenu)));
		}

		public object AdditionalContent
		{
			get { return GetValue(AdditionalContentProperty); }
			set { SetValue(AdditionalContentProperty, value); }
		}
	}

	/// <summary>The ribbon's stack of small controls, laid out top to bottom.</summary>
	public class StackPanel : System.Windows.Controls.StackPanel
	{
	}
}
