/*
 * Collects chosen items and lines of one diagram into a fragment that can be turned into XML bytes
 * and rebuilt against another diagram under fresh ids. Adding an item also pulls in group members
 * recursively, then any line whose two ends are both in the fragment. Both lists keep the source
 * diagram's order. CreateFromData sets the target diagram only while reading, and an id-mapping
 * handler replaces every nonzero original id with a new one from the target's id provider. After
 * loading, the fragment holds no diagram, so it rejects further additions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramFragment : IDnaSerializable
	{
		private DiagramInfo mDiagram;
		private HashSet<DiagramItem> mItemSet;
		private HashSet<DiagramLine> mLineSet;
		private List<DiagramItem> mItems;
		private List<DiagramLine> mLines;
		/// <summary>
		/// Maps each original id to its newly issued id, kept per id type. It is filled only during
		/// Load, so repeated references to one original id share the same new id.
		/// </summary>
		private Dictionary<string, Dictionary<long, long>> mMappedIdTables;

		public static DiagramFragment CreateFromData(byte[] data, DiagramInfo target)
		{
			if (target == null) throw new ArgumentNullException("target");

			using (MemoryStream stream = new MemoryStream(data))
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.CloseInput = false;
				using (XmlReader xmlReader = XmlReader.Create(stream, settings))
				{
					DnaXmlDeserializer deserializer = new DnaXmlDeserializer(xmlReader);
					if (deserializer.RootItemName != "DiagramFragment") throw new ArgumentException("Invalid data.", "data");

					DiagramFragment result = new DiagramFragment();
					// The target is set only for the length of ReadItem, because Load and the id
					// handler need it to build items and issue ids. Clearing it afterwards makes
					// AddItem and AddLine throw.
					result.mDiagram = target;
					deserializer.ReadItem(result);
					result.mDiagram = null;
					return result;
				}
			}
		}

		private DiagramFragment()
		{
		}

		public DiagramFragment(DiagramInfo sourceDiagram)
		{
			if (sourceDiagram == null) throw new ArgumentNullException("sourceDiagram");

			mDiagram = sourceDiagram;
			mItemSet = new HashSet<DiagramItem>();
			mLineSet = new HashSet<DiagramLine>();
			mItems = new List<DiagramItem>();
			mLines = new List<DiagramLine>();
		}

		public IEnumerable<DiagramItem> Items
		{
			get
			{
				foreach (DiagramItem i in mItems) yield return i;
			}
		}

		public IEnumerable<DiagramLine> Lines
		{
			get
			{
				foreach (DiagramLine l in mLines) yield return l;
			}
		}

		public void AddItem(DiagramItem item)
		{
			if (mDiagram == null) throw new InvalidOperationException("This fragment has been restored from serialized data and cannot be modified.");
			if (item == null) throw new ArgumentNullException("item");
			if (mDiagram.Items.Contains(item) == false) throw new ArgumentException("Diagram mismatch.", "item");

			// Gathers the ids of the item and of every group member taken in by this call, so that
			// only lines touching them are considered.
			HashSet<long> addedItemIds = new HashSet<long>();
			addItem(item, addedItemIds);
			addConnectedLines(addedItemIds);
		}

		public void AddLine(DiagramLine line)
		{
			if (mDiagram == null) throw new InvalidOperationException("This fragment has been restored from serialized data and cannot be modified.");
			if (line == null) throw new ArgumentNullException("line");
			if (mDiagram.Lines.Contains(line) == false) throw new ArgumentException("Diagram mismatch.", "line");

			addLine(line);
		}

		public byte[] GetSerializedData()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.CloseOutput = false;
				settings.Encoding = Encoding.UTF8;
				using (XmlWriter xmlWriter = XmlWriter.Create(stream, settings))
				{
					DnaXmlSerializer serializer = new DnaXmlSerializer(xmlWriter, Guid.Empty);
					serializer.WriteItem("DiagramFragment", this);
				}
				return stream.ToArray();
			}
		}

		private void addItem(DiagramItem item, HashSet<long> addedItemIds)
		{
			// An item already held is skipped, which also ends the recursion if groups refer back
			// to one another.
			if (mItemSet.Contains(item)) return;

			mItemSet.Add(item);
			mItems.Insert(getItemIndex(item), item);
			addedItemIds.Add(item.Id);
			if (item.IsGroup)
			{
				DiagramItem subitem;
				foreach (long id in item.SubitemIds)
				{
					if (mDiagram.Items.TryGetById(id, out subitem)) addItem(subitem, addedItemIds);
				}
			}
		}

		private void addLine(DiagramLine line)
		{
			if (mLineSet.Contains(line)) return;

			mLineSet.Add(line);
			mLines.Insert(getLineIndex(line), line);
		}

		/// <summary>
		/// Returns the position of the first held item that lies later in the diagram, which keeps
		/// mItems in diagram order. For example, with held items at diagram positions 2 and 7, an
		/// item at position 5 goes to index 1.
		/// </summary>
		private int getItemIndex(DiagramItem item)
		{
			int mdu = mDiagram.Items.IndexOf(item);
			for (int index = 0; index < mItems.Count; index++)
			{
				if (mDiagram.Items.IndexOf(mItems[index]) > mdu) return index;
			}
			return mItems.Count;
		}

		private int getLineIndex(DiagramLine line)
		{
			int mdu = mDiagram.Lines.IndexOf(line);
			for (int index = 0; index < mLines.Count; index++)
			{
				if (mDiagram.Lines.IndexOf(mLines[index]) > mdu) return index;
			}
			return mLines.Count;
		}

		private void addConnectedLines(HashSet<long> addedItemIds)
		{
			DiagramItem fromItem;
			DiagramItem toItem;
			foreach (DiagramLine line in mDiagram.Lines)
			{
				// A line is taken only when both end items exist in the diagram and are held in
				// the fragment, not only the newly added one. A line leading to an item outside
				// the selection is left out.
				if (addedItemIds.Contains(line.FromItemId) || addedItemIds.Contains(line.ToItemId))
				{
					if (mDiagram.Items.TryGetById(line.FromItemId, out fromItem)
						&& mDiagram.Items.TryGetById(line.ToItemId, out toItem))
					{
						if (mItemSet.Contains(fromItem) && mItemSet.Contains(toItem))
						{
							addLine(line);
						}
					}
				}
			}
		}

		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			SerializationHelper.WriteItemList(context, mItems, "Items");
			SerializationHelper.WriteLineList(context, mLines, "Lines");
		}

		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			// Loading runs on the image library's dispatcher thread. The method re-enters itself
			// there and returns once that synchronous call has finished.
			if (ImageLibrary.Dispatcher.Thread != Thread.CurrentThread)
			{
				ImageLibrary.Dispatcher.Invoke(new Action<IDnaDeserializationContext>(((IDnaSerializable)this).Load), context);
				return;
			}

			IList<DiagramItem> items = null;
			IList<DiagramLine> lines = null;

			try
			{
				// The handler is attached only while the lists are read and is always removed in
				// finally, so the id mapping applies to this fragment's content alone.
				context.MappingId += context_MappingId;

				mMappedIdTables = new Dictionary<string, Dictionary<long, long>>();
				string itemName;
				while ((itemName = context.NextItem()) != null)
				{
					switch (itemName)
					{
						case "Items":
							{
								items = SerializationHelper.ReadItemList(context, mDiagram);
								break;
							}
						case "Lines":
							{
								lines = SerializationHelper.ReadLineList(context, mDiagram);
								break;
							}
						default:
							Debug.Assert(false, "Unexpected item.");
							break;
					}
				}
			}
			finally
			{
				context.MappingId -= context_MappingId;
			}
			
			// Maps the new item ids to their items, so the group and line fixups resolve
			// references only within the fragment. Add throws if two items share an id.
			Dictionary<long, DiagramItem> itemTable = new Dictionary<long, DiagramItem>();

			mItems = new List<DiagramItem>();
			mLines = new List<DiagramLine>();
			mItemSet = new HashSet<DiagramItem>();
			mLineSet = new HashSet<DiagramLine>();
			if (items != null)
			{
				foreach (DiagramItem item in items)
				{
					mItems.Add(item);
					mItemSet.Add(item);
					itemTable.Add(item.Id, item);
				}
			}
			if (lines != null)
			{
				foreach (DiagramLine line in lines)
				{
					mLines.Add(line);
					mLineSet.Add(line);
				}
			}

			// Group members are resolved only from the fragment's own items; an id that is not
			// among them resolves to null.
			SerializationHelper.FixupGroups(mItemSet, id =>
			{
				DiagramItem result;
				if (itemTable.TryGetValue(id, out result)) return result;
                return null;
			});
			SerializationHelper.FixupLines(mLineSet, id => itemTable.ContainsKey(id));
		}

		void context_MappingId(object sender, MappingIdEventArgs e)
		{
			Dictionary<long, long> table;
			long mappedValue;

			IdPair idPair = e.OriginalIdPair;
			// A zero id stays zero and takes no new id.
			if (idPair.Value == 0)
			{
				e.NewId = e.OriginalIdPair.Value;
			}
			else
			{
				if (mMappedIdTables.TryGetValue(e.OriginalIdPair.IdType, out table) == false)
				{
					table = new Dictionary<long, long>();
					mMappedIdTables.Add(e.OriginalIdPair.IdType, table);
				}

				if (table.TryGetValue(e.OriginalIdPair.Value, out mappedValue) == false)
				{
					mappedValue = mDiagram.IdProvider.NewId(e.OriginalIdPair.IdType);
					table.Add(e.OriginalIdPair.Value, mappedValue);
				}

				e.NewId = mappedValue;
			}

			e.Handled = true;
		}
	}
}
