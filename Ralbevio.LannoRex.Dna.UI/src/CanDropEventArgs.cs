/*
 * Carries the state of a pending drop to handlers of a can-drop check. The data, the allowed
 * effects, the target and two candidate insertion indexes are fixed at construction.
 * SupportedEffects and IndicatorType stay writable so a handler can report back which effects it
 * accepts and how the drop indicator should look. SupportedEffects starts as None, so a handler
 * that sets nothing reports no supported effect.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Provides event data for a CanDrop event.
	/// </summary>
	internal class CanDropEventArgs : EventArgs
	{
		private IDataObject mDataObject;
		private object mInsertionParent;
		/// <summary>
		/// The index of the existing item the pointer is over, unlike mBetweenInsertionIndex, which
		/// is the index the drop would be inserted before.
		/// </summary>
		private int mOverInsertionIndex;
		private int mBetweenInsertionIndex;
		private DragDropEffects mAllowedEffects;
		private DragDropEffects mSupportedEffects;
		private DropIndicatorType mIndicatorType;

		/// <summary>
		/// Initializes a new instance of <see cref="CanDropEventArgs" />.
		/// </summary>
		/// <param name="dataObject">An <see cref="IDataObject" /> containing the data to drop.</param>
		/// <param name="allowedEffects">A combination of <see cref="DragDropEffects" /> values indicating the allowed drop effects.</param>
		/// <param name="insertionParent">The target object for the drop.</param>
		/// <param name="overInsertionIndex">The index in the target object items collection that the drop would insert into.</param>
		/// <param name="betweenInsertionIndex">The index in the target object items collection that the drop would insert before.</param>
		public CanDropEventArgs(IDataObject dataObject, DragDropEffects allowedEffects, object insertionParent, int overInsertionIndex, int betweenInsertionIndex, DropIndicatorType indicatorType)
		{
			// Only the data object is checked; a null insertion parent is stored as given.
			if (dataObject == null)
				throw new ArgumentNullException("dataObject");

			mAllowedEffects = allowedEffects;
			mDataObject = dataObject;
			mInsertionParent = insertionParent;
			mOverInsertionIndex = overInsertionIndex;
			mBetweenInsertionIndex = betweenInsertionIndex;
			// Starts at None whatever allowedEffects holds; nothing here ties the value a handler
			// sets to AllowedEffects.
			mSupportedEffects = DragDropEffects.None;
			// Starts as the caller's choice; a handler may override it through IndicatorType.
			mIndicatorType = indicatorType;
		}

		/// <summary>
		/// Gets or sets which drag-and-drop effects the drop supports on the target object.
		/// </summary>
		public DragDropEffects SupportedEffects
		{
			get { return mSupportedEffects; }
			set { mSupportedEffects = value; }
		}

		/// <summary>
		/// Gets or sets how the indicator is displayed when the users drag the drop onto the target object.
		/// </summary>
		public DropIndicatorType IndicatorType
		{
			get { return mIndicatorType; }
			set { mIndicatorType = value; }
		}

		/// <summary>
		/// Gets an <see cref="IDataObject" /> containing the data to drop.
		/// </summary>
		public IDataObject Data
		{
			get { return mDataObject; }
		}
		/// <summary>
		/// Gets the target object for the drop.
		/// </summary>
		public object InsertionParent
		{
			get { return mInsertionParent; }
		}
		/// <summary>
		/// Gets the index in the target object items collection that the drop would insert into.
		/// </summary>
		public int OverInsertionIndex
		{
			get { return mOverInsertionIndex; }
		}
		/// <summary>
		/// Gets the index in the target object items collection that the drop would insert before.
		/// </summary>
		public int BetweenInsertionIndex
		{
			get { return mBetweenInsertionIndex; }
		}
		/// <summary>
		/// Gets a combination of <see cref="DragDropEffects" /> values indicating the allowed drop effects.
		/// </summary>
		public DragDropEffects AllowedEffects
		{
			get { return mAllowedEffects; }
		}
	}
}
