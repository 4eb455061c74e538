/*
 * Parses a search string into a list of conditions and tests text against all of them. Plain words
 * match as substrings of target words and quoted text must appear as consecutive whole words. A
 * leading minus excludes a word or phrase, and a leading plus keeps a stop word. A bar or the
 * localized or-word joins its neighbours into a Choice. processText builds the list once through
 * addMatch; IsMatch checks one string, while MultiMatcher gathers several strings for one object.
 * Conditions hold positions into mSearchText, so they only work with the searcher that built them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System.Text.RegularExpressions;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Trims text to specific varraints of spaces for word searching.
	/// </summary>
	internal class TextSearcher
	{
		/// <summary>
		/// mOrWord is the localized word used as the or word.
		/// </summary>
		private static readonly string mOrWord = Resources.Search_Or;

		/// <summary>
		/// mSearchText contains the search text trimmed down to contain single items of space.
		/// </summary>
		private string mSearchText;
		/// <summary>
		/// mMatches is the list of items to look for.
		/// </summary>
		private List<Match> mMatches;
		/// <summary>
		/// mIgnoreStopWords determines whether we ignore words like "a" "the" and such.
		/// </summary>
		private bool mIgnoreStopWords;

		/// <summary>
		/// Initializes a new instance of the TextSearcher class. 
		/// </summary>
		/// <param name="searchText">The search text to parse and look for.</param>
		/// <param name="includeAllStopWords">True if stop words are to be included in the search.</param>
		public TextSearcher(string searchText, bool includeAllStopWords)
		{
			mIgnoreStopWords = !includeAllStopWords;
			processText(searchText);
		}

		/// <summary>
		/// SearchText gets the search text this was trimmed and parsed from.
		/// </summary>
		public string SearchText
		{
			get
			{
				return mSearchText;
			}
		}

		/// <summary>
		/// IsMatch makes determination on whether this string matches the search.
		/// </summary>
		/// <param name="text">The string to test against.</param>
		/// <returns>True if this matches the search text.</returns>
		public bool IsMatch(string text)
		{
			// An empty or whitespace-only search has no conditions and matches everything.
			if (mMatches.Count == 0)
				return true;

			TargetText searchText = new TargetText(text);

			bool hasNonSecondaryMatches = false;
			// Every condition must hold, and the first failure ends the test. For example, 'cat
			// -dog' matches 'the cat sat' but not 'cat and dog'.
			foreach (Match match in mMatches)
			{
				if (!match.Matches(mSearchText, searchText))
					return false;

				hasNonSecondaryMatches = true;
			}

			return hasNonSecondaryMatches;
		}

		/// <summary>
		/// Creates an object that can determine if an object that has a multi-property
		/// aggregate of text will return a match. This is useful in determining if you
		/// created a search text box that queries both a name and summary, but you
		/// don't care which of both it's in.
		/// </summary>
		/// <returns>An object that can determine if an object with a multi-property
		/// aggregate of text will match.</returns>
		public IMultiTextMatcher CreateMultiMatcher()
		{
			return new MultiMatcher(this);
		}

		#region Processing

		/// <summary>
		/// processText goes character by character down the search string and creates
		/// objects that can be iterated on to see which strings we are looking for.
		/// </summary>
		/// <param name="searchText">The text to search for.</param>
		private void processText(string searchText)
		{
			mSearchText = searchText ?? String.Empty;
			mMatches = new List<Match>();

			// wordState is 1 while inside a word and 0 otherwise; wordStart is where the current
			// word began.
			int wordStart = -1;
			int wordState = 0;

			Phrase phraseMatch = null;
			// unprocessedPhrase trails phraseMatch by one character. This lets the word ended by a
			// closing quote still go into the phrase before the phrase is added as a condition.
			Phrase unprocessedPhrase = null;

			for (int i = 0; i < mSearchText.Length; i++)
			{
				char c = mSearchText[i];
				int newState;

				if (c == '\"')
				{
					if (phraseMatch == null)
					{
						// Determine if this phrase match is of the absence ilk.
						if ((wordState == 1) && (wordStart == (i - 1)) && (mSearchText[wordStart] == '-'))
						{
							// The minus was read as a one-character word. Clearing wordState
							// discards it and turns the phrase into an exclusion.
							wordState = 0;
							phraseMatch = new Phrase(true);
						}
						else
							phraseMatch = new Phrase(false);

						newState = 0;
					}
					else
					{
						newState = 0;
						phraseMatch = null;
					}
				}
				else if (phraseMatch != null)
				{
					// Inside quotes, whitespace separates the phrase's words and a bar is ordinary
					// text.
					if (Char.IsWhiteSpace(c))
						newState = 0;
					else
						newState = 1;
				}
				else if (Char.IsWhiteSpace(c))
				{
					newState = 0;
				}
				else if (c == '|')
				{
					// Special case for or - unconditionally end
					// the current word and add a word for an or.
					if (wordState == 1)
					{
						// A bar needs no surrounding spaces. For 'cat|dog', 'cat' ends here and
						// the bar is then added as its own one-character word.
						this.addMatch(new Word(mSearchText, wordStart, i));
						wordState = 0;
					}
					this.addMatch(new Word(mSearchText, i, i + 1));
					newState = 0;
				}
				else
				{
					newState = 1;
				}

				// Boundaries are acted on only when the state changes. A word that ends goes into
				// the open phrase if there is one; otherwise it becomes its own condition.
				if (wordState == 0 && newState == 1)
					wordStart = i;
				else if (wordState == 1 && newState == 0)
				{
					if (unprocessedPhrase != null)
						unprocessedPhrase.AddWord(mSearchText, wordStart, i);
					else
						this.addMatch(new Word(mSearchText, wordStart, i));
				}

				// The phrase is added only after its quote has closed and its last word has been
				// taken in.
				if (phraseMatch == null && unprocessedPhrase != null)
					this.addMatch(unprocessedPhrase);

				wordState = newState;
				unprocessedPhrase = phraseMatch;
			}

			// Closes a word that runs to the end of the text. An unclosed quote still yields its
			// phrase with the words read so far.
			if (wordState == 1)
			{
				if (unprocessedPhrase != null)
					unprocessedPhrase.AddWord(mSearchText, wordStart, mSearchText.Length);
				else
					this.addMatch(new Word(mSearchText, wordStart, mSearchText.Length));
			}
			if (unprocessedPhrase != null)
				this.addMatch(unprocessedPhrase);

			// A trailing or-marker has nothing after it to join, so it is dropped; for 'cat |'
			// only 'cat' remains.
			removeLastOrMatch();
		}

		/// <summary>
		/// removeLastOrMatch will remove the last "or" for the last match. If the
		/// last match was an "or" match, it will make it right.
		/// </summary>
		/// <returns>True if the last match was an "or".</returns>
		private bool removeLastOrMatch()
		{
			if ((mMatches.Count > 0) && isOrMatch(mMatches[mMatches.Count - 1]))
			{
				mMatches.RemoveAt(mMatches.Count - 1);
				return true;
			}

			return false;
		}

		/// <summary>
		/// isOrMatch determines if this is an or word or object that results from it.
		/// </summary>
		/// <param name="match">The object to test.</param>
		/// <returns>True if this is or but represents "or".</returns>
		private bool isOrMatch(Match match)
		{
			Word wordMatch = match as Word;
			if (wordMatch != null)
			{
				// A bar counts only as a one-character word. The or-word is compared with the
				// current culture's rules, case-sensitively.
				if ((wordMatch.Length == 1) && (mSearchText[wordMatch.Start] == '|'))
					return true;
				if ((wordMatch.Length == mOrWord.Length) && (String.Compare(mOrWord, 0, mSearchText, wordMatch.Start, mOrWord.Length, StringComparison.CurrentCulture) == 0))
					return true;
			}

			return false;
		}

		/// <summary>
		/// addMatch will add a match to the list, but will not add empty or stop words.
		/// In addition, it will set up the or state.
		/// </summary>
		/// <param name="match">The match to add.</param>
		private void addMatch(Match match)
		{
			Word wordMatch = match as Word;
			if (wordMatch != null)
			{
				// Empty words, such as a lone minus or pure punctuation, are dropped. Stop words
				// are also dropped while they are being ignored, unless forced with a plus or
				// equal to the or-word, which must survive to form choices.
				if ((wordMatch.Length == 0) ||
					((!wordMatch.Force) && (mIgnoreStopWords) && (TextUtility.IsStopWord(mSearchText, wordMatch.Start, wordMatch.Length)) && (!isOrMatch(wordMatch))))
				{
					return;
				}
			}
			else
			{
				Phrase phraseMatch = match as Phrase;
				if ((phraseMatch != null) && (!phraseMatch.HasWords))
				{
					return;
				}
			}

			// When the last condition is an or-marker, it is removed and the new condition is
			// paired with the one before it. Trace 'cat | dog': 'dog' removes the bar and replaces
			// 'cat' with Choice(cat, dog). If nothing is left before the marker, the new condition
			// is simply added, so leading markers vanish.
			if (removeLastOrMatch() && !isOrMatch(match) && (mMatches.Count > 0) && !isOrMatch(mMatches[mMatches.Count - 1]))
			{
				Match alternative = mMatches[mMatches.Count - 1];
				mMatches[mMatches.Count - 1] = new Choice(alternative, match);
			}
			else
			{
				mMatches.Add(match);
			}
		}

		#endregion
		#region Inner Classes

		/// <summary>
		/// MultiMatcher is an object to test if an object's multi-property text
		/// aggregation contains our search text. For example, if you have a text
		/// box that searches for text in both an object's name and summary, but
		/// you don't want to differentiate about what box it is in, you use this
		/// to test.
		/// </summary>
		private class MultiMatcher : IMultiTextMatcher
		{
			private TextSearcher mOwner;
			/// <summary>
			/// Holds one flag per owner condition, at the same index. Normal conditions start unmet
			/// and turn true once any text satisfies them; inverted ones start true and stay true
			/// unless some text contains what they exclude.
			/// </summary>
			private bool[] mMatchStates;
			/// <summary>
			/// Set as soon as any text breaks an exclusion. After that, AddMatchText checks nothing
			/// more and the object cannot match.
			/// </summary>
			private bool mFailedInvertedMatch;

			public MultiMatcher(TextSearcher owner)
			{
				mOwner = owner;
				mMatchStates = new bool[mOwner.mMatches.Count];
				for (int i = 0; i < mMatchStates.Length; i++)
				{
					if (mOwner.mMatches[i].IsInverted)
						mMatchStates[i] = true;
				}
			}

			public bool CanMatch
			{
				get
				{
					return !mFailedInvertedMatch;
				}
			}

			public bool Matches
			{
				get
				{
					for (int i = 0; i < mMatchStates.Length; i++)
					{
						if (!mMatchStates[i])
							return false;
					}

					return true;
				}
			}

			public void AddMatchText(string text)
			{
				if ((mMatchStates.Length == 0) || mFailedInvertedMatch)
					return;

				TargetText searchText = new TargetText(text);
				for (int i = 0; i < mMatchStates.Length; i++)
				{
					if (!mOwner.mMatches[i].IsInverted)
					{
						if (!mMatchStates[i] && mOwner.mMatches[i].Matches(mOwner.mSearchText, searchText))
							mMatchStates[i] = true;
					}
					else
					{
						// Every added text must be free of the excluded item. For '-draft', a name
						// 'Plan' with a summary 'draft notes' fails the whole object.
						if (!mOwner.mMatches[i].Matches(mOwner.mSearchText, searchText))
						{
							mMatchStates[i] = false;
							mFailedInvertedMatch = true;
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Splits a target string at whitespace into words, trims punctuation from each end, and
		/// keeps starts and lengths in parallel lists for Word and Phrase to scan.
		/// </summary>
		private class TargetText
		{
			/// <summary>
			/// mText is the text to match against.
			/// </summary>
			private string mText;
			/// <summary>
			/// mWordStarts is the location in mText where the work is set.
			/// </summary>
			private List<int> mWordStarts;
			/// <summary>
			/// mWordLengths is how many characters in mText the word is.
			/// </summary>
			private List<int> mWordLengths;

			public TargetText(string text)
			{
				mText = text ?? String.Empty;

				mWordStarts = new List<int>();
				mWordLengths = new List<int>();

				int wordState = 0;
				for (int i = 0; i < mText.Length; i++)
				{
					char c = mText[i];
					int newState;
					if (Char.IsWhiteSpace(c))
						newState = 0;
					else
						newState = 1;

					if (wordState == 0 && newState == 1)
					{
						mWordStarts.Add(i);
					}
					else if (wordState == 1 && newState == 0)
					{
						// Trimming may move the recorded start forward, so it is written back
						// before the length is stored. A pure-punctuation token keeps its place
						// with length zero.
						int start = mWordStarts[mWordStarts.Count - 1];
						int end = i;
						Word.TrimPunctuation(mText, ref start, ref end);
						mWordStarts[mWordStarts.Count - 1] = start;
						mWordLengths.Add(end - start);
					}

					wordState = newState;
				}

				if (wordState == 1)
				{
					int start = mWordStarts[mWordStarts.Count - 1];
					int end = mText.Length;
					Word.TrimPunctuation(mText, ref start, ref end);
					mWordStarts[mWordStarts.Count - 1] = start;
					mWordLengths.Add(end - start);
				}
			}

			public string Text
			{
				get
				{
					return mText;
				}
			}

			public IList<int> WordStarts
			{
				get
				{
					return mWordStarts;
				}
			}

			public IList<int> WordLengths
			{
				get
				{
					return mWordLengths;
				}
			}
		}

		/// <summary>
		/// Match represents a specific condition to match.
		/// </summary>
		private abstract class Match
		{
			public abstract bool Matches(string searchText, TargetText text);

			public abstract bool IsInverted
			{
				get;
			}
		}

		/// <summary>
		/// Word represents a specific word to match.
		/// </summary>
		private class Word : Match
		{
			private int mStart;
			private int mLength;
			private bool mMatchAbsence;
			private bool mForce;
			private string mWord;

			/// <summary>
			/// Moves start forward and end back past anything that is not a letter or digit. For
			/// 'Hello!' as (0,6) this gives (0,5); all-punctuation ranges shrink to zero length.
			/// </summary>
			public static void TrimPunctuation(string text, ref int start, ref int end)
			{
				while ((start < end) && (!Char.IsLetterOrDigit(text[start])))
				{
					start++;
				}

				while ((end > start) && (!Char.IsLetterOrDigit(text[end - 1])))
				{
					end--;
				}
			}

			public Word(string text, int start, int end)
			{
				// Only one leading marker is read: a minus makes an exclusion, and a plus forces a
				// stop word in.
				if (text[start] == '-')
				{
					start++;
					mMatchAbsence = true;
				}
				else if (text[start] == '+')
				{
					start++;
					mForce = true;
				}

				// A lone bar is kept untrimmed so isOrMatch can still recognise it.
				if (!((end - start == 1) && (text[start] == '|')))
					TrimPunctuation(text, ref start, ref end);

				mStart = start;
				mLength = end - start;
			}

			public bool Force
			{
				get
				{
					return mForce;
				}
			}
			public int Start
			{
				get
				{
					return mStart;
				}
			}

			public int Length
			{
				get
				{
					return mLength;
				}
			}

			public override bool IsInverted
			{
				get
				{
					return mMatchAbsence;
				}
			}

			/// <summary>
			/// Tests for a substring inside each target word long enough to hold the search word,
			/// ignoring case under the current culture. For 'cat', 'Concatenate' matches; for an
			/// exclusion, the result is reversed.
			/// </summary>
			public override bool Matches(string searchText, TargetText text)
			{
				for (int i = 0; i < text.WordLengths.Count; i++)
				{
					if (text.WordLengths[i] >= mLength)
					{
						if (mWord == null)
							mWord = searchText.Substring(mStart, mLength);

						if (text.Text.IndexOf(mWord, text.WordStarts[i], text.WordLengths[i], StringComparison.CurrentCultureIgnoreCase) >= 0)
							return !mMatchAbsence;
					}
				}

				return mMatchAbsence;
			}
		}

		/// <summary>
		/// Phrase represents a complex match. It will keep track of a series of words that
		/// need to be matched, but also ignores the first white-space type characters preceeding
		/// and transitioning between them.
		/// </summary>
		private class Phrase : Match
		{
			private bool mMatchAbsence;
			private List<int> mWordStarts;
			private List<int> mWordLengths;

			public Phrase(bool matchAbsence)
			{
				mMatchAbsence = matchAbsence;
			}

			public bool HasWords
			{
				get
				{
					return mWordStarts != null;
				}
			}

			public override bool IsInverted
			{
				get
				{
					return mMatchAbsence;
				}
			}

			/// <summary>
			/// Words that trim to nothing are skipped. The lists are created on the first real
			/// word, which is what HasWords checks.
			/// </summary>
			public void AddWord(string searchText, int start, int end)
			{
				Word.TrimPunctuation(searchText, ref start, ref end);
				if (end <= start)
					return;

				if (mWordStarts == null)
				{
					mWordStarts = new List<int>();
					mWordLengths = new List<int>();
				}

				mWordStarts.Add(start);
				mWordLengths.Add(end - start);
			}

			/// <summary>
			/// Slides a window over the target words. At each start, every phrase word must equal
			/// the target word at the same offset in length and case-insensitive text. For 'red
			/// car', 'a Red car.' matches but 'red sports car' does not.
			/// </summary>
			public override bool Matches(string searchText, TargetText text)
			{
				for (int i = text.WordStarts.Count - mWordStarts.Count, s = 0; s <= i; s++)
				{
					bool scanState = true;
					for (int j = 0; j < mWordStarts.Count; j++)
					{
						if ((text.WordLengths[s + j] != mWordLengths[j]) ||
							(String.Compare(
								searchText, mWordStarts[j],
								text.Text, text.WordStarts[s + j],
								mWordLengths[j], StringComparison.CurrentCultureIgnoreCase) != 0))
						{
							scanState = false;
							break;
						}
					}
					if (scanState)
						return !mMatchAbsence;
				}

				return mMatchAbsence;
			}
		}

		/// <summary>
		/// Choice represents a specific alternative match that lets us specify an or match.
		/// </summary>
		private class Choice : Match
		{
			/// <summary>
			/// mMatch is the first match to try.
			/// </summary>
			private Match mMatch;
			/// <summary>
			/// mAlternative is the alternative match to try.
			/// </summary>
			private Match mAlternative;

			public Choice(Match match, Match alternative)
			{
				mMatch = match;
				mAlternative = alternative;
			}

			/// <summary>
			/// Counts as inverted when either side is, so MultiMatcher treats the whole choice as
			/// an exclusion.
			/// </summary>
			public override bool IsInverted
			{
				get
				{
					bool result = false;
					if (mMatch != null)
						result |= mMatch.IsInverted;
					if (!result && (mAlternative != null))
						result |= mAlternative.IsInverted;

					return result;
				}
			}

			public void SetAlternative(Match alternative)
			{
				mAlternative = alternative;
			}

			public override bool Matches(string searchText, TargetText text)
			{
				if (mMatch != null && mMatch.Matches(searchText, text))
					return true;
				if (mAlternative != null && mAlternative.Matches(searchText, text))
					return true;
				return false;
			}
		}

		#endregion
	}
}
