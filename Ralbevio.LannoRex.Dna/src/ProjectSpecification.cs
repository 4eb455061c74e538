/*
 * Presents a project as a live specification in which each visible section becomes a document,
 * listed depth-first and tagged with its nesting depth. The constructor builds the whole list
 * once. A first pass creates every SectionDocument with its sorted requirements, sharing one table
 * so each requirement gets a single wrapper. A second pass links each document to the other
 * sections that define a requirement in common with it. Hidden sections drop out together with
 * their whole subtree, and nothing is rebuilt if the project changes later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ralbevio.LannoRex.Dna
{
  
  /// <summary>
  /// This class allows a project to be presented in the ISpecification interface
  /// </summary>
  internal class ProjectSpecification : ISpecification
  {
    
    /// <summary>
    /// Initializes a <see cref="ProjectSpecification"/>
    /// </summary>
    /// <param name="project"> The project being presented.  It must not be null.</param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="project"/> is null.</exception>
    internal ProjectSpecification(Project project)
    {
      if (project == null)
        throw new ArgumentNullException("project");
      mProject = project;
      // Records when this object was built.
      mCreationDate = DateTimeOffset.Now;
      ISpecificationDocument[] temp_document_list = createDocumentList();
      // With no visible sections, the shared static empty collection is used instead of a new one.
      if (temp_document_list.Length > 0)
        mDocuments = new ReadOnlyCollection<ISpecificationDocument>(temp_document_list);
      else
        mDocuments = mEmptyDocumentList;
    }


    //---------- ISpecification Interface --------------------//
    public string Name
    {
      get { return mProject.Name; }
    }

    public Project Project
    {
      get { return mProject; }
    }

    
    public IList<ISpecificationDocument> Documents
    {
      get { return mDocuments; }
    }


    public bool IsLiveSpecification
    {
      get { return true; }
    }

    public DateTimeOffset CreationDate
    {
      get { return mCreationDate; }
    }
    //----------------- End ISpecification -----------------//

    /// <summary>
    /// Builds a list of ISpecificationDocuments for the Specification
    /// </summary>
    private ISpecificationDocument[] createDocumentList()
    {
      // Build a table containing one ISpecificationRequirement for each project Requirement
      // This will ensure that repeated references to the same Requirement will get the same
      // ISpecificationRequirement object.
      Dictionary<long, ProjectSpecificationRequirement> requirement_table = new Dictionary<long, ProjectSpecificationRequirement>(mProject.Requirements.Count);

      // Build a table of all of the IDs in mProject.Requirements to determine if a
      // referenced requirement belongs to the project.
      HashSet<long> project_requirement_ids = new HashSet<long>();
      // Only requirements in the project's list count; a section's requirement whose Id is missing
      // here is dropped by initRelatedRequirements.
      foreach (Requirement req in mProject.Requirements)
        project_requirement_ids.Add(req.Id);

      //Build up a list of indented Section pointers
      List<KeyValuePair<int, Section>> indented_section_list = new List<KeyValuePair<int, Section>>();
      // The root itself is not listed and its children start at level 0: Root with children A
      // (child B) and C gives (0,A), (1,B), (0,C).
      addSectionsRecursive(indented_section_list, mProject.RootSection, 0);

      // Build a list of SectionDocument objects
      SectionDocument[] doc_list = new SectionDocument[indented_section_list.Count];
      int i = 0;
      foreach (var item in indented_section_list)
      {
        // Every document gets the same table and Id set, so a requirement defined in several
        // sections maps to one wrapper; InitRelatedDocuments runs only after this loop, because it
        // scans the complete list.
        doc_list[i++] = new SectionDocument(item.Value, item.Key, requirement_table, project_requirement_ids);
      }

      // Now that the full doucment list has been built up, go back and give each document a pointer to the complete
      // list for its related document computation.
      for (i = 0; i < doc_list.Length; ++i)
        doc_list[i].InitRelatedDocuments(doc_list);

      return doc_list;
    }

    /// <summary>
    /// Walks the tree depth-first, adding each section before its subsections, so the list matches
    /// the outline order.
    /// </summary>
    private void addSectionsRecursive(List<KeyValuePair<int, Section>> indentedSectionList, Section parent, int indentLevel)
    {
      foreach (Section section in parent.Subsections)
      {
        // A hidden section is skipped along with all its descendants, even visible ones.
        if (section.IsHidden == false)
        {
          indentedSectionList.Add(new KeyValuePair<int, Section>(indentLevel, section));
          addSectionsRecursive(indentedSectionList, section, indentLevel + 1);
        }
      }
    }
    

    private static ReadOnlyCollection<ISpecificationRequirement> mEmptyRequirementList = new ReadOnlyCollection<ISpecificationRequirement>(new ISpecificationRequirement[] { });
    private static ReadOnlyCollection<ISpecificationDocument> mEmptyDocumentList = new ReadOnlyCollection<ISpecificationDocument>(new ISpecificationDocument[] { });

    /// <summary>
    /// This class presnts a project section as an ISpecificationDocument
    /// </summary>
    private class SectionDocument : ISpecificationDocument, IDocumentSource
    {
      /// <summary>
      /// Initializes a <see cref="SectionDocument"/>
      /// </summary>
      public SectionDocument(Section section, int indentationLevel, Dictionary<long, ProjectSpecificationRequirement> requirementTable, HashSet<long> projectRequirementIds)
      {
        mSection = section;
        mIndentationLevel = indentationLevel;
        // Requirements are resolved here; mRelatedDocuments stays null until InitRelatedDocuments
        // is called.
        initRelatedRequirements(requirementTable, projectRequirementIds);
      }

      public IdPair IdPair
      {
        get { return mSection.IdPair; }
      }

      public string Title
      {
        get { return mSection.Name; }
      }

      public int IndentationLevel
      {
        get { return mIndentationLevel; }
      }

      public bool StartOnNewPage
      {
        get { return mSection.StartOnNewPage; }
      }

      public bool CombineChildItemRelations
      {
        get { return mSection.CombineChildSectionRelations; }
      }

      public IList<ISpecificationDocument> RelatedDocuments
      {
        get { return mRelatedDocuments; }
      }

      public IList<ISpecificationRequirement> RelatedRequirements
      {
        get { return mRelatedRequirements; }
      }

      #region IDocumentSource Members
      public bool IsContentLoaded
      {
        get { return mSection == null || mSection.IsBodyLoaded; }
      }

      public byte[] GetContent()
      {
        return mSection != null ? mSection.GetBody() : null;
      }

      public void LoadContent(Serialization.ProjectStorage storage)
      {
        if (mSection != null)
          mSection.LoadBody(storage);
      }
      #endregion // IDocumentSource Members

      private void initRelatedRequirements(Dictionary<long, ProjectSpecificationRequirement> requirementTable, HashSet<long> projectRequirementIds)
      {
        // The array is sized for every defined requirement, filled only with those in the project,
        // then trimmed: with 5 defined and 3 in the project, filled_count ends at 3 and the array
        // is resized to 3.
        ISpecificationRequirement[] requirement_list = new ISpecificationRequirement[mSection.DefinedRequirements.Count];
        // A section that defines no requirements shares the static empty list.
        if (requirement_list.Length > 0)
        {
          int filled_count = 0;
          for (int i = 0; i < requirement_list.Length; ++i)
          {
            Requirement req = mSection.DefinedRequirements[i];
            if (projectRequirementIds.Contains(req.Id))
            {
              ProjectSpecificationRequirement spec_req;
              // A requirement already met in an earlier section reuses that wrapper instead of
              // getting a new one.
              if (!requirementTable.TryGetValue(req.Id, out spec_req))
              {
                spec_req = new ProjectSpecificationRequirement(req);
                requirementTable.Add(req.Id, spec_req);
              }
              requirement_list[filled_count++] = spec_req;
            }
          }

          if (filled_count < requirement_list.Length)
            Array.Resize(ref requirement_list, filled_count);
          // Sorting by ascending Id drops the section's own order: Ids 7, 2, 5 come out as 2, 5,
          // 7.
          Array.Sort(requirement_list, (ISpecificationRequirement a, ISpecificationRequirement b) => { return a.Id.CompareTo(b.Id); });

          mRelatedRequirements = new ReadOnlyCollection<ISpecificationRequirement>(requirement_list);
        }
        else
          mRelatedRequirements = mEmptyRequirementList;
      }

      internal void InitRelatedDocuments(ISpecificationDocument[] fullDocumentList)
      {
        // The set gives constant-time membership checks while other sections' requirements are
        // scanned.
        HashSet<Requirement> defined_reqs = new HashSet<Requirement>(mSection.DefinedRequirements);
        List<ISpecificationDocument> rel_doc_list = new List<ISpecificationDocument>();



        foreach (ISpecificationDocument doc in fullDocumentList)
        {
          if (doc.IdPair.IdType == "SEC" 
            && doc.IdPair != this.IdPair) // Don't include ourself in the list
          {
            // Each other section document is looked up by Id to read its defined requirements; the
            // first shared requirement marks it related and breaks the inner loop, so each
            // document is added at most once.
            Section sec = mSection.Project.Sections.GetById(doc.IdPair.Value);
            foreach (Requirement req in sec.DefinedRequirements)
            {
              if (defined_reqs.Contains(req))
              {
                rel_doc_list.Add(doc);
                break;
              }
            }
          }
        }

        // Sort the doument list using the pre-existing order
        rel_doc_list.Sort((ISpecificationDocument a, ISpecificationDocument b) =>
          {
            // Position in the full list is the key, so related documents keep the depth-first
            // section order.
            return Array.IndexOf(fullDocumentList, a).CompareTo(Array.IndexOf(fullDocumentList, b));
          }
        );

        // Create the ReadOnlyCollection that holds the relation document list
        ISpecificationDocument[] doc_list = rel_doc_list.ToArray();
        if (doc_list.Length > 0)
          mRelatedDocuments = new ReadOnlyCollection<ISpecificationDocument>(doc_list);
        else
          mRelatedDocuments = mEmptyDocumentList;
      }

      private Section mSection;
      private int mIndentationLevel;
      private ReadOnlyCollection<ISpecificationRequirement> mRelatedRequirements;
      private ReadOnlyCollection<ISpecificationDocument> mRelatedDocuments;

    }

    /// <summary>
    /// Wrapper class to expose Requirement as an ISpecificationRequirement
    /// </summary>
    private class ProjectSpecificationRequirement : ISpecificationRequirement, IIdentifiedObject
    {
      /// <summary>
      /// Every property forwards to the wrapped requirement, so it always shows that requirement's
      /// current values.
      /// </summary>
      public ProjectSpecificationRequirement(Requirement requirement)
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
        get { return mRequirement.Name; }
      }

      private Requirement mRequirement;
    }

    
    private Project mProject;
    /// <summary>
    /// Either a read-only wrapper over the built array or the shared empty list, so it is never
    /// null after construction.
    /// </summary>
    private ReadOnlyCollection<ISpecificationDocument> mDocuments;
    private DateTimeOffset mCreationDate;
  }
}
