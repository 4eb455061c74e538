/*
 * Pairs a property name with a type to form a value key; equality, hashing and both operators
 * compare the two parts, so the key works for dictionary lookups.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Stores a key for a style property.
	/// </summary>
	[DebuggerDisplay("({Type}, {Name})")]
	internal struct StylePropertyKey: IEquatable<StylePropertyKey>
	{
		private string mName;
		private Type mType;
		
		public StylePropertyKey(string name, Type type)
		{
			mName = name;
			mType = type;
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		public string Name
		{
			get { return mName; }
		}

		/// <summary>
		/// Gets the type.
		/// </summary>
		public Type Type
		{
			get { return mType; }
		}

		/// <summary>
		/// Types compare with the Type equality operator and names with ordinal string equality.
		/// </summary>
		public bool Equals(StylePropertyKey other)
		{
			return (mType == other.mType) && (mName == other.mName);
		}
		
		public override bool Equals(object obj)
		{
			return (obj is StylePropertyKey) && (Equals((StylePropertyKey)obj));
		}
		
		public override int GetHashCode()
		{
			// Both fields must be non-null here, and the default struct value has null fields. The
			// shift moves the type's hash into the upper bits before the two hashes are combined.
			return mName.GetHashCode() ^ (mType.GetHashCode() << 16);
		}
		
		public override string ToString()
		{
			// The braces are literal text, so a Double property named Width prints as
			// ({System.Double}, Width).
			return "({" + mType.FullName + "}, " + mName + ")";
		}
		
		public static bool operator ==(StylePropertyKey x, StylePropertyKey y)
		{
			return x.Equals(y);
		}
		
		public static bool operator !=(StylePropertyKey x, StylePropertyKey y)
		{
			return !x.Equals(y);
		}
	}
}
