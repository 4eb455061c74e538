/*
 * Stand-in for the Keyoti RapidSpell checking engine (RapidSpellChecker, BadWord, LanguageType).
 * It finds the words of a text that are in none of its lists: the plain English word list shipped
 * with the stand-in as a resource (base forms; regular -s, -es, -ed, -ing, -ly, -er endings are
 * derived), or a plain word list file named by DictFilePath, the user dictionary and the ignore
 * list. Suggestions are the list words nearest by edit distance, optionally with the word split in
 * two. The case, digit, URL/e-mail, XML, hyphen, compound and duplicate options act as named.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Keyoti.RapidSpell
{
	/// <summary>Language whose word rules the text parser follows.</summary>
	public enum LanguageType
	{
		ENGLISH,
		DUTCH,
		FRENCH,
		GERMAN,
		ITALIAN,
		PORTUGUESE,
		SPANISH,
		DANISH,
		NORWEGIAN,
		SWEDISH,
		GREEK
	}

	/// <summary>A word the checker flagged, with its place in the checked text (end exclusive).</summary>
	public class BadWord
	{
		public const int REASON_SPELLING = 1;
		public const int REASON_DUPLICATE = 2;

		public BadWord(string word, int startPosition, int endPosition, int reason)
		{
			Word = word;
			StartPosition = startPosition;
			EndPosition = endPosition;
			Reason = reason;
		}

		public string Word { get; private set; }
		public int StartPosition { get; private set; }
		public int EndPosition { get; private set; }
		public int Reason { get; private set; }
	}

	/// <summary>The checking engine.</summary>
	public class RapidSpellChecker : IDisposable
	{
		/// <summary>A snapshot of the checked text, position and ignore list.</summary>
		public class State
		{
			internal string Text;
			internal int Position;
			internal ArrayList IgnoreList;
			internal BadWord Previous;
		}

		private static readonly string[] sSuffixes = { "s", "es", "ed", "ing", "ly", "er", "ers" };
		private static readonly Regex sUrlOrEmail = new Regex(@"\b(?:(?:https?|ftp|file)://\S+|www\.\S+|[\w.+-]+@[\w-]+(?:\.[\w-]+)+)", RegexOptions.IgnoreCase);
		private static readonly Regex sXmlTag = new Regex(@"<[^<>]*>");
		private static HashSet<string> sBuiltInWords;
		private static readonly Dictionary<string, HashSet<string>> sFileWords = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

		private HashSet<string> mWords;
		private string mDictFilePath = string.Empty;
		private ArrayList mIgnoreList = new ArrayList();
		private readonly List<string> mSessionWords = new List<string>();
		private string mText = string.Empty;
		private int mPosition;
		private List<KeyValuePair<int, int>> mSkipped;
		private BadWord mPrevious;
		private bool mIgnoreCapitalizedWords;
		private bool mIncludeUserDictionaryInSuggestions = true;

		public RapidSpellChecker()
		{
			mWords = builtInWords();
			IgnoreURLsAndEmailAddresses = true;
			IgnoreWordsWithDigits = true;
			LookIntoHyphenatedText = true;
			FindCapitalizedSuggestions = true;
			WarnDuplicates = true;
		}

		#region Options

		/// <summary>
		/// A plain word list file (one word a line) used instead of the built-in list; empty for the
		/// built-in list. A path naming no file throws FileNotFoundException.
		/// </summary>
		public string DictFilePath
		{
			get { return mDictFilePath; }
			set
			{
				string path = value ?? string.Empty;
				if (path.Length == 0)
				{
					mWords = builtInWords();
				}
				else
				{
					lock (sFileWords)
					{
						HashSet<string> words;
						if (!sFileWords.TryGetValue(path, out words))
						{
							if (!File.Exists(path))
								throw new FileNotFoundException("The dictionary file was not found.", path);
							words = readWords(File.ReadAllLines(path));
							sFileWords[path] = words;
						}
						mWords = words;
					}
				}
				mDictFilePath = path;
			}
		}

		public UserDictionary userDictionary { get; set; }
		public ArrayList IgnoreList
		{
			get { return mIgnoreList; }
			set { mIgnoreList = value ?? new ArrayList(); }
		}

		public LanguageType LanguageParser { get; set; }
		public bool CheckCompoundWords { get; set; }
		public bool FindCapitalizedSuggestions { get; set; }
		public bool IgnoreXML { get; set; }
		public bool LookIntoHyphenatedText { get; set; }
		public bool SuggestSplitWords { get; set; }
		public bool WarnDuplicates { get; set; }
		public bool AllowAnyCase { get; set; }
		public bool AllowMixedCase { get; set; }
		public bool IgnoreURLsAndEmailAddresses { get; set; }
		public bool IgnoreWordsWithDigits { get; set; }

		/// <summary>Whether words in capitals only (e.g. "NASA") are passed.</summary>
		public bool GetIgnoreCapitalizedWords()
		{
			return mIgnoreCapitalizedWords;
		}

		public void SetIgnoreCapitalizedWords(bool value)
		{
			mIgnoreCapitalizedWords = value;
		}

		public bool GetIncludeUserDictionaryInSuggestions()
		{
			return mIncludeUserDictionaryInSuggestions;
		}

		public void SetIncludeUserDictionaryInSuggestions(bool value)
		{
			mIncludeUserDictionaryInSuggestions = value;
		}

		public void SetUserDictionary(UserDictionary dictionary)
		{
			userDictionary = dictionary;
		}

		#endregion

		#region Checking

		/// <summary>Sets the text to check, starting at <paramref name="startPosition"/>.</summary>
		public void Check(string text, int startPosition)
		{
			mText = text ?? string.Empty;
			mSkipped = null;
			mPrevious = null;
			SetPosition(startPosition);
		}

		/// <summary>Moves the place the next NextBadWord starts from.</summary>
		public void SetPosition(int position)
		{
			mPosition = Math.Max(0, Math.Min(position, mText.Length));
			mPrevious = null;
		}

		/// <summary>The next flagged word from the current position, or null at the end.</summary>
		public BadWord NextBadWord()
		{
			if (mSkipped == null)
				mSkipped = skippedRanges(mText);
			List<KeyValuePair<int, int>> skipped = mSkipped;
			string previousWord = null;
			int previousEnd = -1;
			// Starts a little before the position, at a word start, so the word before it is known
			// for the duplicate test.
			int from = Math.Max(0, mPosition - 100);
			while (from > 0 && char.IsLetterOrDigit(mText[from - 1]))
				from--;
			foreach (KeyValuePair<int, int> token in Tokenize(mText, from))
			{
				int start = token.Key, end = token.Value;
				if (isSkipped(skipped, start))
				{
					previousWord = null;
					continue;
				}
				string word = mText.Substring(start, end - start);
				if (start >= mPosition)
				{
					BadWord bad = null;
					if (WarnDuplicates && previousWord != null && string.Equals(previousWord, word, StringComparison.OrdinalIgnoreCase)
						&& mText.Substring(previousEnd, start - previousEnd).Trim().Length == 0 && char.IsLetter(word[0]))
						bad = new BadWord(word, start, end, BadWord.REASON_DUPLICATE);
					else if (!isHyphenatedCorrect(word))
						bad = new BadWord(word, start, end, BadWord.REASON_SPELLING);
					if (bad != null)
					{
						mPosition = end;
						mPrevious = bad;
						return bad;
					}
				}
				previousWord = word;
				previousEnd = end;
			}
			mPosition = mText.Length;
			return null;
		}

		/// <summary>All flagged words of <paramref name="text"/>.</summary>
		internal List<BadWord> FindBadWords(string text)
		{
			string savedText = mText;
			int savedPosition = mPosition;
			List<BadWord> result = new List<BadWord>();
			Check(text, 0);
			for (BadWord bad = NextBadWord(); bad != null; bad = NextBadWord())
				result.Add(bad);
			mText = savedText;
			mSkipped = null;
			mPosition = savedPosition;
			return result;
		}

		/// <summary>Replaces a flagged word in the checked text and goes on after the new word.</summary>
		public void ChangeBadWord(object badWord, string newWord)
		{
			BadWord bad = badWord as BadWord;
			if (bad == null)
				throw new ArgumentNullException("badWord");
			newWord = newWord ?? string.Empty;
			int start = Math.Max(0, Math.Min(bad.StartPosition, mText.Length));
			int end = Math.Max(start, Math.Min(bad.EndPosition, mText.Length));
			mText = mText.Substring(0, start) + newWord + mText.Substring(end);
			mSkipped = null;
			mPosition = start + newWord.Length;
		}

		/// <summary>Adds a word to the user dictionary, or to this session's list when there is none.</summary>
		public void AddWord(string word)
		{
			if (string.IsNullOrEmpty(word))
				return;
			if (userDictionary != null)
				userDictionary.AddWord(word);
			else if (!mSessionWords.Contains(word))
				mSessionWords.Add(word);
		}

		/// <summary>Passes every later occurrence of the word.</summary>
		public void IgnoreAll(string word)
		{
			if (!string.IsNullOrEmpty(word) && !mIgnoreList.Contains(word))
				mIgnoreList.Add(word);
		}

		public State GetUndoableStatePoint()
		{
			return new State { Text = mText, Position = mPosition, IgnoreList = new ArrayList(mIgnoreList), Previous = mPrevious };
		}

		public void RevertToUndoableStatePoint(State state)
		{
			if (state == null)
				throw new ArgumentNullException("state");
			mText = state.Text;
			mSkipped = null;
			mPosition = state.Position;
			mPrevious = state.Previous;
			mIgnoreList.Clear();
			mIgnoreList.AddRange(state.IgnoreList);
		}

		public void Dispose()
		{
			mText = string.Empty;
		}

		#endregion

		#region Suggestions

		/// <summary>
		/// Up to ten list words nearest to <paramref name="word"/> by edit distance (at most two
		/// edits), nearest first; with SuggestSplitWords also the word split into two list words.
		/// </summary>
		public ArrayList FindSuggestions(string word)
		{
			ArrayList result = new ArrayList();
			if (string.IsNullOrEmpty(word))
				return result;
			string lower = word.ToLowerInvariant();
			int limit = lower.Length <= 4 ? 1 : 2;
			List<KeyValuePair<string, int>> found = new List<KeyValuePair<string, int>>();
			IEnumerable<string> candidates = mWords;
			if (mIncludeUserDictionaryInSuggestions && userDictionary != null)
				candidates = candidates.Concat(userDictionary.Words);
			candidates = candidates.Concat(mSessionWords);
			HashSet<string> seen = new HashSet<string>();
			foreach (string candidate in candidates)
			{
				if (Math.Abs(candidate.Length - lower.Length) > limit || !seen.Add(candidate))
					continue;
				int distance = editDistance(lower, candidate.ToLowerInvariant(), limit);
				if (distance > 0 && distance <= limit)
					found.Add(new KeyValuePair<string, int>(candidate, distance));
			}
			// The list holds base forms, so a word with a regular ending is also matched by its stem
			// and the ending put back ("requirments" gives "requirements").
			foreach (string suffix in sSuffixes)
			{
				if (lower.Length > suffix.Length + 3 && lower.EndsWith(suffix, StringComparison.Ordinal))
				{
					string stem = lower.Substring(0, lower.Length - suffix.Length);
					foreach (string candidate in mWords)
					{
						if (Math.Abs(candidate.Length - stem.Length) > limit)
							continue;
						int distance = editDistance(stem, candidate, limit);
						string derived = candidate + suffix;
						if (distance > 0 && distance <= limit && inWordList(derived) && seen.Add(derived))
							found.Add(new KeyValuePair<string, int>(derived, distance));
					}
				}
			}
			foreach (KeyValuePair<string, int> pair in found
				.OrderBy(p => p.Value)
				.ThenBy(p => p.Key.Length == lower.Length ? 0 : 1)
				.ThenBy(p => p.Key[0] == lower[0] ? 0 : 1)
				.ThenBy(p => p.Key, StringComparer.Ordinal)
				.Take(10))
				result.Add(matchCase(word, pair.Key));

			if (SuggestSplitWords)
			{
				for (int i = 1; i < lower.Length; i++)
				{
					string left = lower.Substring(0, i), right = lower.Substring(i);
					if ((left.Length > 1 || left == "a") && right.Length > 1 && inWordList(left) && inWordList(right))
						result.Add(matchCase(word, left + " " + right));
				}
			}
			return result;
		}

		private string matchCase(string original, string suggestion)
		{
			if (!FindCapitalizedSuggestions || original.Length == 0 || !char.IsUpper(original[0]))
				return suggestion;
			if (original.Length > 1 && original.ToUpperInvariant() == original)
				return suggestion.ToUpperInvariant();
			return char.ToUpperInvariant(suggestion[0]) + suggestion.Substring(1);
		}

		/// <summary>Optimal string alignment distance, stopping early once past <paramref name="limit"/>.</summary>
		private static int editDistance(string a, string b, int limit)
		{
			int[,] d = new int[a.Length + 1, b.Length + 1];
			for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
			for (int j = 0; j <= b.Length; j++) d[0, j] = j;
			for (int i = 1; i <= a.Length; i++)
			{
				int rowMin = int.MaxValue;
				for (int j = 1; j <= b.Length; j++)
				{
					int cost = a[i - 1] == b[j - 1] ? 0 : 1;
					int value = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
					if (i > 1 && j > 1 && a[i - 1] == b[j - 2] && a[i - 2] == b[j - 1])
						value = Math.Min(value, d[i - 2, j - 2] + 1);
					d[i, j] = value;
					rowMin = Math.Min(rowMin, value);
				}
				if (rowMin > limit)
					return limit + 1;
			}
			return d[a.Length, b.Length];
		}

		#endregion

		#region Word rules

		/// <summary>Start and end (exclusive) of each word of the text from <paramref name="from"/>.</summary>
		internal static IEnumerable<KeyValuePair<int, int>> Tokenize(string text, int from)
		{
			int i = from;
			while (i < text.Length)
			{
				if (!char.IsLetterOrDigit(text[i]))
				{
					i++;
					continue;
				}
				int start = i;
				while (i < text.Length)
				{
					char c = text[i];
					if (char.IsLetterOrDigit(c))
						i++;
					else if ((c == '\'' || c == '\u2019' || c == '-') && i + 1 < text.Length && char.IsLetterOrDigit(text[i + 1]))
						i++;
					else
						break;
				}
				yield return new KeyValuePair<int, int>(start, i);
			}
		}

		private List<KeyValuePair<int, int>> skippedRanges(string text)
		{
			List<KeyValuePair<int, int>> ranges = new List<KeyValuePair<int, int>>();
			if (IgnoreURLsAndEmailAddresses)
			{
				foreach (Match match in sUrlOrEmail.Matches(text))
					ranges.Add(new KeyValuePair<int, int>(match.Index, match.Index + match.Length));
			}
			if (IgnoreXML)
			{
				foreach (Match match in sXmlTag.Matches(text))
					ranges.Add(new KeyValuePair<int, int>(match.Index, match.Index + match.Length));
			}
			return ranges;
		}

		private static bool isSkipped(List<KeyValuePair<int, int>> ranges, int position)
		{
			foreach (KeyValuePair<int, int> range in ranges)
			{
				if (position >= range.Key && position < range.Value)
					return true;
			}
			return false;
		}

		private bool isHyphenatedCorrect(string word)
		{
			if (word.IndexOf('-') < 0)
				return IsWordCorrect(word);
			if (!LookIntoHyphenatedText)
				return true;
			foreach (string part in word.Split('-'))
			{
				if (part.Length > 0 && !IsWordCorrect(part))
					return false;
			}
			return true;
		}

		/// <summary>Whether one word (no spaces or hyphens) passes the checker's rules.</summary>
		internal bool IsWordCorrect(string word)
		{
			if (string.IsNullOrEmpty(word))
				return true;
			if (mIgnoreList.Contains(word) || mSessionWords.Contains(word))
				return true;
			if (userDictionary != null && userDictionary.Contains(word))
				return true;
			if (word.Any(char.IsDigit))
				return IgnoreWordsWithDigits || word.All(c => char.IsDigit(c) || c == '\'' || c == '\u2019');

			string upper = word.ToUpperInvariant();
			string lower = word.ToLowerInvariant();
			bool allCaps = word.Length > 1 && word == upper;
			if (allCaps && mIgnoreCapitalizedWords)
				return true;
			bool caseAllowed = word == lower || allCaps || word == char.ToUpperInvariant(lower[0]) + lower.Substring(1) || AllowMixedCase || AllowAnyCase;
			if (!caseAllowed)
				return false;

			lower = lower.Replace('\u2019', '\'');
			if (lower.EndsWith("'s", StringComparison.Ordinal))
				lower = lower.Substring(0, lower.Length - 2);
			else if (lower.EndsWith("s'", StringComparison.Ordinal))
				lower = lower.Substring(0, lower.Length - 1);
			if (inWordList(lower))
				return true;
			if (CheckCompoundWords)
			{
				for (int i = 3; i <= lower.Length - 3; i++)
				{
					if (inWordList(lower.Substring(0, i)) && inWordList(lower.Substring(i)))
						return true;
				}
			}
			return false;
		}

		/// <summary>Whether the lower-case word is in the list, directly or by a regular ending.</summary>
		private bool inWordList(string lower)
		{
			if (mWords.Contains(lower))
				return true;
			foreach (string suffix in sSuffixes)
			{
				if (lower.Length > suffix.Length + 1 && lower.EndsWith(suffix, StringComparison.Ordinal))
				{
					string stem = lower.Substring(0, lower.Length - suffix.Length);
					if (mWords.Contains(stem) || mWords.Contains(stem + "e"))
						return true;
					if (stem.Length > 2 && stem[stem.Length - 1] == stem[stem.Length - 2] && mWords.Contains(stem.Substring(0, stem.Length - 1)))
						return true;
					if (stem.EndsWith("i", StringComparison.Ordinal) && mWords.Contains(stem.Substring(0, stem.Length - 1) + "y"))
						return true;
				}
			}
			return false;
		}

		private static HashSet<string> builtInWords()
		{
			if (sBuiltInWords == null)
			{
				using (Stream stream = typeof(RapidSpellChecker).Assembly.GetManifestResourceStream("Keyoti.RapidSpell.words.txt"))
				using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
					sBuiltInWords = readWords(reader.ReadToEnd().Split('\n'));
			}
			return sBuiltInWords;
		}

		private static HashSet<string> readWords(IEnumerable<string> lines)
		{
			HashSet<string> words = new HashSet<string>(StringComparer.Ordinal);
			foreach (string line in lines)
			{
				string word = line.Trim();
				if (word.Length > 0)
					words.Add(word.ToLowerInvariant());
			}
			return words;
		}

		#endregion
	}
}
