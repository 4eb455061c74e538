/*
 * Carries an item whose in-place tree edit is ending, together with the text typed for it.
 * Handlers may rewrite Text to change what is saved, or set Cancel to stop the edit.
 */
using System;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Used for apply edit events.
	/// </summary>
	internal class TreeViewApplyEditEventArgs : EventArgs
	{
		/// <summary>
		/// mItem holds the item to edit.
		/// </summary>
		private object mItem;
		/// <summary>
		/// mText holds the proposed text.
		/// </summary>
		private string mText;
		/// <summary>
		/// mCancel says whether the edit should be cancelled.
		/// </summary>
		private bool mCancel;

		/// <summary>
		/// Initializes a new instance of the TreeViewApplyEditEventArgs.
		/// </summary>
		/// <param name="item">The item being ended editing.</param>
		/// <param name="text">The text being edited.</param>
		public TreeViewApplyEditEventArgs(object item, string text)
		{
			mItem = item;
			mText = text;
		}

		/// <summary>
		/// Item gets the item that is being done editing.
		/// </summary>
		public object Item
		{
			get
			{
				return mItem;
			}
		}

		/// <summary>
		/// Text determines the final text that will be saved.
		/// </summary>
		public string Text
		{
			get
			{
				return mText;
			}
			// Starts as the constructor's text; a handler's change replaces it for whoever reads
			// it afterwards.
			set
			{
				mText = value;
			}
		}

		/// <summary>
		/// Cancel determines whether the edit will go through.
		/// </summary>
		public bool Cancel
		{
			// Starts false until a handler sets it.
			get
			{
				return mCancel;
			}
			set
			{
				mCancel = value;
			}
		}
	}
}
