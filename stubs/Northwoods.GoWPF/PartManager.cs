/*
 * Stand-in for Northwoods GoXam's PartManager (Northwoods.GoXam): makes and keeps one Node (or
 * Group) for each node data and one Link for each link data of the diagram's model. It follows
 * the model's Changed event, makes parts through MakeNodeForData / MakeLinkForData, puts them into
 * their layers and reports them through OnNodeAdded, OnLinkAdded, OnNodeRemoved and
 * OnLinkRemoved. It also deletes and copies parts by way of the model, and writes link routes
 * back into the link data when UpdatesRouteDataPoints is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Northwoods.GoXam.Model;

namespace Northwoods.GoXam
{
	public class PartManager
	{
		/// <summary>
		/// The Content (and DataContext) of a part: the part and its data, so templates can bind
		/// to "Data.…" and "Part.…".
		/// </summary>
		public class PartBinding : System.ComponentModel.INotifyPropertyChanged
		{
			private Part mPart;
			private object mData;

			public PartBinding(Part part, object data)
			{
				mPart = part;
				mData = data;
			}

			public Part Part
			{
				get { return mPart; }
				private set { mPart = value; raise("Part"); }
			}

			public object Data
			{
				get { return mData; }
				private set { mData = value; raise("Data"); }
			}

			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

			private void raise(string name)
			{
				var h = PropertyChanged;
				if (h != null)
					h(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}

		private readonly Dictionary<object, Node> mNodes = new Dictionary<object, Node>();
		private readonly Dictionary<object, Link> mLinks = new Dictionary<object, Link>();
		private IDiagramModel mModel;

		public Diagram Diagram { get; internal set; }

		/// <summary>When set, route changes are written into the link data by UpdateRouteDataPoints.</summary>
		public bool UpdatesRouteDataPoints { get; set; }

		public IEnumerable<Node> Nodes { get { return mNodes.Values.ToList(); } }
		public IEnumerable<Link> Links { get { return mLinks.Values.ToList(); } }

		#region Following the model

		internal void OnModelChanged(IDiagramModel oldModel, IDiagramModel newModel)
		{
			if (oldModel != null)
				oldModel.Changed -= model_Changed;
			mModel = newModel;
			if (newModel != null)
				newModel.Changed += model_Changed;
			RebuildParts();
		}

		/// <summary>Throws away all parts and makes them again from the model.</summary>
		internal void RebuildParts()
		{
			foreach (Link l in mLinks.Values.ToList())
				RemoveLinkForData(l.Data, mModel);
			foreach (Node n in mNodes.Values.ToList())
				RemoveNodeForData(n.Data, mModel);
			if (mModel == null || Diagram == null)
				return;
			addAllNodes();
			addAllLinks();
		}

		private void addAllNodes()
		{
			if (mModel.NodesSource != null)
				foreach (object n in mModel.NodesSource.Cast<object>().ToList())
					AddNodeForData(n, mModel);
			Diagram.RequestLayoutCompleted();
		}

		private void addAllLinks()
		{
			if (mModel.LinksSource != null)
				foreach (object l in mModel.LinksSource.Cast<object>().ToList())
					AddLinkForData(l, mModel);
			Diagram.RequestLayoutCompleted();
		}

		private void model_Changed(object sender, ModelChangedEventArgs e)
		{
			IDiagramModel model = sender as IDiagramModel ?? e.Model;
			switch (e.Change)
			{
				case ModelChange.AddedNode:
					AddNodeForData(e.Data, model);
					break;
				case ModelChange.RemovedNode:
					RemoveNodeForData(e.Data, model);
					break;
				case ModelChange.AddedLink:
					AddLinkForData(e.Data, model);
					break;
				case ModelChange.RemovedLink:
					RemoveLinkForData(e.Data, model);
					break;
				case ModelChange.ChangedNodesSource:
					foreach (Link l in mLinks.Values.ToList())
						RemoveLinkForData(l.Data, model);
					foreach (Node n in mNodes.Values.ToList())
						RemoveNodeForData(n.Data, model);
					if (Diagram != null)
					{
						addAllNodes();
						addAllLinks();
					}
					break;
				case ModelChange.ChangedLinksSource:
					foreach (Link l in mLinks.Values.ToList())
						RemoveLinkForData(l.Data, model);
					if (Diagram != null)
						addAllLinks();
					break;
				case ModelChange.InvalidateRelationships:
					invalidateRelationships(e.Data, model);
					break;
			}
		}

		/// <summary>
		/// A node whose group-ness or category changed is made again; links re-read their ends.
		/// </summary>
		private void invalidateRelationships(object data, IDiagramModel model)
		{
			Node node = FindNodeForData(data, model);
			if (node != null)
			{
				bool isgroup = model.GetIsGroupForNode(data);
				if ((node is Group) != isgroup || (node.Category ?? string.Empty) != (model.GetCategoryForNode(data) ?? string.Empty))
				{
					bool selected = node.IsSelected;
					RemoveNodeForData(data, model);
					Node made = AddNodeForData(data, model);
					if (made != null && selected)
						made.IsSelected = true;
				}
				foreach (Link l in GetLinksConnected(node))
					l.InvalidateRelationships();
			}
			Link link = FindLinkForData(data, model);
			if (link != null)
				link.InvalidateRelationships();
		}

		#endregion

		#region Finding, making and removing parts

		public Node FindNodeForData(object nodedata, IDiagramModel model)
		{
			Node node;
			return nodedata != null && mNodes.TryGetValue(nodedata, out node) ? node : null;
		}

		public Link FindLinkForData(object linkdata, IDiagramModel model)
		{
			Link link;
			return linkdata != null && mLinks.TryGetValue(linkdata, out link) ? link : null;
		}

		/// <summary>The node for the data, made (and put in its layer) if there is none yet.</summary>
		public Node AddNodeForData(object nodedata, IDiagramModel model)
		{
			if (nodedata == null)
				return null;
			Node node = FindNodeForData(nodedata, model);
			if (node != null)
				return node;
			if (Diagram == null || Diagram.Panel == null)
				return null;
			model = model ?? Diagram.Model;
			bool isgroup = model != null && model.GetIsGroupForNode(nodedata);
			string category = model != null ? model.GetCategoryForNode(nodedata) : string.Empty;
			DataTemplate templ = FindTemplateForNode(nodedata, model, isgroup, false, category);
			node = MakeNodeForData(nodedata, model, isgroup, false, category, templ);
			if (node == null)
				return null;
			node.Diagram = Diagram;
			mNodes[nodedata] = node;
			node.ApplyTemplate();
			NodeLayer layer = Diagram.Panel.FindLayer<NodeLayer>(node.LayerName) ?? Diagram.Panel.FindLayer<NodeLayer>(string.Empty);
			if (layer != null)
				layer.Add(node);
			OnNodeAdded(node);
			Diagram.RequestLayoutCompleted();
			return node;
		}

		/// <summary>The link for the data, made (and put in its layer) if there is none yet.</summary>
		public Link AddLinkForData(object linkdata, IDiagramModel model)
		{
			if (linkdata == null)
				return null;
			Link link = FindLinkForData(linkdata, model);
			if (link != null)
				return link;
			if (Diagram == null || Diagram.Panel == null)
				return null;
			model = model ?? Diagram.Model;
			string category = model != null ? model.GetCategoryForLink(linkdata) : string.Empty;
			DataTemplate templ = FindTemplateForLink(linkdata, model, category);
			link = MakeLinkForData(linkdata, model, templ, category);
			if (link == null)
				return null;
			link.Diagram = Diagram;
			mLinks[linkdata] = link;
			link.ApplyTemplate();
			LinkLayer layer = Diagram.Panel.FindLayer<LinkLayer>(link.LayerName) ?? Diagram.Panel.FindLayer<LinkLayer>(string.Empty);
			if (layer != null)
				layer.Add(link);
			OnLinkAdded(link);
			Diagram.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(link.InvalidateRoute));
			return link;
		}

		public void RemoveNodeForData(object nodedata, IDiagramModel model)
		{
			Node node = FindNodeForData(nodedata, model);
			if (node == null)
				return;
			mNodes.Remove(nodedata);
			node.IsSelected = false;
			NodeLayer layer = node.Layer as NodeLayer;
			if (layer != null)
				layer.Remove(node);
			OnNodeRemoved(node, layer);
		}

		public void RemoveLinkForData(object linkdata, IDiagramModel model)
		{
			Link link = FindLinkForData(linkdata, model);
			if (link == null)
				return;
			mLinks.Remove(linkdata);
			link.IsSelected = false;
			LinkLayer layer = link.Layer as LinkLayer;
			if (layer != null)
				layer.Remove(link);
			OnLinkRemoved(link, layer);
		}

		/// <summary>The template by category from the group or node dictionary, else the single template.</summary>
		protected virtual DataTemplate FindTemplateForNode(object nodedata, IDiagramModel model, bool isgroup, bool islinklabel, string category)
		{
			DataTemplateDictionary dict = isgroup ? Diagram.GroupTemplateDictionary : Diagram.NodeTemplateDictionary;
			DataTemplate templ = dict != null ? dict.FindTemplate(category) : null;
			return templ ?? (isgroup ? Diagram.GroupTemplate ?? Diagram.NodeTemplate : Diagram.NodeTemplate);
		}

		protected virtual DataTemplate FindTemplateForLink(object linkdata, IDiagramModel model, string category)
		{
			DataTemplateDictionary dict = Diagram.LinkTemplateDictionary;
			DataTemplate templ = dict != null ? dict.FindTemplate(category) : null;
			return templ ?? Diagram.LinkTemplate;
		}

		protected virtual Node MakeNodeForData(object nodedata, IDiagramModel model, bool isgroup, bool islinklabel, string category, DataTemplate templ)
		{
			Node node = isgroup ? new Group() : new Node();
			var binding = new PartBinding(node, nodedata);
			node.Content = binding;
			node.DataContext = binding;
			node.ContentTemplate = templ;
			node.IsLinkLabel = islinklabel;
			if (!string.IsNullOrEmpty(category))
				node.Category = category;
			return node;
		}

		protected virtual Link MakeLinkForData(object linkdata, IDiagramModel model, DataTemplate templ, string category)
		{
			var link = new Link();
			var binding = new PartBinding(link, linkdata);
			link.Content = binding;
			link.DataContext = binding;
			link.ContentTemplate = templ;
			if (!string.IsNullOrEmpty(category))
				link.Category = category;
			return link;
		}

		protected virtual void OnNodeAdded(Node node)
		{
		}

		protected virtual void OnNodeRemoved(Node node, NodeLayer layer)
		{
			foreach (Adornment a in node.Adornments)
				node.SetAdornment(a.Category, null);
		}

		protected virtual void OnLinkAdded(Link link)
		{
		}

		protected virtual void OnLinkRemoved(Link link, LinkLayer layer)
		{
			foreach (Adornment a in link.Adornments)
				link.SetAdornment(a.Category, null);
		}

		/// <summary>The links whose from or to node is the given node.</summary>
		public IEnumerable<Link> GetLinksConnected(Node node)
		{
			if (node == null || mModel == null)
				return Enumerable.Empty<Link>();
			object data = node.Data;
			return mLinks.Values.Where(l => l.Data != null && (Equals(mModel.GetFromNodeForLink(l.Data), data) || Equals(mModel.GetToNodeForLink(l.Data), data))).ToList();
		}

		#endregion

		#region Routes

		internal void CallUpdateRouteDataPoints(Link link)
		{
			UpdateRouteDataPoints(link);
		}

		/// <summary>Writes the route of the link into its data; nothing by default.</summary>
		protected virtual void UpdateRouteDataPoints(Link link)
		{
		}

		#endregion

		#region Deleting and copying

		/// <summary>Removes the data of the parts from the model (a node's links go with it).</summary>
		public virtual void DeleteParts(IEnumerable<Part> coll)
		{
			if (coll == null || mModel == null)
				return;
			foreach (Part part in coll.ToList())
			{
				if (part == null || part.Data == null)
					continue;
				if (part is Link)
					mModel.RemoveLink(part.Data);
				else if (part is Node && !(part is Adornment))
					mModel.RemoveNode(part.Data);
			}
		}

		/// <summary>
		/// Copies the data of the parts (and of the links between copied nodes are not added
		/// unless they are among the parts). The copies are added to destmodel when it is given.
		/// </summary>
		public virtual ICopyDictionary CopyParts(IEnumerable<Part> coll, IDiagramModel destmodel)
		{
			var data = new DataCollection();
			if (coll != null)
			{
				foreach (Part part in coll)
				{
					if (part == null || part.Data == null)
						continue;
					if (part is Link)
						data.AddLink(part.Data);
					else if (part is Node)
						data.AddNode(part.Data);
				}
			}
			IDiagramModel model = mModel ?? (Diagram != null ? Diagram.Model : null);
			if (destmodel != null)
				return destmodel.AddCollectionCopy(data, null);
			if (model != null)
				return model.MakeCollectionCopy(data);
			return new CopyDictionary();
		}

		#endregion
	}
}
