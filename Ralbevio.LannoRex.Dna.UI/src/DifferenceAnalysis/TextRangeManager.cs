/*
 * Tracks text ranges and shifts their positions as inserted passages are collapsed and removed
 * passages are expanded. Ranges are added in sets. After FinishSet, each inserted or removed range
 * added later permanently moves or resizes the ranges of the finished set. Inserted ranges start
 * at full length and collapse to zero, while removed ranges start at zero and expand to their
 * original length. Each collapse or expand builds one update per affected range, applies them all,
 * and stores them under the toggled range so that the opposite call can revert exactly those
 * offsets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis {
	internal class TextRangeManager {
		private class ManagedTextRange : TextRange {
			public ManagedTextRange(int startIndex, int length) : base(startIndex, length) { }

			public void Change(int newStartIndex, int newLength) {
				StartIndex = newStartIndex;
				Length = newLength;
			}
		}

		private class InsertedTextRange : ManagedTextRange {
			public InsertedTextRange(int startIndex, int length) : base(startIndex, length) { }
		}

		/// <summary>
		/// Stores a length of 0 and keeps the passed length as OriginalLength, which is the amount
		/// the range grows by when expanded.
		/// </summary>
		private class RemovedTextRange : ManagedTextRange {
			private int mOriginalLength;

			public RemovedTextRange(int startIndex, int length) : base(startIndex, 0) {
				mOriginalLength = length;
			}

			public int OriginalLength {
				get { return mOriginalLength; }
			}
		}

		/// <summary>
		/// Orders null first, then by StartIndex, and breaks ties by putting the shorter Length
		/// first.
		/// </summary>
		private class ManagedTextRangeComparer : System.Collections.Generic.IComparer<ManagedTextRange> {
			public ManagedTextRangeComparer() {}

			public int Compare(ManagedTextRange x, ManagedTextRange y) {
				if (x == null) {
					if (y == null) {
						return 0;
					} else {
						return -1;
					}
				} else {
					if (y == null) {
						return 1;
					}
				}
				int cmp = x.StartIndex.CompareTo(y.StartIndex);
				if (cmp == 0) {
					return x.Length.CompareTo(y.Length);
				}
				return cmp;
			}
		}

		/// <summary>
		/// A reversible change to one range: Apply subtracts the offsets from the start or the
		/// length, and Revert adds them back, so a negative offset moves a range right or grows it.
		/// The TryCreate methods choose the update a given range needs, or return null when the
		/// range is unaffected.
		/// </summary>
		private abstract class RangeUpdate {
			public static RangeUpdate TryCreateForCollapse(InsertedTextRange collapsingRange, ManagedTextRange testRange) {
				int collapsingEnd = collapsingRange.StartIndex + collapsingRange.Length;
				int testEnd = testRange.StartIndex + testRange.Length;

				// A range at or after the collapsing range's end shifts left by its length; for
				// example, start 20 becomes 15 when collapsing start 10, length 5.
				if (testRange.StartIndex >= collapsingEnd) {
					return new MoveUpdate(testRange, collapsingRange.Length);
				} else if (testRange.StartIndex == collapsingRange.StartIndex) {
					int extraLength = testEnd - collapsingEnd;
					if (extraLength > 0) {
						return new ResizeUpdate(testRange, testRange.Length - extraLength);
					} else {
						return new ResizeUpdate(testRange, testRange.Length);
					}
				} else if (testRange.StartIndex > collapsingRange.StartIndex) {
					int cut = testEnd - collapsingEnd;
					if (cut > 0) {
						return new MoveAndResizeUpdate(testRange, testRange.StartIndex - collapsingRange.StartIndex, testRange.Length - cut);
					} else {
						return new MoveAndResizeUpdate(testRange, testRange.StartIndex - collapsingRange.StartIndex, testRange.Length);
					}
				} else if (testEnd > collapsingRange.StartIndex) {
					int cut = testEnd - collapsingEnd;
					if (cut > 0) {
						return new ResizeUpdate(testRange, collapsingRange.Length);
					} else {
						return new ResizeUpdate(testRange, testEnd - collapsingRange.StartIndex);
					}
				}
				// Ranges that lie wholly before the collapsing range are unaffected.
				return null;
			}

			public static RangeUpdate TryCreateForExpand(RemovedTextRange expandingRange, ManagedTextRange testRange) {
				int expandingEnd = expandingRange.StartIndex + expandingRange.Length;
				int testEnd = testRange.StartIndex + testRange.Length;

				// The expanding range is matched by reference first. Its length starts at 0, so
				// the next test would otherwise move it instead of growing it by OriginalLength.
				if ((Object)testRange == (Object)expandingRange) {
					return new ResizeUpdate(testRange, -expandingRange.OriginalLength);
				} else if (testRange.StartIndex >= expandingEnd) {
					return new MoveUpdate(testRange, -expandingRange.OriginalLength);
				} else if (testEnd > expandingRange.StartIndex) {
					return new ResizeUpdate(testRange, -expandingRange.OriginalLength);
				}
				return null;
			}

			/// <summary>
			/// Applied to finished ranges when a new inserted range is added. Ranges at or after
			/// its start shift right by its length, and ranges spanning its start grow by it; for
			/// example, start 10 becomes 13 for an insertion at 8 with length 3.
			/// </summary>
			public static RangeUpdate TryCreateForNewInsertion(InsertedTextRange insertedRange, ManagedTextRange testRange) {
				int testEnd = testRange.StartIndex + testRange.Length;
				if (testRange.StartIndex >= insertedRange.StartIndex) {
					return new MoveUpdate(testRange, -insertedRange.Length);
				} else if (testEnd > insertedRange.StartIndex) {
					return new ResizeUpdate(testRange, -insertedRange.Length);
				}
				return null;
			}

			/// <summary>
			/// The mirror case for a new removed range, using OriginalLength. Ranges at or after
			/// its end shift left and overlapping ranges shrink; for example, start 12 becomes 9 for
			/// a removal at 8 with original length 3.
			/// </summary>
			public static RangeUpdate TryCreateForNewRemoval(RemovedTextRange removedRange, ManagedTextRange testRange) {
				int testEnd = testRange.StartIndex + testRange.Length;
				int removedEnd = removedRange.StartIndex + removedRange.OriginalLength;
				if (testRange.StartIndex >= removedEnd) {
					return new MoveUpdate(testRange, removedRange.OriginalLength);
				} else if (testRange.StartIndex >= removedRange.StartIndex) {
					int cut = testEnd - removedEnd;
					int resize = cut > 0 ? testRange.Length - cut : testRange.Length;
					return new MoveAndResizeUpdate(testRange, testRange.StartIndex - removedRange.StartIndex, resize);
				} else if (testEnd > removedRange.StartIndex) {
					if (testEnd > removedEnd) {
						return new ResizeUpdate(testRange, removedRange.OriginalLength);
					} else {
						return new ResizeUpdate(testRange, testEnd - removedRange.StartIndex);
					}
				}
				return null;
			}

			private ManagedTextRange mTargetRange;

			protected RangeUpdate(ManagedTextRange targetRange) {
				mTargetRange = targetRange;
			}

			public abstract void Apply();

			public abstract void Revert();

			protected ManagedTextRange TargetRange {
				get { return mTargetRange; }
			}

			private class MoveUpdate : RangeUpdate {
				private int mOffset;

				public MoveUpdate(ManagedTextRange targetRange, int offset) : base(targetRange) {
					mOffset = offset;
				}

				public override void Apply() {
					TargetRange.Change(TargetRange.StartIndex - mOffset, TargetRange.Length);
				}

				public override void Revert() {
					TargetRange.Change(TargetRange.StartIndex + mOffset, TargetRange.Length);
				}
			}

			private class ResizeUpdate : RangeUpdate {
				private int mOffset;

				public ResizeUpdate(ManagedTextRange targetRange, int offset) : base(targetRange) {
					mOffset = offset;
				}

				public int Offset {
					get { return mOffset; }
				}

				public override void Apply() {
					TargetRange.Change(TargetRange.StartIndex, TargetRange.Length - mOffset);
				}

				public override void Revert() {
					TargetRange.Change(TargetRange.StartIndex, TargetRange.Length + mOffset);
				}
			}

			private class MoveAndResizeUpdate : RangeUpdate {
				private int mMoveOffset;
				private int mResizeOffset;

				public MoveAndResizeUpdate(ManagedTextRange targetRange, int moveOffset, int resizeOffset) : base(targetRange) {
					mMoveOffset = moveOffset;
					mResizeOffset = resizeOffset;
				}

				public override void Apply() {
					TargetRange.Change(TargetRange.StartIndex - mMoveOffset, TargetRange.Length - mResizeOffset);
				}

				public override void Revert() {
					TargetRange.Change(TargetRange.StartIndex + mMoveOffset, TargetRange.Length + mResizeOffset);
				}
			}
		}

		/// <summary>
		/// All tracked ranges in the order they were added; indexes up to mFinishedIndex form the
		/// finished set.
		/// </summary>
		private List<ManagedTextRange> mRanges;
		/// <summary>
		/// Ranges currently toggled away from their initial state (collapsed inserted ranges,
		/// expanded removed ranges), each with the updates that revert it; null until the first
		/// toggle.
		/// </summary>
		private Dictionary<ManagedTextRange, RangeUpdate[]> mAdjustments;
		private static ManagedTextRangeComparer mComparer = new ManagedTextRangeComparer();
		/// <summary>
		/// Index of the last range in the finished set, or -1 when no set is finished.
		/// </summary>
		private int mFinishedIndex;

		public TextRangeManager() {
			mRanges = new List<ManagedTextRange>();
			mFinishedIndex = -1;
		}

		/// <summary>
		/// Only type values 0 to 2 are accepted. A new inserted or removed range shifts the
		/// finished ranges at once; these shifts are not recorded and cannot be reverted. Ranges
		/// added since the last FinishSet are never adjusted.
		/// </summary>
		public TextRange AddTrackedRange(int startIndex, int length, TextRangeType type) {
			if (startIndex < 0) {
				throw new ArgumentOutOfRangeException("startIndex", "Non-negative number required.");
			}
			if (length < 0) {
				throw new ArgumentOutOfRangeException("length", "Non-negative number required.");
			}
			if ((int)type < 0 || (int)type > 2) {
				throw new InvalidEnumArgumentException("type", (int)type, typeof(TextRangeType));
			}
			ManagedTextRange range;
			List<RangeUpdate> updates = null;
			if (type == TextRangeType.Inserted) {
				InsertedTextRange insRange = new InsertedTextRange(startIndex, length);
				range = insRange;
				if (mFinishedIndex >= 0) { 
					updates = new List<RangeUpdate>(mFinishedIndex + 1);
					for (int i = mFinishedIndex; i >= 0; i--) {
						RangeUpdate update = RangeUpdate.TryCreateForNewInsertion(insRange, mRanges[i]);
						if (update != null) {
							updates.Add(update);
						}
					}
				}
			} else if (type == TextRangeType.Removed) {
				RemovedTextRange rmvRange = new RemovedTextRange(startIndex, length);
				range = rmvRange;
				if (mFinishedIndex >= 0) {
					updates = new List<RangeUpdate>(mFinishedIndex + 1);
					for (int i = mFinishedIndex; i >= 0; i--) {
						RangeUpdate update = RangeUpdate.TryCreateForNewRemoval(rmvRange, mRanges[i]);
						if (update != null) {
							updates.Add(update);
						}
					}
				}
			} else {
				// Any other type adds a plain range that shifts nothing.
				range = new ManagedTextRange(startIndex, length);
			}
			if (updates != null && updates.Count > 0) {
				foreach (var update in updates) {
					update.Apply();
				}
			}
			mRanges.Add(range);
			return range;
		}

		/// <summary>
		/// Marks every range added so far as the finished set that later inserted or removed ranges
		/// will shift.
		/// </summary>
		public void FinishSet() {
			mFinishedIndex = mRanges.Count - 1;
		}

		/// <summary>
		/// Also discards all recorded collapse and expand state.
		/// </summary>
		public void ClearRanges() {
			mAdjustments = null;
			mRanges.Clear();
			mFinishedIndex = -1;
		}

		/// <summary>
		/// Collapses an inserted range and records its updates, or undoes an earlier expansion of a
		/// removed range. Throws if the range is already in that state, is not tracked, or is of
		/// another kind.
		/// </summary>
		public void CollapseRange(TextRange range) {
			if (range == null) {
				throw new ArgumentNullException("range");
			}
			InsertedTextRange iRange = range as InsertedTextRange;
			if (iRange != null) {
				if (mAdjustments != null && mAdjustments.ContainsKey(iRange)) {
					throw new ArgumentException("Range is already collapsed.", "range");
				}
				int index = mRanges.IndexOf(iRange);
				if (index == -1) {
					throw new ArgumentException("Invalid range.", "range");
				}
				collapseInsertedRange(iRange, index);
			} else {
				RemovedTextRange rRange = range as RemovedTextRange;
				if (rRange != null) {
					if (mAdjustments == null || !mAdjustments.ContainsKey(rRange)) {
						throw new ArgumentException("Range is already collapsed.", "range");
					}
					revertAdjustedRange(rRange);
				} else {
					throw new InvalidOperationException("Only inserted or removed ranges can be expanded or collapsed.");
				}
			}
		}

		/// <summary>
		/// Mirror of CollapseRange: expands a removed range, or undoes the collapse of an inserted
		/// range.
		/// </summary>
		public void ExpandRange(TextRange range) {
			if (range == null) {
				throw new ArgumentNullException("range");
			}
			RemovedTextRange rRange = range as RemovedTextRange;
			if (rRange != null) {
				if (mAdjustments != null && mAdjustments.ContainsKey(rRange)) {
					throw new ArgumentException("Range is already expanded.", "range");
				}
				int index = mRanges.IndexOf(rRange);
				if (index == -1) {
					throw new ArgumentException("Invalid range.", "range");
				}
				expandRemovedRange(rRange, index);
			} else {
				InsertedTextRange iRange = range as InsertedTextRange;
				if (iRange != null) {
					if (mAdjustments == null || !mAdjustments.ContainsKey(iRange)) {
						throw new ArgumentException("Range is already expanded.", "range");
					}
					revertAdjustedRange(iRange);
				} else {
					throw new InvalidOperationException("Only inserted or removed ranges can be expanded or collapsed.");
				}
			}
		}

		private void collapseInsertedRange(InsertedTextRange insertedRange, int rangeIndex) {
			if (mAdjustments == null) {
				mAdjustments = new Dictionary<ManagedTextRange, RangeUpdate[]>();
			}

			int count = mRanges.Count;
			List<RangeUpdate> updates = new List<RangeUpdate>(count);

			// Visits every range exactly once, starting at the range itself and wrapping round to
			// the one before it. For example, count 4 with rangeIndex 2 visits 2, 3, 0, then 1.
			// With only one range the loop is skipped and only the final call runs.
			int start = (count + rangeIndex - 1) % count;
			int index = rangeIndex;

			while (index != start) {
				ManagedTextRange curRange = mRanges[index];
				RangeUpdate update = RangeUpdate.TryCreateForCollapse(insertedRange, curRange);
				if (update != null) {
					updates.Add(update);
				}
				index = (index + 1) % count;
			}

			ManagedTextRange sRange = mRanges[start];
			RangeUpdate sUpdate = RangeUpdate.TryCreateForCollapse(insertedRange, sRange);
			if (sUpdate != null) {
				updates.Add(sUpdate);
			}
			// All updates are created before any is applied, so every TryCreate call sees the
			// positions from before this collapse.
			foreach (var update in updates) {
				update.Apply();
			}
			// Storing the updates marks the range as collapsed for later checks and lets
			// ExpandRange revert them.
			mAdjustments.Add(insertedRange, updates.ToArray());
		}

		private void expandRemovedRange(RemovedTextRange removedRange, int rangeIndex) {
			if (mAdjustments == null) {
				mAdjustments = new Dictionary<ManagedTextRange, RangeUpdate[]>();
			}

			int count = mRanges.Count;
			List<RangeUpdate> updates = new List<RangeUpdate>(count);
			// Uses the same wrap-around visiting order and the same create-then-apply steps as
			// collapseInsertedRange, but with expansion updates.
			int start = (count + rangeIndex - 1) % count;
			int index = rangeIndex;
			while (index != start) {
				ManagedTextRange curRange = mRanges[index];
				RangeUpdate update = RangeUpdate.TryCreateForExpand(removedRange, curRange);
				if (update != null) {
					updates.Add(update);
				}
				index = (index + 1) % count;
			}
			ManagedTextRange sRange = mRanges[start];
			RangeUpdate sUpdate = RangeUpdate.TryCreateForExpand(removedRange, sRange);
			if (sUpdate != null) {
				updates.Add(sUpdate);
			}

			foreach (var update in updates) {
				update.Apply();
			}
			mAdjustments.Add(removedRange, updates.ToArray());
		}

		/// <summary>
		/// Reverts exactly the offsets recorded when the range was toggled and then forgets them,
		/// which returns the range to its initial state.
		/// </summary>
		private void revertAdjustedRange(ManagedTextRange range) {
			RangeUpdate[] updates = mAdjustments[range];
			foreach (var update in updates) {
				update.Revert();
			}
			mAdjustments.Remove(range);
		}
	}
}
