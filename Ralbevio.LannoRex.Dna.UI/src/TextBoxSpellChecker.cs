/*
 * Adapts RapidSpellAsYouType to IRealtimeSpellChecker. The explicit interface members forward each
 * setting unchanged to the base class, and Activate and Deactivate switch checking as the user
 * types. SetAutoCorrect installs the correction map. When it is given an AutocorrectTable, the
 * nested TextBoxAutocorrectTable copies the table's entries into a Hashtable. That copy then stays
 * in step through the weak event pattern, so edits to the table reach the spell checker without
 * the table holding a strong reference to the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Keyoti.RapidSpell;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Implements the IRealtimeSpellChecker interface using the Keyoti spell checker.
    /// </summary>
    internal class TextBoxSpellChecker : RapidSpellAsYouType, IRealtimeSpellChecker
    {
        #region Fields

        private System.Globalization.CultureInfo mCulture = null;

        #endregion //Fields

        #region Constructors

        public TextBoxSpellChecker() { }

        #endregion //Constructors

        #region Methods

        /// <summary>
        /// The guard makes repeated calls no-ops. Checking is switched off first, and then the
        /// highlights already drawn are cleared.
        /// </summary>
        public void Deactivate() {
            if (base.CheckAsYouType)
            {
                base.CheckAsYouType = false;
                base.ClearAllHighlights();
            }
        }

        /// <summary>
        /// Text may have been edited while checking was off, so the whole text is rechecked before
        /// the underlines are repainted to show the new results.
        /// </summary>
        public void Activate() {
            if (!base.CheckAsYouType) 
            {
                base.CheckAsYouType = true;
                base.ForceCheckAll();
                base.RepaintUnderlines();
            }
        }

        #endregion //Methods

        #region Properties

        public Keyoti.RapidSpell.UserDictionary UserDictionary
        {
            // The user dictionary is kept in the base Options, not in a field of this class.
            get { return base.Options.UserDictionary; }
            set { base.Options.UserDictionary = value; }
        }

        public System.Globalization.CultureInfo Culture
        {
            get { return mCulture; }
            set
            {
                mCulture = value;
            }
        }

        /// <summary>
        /// Each call builds a new map. It is either seeded from the table, or an empty Hashtable
        /// when the table is null, which removes all corrections. The enabled flag is set only
        /// after the new map is in place.
        /// </summary>
        public void SetAutoCorrect(bool enabled, AutocorrectTable table, object control)
        {
            if (table != null)
            {
                AutoCorrectionMap = new TextBoxAutocorrectTable(table);
            }
            else
            {
                AutoCorrectionMap = new Hashtable();               
            }
            AutoCorrectEnabled = enabled;
        }
        #endregion //Properties

        #region Interface

        /// <summary>
        /// These members are reachable only through the interface, and each passes straight through
        /// to the base member of the same name.
        /// </summary>
        RapidSpellChecker IRealtimeSpellChecker.RapidSpellChecker { get { return base.RapidSpellChecker; } }
        string IRealtimeSpellChecker.DictFilePath { get { return base.DictFilePath; } set { base.DictFilePath = value; } }
        bool IRealtimeSpellChecker.CheckCompoundWords { get { return base.CheckCompoundWords; } set { base.CheckCompoundWords = value; } }
        bool IRealtimeSpellChecker.FindCapitalizedSuggestions { get { return base.FindCapitalizedSuggestions; } set { base.FindCapitalizedSuggestions = value; } }
        bool IRealtimeSpellChecker.IgnoreXML { get { return base.IgnoreXML; } set { base.IgnoreXML = value; } }
        LanguageType IRealtimeSpellChecker.LanguageParser { get { return base.LanguageParser; } set { base.LanguageParser = value; } }
        bool IRealtimeSpellChecker.LookIntoHyphenatedText { get { return base.LookIntoHyphenatedText; } set { base.LookIntoHyphenatedText = value; } }
        bool IRealtimeSpellChecker.SuggestSplitWords { get { return base.SuggestSplitWords; } set { base.SuggestSplitWords = value; } }

        bool IRealtimeSpellChecker.AllowAnyCase { get { return base.AllowAnyCase; } set { base.AllowAnyCase = value; } }
        bool IRealtimeSpellChecker.AllowMixedCase { get { return base.AllowMixedCase; } set { base.AllowMixedCase = value; } }
        bool IRealtimeSpellChecker.WarnDuplicates { get { return base.WarnDuplicates; } set { base.WarnDuplicates = value; } }
        bool IRealtimeSpellChecker.IgnoreCapitalizedWords { get { return base.IgnoreCapitalizedWords; } set { base.IgnoreCapitalizedWords = value; } }
        bool IRealtimeSpellChecker.IgnoreURLsAndEmailAddresses { get { return base.IgnoreURLsAndEmailAddresses; } set { base.IgnoreURLsAndEmailAddresses = value; } }
        bool IRealtimeSpellChecker.IgnoreWordsWithDigits { get { return base.IgnoreWordsWithDigits; } set { base.IgnoreWordsWithDigits = value; } }
        bool IRealtimeSpellChecker.IncludeUserDictionaryInSuggestions { get { return base.IncludeUserDictionaryInSuggestions; } set { base.IncludeUserDictionaryInSuggestions = value; } }
        #endregion //Interface



        /// <summary>
        /// Provides an autocorrect table that gets dynamically updated based on an AutoCorrectTable.
        /// </summary>        
        private class TextBoxAutocorrectTable : Hashtable, System.Windows.IWeakEventListener
        {
            #region Constructors

            /// <summary>
            /// The Reset case of handleChange fills the map with the table's current entries. The
            /// map then subscribes, so each later change is applied one entry at a time.
            /// </summary>
            public TextBoxAutocorrectTable(AutocorrectTable table)
            {
                this.handleChange(table, AutocorrectTableChangedEventArgs.CreateReset());

                AutocorrectTableChangedEventManager.AddListener(table, this);
            }

            #endregion //Constructors

            #region Methods

            private void handleChange(AutocorrectTable table, AutocorrectTableChangedEventArgs e)
            {
                // A Reset clears the map and refills it from the table. The indexer overwrites
                // existing keys, so if a Before value repeats, the last After wins.
                if (e.Type == AutocorrectTableChangeType.Reset)
                {
                    this.Clear();
                    foreach (AutocorrectEntry item in table)
                    {
                        this[item.Before] = item.After;
                    }
                }
                else if (e.Type == AutocorrectTableChangeType.Add)
                {
                    this[e.Before] = e.NewAfter;
                }
                else if (e.Type == AutocorrectTableChangeType.Change)
                {
                    this[e.Before] = e.NewAfter;
                }
                else if (e.Type == AutocorrectTableChangeType.Remove)
                {
                    // Removing a key that is not present leaves the Hashtable unchanged. Change
                    // types other than the four handled here are ignored.
                    this.Remove(e.Before);
                }
            }

            #endregion //Methods

            #region IWeakEventListener

            public bool ReceiveWeakEvent(System.Type managerType, object sender, EventArgs e)
            {
                // Only events delivered by AutocorrectTableChangedEventManager are handled. Their
                // sender and arguments are cast to the table and its change arguments, and
                // returning true reports that the event was handled.
                if (managerType == typeof(AutocorrectTableChangedEventManager))
                {
                    this.handleChange((AutocorrectTable)sender, (AutocorrectTableChangedEventArgs)e);
                    return true;
                }

                return false;
            }

            #endregion //IWeakEventListener
        }
    }
}
