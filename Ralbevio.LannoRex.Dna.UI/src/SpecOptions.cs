/*
 * Holds each user's specification output options as a change-notifying object serialized with
 * XmlSerializer. The table-of-contents indentation and change-markup border sizes are read-only
 * with fixed defaults. The comparison and report switches and the comparison snapshot id can be
 * set, and each raises PropertyChanged only when the new value differs from the current one. The
 * boolean switches are written as XML attributes, while the read-only values have no setter and so
 * are not written by XmlSerializer.
 */
using System.Xml.Serialization;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Represents settings within the application relating to specification output. These
    /// settings are contained within the per-user global options file since they pertain to
    /// application state.
    /// </summary>
    public class SpecOptions : NotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Each level adds 180 TWIPs as the property docs state, so 5 levels give 900 TWIPs at
        /// most, which is 45 points at 1/20 point per TWIP.
        /// </summary>
        private int mMaxTocIndentationLevel = 5;
        private int mTocIndentationAmount = 180;

        /// <summary>
        /// By default only deleted text is included in comparisons. Changes-only output, changed
        /// requirements, the change log and deleted requirements in reports all start off.
        /// </summary>
        private bool mIncludeOnlyChangesInComparison;
        private bool mIncludeDeletedTextInComparison = true;
        private bool mIncludeChangedRequirementsInComparison;
        private bool mIncludeComparisonChangeLog = false;
        private bool mIncludeDeletedRequirementsInReport = false;
        /// <summary>
        /// The offset of 60 TWIPs equals 3 points.
        /// </summary>
        private int mChangeMarkupBorderWidth = 20;
        private int mChangeMarkupBorderOffset = 60;

        /// <summary>
        /// Starts at zero and has no XmlAttribute, so XmlSerializer writes it as an element rather
        /// than an attribute.
        /// </summary>
        private long mComparisonSnapshotId;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the maximum TOC indentation level.
        /// </summary>
        /// <value>The maximum TOC indentation level.</value>
        public int MaxTocIndentationLevel
        {
            get { return mMaxTocIndentationLevel; }
        }

        /// <summary>
        /// Gets the number of TWIPs to increment the TOC indentation per level.
        /// </summary>
        /// <value>The number of TWIPs to increment the TOC indentation per level.</value>
        public int TocIndentationAmount
        {
            // There is no setter, so 180 is the only value any instance reports.
            get { return mTocIndentationAmount; }
        }

        /// <summary>
        /// Gets the width of the change markup border.
        /// </summary>
        /// <value>The width of the change markup border.</value>
        public int ChangeMarkupBorderWidth
        {
            get { return mChangeMarkupBorderWidth; }
        }

        /// <summary>
        /// Gets the number of TWIPs to offset the change markup border from the text
        /// to which it applies.
        /// </summary>
        /// <value>The number of TWIPs to offset the change markup border.</value>
        public int ChangeMarkupBorderOffset
        {
            get { return mChangeMarkupBorderOffset; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether unchanged requirements are excluded from
        /// comparison reports. 
        /// </summary>
        /// <value>
        /// <see langword="true"/> if unchanged requirements are excluded; otherwise,
        /// <see langword="false"/>.
        /// </value>
        [XmlAttribute]
        public bool IncludeOnlyChangesInComparison
        {
            get { return mIncludeOnlyChangesInComparison; }
            set
            {
                // The equality check keeps a repeated assignment of the same value from raising
                // PropertyChanged, so listeners see only real changes.
                if (value != mIncludeOnlyChangesInComparison)
                {
                    mIncludeOnlyChangesInComparison = value;
                    OnPropertyChanged("IncludeOnlyChangesInComparison");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether deleted text is included in comparison
        /// reports.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if deleted text is included; otherwise, <see langword="false"/>.
        /// </value>
        [XmlAttribute]
        public bool IncludeDeletedTextInComparison
        {
            // Starts true, so a new options object includes deleted text until the user clears it.
            get { return mIncludeDeletedTextInComparison; }
            set
            {
                // Same guard as the other setters. The event name is a literal string, so renaming
                // the property means updating this string to match.
                if (value != mIncludeDeletedTextInComparison)
                {
                    mIncludeDeletedTextInComparison = value;
                    OnPropertyChanged("IncludeDeletedTextInComparison");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether comparison change log is included in comparison
        /// reports.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if a change comparison log is to be included; otherwise, <see langword="false"/>.
        /// </value>
        [XmlAttribute]
        public bool IncludeComparisonChangeLog
        {
            get { return mIncludeComparisonChangeLog; }
            set
            {
                if (value != mIncludeComparisonChangeLog)
                {
                    mIncludeComparisonChangeLog = value;
                    OnPropertyChanged("IncludeComparisonChangeLog");
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether changed requirements are included in
        /// comparison reports.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if changed requirements are included; otherwise,
        /// <see langword="false"/>.
        /// </value>
        [XmlAttribute]
        public bool IncludeChangedRequirementsInComparison
        {
            // The class keeps this switch separate from IncludeOnlyChangesInComparison and
            // enforces no relation between the two.
            get { return mIncludeChangedRequirementsInComparison; }
            set
            {
                if (value != mIncludeChangedRequirementsInComparison)
                {
                    mIncludeChangedRequirementsInComparison = value;
                    OnPropertyChanged("IncludeChangedRequirementsInComparison");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to include deleted requirements in non-comparison requirements reports.
        /// </summary>
        /// <value>
        /// <see langword="true"/> to include deleted requirements in reports; otherwise, <see langword="false"/>.
        /// </value>
        [XmlAttribute]
        public bool IncludeDeletedRequirementsInReport
        {
            get { return mIncludeDeletedRequirementsInReport; }
            set
            {
                if (value != mIncludeDeletedRequirementsInReport)
                {
                    mIncludeDeletedRequirementsInReport = value;
                    OnPropertyChanged("IncludeDeletedRequirementsInReport");
                }
            }
        }

        /// <summary>
        /// Gets or sets the identity of the snapshot for comparison reports.
        /// </summary>
        /// <value>
        /// The identity of the snapshot for comparison reports.
        /// </value>
        public long ComparisonSnapshotId
        {
            get { return mComparisonSnapshotId; }
            set
            {
                // Assigning the current id again raises nothing, while a new id, such as 42
                // replacing 0, raises PropertyChanged once.
                if (value != mComparisonSnapshotId)
                {
                    mComparisonSnapshotId = value;
                    OnPropertyChanged("ComparisonSnapshotId");
                }
            }
        }

        #endregion
    }
}
