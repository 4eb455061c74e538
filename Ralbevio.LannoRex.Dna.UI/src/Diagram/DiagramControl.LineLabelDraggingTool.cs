/*
 * Finds the line label the line-label dragging tool would move: the element under the mouse that
 * sits directly in a link's LinkPanel, other than the line's own shape.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Northwoods.GoXam;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	public partial class DiagramControl
	{
		private partial class LineLabelDraggingTool
		{
			/// <summary>
			/// Walks up the visual tree from the element under the mouse and stops at the link;
			/// returns null when the mouse is not over a label.
			/// </summary>
			private FrameworkElement findLabel()
			{
				DependencyObject element = Mouse.DirectlyOver as DependencyObject;
				while (element != null && !(element is Link))
				{
					DependencyObject parent = (element is Visual) ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
					if (parent is LinkPanel && !(element is LinkShape))
					{
						return element as FrameworkElement;
					}
					element = parent;
				}
				return null;
			}
		}
	}
}
