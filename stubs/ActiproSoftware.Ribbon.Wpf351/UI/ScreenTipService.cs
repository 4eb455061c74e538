/*
 * Stands in for Actipro's ScreenTipService (ActiproSoftware.Windows.Controls.Ribbon.UI): attached
 * screen tip header and description, shown as the element's plain tool tip.
 */
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Ribbon.UI
{
	/// <summary>Screen tips of any element, shown as its tool tip.</summary>
	public static class ScreenTipService
	{
		public static readonly DependencyProperty ScreenTipHeaderProperty = DependencyProperty.RegisterAttached(
			"ScreenTipHeader", typeof(string), typeof(ScreenTipService), new FrameworkPropertyMetadata(null, OnScreenTipChanged));

		public static readonly DependencyProperty ScreenTipDescriptionProperty = DependencyProperty.RegisterAttached(
			"ScreenTipDescription", typeof(string), typeof(ScreenTipService), new FrameworkPropertyMetadata(null, OnScreenTipChanged));

		public static string GetScreenTipHeader(DependencyObject obj)
		{
			return (string)obj.GetValue(ScreenTipHeaderProperty);
		}

		public static void SetScreenTipHeader(DependencyObject obj, string value)
		{
			obj.SetValue(ScreenTipHeaderProperty, value);
		}

		public static string GetScreenTipDescription(DependencyObject obj)
		{
			return (string)obj.GetValue(ScreenTipDescriptionProperty);
		}

		public static void SetScreenTipDescription(DependencyObject obj, string value)
		{
			obj.SetValue(ScreenTipDescriptionProperty, value);
		}

		// The tool tip is the header, a blank line and the description, whichever are given.
		private static void OnScreenTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			string header = GetScreenTipHeader(d);
			string description = GetScreenTipDescription(d);
			string text;
			if (string.IsNullOrEmpty(header))
				text = description;
			else if (string.IsNullOrEmpty(description))
				text = header;
			else
				text = header + "\n\n" + description;
			FrameworkElement element = d as FrameworkElement;
			if (element != null)
				element.ToolTip = string.IsNullOrEmpty(text) ? null : text;
			else if (d is FrameworkContentElement)
				((FrameworkContentElement)d).ToolTip = string.IsNullOrEmpty(text) ? null : text;
		}
	}
}
