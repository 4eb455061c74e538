/*
 * Holds one moment of a drag-over: the dragged data, the element that raised the event and the one
 * first hit, the allowed and currently chosen copy/move effects, the candidate insertion parent
 * with its two insertion indices, and the item under the pointer. The constructor sets every
 * value, and each one can only be read afterwards, so a handler can inspect the proposed drop but
 * cannot change its effect through these arguments.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class DragOverEventArgs : EventArgs
	{
		private IDataObject mData;
		private DragDropEffects mAllowedEffects;
		private DragDropEffects mEffects;
		private object mInsertionParent = null;
		private int mOverInsertionIndex = -1;
		private int mBetweenInsertionIndex = -1;
		private object mSource;
		private object mOriginalSource;
		private object mDraggedOverItem;

		public DragOverEventArgs(IDataObject data, object source, object originalSource, DragDropEffects allowedEffects, DragDropEffects effects, object insertionParent, int overInsertionIndex, int betweenInsertionIndex, object draggedOverItem)
		{
			mData = data;
			mSource = source;
			mOriginalSource = originalSource;
			mInsertionParent = insertionParent;
			mOverInsertionIndex = overInsertionIndex;
			mBetweenInsertionIndex = betweenInsertionIndex;
			mAllowedEffects = allowedEffects;
			mEffects = effects;
			mDraggedOverItem = draggedOverItem;
		}

		public object Source { get { return mSource; } }
		public object OriginalSource { get { return mOriginalSource; } }
		public IDataObject Data { get { return mData; } }
		public DragDropEffects AllowedEffects { get { return mAllowedEffects; } }
		/// <summary>
		/// Read-only here, unlike DropEventArgs.Effects, which a drop handler can overwrite.
		/// </summary>
		public DragDropEffects Effects { get { return mEffects; } }
		public object InsertionParent { get { return mInsertionParent; } }
		public int OverInsertionIndex { get { return mOverInsertionIndex; } }
		public int BetweenInsertionIndex { get { return mBetweenInsertionIndex; } }
		public object DraggedOverItem { get { return mDraggedOverItem; } }
	}
}
