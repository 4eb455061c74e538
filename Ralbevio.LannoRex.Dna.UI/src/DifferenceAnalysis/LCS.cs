/*
 * Computes a minimal list of insertions and deletions that turns sequence A into sequence B.
 * GetEditScript passes both sequences to an EditScriptBuilder. The builder recursively splits the
 * work around a run of equal elements that middleSnake finds, until each piece is a plain
 * insertion, a plain deletion or a single edit. It merges neighbouring pieces of the same kind
 * into pending runs, moves them into the result list, and returns that list after a final flush.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis {
	internal static class Lcs {
		public static IList<EditScriptChange> GetEditScript<T>(IDifferencableString<T> a, IDifferencableString<T> b) {
			return GetEditScript(a, b, null);
		}

		public static IList<EditScriptChange> GetEditScript<T>(IDifferencableString<T> a, IDifferencableString<T> b, IEqualityComparer<T> comparer) {
			if (comparer == null) {
				comparer = EqualityComparer<T>.Default;
			}
			return new EditScriptBuilder().Build(a, b, comparer);
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static int middleSnake<T>(IDifferencableString<T> a, int aIndex, int aLength, IDifferencableString<T> b, int bIndex, int bLength, IEqualityComparer<T> comparer, out int startX, out int startY, out int endX, out int endY) {
			int maxElements = bLength + aLength;
			int maxCost = (int)Math.Ceiling(maxElements / 2.0);
			int linearDistance = aLength - bLength;
			bool distanceIsOdd = Math.Abs(linearDistance) % 2 == 1;            //check if delta is odd/even

			// For each diagonal, these lists store the furthest x reached so far; the center
			// offset lets negative diagonals map to indexes from zero.
			var forwardIndexList = new int[maxElements * 2 + 1];
			var reverseIndexList = new int[maxElements * 2 + 1];           

			int forwardIndexCenter = maxElements,
				reverseIndexCenter = forwardIndexCenter - linearDistance;	// set the center of the reverse index (this is the distance between A and B)

			// Seeds the reverse search so that its first step, on diagonal linearDistance at cost
			// 0, starts at x = aLength, the far corner.
			reverseIndexList[reverseIndexCenter + linearDistance + 1] = aLength + 1;

			for (int cost = 0; cost <= maxCost; cost++) {
				// iterate through all possible k (or diagonal), in this case from -d to d.
				// only every other k is evaluated because k must have the same parity as d
				for (int k = -cost; k <= cost; k += 2) {
					int indexOnX;									// set as the x index in the forward index list
					// On the lower edge k = -cost, the only way in is from k + 1 with x unchanged,
					// which consumes an element of B. Otherwise the neighbour that reached further
					// is extended, and coming from k - 1 advances x, which skips an element of A.
					if (k == -cost || (k != cost && forwardIndexList[forwardIndexCenter + k - 1] < forwardIndexList[forwardIndexCenter + k + 1])) {
						indexOnX = forwardIndexList[forwardIndexCenter + k + 1];
					} else {
						indexOnX = forwardIndexList[forwardIndexCenter + k - 1] + 1;
					}
					int indexOnY = indexOnX - k;						// set as the y index in the forward index list
					int tempIndexX = indexOnX,
						tempIndexY = indexOnY;

					// Follows equal elements along the diagonal as far as they go.
					while (indexOnX < aLength && indexOnY < bLength && comparer.Equals(a[aIndex + indexOnX], b[bIndex + indexOnY])) {
						indexOnX++;
						indexOnY++;
					}
					forwardIndexList[forwardIndexCenter + k] = indexOnX;
					int kMin = linearDistance - (cost - 1), kMax = linearDistance + (cost - 1);
					if (kMin > kMax) {
						int t = kMax; kMax = kMin; kMin = t;
					}
					// With an odd length difference, the paths can only meet after a forward step,
					// so the overlap is checked here against the reverse diagonals reached in the
					// previous round, at a cost of 2 * cost - 1.
					if (cost > 0 && distanceIsOdd && k >= kMin && k <= kMax) {
						int rx = reverseIndexList[reverseIndexCenter + k];
						int ry = rx - k;
						if ((indexOnX - indexOnY == rx - ry) && (indexOnX >= rx)) {
							startX = tempIndexX; startY = tempIndexY;
							endX = indexOnX; endY = indexOnY;
							return 2 * cost - 1;
						}
					}
				}
				for (int k = -cost; k <= cost; k += 2) {
					int kr = k + linearDistance;
					int indexOnX;
					if (k == -cost || (k != cost && reverseIndexList[reverseIndexCenter + kr + 1] <= reverseIndexList[reverseIndexCenter + kr - 1])) {
						indexOnX = reverseIndexList[reverseIndexCenter + kr + 1] - 1;
					} else {
						indexOnX = reverseIndexList[reverseIndexCenter + kr - 1];
					}
					int indexOnY = indexOnX - kr;
					int tempIndexX = indexOnX,
						tempIndexY = indexOnY;

					while (indexOnX > 0 && indexOnY > 0 && comparer.Equals(a[aIndex + indexOnX - 1], b[bIndex + indexOnY - 1])) {
						indexOnX--;
						indexOnY--;
					}
					reverseIndexList[reverseIndexCenter + kr] = indexOnX;
					// With an even length difference, the meeting is found after a reverse step
					// instead, at a cost of 2 * cost.
					if (!distanceIsOdd && kr >= -cost && kr <= cost) {
						int rx = indexOnX;
						int ry = indexOnY;
						int fx = forwardIndexList[forwardIndexCenter + kr];
						int fy = fx - kr;
						if (fx - fy == rx - ry && fx >= rx) {
							startX = tempIndexX; startY = tempIndexY;
							endX = indexOnX; endY = indexOnY;
							return 2 * cost;
						}
					}
				}
			}
			// Reached only if the loops end without the two searches meeting.
			throw new InvalidOperationException("Failed to find a path.");
		}

		/// <summary>
		/// Holds at most one pending insertion run and one pending deletion run; a start of -1
		/// means that nothing is pending.
		/// </summary>
		private class EditScriptBuilder {
			private List<EditScriptChange> mScript;
			private int mInsertStart;
			private int mInsertBStart;
			private int mDeleteStart;
			private int mDeleteBStart;
			private int mInsertLength;
			private int mDeleteLength;

			public EditScriptBuilder() {}

			public IList<EditScriptChange> Build<T>(IDifferencableString<T> a, IDifferencableString<T> b, IEqualityComparer<T> comparer) {
				mScript = new List<EditScriptChange>();
				mInsertStart = -1;
				mDeleteStart = -1;

				build(a, 0, a.Length, b, 0, b.Length, comparer);

				// An index of -1 never merges, so these calls emit whatever is still pending: the
				// insertion first, unless a deletion that starts earlier is flushed ahead of it.
				processInsert(-1, 0, 0);
				processDelete(-1, 0, 0);

				return mScript;
			}

			private void build<T>(IDifferencableString<T> a, int aIndex, int aLength, IDifferencableString<T> b, int bIndex, int bLength, IEqualityComparer<T> comparer) {
				if (bLength > 0) {
					if (aLength > 0) {
						int startX, startY;
						int endX, endY;
						
						int d = middleSnake(a, aIndex, aLength, b, bIndex, bLength, comparer, out startX, out startY, out endX, out endY);
						
						// When d is greater than 1, the parts before startX/startY and after
						// endX/endY are solved recursively, and the elements between them count as
						// matched. When d is 0 the slices are equal and nothing is recorded.
						if (d > 1) {
							build(a, aIndex, startX, b, bIndex, startY, comparer);
							build(a, aIndex + endX, aLength - endX, b, bIndex + endY, bLength - endY, comparer);
						} else if (d == 1) {
							// With a single edit, offset is the length difference, so the extra
							// part of B is inserted or the extra part of A is deleted, at
							// positions derived from the snake start.
							if (bLength > aLength) {
								int offset = bLength - aLength;
								processInsert(aIndex + startX, bIndex + startY - offset, offset);
							} else {
								int offset = aLength - bLength;
								processDelete(aIndex + startX - offset, bIndex + startY, offset);
							}
						}
					} else {
						// An empty A slice means the whole B slice is one insertion.
						processInsert(aIndex, bIndex, bLength);
					}
				} else if (aLength > 0) {
					// An empty B slice means the whole A slice is one deletion.
					processDelete(aIndex, bIndex, aLength);
				}
			}

			/// <summary>
			/// Extends the pending insertion when the new one sits at the same A position and
			/// continues it in B. For example, a pending run at A=3, B=5, length 2, followed by
			/// A=3, B=7, length 1, becomes length 3. Otherwise the pending run is emitted and the
			/// new one takes its place.
			/// </summary>
			private void processInsert(int aIndex, int bIndex, int length) {
				if (mInsertStart >= 0 && mInsertStart == aIndex && mInsertBStart + mInsertLength == bIndex) {
					mInsertLength += length;
				} else {
					if (mInsertStart >= 0) {
						// A pending deletion that starts earlier in A is emitted ahead of this
						// insertion, so the script stays in A order.
						if (mDeleteStart < mInsertStart) {
							// Ensure deletes happen first.
							processDelete(-1, 0, 0);
						}
						mScript.Add(new EditScriptInsertion(mInsertStart, mInsertBStart, mInsertLength));
					}
					mInsertStart = aIndex;
					mInsertBStart = bIndex;
					mInsertLength = length;
				}
			}

			private void processDelete(int aIndex, int bIndex, int length) {
				// Extends the pending deletion when the new one continues it in A at the same B
				// position. For example, a pending run at A=4, length 2, followed by A=6, length
				// 1, becomes length 3.
				if (mDeleteStart >= 0 && mDeleteStart + mDeleteLength == aIndex && mDeleteBStart == bIndex) {
					mDeleteLength += length;
				} else {
					if (mDeleteStart >= 0) {
						if (mInsertStart < mDeleteStart) {
							// Ensure inserts happen last.
							processInsert(-1, 0, 0);
						}
						mScript.Add(new EditScriptDeletion(mDeleteStart, mDeleteBStart, mDeleteLength));
					}
					mDeleteStart = aIndex;
					mDeleteBStart = bIndex;
					mDeleteLength = length;
				}
			}
		}
	}
}
