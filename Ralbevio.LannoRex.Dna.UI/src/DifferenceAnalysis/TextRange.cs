/*
 * Base for a range given by a start index and a length; only subclasses can change either value,
 * through the protected setters.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis {
	[Serializable]
	internal abstract class TextRange {
		private int mStartIndex;
		private int mLength;

		public TextRange(int startIndex, int length) {
			mStartIndex = startIndex;
			mLength = length;
		}

		public virtual int StartIndex {
			get { return mStartIndex; }
			protected set { mStartIndex = value; }
		}

		public virtual int Length {
			get { return mLength; }
			protected set { mLength = value; }
		}
	}
}
