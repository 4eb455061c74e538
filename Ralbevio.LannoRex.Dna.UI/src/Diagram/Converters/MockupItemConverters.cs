/*
 * Build the items a mockup element draws from its multi-part text, for the element templates of the
 * diagram control. Each takes the element, the diagram it is in and its text, and gives: the rows and
 * cells of a data grid (DataGridInfo), the tabs of a tab control or ribbon (TabItemInfo), the rows of
 * a tree view with their indent lines and expander states (TreeViewItemInfo), or the tags of a tag
 * cloud (TagCloudItemInfo, one per distinct line, bigger the more often it is listed), or the rows
 * of a combo box's open drop-down (the text of each line after the first). A leading "(name)" in a
 * line becomes the item's image.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
	internal abstract class MockupItemConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Values past the third (such as the font size) only make the binding update.
			if (values != null && values.Length >= 3 && values[1] is DiagramControl)
			{
				return Convert(values[0], (DiagramControl)values[1], values[2] as string) ?? Binding.DoNothing;
			}
			return Binding.DoNothing;
		}

		/// <summary>
		/// Gives the items of the element, or null when the element is not of the kind converted.
		/// </summary>
		protected abstract object Convert(object element, DiagramControl diagram, string text);

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	internal class StringToDataGridInfoConverter : MockupItemConverter
	{
		protected override object Convert(object element, DiagramControl diagram, string text)
		{
			DiagramDataGrid grid = element as DiagramDataGrid;
			return (grid != null) ? new DataGridInfo(grid, diagram, text) : null;
		}
	}

	internal class StringToTabListConverter : MockupItemConverter
	{
		protected override object Convert(object element, DiagramControl diagram, string text)
		{
			DiagramTabbedParent tabs = element as DiagramTabbedParent;
			if (tabs == null)
			{
				return null;
			}
			var result = new List<TabItemInfo>();
			foreach (string part in DiagramTextHelper.SplitMultitext(text))
			{
				string tabText = part;
				ImageSource image = DiagramTextHelper.GetPrefixImage(ref tabText);
				result.Add(new TabItemInfo(tabs, diagram, tabText, image, result.Count));
			}
			return result;
		}
	}

	internal class StringToTreeViewListConverter : MockupItemConverter
	{
		protected override object Convert(object element, DiagramControl diagram, string text)
		{
			DiagramTreeView treeView = element as DiagramTreeView;
			if (treeView == null)
			{
				return null;
			}
			// The rows below a collapsed row that are deeper than it are not shown; each row keeps
			// its line number as its index.
			var rows = new List<TreeViewItemInfo>();
			var collapsed = new List<bool>();
			bool anyImage = false;
			int hiddenBelowDepth = int.MaxValue;
			int index = 0;
			foreach (string line in DiagramTextHelper.SplitMultitext(text))
			{
				string rowText = line;
				int depth = DiagramTreeView.GetItemDepth(ref rowText);
				bool isCollapsed = DiagramTreeView.GetShowItemCollapsed(ref rowText);
				ImageSource image = DiagramTextHelper.GetPrefixImage(ref rowText);
				if (depth > hiddenBelowDepth)
				{
					index++;
					continue;
				}
				hiddenBelowDepth = isCollapsed ? depth : int.MaxValue;
				anyImage |= (image != null);
				rows.Add(new TreeViewItemInfo(treeView, diagram, rowText, image, false, index++, Properties.Resources.Diagram_Overlay_ToggleListBoxItem, depth));
				collapsed.Add(isCollapsed);
			}
			for (int i = 0; i < rows.Count; i++)
			{
				int depth = rows[i].Depth;
				int next = i + 1;
				while (next < rows.Count && rows[next].Depth > depth)
				{
					next++;
				}
				if (collapsed[i])
				{
					rows[i].SetButtonState(TreeViewItemButtonState.Collapsed);
				}
				else if (next > i + 1)
				{
					rows[i].SetButtonState(TreeViewItemButtonState.Expanded);
					rows[i].SetShowBottomExtender();
				}
				if (next < rows.Count && rows[next].Depth == depth)
				{
					// The line down to the next sibling passes the rows of this one's subitems.
					for (int j = i + 1; j < next; j++)
					{
						rows[j].ShowAtDepth(depth - 1);
					}
				}
				else
				{
					rows[i].MakeLastItem();
				}
				if (anyImage)
				{
					rows[i].SetAnyImage();
				}
			}
			return rows;
		}
	}

	internal class StringToTagCloudListConverter : MockupItemConverter
	{
		protected override object Convert(object element, DiagramControl diagram, string text)
		{
			DiagramTagCloud cloud = element as DiagramTagCloud;
			if (cloud == null)
			{
				return null;
			}
			var tags = new List<string>();
			var counts = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
			foreach (string line in DiagramTextHelper.SplitMultitext(text))
			{
				string tag = line.Trim();
				if (tag.Length == 0)
				{
					continue;
				}
				int count;
				if (!counts.TryGetValue(tag, out count))
				{
					tags.Add(tag);
				}
				counts[tag] = count + 1;
			}
			// A tag listed n times is drawn at (n + 1) / 2 times the element's font size.
			var result = new List<TagCloudItemInfo>();
			foreach (string tag in tags)
			{
				result.Add(new TagCloudItemInfo(cloud, tag, cloud.FontSize * (counts[tag] + 1) / 2));
			}
			return result;
		}
	}

	internal class StringToComboBoxListConverter : MockupItemConverter
	{
		protected override object Convert(object element, DiagramControl diagram, string text)
		{
			if (!(element is DiagramComboBox))
			{
				return null;
			}
			var rows = new List<string>();
			foreach (string line in DiagramTextHelper.SplitMultitext(text))
			{
				string rowText = line;
				DiagramTextHelper.GetPrefixImage(ref rowText);
				rows.Add(rowText);
			}
			rows.RemoveAt(0);
			return rows;
		}
	}
}
