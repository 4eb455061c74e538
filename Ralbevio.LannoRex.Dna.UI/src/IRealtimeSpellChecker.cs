/*
 * The as-you-type spell checker as SpellCheckHelper sees it: the rich-text document checker and
 * the text box checker both take the same settings, are switched on and off as a whole, and are
 * handed the autocorrect table together with the control they check.
 */
using System.Globalization;

using Keyoti.RapidSpell;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// A spell checker that underlines mistakes while the user types.
	/// </summary>
	internal interface IRealtimeSpellChecker
	{
		RapidSpellChecker RapidSpellChecker { get; }
		string DictFilePath { get; set; }
		CultureInfo Culture { get; set; }
		bool CheckCompoundWords { get; set; }
		bool FindCapitalizedSuggestions { get; set; }
		bool IgnoreXML { get; set; }
		LanguageType LanguageParser { get; set; }
		bool LookIntoHyphenatedText { get; set; }
		bool SuggestSplitWords { get; set; }
		bool AllowAnyCase { get; set; }
		bool AllowMixedCase { get; set; }
		bool WarnDuplicates { get; set; }
		bool IgnoreCapitalizedWords { get; set; }
		bool IgnoreURLsAndEmailAddresses { get; set; }
		bool IgnoreWordsWithDigits { get; set; }
		bool IncludeUserDictionaryInSuggestions { get; set; }
		UserDictionary UserDictionary { get; set; }

		/// <summary>
		/// Starts checking as the user types.
		/// </summary>
		void Activate();

		/// <summary>
		/// Stops checking as the user types.
		/// </summary>
		void Deactivate();

		/// <summary>
		/// Switches autocorrect on or off, with the entries of the given table, for the given control.
		/// </summary>
		void SetAutoCorrect(bool enabled, AutocorrectTable table, object control);
	}
}
