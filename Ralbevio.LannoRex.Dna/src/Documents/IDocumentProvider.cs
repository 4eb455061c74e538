/*
 * Implemented by the objects that own a stored document body: sections and the snapshot captures
 * of section bodies. The storage and the image manager reach the body through DocumentData and
 * file it under DocumentId.
 */
namespace Ralbevio.LannoRex.Dna.Documents
{
	/// <summary>
	/// An object that owns a document body.
	/// </summary>
	internal interface IDocumentProvider
	{
		/// <summary>
		/// Gets the id the document is stored under.
		/// </summary>
		IdPair DocumentId { get; }

		/// <summary>
		/// Gets the document body.
		/// </summary>
		DocumentData DocumentData { get; }
	}
}
