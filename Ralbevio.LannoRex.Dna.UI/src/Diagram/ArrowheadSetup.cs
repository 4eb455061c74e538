/*
 * The arrowheads of a line's two ends and the direction each points, handled as one value so the
 * ribbon's arrowhead gallery can show, compare and apply a whole setup at once.
 */
using System;
using Ralbevio.LannoRex.Dna.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// All four fields are set only by the constructor, so a setup's equality and hash stay fixed
	/// once it is made. default(ArrowheadSetup) holds the zero value of each enum.
	/// </summary>
	public struct ArrowheadSetup : IEquatable<ArrowheadSetup>
	{
		private readonly Arrowhead mFromArrowhead;
		private readonly Arrowhead mToArrowhead;
		private readonly ArrowDirection mFromDirection;
		private readonly ArrowDirection mToDirection;

		public ArrowheadSetup(Arrowhead fromArrowhead, Arrowhead toArrowhead, ArrowDirection fromDirection, ArrowDirection toDirection)
		{
			mFromArrowhead = fromArrowhead;
			mToArrowhead = toArrowhead;
			mFromDirection = fromDirection;
			mToDirection = toDirection;
		}

		public Arrowhead FromArrowhead
		{
			get { return mFromArrowhead; }
		}

		public Arrowhead ToArrowhead
		{
			get { return mToArrowhead; }
		}

		public ArrowDirection FromDirection
		{
			get { return mFromDirection; }
		}

		public ArrowDirection ToDirection
		{
			get { return mToDirection; }
		}

		public bool Equals(ArrowheadSetup other)
		{
			return mFromArrowhead == other.mFromArrowhead && mToArrowhead == other.mToArrowhead
				&& mFromDirection == other.mFromDirection && mToDirection == other.mToDirection;
		}

		public override bool Equals(object obj)
		{
			// A boxed setup is compared field by field; null or any other type gives false.
			return obj is ArrowheadSetup && Equals((ArrowheadSetup)obj);
		}

		public override int GetHashCode()
		{
			// Each enum gets its own four-bit slot while its value is below 16. For example,
			// arrowheads 1 and 2 with directions 0 and 1 give 4096 ^ 512 ^ 0 ^ 1 = 4609. Larger
			// values overlap in the XOR.
			return ((int)mFromArrowhead << 12) ^ ((int)mToArrowhead << 8) ^ ((int)mFromDirection << 4) ^ (int)mToDirection;
		}

		/// <summary>
		/// Both operators go through Equals, so == and Equals always agree.
		/// </summary>
		public static bool operator ==(ArrowheadSetup left, ArrowheadSetup right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ArrowheadSetup left, ArrowheadSetup right)
		{
			return !left.Equals(right);
		}
	}
}
