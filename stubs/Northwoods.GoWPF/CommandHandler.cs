/*
 * Stand-in for Northwoods GoXam's CommandHandler (Northwoods.GoXam): the diagram's edit commands.
 * Delete removes the selected parts' data in a "Delete" transaction; Copy keeps copies of the
 * selected data (the clipboard holds only a marker in the model's format, as the data need not be
 * serializable); Paste adds fresh copies of those in a "Paste" transaction, selects them and raises
 * ClipboardPasted; Undo and Redo go to the model's undo manager.
 */
using System;
using System.Linq;
using System.Windows;
using Northwoods.GoXam.Model;

namespace Northwoods.GoXam
{
	public class CommandHandler
	{
		private static IDataCollection sCopied;
		private static string sCopiedFormat;

		internal CommandHandler(Diagram diagram)
		{
			Diagram = diagram;
		}

		public Diagram Diagram { get; set; }

		/// <summary>The group data copied when grouping (kept for the code that sets it).</summary>
		public object PrototypeGroup { get; set; }

		private IDiagramModel Model { get { return Diagram != null ? Diagram.Model : null; } }

		private bool modifiable
		{
			get { return Diagram != null && !Diagram.IsReadOnly && Model != null && Model.Modifiable; }
		}

		public virtual bool CanDelete()
		{
			return modifiable && Diagram.SelectedParts.Any(p => p.CanDelete());
		}

		public virtual void Delete()
		{
			if (!CanDelete())
				return;
			var parts = Diagram.SelectedParts.Where(p => p.CanDelete()).ToList();
			Model.StartTransaction("Delete");
			bool done = false;
			try
			{
				Diagram.PartManager.DeleteParts(parts);
				done = true;
			}
			finally
			{
				if (done)
					Model.CommitTransaction("Delete");
				else
					Model.RollbackTransaction();
			}
		}

		public virtual bool CanCopy()
		{
			return Diagram != null && Model != null && Diagram.SelectedParts.Any(p => p.CanCopy());
		}

		public virtual void Copy()
		{
			if (!CanCopy())
				return;
			ICopyDictionary dict = Diagram.PartManager.CopyParts(Diagram.SelectedParts.Where(p => p.CanCopy()).ToList(), null);
			sCopied = dict.Copies;
			sCopiedFormat = Model.DataFormat;
			try
			{
				Clipboard.SetData(Model.DataFormat, Model.DataFormat);
			}
			catch (System.Runtime.InteropServices.ExternalException)
			{
			}
		}

		public virtual bool CanCut()
		{
			return CanCopy() && CanDelete();
		}

		public virtual void Cut()
		{
			if (!CanCut())
				return;
			Copy();
			Delete();
		}

		public virtual bool CanPaste()
		{
			return modifiable && sCopied != null && sCopiedFormat == Model.DataFormat;
		}

		public virtual void Paste()
		{
			if (!CanPaste())
				return;
			Model.StartTransaction("Paste");
			bool done = false;
			try
			{
				ICopyDictionary dict = Model.AddCollectionCopy(sCopied, null);
				Diagram.ClearSelection();
				foreach (object n in dict.Copies.Nodes)
				{
					Node node = Diagram.PartManager.FindNodeForData(n, Model);
					if (node != null)
						node.IsSelected = true;
				}
				foreach (object l in dict.Copies.Links)
				{
					Link link = Diagram.PartManager.FindLinkForData(l, Model);
					if (link != null)
						link.IsSelected = true;
				}
				Diagram.RaiseClipboardPasted(new DiagramEventArgs());
				done = true;
			}
			finally
			{
				if (done)
					Model.CommitTransaction("Paste");
				else
					Model.RollbackTransaction();
			}
		}

		public virtual bool CanSelectAll()
		{
			return Diagram != null;
		}

		public virtual void SelectAll()
		{
			if (!CanSelectAll())
				return;
			foreach (Part p in Diagram.Nodes.Cast<Part>().Concat(Diagram.Links).Where(p => p.CanSelect()))
				p.IsSelected = true;
		}

		public virtual bool CanUndo()
		{
			return modifiable && Model.UndoManager != null && Model.UndoManager.CanUndo();
		}

		public virtual void Undo()
		{
			if (CanUndo())
				Model.UndoManager.Undo();
		}

		public virtual bool CanRedo()
		{
			return modifiable && Model.UndoManager != null && Model.UndoManager.CanRedo();
		}

		public virtual void Redo()
		{
			if (CanRedo())
				Model.UndoManager.Redo();
		}
	}
}
