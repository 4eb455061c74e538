/*
 * Presents a saved snapshot as a read-only specification. The constructor walks the reconstructed
 * section tree depth-first, keeps only the non-hidden sections, and wraps each one in a
 * SectionDocument that knows its depth, its body content and the requirements it defines.
 * Requirement wrappers are shared through one table, so a requirement that several sections define
 * is a single object. Documents are built in two passes: each document's related-document search
 * scans the complete array, so every SectionDocument must exist before InitRelatedDocuments runs
 * on any of them. Snapshot name, date and project are read straight from the stored Snapshot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ralbevio.LannoRex.Dna.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.Snapshots
{
	internal class SnapshotSpecification : ISpecification
	{
		#region Private Members

		// Note: These empty lists contain no requirements or documents and are read-only, so they are safe to share.
		static ReadOnlyCollection<ISpecificationRequirement> mEmptyRequirementList = new ReadOnlyCollection<ISpecificationRequirement>(new ISpecificationRequirement[0]);

		/// <summary>
		/// Returned both when a snapshot has no visible sections and when a section shares no
		/// requirements with any other section.
		/// </summary>
		static ReadOnlyCollection<ISpecificationDocument> mEmptyDocumentList = new ReadOnlyCollection<ISpecificationDocument>(new ISpecificationDocument[0]);

		Snapshot mSnapshot;
		/// <summary>
		/// Visible sections in hierarchical document order; positions in this order are what
		/// related documents are sorted by.
		/// </summary>
		ReadOnlyCollection<ISpecificationDocument> mDocuments;

		#endregion

		#region Construction

		internal SnapshotSpecification(Reconstructor reconstructor, Snapshot snapshot)
		{
			mSnapshot = snapshot;
			// When the tree is empty or every section is hidden, the shared empty list is used
			// instead of a new zero-length collection.
			ISpecificationDocument[] documents = createDocumentList(reconstructor);
			if (documents.Length > 0)
				mDocuments = new ReadOnlyCollection<ISpecificationDocument>(documents);
			else
				mDocuments = mEmptyDocumentList;
		}

		#endregion

		#region ISpecification Members

		public DateTimeOffset CreationDate
		{
			get { return mSnapshot.CreationDate; }
		}

		public string Name
		{
			get { return mSnapshot.Name; }
		}

		public Project Project
		{
			get { return mSnapshot.Project; }
		}

		public IList<ISpecificationDocument> Documents
		{
			get { return mDocuments; }
		}

		public bool IsLiveSpecification
		{
			// Always false for snapshot-based specifications, whatever the snapshot holds.
			get { return false; }
		}

		#endregion

		#region Document List Initialization

		private ISpecificationDocument[] createDocumentList(Reconstructor reconstructor)
		{
			// First create a dictionary of all the requirements in the snapshot. These are only created once
			// and assigned to the requirements attached to multiple sections.
			Dictionary<long, SnapshotSpecificationRequirement> requirementTable = new Dictionary<long, SnapshotSpecificationRequirement>();

			// Create a quick-lookup set of all the requirements in the reconstructed version.
			HashSet<long> versionRequirementIds = new HashSet<long>();
			// Only ids in reconstructor.Requirements count as part of this version;
			// initRelatedRequirements drops ids that a section lists but the version lacks.
			foreach (var r in reconstructor.Requirements)
				versionRequirementIds.Add(r.Id);

			// Create a list of all non-hidden sections in the correct hierarchical order.
			List<SectionInfo> indentedSectionList = new List<SectionInfo>();
			// The root's direct children get depth 0, their children depth 1, and so on.
			addSectionsRecursive(reconstructor, indentedSectionList, reconstructor.RootSubsections, 0);

			// Finally create the document array.
			SectionDocument[] documents = new SectionDocument[indentedSectionList.Count];
			int index = 0;
			// Each constructor call fills requirementTable as it goes, so later sections reuse
			// wrappers that earlier sections created.
			foreach (SectionInfo info in indentedSectionList)
				documents[index++] = new SectionDocument(this, info.Data, info.Body, info.Depth, reconstructor, requirementTable, versionRequirementIds);

			// Now that all document objects are created, init the related documents.
			for (int i = 0; i < documents.Length; i++)
				documents[i].InitRelatedDocuments(reconstructor, documents);

			return documents;
		}

		/// <summary>
		/// Pairs a visible section's captured data and body with its tree depth, collected before
		/// any document is built.
		/// </summary>
		private class SectionInfo
		{
			public int Depth;
			public IdentifiedData<CapturedSectionData> Data;
			public IdentifiedData<CapturedSectionBody> Body;

			public SectionInfo(int depth, IdentifiedData<CapturedSectionData> data, IdentifiedData<CapturedSectionBody> body)
			{
				this.Depth = depth;
				this.Data = data;
				this.Body = body;
			}
		}

		/// <summary>
		/// Depth-first and pre-order, so a parent is always added before its subtree. Because the
		/// continue comes before the recursion, a hidden section is skipped along with all of its
		/// descendants. Example: root children A (child B) and C (hidden, child D) give A at depth
		/// 0 and B at depth 1, while C and D are absent.
		/// </summary>
		private void addSectionsRecursive(Reconstructor reconstructor,
			List<SectionInfo> indentedSectionList, List<ReconstructedTreeEntry> parentSubsections, int indentLevel)
		{
			foreach (var subsection in parentSubsections)
			{
				IdentifiedData<CapturedSectionData> data = reconstructor.SectionDatas.GetById(subsection.Id);
				if (data.Data.IsHidden)
					continue;

				indentedSectionList.Add(new SectionInfo(indentLevel, data, reconstructor.SectionBodies.GetById(subsection.Id)));

				// A null Subitems list marks a leaf, and recursion stops there.
				if (subsection.Subitems != null)
					addSectionsRecursive(reconstructor, indentedSectionList, subsection.Subitems, indentLevel + 1);
			}
		}

		#endregion

		#region Nested SectionDocument Class

		/// <summary>
		/// One visible section of the snapshot. It takes title, page-break and relation settings
		/// from the captured section data, content from the body, and exposes the requirement and
		/// document relations computed while the specification was built.
		/// </summary>
		private class SectionDocument : ISpecificationDocument, IDocumentSource
		{
			SnapshotSpecification mOwner;
			IdentifiedData<CapturedSectionData> mSection;
			IdentifiedData<CapturedSectionBody> mBody;
			Capture mSourceCapture;
			int mIndentationLevel;
			ReadOnlyCollection<ISpecificationRequirement> mRelatedRequirements;
			ReadOnlyCollection<ISpecificationDocument> mRelatedDocuments;

			public SectionDocument(SnapshotSpecification owner, IdentifiedData<CapturedSectionData> section, IdentifiedData<CapturedSectionBody> body, int indentationLevel,
				Reconstructor reconstructor, Dictionary<long, SnapshotSpecificationRequirement> requirementTable, HashSet<long> versionRequirementIds)
			{
				mOwner = owner;
				mSection = section;
				mBody = body;
				mIndentationLevel = indentationLevel;
				// A section without a body gets no source capture; for it LoadContent does nothing
				// and GetContent returns null.
				if (body != null)
					mSourceCapture = reconstructor.GetSectionBodySourceCapture(body.Id);
				initRelatedRequirements(reconstructor, requirementTable, versionRequirementIds);
			}

			#region ISpecificationDocument Members

			public IdPair IdPair
			{
				get { return mSection.IdPair; }
			}

			public string Title
			{
				get { return mSection.Data.Name; }
			}

			public bool StartOnNewPage
			{
				get { return mSection.Data.StartOnNewPage; }
			}

			public bool CombineChildItemRelations
			{
				get { return mSection.Data.CombineChildSectionRelations; }
			}

			public int IndentationLevel
			{
				get { return mIndentationLevel; }
			}

			public bool IsContentLoaded
			{
				// Sections without a body count as loaded, so callers never need to call
				// LoadContent for them.
				get { return mBody == null || mBody.Data.IsContentLoaded; }
			}

			public byte[] GetContent()
			{
				// Rebuilds the document bytes from the loaded body against the snapshot's project;
				// returns null when there is no body or its data is missing.
				if (mBody != null && mBody.Data != null)
					return mBody.Data.Content.ReconstructDocument(mOwner.mSnapshot.Project);
				else
					return null;
			}

			public void LoadContent(ProjectStorage storage)
			{
				if (mBody != null)
					mBody.Data.LoadContent(storage, mOwner.mSnapshot, mSourceCapture);
			}

			public IList<ISpecificationDocument> RelatedDocuments
			{
				get { return mRelatedDocuments; }
			}

			public IList<ISpecificationRequirement> RelatedRequirements
			{
				get { return mRelatedRequirements; }
			}

			#endregion

			/// <summary>
			/// Maps the section's defined requirement ids to shared wrappers, keeps only ids
			/// present in this version, and sorts the result by id. Example: list [42, 7, 99] with
			/// 99 absent from the version fills two of three slots, is trimmed to length 2, and
			/// ends as [7, 42]. A section with no list, or an empty one, gets the shared empty
			/// collection.
			/// </summary>
			void initRelatedRequirements(Reconstructor reconstructor, Dictionary<long, SnapshotSpecificationRequirement> requirementTable, HashSet<long> versionRequirementIds)
			{
				List<long> sectionRelatedRequirementList;
				if (!reconstructor.SectionDefinedRequirementLists.TryGetValue(mSection.Id, out sectionRelatedRequirementList) || sectionRelatedRequirementList.Count == 0)
				{
					// Note that we can use an empty, but valid instance, creating no garbage.
					mRelatedRequirements = mEmptyRequirementList;
					return;
				}

				ISpecificationRequirement[] relatedRequirements = new ISpecificationRequirement[sectionRelatedRequirementList.Count];
				if (relatedRequirements.Length > 0)
				{
					ISpecificationRequirement[] backingArray = relatedRequirements;
					int actualLength = 0;
					for (int i = 0; i < backingArray.Length; i++)
					{
						long requirementId = sectionRelatedRequirementList[i];

						// First, make sure the requirement is actually contained in this version rather than
						// just being present in the project.
						if (versionRequirementIds.Contains(requirementId))
						{
							IdentifiedData<CapturedRequirement> data = reconstructor.Requirements.GetById(requirementId);

							// If we've already created a specification requirement for the underlying data requirement,
							// reuse it, otherwise create a new one.
							SnapshotSpecificationRequirement requirement;
							if (!requirementTable.TryGetValue(data.Id, out requirement))
							{
								requirement = new SnapshotSpecificationRequirement(data);
								requirementTable.Add(data.Id, requirement);
							}

							backingArray[actualLength++] = requirement;
						}
					}
					// Array.Resize assigns a new, shorter array to backingArray, so the trimmed
					// array is the one that gets sorted and wrapped.
					if (actualLength < backingArray.Length)
						Array.Resize<ISpecificationRequirement>(ref backingArray, actualLength);
					// Make sure the apparently unordered requirement id list is sorted by requirement id.
					Array.Sort<ISpecificationRequirement>(backingArray, (a, b) => a.Id.CompareTo(b.Id));

					mRelatedRequirements = new ReadOnlyCollection<ISpecificationRequirement>(backingArray);
				}
			}

			/// <summary>
			/// Related sections are the other section documents whose defined requirement lists
			/// share at least one id with this section's list. Example: A defines {1,2}, B defines
			/// {2,5}, C defines {6}; A relates to [B], B relates to [A], and C relates to nothing.
			/// </summary>
			internal void InitRelatedDocuments(Reconstructor reconstructor, ISpecificationDocument[] fullDocumentList)
			{
				// If this section defines no requirements, there can be no related sections so exit now.
				List<long> sectionDefinedRequirements;
				HashSet<long> requirementTable;
				if (reconstructor.SectionDefinedRequirementLists.TryGetValue(mSection.Id, out sectionDefinedRequirements))
					requirementTable = new HashSet<long>(reconstructor.SectionDefinedRequirementLists[mSection.Id]);
				else
				{
					mRelatedDocuments = mEmptyDocumentList;
					return;
				}

				// Related documents are any documents that also define some of the same requirements.
				List<ISpecificationDocument> relatedDocumentList = new List<ISpecificationDocument>();
				foreach (ISpecificationDocument other in fullDocumentList)
				{
					// Skips entries whose IdPair.IdType is not "SEC", and skips this document
					// itself by comparing IdPair.
					if (other.IdPair.IdType != "SEC" || other.IdPair == this.IdPair)
						continue;

					// If there are no requirements from the other section, exit this iteration.
					if (!reconstructor.SectionDefinedRequirementLists.TryGetValue(other.IdPair.Value, out sectionDefinedRequirements))
						continue;

					// See if the requirement is in the original section's requirement table. If so, add the other section.
					foreach (long otherRequirementId in sectionDefinedRequirements)
					{
						if (requirementTable.Contains(otherRequirementId))
						{
							relatedDocumentList.Add(other);
							// One shared id is enough, and break keeps the same section from being
							// added more than once.
							break;
						}
					}
				}
				// Make sure the documents are added in document order, regardless of which order they're found in.
				relatedDocumentList.Sort((a, b) => Array.IndexOf(fullDocumentList, a).CompareTo(Array.IndexOf(fullDocumentList, b)));

				// Once sorted by position in fullDocumentList, the list follows the hierarchical
				// order of the specification.
				var relatedDocuments = relatedDocumentList.ToArray();
				if (relatedDocuments.Length > 0)
					mRelatedDocuments = new ReadOnlyCollection<ISpecificationDocument>(relatedDocuments);
				else
					mRelatedDocuments = mEmptyDocumentList;
			}
		}

		#endregion

		#region Nested SnapshotSpecificationRequirement Class

		/// <summary>
		/// Read-only wrapper over one captured requirement. Each specification has one instance per
		/// requirement id; initRelatedRequirements creates it, and every section that defines that
		/// requirement shares it.
		/// </summary>
		private class SnapshotSpecificationRequirement : ISpecificationRequirement, IIdentifiedObject
		{
			IdentifiedData<CapturedRequirement> mRequirement;

			public SnapshotSpecificationRequirement(IdentifiedData<CapturedRequirement> requirement)
			{
				mRequirement = requirement;
			}

			public long Id
			{
				get { return mRequirement.Id; }
			}

			public IdPair IdPair
			{
				get { return mRequirement.IdPair; }
			}

			public string IdType
			{
				get { return mRequirement.IdType; }
			}

			public string Name
			{
				get { return mRequirement.Data.Name; }
			}
		}

		#endregion
	}
}
