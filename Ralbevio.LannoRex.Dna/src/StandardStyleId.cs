/*
 * Identifies built-in word-processor styles by a private integer. Ids 0–6 cover Normal, five
 * headings and the table-of-contents entry, and ids 1000–1003 are character styles. One static
 * array holds every named instance and drives enumeration, lookup by localized display name, and
 * numeric parsing. Parse and ToString map to and from field names by reflecting over the public
 * static fields. Equality and hashing use only the integer, so instances with the same id are
 * interchangeable, and default(StandardStyleId) has id 0 and equals Normal.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Indicates a Microsoft Word standard (built-in) style.
	/// </summary>
	public struct StandardStyleId : IEquatable<StandardStyleId>
	{
		#region Static Data

		/// <summary>
		/// Must stay declared before the public fields. Static initializers run in textual order,
		/// and each public field reads an element of this array, which would still be null if the
		/// array came later. Each field is tied to its entry by index position, not by id.
		/// </summary>
		static readonly StandardStyleId[] mStandardIds = new StandardStyleId[]
		{
			new StandardStyleId(0),
			new StandardStyleId(1),
			new StandardStyleId(2),
			new StandardStyleId(3),
			new StandardStyleId(4),
			new StandardStyleId(5),
			new StandardStyleId(6),
			new StandardStyleId(1000),
			new StandardStyleId(1001),
			new StandardStyleId(1002),
			new StandardStyleId(1003)
		};

		#endregion

		#region Public Data Members

		/// <summary>
		/// Indicates the built-in Microsoft Word Normal style.
		/// </summary>
		public static readonly StandardStyleId Normal = mStandardIds[0];

		/// <summary>
		/// Indicates the built-in Microsoft Word Heading 1 style.
		/// </summary>
		public static readonly StandardStyleId Heading1 = mStandardIds[1];

		/// <summary>
		/// Indicates the built-in Microsoft Word Heading 2 style.
		/// </summary>
		public static readonly StandardStyleId Heading2 = mStandardIds[2];

		/// <summary>
		/// Indicates the built-in Microsoft Word Heading 3 style.
		/// </summary>
		public static readonly StandardStyleId Heading3 = mStandardIds[3];

		/// <summary>
		/// Indicates the built-in Microsoft Word Heading 4 style.
		/// </summary>
		public static readonly StandardStyleId Heading4 = mStandardIds[4];

		/// <summary>
		/// Indicates the built-in Microsoft Word Heading 5 style.
		/// </summary>
		public static readonly StandardStyleId Heading5 = mStandardIds[5];

		/// <summary>
		/// Indicates the built-in Microsoft Word Table of Contents entry style.
		/// </summary>
		public static readonly StandardStyleId TocEntry = mStandardIds[6];

		/// <summary>
		/// Indicates the built-in Microsoft Word Strong character style.
		/// </summary>
		public static readonly StandardStyleId Strong = mStandardIds[7];

		/// <summary>
		/// Indicates the built-in Microsoft Word Emphasis character style.
		/// </summary>
		public static readonly StandardStyleId Emphasis = mStandardIds[8];

		/// <summary>
		/// Indicates the built-in Microsoft Word Table of Contents/Figure Number character style.
		/// </summary>
		public static readonly StandardStyleId TocNumber = mStandardIds[9];

		/// <summary>
		/// Indicates the built-in Microsoft Word Hyperlink character style.
		/// </summary>
		public static readonly StandardStyleId Hyperlink = mStandardIds[10];

		#endregion

		#region Static Members

		/// <summary>
		/// Retrieves an array containing all standard style ids.
		/// </summary>
		/// <returns>A new array containing all standard style ids.</returns>
		public static StandardStyleId[] GetValues()
		{
			// Returns a copy, so callers can't overwrite or reorder the shared table that the
			// public fields, MapNameToId and Parse rely on.
			return (StandardStyleId[])mStandardIds.Clone();
		}

		/// <summary>
		/// Determines whether a style id refers to a paragraph style.
		/// </summary>
		/// <param name="id">The style id.</param>
		/// <returns><c>true</c> if the id refers to a paragraph-type style; <c>false</c> otherwise.</returns>
		public static bool IsParagraphStyle(StandardStyleId id)
		{
			// True only for ids 1 to 999, meaning Heading1 through TocEntry; Normal (id 0) passes
			// neither this test nor IsCharacterStyle.
			return id.mId >= 1 && id.mId < 1000;
		}

		/// <summary>
		/// Determines whether a style id refers to a character style.
		/// </summary>
		/// <param name="id">The style id.</param>
		/// <returns><c>true</c> if the id refers to a character-type style; <c>false</c> otherwise.</returns>
		public static bool IsCharacterStyle(StandardStyleId id)
		{
			// Ids 1000 and above: Strong, Emphasis, TocNumber and Hyperlink.
			return id.mId >= 1000;
		}

		/// <summary>
		/// Compares against the localized display names from getName, not the field names, using
		/// ordinal case-insensitive matching; returns null when no standard style's display name
		/// matches.
		/// </summary>
		internal static StandardStyleId? MapNameToId(string name)
		{
			foreach (StandardStyleId id in mStandardIds)
			{
				if (string.Compare(name, getName(id.mId), StringComparison.OrdinalIgnoreCase) == 0)
					return id;
			}
			return null;
		}

		internal static bool IsStandardName(string name)
		{
			return MapNameToId(name).HasValue;
		}

		/// <summary>
		/// Accepts a public field name in any case ("heading2" gives Heading2) or a decimal id with
		/// surrounding whitespace (" 1001 " gives Emphasis). Numbers not in the table, such as 7,
		/// and any other text throw ArgumentException.
		/// </summary>
		internal static StandardStyleId Parse(string value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			// Search all public static fields in the type for one with the specified name.
			foreach (FieldInfo fieldInfo in typeof(StandardStyleId).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField))
			{
				if (fieldInfo.FieldType == typeof(StandardStyleId))
				{
					if (string.Compare(value, fieldInfo.Name, StringComparison.OrdinalIgnoreCase) == 0)
						return (StandardStyleId)fieldInfo.GetValue(null);
				}
			}

			// No name matches. Try a numeric match with a valid id.
			int number;
			// InvariantCulture keeps parsing independent of the current locale; only surrounding
			// whitespace is allowed, so text with a sign or group separators fails the number
			// test.
			if (Int32.TryParse(value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out number))
			{
				foreach (StandardStyleId id in mStandardIds)
				{
					if (id.mId == number)
						return id;
				}
			}

			// Neither a name nor a number matches, so the value is invalid.
			throw new ArgumentException(Properties.Resources.ArgumentException_InvalidStandardStyleText, "value");
		}

		#endregion

		#region Private Members

		/// <summary>
		/// The single mapping from id to localized display name, used by Name and MapNameToId.
		/// Every instance carries one of the listed ids, because the constructor is private and a
		/// default instance has id 0.
		/// </summary>
		static string getName(int id)
		{
			switch (id)
			{
				case 0: return Properties.Resources.StandardStyleName_Normal;
				case 1: return Properties.Resources.StandardStyleName_Heading1;
				case 2: return Properties.Resources.StandardStyleName_Heading2;
				case 3: return Properties.Resources.StandardStyleName_Heading3;
				case 4: return Properties.Resources.StandardStyleName_Heading4;
				case 5: return Properties.Resources.StandardStyleName_Heading5;
				case 6: return Properties.Resources.StandardStyleName_TocEntry;
				case 1000: return Properties.Resources.StandardStyleName_Strong;
				case 1001: return Properties.Resources.StandardStyleName_Emphasis;
				case 1002: return Properties.Resources.StandardStyleName_TocNumber;
				case 1003: return Properties.Resources.StandardStyleName_Hyperlink;
				default: throw new ArgumentException(Properties.Resources.ArgumentException_InvalidStandardStyleId, "id");
			}
		}

		/// <summary>
		/// The style's entire state: Equals compares it and GetHashCode returns it.
		/// </summary>
		int mId;

		private StandardStyleId(int id)
		{
			mId = id;
		}

		#endregion

		#region Public Members

		/// <summary>
		/// Gets the name of this standard style.
		/// </summary>
		public string Name
		{
			get { return getName(mId); }
		}

		/// <summary>
		/// Returns the unique name of this style id.
		/// </summary>
		/// <returns>The name of this style.</returns>
		public override string ToString()
		{
			// Search all public static fields in the type for one with a matching value.
			foreach (FieldInfo fieldInfo in typeof(StandardStyleId).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField))
			{
				// Matches by id and returns the first public field name found, so Heading3 yields
				// "Heading3".
				if (fieldInfo.FieldType == typeof(StandardStyleId) && ((StandardStyleId)fieldInfo.GetValue(null)).mId == mId)
					return fieldInfo.Name;
			}

			// No name matches, so we have an instance value that doesn't match a static field.
			return base.ToString();
		}

		/// <summary>
		/// Returns the hash code of this struct.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			// The id itself is the hash, so distinct ids never collide.
			return mId;
		}

		/// <summary>
		/// Gets a value indicating whether another object is equal to this instance.
		/// </summary>
		/// <param name="obj">The other object to test for equality.</param>
		/// <returns><c>true</c> if the other object is equal to this instance, <c>false</c> otherwise.</returns>
		public override bool Equals(object obj)
		{
			return obj is StandardStyleId && Equals((StandardStyleId)obj);
		}

		/// <summary>
		/// Gets a value indicating whether another struct is equal to this instance.
		/// </summary>
		/// <param name="other">The other struct to test for equality.</param>
		/// <returns><c>true</c> if the other struct is equal to this instance, <c>false</c> otherwise.</returns>
		public bool Equals(StandardStyleId other)
		{
			return mId == other.mId;
		}

		/// <summary>
		/// Gets a value indicating whether two structs are equal.
		/// </summary>
		/// <param name="x">The left-hand struct to compare.</param>
		/// <param name="y">The right-hand struct to compare.</param>
		/// <returns><c>true</c> if the structs are equal, <c>false</c> otherwise.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
		public static bool operator ==(StandardStyleId x, StandardStyleId y)
		{
			return x.Equals(y);
		}

		/// <summary>
		/// Gets a value indicating whether two structs are not equal.
		/// </summary>
		/// <param name="x">The left-hand struct to compare.</param>
		/// <param name="y">The right-hand struct to compare.</param>
		/// <returns><c>true</c> if the structs are not equal, <c>false</c> otherwise.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
		public static bool operator !=(StandardStyleId x, StandardStyleId y)
		{
			return !x.Equals(y);
		}

		#endregion
	}
}
