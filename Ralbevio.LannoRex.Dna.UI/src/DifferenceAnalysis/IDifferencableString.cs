/*
 * A sequence the LCS edit-script search can compare element by element: its length and indexed
 * access to its elements (characters, words, ...).
 */
namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis {
	internal interface IDifferencableString<T> {
		int Length {
			get;
		}

		T this[int index] {
			get;
		}
	}
}
