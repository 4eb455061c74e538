using System.Collections.Generic;
using Ralbevio.LannoRex.Dna.Serialization;


namespace Ralbevio.LannoRex.Dna
{
  /// <summary>
  /// Interface implemented by specification document objects.
  /// </summary>
  /// <remarks>
  /// A specification document maps to a section in the Dna project
  /// </remarks>
  public interface ISpecificationDocument : IDocumentSource
	{
    /// <summary>
    /// The IDPair identifying the source project section
    /// </summary>
    IdPair IdPair { get; }

    /// <summary>
    /// The document title
    /// </summary>
    string Title { get; }

    /// <summary>
    /// The indentation level of the document
    /// </summary>
    int IndentationLevel { get; }

    /// <summary>
    /// Indicate whether the document should start on a new page
    /// </summary>
    bool StartOnNewPage { get; }

    /// <summary>
    /// Indicates whether to combine child section requirements into this document
    /// </summary>
    bool CombineChildItemRelations { get; }

    /// <summary>
    /// The set of ISpecificationDocument objects related to this document
    /// </summary>
    /// <remarks>
    /// These should be documents that have one or more requirements that are members of
    /// RelatedDocuments.
    /// </remarks>
    IList<ISpecificationDocument> RelatedDocuments { get; }

    /// <summary>
    /// The ISpecificationRequirements defined in this document
    /// </summary>
    IList<ISpecificationRequirement> RelatedRequirements { get;  }

  }
}
