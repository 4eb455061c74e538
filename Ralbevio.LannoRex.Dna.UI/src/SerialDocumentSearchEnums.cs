/*
 * The small types of the search that runs through the documents of a specification one after
 * another (find/replace and spell check): the direction, how many documents take part, the
 * answer of moving to the next document, and the searcher the manager drives.
 */
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// The direction of a serial document search.
	/// </summary>
	internal enum SerialDocumentSearchDirection
	{
		Down,
		Up
	}

	/// <summary>
	/// Which documents a serial document search goes through.
	/// </summary>
	internal enum SerialDocumentSearchMode
	{
		SingleDocument,
		CurrentSection,
		EntireSpec
	}

	/// <summary>
	/// The result of moving a serial document search on to the next document.
	/// </summary>
	internal enum MoveToNextSerialDocumentResult
	{
		Failed,
		Succeeded,
		Reset
	}

	/// <summary>
	/// Finds the matches in one document view for a <see cref="SerialDocumentSearchManager"/>.
	/// </summary>
	internal interface ISerialDocumentSearcher
	{
		bool SupportsMovingUp { get; }

		void Reset();

		SerialDocumentSearchResult FindNext(SerialDocumentView view, DocumentPosition startPosition, DocumentPosition endPosition, SerialDocumentSearchDirection direction);

		DocumentPosition GetStartingPosition(SerialDocumentView view, DocumentPosition initialPosition);
	}
}
