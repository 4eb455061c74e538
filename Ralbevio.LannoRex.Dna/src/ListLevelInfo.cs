/*
 * Holds one list level's settings, each of which may be left unset, and lets levels be cloned,
 * matched, merged, diffed and saved or loaded. Nullable fields carry the plain settings. Three
 * yes/no options share one bit field for their values and a parallel bit field for whether each is
 * set; the value field also carries the lock bit. After Lock, every setter, AddAttributes and Load
 * throw, so the lazily built shared defaults cannot change and callers must Clone them to edit.
 * Static helpers build and rewrite format strings in which '#' plus a digit 0 to 8 marks a level
 * number and '##' is a literal '#'.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Ralbevio.LannoRex.Dna.Properties;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna
{
    public class ListLevelInfo : INotifyPropertyChanged, IDnaSerializable
    {
        /// <summary>
        /// Guards the first-time creation of both the simple default and every multilevel default,
        /// so each is built at most once.
        /// </summary>
        private static object mDefaultLock = new object();
        /// <summary>
        /// One slot per level, indexes 0 to 8; a slot stays null until GetDefaultMultilevel first
        /// asks for that level.
        /// </summary>
        private static ListLevelInfo[] mDefaultMultilevel = new ListLevelInfo[ListStyleInfo.MaxLevelCount];
        /// <summary>
        /// Stays null until DefaultSimple is first read; from then on it holds the one shared,
        /// locked instance.
        /// </summary>
        private static ListLevelInfo mDefaultSimple = null;

        /// <summary>
        /// For each nullable setting below, null means this level does not set it, so Save skips
        /// it, GetDifferences ignores it and AddAttributes may fill it from another level.
        /// </summary>
        private ListLevelType? mType;
        private ListNumberStyle? mNumberingStyle;
        private string mFormatString;
        private char? mBullet;
        private string mBulletFontName;
        private char? mSeparator;
        private int? mFirstNumber;
        private int? mRelativeRestartLevel;
        private float? mNumberPosition;
        private float? mTextPosition;
        /// <summary>
        /// Never null: the constructor, the setter, AddAttributes and Load all store a fresh locked
        /// instance, and Matches, GetDifferences and AddAttributes dereference it without a check.
        /// </summary>
        private CharacterStyleInfo mBulletNumberFormat;

        /// <summary>
        /// Bit values for the three yes/no options plus the Locked bit; an option's bit means
        /// something only when the same bit is set in mValidAttributes.
        /// </summary>
        private Attributes mAttributes = Attributes.None;
        /// <summary>
        /// Marks which yes/no options are set at all; a clear bit makes the matching bool? property
        /// read as null whatever mAttributes holds.
        /// </summary>
        private Attributes mValidAttributes = Attributes.None;

        /// <summary>
        /// Each member is a single bit, so several can be combined and tested together by the
        /// helper methods.
        /// </summary>
        private enum Attributes
        {
            None = 0,
            DisableNumberingRestart = 0x01,
            DisableBulletResizing = 0x02,
            ConvertPreviousLevelToDecimal = 0x04,
            Locked = 0x10
        }

        #region Escaping Format String Text

        /// <summary>
        /// Marks a level number in a format string when followed by a digit; doubled, it stands for
        /// a literal '#'.
        /// </summary>
        public const char FormatStringNumber = '#';
        public const char FormatStringEscapeNumber = '#';

        /// <summary>
        /// Builds before + '#' + level + after, with any '#' in the literal text doubled and the
        /// level clamped to 0 to 8. Example: ("(", ")", 2) gives "(#2)", ("a#", ".", 12) gives
        /// "a###8.", and a level of -3 is written as 0. Null text counts as empty.
        /// </summary>
        public static string ConstructSimpleFormatString(
            string before,
            string after,
            int level)
        {
            // StringBuilder keeps the three appends from making throwaway strings.
            StringBuilder buffer = new StringBuilder();

            // Escape all the '#' characters in the non-number text.
            buffer.Append(EscapeNonNumberFormatText(before));

            // Add the lone '#' character for the number.
            buffer.Append(ListLevelInfo.FormatStringNumber);

            // Add the level.
            buffer.Append(
                Math.Max(0, Math.Min(8, level)).
                    ToString(CultureInfo.InvariantCulture));

            // Escape all the '#' characters in the non-number text.
            buffer.Append(EscapeNonNumberFormatText(after));

            return buffer.ToString();
        }

        /// <summary>
        /// Doubles every '#' so TransformFormatString reads the text back as literal characters;
        /// null gives an empty string. Example: "a#b" becomes "a##b".
        /// </summary>
        public static string EscapeNonNumberFormatText(string text)
        {
            return (text ?? string.Empty).Replace(
                ListLevelInfo.FormatStringNumber.ToString(),
                string.Concat(
                    ListLevelInfo.FormatStringEscapeNumber.ToString(),
                    ListLevelInfo.FormatStringEscapeNumber.ToString()));
        }

        /// <summary>
        /// Scans the format once, passing each run of literal text to escapeCallback and each
        /// '#'+digit to createReplacementCallback. Trace with both callbacks null on "a#0b##c": at
        /// the '0' it emits "a" then "#0"; at the second '#' of "##" it emits "b#", which keeps one
        /// '#' and drops the other; then the tail "c" is emitted, giving "a#0b#c". A '#' followed
        /// by anything other than '#' or 0 to 8, or a trailing lone '#', throws ArgumentException.
        /// </summary>
        public static string TransformFormatString(
            string format,
            Func<string, string> escapeCallback,
            Func<int, string> createReplacementCallback)
        {
            // A null format yields an empty result rather than an exception, and neither callback
            // is called.
            if (format == null)
            {
                return string.Empty;
            }

            // Use an identity function by default.
            if (escapeCallback == null)
            {
                escapeCallback = (s) => s;
            }

            // Use the default format by default.
            if (createReplacementCallback == null)
            {
                // The default replacement writes the level back as '#' plus its digit, so only the
                // handling of '##' changes the text.
                createReplacementCallback = (x) =>
                    string.Concat(
                        ListLevelInfo.FormatStringNumber.ToString(),
                        x.ToString(CultureInfo.InvariantCulture));
            }

            StringBuilder buffer = new StringBuilder();
            // Start of the literal text that has been scanned but not yet passed to
            // escapeCallback.
            int tokenStart = 0;
            // True right after a '#' whose partner (a digit or a second '#') has not been read
            // yet.
            bool escaped = false;
            for (int end = 0; end < format.Length; end++)
            {
                char ch = format[end];
                if (!escaped)
                {
                    if (ch == ListLevelInfo.FormatStringNumber)
                    {
                        escaped = true;
                    }
                }
                else
                {
                    // Second character of a token. A digit closes a level token, and the pending
                    // text excludes the '#' just before it, hence the extra -1 in the length. A
                    // second '#' closes an escape, and the pending text keeps the first '#', so
                    // one literal '#' survives.
                    if (ch != ListLevelInfo.FormatStringEscapeNumber)
                    {
                        int value;
                        // Only 0 to 8 are accepted, matching the nine levels; "#9" or "#x" throws.
                        if ((ch >= '0') &&
                            (ch <= '8'))
                        {
                            value = ch - '0';
                        }
                        else
                        {
                            throw new ArgumentException("Invalid format string.", "formatString");
                        }

                        // Put an escaped version of the previous character in the buffer.
                        buffer.Append(escapeCallback(format.Substring(
                            tokenStart, end - tokenStart - 1)));

                        // Put the replacement text for the numbering text in the buffer.
                        buffer.Append(createReplacementCallback(value));
                    }
                    else
                    {
                        // Put an escaped version of the previous text (without the escape text) in the buffer.
                        buffer.Append(escapeCallback(format.Substring(
                            tokenStart, end - tokenStart)));
                    }

                    // Remember the end of the token.
                    tokenStart = end + 1;

                    // The token is done, so the next '#' starts a new one; tokenStart has moved
                    // past the closing character so it is not emitted twice.
                    escaped = false;
                }
            }

            // If last character did not complete the token, throw an exception.
            if (escaped)
            {
                // The format ended right after a '#', e.g. "Item #", which cannot be read as a
                // number or an escape.
                throw new ArgumentException("Invalid format string.", "formatString");
            }

            // Put an escaped version of the final text into the buffer.
            if (tokenStart < format.Length)
            {
                // Emits literal text after the last token; skipped when the format ends exactly on
                // a token.
                buffer.Append(escapeCallback(format.Substring(
                    tokenStart, format.Length - tokenStart)));
            }

            return buffer.ToString();
        }

        #endregion

        #region Defaults

        /// <summary>
        /// Lazily builds the shared single-level default and locks it, so every caller gets the
        /// same instance and any setter call on it throws; Clone it to edit.
        /// </summary>
        public static ListLevelInfo DefaultSimple
        {
            get
            {
                // Checked once without the lock for speed, then again inside it, so two threads
                // racing on first use still build only one instance.
                if (mDefaultSimple == null)
                {
                    lock (mDefaultLock)
                    {
                        if (mDefaultSimple == null)
                        {
                            ListLevelInfo defaultSimple = StyleUtility.CreateDefaultSimpleListLevel();
                            defaultSimple.Lock();
                            System.Threading.Thread.MemoryBarrier();
                            mDefaultSimple = defaultSimple;
                        }
                    }
                }

                return mDefaultSimple;
            }
        }

        /// <summary>
        /// Returns the shared, locked default for a level of a multilevel list, building it on
        /// first request. The level must be 0 to 8; other values index outside the nine-slot array
        /// and throw IndexOutOfRangeException before any lock is taken.
        /// </summary>
        public static ListLevelInfo GetDefaultMultilevel(int level)
        {
            if (mDefaultMultilevel[level] == null)
            {
                // Same double-checked pattern as DefaultSimple; the lock is shared with it, so
                // building one level also waits for the other defaults.
                lock (mDefaultLock)
                {
                    if (mDefaultMultilevel[level] == null)
                    {
                        ListLevelInfo defaultMultilevel = StyleUtility.CreateDefaultMultilevelListLevel(level);
                        defaultMultilevel.Lock();
                        System.Threading.Thread.MemoryBarrier();
                        mDefaultMultilevel[level] = defaultMultilevel;
                    }
                }
            }

            return mDefaultMultilevel[level];
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Every new level starts with all settings unset and an empty, locked bullet format, so
        /// the format is never null and can only be replaced, not edited in place.
        /// </summary>
        public ListLevelInfo()
        {
            // Initialize bullet number format.
            mBulletNumberFormat = new CharacterStyleInfo();
            mBulletNumberFormat.Lock();
        }

        #endregion

        #region Public Properties

        #region State Properties

        /// <summary>
        /// Reads the Locked bit kept in mAttributes; Clone clears it, so copies of a locked level
        /// start unlocked.
        /// </summary>
        public bool IsLocked
        {
            get { return this.hasAllAttributes(Attributes.Locked); }
        }

        public bool HasType
        {
            get { return mType.HasValue; }
        }

        public bool HasNumberingStyle
        {
            get { return mNumberingStyle.HasValue; }
        }

        public bool HasFormatString
        {
            get { return (mFormatString != null); }
        }

        public bool HasBullet
        {
            get { return (mBullet != null); }
        }

        public bool HasBulletFontName
        {
            get { return (mBulletFontName != null); }
        }

        public bool HasSeparator
        {
            get { return (mSeparator != null); }
        }

        public bool HasFirstNumber
        {
            get { return mFirstNumber.HasValue; }
        }

        public bool HasRelativeRestartLevel
        {
            get { return mRelativeRestartLevel.HasValue; }
        }

        public bool HasNumberPosition
        {
            get { return mNumberPosition.HasValue; }
        }

        public bool HasTextPosition
        {
            get { return mTextPosition.HasValue; }
        }

        /// <summary>
        /// Reports only whether the option is set, not its value; the value comes from
        /// ConvertPreviousLevelToDecimal.
        /// </summary>
        public bool HasConvertPreviousLevelToDecimal
        {
            get { return this.hasAllAttributesValid(Attributes.ConvertPreviousLevelToDecimal); }
        }

        public bool HasDisableBulletResizing
        {
            get { return this.hasAllAttributesValid(Attributes.DisableBulletResizing); }
        }

        public bool HasDisableNumberingRestart
        {
            get { return this.hasAllAttributesValid(Attributes.DisableNumberingRestart); }
        }

        #endregion

        #region Options

        /// <summary>
        /// Null unsets the type. Every setter here follows one pattern: validate, check the lock,
        /// do nothing if the value is equal, store it, raise the property's event, and raise the
        /// Has event only when presence flips.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
        public ListLevelType? Type
        {
            get { return mType; }
            set
            {
                if (value != null)
                {
                    // Rejects any numeric value below BulletList or above NumberList, including
                    // casts of undefined integers.
                    if ((value < ListLevelType.BulletList) ||
                        (value > ListLevelType.NumberList))
                    {
                        throw new InvalidEnumArgumentException("value", (int)value.Value, typeof(ListLevelType));
                    }
                }

                // Comes after validation, so on a locked level an out-of-range value still raises
                // InvalidEnumArgumentException rather than InvalidOperationException.
                checkLocked();

                // Don't do anything if there's no change.
                if (value != mType)
                {
                    // Cache old state.
                    bool oldHasType = HasType;

                    // Make the changes.
                    mType = value;

                    // Raise events.
                    OnPropertyChanged("Type");
                    // Example: null to BulletList raises "Type" and "HasType"; BulletList to
                    // NumberList raises only "Type".
                    if (oldHasType != HasType)
                    {
                        OnPropertyChanged("HasType");
                    }
                }
            }
        }

        /// <summary>
        /// Accepts null or any defined ListNumberStyle member; Enum.IsDefined rejects undefined
        /// numbers, including combinations of members.
        /// </summary>
        public ListNumberStyle? NumberingStyle
        {
            get { return mNumberingStyle; }
            set
            {
                if ((value != null) &&
                    (!Enum.IsDefined(typeof(ListNumberStyle), value.Value)))
                {
                    throw new InvalidEnumArgumentException("value", (int)value.Value, typeof(ListNumberStyle));
                }

                checkLocked();

                // Don't do anything if there's no change.
                if (value != mNumberingStyle)
                {
                    // Cache old state.
                    bool oldHasNumberingStyle = HasNumberingStyle;

                    // Make the changes.
                    mNumberingStyle = value;

                    // Raise events.
                    OnPropertyChanged("NumberingStyle");
                    if (oldHasNumberingStyle != HasNumberingStyle)
                    {
                        OnPropertyChanged("HasNumberingStyle");
                    }
                }
            }
        }

        /// <summary>
        /// Any string is accepted here; the '#' syntax is checked only when the string is passed to
        /// TransformFormatString.
        /// </summary>
        public string FormatString
        {
            get { return mFormatString; }
            set
            {
                checkLocked();

                // Don't do anything if there's no change.
                if (value != mFormatString)
                {
                    // Cache old state.
                    bool oldHasFormatString = this.HasFormatString;

                    // Make the change.
                    mFormatString = value;

                    // Raise events.
                    OnPropertyChanged("FormatString");
                    if (oldHasFormatString != HasFormatString)
                    {
                        OnPropertyChanged("HasFormatString");
                    }
                }
            }
        }

        /// <summary>
        /// A '\0' bullet counts as set and differs from null; Save writes it as an empty string and
        /// Load turns that back into '\0'.
        /// </summary>
        public char? Bullet
        {
            get { return mBullet; }
            set
            {
                checkLocked();

                // Don't do anything if there's no change.
                if (value != mBullet)
                {
                    // Cache old state.
                    bool oldHasBullet = HasBullet;

                    // Make the change.
                    mBullet = value;

                    // Raise events.
                    OnPropertyChanged("Bullet");
                    if (oldHasBullet != HasBullet)
                    {
                        OnPropertyChanged("HasBullet");
                    }
                }
            }
        }

        /// <summary>
        /// Null unsets the font name; an empty string counts as set.
        /// </summary>
        public string BulletFontName
        {
            get { return mBulletFontName; }
            set
            {
                checkLocked();

                // Don't do anything if there's no change.
                if (value != mBulletFontName)
                {
                    // Cache old state.
                    bool oldHasBulletFontName = HasBulletFontName;

                    // Make the change.
                    mBulletFontName = value;

                    // Raise events.
                    OnPropertyChanged("BulletFontName");
                    if (oldHasBulletFontName != HasBulletFontName)
                    {
                        OnPropertyChanged("HasBulletFontName");
                    }
                }
            }
        }

        /// <summary>
        /// Behaves like Bullet: '\0' is a set value that survives a save and load as an empty
        /// string.
        /// </summary>
        public char? Separator
        {
            get { return mSeparator; }
            set
            {
                checkLocked();

                // Don't do anything if there's no change.
                if (value != mSeparator)
                {
                    // Cache old state.
                    bool oldHasSeparator = HasSeparator;

                    // Make the change.
                    mSeparator = value;

                    // Raise events.
                    OnPropertyChanged("Separator");
                    if (oldHasSeparator != HasSeparator)
                    {
                        OnPropertyChanged("HasSeparator");
                    }
                }
            }
        }

        /// <summary>
        /// Null or a value of 1 or more is accepted; 0 and negatives throw
        /// ArgumentOutOfRangeException before the lock check.
        /// </summary>
        public int? FirstNumber
        {
            get { return mFirstNumber; }
            set
            {
                checkPositive(value);
                checkLocked();

                // Don't do anything if there's no change.
                if (value != mFirstNumber)
                {
                    // Cache old state.
                    bool oldHasFirstNumber = HasFirstNumber;

                    // Make the change.
                    mFirstNumber = value;

                    // Raise events.
                    OnPropertyChanged("FirstNumber");
                    if (oldHasFirstNumber != HasFirstNumber)
                    {
                        OnPropertyChanged("HasFirstNumber");
                    }
                }
            }
        }

        /// <summary>
        /// The int? converts to float? for checkNonNegative, so 0 is accepted and any negative
        /// number throws.
        /// </summary>
        public int? RelativeRestartLevel
        {
            get { return mRelativeRestartLevel; }
            set
            {
                checkNonNegative(value);
                checkLocked();

                // Don't do anything if there's no change.
                if (value != mRelativeRestartLevel)
                {
                    // Cache old state.
                    bool oldHasRelativeRestartLevel = HasRelativeRestartLevel;

                    // Make the change.
                    mRelativeRestartLevel = value;

                    // Raise events.
                    OnPropertyChanged("RelativeRestartLevel");
                    if (oldHasRelativeRestartLevel != HasRelativeRestartLevel)
                    {
                        OnPropertyChanged("HasRelativeRestartLevel");
                    }
                }
            }
        }

        /// <summary>
        /// Here the lock is checked before the range, so a locked level throws
        /// InvalidOperationException even for a negative value.
        /// </summary>
        public float? NumberPosition
        {
            get { return mNumberPosition; }
            set
            {
                checkLocked();
                checkNonNegative(value);

                // Don't do anything if there's no change.
                if (value != mNumberPosition)
                {
                    // Cache old state.
                    bool oldHasNumberPosition = HasNumberPosition;

                    // Make the change.
                    mNumberPosition = value;

                    // Raise events.
                    OnPropertyChanged("NumberPosition");
                    if (oldHasNumberPosition != HasNumberPosition)
                    {
                        OnPropertyChanged("HasNumberPosition");
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as NumberPosition: null or a value of zero or more.
        /// </summary>
        public float? TextPosition
        {
            get { return mTextPosition; }
            set
            {
                checkLocked();
                checkNonNegative(value);

                // Don't do anything if there's no change.
                if (value != mTextPosition)
                {
                    // Cache old state.
                    bool oldHasTextPosition = HasTextPosition;

                    // Make the change.
                    mTextPosition = value;

                    // Raise events.
                    OnPropertyChanged("TextPosition");
                    if (oldHasTextPosition != HasTextPosition)
                    {
                        OnPropertyChanged("HasTextPosition");
                    }
                }
            }
        }

        /// <summary>
        /// Stores a locked clone of the given style, so later changes the caller makes to its own
        /// object do not reach this level. Null throws because the field must never be null.
        /// </summary>
        public CharacterStyleInfo BulletNumberFormat
        {
            get { return mBulletNumberFormat; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                checkLocked();

                // Clone the style so callers can't modify it.
                CharacterStyleInfo newValue = value.Clone();
                // Locked so a caller who gets this object back through the getter cannot change it
                // in place.
                newValue.Lock();

                // Make the change.
                mBulletNumberFormat = newValue;
                // Raised on every call, with no equality check, unlike the other setters.
                OnPropertyChanged("BulletNumberFormat");
            }
        }

        /// <summary>
        /// Reads null when the valid bit is clear, otherwise the value bit. The setter sets or
        /// clears the value bit for true or false, and for null it clears only the valid bit,
        /// leaving the value bit in place; the getter hides it.
        /// </summary>
        public bool? ConvertPreviousLevelToDecimal
        {
            get { return (this.hasAllAttributesValid(Attributes.ConvertPreviousLevelToDecimal) ? (bool?)this.hasAllAttributes(Attributes.ConvertPreviousLevelToDecimal) : (bool?)null); }
            set
            {
                checkLocked();

                // Don't do anything if there's no change.
                if (value != ConvertPreviousLevelToDecimal)
                {
                    // Cache old state.
                    bool oldHasConvertPreviousLevelToDecimal = HasConvertPreviousLevelToDecimal;

                    // Make the change.
                    if (value != null)
                    {
                        // Runs only for a non-null value; the valid bit is updated next, in both
                        // cases.
                        this.setAllAttributes(Attributes.ConvertPreviousLevelToDecimal, value.Value);
                    }
                    this.setAllAttributesValid(
                        Attributes.ConvertPreviousLevelToDecimal,
                        (value != null));

                    // Raise events.
                    OnPropertyChanged("ConvertPreviousLevelToDecimal");
                    if (oldHasConvertPreviousLevelToDecimal != HasConvertPreviousLevelToDecimal)
                    {
                        OnPropertyChanged("HasConvertPreviousLevelToDecimal");
                    }
                }
            }
        }

        /// <summary>
        /// Same bit-pair scheme as ConvertPreviousLevelToDecimal, using the DisableNumberingRestart
        /// bit.
        /// </summary>
        public bool? DisableNumberingRestart
        {
            get { return (this.hasAllAttributesValid(Attributes.DisableNumberingRestart) ? (bool?)this.hasAllAttributes(Attributes.DisableNumberingRestart) : (bool?)null); }
            set
            {
                checkLocked();

                // Don't do anything if there's no change.
                if (value != DisableNumberingRestart)
                {
                    // Cache old state.
                    bool oldHasDisableNumberingRestart = this.HasDisableNumberingRestart;

                    // Make the change.
                    if (value != null)
                    {
                        this.setAllAttributes(Attributes.DisableNumberingRestart, value.Value);
                    }
                    this.setAllAttributesValid(
                        Attributes.DisableNumberingRestart,
                        (value != null));

                    // Raise events.
                    OnPropertyChanged("DisableNumberingRestart");
                    if (oldHasDisableNumberingRestart != HasDisableNumberingRestart)
                    {
                        OnPropertyChanged("HasDisableNumberingRestart");
                    }
                }
            }
        }

        /// <summary>
        /// Same bit-pair scheme as ConvertPreviousLevelToDecimal, using the DisableBulletResizing
        /// bit.
        /// </summary>
        public bool? DisableBulletResizing
        {
            get { return (this.hasAllAttributesValid(Attributes.DisableBulletResizing) ? (bool?)this.hasAllAttributes(Attributes.DisableBulletResizing) : (bool?)null); }
            set
            {
                checkLocked();

                // Don't do anything if there's no change.
                if (value != DisableBulletResizing)
                {
                    // Cache old state.
                    bool oldHasDisableBulletResizing = this.HasDisableBulletResizing;

                    // Make the change.
                    if (value != null)
                    {
                        this.setAllAttributes(Attributes.DisableBulletResizing, value.Value);
                    }
                    this.setAllAttributesValid(
                        Attributes.DisableBulletResizing,
                        (value != null));

                    // Raise events.
                    OnPropertyChanged("DisableBulletResizing");
                    if (oldHasDisableBulletResizing != HasDisableBulletResizing)
                    {
                        OnPropertyChanged("HasDisableBulletResizing");
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Internal Properties

        /// <summary>
        /// True only when all three yes/no options are set and type, numbering style, format
        /// string, bullet, separator, restart level, both positions and bullet font name are all
        /// non-null; FirstNumber and the bullet format are not looked at.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        internal bool HasAllAttributes
        {
            get
            {
                // Check for state flags.
                if (this.hasAllAttributesValid(Attributes.DisableNumberingRestart | Attributes.DisableBulletResizing | Attributes.ConvertPreviousLevelToDecimal) &&
                    mType.HasValue &&
                    mNumberingStyle.HasValue &&
                    (mFormatString != null) &&
                    (mBullet != null) &&
                    (mSeparator != null) &&
                    mRelativeRestartLevel.HasValue &&
                    mNumberPosition.HasValue &&
                    mTextPosition.HasValue &&
                    (mBulletFontName != null))
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds an unlocked copy with the same set and unset values, so a locked default can be
        /// copied and then edited. The locked bullet format is shared by reference; code here only
        /// ever replaces that field, never edits the object, so later changes to one copy do not
        /// show in the other.
        /// </summary>
        public ListLevelInfo Clone()
        {
            return new ListLevelInfo()
            {
                mAttributes = mAttributes & ~(Attributes.Locked),
                mType = mType,
                mNumberingStyle = mNumberingStyle,
                mFormatString = mFormatString,
                mBullet = mBullet,
                mBulletFontName = mBulletFontName,
                mSeparator = mSeparator,
                mFirstNumber = mFirstNumber,
                mRelativeRestartLevel = mRelativeRestartLevel,
                mNumberPosition = mNumberPosition,
                mTextPosition = mTextPosition,
                mValidAttributes = mValidAttributes,
                mBulletNumberFormat = mBulletNumberFormat
            };
        }

        /// <summary>
        /// True when every setting matches, including which ones are unset: nullable Equals treats
        /// two nulls as equal and null against a value as different. Floats are compared exactly. A
        /// null other gives false rather than an exception.
        /// </summary>
        public bool Matches(ListLevelInfo other)
        {
            if (other == null)
            {
                return false;
            }

            if (!mType.Equals(other.mType))
            {
                return false;
            }

            if (!mNumberingStyle.Equals(other.mNumberingStyle))
            {
                return false;
            }

            if (mFormatString != other.mFormatString)
            {
                return false;
            }

            if (!mBullet.Equals(other.mBullet))
            {
                return false;
            }

            if (mBulletFontName != other.mBulletFontName)
            {
                return false;
            }

            if (!mSeparator.Equals(other.mSeparator))
            {
                return false;
            }

            if (!mFirstNumber.Equals(other.mFirstNumber))
            {
                return false;
            }

            if (!mRelativeRestartLevel.Equals(other.mRelativeRestartLevel))
            {
                return false;
            }

            if (!mNumberPosition.Equals(other.mNumberPosition))
            {
                return false;
            }

            if (!mTextPosition.Equals(other.mTextPosition))
            {
                return false;
            }

            // The Locked bit is masked out, so a locked default and its unlocked clone still
            // match.
            if ((mAttributes & mValidAttributes & ~Attributes.Locked) !=
                (other.mAttributes & other.mValidAttributes & ~Attributes.Locked))
            {
                return false;
            }

            if ((mValidAttributes & ~Attributes.Locked) !=
                (other.mValidAttributes & ~Attributes.Locked))
            {
                return false;
            }

            // The bullet formats are compared by CharacterStyleInfo.Matches, not by reference, so
            // equal formats held in separate objects can match.
            if (!mBulletNumberFormat.Matches(other.mBulletNumberFormat))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills each unset setting from fromStyle and leaves settings this level already has
        /// untouched; fromStyle must not be null. Throws if this level is locked.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        internal void AddAttributes(ListLevelInfo fromStyle)
        {
            checkLocked();

            // The ?? keeps this level's value whenever it is non-null, even when fromStyle holds a
            // different one.
            this.mType = mType ?? fromStyle.mType;
            this.mNumberingStyle = mNumberingStyle ?? fromStyle.mNumberingStyle;
            this.mFormatString = mFormatString ?? fromStyle.mFormatString;
            this.mBullet = mBullet ?? fromStyle.mBullet;
            this.mBulletFontName = mBulletFontName ?? fromStyle.mBulletFontName;
            this.mSeparator = mSeparator ?? fromStyle.mSeparator;
            this.mFirstNumber = mFirstNumber ?? fromStyle.mFirstNumber;
            this.mRelativeRestartLevel = mRelativeRestartLevel ?? fromStyle.mRelativeRestartLevel;
            this.mNumberPosition = mNumberPosition ?? fromStyle.mNumberPosition;
            this.mTextPosition = mTextPosition ?? fromStyle.mTextPosition;

            // The current format is locked, so it is cloned, merged with fromStyle's format by
            // CharacterStyleInfo.AddAttributes, locked again and swapped in.
            CharacterStyleInfo presentationInfo = mBulletNumberFormat.Clone();
            presentationInfo.AddAttributes(fromStyle.mBulletNumberFormat);
            presentationInfo.Lock();
            mBulletNumberFormat = presentationInfo;

            // Bits that fromStyle has set and this level does not; Locked is masked out so a
            // locked source cannot lock this level.
            Attributes validAttributes =
                (fromStyle.mValidAttributes & ~mValidAttributes) &
                ~Attributes.Locked;

            // Bits outside validAttributes keep this level's value, and bits inside take
            // fromStyle's. Example: this sets DisableNumberingRestart=true; fromStyle sets
            // DisableNumberingRestart=false and DisableBulletResizing=true. validAttributes is
            // just DisableBulletResizing, so the result keeps DisableNumberingRestart=true and
            // gains DisableBulletResizing=true.
            mAttributes =
                (mAttributes & (fromStyle.mAttributes | ~validAttributes)) |
                (fromStyle.mAttributes & validAttributes);

            this.mValidAttributes |= validAttributes;
        }

        /// <summary>
        /// Compares this style to another style and returns a style containing their differences.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public ListLevelInfo GetDifferences(ListLevelInfo otherStyle)
        {
            if (otherStyle == null)
            {
                throw new ArgumentNullException("otherStyle");
            }

            // The result is a new, unlocked level that sets only what this level sets and
            // otherStyle leaves unset or holds differently. A setting present only in otherStyle
            // stays unset in the result, so the diff records additions and changes, not removals.
            ListLevelInfo diffStyle = new ListLevelInfo();
            if (mType != null)
            {
                if ((otherStyle.mType == null) ||
                    (mType.Value != otherStyle.mType.Value))
                {
                    diffStyle.mType = mType;
                }
            }
            if (mNumberingStyle != null)
            {
                if ((otherStyle.mNumberingStyle == null) ||
                    (mNumberingStyle.Value != otherStyle.mNumberingStyle.Value))
                {
                    diffStyle.mNumberingStyle = mNumberingStyle;
                }
            }
            if (mFormatString != null)
            {
                if ((otherStyle.mFormatString == null) ||
                    (mFormatString != otherStyle.mFormatString))
                {
                    diffStyle.mFormatString = mFormatString;
                }
            }
            if (mBullet != null)
            {
                if ((otherStyle.mBullet == null) ||
                    (mBullet.Value != otherStyle.mBullet.Value))
                {
                    diffStyle.mBullet = mBullet;
                }
            }
            if (mBulletFontName != null)
            {
                if ((otherStyle.mBulletFontName == null) ||
                    (mBulletFontName != otherStyle.mBulletFontName))
                {
                    diffStyle.mBulletFontName = mBulletFontName;
                }
            }
            if (mSeparator != null)
            {
                if ((otherStyle.mSeparator == null) ||
                    (mSeparator.Value != otherStyle.mSeparator.Value))
                {
                    diffStyle.mSeparator = mSeparator;
                }
            }
            if (mFirstNumber != null)
            {
                if ((otherStyle.mFirstNumber == null) ||
                    (mFirstNumber.Value != otherStyle.mFirstNumber.Value))
                {
                    diffStyle.mFirstNumber = mFirstNumber;
                }
            }
            if (mRelativeRestartLevel != null)
            {
                if ((otherStyle.mRelativeRestartLevel == null) ||
                    (mRelativeRestartLevel.Value != otherStyle.mRelativeRestartLevel.Value))
                {
                    diffStyle.mRelativeRestartLevel = mRelativeRestartLevel;
                }
            }
            if (mNumberPosition != null)
            {
                if ((otherStyle.mNumberPosition == null) ||
                    (mNumberPosition.Value != otherStyle.mNumberPosition.Value))
                {
                    diffStyle.mNumberPosition = mNumberPosition;
                }
            }
            if (mTextPosition != null)
            {
                if ((otherStyle.mTextPosition == null) ||
                    (mTextPosition.Value != otherStyle.mTextPosition.Value))
                {
                    diffStyle.mTextPosition = mTextPosition;
                }
            }
            // The bullet format difference comes from CharacterStyleInfo.GetDifferences on the two
            // formats.
            diffStyle.mBulletNumberFormat = mBulletNumberFormat.GetDifferences(otherStyle.mBulletNumberFormat);

            // Locked is masked from both valid sets so the lock state never appears as a
            // difference.
            Attributes validAttributes = mValidAttributes & ~Attributes.Locked;
            Attributes otherValidAttributes = otherStyle.mValidAttributes & ~Attributes.Locked;
            Attributes differentAttributes = (mAttributes ^ otherStyle.mAttributes);
            // Example: this sets DisableNumberingRestart=true and DisableBulletResizing=false;
            // otherStyle sets only DisableNumberingRestart=true. The first term is empty because
            // both hold true; the second picks DisableBulletResizing, which otherStyle lacks. So
            // the diff sets only DisableBulletResizing=false.
            Attributes diffValidAttributes =
                (differentAttributes & validAttributes & otherValidAttributes) | // Both new & old attributes are valid and different.
                (~otherValidAttributes & validAttributes); // Attribute is valid for new style but not for old.

            diffStyle.mValidAttributes = diffValidAttributes;
            // Value bits are masked to the diff's valid bits so no leftover value bits from this
            // level are copied across.
            diffStyle.mAttributes = (mAttributes & diffValidAttributes);

            return diffStyle;
        }

        /// <summary>
        /// One-way: no code here clears the Locked bit on this instance. Calling it again does
        /// nothing and raises no second event.
        /// </summary>
        internal void Lock()
        {
            if (!IsLocked)
            {
                this.setAllAttributes(Attributes.Locked, true);
                OnPropertyChanged("IsLocked");
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Called first by every mutator so a locked instance, such as a shared default, throws
        /// InvalidOperationException and keeps its values.
        /// </summary>
        private void checkLocked()
        {
            if (this.hasAllAttributes(Attributes.Locked))
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotModifyLockedStyle);
            }
        }

        /// <summary>
        /// Null passes, since null means unset; only values below 1 are rejected.
        /// </summary>
        private static void checkPositive(int? value)
        {
            if (value != null)
            {
                if (value.Value < 1)
                {
                    throw new ArgumentOutOfRangeException("value", value, Resources.ArgumentOutOfRangeException_MustBePositive);
                }
            }
        }

        /// <summary>
        /// Null passes; any value below zero throws. Int callers get here through the implicit
        /// int?-to-float? conversion.
        /// </summary>
        private static void checkNonNegative(float? value)
        {
            if (value != null)
            {
                if (value.Value < 0.0f)
                {
                    throw new ArgumentOutOfRangeException("value", value, Resources.ArgumentOutOfRangeException_MustBeNonNegative);
                }
            }
        }

        /// <summary>
        /// True only when every bit in the argument is set, so a combination of flags tests them
        /// all at once.
        /// </summary>
        private bool hasAllAttributes(Attributes attributes)
        {
            return (mAttributes & attributes) == attributes;
        }

        /// <summary>
        /// Sets or clears only the given bits; the other bits, including Locked unless named, keep
        /// their state.
        /// </summary>
        private void setAllAttributes(Attributes attributes, bool value)
        {
            if (value)
            {
                mAttributes |= attributes;
            }
            else
            {
                mAttributes &= ~attributes;
            }
        }

        /// <summary>
        /// Same all-bits test as hasAllAttributes, applied to the set/unset bits of the yes/no
        /// options.
        /// </summary>
        private bool hasAllAttributesValid(Attributes attributes)
        {
            return (mValidAttributes & attributes) == attributes;
        }

        private void setAllAttributesValid(Attributes attributes, bool value)
        {
            if (value)
            {
                mValidAttributes |= attributes;
            }
            else
            {
                mValidAttributes &= ~attributes;
            }
        }

        #endregion

        #region Serialization Methods

        /// <summary>
        /// Writes only the settings that are set, so unset values stay absent on disk and come back
        /// as null from Load. Enums are written as member names, and numbers and booleans through
        /// XmlConvert, which is culture-independent.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        void IDnaSerializable.Save(IDnaSerializationContext context)
        {
            if (this.HasType)
            {
                context.WriteData("Type", this.Type.Value.ToString());
            }
            if (this.HasNumberingStyle)
            {
                context.WriteData("NumberingStyle", this.NumberingStyle.Value.ToString());
            }
            if (this.HasFormatString)
            {
                context.WriteData("FormatString", this.FormatString);
            }
            if (this.HasBullet)
            {
                // charToString writes '\0' as an empty string, so a set '\0' bullet is still
                // written and not dropped.
                context.WriteData("Bullet", charToString(this.Bullet.Value));
            }
            if (this.HasBulletFontName)
            {
                context.WriteData("BulletFontName", this.BulletFontName);
            }
            if (this.HasSeparator)
            {
                context.WriteData("Separator", charToString(this.Separator.Value));
            }
            if (this.HasFirstNumber)
            {
                context.WriteData("FirstNumber", XmlConvert.ToString(this.FirstNumber.Value));
            }
            if (this.HasRelativeRestartLevel)
            {
                context.WriteData("RelativeRestartLevel", XmlConvert.ToString(this.RelativeRestartLevel.Value));
            }
            if (this.HasNumberPosition)
            {
                context.WriteData("NumberPosition", XmlConvert.ToString(this.NumberPosition.Value));
            }
            if (this.HasTextPosition)
            {
                context.WriteData("TextPosition", XmlConvert.ToString(this.TextPosition.Value));
            }
            if (this.HasDisableNumberingRestart)
            {
                context.WriteData("DisableNumberingRestart", XmlConvert.ToString(this.DisableNumberingRestart.Value));
            }
            if (this.HasDisableBulletResizing)
            {
                context.WriteData("DisableBulletResizing", XmlConvert.ToString(this.DisableBulletResizing.Value));
            }
            if (this.HasConvertPreviousLevelToDecimal)
            {
                context.WriteData("ConvertPreviousLevelToDecimal", XmlConvert.ToString(this.ConvertPreviousLevelToDecimal.Value));
            }
            // The bullet format is always written as a nested item, since the field is never null.
            context.WriteItem("BulletNumberFormat", mBulletNumberFormat);
        }

        /// <summary>
        /// Replaces the whole state from the context: any key that is missing resets its setting to
        /// null or clears its valid bit, so a load never merges with earlier values. Throws if
        /// locked, and raises one PropertyChanged with an empty name at the end instead of one per
        /// property.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        void IDnaSerializable.Load(IDnaDeserializationContext context)
        {
            checkLocked();

            if (context.HasData("Type"))
            {
                // Enum.Parse matches member names case-sensitively and throws ArgumentException
                // for an unknown name; the result is not range-checked the way the Type setter
                // checks it.
                mType = (ListLevelType)Enum.Parse(typeof(ListLevelType), context.ReadString("Type"));
            }
            else
            {
                mType = null;
            }

            if (context.HasData("NumberingStyle"))
            {
                mNumberingStyle = (ListNumberStyle)Enum.Parse(typeof(ListNumberStyle), context.ReadString("NumberingStyle"));
            }
            else
            {
                mNumberingStyle = null;
            }

            if (context.HasData("FormatString"))
            {
                mFormatString = context.ReadString("FormatString");
            }
            else
            {
                mFormatString = null;
            }

            if (context.HasData("Bullet"))
            {
                mBullet = stringToChar(context.ReadString("Bullet"));
            }
            else
            {
                mBullet = null;
            }

            if (context.HasData("BulletFontName"))
            {
                mBulletFontName = context.ReadString("BulletFontName");
            }
            else
            {
                mBulletFontName = null;
            }

            if (context.HasData("Separator"))
            {
                mSeparator = stringToChar(context.ReadString("Separator"));
            }
            else
            {
                mSeparator = null;
            }

            if (context.HasData("FirstNumber"))
            {
                mFirstNumber = XmlConvert.ToInt32(context.ReadString("FirstNumber"));
            }
            else
            {
                mFirstNumber = null;
            }

            if (context.HasData("RelativeRestartLevel"))
            {
                mRelativeRestartLevel = XmlConvert.ToInt32(context.ReadString("RelativeRestartLevel"));
            }
            else
            {
                mRelativeRestartLevel = null;
            }

            if (context.HasData("NumberPosition"))
            {
                mNumberPosition = XmlConvert.ToSingle(context.ReadString("NumberPosition"));
            }
            else
            {
                mNumberPosition = null;
            }

            if (context.HasData("TextPosition"))
            {
                mTextPosition = XmlConvert.ToSingle(context.ReadString("TextPosition"));
            }
            else
            {
                mTextPosition = null;
            }

            // When present, both the value bit and the valid bit are set. When absent, only the
            // valid bit is cleared, so the property reads null and the old value bit stays hidden.
            if (context.HasData("DisableNumberingRestart"))
            {
                this.setAllAttributes(Attributes.DisableNumberingRestart, XmlConvert.ToBoolean(context.ReadString("DisableNumberingRestart")));
                this.setAllAttributesValid(Attributes.DisableNumberingRestart, true);
            }
            else
            {
                this.setAllAttributesValid(Attributes.DisableNumberingRestart, false);
            }

            if (context.HasData("DisableBulletResizing"))
            {
                this.setAllAttributes(Attributes.DisableBulletResizing, XmlConvert.ToBoolean(context.ReadString("DisableBulletResizing")));
                this.setAllAttributesValid(Attributes.DisableBulletResizing, true);
            }
            else
            {
                this.setAllAttributesValid(Attributes.DisableBulletResizing, false);
            }

            if (context.HasData("ConvertPreviousLevelToDecimal"))
            {
                this.setAllAttributes(Attributes.ConvertPreviousLevelToDecimal, XmlConvert.ToBoolean(context.ReadString("ConvertPreviousLevelToDecimal")));
                this.setAllAttributesValid(Attributes.ConvertPreviousLevelToDecimal, true);
            }
            else
            {
                this.setAllAttributesValid(Attributes.ConvertPreviousLevelToDecimal, false);
            }

            // The bullet format is read only if the next item in the context has that name;
            // otherwise the current locked format is kept, so the field stays non-null.
            if (context.NextItem() == "BulletNumberFormat")
            {
                mBulletNumberFormat = new CharacterStyleInfo();
                context.ReadItem(mBulletNumberFormat);
                mBulletNumberFormat.Lock();
            }

            // An empty property name is the INotifyPropertyChanged convention for saying that all
            // properties may have changed.
            OnPropertyChanged(string.Empty);
        }

        #endregion

        #region Serialization Helpers

        /// <summary>
        /// Turns '\0' into an empty string; any other character goes through XmlConvert.ToString.
        /// </summary>
        private static string charToString(char value)
        {
            return (value != '\0') ? XmlConvert.ToString(value) : string.Empty;
        }

        /// <summary>
        /// The reverse of charToString: null or empty gives '\0', and otherwise XmlConvert.ToChar
        /// needs exactly one character and throws for longer text.
        /// </summary>
        private static char stringToChar(string text)
        {
            return !string.IsNullOrEmpty(text) ? XmlConvert.ToChar(text) : '\0';
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every change notification goes through here; events fire synchronously on the calling
        /// thread after the field has been updated.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The handler is copied to a local so a subscriber removed between the null check and
            // the call cannot cause a NullReferenceException.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
