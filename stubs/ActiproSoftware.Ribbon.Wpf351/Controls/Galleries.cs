/*
 * Stands in for Actipro's ribbon galleries (ActiproSoftware.Windows.Controls.Ribbon.Controls and
 * .Primitives): list boxes of items that, when the user picks one, put it in their value command
 * parameter and run their command. RibbonGallery also opens a popup with more content, and
 * ColorPickerGallery hands brushes to its command.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using ActiproSoftware.Windows.Controls.Ribbon.UI;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives
{
	/// <summary>Base of the ribbon's item lists that run a command.</summary>
	public abstract class ItemsControlBase : ListBox
	{
		public static readonly DependencyProperty CommandProperty = RibbonControlService.CommandProperty.AddOwner(typeof(ItemsControlBase));

		public static readonly DependencyProperty CommandParameterProperty = RibbonControlService.CommandParameterProperty.AddOwner(typeof(ItemsControlBase));

		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
			"Label", typeof(string), typeof(ItemsControlBase), new FrameworkPropertyMetadata(null));

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		/// <summary>Runs the command with its parameter.</summary>
		protected void ExecuteCommand(object parameter)
		{
			ICommand command = this.Command;
			if (command == null)
				return;
			RoutedCommand routedCommand = command as RoutedCommand;
			if (routedCommand != null)
			{
				if (routedCommand.CanExecute(parameter, this))
					routedCommand.Execute(parameter, this);
			}
			else if (command.CanExecute(parameter))
				command.Execute(parameter);
		}
	}

	/// <summary>Base of the galleries: a pick of the user commits the item through the command.</summary>
	public abstract class GalleryBase : ItemsControlBase
	{
		public static readonly DependencyProperty IsPreviewEnabledProperty = DependencyProperty.Register(
			"IsPreviewEnabled", typeof(bool), typeof(GalleryBase), new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty InitialColumnCountProperty = DependencyProperty.Register(
			"InitialColumnCount", typeof(int), typeof(GalleryBase), new FrameworkPropertyMetadata(1));

		public static readonly DependencyProperty CategorizedItemsSourceProperty = DependencyProperty.Register(
			"CategorizedItemsSource", typeof(object), typeof(GalleryBase), new FrameworkPropertyMetadata(null, OnCategorizedItemsSourceChanged));

		public static readonly DependencyProperty CategoryProperty = DependencyProperty.RegisterAttached(
			"Category", typeof(string), typeof(GalleryBase), new FrameworkPropertyMetadata(null));

		private bool mUserPick;

		/// <summary>Whether items are previewed while pointed at (kept, no preview is shown here).</summary>
		public bool IsPreviewEnabled
		{
			get { return (bool)GetValue(IsPreviewEnabledProperty); }
			set { SetValue(IsPreviewEnabledProperty, value); }
		}

		public int InitialColumnCount
		{
			get { return (int)GetValue(InitialColumnCountProperty); }
			set { SetValue(InitialColumnCountProperty, value); }
		}

		/// <summary>The items, shown as the gallery's items.</summary>
		public object CategorizedItemsSource
		{
			get { return GetValue(CategorizedItemsSourceProperty); }
			set { SetValue(CategorizedItemsSourceProperty, value); }
		}

		/// <summary>The category of an item; none for an item that can't carry one.</summary>
		public static string GetCategory(object obj)
		{
			DependencyObject item = obj as DependencyObject;
			return (item != null) ? (string)item.GetValue(CategoryProperty) : null;
		}

		public static void SetCategory(DependencyObject obj, string value)
		{
			obj.SetValue(CategoryProperty, value);
		}

		/// <summary>The value an item stands for in the command parameter.</summary>
		protected virtual object GetItemValue(object item)
		{
			return item;
		}

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			mUserPick = true;
			base.OnPreviewMouseLeftButtonDown(e);
		}

		protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonUp(e);
			// Only a click on an item picks it.
			if (mUserPick && (this.SelectedItem != null) && (ContainerFromElement(this, e.OriginalSource as DependencyObject) != null))
				Commit(this.SelectedItem);
			mUserPick = false;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if ((e.Key == Key.Enter) && (this.SelectedItem != null))
			{
				Commit(this.SelectedItem);
				e.Handled = true;
			}
		}

		// Puts the picked item into the value parameter and runs the command.
		private void Commit(object item)
		{
			object parameter = this.CommandParameter;
			IValueCommandParameter valueParameter = parameter as IValueCommandParameter;
			if (valueParameter != null)
			{
				object value = GetItemValue(item);
				if ((value == null) || valueParameter.ValueType.IsInstanceOfType(value))
					valueParameter.Value = value;
				valueParameter.Action = ValueCommandParameterAction.Commit;
			}
			else if (parameter == null)
				parameter = item;
			ExecuteCommand(parameter);
			RaiseEvent(new ExecuteRoutedEventArgs(Button.ClickEvent, this));
		}

		private static void OnCategorizedItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((GalleryBase)d).ItemsSource = e.NewValue as IEnumerable;
		}
	}
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
	/// <summary>A gallery shown in a popup, its items laid out in columns.</summary>
	public class PopupGallery : GalleryBase
	{
		static PopupGallery()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupGallery), new FrameworkPropertyMetadata(typeof(PopupGallery)));
		}
	}

	/// <summary>A gallery of colours that hands the picked colour to its command as a brush.</summary>
	public class ColorPickerGallery : PopupGallery
	{
		static ColorPickerGallery()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPickerGallery), new FrameworkPropertyMetadata(typeof(ColorPickerGallery)));
		}

		protected override object GetItemValue(object item)
		{
			if ((item == null) || (item is Brush))
				return item;
			if (item is Color)
				return new SolidColorBrush((Color)item);
			// An item describing a colour, such as a colour with its name.
			PropertyInfo colorProperty = item.GetType().GetProperty("Color", typeof(Color));
			if (colorProperty != null)
				return new SolidColorBrush((Color)colorProperty.GetValue(item, null));
			return item;
		}
	}

	/// <summary>A gallery shown in the ribbon, with a button opening more content in a popup.</summary>
	public class RibbonGallery : GalleryBase
	{
		public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register(
			"PopupContent", typeof(object), typeof(RibbonGallery), new FrameworkPropertyMetadata(null, OnPopupContentChanged));

		public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
			"IsPopupOpen", typeof(bool), typeof(RibbonGallery), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		static RibbonGallery()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonGallery), new FrameworkPropertyMetadata(typeof(RibbonGallery)));
		}

		public RibbonGallery()
		{
			// A pick in the popup closes it.
			AddHandler(Button.ClickEvent, new EventHandler<ExecuteRoutedEventArgs>(OnPopupItemClick));
		}

		public object PopupContent
		{
			get { return GetValue(PopupContentProperty); }
			set { SetValue(PopupContentProperty, value); }
		}

		public bool IsPopupOpen
		{
			get { return (bool)GetValue(IsPopupOpenProperty); }
			set { SetValue(IsPopupOpenProperty, value); }
		}

		protected override IEnumerator LogicalChildren
		{
			get
			{
				ArrayList children = new ArrayList();
				IEnumerator baseChildren = base.LogicalChildren;
				while ((baseChildren != null) && baseChildren.MoveNext())
					children.Add(baseChildren.Current);
				if (this.PopupContent != null)
					children.Add(this.PopupContent);
				return children.GetEnumerator();
			}
		}

		private void OnPopupItemClick(object sender, ExecuteRoutedEventArgs e)
		{
			if (e.OriginalSource != this)
				this.IsPopupOpen = false;
		}

		private static void OnPopupContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RibbonGallery gallery = (RibbonGallery)d;
			if (e.OldValue != null)
				gallery.RemoveLogicalChild(e.OldValue);
			DependencyObject content = e.NewValue as DependencyObject;
			if ((e.NewValue != null) && ((content == null) || (LogicalTreeHelper.GetParent(content) == null)))
				gallery.AddLogicalChild(e.NewValue);
		}
	}
}
