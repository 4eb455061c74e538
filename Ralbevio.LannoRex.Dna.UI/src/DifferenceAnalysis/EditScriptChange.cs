/*
 * Describes one step of an edit script: its position in sequence A and in sequence B, plus how
 * many elements are deleted from A and how many are inserted from B. Each concrete change fills
 * only one of the two counts and reports zero for the other, so consumers can read every change
 * through the same four properties.
 */
namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis {
	internal abstract class EditScriptChange {
		public abstract int StartIndexA { get; }
		public abstract int StartIndexB { get; }
		public abstract int DeleteCount { get; }
		public abstract int InsertCount { get; }
	}

	/// <summary>
	/// A run of DeleteCount elements removed from A, starting at StartIndexA; StartIndexB is the
	/// matching position in B.
	/// </summary>
	internal class EditScriptDeletion : EditScriptChange {
		private int mStartIndexA;
		private int mStartIndexB;
		private int mDeleteCount;

		public EditScriptDeletion(int startIndexA, int startIndexB, int count) {
			mStartIndexA = startIndexA;
			mStartIndexB = startIndexB;
			mDeleteCount = count;
		}

		public override int StartIndexA {
			get { return mStartIndexA; }
		}

		public override int StartIndexB {
			get { return mStartIndexB; }
		}

		public override int DeleteCount {
			get { return mDeleteCount; }
		}

		public override int InsertCount {
			get { return 0; }
		}
	}

	/// <summary>
	/// A run of InsertCount elements taken from B at StartIndexB and inserted into A at
	/// StartIndexA.
	/// </summary>
	internal class EditScriptInsertion : EditScriptChange {
		private int mStartIndexA;
		private int mStartIndexB;
		private int mInsertCount;

		public EditScriptInsertion(int startIndexA, int startIndexB, int count) {
			mStartIndexA = startIndexA;
			mStartIndexB = startIndexB;
			mInsertCount = count;
		}

		public override int StartIndexA {
			get { return mStartIndexA; }
		}

		public override int StartIndexB {
			get { return mStartIndexB; }
		}

		public override int DeleteCount {
			get { return 0; }
		}

		public override int InsertCount {
			get { return mInsertCount; }
		}
	}
}
