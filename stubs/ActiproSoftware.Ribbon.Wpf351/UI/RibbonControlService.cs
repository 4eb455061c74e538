/*
 * Stands in for Actipro's RibbonControlService (ActiproSoftware.Windows.Controls.Ribbon.UI): the
 * Command, CommandParameter and CommandTarget properties every ribbon control shares, registered
 * once as attached properties that the controls take over with AddOwner.
 */
using System.Windows;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Ribbon.UI
{
	/// <summary>The command properties shared by ribbon controls.</summary>
	public static class RibbonControlService
	{
		public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
			"Command", typeof(ICommand), typeof(RibbonControlService), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached(
			"CommandParameter", typeof(object), typeof(RibbonControlService), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.RegisterAttached(
			"CommandTarget", typeof(IInputElement), typeof(RibbonControlService), new FrameworkPropertyMetadata(null));

		public static ICommand GetCommand(DependencyObject obj)
		{
			return (ICommand)obj.GetValue(CommandProperty);
		}

		public static void SetCommand(DependencyObject obj, ICommand value)
		{
			obj.SetValue(CommandProperty, value);
		}

		public static object GetCommandParameter(DependencyObject obj)
		{
			return obj.GetValue(CommandParameterProperty);
		}

		public static void SetCommandParameter(DependencyObject obj, object value)
		{
			obj.SetValue(CommandParameterProperty, value);
		}

		public static IInputElement GetCommandTarget(DependencyObject obj)
		{
			return (IInputElement)obj.GetValue(CommandTargetProperty);
		}

		public static void SetCommandTarget(DependencyObject obj, IInputElement value)
		{
			obj.SetValue(CommandTargetProperty, value);
		}
	}
}
