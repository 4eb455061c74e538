/*
 * Stands in for Actipro's ribbon ControlBase (ActiproSoftware.Windows.Controls.Ribbon.Controls.
 * Primitives): the base of the ribbon's buttons. It carries a label, two images, an Id and a
 * command with its parameter. It takes its label and images from the command when none are set,
 * follows the command's CanExecute, and, when no parameter is given, asks CanExecute through a
 * checkable parameter of its own so that a handler can mark it checked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using ActiproSoftware.Windows.Controls.Ribbon.UI;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives
{
	/// <summary>Base of the ribbon's command controls.</summary>
	public abstract class ControlBase : Control
	{
		public static readonly DependencyProperty CommandProperty = RibbonControlService.CommandProperty.AddOwner(
			typeof(ControlBase), new FrameworkPropertyMetadata(null, OnCommandChanged));

		public static readonly DependencyProperty CommandParameterProperty = RibbonControlService.CommandParameterProperty.AddOwner(
			typeof(ControlBase), new FrameworkPropertyMetadata(null, OnCommandParameterChanged));

		public static readonly DependencyProperty CommandTargetProperty = RibbonControlService.CommandTargetProperty.AddOwner(typeof(ControlBase));

		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
			"Label", typeof(string), typeof(ControlBase), new FrameworkPropertyMetadata(null, null, CoerceLabel));

		public static readonly DependencyProperty ImageSourceSmallProperty = DependencyProperty.Register(
			"ImageSourceSmall", typeof(ImageSource), typeof(ControlBase), new FrameworkPropertyMetadata(null, null, CoerceImageSourceSmall));

		public static readonly DependencyProperty ImageSourceLargeProperty = DependencyProperty.Register(
			"ImageSourceLarge", typeof(ImageSource), typeof(ControlBase), new FrameworkPropertyMetadata(null, null, CoerceImageSourceLarge));

		public static readonly DependencyProperty IdProperty = DependencyProperty.Register(
			"Id", typeof(string), typeof(ControlBase), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
			"IsChecked", typeof(bool?), typeof(ControlBase), new FrameworkPropertyMetadata(false));

		private readonly CheckableCommandParameter mCheckableParameter = new CheckableCommandParameter();
		private EventHandler mCanExecuteChangedHandler;
		private bool mCanExecute = true;

		protected ControlBase()
		{
			this.Focusable = false;
		}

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

		public IInputElement CommandTarget
		{
			get { return (IInputElement)GetValue(CommandTargetProperty); }
			set { SetValue(CommandTargetProperty, value); }
		}

		/// <summary>The text shown; the command's label when none is set.</summary>
		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		public ImageSource ImageSourceSmall
		{
			get { return (ImageSource)GetValue(ImageSourceSmallProperty); }
			set { SetValue(ImageSourceSmallProperty, value); }
		}

		public ImageSource ImageSourceLarge
		{
			get { return (ImageSource)GetValue(ImageSourceLargeProperty); }
			set { SetValue(ImageSourceLargeProperty, value); }
		}

		/// <summary>Names the control among the quick access toolbar's common items.</summary>
		public string Id
		{
			get { return (string)GetValue(IdProperty); }
			set { SetValue(IdProperty, value); }
		}

		/// <summary>The checked state a CanExecute handler last reported through a checkable parameter.</summary>
		public bool? IsChecked
		{
			get { return (bool?)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		/// <summary>The parameter handed to the command: CommandParameter, else the control's own checkable one.</summary>
		protected object EffectiveCommandParameter
		{
			get
			{
				object parameter = this.CommandParameter;
				if (parameter != null)
					return parameter;
				mCheckableParameter.Tag = this.Tag;
				return mCheckableParameter;
			}
		}

		protected override bool IsEnabledCore
		{
			get { return base.IsEnabledCore && mCanExecute; }
		}

		/// <summary>The element of this control's own tree the left button went down on.</summary>
		protected DependencyObject PressedElement { get; private set; }

		/// <summary>Called when the control is clicked.</summary>
		protected virtual void OnClick() { }

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			DependencyObject source = e.OriginalSource as DependencyObject;
			// Clicks inside an open popup belong to the popup's content.
			if (e.Handled || !this.IsEnabled || !IsInOwnTree(source))
				return;
			this.PressedElement = source;
			CaptureMouse();
			e.Handled = true;
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			if (!this.IsMouseCaptured)
				return;
			ReleaseMouseCapture();
			Point position = e.GetPosition(this);
			if ((position.X >= 0) && (position.Y >= 0) && (position.X <= this.ActualWidth) && (position.Y <= this.ActualHeight))
				OnClick();
			this.PressedElement = null;
			e.Handled = true;
		}

		/// <summary>Whether an element lies in this control's own visual tree (not in a popup).</summary>
		protected bool IsInOwnTree(DependencyObject element)
		{
			while ((element != null) && !(element is Visual))
			{
				ContentElement contentElement = element as ContentElement;
				element = (contentElement != null) ? (ContentOperations.GetParent(contentElement) ?? LogicalTreeHelper.GetParent(contentElement)) : null;
			}
			return (element == this) || ((element != null) && this.IsAncestorOf(element));
		}

		/// <summary>Runs the command with the effective parameter; returns whether it ran.</summary>
		protected internal bool ExecuteCommand()
		{
			ICommand command = this.Command;
			if (command == null)
				return false;
			object parameter = this.EffectiveCommandParameter;
			ICheckableCommandParameter checkable = parameter as ICheckableCommandParameter;
			if (checkable != null)
				checkable.Handled = false;
			RoutedCommand routedCommand = command as RoutedCommand;
			IInputElement target = this.CommandTarget ?? this;
			if (routedCommand != null)
			{
				if (!routedCommand.CanExecute(parameter, target))
					return false;
				routedCommand.Execute(parameter, target);
			}
			else
			{
				if (!command.CanExecute(parameter))
					return false;
				command.Execute(parameter);
			}
			UpdateCanExecute();
			return true;
		}

		/// <summary>Asks the command whether it can run, and takes over label, images and checked state.</summary>
		protected void UpdateCanExecute()
		{
			ICommand command = this.Command;
			bool canExecute = true;
			if (command != null)
			{
				object parameter = this.EffectiveCommandParameter;
				ICheckableCommandParameter checkable = parameter as ICheckableCommandParameter;
				if (checkable != null)
					checkable.Handled = false;
				RoutedCommand routedCommand = command as RoutedCommand;
				if (routedCommand != null)
					canExecute = routedCommand.CanExecute(parameter, this.CommandTarget ?? this);
				else
					canExecute = command.CanExecute(parameter);
				if ((checkable != null) && checkable.Handled)
					SetCurrentValue(IsCheckedProperty, checkable.IsChecked);
				TakeOverCommandUI(command);
			}
			if (canExecute != mCanExecute)
			{
				mCanExecute = canExecute;
				CoerceValue(IsEnabledProperty);
			}
		}

		private void TakeOverCommandUI(ICommand command)
		{
			CoerceValue(LabelProperty);
			CoerceValue(ImageSourceSmallProperty);
			CoerceValue(ImageSourceLargeProperty);
			IRibbonCommandUIProvider provider = RibbonCommandUIManager.GetUIProvider(command);
			if ((provider != null) && (this.ToolTip == null) && !string.IsNullOrEmpty(provider.ScreenTipDescription))
				SetCurrentValue(ToolTipProperty, provider.ScreenTipDescription);
		}

		// A label or image left unset is the command's.
		private static object CoerceLabel(DependencyObject d, object value)
		{
			if (value != null)
				return value;
			IRibbonCommandUIProvider provider = RibbonCommandUIManager.GetUIProvider(((ControlBase)d).Command);
			return (provider != null) ? provider.Label : null;
		}

		private static object CoerceImageSourceSmall(DependencyObject d, object value)
		{
			if (value != null)
				return value;
			IRibbonCommandUIProvider provider = RibbonCommandUIManager.GetUIProvider(((ControlBase)d).Command);
			return (provider != null) ? provider.ImageSourceSmall : null;
		}

		private static object CoerceImageSourceLarge(DependencyObject d, object value)
		{
			if (value != null)
				return value;
			IRibbonCommandUIProvider provider = RibbonCommandUIManager.GetUIProvider(((ControlBase)d).Command);
			return (provider != null) ? provider.ImageSourceLarge : null;
		}

		private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ControlBase control = (ControlBase)d;
			ICommand oldCommand = e.OldValue as ICommand;
			ICommand newCommand = e.NewValue as ICommand;
			if ((oldCommand != null) && (control.mCanExecuteChangedHandler != null))
				oldCommand.CanExecuteChanged -= control.mCanExecuteChangedHandler;
			if (newCommand != null)
			{
				// Kept in a field: RoutedCommand holds these handlers only weakly.
				control.mCanExecuteChangedHandler = new EventHandler(control.OnCanExecuteChanged);
				newCommand.CanExecuteChanged += control.mCanExecuteChangedHandler;
			}
			control.UpdateCanExecute();
		}

		private static void OnCommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ControlBase)d).UpdateCanExecute();
		}

		private void OnCanExecuteChanged(object sender, EventArgs e)
		{
			UpdateCanExecute();
		}
	}
}
