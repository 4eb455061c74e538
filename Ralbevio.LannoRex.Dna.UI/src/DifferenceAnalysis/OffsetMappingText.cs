/*
 * Holds a piece of text together with an IOffsetMapper and forwards index conversions in both
 * directions to that mapper, so callers can work in the text's positions and translate them to and
 * from the source document. Both constructor arguments must be non-null, and neither can be
 * replaced afterwards. No range checks are added here, so callers get whatever the mapper returns
 * for any index.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis
{
  /// <summary>
  /// Contains text and a mapper that maps indices in text to indices in the original document.
  /// </summary>
  internal class OffsetMappingText
  {
    private string mText;
    private IOffsetMapper mMapper;

    /// <summary>
    /// Initializes an instance of the <see cref="OffsetMappingText"/> class.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="mapper">The mapper that maps indices in the text to indices in the original document.</param>
    public OffsetMappingText( string text, IOffsetMapper mapper )
    {
      if ( text == null )
      {
        throw new ArgumentNullException( "text" );
      }

      if ( mapper == null )
      {
        throw new ArgumentNullException( "mapper" );
      }

      mText = text;
      mMapper = mapper;
    }

    /// <summary>
    /// Gets the contained text.
    /// </summary>
    /// <value>The text.</value>
    public string Text
    {
      get { return mText; }
    }

    /// <summary>
    /// Maps the specified index to an index in the original document.
    /// </summary>
    /// <param name="indexInText">The index in the contained text.</param>
    /// <returns>The mapped index in the original document.</returns>
    public int GetDocumentIndex( int indexInText )
    {
      return mMapper.MapToDocumentIndex( indexInText );
    }

    /// <summary>
    /// Maps the specified index to an index in the contained text.
    /// </summary>
    /// <param name="indexInDocument">The index in the original document.</param>
    /// <returns>The mapped index in the contained text.</returns>
    public int GetTextIndex( int indexInDocument )
    {
      return mMapper.MapToTextIndex( indexInDocument );
    }
  }
}
