/*
 * Decides whether a group found under the pointer counts as hit. A group is taken only on its frame:
 * the band of its border element (the Border tagged "GroupBorder" in its template) around the
 * interior, so a press inside a group's empty interior does not pick the group. A group whose
 * template has no such border counts everywhere.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Northwoods.GoXam;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	public partial class DiagramControl
	{
		/// <summary>
		/// Returns the part when the model point lies on the group's frame, otherwise null.
		/// </summary>
		private static Part filterFoundPartToIgnoreGroup(Northwoods.GoXam.Diagram diagram, Part part, Point p)
		{
			Border border = findGroupBorder(part.VisualElement);
			if (border == null)
			{
				return part;
			}
			Rect outer = part.GetElementBounds(border);
			if (!outer.Contains(p))
			{
				return null;
			}
			Thickness frame = border.BorderThickness;
			Rect inner = new Rect(outer.Left + frame.Left, outer.Top + frame.Top,
				System.Math.Max(0, outer.Width - frame.Left - frame.Right),
				System.Math.Max(0, outer.Height - frame.Top - frame.Bottom));
			return inner.Contains(p) ? null : part;
		}

		private static Border findGroupBorder(DependencyObject element)
		{
			if (element == null)
			{
				return null;
			}
			Border border = element as Border;
			if (border != null && (border.Tag as string) == "GroupBorder")
			{
				return border;
			}
			int count = VisualTreeHelper.GetChildrenCount(element);
			for (int i = 0; i < count; i++)
			{
				Border found = findGroupBorder(VisualTreeHelper.GetChild(element, i));
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
