/*
 * A heading label followed by a horizontal rule across the rest of the line, used to separate
 * sections of a window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	public class LabelSeparator : Label
	{
		/// <summary>
		/// The template is built once here and made the default Template of the type, so each
		/// instance shows its content docked left with a Separator filling the rest of the line
		/// (the DockPanel's last child takes the remaining width).
		/// </summary>
		static LabelSeparator()
		{
			FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));
			FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
			content.SetValue(DockPanel.DockProperty, Dock.Left);
			content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			// Lets an underscore in the content mark an access key, as in a plain Label.
			content.SetValue(ContentPresenter.RecognizesAccessKeyProperty, true);
			FrameworkElementFactory rule = new FrameworkElementFactory(typeof(Separator));
			rule.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			// The 6-unit left margin keeps the rule off the heading text.
			rule.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 0, 0));
			panel.AppendChild(content);
			panel.AppendChild(rule);

			ControlTemplate template = new ControlTemplate(typeof(LabelSeparator));
			template.VisualTree = panel;
			template.Seal();
			TemplateProperty.OverrideMetadata(typeof(LabelSeparator), new FrameworkPropertyMetadata(template));
		}
	}
}
