/*
 * The kind of range the TextRangeManager tracks: text inserted into the document, text removed
 * from it (both shift the ranges already finished), or deleted text that is kept in the marked-up
 * document and so shifts nothing.
 */
namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis {
	internal enum TextRangeType {
		Inserted,
		Removed,
		Deleted
	}
}
