/*
 * Carries the item picked in a selection event, set once in the constructor and read-only after
 * that.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	class ItemSelectedEventArgs : EventArgs
	{
		private object mSelectedItem;

		public ItemSelectedEventArgs(object selectedItem)
		{
			mSelectedItem = selectedItem;
		}

		public object SelectedItem
		{
			get { return mSelectedItem; }
		}
	}
}
