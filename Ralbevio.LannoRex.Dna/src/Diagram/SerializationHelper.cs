/*
 * Saves and loads lists of diagram items and lines through the Dna serialization contexts, and
 * repairs the group and line id references among the loaded objects. On save, each element is
 * written under its type name with a leading "Diagram" removed. On load, that name is looked up in
 * a table of constructors, built once by reflection, to create an empty element that the context
 * then fills. Names not in the table create nothing, so those elements are left out of the result.
 * FixupGroups and FixupLines resolve ids only through the callbacks they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Diagram
{
    internal static class SerializationHelper
    {
        /// <summary>
        /// Keyed by the type name with a leading "Diagram" removed; null until ensureTypeTables
        /// first runs.
        /// </summary>
        private static Dictionary<string, System.Reflection.ConstructorInfo> mItemTypeTable;
        private static Dictionary<string, System.Reflection.ConstructorInfo> mLineTypeTable;

		/// <summary>
		/// Scans every type in the DiagramInfo assembly once. A concrete type qualifies only if it
		/// has a non-public instance constructor taking (DiagramInfo, bool), and DiagramItem itself
		/// is excluded from the item table. Both tables are published only after the scan finishes,
		/// so an exception leaves them null and the next call scans again.
		/// </summary>
		private static void ensureTypeTables()
        {
			if (mItemTypeTable == null)
            {
				Dictionary<string, System.Reflection.ConstructorInfo> itemTable = new Dictionary<string,System.Reflection.ConstructorInfo>();
				Dictionary<string, System.Reflection.ConstructorInfo> lineTable = new Dictionary<string,System.Reflection.ConstructorInfo>();
				Type[] ctorParamTypes = new Type[] {typeof(DiagramInfo), typeof(bool) };
                foreach (Type t in typeof(DiagramInfo).Assembly.GetTypes())
                {
                    if (t.IsAbstract == false)
                    {
						if (typeof(DiagramItem).IsAssignableFrom(t) && t != typeof(DiagramItem))
                        {
                            System.Reflection.ConstructorInfo ctorInfo = t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, ctorParamTypes, null);
                            if (ctorInfo != null)
                            {
                                // "Diagram" has 7 characters, so a type named DiagramShape is
                                // keyed as "Shape". Dictionary.Add throws if two types map to the
                                // same key, such as DiagramShape and Shape.
                                if (t.Name.StartsWith("Diagram", StringComparison.Ordinal))
								{
                                    itemTable.Add(t.Name.Substring(7), ctorInfo);
								}
								else
								{
                                    itemTable.Add(t.Name, ctorInfo);
								}
                            }
                        }
						else if (typeof(DiagramLine).IsAssignableFrom(t))
						{
                            System.Reflection.ConstructorInfo ctorInfo = t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, ctorParamTypes, null);
							if (ctorInfo != null)
							{
                                if (t.Name.StartsWith("Diagram", StringComparison.Ordinal))
								{
                                    lineTable.Add(t.Name.Substring(7), ctorInfo);
								}
								else
								{
                                    lineTable.Add(t.Name, ctorInfo);
								}
							}
						}
                    }
                }
                mItemTypeTable = itemTable;
                mLineTypeTable = lineTable;
            }
        }

        public static void WriteItemList(IDnaSerializationContext context, IList<DiagramItem> items, string name)
        {
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

            // The namer applies the same prefix rule as ensureTypeTables, so the written names
            // match the keys that ReadItemList looks up.
            context.WriteItem(name, new CollectionSerializationWrapper<DiagramItem>(items,
                delegate(DiagramItem item)
                {
					string typeName = item.GetType().Name;
					if (typeName.StartsWith("Diagram", StringComparison.Ordinal))
					{
						typeName = typeName.Substring(7);
					}
					return typeName;
                }
            ));
        }

        public static void WriteLineList(IDnaSerializationContext context, IList<DiagramLine> lines, string name)
        {
            context.WriteItem(name, new CollectionSerializationWrapper<DiagramLine>(lines,
                delegate(DiagramLine line)
                {
					// Every line is written as "Line", whatever its type, so ReadLineList can
					// rebuild it only through a line type keyed "Line", such as one named
					// DiagramLine.
					return "Line";
                }
            ));
        }

        public static IList<DiagramItem> ReadItemList(IDnaDeserializationContext context, DiagramInfo targetDiagram)
        {
			if (targetDiagram == null)
			{
				throw new ArgumentNullException("targetDiagram");
			}
			ensureTypeTables();

			// One argument array serves every element: each is built for targetDiagram with false
			// as the bool argument.
			object[] ctorParams = new object[] {targetDiagram, false };

            CollectionSerializationWrapper<DiagramItem> wrapper = new CollectionSerializationWrapper<DiagramItem>(
                (name => {
					System.Reflection.ConstructorInfo ctor;
					if (mItemTypeTable.TryGetValue(name, out ctor))
					{
						// A name missing from the table yields null, and the wrapper's Load then
						// neither reads nor adds that element.
						return ctor.Invoke(ctorParams) as DiagramItem;
					}
					return null;
				})
            );
			wrapper.Items.Clear();
			context.ReadItem(wrapper);
			return wrapper.Items;
        }

        public static IList<DiagramLine> ReadLineList(IDnaDeserializationContext context, DiagramInfo targetDiagram)
        {
			if (targetDiagram == null)
			{
				throw new ArgumentNullException("targetDiagram");
			}
			ensureTypeTables();

			object[] ctorParams = new object[] {targetDiagram, false };

            CollectionSerializationWrapper<DiagramLine> wrapper = new CollectionSerializationWrapper<DiagramLine>(
                (name => {
					System.Reflection.ConstructorInfo ctor;
					if (mLineTypeTable.TryGetValue(name, out ctor))
					{
						return ctor.Invoke(ctorParams) as DiagramLine;
					}
					return null;
				})
            );
			wrapper.Items.Clear();
			context.ReadItem(wrapper);
			return wrapper.Items;
        }

		/// <summary>
		/// For each item with a parent id, walks the ParentGroupId chain through getItemById. If
		/// every ancestor resolves and the chain does not lead back to the item, the item's id is
		/// added once to its direct parent's SubitemIds. Otherwise its ParentGroupId is reset to 0.
		/// </summary>
		public static void FixupGroups(IEnumerable<DiagramItem> items, Func<long, DiagramItem> getItemById)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			if (getItemById == null)
			{
				throw new ArgumentNullException("getItemById");
			}

			foreach (DiagramItem item in items)
			{
				if (item.ParentGroupId != 0)
				{
					DiagramItem prevGroup = null;

					DiagramItem group = item;
					HashSet<DiagramItem> visited = new HashSet<DiagramItem>();
					while (group != null && group.ParentGroupId != 0)
					{
                        group = getItemById(group.ParentGroupId);
						if (group == null || group == item)
						{
							prevGroup = null;
							break;
						}
						if (visited.Add(group) == false)
						{
							break;
						}

						// Only the first step is kept, so prevGroup is the direct parent. Example:
						// item 5 has parent 3, whose parent is 1, whose parent is 0; the walk
						// visits 3 and then 1, stops, and adds 5 to group 3. If 3's parent were an
						// unknown id 9, the lookup would return null and item 5 would be
						// ungrouped.
						if (prevGroup == null)
						{
							prevGroup = group;
						}
					}

					if (prevGroup != null)
					{
						if (prevGroup.SubitemIds.Contains(item.Id) == false)
						{
							prevGroup.SubitemIds.Add(item.Id);
						}
					}
					else
					{
						item.ParentGroupId = 0;
					}
				}
			}
		}

		/// <summary>
		/// An id of 0 means an unattached end and is never checked. A nonzero id that isItemIdValid
		/// rejects is cleared to 0 together with its port, and each end is handled on its own.
		/// </summary>
		public static void FixupLines(IEnumerable<DiagramLine> lines, Func<long, bool> isItemIdValid)
		{
			if (lines == null)
			{
				throw new ArgumentNullException("lines");
			}
			if (isItemIdValid == null)
			{
				throw new ArgumentNullException("isItemIdValid");
			}

			foreach (DiagramLine line in lines)
			{
				if (line.FromItemId != 0 && isItemIdValid(line.FromItemId) == false)
				{
					line.FromItemId = 0;
					line.FromItemPort = null;
				}
				if (line.ToItemId != 0 && isItemIdValid(line.ToItemId) == false)
				{
					line.ToItemId = 0;
					line.ToItemPort = null;
				}
			}
		}

        /// <summary>
        /// Built either with a creator callback for loading or with a list and a namer callback for
        /// saving; each instance holds only the callback for its own direction.
        /// </summary>
        private class CollectionSerializationWrapper<T> : IDnaSerializable where T : IDnaSerializable
        {
            public IList<T> Items;
            private Func<string, T> mCreatorCallback;
            private Func<T, string> mNamerCallback;

            public CollectionSerializationWrapper(Func<string, T> creatorCallback)
            {
                Items = new List<T>();
                mCreatorCallback = creatorCallback;
            }

            public CollectionSerializationWrapper(IList<T> items, Func<T, string> namerCallback)
            {
                Items = items;
                mNamerCallback = namerCallback;
            }

            public void Save(IDnaSerializationContext context)
            {
                foreach (T item in Items)
                {
                    context.WriteItem(mNamerCallback(item), item);
                }
            }

            public void Load(IDnaDeserializationContext context)
            {
                string itemName;
                // Reads until NextItem returns null, creating each element from its name before
                // the context fills it.
                while ((itemName = context.NextItem()) != null)
                {
                    T item = mCreatorCallback(itemName);
					if (item != null)
					{
                        context.ReadItem(item);
                        Items.Add(item);
					}
                }
            }
        }
    }
}
