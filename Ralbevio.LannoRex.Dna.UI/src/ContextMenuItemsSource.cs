/*
 * The items of the context menus of the document editor and of spell-checked text boxes. The
 * fixed items given at construction are shown between the spelling corrections for the word under
 * the caret (first, followed by a separator) and extra items a pane adds (last). The list is
 * observable, so the menu bound to it follows each change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Context menu items made of correction items, fixed items and custom items.
	/// </summary>
	internal sealed class ContextMenuItemsSource : ObservableCollection<object>
	{
		/// <summary>
		/// Initializes a new instance with the fixed items.
		/// </summary>
		public ContextMenuItemsSource(IEnumerable<object> items)
		{
			mItems = new List<object>(items);
			rebuild();
		}

		/// <summary>
		/// Shows the given spelling corrections before the fixed items.
		/// </summary>
		public void SetCorrectionItems(IEnumerable items)
		{
			mCorrectionItems = toList(items);
			// Windows Forms items (the text box spell checker's suggestions) become menu buttons
			// whose click performs the item's own click.
			for (int i = 0; i < mCorrectionItems.Count; i++)
			{
				System.Windows.Forms.ToolStripItem item = mCorrectionItems[i] as System.Windows.Forms.ToolStripItem;
				if (item is System.Windows.Forms.ToolStripSeparator)
					mCorrectionItems[i] = new Separator();
				else if (item != null)
				{
					ActiproSoftware.Windows.Controls.Ribbon.Controls.Button button = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button();
					button.Label = item.Text;
					button.IsEnabled = item.Enabled;
					button.Click += delegate { item.PerformClick(); };
					mCorrectionItems[i] = button;
				}
			}
			rebuild();
		}

		/// <summary>
		/// Removes the spelling corrections.
		/// </summary>
		public void ClearCorrectionItems()
		{
			if (mCorrectionItems.Count == 0)
				return;
			mCorrectionItems = new List<object>();
			rebuild();
		}

		/// <summary>
		/// Shows the given items after the fixed items, replacing earlier custom items.
		/// </summary>
		public void SetCustomItems(IEnumerable items)
		{
			mCustomItems = toList(items);
			rebuild();
		}

		private static List<object> toList(IEnumerable items)
		{
			List<object> list = new List<object>();
			if (items != null)
			{
				foreach (object item in items)
					list.Add(item);
			}
			return list;
		}

		private void rebuild()
		{
			Clear();
			foreach (object item in mCorrectionItems)
				Add(item);
			if (mCorrectionItems.Count > 0)
				Add(new Separator());
			foreach (object item in mItems)
				Add(item);
			if (mCustomItems.Count > 0 && mItems.Count > 0)
				Add(new Separator());
			foreach (object item in mCustomItems)
				Add(item);
		}

		private readonly List<object> mItems;
		private List<object> mCorrectionItems = new List<object>();
		private List<object> mCustomItems = new List<object>();
	}
}
