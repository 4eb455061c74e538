/*
 * Stand-in for Northwoods GoXam's UndoManager, UndoManager.CompoundEdit and IUndoManager
 * (Northwoods.GoXam.Model). The undo manager listens to the Changed event of each model it
 * serves and records a copy of every change into the current compound edit. Transactions nest;
 * committing the outermost one hands the compound edit through CommitCompoundEdit onto the list
 * of compound edits, rolling it back undoes what it recorded. Undo and Redo replay whole compound
 * edits, with IsUndoingRedoing set so that the replayed changes are not recorded again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Northwoods.GoXam.Model
{
	/// <summary>
	/// What code outside the undo manager calls on it.
	/// </summary>
	public interface IUndoManager
	{
		bool CanUndo();
		void Undo();
		bool CanRedo();
		void Redo();
		void Clear();
		bool StartTransaction(string tname);
		bool CommitTransaction(string tname);
		bool RollbackTransaction();
		bool IsUndoingRedoing { get; }
		int TransactionLevel { get; }
	}

	public class UndoManager : IUndoManager
	{
		/// <summary>
		/// A named list of edits undone and redone together.
		/// </summary>
		public class CompoundEdit : IUndoableEdit
		{
			private readonly List<IUndoableEdit> mEdits = new List<IUndoableEdit>();

			public string Name { get; set; }
			public bool IsComplete { get; set; }
			public IList<IUndoableEdit> Edits { get { return mEdits; } }

			public void Clear()
			{
				foreach (IUndoableEdit edit in mEdits.ToList())
					edit.Clear();
				mEdits.Clear();
			}

			public bool CanUndo()
			{
				return IsComplete && mEdits.All(e => e.CanUndo());
			}

			public void Undo()
			{
				for (int i = mEdits.Count - 1; i >= 0; i--)
					mEdits[i].Undo();
			}

			public bool CanRedo()
			{
				return IsComplete && mEdits.All(e => e.CanRedo());
			}

			public void Redo()
			{
				foreach (IUndoableEdit edit in mEdits.ToList())
					edit.Redo();
			}

			public override string ToString()
			{
				return Name ?? string.Empty;
			}
		}

		private readonly List<IUndoableEdit> mCompoundEdits = new List<IUndoableEdit>();
		private readonly List<IDiagramModel> mModels = new List<IDiagramModel>();
		private readonly List<string> mNestedTransactionNames = new List<string>();
		private int mUndoEditIndex = -1;

		public UndoManager()
		{
			MaximumEditCount = 999;
		}

		/// <summary>The completed compound edits, oldest first.</summary>
		public IList<IUndoableEdit> CompoundEdits { get { return mCompoundEdits; } }

		/// <summary>The index of the edit Undo would undo, -1 when there is none.</summary>
		public int UndoEditIndex { get { return mUndoEditIndex; } }

		public int MaximumEditCount { get; set; }

		/// <summary>The compound edit collecting the changes of the running transaction.</summary>
		public CompoundEdit CurrentEdit { get; set; }

		public bool IsUndoingRedoing { get; private set; }

		public bool IsInTransaction { get { return TransactionLevel > 0; } }

		public int TransactionLevel { get; private set; }

		public string CurrentTransactionName
		{
			get { return mNestedTransactionNames.Count > 0 ? mNestedTransactionNames[mNestedTransactionNames.Count - 1] : null; }
		}

		public IUndoableEdit EditToUndo
		{
			get { return (mUndoEditIndex >= 0 && mUndoEditIndex < mCompoundEdits.Count) ? mCompoundEdits[mUndoEditIndex] : null; }
		}

		public IUndoableEdit EditToRedo
		{
			get { return (mUndoEditIndex + 1 < mCompoundEdits.Count) ? mCompoundEdits[mUndoEditIndex + 1] : null; }
		}

		public virtual void AddModel(IDiagramModel model)
		{
			if (model != null && !mModels.Contains(model))
			{
				mModels.Add(model);
				model.Changed += HandleModelChanged;
			}
		}

		public virtual void RemoveModel(IDiagramModel model)
		{
			if (model != null && mModels.Remove(model))
				model.Changed -= HandleModelChanged;
		}

		/// <summary>
		/// Records a copy of every model change made outside undo and redo; transaction markers
		/// are not recorded.
		/// </summary>
		public virtual void HandleModelChanged(object sender, ModelChangedEventArgs e)
		{
			if (e == null || IsUndoingRedoing)
				return;
			IDiagramModel model = sender as IDiagramModel ?? e.Model;
			if (model != null && model.SkipsUndoManager)
				return;
			switch (e.Change)
			{
				case ModelChange.StartedTransaction:
				case ModelChange.CommittedTransaction:
				case ModelChange.RolledBackTransaction:
				case ModelChange.FinishedUndo:
				case ModelChange.FinishedRedo:
				case ModelChange.InvalidateRelationships:
					return;
			}
			if (!e.IsUndoable)
				return;
			if (CurrentEdit == null)
				CurrentEdit = new CompoundEdit() { Name = CurrentTransactionName };
			var copy = new ModelChangedEventArgs(e);
			if (copy.Model == null)
				copy.Model = model;
			CurrentEdit.Edits.Add(copy);
		}

		public virtual bool StartTransaction(string tname)
		{
			TransactionLevel++;
			mNestedTransactionNames.Add(tname);
			if (TransactionLevel == 1)
			{
				if (CurrentEdit == null)
					CurrentEdit = new CompoundEdit() { Name = tname };
				else if (CurrentEdit.Name == null)
					CurrentEdit.Name = tname;
			}
			raise(ModelChange.StartedTransaction, tname);
			return true;
		}

		public virtual bool CommitTransaction(string tname)
		{
			return EndTransaction(true, tname);
		}

		public virtual bool RollbackTransaction()
		{
			return EndTransaction(false, null);
		}

		/// <summary>
		/// Ends one level of transaction. Ending the outermost level commits the current compound
		/// edit through CommitCompoundEdit, or on rollback undoes what it recorded.
		/// </summary>
		protected virtual bool EndTransaction(bool commit, string tname)
		{
			if (TransactionLevel <= 0)
				return false;
			TransactionLevel--;
			if (mNestedTransactionNames.Count > 0)
				mNestedTransactionNames.RemoveAt(mNestedTransactionNames.Count - 1);
			if (TransactionLevel > 0)
				return true;

			CompoundEdit edit = CurrentEdit;
			CurrentEdit = null;
			if (commit)
			{
				if (edit != null)
				{
					if (tname != null)
						edit.Name = tname;
					edit.IsComplete = true;
				}
				CompoundEdit committed = CommitCompoundEdit(edit);
				if (committed != null && committed.Edits.Count > 0)
					AddMostRecentEdit(committed);
				raise(ModelChange.CommittedTransaction, tname);
			}
			else
			{
				if (edit != null)
				{
					try
					{
						IsUndoingRedoing = true;
						edit.Undo();
					}
					finally
					{
						IsUndoingRedoing = false;
					}
					edit.Clear();
				}
				raise(ModelChange.RolledBackTransaction, tname);
			}
			return true;
		}

		/// <summary>
		/// Called with the finished compound edit of a committed transaction; returns what is
		/// to be kept (null keeps nothing).
		/// </summary>
		protected virtual CompoundEdit CommitCompoundEdit(CompoundEdit cedit)
		{
			return cedit;
		}

		/// <summary>
		/// Drops the edits that could be redone and appends the given one.
		/// </summary>
		protected virtual void AddMostRecentEdit(IUndoableEdit edit)
		{
			while (mCompoundEdits.Count > mUndoEditIndex + 1)
			{
				mCompoundEdits[mCompoundEdits.Count - 1].Clear();
				mCompoundEdits.RemoveAt(mCompoundEdits.Count - 1);
			}
			while (MaximumEditCount > 0 && mCompoundEdits.Count >= MaximumEditCount)
			{
				mCompoundEdits[0].Clear();
				mCompoundEdits.RemoveAt(0);
			}
			mCompoundEdits.Add(edit);
			mUndoEditIndex = mCompoundEdits.Count - 1;
		}

		public virtual bool CanUndo()
		{
			if (IsInTransaction || IsUndoingRedoing)
				return false;
			IUndoableEdit edit = EditToUndo;
			return edit != null && edit.CanUndo();
		}

		public virtual void Undo()
		{
			if (!CanUndo())
				return;
			IUndoableEdit edit = EditToUndo;
			try
			{
				IsUndoingRedoing = true;
				edit.Undo();
				mUndoEditIndex--;
			}
			finally
			{
				IsUndoingRedoing = false;
			}
			raise(ModelChange.FinishedUndo, edit.ToString());
		}

		public virtual bool CanRedo()
		{
			if (IsInTransaction || IsUndoingRedoing)
				return false;
			IUndoableEdit edit = EditToRedo;
			return edit != null && edit.CanRedo();
		}

		public virtual void Redo()
		{
			if (!CanRedo())
				return;
			IUndoableEdit edit = EditToRedo;
			try
			{
				IsUndoingRedoing = true;
				edit.Redo();
				mUndoEditIndex++;
			}
			finally
			{
				IsUndoingRedoing = false;
			}
			raise(ModelChange.FinishedRedo, edit.ToString());
		}

		/// <summary>Forgets every recorded edit.</summary>
		public virtual void Clear()
		{
			foreach (IUndoableEdit edit in mCompoundEdits)
				edit.Clear();
			mCompoundEdits.Clear();
			mUndoEditIndex = -1;
			CurrentEdit = null;
		}

		private void raise(ModelChange change, string tname)
		{
			foreach (IDiagramModel model in mModels.ToList())
				model.RaiseChanged(new ModelChangedEventArgs(model, change, null, tname, tname));
		}
	}
}
