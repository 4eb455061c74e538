/*
 * Stand-in for Northwoods GoXam's model interfaces (Northwoods.GoXam.Model): IDiagramModel, what
 * a diagram and its part manager need from a model (node and link data, categories, group
 * membership, link ends, change notification, transactions through the undo manager, replay of
 * recorded changes, copying), and ISubGraphModel, the group-membership calls.
 */
using System;
using System.Collections;

namespace Northwoods.GoXam.Model
{
	public interface IDiagramModel
	{
		IEnumerable NodesSource { get; set; }
		IEnumerable LinksSource { get; set; }
		bool Modifiable { get; set; }
		bool IsModified { get; set; }
		bool SkipsUndoManager { get; set; }
		UndoManager UndoManager { get; set; }
		string DataFormat { get; set; }
		event EventHandler<ModelChangedEventArgs> Changed;

		bool IsNodeData(object nodedata);
		bool IsLinkData(object linkdata);
		string GetCategoryForNode(object nodedata);
		string GetCategoryForLink(object linkdata);
		bool GetIsGroupForNode(object nodedata);
		object GetGroupForNode(object nodedata);
		object GetFromNodeForLink(object linkdata);
		object GetToNodeForLink(object linkdata);
		object GetFromParameterForLink(object linkdata);
		object GetToParameterForLink(object linkdata);

		void AddNode(object nodedata);
		void RemoveNode(object nodedata);
		void AddLink(object linkdata);
		void RemoveLink(object linkdata);
		object AddLink(object fromdata, object fromparam, object todata, object toparam);
		void SetLinkFromPort(object linkdata, object nodedata, object portparam);
		void SetLinkToPort(object linkdata, object nodedata, object portparam);

		/// <summary>Copies the given data into new data objects, adding them to this model.</summary>
		ICopyDictionary AddCollectionCopy(IDataCollection coll, ICopyDictionary env);

		/// <summary>Copies the given data into new data objects without adding them to a model.</summary>
		ICopyDictionary MakeCollectionCopy(IDataCollection coll);

		bool StartTransaction(string tname);
		bool CommitTransaction(string tname);
		bool RollbackTransaction();
		void ChangeModel(ModelChangedEventArgs e, bool undo);
		void RaiseChanged(ModelChangedEventArgs e);
	}

	/// <summary>
	/// Group membership of node data.
	/// </summary>
	public interface ISubGraphModel : IDiagramModel
	{
		void SetGroupNode(object nodedata, object groupnodedata);
	}

	public enum ValidCycle
	{
		All
	}

	public enum ValidUnconnectedLinks
	{
		None,
		Any
	}
}
