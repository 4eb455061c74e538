/*
 * The list box of the diagram palette. Its item buttons report clicks through RaiseItemClick,
 * which raises ItemClick, and it remembers the palette item under the mouse when a button goes
 * down, so a drag started afterwards knows which prototype to copy.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class PaletteListBox : ListBox
	{
		private PaletteItem mMouseDownSelectedItem;

		/// <summary>
		/// The palette item pressed last, or null when the press was not on one.
		/// </summary>
		public PaletteItem MouseDownSelectedItem
		{
			get { return mMouseDownSelectedItem; }
		}

		public event EventHandler<PaletteItemClickEventArgs> ItemClick;

		public void RaiseItemClick(PaletteItemClickEventArgs e)
		{
			EventHandler<PaletteItemClickEventArgs> handler = ItemClick;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			mMouseDownSelectedItem = null;
			// Walks up from the element hit to the item container, whose content is the entry.
			for (DependencyObject element = e.OriginalSource as DependencyObject; element != null && element != this;
				element = (element is Visual) ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
			{
				ListBoxItem container = element as ListBoxItem;
				if (container != null)
				{
					mMouseDownSelectedItem = ItemContainerGenerator.ItemFromContainer(container) as PaletteItem;
					break;
				}
			}
			base.OnPreviewMouseDown(e);
		}
	}
}
