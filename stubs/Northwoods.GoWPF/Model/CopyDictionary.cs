/*
 * Stand-in for Northwoods GoXam's IDataCollection and ICopyDictionary (Northwoods.GoXam.Model): a
 * set of node and link data, and the record of a copy (the source data, the copies, and which copy
 * belongs to which source).
 */
using System;
using System.Collections.Generic;

namespace Northwoods.GoXam.Model
{
	public interface IDataCollection
	{
		IEnumerable<object> Nodes { get; }
		IEnumerable<object> Links { get; }
	}

	public interface ICopyDictionary
	{
		IDataCollection SourceCollection { get; }
		IDataCollection Copies { get; }
		object FindCopiedNode(object srcnodedata);
		object FindCopiedLink(object srclinkdata);
	}

	/// <summary>
	/// Node and link data in the order added, without repeats.
	/// </summary>
	[Serializable]
	public class DataCollection : IDataCollection
	{
		private readonly List<object> mNodes = new List<object>();
		private readonly List<object> mLinks = new List<object>();

		public IEnumerable<object> Nodes { get { return mNodes; } }
		public IEnumerable<object> Links { get { return mLinks; } }

		public void AddNode(object nodedata)
		{
			if (nodedata != null && !mNodes.Contains(nodedata))
				mNodes.Add(nodedata);
		}

		public void AddLink(object linkdata)
		{
			if (linkdata != null && !mLinks.Contains(linkdata))
				mLinks.Add(linkdata);
		}
	}

	public class CopyDictionary : ICopyDictionary
	{
		private readonly Dictionary<object, object> mNodeCopies = new Dictionary<object, object>();
		private readonly Dictionary<object, object> mLinkCopies = new Dictionary<object, object>();
		private readonly DataCollection mSource = new DataCollection();
		private readonly DataCollection mCopies = new DataCollection();

		public IDataCollection SourceCollection { get { return mSource; } }
		public IDataCollection Copies { get { return mCopies; } }

		public void AddCopiedNode(object src, object copy)
		{
			mSource.AddNode(src);
			mCopies.AddNode(copy);
			mNodeCopies[src] = copy;
		}

		public void AddCopiedLink(object src, object copy)
		{
			mSource.AddLink(src);
			mCopies.AddLink(copy);
			mLinkCopies[src] = copy;
		}

		public object FindCopiedNode(object srcnodedata)
		{
			object copy;
			return (srcnodedata != null && mNodeCopies.TryGetValue(srcnodedata, out copy)) ? copy : null;
		}

		public object FindCopiedLink(object srclinkdata)
		{
			object copy;
			return (srclinkdata != null && mLinkCopies.TryGetValue(srclinkdata, out copy)) ? copy : null;
		}
	}
}
