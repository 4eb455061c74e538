/*
 * Whether a change found by the DifferenceAnalyzer adds content to the new document or takes
 * content of the old one away.
 */
namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis {
	internal enum ChangeType {
		Insertion,
		Deletion
	}
}
