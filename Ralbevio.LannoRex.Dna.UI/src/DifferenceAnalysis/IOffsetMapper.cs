/*
 * Maps positions between a plain text taken from a document and the document itself, whose
 * positions also count content the text leaves out.
 */
namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis
{
  internal interface IOffsetMapper
  {
    /// <summary>
    /// Maps an index in the text to the index in the document.
    /// </summary>
    int MapToDocumentIndex( int indexInText );

    /// <summary>
    /// Maps an index in the document to the index in the text.
    /// </summary>
    int MapToTextIndex( int indexInDocument );
  }
}
