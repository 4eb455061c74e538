/*
 * Stand-in for FirstFloor.Documents.TextPointer: a position in a fixed document given by its page
 * number (1-based) and the character index within that page's text. Pointers compare by page, then
 * by index.
 */
using System;

namespace FirstFloor.Documents
{
	/// <summary>A position in a fixed document: page number and character index on that page.</summary>
	public class TextPointer : IComparable<TextPointer>
	{
		public TextPointer(int pageNumber, int textIndex)
		{
			PageNumber = pageNumber;
			TextIndex = textIndex;
		}

		public int PageNumber { get; private set; }

		public int TextIndex { get; private set; }

		public int CompareTo(TextPointer other)
		{
			if (other == null) return 1;
			int result = PageNumber.CompareTo(other.PageNumber);
			return result != 0 ? result : TextIndex.CompareTo(other.TextIndex);
		}

		public override bool Equals(object obj)
		{
			TextPointer other = obj as TextPointer;
			return other != null && CompareTo(other) == 0;
		}

		public override int GetHashCode()
		{
			return PageNumber * 397 ^ TextIndex;
		}

		public static bool operator ==(TextPointer a, TextPointer b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
			return a.CompareTo(b) == 0;
		}

		public static bool operator !=(TextPointer a, TextPointer b) { return !(a == b); }

		public static bool operator <(TextPointer a, TextPointer b) { return a.CompareTo(b) < 0; }

		public static bool operator >(TextPointer a, TextPointer b) { return a.CompareTo(b) > 0; }

		public override string ToString()
		{
			return string.Format("{0}:{1}", PageNumber, TextIndex);
		}
	}
}
