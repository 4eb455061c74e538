/*
 * Rebuilds an earlier project state in memory. A Reconstructor first copies the current project,
 * or just one section, into id-keyed tables and into section and category trees. ApplyCaptures
 * then walks the captures newest first and applies each one's restoration data. An item capture
 * replaces or removes a table row, a relationship capture edits a section's list of requirement
 * ids, and a position capture moves an entry in a tree. Trees are then trimmed of entries whose
 * items are no longer in their tables. IdentifiedData pairs each piece of captured data with the
 * id type and id of its item, so the tables can find rows by id.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.Snapshots
{
	/// <summary>
	/// The wrapper that lets captured data sit in an id-keyed ObservableCollectionTable.
	/// ContainsId, RemoveById and AddOrReplaceById in Reconstructor all match rows on Id.
	/// </summary>
	internal class IdentifiedData<T> : IIdentifiedObject
	{
        #region Instance Variables
		
		private string mIdType;
		private long mId;
		private T mData;
		
        #endregion
        #region Construction
		
		/// <summary>
		/// Takes the id type and id from the capture's own id, so the data is filed under the item
		/// the capture belongs to.
		/// </summary>
		public IdentifiedData(Capture capture, T data)
            : this(capture.Id.IdType, capture.Id.Id, data)
		{
		}
		
		public IdentifiedData(string idType, long id, T data)
		{
			mIdType = idType;
			mId = id;
			mData = data;
		}
		
        #endregion
        #region IIdentifiedObject Members
		
		public T Data
		{
			get
			{
				return mData;
			}
		}

        public long Id
        {
            get
            {
                return mId;
            }
        }

        public string IdType
        {
            get
            {
                return mIdType;
            }
        }

        /// <summary>
        /// Builds a new IdPair on every read from the two stored parts.
        /// </summary>
        public IdPair IdPair
        {
            get
            {
                return new IdPair(mIdType, mId);
            }
        }
		
        #endregion
    }

    /// <summary>
    /// Works in one of two modes, chosen by singleSectionId. In single-section mode only the
    /// section data, section body, body-source and section-tree members are created. The custom
    /// property, requirement, category, category-tree and defined-requirement members stay null, so
    /// their properties return null. ApplyCaptures must get the same singleSectionId as the
    /// constructor, because its full-mode branch writes to those tables.
    /// </summary>
    internal class Reconstructor
	{
        #region Instance Variables
		
		private ObservableCollectionTable<IdentifiedData<CapturedCustomPropertyDefinition>> mCustomProperties;
		private ObservableCollectionTable<IdentifiedData<CapturedRequirement>> mRequirements;
		private ObservableCollectionTable<IdentifiedData<CapturedCategory>> mCategories;
		private ObservableCollectionTable<IdentifiedData<CapturedSectionData>> mSectionDatas;
		private ObservableCollectionTable<IdentifiedData<CapturedSectionBody>> mSectionBodies;
		
		/// <summary>
		/// Maps a section id to the ids of the requirements it defines. Each list holds no
		/// duplicates and keeps the order in which ids were added.
		/// </summary>
		private Dictionary<long, List<long>> mSectionDefinedRequirementLists;
		/// <summary>
		/// Maps a section id to the capture whose body was applied to that section. Because
		/// captures run newest first, each older capture with a body overwrites the entry, so the
		/// oldest such capture remains.
		/// </summary>
		private Dictionary<long, Capture> mSectionBodySourceCaptures;
		
		/// <summary>
		/// Maps an item id to its depth and its tree entry, so an entry anywhere in the tree can be
		/// found without walking the tree.
		/// </summary>
		private Dictionary<long, RestoredTreeItemInfo> mSectionTreeTable;
		private List<ReconstructedTreeEntry> mSectionTreeRoot;
		private Dictionary<long, RestoredTreeItemInfo> mCategoryTreeTable;
		private List<ReconstructedTreeEntry> mCategoryTreeRoot;
		
		/// <summary>
		/// Depth is 0 for an entry in the root list and one more than its parent's depth otherwise.
		/// </summary>
		private class RestoredTreeItemInfo
		{
			public int Depth;
			public ReconstructedTreeEntry TreeEntry;
			
			public RestoredTreeItemInfo(int depth, ReconstructedTreeEntry treeEntry)
			{
				Depth = depth;
				TreeEntry = treeEntry;
			}
		}
		
        #endregion
        #region Construction

        public Reconstructor(Project project, long? singleSectionId)
		{
            if (singleSectionId == null)
            {
                mCustomProperties = new ObservableCollectionTable<IdentifiedData<CapturedCustomPropertyDefinition>>();
                mRequirements = new ObservableCollectionTable<IdentifiedData<CapturedRequirement>>();
                mCategories = new ObservableCollectionTable<IdentifiedData<CapturedCategory>>();
                mCategoryTreeTable = new Dictionary<long, RestoredTreeItemInfo>();
                mCategoryTreeRoot = new List<ReconstructedTreeEntry>();

                mSectionDefinedRequirementLists = new Dictionary<long, List<long>>();
            }

            mSectionDatas = new ObservableCollectionTable<IdentifiedData<CapturedSectionData>>();
            mSectionBodies = new ObservableCollectionTable<IdentifiedData<CapturedSectionBody>>();
            mSectionBodySourceCaptures = new Dictionary<long, Capture>();
            mSectionTreeTable = new Dictionary<long, RestoredTreeItemInfo>();
            mSectionTreeRoot = new List<ReconstructedTreeEntry>();

            // Runs last so that every table it fills already exists.
            copyProjectState(project, singleSectionId);
        }
		
        #endregion
        #region Data Access
		
		public ObservableCollectionTable<IdentifiedData<CapturedCustomPropertyDefinition>> CustomProperties
		{
			get
			{
				return mCustomProperties;
			}
		}

        public ObservableCollectionTable<IdentifiedData<CapturedRequirement>> Requirements
        {
            get
            {
                return mRequirements;
            }
        }

        public ObservableCollectionTable<IdentifiedData<CapturedCategory>> Categories
        {
            get
            {
                return mCategories;
            }
        }

        public ObservableCollectionTable<IdentifiedData<CapturedSectionData>> SectionDatas
        {
            get
            {
                return mSectionDatas;
            }
        }

        public ObservableCollectionTable<IdentifiedData<CapturedSectionBody>> SectionBodies
        {
            get
            {
                return mSectionBodies;
            }
        }

        public List<ReconstructedTreeEntry> RootSubsections
		{
			get
			{
				return mSectionTreeRoot;
			}
		}
		
		public List<ReconstructedTreeEntry> RootCategories
		{
			get
			{
				return mCategoryTreeRoot;
			}
		}
		
        public Dictionary<long, List<long>> SectionDefinedRequirementLists
		{
			get
			{
                return mSectionDefinedRequirementLists;
			}
		}

        /// <summary>
        /// Returns null when no applied capture supplied a body for the id.
        /// </summary>
        public Capture GetSectionBodySourceCapture(long id)
        {
            Capture capture;
            mSectionBodySourceCaptures.TryGetValue(id, out capture);
            return capture;
        }

        #endregion
        #region Application of Captures

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void ApplyCaptures(Dictionary<CaptureId, Capture> captures, long? singleSectionId)
		{
			// Process captures newest first
			IOrderedEnumerable<Capture> sortedCaptures = from capture in captures.Values orderby -capture.GlobalIndex select capture;

            // Only captures whose id is this section's id with id type "SEC" are used, and only
            // their data and body kinds. Position captures are ignored here, so the tree keeps
            // just the single root entry made during copying.
            if (singleSectionId != null)
            {
                foreach (Capture capture in sortedCaptures)
                {
                    if ((capture.Id.Id == singleSectionId.Value) && (capture.Id.IdType == "SEC"))
                    {
                        switch (capture.Id.CaptureIdType)
                        {
                            case CaptureIdType.SectionData:
                                processItemCapture<CapturedSectionData>(capture, mSectionDatas);
                                break;

                            case CaptureIdType.SectionBody:
                                processItemCapture<CapturedSectionBody>(capture, mSectionBodies);
                                // A body source is recorded only when the capture is not a delete
                                // and carries body data.
                                if (capture.Action != CaptureAction.Delete)
                                {
                                    CapturedSectionBody sectionBody = (CapturedSectionBody) capture.RestorationData;
                                    if (sectionBody != null)
                                    {
                                        mSectionBodySourceCaptures[capture.Id.Id] = capture;
                                    }
                                }
                                break;
                        }
                    }
                }

                // Item and position captures are handled independently, so the tree can still hold
                // ids whose rows a delete capture removed. Trimming after the loop removes those
                // entries.
                trimTree<CapturedSectionData>(mSectionTreeTable, mSectionTreeRoot, mSectionDatas);
            }
            else
            {
                foreach (Capture capture in sortedCaptures)
                {
                    switch (capture.Id.CaptureIdType)
                    {
                        case CaptureIdType.Requirement:
                            processItemCapture<CapturedRequirement>(capture, mRequirements);
                            break;

                        case CaptureIdType.CustomPropertyDefinition:
                            processItemCapture<CapturedCustomPropertyDefinition>(capture, mCustomProperties);
                            break;

                        case CaptureIdType.SectionData:
                            processItemCapture<CapturedSectionData>(capture, mSectionDatas);
                            break;

                        case CaptureIdType.SectionBody:
                            processItemCapture<CapturedSectionBody>(capture, mSectionBodies);
                            if (capture.Action != CaptureAction.Delete)
                            {
                                CapturedSectionBody sectionBody = (CapturedSectionBody) capture.RestorationData;
                                if (sectionBody != null)
                                {
                                    mSectionBodySourceCaptures[capture.Id.Id] = capture;
                                }
                            }
                            break;

                        case CaptureIdType.SectionDefinedRequirement:
                            processRelationshipCapture(capture, mSectionDefinedRequirementLists);
                            break;

                        case CaptureIdType.SectionPosition:
                            processTreeItemCapture(capture, mSectionTreeTable, mSectionTreeRoot);
                            break;

                        case CaptureIdType.Category:
                            processItemCapture<CapturedCategory>(capture, mCategories);
                            break;

                        case CaptureIdType.CategoryPosition:
                            processTreeItemCapture(capture, mCategoryTreeTable, mCategoryTreeRoot);
                            break;
                    }
                }

                trimTree<CapturedSectionData>(mSectionTreeTable, mSectionTreeRoot, mSectionDatas);
                trimTree<CapturedCategory>(mCategoryTreeTable, mCategoryTreeRoot, mCategories);
            }
		}

        /// <summary>
        /// Ids are gathered first and removed from the table after the loop, because a Dictionary
        /// cannot be changed while it is being enumerated. Each missing item's entry is detached
        /// from its parent's Subitems, or from the root list if it has no parent, and its subtree
        /// leaves the tree with it.
        /// </summary>
        private static void trimTree<T>(Dictionary<long, RestoredTreeItemInfo> treeTable, List<ReconstructedTreeEntry> treeRoot, ObservableCollectionTable<IdentifiedData<T>> masterTable)
        {
            List<long> idsToRemove = new List<long>(treeTable.Count);
            foreach (KeyValuePair<long, RestoredTreeItemInfo> info in treeTable)
            {
                if (!masterTable.ContainsId(info.Key))
                {
                    idsToRemove.Add(info.Key);

                    if (info.Value.TreeEntry.Parent != null)
                    {
                        info.Value.TreeEntry.Parent.Subitems.Remove(info.Value.TreeEntry);
                    }
                    else
                    {
                        treeRoot.Remove(info.Value.TreeEntry);
                    }
                }
            }

            foreach (long curId in idsToRemove)
            {
                treeTable.Remove(curId);
            }
        }

        /// <summary>
        /// The restoration data of a position capture is a CapturedParentId. For a delete, the
        /// entry is dropped from the table and detached from the tree. For any other action, the
        /// entry is rebuilt under the stored parent at RestorationIndex and keeps its former
        /// children. For example, if item 12 is captured under parent 4 at index 1 and item 4 has
        /// depth 2, a new entry for item 12 is inserted at position 1 of item 4's Subitems with
        /// depth 3.
        /// </summary>
        private static void processTreeItemCapture(Capture capture, Dictionary<long, RestoredTreeItemInfo> treeTable, List<ReconstructedTreeEntry> treeRoot)
        {
            if (capture.Action == CaptureAction.Delete)
            {
                RestoredTreeItemInfo info;
                treeTable.TryGetValue(capture.Id.Id, out info);
                // When the id is absent, Remove returns false and the && stops before info, which
                // is null in that case, is dereferenced.
                if (treeTable.Remove(capture.Id.Id) && (info.TreeEntry != null))
                {
                    if (info.TreeEntry.Parent != null)
                    {
                        info.TreeEntry.Parent.Subitems.Remove(info.TreeEntry);
                    }
                    else
                    {
                        treeRoot.Remove(info.TreeEntry);
                    }
                }
            }
            else
            {
                long parentId = ((CapturedParentId) capture.RestorationData).Id;

                // If the item already exists, it may need to be moved.  Remove the item's subitems, but maintain them as the added item may properly us those items.
                RestoredTreeItemInfo existingInfo;
                List<ReconstructedTreeEntry> secondSubitems;
                if (treeTable.TryGetValue(capture.Id.Id, out existingInfo))
                {
                    // Remove the item from its parent's reference list.
                    if (existingInfo.TreeEntry.Parent != null)
                    {
                        existingInfo.TreeEntry.Parent.Subitems.Remove(existingInfo.TreeEntry);
                    }
                    else
                    {
                        treeRoot.Remove(existingInfo.TreeEntry);
                    }

                    // The old entry's child list moves to the new entry, so a moved item brings
                    // its subtree with it.
                    secondSubitems = existingInfo.TreeEntry.Subitems;
                    // The old row must go before the Add below, because Dictionary.Add throws on a
                    // duplicate key.
                    treeTable.Remove(capture.Id.Id);
                }
                else
                {
                    secondSubitems = null;
                }

                // Find the parent, relocate the item
                int depth;
                RestoredTreeItemInfo parentInfo;
                ReconstructedTreeEntry treeEntry;
                // A parent id that is not in the table, whether 0, unknown or already removed,
                // puts the entry in the root list at depth 0.
                if (treeTable.TryGetValue(parentId, out parentInfo))
                {
                    treeEntry = new ReconstructedTreeEntry(capture.Id.Id, parentInfo.TreeEntry);
                    treeEntry.Subitems = secondSubitems;
                    if (parentInfo.TreeEntry.Subitems == null)
                    {
                        // Leaf entries are built with Subitems null, so the list is created on the
                        // first insert.
                        parentInfo.TreeEntry.Subitems = new List<ReconstructedTreeEntry>();
                    }
                    // List.Insert throws ArgumentOutOfRangeException when RestorationIndex is
                    // greater than the list's current count.
                    parentInfo.TreeEntry.Subitems.Insert(capture.RestorationIndex, treeEntry);

                    depth = parentInfo.Depth + 1;
                }
                else
                {
                    treeEntry = new ReconstructedTreeEntry(capture.Id.Id, null);
                    treeEntry.Subitems = secondSubitems;
                    treeRoot.Insert(capture.RestorationIndex, treeEntry);

                    depth = 0;
                }

                treeTable.Add(capture.Id.Id, new RestoredTreeItemInfo(depth, treeEntry));
            }
        }

        /// <summary>
        /// A delete removes the row. Any other action adds the row or replaces the one with the
        /// same id. Non-delete captures with null data change nothing. The result is false only for
        /// deletes, and the shown callers ignore it.
        /// </summary>
        private static bool processItemCapture<T>(Capture capture, ObservableCollectionTable<IdentifiedData<T>> itemList)
        {
            if (capture.Action == CaptureAction.Delete)
            {
                itemList.RemoveById(capture.Id.Id);
                return false;
            }
            else
            {
                T data = (T) capture.RestorationData;
                if (data != null)
                {
                    itemList.AddOrReplaceById(new IdentifiedData<T>(capture.Id.IdType, capture.Id.Id, data));
                }
            }
            return true;
        }

        /// <summary>
        /// Id is the section id and Id2 the requirement id. The section's list is created on first
        /// sight, even by a delete. A delete removes Id2 if present, and an add is skipped when Id2
        /// is already listed. For example, with list [5, 8], applying delete 8 and then add 5
        /// leaves [5].
        /// </summary>
        private static bool processRelationshipCapture(Capture capture, Dictionary<long, List<long>> listTable)
        {
            List<long> referenceList;
            if (!listTable.TryGetValue(capture.Id.Id, out referenceList))
            {
                referenceList = new List<long>();
                listTable.Add(capture.Id.Id, referenceList);
            }

            if (capture.Action == CaptureAction.Delete)
            {
                referenceList.Remove(capture.Id.Id2);
                return false;
            }
            else if (!referenceList.Contains(capture.Id.Id2))
            {
                referenceList.Add(capture.Id.Id2);
            }
            return true;
        }

        #endregion
        #region Project Copying

        /// <summary>
        /// In full mode every custom property, requirement, category and section is copied, along
        /// with both trees and each section's defined-requirement ids. In single-section mode only
        /// the chosen section is copied, and only if the project still has it.
        /// </summary>
        private void copyProjectState(Project project, long? singleSectionId)
		{
            if (singleSectionId == null)
            {
                foreach (CustomPropertyDefinition property in project.CustomPropertyDefinitions)
                {
                    mCustomProperties.Add(new IdentifiedData<CapturedCustomPropertyDefinition>(property.IdType, property.Id, new CapturedCustomPropertyDefinition(property)));
                }

                foreach (Requirement requirement in project.Requirements)
                {
                    mRequirements.Add(new IdentifiedData<CapturedRequirement>(requirement.IdType, requirement.Id, new CapturedRequirement(requirement)));
                }

                foreach (Category category in project.Categories)
                {
                    mCategories.Add(new IdentifiedData<CapturedCategory>(category.IdType, category.Id, new CapturedCategory(category)));
                }
                copyCategoryTree(project.RootCategory, null, mCategoryTreeRoot, 0);

                foreach (Section section in project.Sections)
                {
                    mSectionDatas.Add(new IdentifiedData<CapturedSectionData>(section.IdType, section.Id, new CapturedSectionData(section)));
                    mSectionBodies.Add(new IdentifiedData<CapturedSectionBody>(section.IdType, section.Id, new CapturedSectionBody(section)));

                    List<long> referenceList = new List<long>();
                    foreach (Requirement req in section.DefinedRequirements)
                    {
                        referenceList.Add(req.Id);
                    }
                    mSectionDefinedRequirementLists.Add(section.Id, referenceList);
                }
                copySectionTree(project.RootSection, null, mSectionTreeRoot, 0);
            }
            else
            {
                Section proxySection;
                if (project.Sections.TryGetById(singleSectionId.Value, out proxySection))
                {
                    mSectionDatas.Add(new IdentifiedData<CapturedSectionData>(proxySection.IdType, proxySection.Id, new CapturedSectionData(proxySection)));
                    mSectionBodies.Add(new IdentifiedData<CapturedSectionBody>(proxySection.IdType, proxySection.Id, new CapturedSectionBody(proxySection)));
                    // The section becomes the only root entry at depth 0, whatever its real place
                    // in the project tree.
                    mSectionTreeRoot.Add(new ReconstructedTreeEntry(proxySection.Id, null));
                    // Index 0 is the entry just added, because the root list was empty before.
                    mSectionTreeTable.Add(proxySection.Id, new RestoredTreeItemInfo(0, mSectionTreeRoot[0]));
                }
            }
        }

        /// <summary>
        /// Walks depth first and adds each subsection in the project's order. The root section is
        /// not added itself, so its direct children have depth 0. Subitems is set only for sections
        /// that have children.
        /// </summary>
        private void copySectionTree(Section parent, ReconstructedTreeEntry parentEntry, List<ReconstructedTreeEntry> restoredList, int depth)
        {
            foreach (Section section in parent.Subsections)
            {
                ReconstructedTreeEntry entry = new ReconstructedTreeEntry(section.Id, parentEntry);
                restoredList.Add(entry);

                mSectionTreeTable.Add(section.Id, new RestoredTreeItemInfo(depth, entry));
                if (section.Subsections.Count > 0)
                {
                    entry.Subitems = new List<ReconstructedTreeEntry>();
                    copySectionTree(section, entry, entry.Subitems, depth + 1);
                }
            }
        }

        /// <summary>
        /// Mirrors copySectionTree for categories: the root category is not added, its children get
        /// depth 0, and leaves keep Subitems null.
        /// </summary>
        private void copyCategoryTree(Category parent, ReconstructedTreeEntry parentEntry, List<ReconstructedTreeEntry> restoredList, int depth)
        {
            foreach (Category category in parent.Subcategories)
            {
                ReconstructedTreeEntry entry = new ReconstructedTreeEntry(category.Id, parentEntry);
                restoredList.Add(entry);

                mCategoryTreeTable.Add(category.Id, new RestoredTreeItemInfo(depth, entry));
                if (category.Subcategories.Count > 0)
                {
                    entry.Subitems = new List<ReconstructedTreeEntry>();
                    copyCategoryTree(category, entry, entry.Subitems, depth + 1);
                }
            }
        }

        #endregion
    }
}
