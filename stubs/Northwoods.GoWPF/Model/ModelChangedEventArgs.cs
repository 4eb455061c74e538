/*
 * Stand-in for Northwoods GoXam's ModelChangedEventArgs, ModelChange and IChangeDataValue
 * (Northwoods.GoXam.Model). A ModelChangedEventArgs records one change of a model or of a data
 * object: what kind of change, the data it touched, the property name and the old and new values
 * and parameters. It is also an undoable edit: undoing or redoing hands it back to its model, or,
 * without a model, to the data itself when the data implements IChangeDataValue.
 */
using System;
using System.ComponentModel;

namespace Northwoods.GoXam.Model
{
	/// <summary>
	/// The kinds of change a model reports through ModelChanged.
	/// </summary>
	public enum ModelChange
	{
		/// <summary>A property of a data object (or of the model when Data is the model) changed.</summary>
		Property,
		AddedNode,
		RemovedNode,
		AddedLink,
		RemovedLink,
		ChangedNodesSource,
		ChangedLinksSource,
		StartedTransaction,
		CommittedTransaction,
		RolledBackTransaction,
		FinishedUndo,
		FinishedRedo,
		InvalidateRelationships
	}

	/// <summary>
	/// Implemented by data objects that can apply a recorded property change themselves.
	/// </summary>
	public interface IChangeDataValue
	{
		void ChangeDataValue(ModelChangedEventArgs e, bool undo);
	}

	/// <summary>
	/// One recorded change, raised by models and by data objects through PropertyChanged.
	/// </summary>
	public class ModelChangedEventArgs : PropertyChangedEventArgs, IUndoableEdit
	{
		/// <summary>A property change of the given data object.</summary>
		public ModelChangedEventArgs(string propertyName, object data, object oldValue, object newValue)
			: base(propertyName)
		{
			Change = ModelChange.Property;
			Data = data;
			OldValue = oldValue;
			NewValue = newValue;
		}

		/// <summary>A change of the given kind made to the given model.</summary>
		public ModelChangedEventArgs(IDiagramModel model, ModelChange change, object data, object oldValue, object newValue)
			: this(change.ToString(), data, oldValue, newValue)
		{
			Model = model;
			Change = change;
		}

		/// <summary>A change of the given kind, named by propertyName, made to the given model.</summary>
		public ModelChangedEventArgs(IDiagramModel model, ModelChange change, string propertyName, object data, object oldValue, object newValue)
			: this(propertyName, data, oldValue, newValue)
		{
			Model = model;
			Change = change;
		}

		/// <summary>Copies every field of another change.</summary>
		public ModelChangedEventArgs(ModelChangedEventArgs e)
			: base(e == null ? null : e.PropertyName)
		{
			if (e == null)
				throw new ArgumentNullException("e");
			Model = e.Model;
			Change = e.Change;
			Data = e.Data;
			OldValue = e.OldValue;
			OldParam = e.OldParam;
			NewValue = e.NewValue;
			NewParam = e.NewParam;
			IsUndoable = e.IsUndoable;
		}

		public IDiagramModel Model { get; set; }

		/// <summary>False for a relayed plain property change, which has no values to undo.</summary>
		internal bool IsUndoable { get; set; } = true;
		public ModelChange Change { get; set; }
		public object Data { get; set; }
		public object OldValue { get; set; }
		public object OldParam { get; set; }
		public object NewValue { get; set; }
		public object NewParam { get; set; }

		/// <summary>The old value when undoing, the new value otherwise.</summary>
		public object GetValue(bool undo)
		{
			return undo ? OldValue : NewValue;
		}

		/// <summary>The old parameter when undoing, the new parameter otherwise.</summary>
		public object GetParam(bool undo)
		{
			return undo ? OldParam : NewParam;
		}

		#region IUndoableEdit

		public void Clear()
		{
			Data = null;
			OldValue = null;
			OldParam = null;
			NewValue = null;
			NewParam = null;
		}

		public bool CanUndo()
		{
			return Model != null || Data is IChangeDataValue;
		}

		public void Undo()
		{
			apply(true);
		}

		public bool CanRedo()
		{
			return Model != null || Data is IChangeDataValue;
		}

		public void Redo()
		{
			apply(false);
		}

		void apply(bool undo)
		{
			if (Model != null)
				Model.ChangeModel(this, undo);
			else if (Data is IChangeDataValue value)
				value.ChangeDataValue(this, undo);
		}

		#endregion

		public override string ToString()
		{
			return Change + " " + PropertyName + ": " + OldValue + " -> " + NewValue;
		}
	}
}
