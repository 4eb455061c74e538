/*
 * Keeps one user's spell-checking options in private fields and, when a property setter sees a
 * changed value and no batch is open, pushes that one value to every realtime (as-you-type)
 * checker and spell checker through SpellCheckHelper. A single counter, mSuspendLevel, is shared
 * by all setters and decides whether they notify. SuspendUpdate raises it and deactivates realtime
 * checkers on the first level. ResumeUpdate lowers it and, at zero, has the helper refresh all
 * checkers at once. CreateCopy makes a suspended binary clone for editing, and ApplyCopy writes a
 * clone's fields back directly, bypassing the setters. The custom word list is a UserDictionary
 * built from a file path, either lazily or when the path changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Keyoti.RapidSpell;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Represents spell checking settings.
    /// </summary>
    [Serializable]
    public class SpellCheckSettings
    {
        /// <summary>
        /// Gets the maximum number of words that can be put into a custom dictionary.
        /// </summary>
        /// <value>The maximum number of words that can be put into a custom dictionary.</value>
        public static int CustomDictionaryWordLimit
        {
            get { return mCustomDictionaryWordLimit; }
        }
        /// <summary>
        /// Word cap passed to the UserDictionary instances built by the CustomDictionaryFile setter,
        /// the CustomDictionary getter and ApplyCopy.
        /// </summary>
        private const int mCustomDictionaryWordLimit = 5000;

        bool mUseAutocorrect;
        AutocorrectTable mAutocorrectTable;
        bool mCheckCompoundWords;
        string mDictionary;
        bool mFindCapitalizedSuggestions;
        bool mIgnoreXml;
        /// <summary>
        /// Held as an int and cast to Keyoti.RapidSpell.LanguageType only when pushed to checkers.
        /// No range check is made, so any int value reaches them.
        /// </summary>
        int mLanguageType;
        bool mLookIntoHyphenatedText;
        bool mSuggestSplitWords;
        bool mWarnForDuplicateWords;
        bool mAllowAnyCase;
        bool mAllowMixedCase;
        bool mUnderlineWhileTyping;
        bool mIgnoreCapitalizedWords;
        bool mIgnoreUrlsAndEmailAddresses;
        bool mIgnoreWordsWithDigits;
        bool mUseCustomDictionary;
        string mCustomDictionaryFile;
        /// <summary>
        /// Not serialized, so a binary clone starts with null here and builds its own instance on
        /// first access through CustomDictionary.
        /// </summary>
        [NonSerialized]
        UserDictionary mCustomDictionary;
        /// <summary>
        /// Batch depth read by every setter, which notifies checkers only while it is zero. It is
        /// not serialized, so a binary clone starts at zero.
        /// </summary>
        [NonSerialized]
        int mSuspendLevel;

        #region Constructors/Methods

        /// <summary>
        /// With true, defaults are filled in and the level stays 0, so later setters notify
        /// checkers at once. With false, used by the public parameterless constructor, no defaults
        /// are set and the level starts at 1. Properties set afterwards, as XmlSerializer does when
        /// reading the attributes, then only change fields. One ResumeUpdate call is needed to
        /// bring the level to zero and push everything.
        /// </summary>
        internal SpellCheckSettings(bool isManuallyConstructing)
        {
            if (isManuallyConstructing)
                this.initializeDefaults();
            else
                mSuspendLevel = 1;
        }

        /// <summary>
        /// Initializes a new instance of the SpellCheckSettings class.
        /// </summary>
        public SpellCheckSettings()
            : this(false)
        {
        }

        /// <summary>
        /// Fields not assigned here keep their language defaults: CheckCompoundWords,
        /// FindCapitalizedSuggestions and AllowAnyCase stay false, and the autocorrect table stays
        /// null.
        /// </summary>
        private void initializeDefaults()
        {
            mUseAutocorrect = true;
            // Falls back to an empty string when the helper finds no default dictionary, so
            // mDictionary is never null after defaults.
            SpellCheckDictionary defaultDictionary = SpellCheckHelper.FindDefaultDictionary();
            if (defaultDictionary != null)
                mDictionary = defaultDictionary.FileName;
            else
                mDictionary = string.Empty;

            mIgnoreXml = true;
            // 0 is cast to the first LanguageType value when pushed.
            mLanguageType = 0;
            mLookIntoHyphenatedText = true;
            mSuggestSplitWords = true;
            mWarnForDuplicateWords = true;
            mAllowMixedCase = true;
            mUnderlineWhileTyping = true;
            mIgnoreCapitalizedWords = true;
            mIgnoreUrlsAndEmailAddresses = true;
            mIgnoreWordsWithDigits = true;

            mUseCustomDictionary = true;
            // The folder is per user, under the local application data folder.
            string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Fabrikam Works\LannoRex DNA");
            // Failure to create the folder is swallowed for these four exception types, so
            // construction does not fail on a read-only or invalid path.
            if (!Directory.Exists(appDataFolder))
                try
                {
                    Directory.CreateDirectory(appDataFolder);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (ArgumentException)
                {
                }
                catch (NotSupportedException)
                {
                }
            // The path is assigned even if the folder could not be created. No UserDictionary is
            // built here; the CustomDictionary getter creates it on first use.
            mCustomDictionaryFile = Path.Combine(appDataFolder, "CustomDictionary.txt");
        }

        /// <summary>
        /// Returns a deep copy for editing that starts suspended, so setters called on it only
        /// change its fields. ApplyCopy later writes them back to the live instance.
        /// </summary>
        internal SpellCheckSettings CreateCopy()
        {
            // BinaryFormatter copies every field not marked NonSerialized, including the
            // autocorrect table, so that table's type must be serializable for Serialize to
            // succeed.
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, this);
                // Rewinds the stream so Deserialize reads from the start of what was just written.
                stream.Seek(0, SeekOrigin.Begin);
                SpellCheckSettings clone = (SpellCheckSettings)formatter.Deserialize(stream);
                // The clone's level was 0 because the field is not serialized. Going from 0 to 1
                // here also runs SuspendUpdate's deactivate pass over all realtime checkers.
                clone.SuspendUpdate();
                return clone;
            }
        }

        /// <summary>
        /// Copies fields straight from the other instance instead of calling the setters. This
        /// avoids one checker update per property; a single refresh is run at the end when not
        /// suspended.
        /// </summary>
        internal void ApplyCopy(SpellCheckSettings copy)
        {
            mUseAutocorrect = copy.mUseAutocorrect;
            // Keeps this instance's table object, when it has one, and passes the copy's table to
            // its Reset, so the reference held here is not replaced.
            if (mAutocorrectTable != null)
                mAutocorrectTable.Reset(copy.mAutocorrectTable);
            else
                mAutocorrectTable = copy.mAutocorrectTable;
            mCheckCompoundWords = copy.mCheckCompoundWords;
            mDictionary = copy.mDictionary;
            mFindCapitalizedSuggestions = copy.mFindCapitalizedSuggestions;
            mIgnoreXml = copy.mIgnoreXml;
            mLanguageType = copy.mLanguageType;
            mLookIntoHyphenatedText = copy.mLookIntoHyphenatedText;
            mSuggestSplitWords = copy.mSuggestSplitWords;
            mWarnForDuplicateWords = copy.mWarnForDuplicateWords;
            mAllowAnyCase = copy.mAllowAnyCase;
            mAllowMixedCase = copy.mAllowMixedCase;
            mUnderlineWhileTyping = copy.mUnderlineWhileTyping;
            mIgnoreCapitalizedWords = copy.mIgnoreCapitalizedWords;
            mIgnoreUrlsAndEmailAddresses = copy.mIgnoreUrlsAndEmailAddresses;
            mIgnoreWordsWithDigits = copy.mIgnoreWordsWithDigits;
            mUseCustomDictionary = copy.mUseCustomDictionary;

            // The dictionary is rebuilt only when the path differs. With the same path, the
            // existing UserDictionary instance and its loaded word list are kept.
            if (mCustomDictionaryFile != copy.mCustomDictionaryFile)
            {
                replaceCustomDictionary(copy.mCustomDictionaryFile);
            }

            // While suspended, no refresh happens here; the caller's final ResumeUpdate performs
            // it.
            if (mSuspendLevel == 0)
            {
                SpellCheckHelper.UpdateAllSpellCheckers(null);
                SpellCheckHelper.UpdateAllRealtimeCheckers(null);
            }
        }

        #endregion Constructors/Methods

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether autocorrect is used.
        /// </summary>
        /// <value>
        /// <c>true</c> if autocorrect is used; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool UseAutocorrect
        {
            get { return mUseAutocorrect; }
            set
            {
                // Setters compare first, so assigning the current value never triggers a checker
                // update.
                if (value != mUseAutocorrect)
                {
                    mUseAutocorrect = value;

                    // Autocorrect is applied only to realtime checkers that have a control, and
                    // the current flag and table are always passed together.
                    if (mSuspendLevel == 0)
                        SpellCheckHelper.UpdateAllRealtimeCheckersWithControls((checker, control) =>
                        {
                            checker.SetAutoCorrect(mUseAutocorrect, this.AutocorrectTable, control);
                        });
                }
            }
        }

        /// <summary>
        /// Gets or sets the autocorrect table.
        /// </summary>
        /// <value>The autocorrect table.</value>
        [XmlElement]
        public AutocorrectTable AutocorrectTable
        {
            get { return mAutocorrectTable; }
            set
            {
                // The casts to object force a reference comparison, so a different table with
                // equal contents still counts as a change.
                if ((object)value != (object)mAutocorrectTable)
                {
                    mAutocorrectTable = value;

                    // Same update as UseAutocorrect, so the pair stays consistent whichever half
                    // changes.
                    if (mSuspendLevel == 0)
                        SpellCheckHelper.UpdateAllRealtimeCheckersWithControls((checker, control) =>
                        {
                            checker.SetAutoCorrect(mUseAutocorrect, this.AutocorrectTable, control);
                        });
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to flag compounded words.
        /// </summary>
        /// <value>
        /// <c>true</c> if compound words are to be flagged; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool CheckCompoundWords
        {
            get { return mCheckCompoundWords; }
            set
            {
                if (value != mCheckCompoundWords)
                {
                    mCheckCompoundWords = value;

                    if (mSuspendLevel == 0)
                    {
                        // Most setters follow this pattern: set the property on every realtime
                        // checker, then on every spell checker, each through a per-checker action.
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            ayt.CheckCompoundWords = mCheckCompoundWords;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.CheckCompoundWords = mCheckCompoundWords;
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the dictionary.
        /// </summary>
        /// <value>The name of the dictionary.</value>
        [XmlAttribute]
        public string Dictionary
        {
            get { return mDictionary; }
            set
            {
                // String inequality is ordinal, so a path that differs only in letter case counts
                // as a change.
                if (value != mDictionary)
                {

                    mDictionary = value;

                    if (mSuspendLevel == 0)
                    {
                        // Passes no per-checker action, the same calls ResumeUpdate uses to push
                        // all values after a batch, because a dictionary change is not a single
                        // property on the checkers.
                        SpellCheckHelper.UpdateAllRealtimeCheckers(null);
                        SpellCheckHelper.UpdateAllSpellCheckers(null);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether capitalized suggestions are found.
        /// </summary>
        /// <value>
        /// <c>true</c> if capitalized suggestions are to be found; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool FindCapitalizedSuggestions
        {
            get { return mFindCapitalizedSuggestions; }
            set
            {
                if (value != mFindCapitalizedSuggestions)
                {
                    mFindCapitalizedSuggestions = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            ayt.FindCapitalizedSuggestions = mFindCapitalizedSuggestions;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.FindCapitalizedSuggestions = mFindCapitalizedSuggestions;
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether XML text is ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if XML text is to be ignored; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool IgnoreXml
        {
            get { return mIgnoreXml; }
            set
            {
                if (value != mIgnoreXml)
                {
                    mIgnoreXml = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            ayt.IgnoreXML = mIgnoreXml;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.IgnoreXML = mIgnoreXml;
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Gets or sets the language of the text to check.
        /// </summary>
        /// <value>One of the <see cref="T:Keyoti.RapidSpell.LanguageType" /> values.</value>
        [XmlAttribute]
        public int LanguageType
        {
            get { return mLanguageType; }
            set
            {
                if (value != mLanguageType)
                {
                    mLanguageType = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            // Example: a value of 0 becomes the first LanguageType value on every
                            // checker.
                            ayt.LanguageParser = (Keyoti.RapidSpell.LanguageType)mLanguageType;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.LanguageParser = (Keyoti.RapidSpell.LanguageType)mLanguageType;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether hyphenated text is looked into.
        /// </summary>
        /// <value>
        /// <c>true</c> if looking into hyphenated text is to occur; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool LookIntoHyphenatedText
        {
            get { return mLookIntoHyphenatedText; }
            set
            {
                if (value != mLookIntoHyphenatedText)
                {
                    mLookIntoHyphenatedText = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            ayt.LookIntoHyphenatedText = mLookIntoHyphenatedText;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.LookIntoHyphenatedText = mLookIntoHyphenatedText;
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the checker will suggest splitting a spelling error into valid words rather than looking for words exactly one character different from itself.
        /// </summary>
        /// <value>
        /// <c>true</c> if the checker will suggest splitting a spelling error into valid words rather than looking for words exactly one character different from itself; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool SuggestSplitWords
        {
            get { return mSuggestSplitWords; }
            set
            {
                if (value != mSuggestSplitWords)
                {
                    mSuggestSplitWords = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            ayt.SuggestSplitWords = mSuggestSplitWords;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.SuggestSplitWords = mSuggestSplitWords;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether duplicate words are warned about.
        /// </summary>
        /// <value>
        /// <c>true</c> if duplicate words are to be warned about; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool WarnForDuplicateWords
        {
            get { return mWarnForDuplicateWords; }
            set
            {
                if (value != mWarnForDuplicateWords)
                {
                    mWarnForDuplicateWords = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            ayt.WarnDuplicates = mWarnForDuplicateWords;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.WarnDuplicates = mWarnForDuplicateWords;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether any case is allowed.
        /// </summary>
        /// <value>
        /// <c>true</c> if capitalization doesn't matter; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool AllowAnyCase
        {
            get { return mAllowAnyCase; }
            set
            {
                if (value != mAllowAnyCase)
                {
                    mAllowAnyCase = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            ayt.AllowAnyCase = mAllowAnyCase;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.AllowAnyCase = mAllowAnyCase;
                        });
                    }

                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether mixed case words are allowed.
        /// </summary>
        /// <value>
        /// <c>true</c> if mixed case words will not be warned about; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool AllowMixedCase
        {
            get { return mAllowMixedCase; }
            set
            {
                if (value != mAllowMixedCase)
                {
                    mAllowMixedCase = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            ayt.AllowMixedCase = mAllowMixedCase;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.AllowMixedCase = mAllowMixedCase;
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether mis-spelled words are underlined while typing.
        /// </summary>
        /// <value>
        /// <c>true</c> if mis-spelled words are underlined while typing; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool UnderlineWhileTyping
        {
            get { return mUnderlineWhileTyping; }
            set
            {
                if (value != mUnderlineWhileTyping)
                {
                    mUnderlineWhileTyping = value;

                    if (mSuspendLevel == 0)
                    {
                        // Only realtime checkers are touched, since underlining applies only to
                        // as-you-type checking.
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            // Always deactivates first and reactivates only when the new value is
                            // true. Turning it off leaves checkers deactivated; turning it on
                            // restarts them.
                            ayt.Deactivate();
                            if (mUnderlineWhileTyping)
                                ayt.Activate();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether capitalized words are ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if capitalized words are to be ignored; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>If <see cref="AllowAnyCase" /> is set to true then all words will be ignored.</remarks>
        [XmlAttribute]
        public bool IgnoreCapitalizedWords
        {
            get { return mIgnoreCapitalizedWords; }
            set
            {
                if (value != mIgnoreCapitalizedWords)
                {
                    mIgnoreCapitalizedWords = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            ayt.IgnoreCapitalizedWords = mIgnoreCapitalizedWords;
                        });

                        // Spell checkers take this option through a method call rather than a
                        // property.
                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.SetIgnoreCapitalizedWords(mIgnoreCapitalizedWords);
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether URLs and email addresses are ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if URLs and email addresses are to be ignored; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool IgnoreUrlsAndEmailAddresses
        {
            get { return mIgnoreUrlsAndEmailAddresses; }
            set
            {
                if (value != mIgnoreUrlsAndEmailAddresses)
                {
                    mIgnoreUrlsAndEmailAddresses = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            ayt.IgnoreURLsAndEmailAddresses = mIgnoreUrlsAndEmailAddresses;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.IgnoreURLsAndEmailAddresses = mIgnoreUrlsAndEmailAddresses;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether words with digits are ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if words with digits are to be ignored; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool IgnoreWordsWithDigits
        {
            get { return mIgnoreWordsWithDigits; }
            set
            {
                if (value != mIgnoreWordsWithDigits)
                {
                    mIgnoreWordsWithDigits = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            ayt.IgnoreWordsWithDigits = mIgnoreWordsWithDigits;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.IgnoreWordsWithDigits = mIgnoreWordsWithDigits;
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the custom dictionary is used.
        /// </summary>
        /// <value>
        /// <c>true</c> if the custom dictionary is to be used; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool UseCustomDictionary
        {
            get { return mUseCustomDictionary; }
            set
            {
                if (value != mUseCustomDictionary)
                {
                    mUseCustomDictionary = value;

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            // On realtime checkers the flag maps to whether the user dictionary is
                            // included in suggestions.
                            ayt.IncludeUserDictionaryInSuggestions = mUseCustomDictionary;
                        });

                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.SetIncludeUserDictionaryInSuggestions(mUseCustomDictionary);
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Gets or sets the custom dictionary file.
        /// </summary>
        /// <value>The custom dictionary file.</value>
        [XmlAttribute]
        public string CustomDictionaryFile
        {
            get { return mCustomDictionaryFile; }
            set
            {
                // The new UserDictionary is created even while suspended; only the checker updates
                // wait for the level to reach zero.
                if (value != mCustomDictionaryFile)
                {
                    replaceCustomDictionary(value);

                    if (mSuspendLevel == 0)
                    {
                        SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                        {
                            // Every realtime checker is deactivated before its dictionary is
                            // compared.
                            ayt.Deactivate();
                            // Reassignment happens only for checkers with no dictionary or one
                            // bound to a different file.
                            if (ayt.UserDictionary == null || ayt.UserDictionary.dictFile != mCustomDictionaryFile)
                            {
                                ayt.UserDictionary = mCustomDictionary;
                                // Both the as-you-type checker and its inner RapidSpellChecker get
                                // the same instance, so words added through either show up in
                                // both.
                                ayt.RapidSpellChecker.userDictionary = mCustomDictionary;
                            }

                            // Reactivates only when underlining while typing is enabled.
                            if (this.UnderlineWhileTyping)
                                ayt.Activate();
                        });

                        // Spell checkers get the new dictionary unconditionally.
                        SpellCheckHelper.UpdateAllSpellCheckers((checker) =>
                        {
                            checker.userDictionary = mCustomDictionary;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Gets the custom dictionary.
        /// </summary>
        internal UserDictionary CustomDictionary
        {
            get
            {
                // Lazy creation covers instances whose dictionary was never built, such as a
                // binary clone or one that has only had defaults set.
                if (mCustomDictionary == null)
                {
                    replaceCustomDictionary(mCustomDictionaryFile);
                }
                return mCustomDictionary;
            }
        }

        /// <summary>
        /// Used by the CustomDictionaryFile setter and ApplyCopy to point at a new file, and by the
        /// lazy getter to build the first dictionary.
        /// </summary>
        private void replaceCustomDictionary(string file)
        {
            mCustomDictionaryFile = file;

            // Detaches the handler from the outgoing dictionary before it is replaced, so
            // the old instance no longer calls back into this object.
            if (mCustomDictionary != null)
                this.mCustomDictionary.ListChanged -= new EventHandler(mCustomDictionary_ListChanged);

            // Capped at CustomDictionaryWordLimit (5000 words).
            mCustomDictionary = new UserDictionary(mCustomDictionaryFile, SpellCheckSettings.CustomDictionaryWordLimit);
            mCustomDictionary.ListChanged += new EventHandler(mCustomDictionary_ListChanged);
        }

        /// <summary>
        /// Attached to each dictionary the setter, the lazy getter and ApplyCopy create, and detached
        /// by the setter and ApplyCopy before replacement.
        /// </summary>
        private void mCustomDictionary_ListChanged(object sender, EventArgs e)
        {
        }

        #endregion Properties

        #region Suspend/Resume

        /// <summary>
        /// To safely complete a batch update of multiple property values, it is highly recommended to wrap any batch updates of settings with calls to SuspendUpdate and ResumeUpdate.
        /// </summary>
        public void SuspendUpdate()
        {
            // Calls may nest; each one must be matched by a ResumeUpdate.
            mSuspendLevel++;

            // Only the outermost call deactivates realtime checkers, so underlining stops once for
            // the whole batch. Example: two calls raise the level 0→1→2, and the deactivate pass
            // runs only on the first.
            if (mSuspendLevel == 1)
                SpellCheckHelper.UpdateAllRealtimeCheckers((ayt) =>
                {
                    ayt.Deactivate();
                });
        }

        /// <summary>
        /// Updates all spell checkers that the settings are being used by with the updated values (if there are no nested suspended calls pending).
        /// </summary>
        public void ResumeUpdate()
        {
            // Example: at level 2, the first call drops to 1 and does nothing; the second reaches
            // 0 and pushes all settings.
            mSuspendLevel--;

            // An unmatched call would reach -1. It is clamped back to 0 and returns without
            // pushing anything.
            if (mSuspendLevel < 0)
            {
                mSuspendLevel = 0;
                return;
            }
            // Setters skipped their updates while suspended, so this refreshes every checker with
            // all current values in one pass.
            if (mSuspendLevel == 0)
            {
                SpellCheckHelper.UpdateAllRealtimeCheckers(null); //Deactivated in the SuspendUpdate method, so don't deactivate here.
                SpellCheckHelper.UpdateAllSpellCheckers(null);
            }
        }

        #endregion Suspend/Resume
    }
}
