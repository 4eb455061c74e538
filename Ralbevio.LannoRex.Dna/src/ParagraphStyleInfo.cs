/*
 * Stores paragraph formatting in which every setting is optional: numeric and enum settings are
 * nullable fields, while the two boolean settings and the tab-stop presence are bits in
 * mAttributes paired with a mask in mValidAttributes that says which bits carry a value. Each
 * setter first refuses changes once the style is locked, then checks the range, stores the value
 * and raises PropertyChanged for the value and, when it flips between set and unset, for its Has
 * property. Clone, AddAttributes and GetDifferences copy, fill in and subtract styles field by
 * field. Save writes only the settings that are present, and Load replaces every setting and then
 * raises one change notice for all properties.
 */
namespace Ralbevio.LannoRex.Dna
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    using Ralbevio.LannoRex.Dna.Serialization;
    using Ralbevio.LannoRex.Dna.Properties;

    /// <summary>
    /// Represents the formatting properties for a paragraph.
    /// </summary>
    public class ParagraphStyleInfo : INotifyPropertyChanged, IDnaSerializable
    {
        /// <summary>
        /// Flags indicating which properties are used.
        /// </summary>
        [Flags]
        private enum Attributes
        {
            /// <summary>
            /// Locked is kept only in mAttributes; for the other three flags the bit in mAttributes
            /// is the value and the same bit in mValidAttributes says whether a value is present.
            /// </summary>
            None = 0x00,
            SuppressHyphenation = 0x01,
            SuppressLineNumbers = 0x02,
            TabStops = 0x04,
            Locked = 0x08
        }

        /// <summary>
        /// A shared instance of the default paragraph styles.
        /// </summary>
        private static ParagraphStyleInfo mDefault;

        /// <summary>
        /// The object used to lock shared variables.
        /// </summary>
        private static object mDefaultLock = new object();

        /// <summary>
        /// Provides the default paragraph format.
        /// </summary>
        public static ParagraphStyleInfo Default
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the instance exists,
                // and the inner test stops a second thread that waited on the lock from building
                // another instance.
                if (mDefault == null)
                {
                    lock (mDefaultLock)
                    {
                        if (mDefault == null)
                        {
                            var style = StyleUtility.CreateDefaultParagraphStyle();
                            // The shared default is locked so that any caller trying to change it
                            // gets an InvalidOperationException from checkLocked instead of
                            // altering every user of Default.
                            style.Lock();
                            System.Threading.Thread.MemoryBarrier();
                            mDefault = style;
                        }
                    }
                }

                return mDefault;
            }
        }

        /// <summary>
        /// Specifies the alignment for the paragraph.
        /// </summary>
        private ParagraphAlignment? mAlignment;

        /// <summary>
        /// Specifies the line spacing and its mode for the paragraph.
        /// </summary>
        private LineSpacing? mLineSpacing;

        /// <summary>
        /// Specifies the left indent for the paragraph; null means unset, and the setter keeps
        /// values within 0 to 32000.
        /// </summary>
        private float? mLeftIndent;

        /// <summary>
        /// Specifies the right indent for the paragraph.
        /// </summary>
        private float? mRightIndent;

        /// <summary>
        /// Specifies the first-line indent for the paragraph.
        /// </summary>
        private float? mFirstLineIndent;

        /// <summary>
        /// Specifies the amount of spacing at the top of the paragraph.
        /// </summary>
        private float? mTopSpacing;

        /// <summary>
        /// Specifies the amount of spacing at the bottom of the paragraph.
        /// </summary>
        private float? mBottomSpacing;

        /// <summary>
        /// Specifies the outline level for inclusion in a table of contents.
        /// </summary>
        private int? mTocOutlineLevel;

        /// <summary>
        /// The tab stops for this paragraph.
        /// </summary>
        private ParagraphTabStopCollection mTabStops;

        /// <summary>
        /// The values of the flag attributes.
        /// </summary>
        private Attributes mAttributes;

        /// <summary>
        /// Marks which flag bits in mAttributes hold a real value; a bit in mAttributes counts only
        /// where the same bit is set here, so an unset boolean setting is stored as a cleared bit
        /// in this mask.
        /// </summary>
        private Attributes mValidAttributes;

        /// <summary>
        /// Initializes a new instance of the ParagraphStyleInfo class.
        /// </summary>
        public ParagraphStyleInfo()
        {
            // The collection always exists and is never replaced, so the handler attached here
            // stays wired for the life of the style.
            mTabStops = new ParagraphTabStopCollection();
            // Adding items to the collection calls the handler, which marks tab stops as set.
            mTabStops.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(mTabStops_CollectionChanged);
        }

        /// <summary>
        /// True after Lock has run; this comes from the Locked bit in mAttributes.
        /// </summary>
        public bool IsLocked
        {
            get { return this.hasAllAttributes(Attributes.Locked); }
        }

        /// <summary>
        /// The Has properties report whether a value is present: HasValue for the nullable fields,
        /// the valid mask for the flag settings and tab stops.
        /// </summary>
        public bool HasAlignment
        {
            get { return mAlignment.HasValue; }
        }

        public bool HasLineSpacing
        {
            get { return mLineSpacing.HasValue; }
        }

        public bool HasLeftIndent
        {
            get { return mLeftIndent.HasValue; }
        }

        public bool HasRightIndent
        {
            get { return mRightIndent.HasValue; }
        }

        public bool HasFirstLineIndent
        {
            get { return mFirstLineIndent.HasValue; }
        }

        public bool HasTopSpacing
        {
            get { return mTopSpacing.HasValue; }
        }

        public bool HasBottomSpacing
        {
            get { return mBottomSpacing.HasValue; }
        }

        public bool HasTocOutlineLevel
        {
            get { return mTocOutlineLevel.HasValue; }
        }

        /// <summary>
        /// This depends on the valid bit rather than on Count, so it stays true after every tab
        /// stop is removed until ResetTabStops or Load clears it.
        /// </summary>
        public bool HasTabStops
        {
            get { return this.hasAllAttributesValid(Attributes.TabStops); }
        }

        public bool HasSuppressHyphenation
        {
            get { return this.hasAllAttributesValid(Attributes.SuppressHyphenation); }
        }

        public bool HasSuppressLineNumbers
        {
            get { return this.hasAllAttributesValid(Attributes.SuppressLineNumbers); }
        }

        public ParagraphAlignment? Alignment
        {
            get { return mAlignment; }
            set
            {
                // The lock check runs before the equality test, so on a locked style even
                // assigning the current value throws.
                this.checkLocked();

                // Assigning the value already held raises no events.
                if (value != mAlignment)
                {
                    // The old presence is captured before the assignment so HasAlignment is raised
                    // only on a change between null and a value; for example, replacing one
                    // alignment with another raises only "Alignment", while setting null after a
                    // value raises both.
                    var hadAlignment = this.HasAlignment;
                    mAlignment = value;
                    this.OnPropertyChanged("Alignment");

                    if (hadAlignment != this.HasAlignment)
                    {
                        this.OnPropertyChanged("HasAlignment");
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the indents, line spacing has no range check.
        /// </summary>
        public LineSpacing? LineSpacing
        {
            get { return mLineSpacing; }
            set
            {
                this.checkLocked();

                if (value != mLineSpacing)
                {
                    var hadLineSpacing = this.HasLineSpacing;
                    mLineSpacing = value;
                    this.OnPropertyChanged("LineSpacing");

                    if (hadLineSpacing != this.HasLineSpacing)
                    {
                        this.OnPropertyChanged("HasLineSpacing");
                    }
                }
            }
        }

        public float? LeftIndent
        {
            get { return mLeftIndent; }
            set
            {
                this.checkLocked();

                if (value != mLeftIndent)
                {
                    // The range check runs after the equality test and before the field is
                    // written, so a rejected value such as -1 or 32000.5 leaves the style
                    // unchanged; null always passes.
                    checkRange(value, 0f, 32000f);
                    var hadLeftIndent = this.HasLeftIndent;
                    mLeftIndent = value;
                    this.OnPropertyChanged("LeftIndent");

                    if (hadLeftIndent != this.HasLeftIndent)
                    {
                        this.OnPropertyChanged("HasLeftIndent");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the right indent for the paragraph.
        /// </summary>
        public float? RightIndent
        {
            // Returns null when no right indent is set.
            get { return mRightIndent; }
            set
            {
                this.checkLocked();

                if (value != mRightIndent)
                {
                    // Same 0 to 32000 range as the left indent, checked before the field changes.
                    checkRange(value, 0f, 32000f);
                    var hadRightIndent = this.HasRightIndent;
                    mRightIndent = value;
                    this.OnPropertyChanged("RightIndent");

                    if (hadRightIndent != this.HasRightIndent)
                    {
                        this.OnPropertyChanged("HasRightIndent");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the first-line indent for the paragraph.
        /// </summary>
        public float? FirstLineIndent
        {
            get { return mFirstLineIndent; }
            set
            {
                this.checkLocked();

                if (value != mFirstLineIndent)
                {
                    // The first-line indent is the only indent allowed to be negative, from -32000
                    // up to 32000.
                    checkRange(value, -32000f, 32000f);
                    var hadFirstLineIndent = this.HasFirstLineIndent;
                    mFirstLineIndent = value;
                    this.OnPropertyChanged("FirstLineIndent");

                    if (hadFirstLineIndent != this.HasFirstLineIndent)
                    {
                        this.OnPropertyChanged("HasFirstLineIndent");
                    }
                }
            }
        }

        /// <summary>
        /// Top and bottom spacing have no range check, so any float, including a negative one, is
        /// stored.
        /// </summary>
        public float? TopSpacing
        {
            get { return mTopSpacing; }
            set
            {
                this.checkLocked();

                if (value != mTopSpacing)
                {
                    var hadTopSpacing = this.HasTopSpacing;
                    mTopSpacing = value;
                    this.OnPropertyChanged("TopSpacing");

                    if (hadTopSpacing != this.HasTopSpacing)
                    {
                        this.OnPropertyChanged("HasTopSpacing");
                    }
                }
            }
        }

        /// <summary>
        /// Null clears the bottom spacing and raises HasBottomSpacing along with BottomSpacing.
        /// </summary>
        public float? BottomSpacing
        {
            get { return mBottomSpacing; }
            set
            {
                this.checkLocked();

                if (value != mBottomSpacing)
                {
                    var hadBottomSpacing = this.HasBottomSpacing;
                    mBottomSpacing = value;
                    this.OnPropertyChanged("BottomSpacing");

                    if (hadBottomSpacing != this.HasBottomSpacing)
                    {
                        this.OnPropertyChanged("HasBottomSpacing");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the outline level for inclusion in a table of contents.
        /// </summary>
        public int? TocOutlineLevel
        {
            get { return mTocOutlineLevel; }
            set
            {
                this.checkLocked();

                if (value != mTocOutlineLevel)
                {
                    // Accepted levels run from 0 to 10 inclusive; for example, 11 throws
                    // ArgumentOutOfRangeException before anything changes.
                    checkRange(value, 0, 10);
                    var hadTocOutlineLevel = this.HasTocOutlineLevel;
                    mTocOutlineLevel = value;
                    this.OnPropertyChanged("TocOutlineLevel");

                    if (hadTocOutlineLevel != this.HasTocOutlineLevel)
                    {
                        this.OnPropertyChanged("HasTocOutlineLevel");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the tab stops for the paragraph.
        /// </summary>
        public ParagraphTabStopCollection TabStops
        {
            // Only the collection is exposed; its contents are edited in place, and the
            // CollectionChanged handler keeps HasTabStops in step.
            get { return mTabStops; }
        }

        /// <summary>
        /// Gets or sets whether or not the text in the paragraph should
        /// be automatically hyphenated.
        /// </summary>
        public bool? SuppressHyphenation
        {
            get
            {
                // When the valid bit is clear the result is null whatever the value bit holds;
                // otherwise the value bit gives true or false.
                return !this.hasAllAttributesValid(Attributes.SuppressHyphenation) ? default(bool?)
                    : this.hasAllAttributes(Attributes.SuppressHyphenation);
            }
            set
            {
                this.checkLocked();

                // The new value is compared with the computed getter result, so setting false on
                // an unset value counts as a change and marks it set.
                if (value != this.SuppressHyphenation)
                {
                    var hadSuppressHyphenation = this.HasSuppressHyphenation;

                    // When value is null the value bit is left as it was; only the valid bit is
                    // cleared, and the getter then ignores the stale bit.
                    if (value != null)
                    {
                        this.setAllAttributes(Attributes.SuppressHyphenation, value.Value);
                    }

                    // The valid bit is written after the value bit, so both are in place before
                    // PropertyChanged is raised.
                    this.setAllAttributesValid(Attributes.SuppressHyphenation, value != null);
                    this.OnPropertyChanged("SuppressHyphenation");

                    if (hadSuppressHyphenation != this.HasSuppressHyphenation)
                    {
                        this.OnPropertyChanged("HasSuppressHyphenation");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not this paragraph should have
        /// line numbers suppressed.
        /// </summary>
        public bool? SuppressLineNumbers
        {
            get
            {
                // Same scheme as SuppressHyphenation: null while the valid bit is clear, otherwise
                // the value bit.
                return !this.hasAllAttributesValid(Attributes.SuppressLineNumbers) ? default(bool?)
                    : this.hasAllAttributes(Attributes.SuppressLineNumbers);
            }
            set
            {
                this.checkLocked();

                // Compared with the computed getter, so null and false are different values here.
                if (value != this.SuppressLineNumbers)
                {
                    var hadSuppressLineNumbers = this.HasSuppressLineNumbers;

                    if (value != null)
                    {
                        // A null assignment leaves the value bit untouched; the cleared valid bit
                        // below hides it.
                        this.setAllAttributes(Attributes.SuppressLineNumbers, value.Value);
                    }

                    this.setAllAttributesValid(Attributes.SuppressLineNumbers, value != null);
                    this.OnPropertyChanged("SuppressLineNumbers");

                    if (hadSuppressLineNumbers != this.HasSuppressLineNumbers)
                    {
                        this.OnPropertyChanged("HasSuppressLineNumbers");
                    }
                }
            }
        }

        /// <summary>
        /// Clears the tab stop collection.
        /// </summary>
        public void ResetTabStops()
        {
            // Does nothing when tab stops are already unset. Clear raises CollectionChanged, but
            // the handler only reacts when items are present, so the valid bit cleared next stays
            // cleared.
            if (this.HasTabStops)
            {
                mTabStops.Clear();
                this.setAllAttributesValid(Attributes.TabStops, false);
                this.OnPropertyChanged("HasTabStops");
            }
        }

        /// <summary>
        /// Gets whether or not all attributes have non-null values.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        internal bool HasAllAttributes
        {
            get
            {
                // The mask 0x07 covers SuppressHyphenation, SuppressLineNumbers and TabStops but
                // not Locked, so a locked style and an unlocked one are judged alike.
                if (this.hasAllAttributesValid((Attributes)0x07)
                    && mAlignment.HasValue
                    && mTocOutlineLevel.HasValue
                    && mBottomSpacing.HasValue
                    && mFirstLineIndent.HasValue
                    && mLeftIndent.HasValue
                    && mLineSpacing.HasValue
                    && mRightIndent.HasValue
                    && mTopSpacing.HasValue)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Duplicates this ParagraphStyleInfo.
        /// </summary>
        /// <returns>A copy of this ParagraphStyleInfo.</returns>
        public ParagraphStyleInfo Clone()
        {
            var result = new ParagraphStyleInfo();

            // The copy drops the Locked bit, so cloning Default gives an editable style; the valid
            // mask is copied as-is.
            result.mAttributes = mAttributes & (~Attributes.Locked);
            result.mValidAttributes = mValidAttributes;

            result.mAlignment = mAlignment;
            result.mBottomSpacing = mBottomSpacing;
            result.mFirstLineIndent = mFirstLineIndent;
            result.mLeftIndent = mLeftIndent;
            result.mLineSpacing = mLineSpacing;
            result.mTocOutlineLevel = mTocOutlineLevel;
            result.mRightIndent = mRightIndent;

            // The same tab stop items are added one by one to the new collection, which calls the
            // new style's handler; since nothing has subscribed to the new style yet, no events
            // reach anyone.
            foreach (var tabStop in mTabStops)
            {
                result.mTabStops.Add(tabStop);
            }

            result.mTopSpacing = mTopSpacing;
            return result;
        }

        /// <summary>
        /// Compares this ParagraphStyleInfo to another and adds all matching
        /// attributes from the specified object to this.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        internal void AddAttributes(ParagraphStyleInfo fromStyle)
        {
            // Fills only the settings this style lacks from fromStyle, so values already set here
            // win; fields are written directly and no PropertyChanged events are raised. A null
            // fromStyle makes the field reads below throw NullReferenceException.
            checkLocked();

            mAlignment = mAlignment.HasValue ? mAlignment : fromStyle.mAlignment;
            mBottomSpacing = mBottomSpacing.HasValue ? mBottomSpacing : fromStyle.mBottomSpacing;
            mFirstLineIndent = mFirstLineIndent.HasValue ? mFirstLineIndent : fromStyle.mFirstLineIndent;
            mLeftIndent = mLeftIndent.HasValue ? mLeftIndent : fromStyle.mLeftIndent;
            mLineSpacing = mLineSpacing.HasValue ? mLineSpacing : fromStyle.mLineSpacing;
            mTocOutlineLevel = mTocOutlineLevel.HasValue ? mTocOutlineLevel : fromStyle.mTocOutlineLevel;
            mRightIndent = mRightIndent.HasValue ? mRightIndent : fromStyle.mRightIndent;
            mTopSpacing = mTopSpacing.HasValue ? mTopSpacing : fromStyle.mTopSpacing;

            // Tab stops are copied as a whole, replacing the collection, only when this style has
            // none set; adding items also sets the valid bit through the handler.
            if (!this.hasAllAttributesValid(Attributes.TabStops))
            {
                mTabStops.Clear();

                foreach (var tabStop in fromStyle.mTabStops)
                {
                    mTabStops.Add(tabStop);
                }
            }

            // Flags that are valid in fromStyle but not here, with Locked excluded so merging
            // never locks or unlocks this style.
            var validTransfer = (Attributes)((int)fromStyle.mValidAttributes & ~(int)this.mValidAttributes & (~(int)Attributes.Locked));
            // Clears the value bits being transferred wherever fromStyle's bit is 0 and leaves all
            // other bits alone. For example, with a stale SuppressHyphenation value bit of 1 here
            // and a valid 0 in fromStyle, this line clears it.
            mAttributes = (Attributes)((int)mAttributes & ((int)fromStyle.mAttributes | ~(int)validTransfer));
            // Then sets the transferred bits that are 1 in fromStyle, so each transferred bit ends
            // up equal to fromStyle's.
            mAttributes |= fromStyle.mAttributes & validTransfer;
            // Marking the transferred flags valid also covers an empty but set tab-stop collection
            // in fromStyle, which adding items alone would not mark.
            mValidAttributes |= validTransfer;
        }

        /// <summary>
        /// Returns a new ParagraphStyleInfo with only the properties that
        /// differ from the specified style.
        /// </summary>
        /// <param name="otherStyle">The style to compare to.</param>
        /// <returns>A ParagraphStyleInfo containing only the different properties.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public ParagraphStyleInfo GetDifferences(ParagraphStyleInfo otherStyle)
        {
            // Only a null argument is rejected here; the result is a new unlocked style holding
            // the settings of this style that otherwise would be lost against otherStyle.
            if (otherStyle == null)
            {
                throw new ArgumentNullException("otherStyle");
            }

            ParagraphStyleInfo result = new ParagraphStyleInfo();

            // A value is kept when this style has it and otherStyle lacks it or holds a different
            // one; values set only in otherStyle are never reported. For example, this Center
            // against other null keeps Center, while this null against other Left leaves the
            // result null.
            if (mAlignment.HasValue)
            {
                if (!otherStyle.mAlignment.HasValue || (mAlignment.Value != otherStyle.mAlignment.Value))
                {
                    result.mAlignment = mAlignment;
                }
            }
            // Float settings are compared with exact equality, so 10.0 and 10.00001 count as
            // different.
            if (mBottomSpacing.HasValue)
            {
                if (!otherStyle.mBottomSpacing.HasValue || (mBottomSpacing.Value != otherStyle.mBottomSpacing.Value))
                {
                    result.mBottomSpacing = mBottomSpacing;
                }
            }
            if (mFirstLineIndent.HasValue)
            {
                if (!otherStyle.mFirstLineIndent.HasValue || (mFirstLineIndent.Value != otherStyle.mFirstLineIndent.Value))
                {
                    result.mFirstLineIndent = mFirstLineIndent;
                }
            }
            if (mLeftIndent.HasValue)
            {
                if (!otherStyle.mLeftIndent.HasValue || (mLeftIndent.Value != otherStyle.mLeftIndent.Value))
                {
                    result.mLeftIndent = mLeftIndent;
                }
            }
            if (mLineSpacing.HasValue)
            {
                if (!otherStyle.mLineSpacing.HasValue || (mLineSpacing.Value != otherStyle.mLineSpacing.Value))
                {
                    result.mLineSpacing = mLineSpacing;
                }
            }
            // The outline level follows the same rule: kept if unset in otherStyle or unequal.
            if (mTocOutlineLevel.HasValue)
            {
                if (!otherStyle.mTocOutlineLevel.HasValue || (mTocOutlineLevel.Value != otherStyle.mTocOutlineLevel.Value))
                {
                    result.mTocOutlineLevel = mTocOutlineLevel;
                }
            }
            if (mRightIndent.HasValue)
            {
                if (!otherStyle.mRightIndent.HasValue || (mRightIndent.Value != otherStyle.mRightIndent.Value))
                {
                    result.mRightIndent = mRightIndent;
                }
            }
            if (mTopSpacing.HasValue)
            {
                if (!otherStyle.mTopSpacing.HasValue || (mTopSpacing.Value != otherStyle.mTopSpacing.Value))
                {
                    result.mTopSpacing = mTopSpacing;
                }
            }

            bool addTabStops = false;

            // The whole collection goes into the result when this style has tab stops and
            // otherStyle has none or a list that differs in count, order or any item.
            if (this.hasAllAttributesValid(Attributes.TabStops))
            {
                if (!otherStyle.hasAllAttributesValid(Attributes.TabStops)
                    || !compareTabStops(mTabStops, otherStyle.mTabStops))
                {
                    foreach (var tabStop in mTabStops)
                    {
                        result.mTabStops.Add(tabStop);
                    }

                    addTabStops = true;
                }
            }

            // Ignore locked attribute
            var thisValidAttributes = this.mValidAttributes & ~Attributes.Locked;
            // Locked is removed from both masks so the lock state of either style never appears in
            // the result.
            var otherValidAttributes = otherStyle.mValidAttributes & ~Attributes.Locked;
            // Each bit of differentValues is 1 where the two value bits disagree.
            var differentValues = this.mAttributes ^ otherStyle.mAttributes;
            // A flag goes into the result when it is valid in both styles with different values,
            // or valid only in this style. For example, this SuppressHyphenation true against
            // other false is kept, this SuppressLineNumbers set against other unset is kept, and
            // equal values are dropped.
            var validAttributes = (Attributes)(((int)(differentValues & thisValidAttributes & otherValidAttributes))
                | ((~(int)otherValidAttributes) & (int)thisValidAttributes));
            result.mValidAttributes = validAttributes;
            // Value bits outside the chosen flags are cleared so the result holds no stale bits.
            result.mAttributes = this.mAttributes & validAttributes;

            // The TabStops bit from the flag calculation is replaced, because that calculation
            // never compares the collections; addTabStops holds the real outcome, and it also
            // marks an empty set list in this style against an unset one.
            if (addTabStops)
            {
                result.mValidAttributes |= Attributes.TabStops;
            }
            else
            {
                result.mValidAttributes &= ~Attributes.TabStops;
            }

            return result;
        }

        /// <summary>
        /// Compares two collections of tab stops to see whether or not they are equal.
        /// </summary>
        /// <param name="x">The first collection to compare.</param>
        /// <param name="y">The second collection to compare.</param>
        /// <returns>Whether or not x equals y.</returns>
        private static bool compareTabStops(
            ParagraphTabStopCollection x,
            ParagraphTabStopCollection y)
        {
            // Lists of different length differ at once; otherwise items are compared by position,
            // so the same stops in another order count as different.
            if (x.Count != y.Count)
            {
                return false;
            }

            for (int i = x.Count - 1; i >= 0; i--)
            {
                // Items are compared with the != operator of the tab stop type.
                if (x[i] != y[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Prevent all further attribute changes to this ParagraphStyleInfo.
        /// </summary>
        internal void Lock()
        {
            // Runs only once: a second call neither locks again nor raises IsLocked again. The tab
            // stop collection is locked as well so its contents freeze with the style.
            if (!this.IsLocked)
            {
                this.setAllAttributes(Attributes.Locked, true);
                mTabStops.Lock();
                this.OnPropertyChanged("IsLocked");
            }
        }

        /// <summary>
        /// Checks whether or not this ParagraphStyleInfo is locked and
        /// then raises an exception if it is.
        /// </summary>
        private void checkLocked()
        {
            // Every setter, AddAttributes and Load call this first, so a locked style throws
            // before any field changes.
            if (this.hasAllAttributes(Attributes.Locked))
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotModifyLockedStyle);
            }
        }

        /// <summary>
        /// Raises an exception if value is not between min and max.
        /// </summary>
        /// <typeparam name="T">The type to check.</typeparam>
        /// <param name="value">The value to check.</param>
        /// <param name="min">The minimum acceptable value.</param>
        /// <param name="max">The maximum acceptable value.</param>
        private static void checkRange<T>(T? value, T min, T max)
            where T : struct, IComparable<T>
        {
            // Null always passes, and both bounds are inclusive. For a float, Single.CompareTo
            // ranks NaN below every number, so NaN is rejected as too small.
            if (value != null)
            {
                if ((value.Value.CompareTo(min) < 0) || (value.Value.CompareTo(max) > 0))
                {
                    throw new ArgumentOutOfRangeException(
                        "value",
                        value,
                        string.Format(CultureInfo.CurrentCulture, Resources.ArgumentOutOfRangeException_MinMax, min, max));
                }
            }
        }

        /// <summary>
        /// Marks the tab stops as set when the collection gains items.
        /// </summary>
        /// <param name="sender">The object raising this event.</param>
        /// <param name="e">Information about the event being raised.</param>
        private void mTabStops_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only the change from unset to holding items is handled; removing items never clears
            // the valid bit, and the Count check keeps Clear from marking the tab stops as set.
            if (!this.HasTabStops && mTabStops.Count > 0)
            {
                this.setAllAttributesValid(Attributes.TabStops, true);
                this.OnPropertyChanged("HasTabStops");
            }
        }

        /// <summary>
        /// Gets whether or not all of the specified attributes are set.
        /// </summary>
        /// <param name="attributes">The attributes to check.</param>
        /// <returns>
        /// Returns true if all of the specified attribute flags are set.
        /// </returns>
        private bool hasAllAttributes(Attributes attributes)
        {
            // True only when every requested bit is set; passing None always returns true.
            return (mAttributes & attributes) == attributes;
        }

        /// <summary>
        /// Sets or clears all of the specified attributes.
        /// </summary>
        /// <param name="attributes">The attributes to set.</param>
        /// <param name="value">The new value to set for the attributes.</param>
        private void setAllAttributes(Attributes attributes, bool value)
        {
            if (value)
            {
                mAttributes |= attributes;
            }
            else
            {
                // Clears only the given bits and leaves the others, including Locked, as they are.
                mAttributes &= (~attributes);
            }
        }

        /// <summary>
        /// Tests the valid mask the way hasAllAttributes tests the value bits: true only when every
        /// requested bit is present.
        /// </summary>
        private bool hasAllAttributesValid(Attributes attributes)
        {
            return (mValidAttributes & attributes) == attributes;
        }

        /// <summary>
        /// Sets or clears the given bits in the valid mask; the value bits in mAttributes are left
        /// as they are.
        /// </summary>
        private void setAllAttributesValid(Attributes attributes, bool value)
        {
            if (value)
            {
                mValidAttributes |= attributes;
            }
            else
            {
                mValidAttributes &= (~attributes);
            }
        }

        /// <summary>
        /// Saves paragraph style information.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        void IDnaSerializable.Save(IDnaSerializationContext context)
        {
            // Only settings that are present are written, so a later Load sees the absent ones as
            // unset. Numbers and booleans go through XmlConvert, which does not depend on the
            // current culture.
            if (this.HasAlignment)
            {
                // The enum name is written here and read back with Enum.Parse in Load.
                context.WriteData("Alignment", Alignment.Value.ToString());
            }

            if (this.HasLineSpacing)
            {
                context.WriteData("LineSpacing", this.LineSpacing.Value.ToXmlContentString());
            }

            if (this.HasLeftIndent)
            {
                context.WriteData("LeftIndent", System.Xml.XmlConvert.ToString(LeftIndent.Value));
            }

            if (this.HasRightIndent)
            {
                context.WriteData("RightIndent", System.Xml.XmlConvert.ToString(RightIndent.Value));
            }

            if (this.HasFirstLineIndent)
            {
                context.WriteData("FirstLineIndent", System.Xml.XmlConvert.ToString(FirstLineIndent.Value));
            }

            if (this.HasTopSpacing)
            {
                context.WriteData("TopSpacing", System.Xml.XmlConvert.ToString(TopSpacing.Value));
            }

            if (this.HasBottomSpacing)
            {
                context.WriteData("BottomSpacing", System.Xml.XmlConvert.ToString(BottomSpacing.Value));
            }

            if (this.HasTocOutlineLevel)
            {
                context.WriteData("TocOutlineLevel", System.Xml.XmlConvert.ToString(TocOutlineLevel.Value));
            }

            if (this.HasSuppressHyphenation)
            {
                context.WriteData(
                    "SuppressHyphenation",
                    System.Xml.XmlConvert.ToString(SuppressHyphenation.Value));
            }

            if (this.HasSuppressLineNumbers)
            {
                context.WriteData(
                    "SuppressLineNumbers",
                    System.Xml.XmlConvert.ToString(SuppressLineNumbers.Value));
            }

            // Tab stops are written as a child item rather than data, and Load finds them by
            // walking the items.
            if (this.HasTabStops)
            {
                context.WriteItem("TabStops", TabStops);
            }
        }

        /// <summary>
        /// Loads paragraph style information.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        void IDnaSerializable.Load(IDnaDeserializationContext context)
        {
            // Load replaces every setting: anything missing from the data becomes unset rather
            // than keeping its old value. Fields are written directly, so the setters' range
            // checks and per-property events do not run.
            this.checkLocked();

            if (context.HasData("Alignment"))
            {
                mAlignment = (ParagraphAlignment)Enum.Parse(typeof(ParagraphAlignment), context.ReadString("Alignment"));
            }
            else
            {
                mAlignment = null;
            }

            if (context.HasData("LineSpacing"))
            {
                mLineSpacing = Ralbevio.LannoRex.Dna.LineSpacing.FromXmlContentString(context.ReadString("LineSpacing"));
            }
            else
            {
                mLineSpacing = null;
            }

            if (context.HasData("LeftIndent"))
            {
                mLeftIndent = System.Xml.XmlConvert.ToSingle(context.ReadString("LeftIndent"));
            }
            else
            {
                mLeftIndent = null;
            }

            if (context.HasData("RightIndent"))
            {
                mRightIndent = System.Xml.XmlConvert.ToSingle(context.ReadString("RightIndent"));
            }
            else
            {
                mRightIndent = null;
            }

            if (context.HasData("FirstLineIndent"))
            {
                mFirstLineIndent = System.Xml.XmlConvert.ToSingle(context.ReadString("FirstLineIndent"));
            }
            else
            {
                mFirstLineIndent = null;
            }

            if (context.HasData("TopSpacing"))
            {
                mTopSpacing = System.Xml.XmlConvert.ToSingle(context.ReadString("TopSpacing"));
            }
            else
            {
                mTopSpacing = null;
            }

            if (context.HasData("BottomSpacing"))
            {
                mBottomSpacing = System.Xml.XmlConvert.ToSingle(context.ReadString("BottomSpacing"));
            }
            else
            {
                mBottomSpacing = null;
            }

            if (context.HasData("TocOutlineLevel"))
            {
                mTocOutlineLevel = System.Xml.XmlConvert.ToInt32(context.ReadString("TocOutlineLevel"));
            }
            else
            {
                mTocOutlineLevel = null;
            }

            // The value bit and valid bit are written together; when the entry is missing only the
            // valid bit is cleared and the stale value bit is hidden.
            if (context.HasData("SuppressHyphenation"))
            {
                this.setAllAttributes(Attributes.SuppressHyphenation, System.Xml.XmlConvert.ToBoolean(context.ReadString("SuppressHyphenation")));
                this.setAllAttributesValid(Attributes.SuppressHyphenation, true);
            }
            else
            {
                this.setAllAttributesValid(Attributes.SuppressHyphenation, false);
            }

            if (context.HasData("SuppressLineNumbers"))
            {
                this.setAllAttributes(Attributes.SuppressLineNumbers, System.Xml.XmlConvert.ToBoolean(context.ReadString("SuppressLineNumbers")));
                this.setAllAttributesValid(Attributes.SuppressLineNumbers, true);
            }
            else
            {
                this.setAllAttributesValid(Attributes.SuppressLineNumbers, false);
            }

            // Existing tab stops are dropped before the items are read; Clear leaves the
            // collection empty, so the handler does not mark them as set.
            mTabStops.Clear();
            this.setAllAttributesValid(Attributes.TabStops, false);

            string itemName;

            // Every remaining item is walked to the end, and those with names other than
            // "TabStops" are skipped.
            while ((itemName = context.NextItem()) != null)
            {
                if (itemName == "TabStops")
                {
                    context.ReadItem(mTabStops);
                    // Set explicitly after reading so that a saved but empty tab-stop list still
                    // counts as present.
                    this.setAllAttributesValid(Attributes.TabStops, true);
                }
            }

            // An empty property name tells listeners that every property may have changed,
            // covering all the fields written above without their own events.
            this.OnPropertyChanged(string.Empty);
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised after a setter, Lock, ResetTabStops, the tab stop handler or Load changes the
        /// style.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Invokes the PropertyChanged event.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is copied to a local first so that an unsubscribe between the null test
            // and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
