/*
 * A WPF Typeface of an installed font family, carrying the family name the user sees. The font
 * lists (FontItemsCollection, SystemTypefaceCollection) hold these, and the font combo boxes show
 * DisplayName.
 */
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// A typeface known by the name of its font family.
	/// </summary>
	public class NamedTypeface : Typeface
	{
		/// <summary>
		/// Initializes a new instance for the regular typeface of the named font family.
		/// </summary>
		/// <param name="displayName">The name of the font family.</param>
		public NamedTypeface(string displayName)
			: base(displayName)
		{
			mDisplayName = displayName;
		}

		/// <summary>
		/// Gets the name of the font family, as shown to the user and written to documents.
		/// </summary>
		public string DisplayName
		{
			get { return mDisplayName; }
		}

		public override string ToString()
		{
			return mDisplayName;
		}

		private readonly string mDisplayName;
	}
}
