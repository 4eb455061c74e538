/*
 * Describes a finished drop: the dropped data, the target parent, the two insertion indices, the
 * kind of drop indicator that was shown, and the effect. The constructor throws
 * ArgumentNullException for a null data object and takes every other value as given, including a
 * null parent.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class DropEventArgs : EventArgs
	{
		private IDataObject mDataObject;
		private object mInsertionParent;
		private int mOverInsertionIndex;
		private int mBetweenInsertionIndex;
		private DragDropEffects mEffects;
		private DropIndicatorType mIndicatorType;

		public DropEventArgs(IDataObject dataObject, object insertionParent, int overInsertionIndex, int betweenInsertionIndex, DragDropEffects effects, DropIndicatorType indicatorType)
		{
			if (dataObject == null)
				throw new ArgumentNullException("dataObject");

			mDataObject = dataObject;
			mInsertionParent = insertionParent;
			mOverInsertionIndex = overInsertionIndex;
			mBetweenInsertionIndex = betweenInsertionIndex;
			mEffects = effects;
			mIndicatorType = indicatorType;
		}

		public IDataObject Data { get { return mDataObject; } }
		public object InsertionParent { get { return mInsertionParent; } }
		public int OverInsertionIndex { get { return mOverInsertionIndex; } }
		public int BetweenInsertionIndex { get { return mBetweenInsertionIndex; } }
		public DropIndicatorType IndicatorType { get { return mIndicatorType; } }

		/// <summary>
		/// The only settable value, so a drop handler can replace the effect the event was raised
		/// with.
		/// </summary>
		public DragDropEffects Effects { get { return mEffects; } set { mEffects = value; } }
	}
}
