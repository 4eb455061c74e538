/*
 * One change found by the DifferenceAnalyzer: where it lies in the new document (start index and
 * length) and, from the subclass, whether it is an insertion or a deletion.
 */
namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis {
	internal abstract class ChangeInfo {
		private int mStartIndex;
		private int mLength;

		protected ChangeInfo(int startIndex, int length) {
			mStartIndex = startIndex;
			mLength = length;
		}

		public abstract ChangeType ChangeType {
			get;
		}

		public int StartIndex {
			get { return mStartIndex; }
		}

		public int Length {
			get { return mLength; }
		}

		/// <summary>Moves the change to a new start index and length.</summary>
		public void Reset(int start, int length) {
			mStartIndex = start;
			mLength = length;
		}
	}
}
