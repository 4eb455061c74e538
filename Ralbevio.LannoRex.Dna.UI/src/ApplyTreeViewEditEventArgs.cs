/*
 * Carries an item and the text to apply to it as event data. Both values are fixed when the object
 * is built and are exposed read-only.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	class ApplyTreeViewEditEventArgs : EventArgs
	{
		private Object mItem;
		private string mText;

		public ApplyTreeViewEditEventArgs ( Object item, string text )
		{
			this.mItem = item;
			this.mText = text;
		}

		public Object Item
		{
			get
			{
				return mItem;
			}
		}

		public string Text
		{
			get
			{
				return mText;
			}
		}
	}
}
