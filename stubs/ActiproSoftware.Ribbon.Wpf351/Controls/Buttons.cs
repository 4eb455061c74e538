/*
 * Stands in for Actipro's ribbon buttons (ActiproSoftware.Windows.Controls.Ribbon.Controls):
 * Button shows its label and image and, when clicked, raises Click and runs its command;
 * PopupButton opens a popup holding its PopupContent; SplitButton runs its command from its main
 * part and opens its popup from its arrow; Separator shows a label. Their look is the plain one
 * in Themes/generic.xaml.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
	/// <summary>Routed event data for a ribbon control that ran its command.</summary>
	public class ExecuteRoutedEventArgs : RoutedEventArgs
	{
		public ExecuteRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
	}

	/// <summary>A button that shows its label and image and runs its command.</summary>
	public class Button : ControlBase
	{
		public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
			"Click", RoutingStrategy.Bubble, typeof(EventHandler<ExecuteRoutedEventArgs>), typeof(Button));

		static Button()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Button), new FrameworkPropertyMetadata(typeof(Button)));
		}

		public Button() { }

		public Button(ICommand command)
		{
			this.Command = command;
		}

		/// <summary>Raised when the button is clicked, before its command runs.</summary>
		public event EventHandler<ExecuteRoutedEventArgs> Click
		{
			add { AddHandler(ClickEvent, value); }
			remove { RemoveHandler(ClickEvent, value); }
		}

		protected override void OnClick()
		{
			RaiseEvent(new ExecuteRoutedEventArgs(ClickEvent, this));
			ExecuteCommand();
		}
	}

	/// <summary>A button that opens a popup holding its PopupContent.</summary>
	[ContentProperty("PopupContent")]
	public class PopupButton : ControlBase
	{
		public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register(
			"PopupContent", typeof(object), typeof(PopupButton), new FrameworkPropertyMetadata(null, OnPopupContentChanged));

		public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
			"IsPopupOpen", typeof(bool), typeof(PopupButton),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsPopupOpenChanged));

		public static readonly RoutedEvent PopupOpeningEvent = EventManager.RegisterRoutedEvent(
			"PopupOpening", RoutingStrategy.Bubble, typeof(EventHandler<CancelRoutedEventArgs>), typeof(PopupButton));

		public static readonly RoutedEvent PopupClosedEvent = EventManager.RegisterRoutedEvent(
			"PopupClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupButton));

		static PopupButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupButton), new FrameworkPropertyMetadata(typeof(PopupButton)));
		}

		public PopupButton()
		{
			// A command run from inside the popup closes it.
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

		/// <summary>Raised before the popup opens; a handler may cancel it.</summary>
		public event EventHandler<CancelRoutedEventArgs> PopupOpening
		{
			add { AddHandler(PopupOpeningEvent, value); }
			remove { RemoveHandler(PopupOpeningEvent, value); }
		}

		/// <summary>Raised after the popup closed.</summary>
		public event RoutedEventHandler PopupClosed
		{
			add { AddHandler(PopupClosedEvent, value); }
			remove { RemoveHandler(PopupClosedEvent, value); }
		}

		protected override IEnumerator LogicalChildren
		{
			get
			{
				object content = this.PopupContent;
				return (content != null) ? new object[] { content }.GetEnumerator() : new object[0].GetEnumerator();
			}
		}

		protected override void OnClick()
		{
			TogglePopup();
		}

		/// <summary>Opens the popup unless a PopupOpening handler cancels, or closes it.</summary>
		protected void TogglePopup()
		{
			if (this.IsPopupOpen)
			{
				this.IsPopupOpen = false;
				return;
			}
			CancelRoutedEventArgs e = new CancelRoutedEventArgs(PopupOpeningEvent, this);
			RaiseEvent(e);
			if (!e.Cancel)
				this.IsPopupOpen = true;
		}

		private void OnPopupItemClick(object sender, ExecuteRoutedEventArgs e)
		{
			if (e.OriginalSource != this)
				this.IsPopupOpen = false;
		}

		private static void OnPopupContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PopupButton button = (PopupButton)d;
			if (e.OldValue != null)
				button.RemoveLogicalChild(e.OldValue);
			DependencyObject content = e.NewValue as DependencyObject;
			if ((e.NewValue != null) && ((content == null) || (LogicalTreeHelper.GetParent(content) == null)))
				button.AddLogicalChild(e.NewValue);
		}

		private static void OnIsPopupOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PopupButton button = (PopupButton)d;
			if ((bool)e.NewValue)
				ActiproSoftware.Windows.Controls.Ribbon.UI.PopupControlService.NotifyPopupOpened(button);
			else
				button.RaiseEvent(new RoutedEventArgs(PopupClosedEvent, button));
		}
	}

	/// <summary>A button that runs its command from its main part and opens its popup from its arrow.</summary>
	public class SplitButton : PopupButton
	{
		static SplitButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
		}

		public SplitButton() { }

		public SplitButton(ICommand command)
		{
			this.Command = command;
		}

		protected override void OnClick()
		{
			FrameworkElement arrow = GetTemplateChild("PART_Arrow") as FrameworkElement;
			Visual pressed = this.PressedElement as Visual;
			if ((arrow != null) && (pressed != null) && ((pressed == arrow) || arrow.IsAncestorOf(pressed)))
				TogglePopup();
			else
			{
				RaiseEvent(new ExecuteRoutedEventArgs(Button.ClickEvent, this));
				ExecuteCommand();
			}
		}
	}

	/// <summary>A separator line with an optional label.</summary>
	public class Separator : ControlBase
	{
		static Separator()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Separator), new FrameworkPropertyMetadata(typeof(Separator)));
		}

		public Separator() { }

		public Separator(string label)
		{
			this.Label = label;
		}
	}
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
	/// <summary>Why a popup closes.</summary>
	public enum PopupCloseReason
	{
		LostFocus
	}
}
