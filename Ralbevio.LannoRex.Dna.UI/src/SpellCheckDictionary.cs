/*
 * Describes one spell-check dictionary file by its file name and its display name. When the file
 * name follows a fixed "DICT-" pattern, it also derives a culture name and a CultureInfo from that
 * name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Keyoti.RapidSpell;
using Ralbevio.LannoRex.Dna.UI.Properties;
using Ralbevio.LannoRex.Dna;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Defines a spell check dictionary property.
	/// </summary>
	internal class SpellCheckDictionary
	{
		#region Construction

		/// <summary>
		/// Creates a new SpellCheckDictionary instance.
		/// </summary>
		/// <param name="fileName">The name of the dict file, including the extension.</param>
		/// <param name="displayName">The name to be displayed in the UI.</param>
		public SpellCheckDictionary(string fileName, string displayName)
		{
			mFileName = fileName;
			mDisplayName = displayName;
		}

		#endregion

		#region Public members

		/// <summary>
		/// Gets the name of the dict file, including the extension.
		/// </summary>
		public string FileName { get { return mFileName; } }
		
		/// <summary>
		/// Gets the name to be displayed in the UI.
		/// </summary>
		public string DisplayName { get { return mDisplayName; } }
		
		/// <summary>
		/// Gets the name of the culture for this dictionary.
		/// </summary>
		public string CultureName
		{
			get
			{
				// The name must be at least ten characters long, start with "DICT-" and have a
				// hyphen at index 7; the result is then the five characters that follow "DICT-".
				// For example, "DICT-NL-NL-Dutch.dict" gives "NL-NL". Any other name gives an
				// empty string.
				if ((FileName.Length >= 10) && (FileName.Substring(0, 5) == "DICT-") && (FileName[7] == '-'))
					return FileName.Substring(5, 5);

				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the culture for this dictionary.
		/// </summary>
		public CultureInfo Culture
		{
			get
			{
				// CultureName returns an empty string, not null, for names that don't match, and
				// new CultureInfo with an empty name gives the invariant culture.
				string name = CultureName;

				if (name != null)
					return new CultureInfo(name);
				
				return null;
			}
		}

		#endregion

		#region Private members

		private string mFileName;
		private string mDisplayName;

		#endregion
	}
}
