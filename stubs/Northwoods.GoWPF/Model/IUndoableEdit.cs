/*
 * Stand-in for Northwoods GoXam's IUndoableEdit (Northwoods.GoXam.Model): an edit the undo
 * manager can undo and redo.
 */
namespace Northwoods.GoXam.Model
{
	public interface IUndoableEdit
	{
		void Clear();
		bool CanUndo();
		void Undo();
		bool CanRedo();
		void Redo();
	}
}
