/*
 * Records, for one imported value, whether the default, no mapping or a numbered value mapping
 * produced it, together with the value itself. The case is packed into one nullable index: the
 * constructor encodes it, the read-only properties decode it, and equality and hashing compare
 * both the index and the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// Contains extra information about a value on a database object that was imported from external data.
	/// </summary>
	public struct ColumnResult : IEquatable<ColumnResult>
	{
		/// <summary>
		/// -2 means the default was used, -1 means no mapping index was given, and 0 or more is the
		/// mapping index; null occurs only in default(ColumnResult), because the constructor always
		/// assigns it.
		/// </summary>
		private int? mMappingIndex;
		private object mValue;


		internal ColumnResult(bool usedDefault, int? mappingIndex, object value)
		{
			// usedDefault takes precedence over mappingIndex, so (true, 4, x) stores -2, not 4.
			if (usedDefault)
				mMappingIndex = -2;
			else if (!mappingIndex.HasValue)
				mMappingIndex = -1;
			else
				mMappingIndex = mappingIndex.Value;
			mValue = value;
		}


		/// <summary>
		/// Returns <see langword="true"/> if the column was mapped at all; that is, a value came from the import source.
		/// </summary>
		public bool WasImported
		{
			get { return mMappingIndex.HasValue; }
		}

		/// <summary>
		/// Returns <see langword="true"/> if the column was mapped at all and its value could not be parsed; that is, the fallback value was used.
		/// </summary>
		public bool UsedFallback
		{
			get { return mMappingIndex.HasValue && mMappingIndex.Value == -2; }
		}

		/// <summary>
		/// Returns <see langword="true"/> if the column was mapped at all and value mappings were used; that is, the value was transformed from the value in the import source.
		/// </summary>
		public bool UsedMapping
		{
			get { return mMappingIndex.HasValue && mMappingIndex.Value >= 0; }
		}

		/// <summary>
		/// Gets the 0-based index of the value mapping that was used to map this value.
		/// </summary>
		public int MappingIndex
		{
			get
			{
				// Both -1 and -2 come back as -1, so this property alone cannot tell those two
				// cases apart.
				if (mMappingIndex.HasValue && mMappingIndex.Value >= 0)
					return mMappingIndex.Value;
				return -1;
			}
		}

		/// <summary>
		/// Gets the actual value of the object.
		/// </summary>
		public object Value
		{
			get { return mValue; }
		}


		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			return obj is ColumnResult && Equals((ColumnResult)obj);
		}

		/// <inheritdoc/>
		public bool Equals(ColumnResult other)
		{
			int? a = other.mMappingIndex;
			int? b = mMappingIndex;
			// Comparing GetValueOrDefault and HasValue separately keeps a null index distinct from
			// an index of 0.
			return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue && object.Equals(other.mValue, mValue);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			// Shifting the index hash left by 16 bits keeps it from cancelling the value's hash;
			// for index 3 the term is 3 << 16 = 196608.
			if (mValue != null)
				return mValue.GetHashCode() ^ (mMappingIndex.GetHashCode() << 16);
			return mMappingIndex.GetHashCode();
		}


		/// <summary>
		/// Returns <see langword="true"/> if two values are the same.
		/// </summary>
		public static bool operator ==(ColumnResult result1, ColumnResult result2)
		{
			return result1.Equals(result2);
		}

		/// <summary>
		/// Returns <see langword="true"/> if two values are different.
		/// </summary>
		public static bool operator !=(ColumnResult result1, ColumnResult result2)
		{
			return !result1.Equals(result2);
		}
	}
}
