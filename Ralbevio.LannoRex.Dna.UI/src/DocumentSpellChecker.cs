/*
 * Adapts a RapidSpellChecker engine to the editor's spell-checking interfaces, so one object
 * serves as the checker, the as-you-type switch and the options source. CheckText runs the engine
 * over the text and turns the first bad word at or after the start index into an ErrorResult, or
 * into a SuccessResult when there is nothing to report. Ignore requests go to per-control ignore
 * lists that must be registered beforehand. Option changes pass straight into the engine and raise
 * OptionChanged unless a BeginUpdate/EndUpdate group is open. SetAutoCorrect ties an autocorrect
 * table to an editor's autocorrect service and keeps the service's replace table in step as the
 * table changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using DevExpress.Utils;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Services;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraSpellChecker.Parser;
using Keyoti.RapidSpell;
using Path = System.IO.Path;
using Directory = System.IO.Directory;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// All controls share this one instance, because GetOptions returns it whatever control is
	/// passed, so options set through one editor apply to every editor.
	/// </summary>
	internal class DocumentSpellChecker : ISpellChecker, IRealtimeSpellChecker, IOptionsSpellings
	{
		#region Private Data Members
		
		/// <summary>
		/// The engine that does the actual checking; every option property below reads and writes
		/// it directly.
		/// </summary>
		private RapidSpellChecker mSpellChecker;
		private System.Globalization.CultureInfo mCulture;
		private DocumentAutocorrectTable mAutocorrectTable;
		/// <summary>
		/// Set only by Activate and Deactivate, and the sole input to SpellCheckMode.
		/// </summary>
		private bool mIsActive;
		/// <summary>
		/// Ignore lists keyed by control object; a null control maps to mDefaultIgnoreListKey, so
		/// callers without a control share one list.
		/// </summary>
		private Dictionary<object, IIgnoreList> mIgnoreListTable;
        /// <summary>
        /// A private object used as the key for null controls, since Dictionary keys can't be null.
        /// </summary>
        private static object mDefaultIgnoreListKey = new object();
        /// <summary>
        /// Depth of open BeginUpdate calls; while it is above zero, option setters hold back
        /// OptionChanged.
        /// </summary>
        private int mOptionsSuspendCount;
				
		#endregion

		#region SuccessResult
		
		/// <summary>
		/// Result for text with nothing to report: zero index and length, an empty Value, and the
		/// full text kept in Text.
		/// </summary>
		private class SuccessResult : ICheckSpellingResult
		{
			#region Data Members
			
			private string mFullText;
			
			#endregion

			public SuccessResult(string fullText)
			{
				this.mFullText = fullText;
			}

			#region ICheckSpellingResult Members

			public int Index
			{
				get { return 0; }
			}

			public int Length
			{
				get { return 0; }
			}

			public string Text
			{
				get { return this.mFullText; }
			}

			public string Value
			{
				get { return string.Empty; }
			}

			public CheckSpellingResultType Result
			{
				get { return CheckSpellingResultType.Correct; }
			}

			public bool HasError
			{
				get { return false; }
			}

			#endregion
		}

		#endregion
		#region ErrorResult
		
		/// <summary>
		/// Result pointing to one flagged word; Length comes from the word text, so the word "teh"
		/// at index 10 covers positions 10 to 12.
		/// </summary>
		private class ErrorResult : ICheckSpellingResult
		{
			#region Data Members
			
			private CheckSpellingResultType mResult;
			private string mFullText;
			private string mWordText;
			private int mIndex;
			
			#endregion

			public ErrorResult(CheckSpellingResultType result, string fullText, string wordText, int index)
			{
				this.mResult = result;
				this.mFullText = fullText;
				this.mWordText = wordText;
				this.mIndex = index;
			}

			#region ICheckSpellingResult Members

			public int Index
			{
				get { return mIndex; }
			}

			public int Length
			{
				get { return this.mWordText.Length; }
			}

			public string Text
			{
				get { return this.mFullText; }
			}

			public string Value
			{
				get { return this.mWordText; }
			}

			public CheckSpellingResultType Result
			{
				get { return this.mResult; }
			}

			public bool HasError
			{
				// Any result type other than Correct counts as an error, including Repeated.
				get
				{
					if (this.mResult == CheckSpellingResultType.Correct)
					{
						return false;
					}
					return true;
				}
			}

			#endregion
		}

		#endregion
    #region DocumentAutocorrectTable

    /// <summary>
    /// Mirrors an AutocorrectTable into an editor's IAutoCorrectService and listens through a weak
    /// event manager, so the table holds no strong reference to this object; Dispose must be called
    /// to stop listening.
    /// </summary>
    private class DocumentAutocorrectTable : System.Windows.IWeakEventListener, System.IDisposable
    {
      #region Data Members

      private AutocorrectTable mTable;
      private IAutoCorrectService mService;
      /// <summary>
      /// The collection last sent to the service, kept so an insertion can be appended to it
      /// instead of rebuilding the whole collection.
      /// </summary>
      private AutoCorrectReplaceInfoCollection mLastTable;

      #endregion

      public DocumentAutocorrectTable(AutocorrectTable table, IAutoCorrectService service)
      {
        this.mTable = table;
        this.mService = service;
        // Pushes the whole table to the service once, before listening starts, so the service is
        // current from construction; this also sets mLastTable, which lets later insertions take
        // the incremental path.
        handleChange(AutocorrectTableChangedEventArgs.CreateReset());
        AutocorrectTableChangedEventManager.AddListener(table, this);
      }

      public IAutoCorrectService Service
      {
        get { return this.mService; }
      }

      private void handleChange(AutocorrectTableChangedEventArgs e)
      {
        // Once Dispose has cleared the service, late change events send nothing and leave
        // mLastTable as it was.
        if (this.mService != null)
        {
          // Only an insertion with an earlier collection is appended; every other change type
          // rebuilds. Example: after a reset with 3 entries, inserting one adds a 4th entry to the
          // same collection and resends it, while a removal rebuilds from all entries in mTable.
          if (e.Type == AutocorrectTableChangeType.Add && this.mLastTable != null)
          {
            this.mLastTable.Add(e.Before, e.NewAfter);
            this.mService.SetReplaceTable(this.mLastTable);
          }
          else
          {
            AutoCorrectReplaceInfoCollection replaceTable = new AutoCorrectReplaceInfoCollection();
            foreach (AutocorrectEntry entry in this.mTable)
            {
              replaceTable.Add(entry.Before, entry.After);
            }
            this.mService.SetReplaceTable(replaceTable);
            this.mLastTable = replaceTable;
          }
        }
      }

      #region IWeakEventListener Members

      public bool ReceiveWeakEvent(System.Type managerType, object sender, System.EventArgs e)
      {
        // Returning false for any other manager tells the WPF weak event system that the event was
        // not handled here.
        if (managerType == typeof(AutocorrectTableChangedEventManager))
        {
          handleChange((AutocorrectTableChangedEventArgs)e);
          return true;
        }
        return false;
      }

      #endregion

      #region IDisposable Members

      /// <summary>
      /// Removes the listener first, then drops both references, so any later handleChange call
      /// sends nothing.
      /// </summary>
      public void Dispose()
      {
        AutocorrectTableChangedEventManager.RemoveListener(this.mTable, this);
        this.mService = null;
        this.mTable = null;
      }

      #endregion
    }

    #endregion
		#region Constructors
		
		public DocumentSpellChecker(RapidSpellChecker spellChecker)
		{
			mSpellChecker = spellChecker;
			mIgnoreListTable = new Dictionary<object, IIgnoreList>();
		}
		
		#endregion

		#region Public Properties
		
		public RapidSpellChecker RapidSpellChecker
		{
			get { return mSpellChecker; }
		}

		
		#endregion

		#region ISpellChecker Members
    
		/// <summary>
		/// The setter raises CultureChanged only when the new value differs from the stored one.
		/// </summary>
		public CultureInfo Culture
		{
			get
			{
				return this.mCulture;
			}
			set
			{
				if (value != this.mCulture)
				{
					this.mCulture = value;
					this.OnCultureChanged(EventArgs.Empty);
				}
			}
		}
	
		public bool IsChecking
		{
			get { return false; }
		}

		/// <summary>
		/// Derived from mIsActive; the setter ignores its value, so only Activate and Deactivate
		/// change the mode.
		/// </summary>
		public SpellCheckMode SpellCheckMode
		{
			get
			{
				if (this.mIsActive)
				{
					return SpellCheckMode.AsYouType;
				}
				return SpellCheckMode.OnDemand;
			}
			set
			{
				//not used
			}
		}

			
		/// <summary>
		/// Adds the word to the engine's dictionary first, then raises WordAdded.
		/// </summary>
		public void AddToDictionary(string word)
		{
			mSpellChecker.AddWord(word);
			this.OnWordAdded(new WordAddedEventArgs(word));
		}

		public bool CanAddToDictionary()
		{
			return true;
		}

		public void Check(object control)
		{
		}
		
		/// <summary>
		/// Reports at most one problem per call: the first bad word starting at or after index.
		/// Example: with bad words at 2 and 9 and an index of 5, the word at 2 is skipped and an
		/// ErrorResult at 9 is returned.
		/// </summary>
		public ICheckSpellingResult CheckText(object control, string text, int index, CultureInfo culture)
		{
			mSpellChecker.Check(text, index);
			BadWord badWord = mSpellChecker.NextBadWord();

			// Bad word positions are offsets into the full text, so they are compared against
			// index to skip words that start before it.
			while (badWord != null && badWord.StartPosition < index)
			{
				badWord = mSpellChecker.NextBadWord();
			}

			if (badWord != null)
			{
				CheckSpellingResultType result;
				if (badWord.Reason == BadWord.REASON_SPELLING)
				{
					result = CheckSpellingResultType.Misspelled;
				}
				else if (badWord.Reason == BadWord.REASON_DUPLICATE)
				{
					result = CheckSpellingResultType.Repeated;
				}
				else
				{
					// A bad word flagged for any other reason ends the check as correct, even if
					// later words in the text are bad.
					return new SuccessResult(text);
				}

				return new ErrorResult(result, text, badWord.Word, badWord.StartPosition);
			}
			return new SuccessResult(text);
		}

		/// <summary>
		/// Copies the engine's suggestions, in order, into the editor's collection; no suggestions
		/// gives an empty collection.
		/// </summary>
		public DevExpress.XtraSpellChecker.Suggestions GetSuggestions(string word, System.Globalization.CultureInfo culture)
		{
			DevExpress.XtraSpellChecker.Suggestions suggests = new DevExpress.XtraSpellChecker.Suggestions();
			foreach (string suggest in mSpellChecker.FindSuggestions(word))
			{
				suggests.Add(suggest);
			}
			return suggests;
		}

		/// <summary>
		/// With no list registered for the control (or for the shared default key when the control
		/// is null), the word is not ignored and AfterCheckWord is not raised.
		/// </summary>
		public void Ignore(object control, string word, Position start, Position end)
		{
			IIgnoreList ignoreList = this.getIgnoreList(control);
			if (ignoreList != null)
			{
				ignoreList.Add(start, end, word);
				OnAfterCheckWord(new AfterCheckWordEventArgs(control, word, word, SpellCheckOperation.Ignore, start));
			}
		}
		
		/// <summary>
		/// Adds the bare word rather than a range, so every occurrence is skipped; the event
		/// carries Position.Null because there is no single position.
		/// </summary>
		public void IgnoreAll(object control, string word)
		{
			IIgnoreList ignoreList = this.getIgnoreList(control);
			if (ignoreList != null)
			{
				ignoreList.Add(word);
				OnAfterCheckWord(new AfterCheckWordEventArgs(control, word, word, SpellCheckOperation.IgnoreAll, Position.Null));
			}
		}

		/// <summary>
		/// Indexer assignment replaces any list already registered for the same control instead of
		/// throwing.
		/// </summary>
		public void RegisterIgnoreList(object control, IIgnoreList ignoreList)
		{
			mIgnoreListTable[getIgnoreListKey(control)] = ignoreList;
		}

		public void UnregisterIgnoreList(object control)
		{
			// Unregistering a control that has no list does nothing.
			mIgnoreListTable.Remove(getIgnoreListKey(control));
		}

		private IIgnoreList getIgnoreList(object control)
		{
			IIgnoreList result;
			if (mIgnoreListTable.TryGetValue(getIgnoreListKey(control), out result))
			{
				return result;
			}
			return null;
		}

		private static object getIgnoreListKey(object control)
		{
			return control ?? mDefaultIgnoreListKey;
		}
		
		public IOptionsSpellings GetOptions(object control)
		{
			return this;
		}
		
		/// <summary>
		/// Raises SpellCheckModeChanged only on a real switch, so repeated calls to Activate or
		/// Deactivate are silent.
		/// </summary>
		public void Deactivate()
		{
			if (this.mIsActive)
			{
				this.mIsActive = false;
				this.OnSpellCheckModeChanged(EventArgs.Empty);
			}
		}

		public void Activate()
		{
			if (!this.mIsActive)
			{
				this.mIsActive = true;
				this.OnSpellCheckModeChanged(EventArgs.Empty);
			}
		}

		#endregion

		#region Event Handling 
		
		// Events
		public event AfterCheckWordEventHandler AfterCheckWord;
		public event EventHandler CultureChanged;
		public event EventHandler CustomDictionaryChanged;
		public event EventHandler SpellCheckModeChanged;
		public event WordAddedEventHandler WordAdded;
				
		// Raise Events
		protected virtual void OnAfterCheckWord(AfterCheckWordEventArgs e)
		{
			if (this.AfterCheckWord != null)
			{
				AfterCheckWord(this, e);
			}
		}

		protected virtual void OnCultureChanged(EventArgs e)
		{
			if (this.CultureChanged != null)
			{
				this.CultureChanged(this, e);
			}
		}

		protected virtual void OnCustomDictionaryChanged(EventArgs e)
		{
			if (this.CustomDictionaryChanged != null)
			{
				this.CustomDictionaryChanged(this, e);
			}
		}

		protected virtual void OnSpellCheckModeChanged(EventArgs e)
		{
			if (this.SpellCheckModeChanged != null)
			{
				this.SpellCheckModeChanged(this, e);
			}
		}

		protected virtual void OnWordAdded(WordAddedEventArgs e)
		{
			if (this.WordAdded != null)
			{
				WordAdded(this, e);
			}
		}
	
		#endregion

		#region IOptionsSpellings Members
		#region Group Notifications

    /// <summary>
    /// Calls nest, and each BeginUpdate needs a matching EndUpdate before OptionChanged can fire
    /// again.
    /// </summary>
    void IOptionsSpellings.BeginUpdate()
    {
      this.mOptionsSuspendCount++;
    }

    void IOptionsSpellings.EndUpdate()
    {
      // An EndUpdate at zero is ignored, so the count never goes negative. Example: Begin, Begin,
      // two option changes, then End leaves the count at 1 and stays silent, and the second End
      // reaches 0 and raises one OptionChanged, even if nothing changed.
      if (this.mOptionsSuspendCount > 0)
      {
        this.mOptionsSuspendCount--;
        if (this.mOptionsSuspendCount == 0)
        {
          OnOptionChanged(EventArgs.Empty);
        }
      }
    }

    #endregion


		private DefaultBoolean getBoolean(bool value)
		{
			if (value)
			{
				return DefaultBoolean.True;
			}
			return DefaultBoolean.False;
		}
		
		/// <summary>
		/// DefaultBoolean.Default is treated the same as False.
		/// </summary>
		private bool setBoolean(DefaultBoolean value)
		{
			if (value == DefaultBoolean.True)
			{
				return true;
			}
			return false;
		}
		
		#region Out Of Use
		
		/// <summary>
		/// These options report fixed values and drop whatever is written to them.
		/// </summary>
		DefaultBoolean IOptionsSpellings.CheckFromCursorPos
		{
			get
			{
				return DefaultBoolean.True;
			}
			set
			{
				// Don't care
			}
		}

    DefaultBoolean IOptionsSpellings.CheckSelectedTextFirst
    {
      get
      {
        return DefaultBoolean.True;
      }
      set
      {
        // Don't care
      }
    }
  
    DefaultBoolean IOptionsSpellings.IgnoreMixedCaseWords
    {
      get
      {
        return DefaultBoolean.False;
      }
      set
      {
        // Don't care
      }
		}
		
		#endregion
		
		DefaultBoolean IOptionsSpellings.IgnoreMarkupTags
		{
			get { return this.getBoolean(this.IgnoreXML); }
			set
			{
				bool newValue = this.setBoolean(value);
				if (newValue != IgnoreXML)
				{
					this.IgnoreXML = this.setBoolean(value);
				}
			}
		}

		DefaultBoolean IOptionsSpellings.IgnoreUpperCaseWords
		{
			get { return this.getBoolean(this.IgnoreCapitalizedWords); }
			set
			{
				bool newValue = this.setBoolean(value);
        if (newValue != this.IgnoreCapitalizedWords)
				{
          this.IgnoreCapitalizedWords = this.setBoolean(value);
				}
			}
		}

		/// <summary>
		/// Inverted: ignoring repeated words means not warning about duplicates, so setting True
		/// sets WarnDuplicates to false.
		/// </summary>
		DefaultBoolean IOptionsSpellings.IgnoreRepeatedWords
		{
			get { return this.getBoolean(!this.WarnDuplicates); }
			set
			{
				bool newValue = !this.setBoolean(value);
				if (newValue != this.WarnDuplicates)
				{
					this.WarnDuplicates = newValue;
				}
			}
		}

		/// <summary>
		/// IgnoreUrls and IgnoreEmails share one engine flag, so setting either one changes what
		/// both of them read.
		/// </summary>
		DefaultBoolean IOptionsSpellings.IgnoreUrls
		{
			get { return this.getBoolean(this.IgnoreURLsAndEmailAddresses); }
			set
			{
				bool newValue = this.setBoolean(value);
        if (newValue != this.IgnoreURLsAndEmailAddresses)
				{
					this.IgnoreURLsAndEmailAddresses = this.setBoolean(value);
				}
			}
		}

		DefaultBoolean IOptionsSpellings.IgnoreEmails
		{
			get { return this.getBoolean(this.IgnoreURLsAndEmailAddresses); }
			set
			{
				bool newValue = this.setBoolean(value);
        if (newValue != this.IgnoreURLsAndEmailAddresses)
				{
					this.IgnoreURLsAndEmailAddresses = this.setBoolean(value);
				}
			}
		}
		
		DefaultBoolean IOptionsSpellings.IgnoreWordsWithNumbers
		{
			get { return this.getBoolean(this.IgnoreWordsWithDigits); }
			set
			{
				bool newValue = this.setBoolean(value);
				if (newValue != this.IgnoreWordsWithDigits)
				{
					this.IgnoreWordsWithDigits = this.setBoolean(value);
				}
			}
		}

    /// <summary>
    /// The gate used by every option setter: it fires at once unless an update group is open, in
    /// which case EndUpdate fires one event when the group closes.
    /// </summary>
    private void raiseOptionChangedIfNeeded()
    {
      if (this.mOptionsSuspendCount == 0)
      {
        OnOptionChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// Explicit add and remove route the interface event to a private field, so it is raised only
    /// through OnOptionChanged.
    /// </summary>
    event EventHandler IOptionsSpellings.OptionChanged
    {
      add { mOptionChanged += value; }
      remove { mOptionChanged -= value; }
		}

    private event EventHandler mOptionChanged;
    private void OnOptionChanged(EventArgs e)
    {
      EventHandler handler = mOptionChanged;
      if (handler != null)
      {
        handler(this, e);
      }
    }


		#endregion

		#region Custom
		/// <summary>
		/// The enabled flag sets four editor autocorrect switches together; anything other than a
		/// DocumentEditor with an editor returns before touching the options or the table.
		/// </summary>
		public void SetAutoCorrect(bool enabled, AutocorrectTable table, object control)
		{
			DocumentEditor editor = control as DocumentEditor;
			if (editor == null || editor.Editor == null) return;
			
			editor.Editor.Options.AutoCorrect.ReplaceTextAsYouType = 
				editor.Editor.Options.AutoCorrect.UseSpellCheckerSuggestions = 
				editor.Editor.Options.AutoCorrect.DetectUrls = 
				editor.Editor.Options.AutoCorrect.CorrectTwoInitialCapitals = enabled;
			var service = editor.Editor.GetService<IAutoCorrectService>();
			
			if (service != null)
			{
        // Any earlier table is disposed, so it stops listening before the new table is made.
        if (this.mAutocorrectTable != null)
        {
          this.mAutocorrectTable.Dispose();
          this.mAutocorrectTable = null;
        }
        // The new table sends the full replace table to the service as soon as it is constructed.
        this.mAutocorrectTable = new DocumentAutocorrectTable(table, service);
			}

		}
		#endregion
				
	    #region RapidSpellChecker Properties

    /// <summary>
    /// Plain passthroughs to the engine; only the setters that compare before writing (IgnoreXML,
    /// WarnDuplicates, IgnoreCapitalizedWords, IgnoreURLsAndEmailAddresses, IgnoreWordsWithDigits)
    /// raise OptionChanged.
    /// </summary>
    public string DictFilePath
    {
      get { return this.mSpellChecker.DictFilePath; }
      set { this.mSpellChecker.DictFilePath = value; }
    }

    public bool CheckCompoundWords
    {
      get { return this.mSpellChecker.CheckCompoundWords; }
      set { this.mSpellChecker.CheckCompoundWords = value; }
    }

    public bool FindCapitalizedSuggestions
    {
      get { return this.mSpellChecker.FindCapitalizedSuggestions; }
      set { this.mSpellChecker.FindCapitalizedSuggestions = value; }
    }

    public bool IgnoreXML
    {
      get { return this.mSpellChecker.IgnoreXML; }
      set
      {
        // Comparing before writing means an unchanged value raises no OptionChanged.
        if (value != this.mSpellChecker.IgnoreXML)
        {
          this.mSpellChecker.IgnoreXML = value;
          this.raiseOptionChangedIfNeeded();
        }
      }
    }

    public LanguageType LanguageParser
    {
      get { return this.mSpellChecker.LanguageParser; }
      set { this.mSpellChecker.LanguageParser = value; }
    }

    public bool LookIntoHyphenatedText
    {
      get { return this.mSpellChecker.LookIntoHyphenatedText; }
      set { this.mSpellChecker.LookIntoHyphenatedText = value; }
    }

    public bool SuggestSplitWords
    {
      get { return this.mSpellChecker.SuggestSplitWords; }
      set { this.mSpellChecker.SuggestSplitWords = value; }
    }

    public bool AllowAnyCase
    {
      get { return this.mSpellChecker.AllowAnyCase; }
      set { this.mSpellChecker.AllowAnyCase = value; }
    }

    public bool AllowMixedCase
    {
      get { return this.mSpellChecker.AllowMixedCase; }
      set { this.mSpellChecker.AllowMixedCase = value; }
    }

    public bool WarnDuplicates
    {
      get { return this.mSpellChecker.WarnDuplicates; }
      set
      {
        if (value != this.mSpellChecker.WarnDuplicates)
        {
          this.mSpellChecker.WarnDuplicates = value;
          this.raiseOptionChangedIfNeeded();
        }
      }
    }

    public bool IgnoreCapitalizedWords
    {
      // The engine exposes this option through Get and Set methods rather than through a property.
      get { return this.mSpellChecker.GetIgnoreCapitalizedWords(); }
      set
      {
        if (value != this.mSpellChecker.GetIgnoreCapitalizedWords())
        {
          this.mSpellChecker.SetIgnoreCapitalizedWords(value);
          this.raiseOptionChangedIfNeeded();
        }
      }
    }

    public bool IgnoreURLsAndEmailAddresses
    {
      get { return this.mSpellChecker.IgnoreURLsAndEmailAddresses; }
      set
      {
        if (value != this.mSpellChecker.IgnoreURLsAndEmailAddresses)
        {
          this.mSpellChecker.IgnoreURLsAndEmailAddresses = value;
          this.raiseOptionChangedIfNeeded();
        }
      }
    }

    public bool IgnoreWordsWithDigits
    {
      get { return this.mSpellChecker.IgnoreWordsWithDigits; }
      set
      {
        if (value != this.mSpellChecker.IgnoreWordsWithDigits)
        {
          this.mSpellChecker.IgnoreWordsWithDigits = value;
          this.raiseOptionChangedIfNeeded();
        }
      }
    }

    public bool IncludeUserDictionaryInSuggestions
    {
      get { return this.mSpellChecker.GetIncludeUserDictionaryInSuggestions(); }
      set { this.mSpellChecker.SetIncludeUserDictionaryInSuggestions(value); }
    }

    /// <summary>
    /// Replaces the engine's user dictionary object as a whole.
    /// </summary>
    public UserDictionary UserDictionary
    {
      get { return this.mSpellChecker.userDictionary; }
      set { this.mSpellChecker.userDictionary = value; }
    }

	  #endregion
	}
}
