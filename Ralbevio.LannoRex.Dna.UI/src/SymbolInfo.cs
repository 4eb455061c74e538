/*
 * A symbol to insert into a document: the character and the name of the typeface it is drawn
 * with (null for the text's own font). The recent-symbols list keeps frozen copies and finds
 * repeats by value.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// A character together with the typeface it comes from.
	/// </summary>
	public class SymbolInfo : ICloneable, IEquatable<SymbolInfo>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SymbolInfo"/> class.
		/// </summary>
		/// <param name="character">The character.</param>
		/// <param name="typefaceName">The name of the typeface, or null for the current font.</param>
		public SymbolInfo(char character, string typefaceName)
		{
			mCharacter = character;
			mTypefaceName = typefaceName;
		}

		/// <summary>
		/// Gets or sets the character.
		/// </summary>
		public char Character
		{
			get { return mCharacter; }
			set { checkFrozen(); mCharacter = value; }
		}

		/// <summary>
		/// Gets or sets the name of the typeface, or null for the current font.
		/// </summary>
		public string TypefaceName
		{
			get { return mTypefaceName; }
			set { checkFrozen(); mTypefaceName = value; }
		}

		/// <summary>
		/// Gets whether the instance can no longer be changed.
		/// </summary>
		public bool IsFrozen
		{
			get { return mIsFrozen; }
		}

		/// <summary>
		/// Makes the instance unchangeable.
		/// </summary>
		public void Freeze()
		{
			mIsFrozen = true;
		}

		/// <summary>
		/// Returns an unfrozen copy.
		/// </summary>
		public object Clone()
		{
			return new SymbolInfo(mCharacter, mTypefaceName);
		}

		public bool Equals(SymbolInfo other)
		{
			return other != null && other.mCharacter == mCharacter && String.Equals(other.mTypefaceName, mTypefaceName, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as SymbolInfo);
		}

		public override int GetHashCode()
		{
			return mCharacter.GetHashCode() ^ (mTypefaceName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(mTypefaceName));
		}

		private void checkFrozen()
		{
			if (mIsFrozen)
				throw new InvalidOperationException();
		}

		private char mCharacter;
		private string mTypefaceName;
		private bool mIsFrozen;
	}
}
