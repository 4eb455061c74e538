/*
 * Stand-in for Northwoods GoXam's GraphLinksModel<NodeType, NodeKey, PortKey, LinkType>
 * (Northwoods.GoXam.Model): a model of node data and link data held in two source lists. Keys,
 * categories, group membership and link ends are read through the protected Find... methods and
 * written through the Modify... methods; by default these read and write the properties named by
 * the ...Path settings. The model watches both source lists and every data object in them and
 * raises Changed for each addition, removal and property change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Northwoods.GoXam.Model
{
	/// <summary>
	/// Keeps private lists of the node and link data in step with the two source lists. Setting a
	/// source moves the event handlers from the old source and its data to the new ones. Each
	/// collection change of a notifying source, and each insert or delete on a source that does not
	/// notify, reruns a diff that raises the node or link added and removed changes, with the old
	/// or new index as parameter. Lookups by key scan the private lists one by one. Copying clones
	/// the data, maps each old key to its copy's key, rewrites group membership and link ends
	/// through that map, and, for AddCollectionCopy, inserts the copies.
	/// </summary>
	public class GraphLinksModel<NodeType, NodeKey, PortKey, LinkType> : DiagramModel, ISubGraphModel
	{
		private IEnumerable mNodesSource;
		private IEnumerable mLinksSource;
		private readonly List<NodeType> mNodes = new List<NodeType>();
		private readonly List<LinkType> mLinks = new List<LinkType>();

		public GraphLinksModel()
		{
			ValidCycle = ValidCycle.All;
			ValidUnconnectedLinks = ValidUnconnectedLinks.None;
			NodeKeyIsNodeData = true;
			NodesSource = new System.Collections.ObjectModel.ObservableCollection<NodeType>();
			LinksSource = new System.Collections.ObjectModel.ObservableCollection<LinkType>();
		}

		#region Settings

		public string NodeKeyPath { get; set; }
		public bool NodeKeyIsNodeData { get; set; }
		public string NodeCategoryPath { get; set; }
		public string NodeIsGroupPath { get; set; }
		public string GroupNodePath { get; set; }
		public string MemberNodesPath { get; set; }
		public string LinkFromPath { get; set; }
		public string LinkToPath { get; set; }
		public string LinkFromParameterPath { get; set; }
		public string LinkToParameterPath { get; set; }
		public string LinkCategoryPath { get; set; }
		public ValidCycle ValidCycle { get; set; }
		public ValidUnconnectedLinks ValidUnconnectedLinks { get; set; }

		#endregion

		#region Sources

		/// <summary>The node data; an INotifyCollectionChanged source is watched for changes.</summary>
		public IEnumerable NodesSource
		{
			get { return mNodesSource; }
			set
			{
				if (mNodesSource == value)
					return;
				IEnumerable old = mNodesSource;
				unhookSource(old, nodesSource_CollectionChanged);
				foreach (NodeType n in mNodes)
					unhookData(n, nodeData_PropertyChanged);
				mNodes.Clear();
				mNodesSource = value;
				if (value != null)
				{
					foreach (NodeType n in value.OfType<NodeType>())
					{
						mNodes.Add(n);
						hookData(n, nodeData_PropertyChanged);
					}
				}
				hookSource(value, nodesSource_CollectionChanged);
				RaiseChanged(new ModelChangedEventArgs(this, ModelChange.ChangedNodesSource, "NodesSource", this, old, value));
			}
		}

		/// <summary>The link data; an INotifyCollectionChanged source is watched for changes.</summary>
		public IEnumerable LinksSource
		{
			get { return mLinksSource; }
			set
			{
				if (mLinksSource == value)
					return;
				IEnumerable old = mLinksSource;
				unhookSource(old, linksSource_CollectionChanged);
				foreach (LinkType l in mLinks)
					unhookData(l, linkData_PropertyChanged);
				mLinks.Clear();
				mLinksSource = value;
				if (value != null)
				{
					foreach (LinkType l in value.OfType<LinkType>())
					{
						mLinks.Add(l);
						hookData(l, linkData_PropertyChanged);
					}
				}
				hookSource(value, linksSource_CollectionChanged);
				RaiseChanged(new ModelChangedEventArgs(this, ModelChange.ChangedLinksSource, "LinksSource", this, old, value));
			}
		}

		internal override IList NodesSourceList { get { return mNodesSource as IList; } }
		internal override IList LinksSourceList { get { return mLinksSource as IList; } }

		private static void hookSource(IEnumerable source, NotifyCollectionChangedEventHandler handler)
		{
			var ncc = source as INotifyCollectionChanged;
			if (ncc != null)
				ncc.CollectionChanged += handler;
		}

		private static void unhookSource(IEnumerable source, NotifyCollectionChangedEventHandler handler)
		{
			var ncc = source as INotifyCollectionChanged;
			if (ncc != null)
				ncc.CollectionChanged -= handler;
		}

		private static void hookData(object data, PropertyChangedEventHandler handler)
		{
			var npc = data as INotifyPropertyChanged;
			if (npc != null)
				npc.PropertyChanged += handler;
		}

		private static void unhookData(object data, PropertyChangedEventHandler handler)
		{
			var npc = data as INotifyPropertyChanged;
			if (npc != null)
				npc.PropertyChanged -= handler;
		}

		private void nodesSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			syncNodes();
		}

		private void linksSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			syncLinks();
		}

		/// <summary>
		/// Compares the source with the data known so far and reports each removal and addition,
		/// with the data's index as parameter so undo and redo put it back in place.
		/// </summary>
		private void syncNodes()
		{
			List<NodeType> now = mNodesSource != null ? mNodesSource.OfType<NodeType>().ToList() : new List<NodeType>();
			foreach (NodeType n in mNodes.ToList())
			{
				if (!now.Contains(n))
				{
					int index = mNodes.IndexOf(n);
					mNodes.Remove(n);
					unhookData(n, nodeData_PropertyChanged);
					RaiseChanged(new ModelChangedEventArgs(this, ModelChange.RemovedNode, n, n, null) { OldParam = index });
				}
			}
			for (int i = 0; i < now.Count; i++)
			{
				NodeType n = now[i];
				if (!mNodes.Contains(n))
				{
					mNodes.Insert(Math.Min(i, mNodes.Count), n);
					hookData(n, nodeData_PropertyChanged);
					RaiseChanged(new ModelChangedEventArgs(this, ModelChange.AddedNode, n, null, n) { NewParam = i });
				}
			}
		}

		private void syncLinks()
		{
			List<LinkType> now = mLinksSource != null ? mLinksSource.OfType<LinkType>().ToList() : new List<LinkType>();
			foreach (LinkType l in mLinks.ToList())
			{
				if (!now.Contains(l))
				{
					int index = mLinks.IndexOf(l);
					mLinks.Remove(l);
					unhookData(l, linkData_PropertyChanged);
					RaiseChanged(new ModelChangedEventArgs(this, ModelChange.RemovedLink, l, l, null) { OldParam = index });
				}
			}
			for (int i = 0; i < now.Count; i++)
			{
				LinkType l = now[i];
				if (!mLinks.Contains(l))
				{
					mLinks.Insert(Math.Min(i, mLinks.Count), l);
					hookData(l, linkData_PropertyChanged);
					RaiseChanged(new ModelChangedEventArgs(this, ModelChange.AddedLink, l, null, l) { NewParam = i });
				}
			}
		}

		private void nodeData_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			HandleNodePropertyChanged(sender, e);
		}

		private void linkData_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			HandleLinkPropertyChanged(sender, e);
		}

		/// <summary>
		/// Relays a property change of node data as a model change. Only a ModelChangedEventArgs
		/// carries the values that undo needs; a plain change is reported but not recorded.
		/// Changes of the key, category and group settings also invalidate relationships.
		/// </summary>
		protected virtual void HandleNodePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			relayDataChange(sender, e);
			if (e != null && (e.PropertyName == NodeKeyPath || e.PropertyName == GroupNodePath || e.PropertyName == MemberNodesPath
				|| e.PropertyName == NodeIsGroupPath || e.PropertyName == NodeCategoryPath))
				RaiseChanged(new ModelChangedEventArgs(this, ModelChange.InvalidateRelationships, e.PropertyName, sender, null, null));
		}

		/// <summary>
		/// Relays a property change of link data as a model change; changes of the link ends also
		/// invalidate relationships.
		/// </summary>
		protected virtual void HandleLinkPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			relayDataChange(sender, e);
			if (e != null && (e.PropertyName == LinkFromPath || e.PropertyName == LinkToPath || e.PropertyName == LinkFromParameterPath
				|| e.PropertyName == LinkToParameterPath || e.PropertyName == LinkCategoryPath))
				RaiseChanged(new ModelChangedEventArgs(this, ModelChange.InvalidateRelationships, e.PropertyName, sender, null, null));
		}

		private void relayDataChange(object sender, PropertyChangedEventArgs e)
		{
			if (e == null)
				return;
			var mce = e as ModelChangedEventArgs;
			ModelChangedEventArgs relay;
			if (mce != null)
				relay = new ModelChangedEventArgs(mce) { Model = this, Data = mce.Data ?? sender };
			else
				relay = new ModelChangedEventArgs(e.PropertyName, sender, null, null) { Model = this, IsUndoable = false };
			RaiseChanged(relay);
		}

		#endregion

		#region Find and Modify

		protected virtual NodeKey FindKeyForNode(NodeType nodedata)
		{
			if (NodeKeyIsNodeData && string.IsNullOrEmpty(NodeKeyPath))
				return (NodeKey)(object)nodedata;
			return cast<NodeKey>(GetPropertyValue(nodedata, NodeKeyPath));
		}

		protected virtual string FindCategoryForNode(NodeType nodedata)
		{
			return string.IsNullOrEmpty(NodeCategoryPath) ? string.Empty : (GetPropertyValue(nodedata, NodeCategoryPath) as string ?? string.Empty);
		}

		protected virtual bool FindIsGroupForNode(NodeType nodedata)
		{
			return !string.IsNullOrEmpty(NodeIsGroupPath) && GetPropertyValue(nodedata, NodeIsGroupPath) is bool b && b;
		}

		protected virtual NodeKey FindGroupKeyForNode(NodeType nodedata)
		{
			return string.IsNullOrEmpty(GroupNodePath) ? default(NodeKey) : cast<NodeKey>(GetPropertyValue(nodedata, GroupNodePath));
		}

		protected virtual IEnumerable FindMemberNodeKeysForNode(NodeType nodedata)
		{
			return string.IsNullOrEmpty(MemberNodesPath) ? null : GetPropertyValue(nodedata, MemberNodesPath) as IEnumerable;
		}

		protected virtual string FindCategoryForLink(LinkType linkdata)
		{
			return string.IsNullOrEmpty(LinkCategoryPath) ? string.Empty : (GetPropertyValue(linkdata, LinkCategoryPath) as string ?? string.Empty);
		}

		protected virtual NodeKey FindFromNodeKeyForLink(LinkType linkdata)
		{
			return cast<NodeKey>(GetPropertyValue(linkdata, LinkFromPath));
		}

		protected virtual NodeKey FindToNodeKeyForLink(LinkType linkdata)
		{
			return cast<NodeKey>(GetPropertyValue(linkdata, LinkToPath));
		}

		protected virtual PortKey FindFromParameterForLink(LinkType linkdata)
		{
			return string.IsNullOrEmpty(LinkFromParameterPath) ? default(PortKey) : cast<PortKey>(GetPropertyValue(linkdata, LinkFromParameterPath));
		}

		protected virtual PortKey FindToParameterForLink(LinkType linkdata)
		{
			return string.IsNullOrEmpty(LinkToParameterPath) ? default(PortKey) : cast<PortKey>(GetPropertyValue(linkdata, LinkToParameterPath));
		}

		protected virtual bool IsEqualPortParameters(PortKey a, PortKey b)
		{
			return EqualityComparer<PortKey>.Default.Equals(a, b);
		}

		protected virtual void ModifyNodeKey(NodeType nodedata, NodeKey key)
		{
			SetPropertyValue(nodedata, NodeKeyPath, key);
		}

		protected virtual void ModifyGroupNodeKey(NodeType nodedata, NodeKey groupkey)
		{
			SetPropertyValue(nodedata, GroupNodePath, groupkey);
		}

		protected virtual void ModifyMemberNodeKeys(NodeType nodedata, IEnumerable membernodekeys)
		{
			SetPropertyValue(nodedata, MemberNodesPath, membernodekeys);
		}

		protected virtual void ModifyLinkFromPort(LinkType linkdata, NodeKey nodekey, PortKey portparam)
		{
			SetPropertyValue(linkdata, LinkFromPath, nodekey);
			SetPropertyValue(linkdata, LinkFromParameterPath, portparam);
		}

		protected virtual void ModifyLinkToPort(LinkType linkdata, NodeKey nodekey, PortKey portparam)
		{
			SetPropertyValue(linkdata, LinkToPath, nodekey);
			SetPropertyValue(linkdata, LinkToParameterPath, portparam);
		}

		private static T cast<T>(object value)
		{
			if (value is T)
				return (T)value;
			if (value == null)
				return default(T);
			try
			{
				return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (InvalidCastException)
			{
				return default(T);
			}
		}

		#endregion

		#region Lookup

		public bool ContainsNode(NodeType nodedata) { return nodedata != null && mNodes.Contains(nodedata); }
		public bool ContainsLink(LinkType linkdata) { return linkdata != null && mLinks.Contains(linkdata); }

		public NodeType FindNodeByKey(NodeKey key)
		{
			foreach (NodeType n in mNodes)
				if (EqualityComparer<NodeKey>.Default.Equals(FindKeyForNode(n), key))
					return n;
			return default(NodeType);
		}

		public NodeType GetGroupForNode(NodeType nodedata)
		{
			if (nodedata == null)
				return default(NodeType);
			NodeKey key = FindGroupKeyForNode(nodedata);
			return EqualityComparer<NodeKey>.Default.Equals(key, default(NodeKey)) ? default(NodeType) : FindNodeByKey(key);
		}

		public NodeType GetFromNodeForLink(LinkType linkdata) { return linkdata == null ? default(NodeType) : FindNodeByKey(FindFromNodeKeyForLink(linkdata)); }
		public NodeType GetToNodeForLink(LinkType linkdata) { return linkdata == null ? default(NodeType) : FindNodeByKey(FindToNodeKeyForLink(linkdata)); }

		public IEnumerable<LinkType> GetLinksForNode(NodeType nodedata)
		{
			NodeKey key = FindKeyForNode(nodedata);
			return mLinks.Where(l => EqualityComparer<NodeKey>.Default.Equals(FindFromNodeKeyForLink(l), key)
				|| EqualityComparer<NodeKey>.Default.Equals(FindToNodeKeyForLink(l), key)).ToList();
		}

		#endregion

		#region Adding and removing

		/// <summary>
		/// Makes sure the node's key is not used by another node; keys of integer types are
		/// renumbered past the largest key in use. Returns false if the key stays a duplicate.
		/// </summary>
		protected virtual bool MakeNodeKeyUnique(NodeType nodedata)
		{
			if (NodeKeyIsNodeData && string.IsNullOrEmpty(NodeKeyPath))
				return true;
			NodeKey key = FindKeyForNode(nodedata);
			bool taken = mNodes.Any(n => !ReferenceEquals(n, nodedata) && EqualityComparer<NodeKey>.Default.Equals(FindKeyForNode(n), key));
			if (!taken)
				return true;
			if (typeof(NodeKey) == typeof(long) || typeof(NodeKey) == typeof(int))
			{
				long max = mNodes.Select(n => Convert.ToInt64(FindKeyForNode(n), System.Globalization.CultureInfo.InvariantCulture)).DefaultIfEmpty(0).Max();
				ModifyNodeKey(nodedata, cast<NodeKey>(max + 1));
				return true;
			}
			return false;
		}

		public void AddNode(NodeType nodedata)
		{
			if (nodedata == null || ContainsNode(nodedata))
				return;
			MakeNodeKeyUnique(nodedata);
			InsertNode(nodedata);
		}

		/// <summary>Puts node data into the nodes source.</summary>
		protected virtual void InsertNode(NodeType nodedata)
		{
			IList list = NodesSourceList;
			if (list == null)
				throw new InvalidOperationException("NodesSource is not a list");
			list.Add(nodedata);
			if (!(mNodesSource is INotifyCollectionChanged))
				syncNodes();
		}

		/// <summary>Removes node data and the links connected to it.</summary>
		public void RemoveNode(NodeType nodedata)
		{
			if (nodedata == null || !ContainsNode(nodedata))
				return;
			foreach (LinkType l in GetLinksForNode(nodedata))
				RemoveLink(l);
			DeleteNode(nodedata);
		}

		/// <summary>Takes node data out of the nodes source.</summary>
		protected virtual void DeleteNode(NodeType nodedata)
		{
			IList list = NodesSourceList;
			if (list == null)
				throw new InvalidOperationException("NodesSource is not a list");
			list.Remove(nodedata);
			if (!(mNodesSource is INotifyCollectionChanged))
				syncNodes();
		}

		public void AddLink(LinkType linkdata)
		{
			if (linkdata == null || ContainsLink(linkdata))
				return;
			InsertLink(linkdata);
		}

		/// <summary>Creates link data between two nodes and adds it.</summary>
		public LinkType AddLink(NodeType fromdata, PortKey fromparam, NodeType todata, PortKey toparam)
		{
			return InsertLink(fromdata, fromparam, todata, toparam);
		}

		/// <summary>
		/// Makes new link data for the given ends and adds it. Link data of a type without a
		/// default constructor can only be made by an override.
		/// </summary>
		protected virtual LinkType InsertLink(NodeType fromdata, PortKey fromparam, NodeType todata, PortKey toparam)
		{
			LinkType linkdata = (LinkType)Activator.CreateInstance(typeof(LinkType));
			ModifyLinkFromPort(linkdata, FindKeyForNode(fromdata), fromparam);
			ModifyLinkToPort(linkdata, FindKeyForNode(todata), toparam);
			InsertLink(linkdata);
			return linkdata;
		}

		/// <summary>Puts link data into the links source.</summary>
		protected virtual void InsertLink(LinkType linkdata)
		{
			IList list = LinksSourceList;
			if (list == null)
				throw new InvalidOperationException("LinksSource is not a list");
			list.Add(linkdata);
			if (!(mLinksSource is INotifyCollectionChanged))
				syncLinks();
		}

		public void RemoveLink(LinkType linkdata)
		{
			if (linkdata == null || !ContainsLink(linkdata))
				return;
			DeleteLink(linkdata);
		}

		/// <summary>Takes link data out of the links source.</summary>
		protected virtual void DeleteLink(LinkType linkdata)
		{
			IList list = LinksSourceList;
			if (list == null)
				throw new InvalidOperationException("LinksSource is not a list");
			list.Remove(linkdata);
			if (!(mLinksSource is INotifyCollectionChanged))
				syncLinks();
		}

		public void SetLinkFromPort(LinkType linkdata, NodeType nodedata, PortKey param)
		{
			ModifyLinkFromPort(linkdata, FindKeyForNode(nodedata), param);
		}

		public void SetLinkToPort(LinkType linkdata, NodeType nodedata, PortKey param)
		{
			ModifyLinkToPort(linkdata, FindKeyForNode(nodedata), param);
		}

		/// <summary>Makes the node a member of the group, or of no group when groupdata is null.</summary>
		public void SetGroupNode(NodeType nodedata, NodeType groupdata)
		{
			if (nodedata == null)
				return;
			NodeKey key = groupdata == null ? default(NodeKey) : FindKeyForNode(groupdata);
			ModifyGroupNodeKey(nodedata, key);
		}

		#endregion

		#region Copying

		/// <summary>
		/// Copies node and link data (ICloneable data is cloned) and adds the copies to this
		/// model. Keys are made unique, and group membership and link ends are pointed at the
		/// copies where the group or end node was copied too.
		/// </summary>
		public ICopyDictionary AddCollectionCopy(IDataCollection coll, ICopyDictionary env)
		{
			return copyCollection(coll, true);
		}

		/// <summary>Copies node and link data without adding the copies to any model.</summary>
		public ICopyDictionary MakeCollectionCopy(IDataCollection coll)
		{
			return copyCollection(coll, false);
		}

		/// <summary>
		/// Copies the data of the collection, reading and writing keys through this model's Find
		/// and Modify methods; the copies are added to this model when add is true.
		/// </summary>
		private ICopyDictionary copyCollection(IDataCollection coll, bool add)
		{
			var dict = new CopyDictionary();
			if (coll == null)
				return dict;
			var keyMap = new Dictionary<NodeKey, NodeKey>();
			List<NodeType> sources = coll.Nodes.OfType<NodeType>().ToList();
			foreach (NodeType src in sources)
				dict.AddCopiedNode(src, cloneData(src));
			foreach (NodeType src in sources)
			{
				NodeType copy = (NodeType)dict.FindCopiedNode(src);
				NodeKey oldKey = FindKeyForNode(src);
				if (add)
					MakeNodeKeyUnique(copy);
				NodeKey newKey = FindKeyForNode(copy);
				if (oldKey != null)
					keyMap[oldKey] = newKey;
			}
			// Membership is pointed at the copies; a group that was not copied is left.
			foreach (NodeType src in sources)
			{
				NodeType copy = (NodeType)dict.FindCopiedNode(src);
				NodeKey groupKey = FindGroupKeyForNode(src);
				NodeKey newGroupKey;
				if (groupKey == null || !keyMap.TryGetValue(groupKey, out newGroupKey))
					newGroupKey = default(NodeKey);
				if (!EqualityComparer<NodeKey>.Default.Equals(groupKey, newGroupKey))
					ModifyGroupNodeKey(copy, newGroupKey);
				IEnumerable members = FindMemberNodeKeysForNode(src);
				if (members != null && FindIsGroupForNode(src))
				{
					var newMembers = new List<NodeKey>();
					foreach (NodeKey k in members.OfType<NodeKey>())
					{
						NodeKey nk;
						if (keyMap.TryGetValue(k, out nk))
							newMembers.Add(nk);
					}
					ModifyMemberNodeKeys(copy, newMembers);
				}
				if (add)
					InsertNode(copy);
			}
			foreach (LinkType src in coll.Links.OfType<LinkType>())
			{
				LinkType copy = cloneData(src);
				NodeKey from = FindFromNodeKeyForLink(src);
				NodeKey to = FindToNodeKeyForLink(src);
				NodeKey nfrom, nto;
				if (from != null && keyMap.TryGetValue(from, out nfrom))
					ModifyLinkFromPort(copy, nfrom, FindFromParameterForLink(src));
				if (to != null && keyMap.TryGetValue(to, out nto))
					ModifyLinkToPort(copy, nto, FindToParameterForLink(src));
				dict.AddCopiedLink(src, copy);
				if (add)
					InsertLink(copy);
			}
			return dict;
		}

		private static T cloneData<T>(T data)
		{
			var c = data as ICloneable;
			return c != null ? (T)c.Clone() : data;
		}

		#endregion

		#region IDiagramModel

		bool IDiagramModel.IsNodeData(object nodedata) { return nodedata is NodeType && ContainsNode((NodeType)nodedata); }
		bool IDiagramModel.IsLinkData(object linkdata) { return linkdata is LinkType && ContainsLink((LinkType)linkdata); }
		string IDiagramModel.GetCategoryForNode(object nodedata) { return nodedata is NodeType ? FindCategoryForNode((NodeType)nodedata) : string.Empty; }
		string IDiagramModel.GetCategoryForLink(object linkdata) { return linkdata is LinkType ? FindCategoryForLink((LinkType)linkdata) : string.Empty; }
		bool IDiagramModel.GetIsGroupForNode(object nodedata) { return nodedata is NodeType && FindIsGroupForNode((NodeType)nodedata); }
		object IDiagramModel.GetGroupForNode(object nodedata) { return nodedata is NodeType ? (object)GetGroupForNode((NodeType)nodedata) : null; }
		object IDiagramModel.GetFromNodeForLink(object linkdata) { return linkdata is LinkType ? (object)GetFromNodeForLink((LinkType)linkdata) : null; }
		object IDiagramModel.GetToNodeForLink(object linkdata) { return linkdata is LinkType ? (object)GetToNodeForLink((LinkType)linkdata) : null; }
		object IDiagramModel.GetFromParameterForLink(object linkdata) { return linkdata is LinkType ? (object)FindFromParameterForLink((LinkType)linkdata) : null; }
		object IDiagramModel.GetToParameterForLink(object linkdata) { return linkdata is LinkType ? (object)FindToParameterForLink((LinkType)linkdata) : null; }
		void IDiagramModel.AddNode(object nodedata) { if (nodedata is NodeType) AddNode((NodeType)nodedata); }
		void IDiagramModel.RemoveNode(object nodedata) { if (nodedata is NodeType) RemoveNode((NodeType)nodedata); }
		void IDiagramModel.AddLink(object linkdata) { if (linkdata is LinkType) AddLink((LinkType)linkdata); }
		void IDiagramModel.RemoveLink(object linkdata) { if (linkdata is LinkType) RemoveLink((LinkType)linkdata); }
		object IDiagramModel.AddLink(object fromdata, object fromparam, object todata, object toparam)
		{
			return AddLink((NodeType)fromdata, cast<PortKey>(fromparam), (NodeType)todata, cast<PortKey>(toparam));
		}
		void IDiagramModel.SetLinkFromPort(object linkdata, object nodedata, object portparam)
		{
			if (linkdata is LinkType && nodedata is NodeType)
				SetLinkFromPort((LinkType)linkdata, (NodeType)nodedata, cast<PortKey>(portparam));
		}
		void IDiagramModel.SetLinkToPort(object linkdata, object nodedata, object portparam)
		{
			if (linkdata is LinkType && nodedata is NodeType)
				SetLinkToPort((LinkType)linkdata, (NodeType)nodedata, cast<PortKey>(portparam));
		}
		void ISubGraphModel.SetGroupNode(object nodedata, object groupnodedata)
		{
			if (nodedata is NodeType)
				SetGroupNode((NodeType)nodedata, groupnodedata is NodeType ? (NodeType)groupnodedata : default(NodeType));
		}

		#endregion
	}
}
