/*
 * Immutable value type for one tab stop, made of an alignment type, a leader type and a
 * non-negative offset. The constructor checks all three arguments before storing them. Equality
 * compares all three fields, and the == and != operators both route through the same Equals.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
	[System.Diagnostics.DebuggerDisplay("{OffsetInInches}\", {TabType}")]
	public struct TabStop : IEquatable<TabStop>
	{
		private TabStopType mTabType;
		private TabStopLeaderType mLeaderType;
		private float mOffset;

		public TabStop(TabStopType tabType, TabStopLeaderType leaderType, float offset)
		{
			// Throw InvalidEnumArgumentException due to structureal limitation.
			if (tabType < TabStopType.None || tabType > TabStopType.Bar)
				throw new InvalidEnumArgumentException("tabType", (int)tabType, typeof(TabStopType));

			// Throw InvalidEnumArgumentException due to structureal limitation.
			if (leaderType < TabStopLeaderType.None || leaderType > TabStopLeaderType.Underline)
				throw new InvalidEnumArgumentException("leaderType", (int)leaderType, typeof(TabStopLeaderType));

			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset", offset, Resources.ArgumentOutOfRangeException_MustBeNonNegative);

			mTabType = tabType;
			mLeaderType = leaderType;
			mOffset = offset;
		}

		public TabStopType TabType { get { return mTabType; } }
		public TabStopLeaderType LeaderType { get { return mLeaderType; } }
		public float Offset { get { return mOffset; } }
		/// <summary>
		/// Offset is counted in 1/1440 of an inch, so an offset of 720 gives 0.5 inches.
		/// </summary>
		public double OffsetInInches { get { return (mOffset / 1440.0); } }

		public bool Equals(TabStop other)
		{
			return other.mTabType == this.mTabType &&
					other.mLeaderType == this.mLeaderType &&
					other.mOffset == this.mOffset;
		}

		public override bool Equals(object obj)
		{
			return obj is TabStop && this.Equals((TabStop)obj);
		}

		public override int GetHashCode()
		{
			// Leader type is left out of the hash, so stops that differ only in leader share a
			// hash. This still agrees with Equals, because equal stops always hash equally.
			return (mOffset.GetHashCode() ^ (((int)mTabType) << 20));
		}

		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
		public static bool operator ==(TabStop x, TabStop y)
		{
			return x.Equals(y);
		}

		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
		public static bool operator !=(TabStop x, TabStop y)
		{
			return !x.Equals(y);
		}
	}
}
