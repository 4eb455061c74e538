/*
 * Holds the formatting for a run of text, where each setting can be left unspecified: nullable
 * fields hold font, size, underline, strikethrough and colours, and two bit masks hold the on/off
 * flags and which of those flags are specified. Every setter first rejects changes once the style
 * is locked. It then checks the value and raises a change event for the property, plus one for its
 * Has flag when that flag flips. CreateCombinedFormatting clones an override style and fills its
 * gaps from a base style through AddAttributes, while GetDifferences builds a sparse style holding
 * only what differs. Save and Load write and read only the specified settings, keyed by property
 * name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.Properties;
using System.Xml;
using System.Threading;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// A data class representing the formatting of a sequence of text characters.
	/// </summary>
	[SmartSerializable(VersionNumber=0)]
	public class CharacterStyleInfo : INotifyPropertyChanged, IDnaSerializable
	{
		#region Internal Enums

		/// <summary>
		/// Bit flags shared by two masks: mAttributes holds each flag's on/off value plus the
		/// Locked bit, and mValidAttributes records which flags are specified at all. For example,
		/// bold on means the Bold bit is set in both masks, bold off means it is set only in
		/// mValidAttributes, and bold unspecified means it is clear in mValidAttributes, whatever
		/// mAttributes holds.
		/// </summary>
		enum Attributes
		{
			None = 0,
			Bold = 1 << 0,
			Italic = 1 << 1,
			Subscript = 1 << 2,
			Superscript = 1 << 3,
			Hidden = 1 << 4,
			AllCaps = 1 << 5,
			Locked = 1 << 6,
		};

		#endregion

		/// <summary>
		/// This is the default fill color for tables.
		/// </summary>
		public static readonly ColorInfo DefaultTableFillColorInfo = new ColorInfo(0, 0, 0, 0);
		
		/// <summary>
		/// Guards the one-time creation of the shared default style in Default.
		/// </summary>
		private static object mDefaultLock = new object();
		private static CharacterStyleInfo mDefault;

		#region Public Static Property

		/// <summary>
		/// Returns the default character style.
		/// </summary>
		public static CharacterStyleInfo Default
		{
			// Double-checked creation: the outer test skips the lock once the instance exists, and
			// the inner test stops two threads that both saw null from each building an instance.
			get
			{
				if (mDefault == null)
				{
					lock (mDefaultLock)
					{
						if (mDefault == null)
						{
							// The shared instance is locked, so any setter called on it throws;
							// callers wanting to change it must Clone first.
							CharacterStyleInfo style = StyleUtility.CreateDefaultCharacterStyle();
                            style.Lock();
                            Thread.MemoryBarrier();
                            mDefault = style;
						}
					}
				}
				return mDefault;
			}
		}

		#endregion
		
		#region Private Fields

		/// <summary>
		/// A null value in this field or any nullable field below means the setting is unspecified,
		/// which is what the matching Has property tests.
		/// </summary>
		private string mFontFamily;
		private float? mFontSize;

		/// <summary>
		/// Only bits that are also set in mValidAttributes carry meaning, because clearing a flag
		/// to null leaves its old value bit in place here; the Locked bit lives here as well.
		/// </summary>
		private Attributes mAttributes;
		/// <summary>
		/// Set bits mark the flags that have a value; the Locked bit is never set here by this
		/// class.
		/// </summary>
		private Attributes mValidAttributes;

		private UnderlineStyle? mUnderlineStyle;
		private StrikethroughStyle? mStrikethroughStyle;

		private ColorInfo? mTextColor;
		private ColorInfo? mBackgroundColor;
		private ColorInfo? mUnderlineColor;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructs a <see cref="CharacterStyleInfo"/> with all attributes set to invalid or <see langword="null"/>.
		/// </summary>
		public CharacterStyleInfo()
		{
		}

		#endregion

		#region Public Read-Only HasXXX Properties

		/// <summary>
		/// Gets whether this style is locked and cannot be modified.
		/// </summary>
		public bool IsLocked
		{
			// Reads the Locked bit from mAttributes, which only Lock sets; Clone drops it, so a
			// copy always starts unlocked.
			get { return hasAllAttributes(Attributes.Locked); }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="FontFamily"/> property is valid.
		/// </summary>
		public bool HasFontFamily
		{
			get { return mFontFamily != null; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="FontSize"/> property is valid.
		/// </summary>
		public bool HasFontSize
		{
			get { return mFontSize != null; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="IsBold"/> property is valid.
		/// </summary>
		public bool HasIsBold
		{
			get { return hasAllAttributesValid(Attributes.Bold); }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="IsItalic"/> property is valid.
		/// </summary>
		public bool HasIsItalic
		{
			get { return hasAllAttributesValid(Attributes.Italic); }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="IsHidden"/> property is valid.
		/// </summary>
		public bool HasIsHidden
		{
			get { return hasAllAttributesValid(Attributes.Hidden); }
		}
		
		/// <summary>
		/// Gets a value indicating whether the <see cref="IsAllCaps"/> property is valid.
		/// </summary>
		public bool HasIsAllCaps
		{
			get { return hasAllAttributesValid(Attributes.AllCaps); }
		}

        /// <summary>
        /// Gets a value indicating whether the <see cref="IsSubscript"/> property is valid.
        /// </summary>
        public bool HasIsSubscript
        {
            get { return hasAllAttributesValid(Attributes.Subscript); }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="IsSuperscript"/> property is valid.
        /// </summary>
        public bool HasIsSuperscript
        {
            get { return hasAllAttributesValid(Attributes.Superscript); }
        }

		/// <summary>
		/// Gets a value indicating whether the <see cref="UnderlineStyle"/> property is valid.
		/// </summary>
		public bool HasUnderlineStyle
		{
			get { return mUnderlineStyle != null; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="StrikethroughStyle"/> property is valid.
		/// </summary>
		public bool HasStrikethroughStyle
		{
			// Goes through the property getter rather than the field, which returns the same
			// field, so the result is the same as testing mStrikethroughStyle directly.
			get { return StrikethroughStyle != null; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="TextColor"/> property is valid.
		/// </summary>
		public bool HasTextColor
		{
			get { return mTextColor != null; }
		}
		
		/// <summary>
		/// Gets a value indicating whether the <see cref="BackgroundColor"/> property is valid.
		/// </summary>
		public bool HasBackgroundColor
		{
			get { return mBackgroundColor != null; }
		}
		
		/// <summary>
		/// Gets a value indicating whether the <see cref="UnderlineColor"/> property is valid.
		/// </summary>
		public bool HasUnderlineColor
		{
			get { return mUnderlineColor != null; }
		}

		#endregion

		#region Public Read-Write Properties

		/// <summary>
		/// Gets or sets the font family.
		/// </summary>
		[IncludeInComparison(section = Sections.Style)]
		public string FontFamily
		{
			get { return mFontFamily; }
			// Unlike the other setters, this one raises events only when the value actually
			// changes; assigning null makes the font family unspecified.
			set
			{
                checkLocked();
				if (value != mFontFamily)
				{
					bool oldHasValue = HasFontFamily;
					mFontFamily = value;
					OnPropertyChanged("FontFamily");
                    // HasFontFamily is announced only when the value moves between null and
                    // non-null, so replacing one font name with another raises a single event.
                    if (oldHasValue != HasFontFamily)
						OnPropertyChanged("HasFontFamily");
				}
			}
		}

		/// <summary>
		/// Gets or sets the font size, between 1 and 1440.
		/// </summary>
		[IncludeInComparison(section = Sections.Style)]
		public float? FontSize
		{
			get { return mFontSize; }
			set
			{
                checkLocked();
				// The range check runs only for a real change, so assigning the current value
				// never throws, and null passes checkRange untouched.
				if (value != mFontSize)
				{
					// The bounds are inclusive: 1 and 1440 are accepted, while 0.5 or 1441 throw
					// ArgumentOutOfRangeException before any field is written.
					checkRange(value, 1f, 1440f);

					bool oldHasValue = HasFontSize;
					mFontSize = value;
					OnPropertyChanged("FontSize");
                    if (oldHasValue != HasFontSize)
						OnPropertyChanged("HasFontSize");
				}
			}
		}

		/// <summary>
		/// Either <see langword="true"/>, indicating that the text has been formatted as bold, <see langword="false"/>, indicating that it hasn't, or <see langword="null"/>, indicating that it's invalid.
		/// </summary>
		[IncludeInComparison(section = Sections.Style)]
		public bool? IsBold
		{
			// Returns null when the Bold bit is unspecified, so a stale value bit left in
			// mAttributes is never exposed.
			get
			{
				return hasAllAttributesValid(Attributes.Bold)
					? hasAllAttributes(Attributes.Bold)
					: (bool?)null;
			}
			set
			{
				checkLocked();
				if (value != IsBold)
				{
					bool oldHasValue = HasIsBold;

					// On null only the valid bit is cleared below and the value bit keeps its old
					// state; the getter hides it through the valid mask.
					if (value != null)
						setAllAttributes(Attributes.Bold, value.Value);
					setAllAttributesValid(Attributes.Bold, value != null);

					OnPropertyChanged("IsBold");
					if (oldHasValue != HasIsBold)
						OnPropertyChanged("HasIsBold");
				}
			}
		}

		/// <summary>
		/// Either <see langword="true"/>, indicating that the text has been formatted as italic, <see langword="false"/>, indicating that it hasn't, or <see langword="null"/>, indicating that it's invalid.
		/// </summary>
		[IncludeInComparison(section = Sections.Style)]
		public bool? IsItalic
		{
			get
			{
				return hasAllAttributesValid(Attributes.Italic)
					? hasAllAttributes(Attributes.Italic)
					: (bool?)null;
			}
			set
			{
				checkLocked();
				if (value != IsItalic)
				{
					bool oldHasValue = HasIsItalic;

					if (value != null)
						setAllAttributes(Attributes.Italic, value.Value);
					setAllAttributesValid(Attributes.Italic, value != null);

					OnPropertyChanged("IsItalic");
					if (oldHasValue != HasIsItalic)
						OnPropertyChanged("HasIsItalic");
				}
			}
		}

		/// <summary>
		/// Either <see langword="true"/>, indicating that the text has been formatted as hidden, <see langword="false"/>, indicating that it hasn't, or <see langword="null"/>, indicating that it's invalid.
		/// </summary>
		[IncludeInComparison(section = Sections.Style)]
		public bool? IsHidden
		{
			get
			{
				return hasAllAttributesValid(Attributes.Hidden)
					? hasAllAttributes(Attributes.Hidden)
					: (bool?)null;
			}
			set
			{
				checkLocked();
				if (value != IsHidden)
				{
					bool oldHasValue = HasIsHidden;

					if (value != null)
						setAllAttributes(Attributes.Hidden, value.Value);
					setAllAttributesValid(Attributes.Hidden, value != null);

					OnPropertyChanged("IsHidden");
					if (oldHasValue != HasIsHidden)
						OnPropertyChanged("HasIsHidden");
				}
			}
		}
		
		/// <summary>
		/// Either <see langword="true"/>, indicating that the text has been formatted as capital letters, <see langword="false"/>, indicating that it hasn't, or <see langword="null"/>, indicating that it's invalid.
		/// </summary>
		[IncludeInComparison(section = Sections.Style)]
		public bool? IsAllCaps
		{
			get
			{
				return hasAllAttributesValid(Attributes.AllCaps)
					? hasAllAttributes(Attributes.AllCaps)
					: (bool?)null;
			}
			set
			{
				checkLocked();
				if (value != IsAllCaps)
				{
					bool oldHasValue = HasIsAllCaps;

					if (value != null)
						setAllAttributes(Attributes.AllCaps, value.Value);
					setAllAttributesValid(Attributes.AllCaps, value != null);

					OnPropertyChanged("IsAllCaps");
					if (oldHasValue != HasIsAllCaps)
						OnPropertyChanged("HasIsAllCaps");
				}
			}
		}

        /// <summary>
        /// Either <see langword="true"/>, indicating that the text has been formatted as subscript, <see langword="false"/>, indicating that it hasn't, or <see langword="null"/>, indicating that it's invalid.
        /// </summary>
        /// <remarks>
        /// It's not possible for text to be formatted as subscript and superscript simultaneously.  However, it's still
        /// possible to have more than one character style applied to any given text (the
        /// <see cref="Paragraph.ApplyCharacterStyle"/> method works this way).  When such styles are applied, the character
        /// styles are combined.
        /// </remarks>
        [IncludeInComparison(section = Sections.Style)]
        public bool? IsSubscript
        {
            get
            {
                return hasAllAttributesValid(Attributes.Subscript)
                    ? hasAllAttributes(Attributes.Subscript)
                    : (bool?)null;
			}
			set
			{
                checkLocked();
                if (value != IsSubscript)
                {
                    bool oldHasValue = HasIsSubscript;
					if (value != null)
						setAllAttributes(Attributes.Subscript, value.Value);
					setAllAttributesValid(Attributes.Subscript, value != null);
                    // Turning subscript on forces superscript off so both can't be on together;
                    // turning subscript off or clearing it leaves superscript alone.
                    if (value != null && value.Value)
                    {
                        // An unspecified superscript is made explicitly false rather than left
                        // empty. AddAttributes only fills flags that are unspecified, so a base
                        // style that has superscript on can no longer merge it back in.
                        if (!HasIsSuperscript)
                        {
                            setAllAttributes(Attributes.Superscript, false);
                            setAllAttributesValid(Attributes.Superscript, true);
                            OnPropertyChanged("IsSuperscript");
                            OnPropertyChanged("HasIsSuperscript");
                        }
                        else if (IsSuperscript.Value)
                        {
                            setAllAttributes(Attributes.Superscript, false);
                            OnPropertyChanged("IsSuperscript");
                        }
                    }

                    OnPropertyChanged("IsSubscript");
                    if (oldHasValue != HasIsSubscript)
                        OnPropertyChanged("HasIsSubscript");
                }
			}
		}

        /// <summary>
        /// Either <see langword="true"/>, indicating that the text has been formatted as superscript, <see langword="false"/>, indicating that it hasn't, or <see langword="null"/>, indicating that it's invalid.
        /// </summary>
        /// <remarks>
        /// It's not possible for text to be formatted as superscript and subscript simultaneously.  However, it's still
        /// possible to have more than one character style applied to any given text (the
        /// <see cref="Paragraph.ApplyCharacterStyle"/> method works this way).  When such styles are applied, the character
        /// styles are combined.
        /// </remarks>
        [IncludeInComparison(section = Sections.Style)]
		public bool? IsSuperscript
		{
			get
			{
				return hasAllAttributesValid(Attributes.Superscript)
					? hasAllAttributes(Attributes.Superscript)
					: (bool?)null;
			}
			set
			{
                checkLocked();
				if (value != IsSuperscript)
				{
					bool oldHasValue = HasIsSuperscript;

					if (value != null)
						setAllAttributes(Attributes.Superscript, value.Value);
					setAllAttributesValid(Attributes.Superscript, value != null);

                    if (value != null && value.Value)
                    {
                        // Mirrors the subscript setter: turning superscript on either makes
                        // subscript explicitly false or switches an existing true subscript off,
                        // raising IsSubscript and, when it was unspecified, HasIsSubscript.
                        if (!HasIsSubscript)
                        {
                            setAllAttributes(Attributes.Subscript, false);
                            setAllAttributesValid(Attributes.Subscript, true);
                            OnPropertyChanged("IsSubscript");
                            OnPropertyChanged("HasIsSubscript");
                        }
                        else if (IsSubscript.Value)
                        {
                            setAllAttributes(Attributes.Subscript, false);
                            OnPropertyChanged("IsSubscript");
                        }
                    }

                    OnPropertyChanged("IsSuperscript");
					if (oldHasValue != HasIsSuperscript)
						OnPropertyChanged("HasIsSuperscript");
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the underline style, or <see langword="null"/> if it's invalid.
		/// </summary>
		[IncludeInComparison(section = Sections.Style)]
		public UnderlineStyle? UnderlineStyle
		{
			get { return mUnderlineStyle; }
			set
			{
                checkLocked();
				// The enum check runs before the equality test, so even a repeated out-of-range
				// value throws; null skips it and makes the setting unspecified.
				if (value != null && (value < Ralbevio.LannoRex.Dna.UnderlineStyle.None || value > Ralbevio.LannoRex.Dna.UnderlineStyle.ThickLongDashed))
					throw new InvalidEnumArgumentException("value", (int)value.Value, typeof(UnderlineStyle));

				if (value != mUnderlineStyle)
				{
					bool oldHasValue = HasUnderlineStyle;
					mUnderlineStyle = value;
					OnPropertyChanged("UnderlineStyle");
					if (oldHasValue != HasUnderlineStyle)
						OnPropertyChanged("HasUnderlineStyle");
				}
			}
		}

		/// <summary>
		/// Gets or sets the strikethrough style, or <see langword="null"/> if it's invalid.
		/// </summary>
		[IncludeInComparison(section = Sections.Style)]
		public StrikethroughStyle? StrikethroughStyle
		{
			get { return mStrikethroughStyle; }
			set
			{
                checkLocked();
                // Accepts only values ordered from None to Double, inclusive; anything outside
                // throws InvalidEnumArgumentException carrying the integer value.
                if (value != null && (value < Ralbevio.LannoRex.Dna.StrikethroughStyle.None || value > Ralbevio.LannoRex.Dna.StrikethroughStyle.Double))
                    throw new InvalidEnumArgumentException("value", (int)value.Value, typeof(StrikethroughStyle));

                if (value != mStrikethroughStyle)
				{
					bool oldHasValue = HasStrikethroughStyle;
					mStrikethroughStyle = value;
					OnPropertyChanged("StrikethroughStyle");
					if (oldHasValue != HasStrikethroughStyle)
						OnPropertyChanged("HasStrikethroughStyle");
				}
			}
		}

		/// <summary>
		/// Gets or sets the text color, or <see langword="null"/> if it's invalid.
        /// This is the color in which text is drawn.
		/// </summary>
		[IncludeInComparison(section = Sections.Style)]
		public ColorInfo? TextColor
		{
			get { return mTextColor; }
			set
			{
                checkLocked();
				if (value != mTextColor)
				{
					bool oldHasValue = HasTextColor;
					mTextColor = value;
					OnPropertyChanged("TextColor");
					if (oldHasValue != HasTextColor)
						OnPropertyChanged("HasTextColor");
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the background color.
		/// </summary>
		[IncludeInComparison(section = Sections.Style)]
		public ColorInfo? BackgroundColor
		{
			get { return mBackgroundColor; }
			set
			{
                checkLocked();
				if (value != mBackgroundColor)
				{
					bool oldHasValue = HasBackgroundColor;
					mBackgroundColor = value;
					OnPropertyChanged("BackgroundColor");
					if (oldHasValue != HasBackgroundColor)
						OnPropertyChanged("HasBackgroundColor");
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the underline color.
		/// </summary>
		[IncludeInComparison(section = Sections.Style)]
		public ColorInfo? UnderlineColor
		{
			get { return mUnderlineColor; }
			set
			{
                checkLocked();
				if (value != mUnderlineColor)
				{
					bool oldHasValue = HasUnderlineColor;
					mUnderlineColor = value;
					OnPropertyChanged("UnderlineColor");
					if (oldHasValue != HasUnderlineColor)
						OnPropertyChanged("HasUnderlineColor");
				}
			}
		}

		#endregion

		/// <summary>
		/// True only when every flag and every nullable setting is specified, which means the style
		/// needs nothing filled in from another style.
		/// </summary>
		internal bool HasAllAttributes
		{
			get
			{
				if (hasAllAttributesValid(Attributes.Bold | Attributes.Italic | Attributes.Subscript | Attributes.Superscript | Attributes.Hidden | Attributes.AllCaps)
					&& mBackgroundColor != null
					&& mStrikethroughStyle != null
					&& mFontFamily != null
					&& mFontSize != null
					&& mTextColor != null
					&& mUnderlineColor != null
					&& mUnderlineStyle != null)
				{
					return true;
				}
				return false;
			}
		}

		#region Public Methods

		/// <summary>
		/// Creates a copy of this <see cref="CharacterStyleInfo"/>.  The copy is unlocked.
		/// </summary>
		/// <returns>A new character style equal to this one.</returns>
		public CharacterStyleInfo Clone()
		{
			// Object-initializer syntax can reach the private fields of the new instance; event
			// subscribers are not copied, and the Locked bit is stripped so the copy can be
			// edited.
			return new CharacterStyleInfo
			{
				// copy everything except the locked attribute
				mAttributes = mAttributes & ~Attributes.Locked,
				mBackgroundColor = mBackgroundColor,
				mUnderlineColor = mUnderlineColor,
				mStrikethroughStyle = mStrikethroughStyle,
				mFontFamily = mFontFamily,
				mFontSize = mFontSize,
				mTextColor = mTextColor,
				mUnderlineStyle = mUnderlineStyle,
				mValidAttributes = mValidAttributes,
			};
		}

		/// <summary>
		/// Returns a value indicating whether this style and <paramref name="other"/> apply the same formatting.
		/// </summary>
		/// <param name="other">The style to compare to this one, or <see langword="null"/>.</param>
		/// <returns>
		/// <list type="bullet">
		/// <item><description>
		/// <see langword="false"/> if any property in this style is different from the same property in <paramref name="other"/>;
		/// </description></item>
		/// <item><description>
		/// <see langword="true"/> if all properties in this style are the same as the same properties in <paramref name="other"/>; or
		/// </description></item>
		/// <item><description>
		/// <see langword="false"/> if <paramref name="other"/> is <see langword="null"/>.
		/// </description></item>
		/// </list>
		/// </returns>
		public bool Matches(CharacterStyleInfo other)
		{
			if (other == null)
				return false;

			// Locked is masked out of both masks, so a locked style and an unlocked copy of it
			// still match.
			if ((mAttributes & mValidAttributes & ~Attributes.Locked) != (other.mAttributes & other.mValidAttributes & ~Attributes.Locked))
				return false;

			if ((mValidAttributes & ~Attributes.Locked) != (other.mValidAttributes & ~Attributes.Locked))
				return false;

			// Nullable Equals treats two unspecified values as equal and an unspecified value as
			// different from any specified one.
			if (!mBackgroundColor.Equals(other.mBackgroundColor))
				return false;

			if (!mUnderlineColor.Equals(other.mUnderlineColor))
				return false;

			if (mStrikethroughStyle != other.mStrikethroughStyle)
				return false;

			if (!mFontSize.Equals(other.mFontSize))
				return false;

			// The lifted != on ColorInfo? behaves the same way: two nulls compare equal, and null
			// against a value compares different.
			if (mTextColor != other.mTextColor)
				return false;

			if (!mUnderlineStyle.Equals(other.mUnderlineStyle))
				return false;

			// String != compares the characters ordinally and case-sensitively, so "Arial" and
			// "arial" do not match.
			if (mFontFamily != other.mFontFamily)
				return false;

			return true;
		}

		#endregion
		
		#region Internal Methods

		/// <summary>
		/// Settings in overrideFormatting win, and baseFormatting only supplies those the override
		/// leaves unspecified. The result is a new unlocked style, so neither input is changed. A
		/// null baseFormatting is reported by AddAttributes as a null "fromStyle".
		/// </summary>
		public static CharacterStyleInfo CreateCombinedFormatting(CharacterStyleInfo baseFormatting, CharacterStyleInfo overrideFormatting)
		{
            if (overrideFormatting == null)
                throw new ArgumentNullException("overrideFormatting");

			// Cloning first keeps the caller's override intact and makes the result writable even
			// when the override is locked.
			CharacterStyleInfo result = overrideFormatting.Clone();
			result.AddAttributes(baseFormatting);
			return result;
		}

		// fill in any attributes that this style doesn't specify with the values from the parameter
		internal void AddAttributes(CharacterStyleInfo fromStyle)
		{
            if (fromStyle == null)
                throw new ArgumentNullException("fromStyle");

            checkLocked();

			// Each ?? keeps this style's value whenever it is specified. Fields are written
			// directly rather than through the setters, so no PropertyChanged events are raised
			// and the setters' range checks are not applied.
			mBackgroundColor = mBackgroundColor ?? fromStyle.mBackgroundColor;
			mUnderlineColor = mUnderlineColor ?? fromStyle.mUnderlineColor;
			mStrikethroughStyle = mStrikethroughStyle ?? fromStyle.mStrikethroughStyle;
			mFontFamily = mFontFamily ?? fromStyle.mFontFamily;
			mFontSize = mFontSize ?? fromStyle.mFontSize;
			mTextColor = mTextColor ?? fromStyle.mTextColor;
			mUnderlineStyle = mUnderlineStyle ?? fromStyle.mUnderlineStyle;

			// toSet holds the flags the source specifies and this style does not. Example: this
			// has Bold valid and on, and the source has Bold and Italic valid with only Italic on.
			// Then toSet is Italic, mAttributes becomes Bold|Italic and mValidAttributes becomes
			// Bold|Italic, so this style's Bold is kept.
			Attributes toSet = fromStyle.mValidAttributes & ~mValidAttributes & ~Attributes.Locked;
			// Clearing the toSet bits before OR-ing in the source bits matters, because a flag
			// cleared to null can still hold a stale value bit that would otherwise survive.
			mAttributes = (mAttributes & ~toSet) | (fromStyle.mAttributes & toSet);
			mValidAttributes |= toSet;
		}
		
		/// <summary>
		/// Returns the set of properties that have values in this style that don't exist in <paramref name="otherStyle"/>, or
		/// which have different values than in <paramref name="otherStyle"/>.
		/// </summary>
		/// <param name="otherStyle">The style to compare against.</param>
		public CharacterStyleInfo GetDifferences(CharacterStyleInfo otherStyle)
		{
            if (otherStyle == null)
                throw new ArgumentNullException("otherStyle");

			CharacterStyleInfo result = new CharacterStyleInfo();

			if (this.mBackgroundColor != null)
			{
				if (otherStyle.mBackgroundColor == null || this.mBackgroundColor.Value != otherStyle.mBackgroundColor.Value)
				{
					result.mBackgroundColor = this.mBackgroundColor;
				}
			}

			if (this.mStrikethroughStyle != null)
			{
				if (otherStyle.mStrikethroughStyle == null || this.mStrikethroughStyle.Value != otherStyle.mStrikethroughStyle.Value)
				{
					result.mStrikethroughStyle = this.mStrikethroughStyle;
				}
			}
			
			if (this.mUnderlineColor != null)
			{
				if (otherStyle.mUnderlineColor == null || this.mUnderlineColor.Value != otherStyle.mUnderlineColor.Value)
				{
					result.mUnderlineColor = this.mUnderlineColor;
				}
			}
			
			if (this.mFontFamily != null)
			{
				if (otherStyle.mFontFamily == null || this.mFontFamily != otherStyle.mFontFamily)
				{
					result.mFontFamily = this.mFontFamily;
				}
			}

			if (this.mFontSize != null)
			{
				if (otherStyle.mFontSize == null || this.mFontSize.Value != otherStyle.mFontSize.Value)
				{
					result.mFontSize = this.mFontSize;
				}
			}
			
			if (this.mTextColor != null)
			{
				if (otherStyle.mTextColor == null || this.mTextColor.Value != otherStyle.mTextColor.Value)
				{
					result.mTextColor = this.mTextColor;
				}
			}

			if (this.mUnderlineStyle != null)
			{
				if (otherStyle.mUnderlineStyle == null || this.mUnderlineStyle.Value != otherStyle.mUnderlineStyle.Value)
				{
					result.mUnderlineStyle = this.mUnderlineStyle;
				}
			}

			// A flag is kept when it is specified here and is either unspecified in the other
			// style or specified there with a different value. Example: here Bold and Italic are
			// valid with Bold on, and in the other style only Bold is valid and it is off. Then
			// differences is Bold, resultingMask is (Bold) | (Italic) = Bold|Italic, and the
			// result has Bold on and Italic off.
			Attributes affectedAttributesMask = (mValidAttributes & ~Attributes.Locked);
			Attributes otherValidAttributesMask = (otherStyle.mValidAttributes & ~Attributes.Locked);
			Attributes differences = mAttributes ^ otherStyle.mAttributes;
			Attributes resultingMask = (differences & affectedAttributesMask & otherValidAttributesMask) | (affectedAttributesMask & ~otherValidAttributesMask);
			result.mValidAttributes = resultingMask;
			// Masking with resultingMask keeps value bits only for the flags the result marks
			// valid, so it never carries stale bits or the Locked bit.
			result.mAttributes = mAttributes & resultingMask;

			return result;
		}
		
		/// <summary>
		/// Locking is one-way here; after it every setter, AddAttributes and Load throw, and Clone
		/// is the way to get an editable copy. Repeated calls raise no further events.
		/// </summary>
		internal void Lock()
		{
			if (!IsLocked)
			{
				setAllAttributes(Attributes.Locked, true);
				OnPropertyChanged("IsLocked");
			}
		}

		#endregion

		#region Private Methods

        /// <summary>
        /// Called first by every mutator, so a locked style is rejected before any field changes or
        /// any event is raised.
        /// </summary>
        private void checkLocked()
        {
            if (hasAllAttributes(Attributes.Locked))
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotModifyLockedStyle);
        }
        
        /// <summary>
        /// Null counts as in range, and both bounds are inclusive through CompareTo. The message
        /// shows min and max formatted for the current culture.
        /// </summary>
        private static void checkRange<T>(T? value, T min, T max) where T : struct, IComparable<T>
		{
			if (value != null
				&& (value.Value.CompareTo(min) < 0 || value.Value.CompareTo(max) > 0))
			{
                throw new ArgumentOutOfRangeException("value", value,
                    string.Format(CultureInfo.CurrentCulture, Resources.ArgumentOutOfRangeException_MinMax, min, max));
			}
		}

		/// <summary>
		/// True only when every bit in the mask is set in mAttributes; with a mask of None it
		/// returns true.
		/// </summary>
		private bool hasAllAttributes(Attributes attributes)
		{
			return (mAttributes & attributes) == attributes;
		}

		/// <summary>
		/// Sets or clears all the given bits in mAttributes together and leaves every other bit,
		/// including Locked, alone.
		/// </summary>
		private void setAllAttributes(Attributes attributes, bool value)
		{
			if (value)
				mAttributes = mAttributes | attributes;
			else
				mAttributes = mAttributes & ~attributes;
		}

		/// <summary>
		/// Same test against mValidAttributes, so passing several flags, as HasAllAttributes does,
		/// asks whether all of them are specified.
		/// </summary>
		private bool hasAllAttributesValid(Attributes attributes)
		{
			return (mValidAttributes & attributes) == attributes;
		}

		private void setAllAttributesValid(Attributes attributes, bool value)
		{
			if (value)
				mValidAttributes = mValidAttributes | attributes;
			else
				mValidAttributes = mValidAttributes & ~attributes;
		}

		#endregion

		#region IDnaSerializable Members

		/// <summary>
		/// Writes one entry per specified setting and leaves the rest out, which Load reads back as
		/// unspecified; the lock state is not saved.
		/// </summary>
		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			if (HasFontFamily)
				context.WriteData("FontFamily", FontFamily);
			// XmlConvert writes numbers and booleans in a culture-invariant form, so the saved
			// text reads back the same under any current culture.
			if (HasFontSize)
				context.WriteData("FontSize", XmlConvert.ToString(FontSize.Value));
			if (HasIsBold)
				context.WriteData("IsBold", XmlConvert.ToString(IsBold.Value));
			if (HasIsItalic)
				context.WriteData("IsItalic", XmlConvert.ToString(IsItalic.Value));
			if (HasIsHidden)
				context.WriteData("IsHidden", XmlConvert.ToString(IsHidden.Value));
			if (HasIsAllCaps)
				context.WriteData("IsAllCaps", XmlConvert.ToString(IsAllCaps.Value));
            if (HasIsSubscript)
                context.WriteData("IsSubscript", XmlConvert.ToString(IsSubscript.Value));
            if (HasIsSuperscript)
                context.WriteData("IsSuperscript", XmlConvert.ToString(IsSuperscript.Value));
			// Enum values are stored by name, which Load parses back case-insensitively.
			if (HasUnderlineStyle)
				context.WriteData("UnderlineStyle", UnderlineStyle.Value.ToString());
			if (HasStrikethroughStyle)
				context.WriteData("StrikethroughStyle", StrikethroughStyle.Value.ToString());
			if (HasTextColor)
				context.WriteData("TextColor", TextColor.Value.ToXmlContentString());
			if (HasBackgroundColor)
				context.WriteData("BackgroundColor", BackgroundColor.Value.ToXmlContentString());
			if (HasUnderlineColor)
				context.WriteData("UnderlineColor", UnderlineColor.Value.ToXmlContentString());
		}

		/// <summary>
		/// Every setting is overwritten, so an entry missing from the saved data makes that setting
		/// unspecified rather than keeping its earlier value. Fields are written directly, so no
		/// per-property events are raised during the load.
		/// </summary>
		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
            checkLocked();

            if (context.HasData("FontFamily"))
				mFontFamily = context.ReadString("FontFamily");
			else
				mFontFamily = null;
			if (context.HasData("FontSize"))
				mFontSize = XmlConvert.ToSingle(context.ReadString("FontSize"));
			else
				mFontSize = null;
			// When IsBold is absent only the valid bit is cleared and the old value bit stays, as
			// with assigning null through the setter.
			if (context.HasData("IsBold"))
			{
				setAllAttributes(Attributes.Bold, XmlConvert.ToBoolean(context.ReadString("IsBold")));
				setAllAttributesValid(Attributes.Bold, true);
			}
			else
			{
				setAllAttributesValid(Attributes.Bold, false);
			}
			if (context.HasData("IsItalic"))
			{
				setAllAttributes(Attributes.Italic, XmlConvert.ToBoolean(context.ReadString("IsItalic")));
				setAllAttributesValid(Attributes.Italic, true);
			}
			else
			{
				setAllAttributesValid(Attributes.Italic, false);
			}
			if (context.HasData("IsHidden"))
			{
				setAllAttributes(Attributes.Hidden, XmlConvert.ToBoolean(context.ReadString("IsHidden")));
				setAllAttributesValid(Attributes.Hidden, true);
			}
			else
			{
				setAllAttributesValid(Attributes.Hidden, false);
			}
			if (context.HasData("IsAllCaps"))
			{
				setAllAttributes(Attributes.AllCaps, XmlConvert.ToBoolean(context.ReadString("IsAllCaps")));
				setAllAttributesValid(Attributes.AllCaps, true);
			}
			else
			{
				setAllAttributesValid(Attributes.AllCaps, false);
			}
            if (context.HasData("IsSubscript"))
            {
                setAllAttributes(Attributes.Subscript, XmlConvert.ToBoolean(context.ReadString("IsSubscript")));
                setAllAttributesValid(Attributes.Subscript, true);
            }
            else
            {
                setAllAttributesValid(Attributes.Subscript, false);
            }
            if (context.HasData("IsSuperscript"))
            {
                setAllAttributes(Attributes.Superscript, XmlConvert.ToBoolean(context.ReadString("IsSuperscript")));
                setAllAttributesValid(Attributes.Superscript, true);
            }
            else
            {
                setAllAttributesValid(Attributes.Superscript, false);
            }
			// Enum.Parse throws when the text names no member; the setter's range check is not
			// applied to parsed values.
			if (context.HasData("UnderlineStyle"))
				mUnderlineStyle = (UnderlineStyle)Enum.Parse(typeof(UnderlineStyle),
					context.ReadString("UnderlineStyle"), true);
			else
				mUnderlineStyle = null;
			if (context.HasData("StrikethroughStyle"))
				mStrikethroughStyle = (StrikethroughStyle)Enum.Parse(typeof(StrikethroughStyle),
					context.ReadString("StrikethroughStyle"), true);
			else
				mStrikethroughStyle = null;
			// Colours round-trip through the same ColorInfo string form that Save produces with
			// ToXmlContentString.
			if (context.HasData("TextColor"))
				mTextColor = ColorInfo.FromXmlContentString(context.ReadString("TextColor"));
			else
				mTextColor = null;
			if (context.HasData("BackgroundColor"))
				mBackgroundColor = ColorInfo.FromXmlContentString(context.ReadString("BackgroundColor"));
			else
				mBackgroundColor = null;
			if (context.HasData("UnderlineColor"))
				mUnderlineColor = ColorInfo.FromXmlContentString(context.ReadString("UnderlineColor"));
			else
				mUnderlineColor = null;
            // A single event with an empty property name signals, under the INotifyPropertyChanged
            // convention, that every property may have changed.
            OnPropertyChanged(string.Empty);
		}

		#endregion

		#region Event Handlers

        /// <summary>
        /// Every change notification in the class goes through here, and handlers run synchronously
        /// on the thread that made the change.
        /// </summary>
        private void OnPropertyChanged(string propertyName) { OnPropertyChanged(new PropertyChangedEventArgs(propertyName)); }

        /// <summary>
        /// The null test skips raising the event when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

		#endregion

        /// <summary>
        /// Occurs when a property is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
	}
}
