/*
 * Tests one object whose text is spread over several strings (name, description, column and
 * custom property texts) against a TextSearcher's conditions as a whole: each condition may be
 * met by any of the strings. TextSearcher.CreateMultiMatcher hands one out.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Matches the text of one object, given piece by piece, against a search.
	/// </summary>
	internal interface IMultiTextMatcher
	{
		/// <summary>
		/// Gets whether the object can still match, i.e. no text so far contained an excluded term.
		/// </summary>
		bool CanMatch { get; }

		/// <summary>
		/// Gets whether the texts added so far meet every condition of the search.
		/// </summary>
		bool Matches { get; }

		/// <summary>
		/// Adds one more text of the object.
		/// </summary>
		void AddMatchText(string text);
	}
}
