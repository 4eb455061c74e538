/*
 * Records one reorder of a line or item in the diagram info's lists as an undoable step. Redo
 * moves the entry from the old index to the new one, and Undo moves it back. After either move,
 * the ordered layer holding the matching part is invalidated, so the drawing order follows the new
 * list order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class SetPartOrderEdit : Northwoods.GoXam.Model.IUndoableEdit
	{
		private DiagramControl mDiagram;
		private int mOldIndex;
		private int mNewIndex;
		/// <summary>
		/// Chooses which list is reordered: Lines when true, Items otherwise.
		/// </summary>
		private Boolean mIsLine;

		public SetPartOrderEdit(DiagramControl diagram, int oldIndex, int newIndex, bool isLine)
		{
			if (diagram == null) {
				throw new ArgumentNullException("diagram");
			}

			mDiagram = diagram;
			mOldIndex = oldIndex;
			mNewIndex = newIndex;
			mIsLine = isLine;
		}

		#region IUndoableEdit Members

		public bool CanRedo()
		{
			return (mDiagram != null) && (mDiagram.DiagramInfo != null);
		}

		public bool CanUndo()
		{
			return (mDiagram != null) && (mDiagram.DiagramInfo != null);
		}

		/// <summary>
		/// After Clear the diagram reference is gone, so CanUndo and CanRedo both return false.
		/// </summary>
		public void Clear()
		{
			mDiagram = null;
			mOldIndex = -1;
			mNewIndex = -1;
		}

		public void Redo()
		{
			move(mOldIndex, mNewIndex);
		}

		public void Undo()
		{
			move(mNewIndex, mOldIndex);
		}

		#endregion

		private void move(int from, int to)
		{
            System.Collections.IList list;
			if (mIsLine) {
				list = mDiagram.DiagramInfo.Lines;
			} else {
				list = mDiagram.DiagramInfo.Items;
			}

			// A move is skipped silently when either index falls outside the chosen list.
			if (from >= 0 && from < list.Count && to >= 0 && to < list.Count) {
				Northwoods.GoXam.Part part;
				if (mIsLine) {
					mDiagram.DiagramInfo.Lines.Move(from, to);
					// The part is looked up after the move, at the destination index, so it
					// belongs to the entry that was just moved.
					part = mDiagram.PartManager.FindLinkForData(list[to], ((Northwoods.GoXam.Diagram)mDiagram).Model);
				} else {
					mDiagram.DiagramInfo.Items.Move(from, to);
					part = mDiagram.PartManager.FindNodeForData(list[to], ((Northwoods.GoXam.Diagram)mDiagram).Model);
				}

				if (part != null) {
					OrderedNodeLayer nodeLayer = part.Layer as OrderedNodeLayer;
					if (nodeLayer != null) {
						nodeLayer.InvalidateOrder();
					} else {
						OrderedLinkLayer linkLayer = part.Layer as OrderedLinkLayer;
						if (linkLayer != null) {
							linkLayer.InvalidateOrder();
						}
					}
				}
			}
		}
	}
}
