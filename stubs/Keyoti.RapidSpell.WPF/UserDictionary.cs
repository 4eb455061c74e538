/*
 * Stand-in for the Keyoti RapidSpell UserDictionary: the user's own word list, kept in a plain
 * text file (one word a line, UTF-8) at the path it was made with. It is read on first use; every
 * change is written back at once and raises ListChanged. An optional limit caps the word count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Keyoti.RapidSpell
{
	/// <summary>A word list of the user's, stored in a file.</summary>
	public class UserDictionary
	{
		/// <summary>The file the words are kept in.</summary>
		public string dictFile;

		private readonly int mMaxWords;
		private List<string> mWords;

		public UserDictionary(string dictFile)
			: this(dictFile, int.MaxValue)
		{
		}

		public UserDictionary(string dictFile, int maxWords)
		{
			this.dictFile = dictFile;
			mMaxWords = maxWords > 0 ? maxWords : int.MaxValue;
		}

		/// <summary>Raised after the word list changed.</summary>
		public event EventHandler ListChanged;

		internal IEnumerable<string> Words
		{
			get { return load(); }
		}

		/// <summary>Whether the word is in the list; a lower-case entry matches any case.</summary>
		public bool Contains(string word)
		{
			foreach (string entry in load())
			{
				if (entry == word || (entry == entry.ToLowerInvariant() && string.Equals(entry, word, StringComparison.OrdinalIgnoreCase)))
					return true;
			}
			return false;
		}

		/// <summary>Adds the word unless it is there already or the list is full.</summary>
		public bool AddWord(string word)
		{
			List<string> words = load();
			if (string.IsNullOrEmpty(word) || words.Contains(word) || words.Count >= mMaxWords)
				return false;
			words.Add(word);
			save();
			return true;
		}

		public void RemoveWord(string word)
		{
			if (load().Remove(word))
				save();
		}

		/// <summary>Appends every word of the list to <paramref name="words"/>.</summary>
		public void ReadAll(ArrayList words)
		{
			if (words == null)
				throw new ArgumentNullException("words");
			words.AddRange(load());
		}

		/// <summary>Replaces the list with the strings of <paramref name="words"/> and saves it.</summary>
		public void SaveList(ArrayList words)
		{
			if (words == null)
				throw new ArgumentNullException("words");
			List<string> list = new List<string>();
			foreach (object item in words)
			{
				string word = item as string;
				if (!string.IsNullOrEmpty(word) && !list.Contains(word) && list.Count < mMaxWords)
					list.Add(word);
			}
			mWords = list;
			save();
		}

		private List<string> load()
		{
			if (mWords == null)
			{
				mWords = new List<string>();
				if (!string.IsNullOrEmpty(dictFile) && File.Exists(dictFile))
				{
					foreach (string line in File.ReadAllLines(dictFile, Encoding.UTF8))
					{
						string word = line.Trim();
						if (word.Length > 0 && !mWords.Contains(word))
							mWords.Add(word);
					}
				}
			}
			return mWords;
		}

		private void save()
		{
			if (!string.IsNullOrEmpty(dictFile))
			{
				string folder = Path.GetDirectoryName(dictFile);
				if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
					Directory.CreateDirectory(folder);
				File.WriteAllLines(dictFile, mWords, new UTF8Encoding(false));
			}
			EventHandler handler = ListChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
