/*
 * Stand-in for the default adornment templates of Northwoods GoXam's theme (Northwoods.GoXam):
 * the selection box, the eight resize handles and the rotate handle (named "RotateHandle") that
 * Diagram.FindDefault returns when the application defines no resource of that key.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace Northwoods.GoXam
{
	internal static class DefaultTemplates
	{
		private const string Namespaces = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:go=\"http://schemas.nwoods.com/GoXam\"";

		private static readonly Dictionary<string, string> sXaml = new Dictionary<string, string>()
		{
			{ "DefaultSelectionAdornmentTemplate",
				"<DataTemplate " + Namespaces + "><Rectangle Stroke=\"DodgerBlue\" StrokeThickness=\"1\" StrokeDashArray=\"2 2\" IsHitTestVisible=\"False\"/></DataTemplate>" },
			{ "DefaultResizeAdornmentTemplate",
				"<DataTemplate " + Namespaces + "><go:SpotPanel>" +
				"<Rectangle Stroke=\"DodgerBlue\" StrokeThickness=\"1\" IsHitTestVisible=\"False\"/>" +
				"<Rectangle go:SpotPanel.Spot=\"0 0\" Width=\"6\" Height=\"6\" Fill=\"White\" Stroke=\"Black\" Cursor=\"SizeNWSE\"/>" +
				"<Rectangle go:SpotPanel.Spot=\"0.5 0\" Width=\"6\" Height=\"6\" Fill=\"White\" Stroke=\"Black\" Cursor=\"SizeNS\"/>" +
				"<Rectangle go:SpotPanel.Spot=\"1 0\" Width=\"6\" Height=\"6\" Fill=\"White\" Stroke=\"Black\" Cursor=\"SizeNESW\"/>" +
				"<Rectangle go:SpotPanel.Spot=\"0 0.5\" Width=\"6\" Height=\"6\" Fill=\"White\" Stroke=\"Black\" Cursor=\"SizeWE\"/>" +
				"<Rectangle go:SpotPanel.Spot=\"1 0.5\" Width=\"6\" Height=\"6\" Fill=\"White\" Stroke=\"Black\" Cursor=\"SizeWE\"/>" +
				"<Rectangle go:SpotPanel.Spot=\"0 1\" Width=\"6\" Height=\"6\" Fill=\"White\" Stroke=\"Black\" Cursor=\"SizeNESW\"/>" +
				"<Rectangle go:SpotPanel.Spot=\"0.5 1\" Width=\"6\" Height=\"6\" Fill=\"White\" Stroke=\"Black\" Cursor=\"SizeNS\"/>" +
				"<Rectangle go:SpotPanel.Spot=\"1 1\" Width=\"6\" Height=\"6\" Fill=\"White\" Stroke=\"Black\" Cursor=\"SizeNWSE\"/>" +
				"</go:SpotPanel></DataTemplate>" },
			{ "DefaultRotateAdornmentTemplate",
				"<DataTemplate " + Namespaces + "><Ellipse x:Name=\"RotateHandle\" Width=\"8\" Height=\"8\" Fill=\"LightGreen\" Stroke=\"Black\" Cursor=\"Hand\"/></DataTemplate>" },
		};

		private static readonly Dictionary<string, object> sCache = new Dictionary<string, object>();

		public static object Find(string key)
		{
			object value;
			if (key == null)
				return null;
			if (sCache.TryGetValue(key, out value))
				return value;
			string xaml;
			if (!sXaml.TryGetValue(key, out xaml))
				return null;
			value = XamlReader.Parse(xaml);
			sCache[key] = value;
			return value;
		}
	}
}
