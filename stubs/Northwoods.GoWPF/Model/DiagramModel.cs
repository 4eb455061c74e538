/*
 * Stand-in for Northwoods GoXam's model base (Northwoods.GoXam.Model.DiagramModel): what every
 * model shares. It raises Changed for every change, owns the undo manager (which records those
 * changes), runs transactions through it, and replays a recorded change when it is undone or
 * redone: a property change goes to ChangeDataValue, an added or removed node or link is taken out
 * of or put back into its source list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Northwoods.GoXam.Model
{
	public abstract class DiagramModel : INotifyPropertyChanged
	{
		private UndoManager mUndoManager;
		private bool mIsModified;

		protected DiagramModel()
		{
			Modifiable = false;
			DataFormat = GetType().FullName;
		}

		public event EventHandler<ModelChangedEventArgs> Changed;
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>The clipboard and drag-and-drop format of copied data.</summary>
		public string DataFormat { get; set; }

		public bool Modifiable { get; set; }

		public bool SkipsUndoManager { get; set; }

		/// <summary>Set by every recorded change; cleared by the owner after saving.</summary>
		public bool IsModified
		{
			get { return mIsModified; }
			set
			{
				if (mIsModified != value)
				{
					mIsModified = value;
					var h = PropertyChanged;
					if (h != null)
						h(this, new PropertyChangedEventArgs("IsModified"));
				}
			}
		}

		public UndoManager UndoManager
		{
			get { return mUndoManager; }
			set
			{
				if (mUndoManager == value)
					return;
				if (mUndoManager != null)
					mUndoManager.RemoveModel((IDiagramModel)this);
				mUndoManager = value;
				if (mUndoManager != null)
					mUndoManager.AddModel((IDiagramModel)this);
			}
		}

		/// <summary>Setting true gives the model a new UndoManager, false removes it.</summary>
		public bool HasUndoManager
		{
			get { return mUndoManager != null; }
			set
			{
				if (value && mUndoManager == null)
					UndoManager = new UndoManager();
				else if (!value)
					UndoManager = null;
			}
		}

		public bool StartTransaction(string tname)
		{
			return mUndoManager != null && mUndoManager.StartTransaction(tname);
		}

		public bool CommitTransaction(string tname)
		{
			return mUndoManager != null && mUndoManager.CommitTransaction(tname);
		}

		public bool RollbackTransaction()
		{
			return mUndoManager != null && mUndoManager.RollbackTransaction();
		}

		/// <summary>
		/// Raises Changed; every change but the transaction and undo markers marks the model as
		/// modified.
		/// </summary>
		public virtual void RaiseChanged(ModelChangedEventArgs e)
		{
			if (e == null)
				throw new ArgumentNullException("e");
			if (e.Model == null)
				e.Model = (IDiagramModel)this;
			switch (e.Change)
			{
				case ModelChange.StartedTransaction:
				case ModelChange.CommittedTransaction:
				case ModelChange.RolledBackTransaction:
				case ModelChange.InvalidateRelationships:
					break;
				default:
					IsModified = true;
					break;
			}
			var h = Changed;
			if (h != null)
				h(this, e);
		}

		/// <summary>Raises a property change of the given data (or of this model).</summary>
		public void RaisePropertyChanged(string propertyName, object data, object oldValue, object newValue)
		{
			RaiseChanged(new ModelChangedEventArgs(propertyName, data, oldValue, newValue) { Model = (IDiagramModel)this });
			if (data == this)
			{
				var h = PropertyChanged;
				if (h != null)
					h(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public void RaisePropertyChanged(string propertyName, object data, object oldValue, object oldParam, object newValue, object newParam)
		{
			RaiseChanged(new ModelChangedEventArgs(propertyName, data, oldValue, newValue) { Model = (IDiagramModel)this, OldParam = oldParam, NewParam = newParam });
			if (data == this)
			{
				var h = PropertyChanged;
				if (h != null)
					h(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>Replays a recorded change in the given direction.</summary>
		public virtual void ChangeModel(ModelChangedEventArgs e, bool undo)
		{
			if (e == null)
				throw new ArgumentNullException("e");
			switch (e.Change)
			{
				case ModelChange.Property:
					if (e.Data == this)
						SetPropertyValue(this, e.PropertyName, e.GetValue(undo));
					else
						ChangeDataValue(e, undo);
					break;
				case ModelChange.AddedNode:
				case ModelChange.RemovedNode:
					replayListChange(NodesSourceList, e, undo, e.Change == ModelChange.AddedNode);
					break;
				case ModelChange.AddedLink:
				case ModelChange.RemovedLink:
					replayListChange(LinksSourceList, e, undo, e.Change == ModelChange.AddedLink);
					break;
				case ModelChange.ChangedNodesSource:
					SetPropertyValue(this, "NodesSource", e.GetValue(undo));
					break;
				case ModelChange.ChangedLinksSource:
					SetPropertyValue(this, "LinksSource", e.GetValue(undo));
					break;
			}
		}

		/// <summary>
		/// Applies a recorded property change to its data: data that implements IChangeDataValue
		/// applies it itself, other data gets the property set by name.
		/// </summary>
		protected virtual void ChangeDataValue(ModelChangedEventArgs e, bool undo)
		{
			if (e == null)
				throw new ArgumentNullException("e");
			IChangeDataValue data = e.Data as IChangeDataValue;
			if (data != null)
				data.ChangeDataValue(e, undo);
			else if (e.Data != null)
				SetPropertyValue(e.Data, e.PropertyName, e.GetValue(undo));
		}

		internal abstract IList NodesSourceList { get; }
		internal abstract IList LinksSourceList { get; }

		private static void replayListChange(IList list, ModelChangedEventArgs e, bool undo, bool added)
		{
			if (list == null || e.Data == null)
				return;
			// Undoing an addition and redoing a removal take the data out; the other two put it
			// back where it was.
			bool remove = added == undo;
			if (remove)
			{
				list.Remove(e.Data);
			}
			else if (!list.Contains(e.Data))
			{
				object param = added ? e.NewParam : e.OldParam;
				int index = param is int ? (int)param : -1;
				if (index >= 0 && index <= list.Count)
					list.Insert(index, e.Data);
				else
					list.Add(e.Data);
			}
		}

		#region Property paths

		/// <summary>Reads a (dotted) property path of an object; an empty path gives the object.</summary>
		protected internal static object GetPropertyValue(object obj, string path)
		{
			if (string.IsNullOrEmpty(path))
				return obj;
			foreach (string name in path.Split('.'))
			{
				if (obj == null)
					return null;
				PropertyInfo pi = obj.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (pi == null)
					return null;
				obj = pi.GetValue(obj, null);
			}
			return obj;
		}

		/// <summary>Sets a (dotted) property path of an object; a path that does not resolve is ignored.</summary>
		protected internal static void SetPropertyValue(object obj, string path, object value)
		{
			if (obj == null || string.IsNullOrEmpty(path))
				return;
			int dot = path.LastIndexOf('.');
			if (dot >= 0)
			{
				obj = GetPropertyValue(obj, path.Substring(0, dot));
				path = path.Substring(dot + 1);
				if (obj == null)
					return;
			}
			PropertyInfo pi = obj.GetType().GetProperty(path, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (pi != null && pi.CanWrite)
				pi.SetValue(obj, value, null);
		}

		#endregion
	}
}
