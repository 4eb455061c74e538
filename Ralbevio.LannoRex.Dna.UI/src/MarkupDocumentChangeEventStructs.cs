/*
 * Holds two small value types used when handling changes to rich-text markup. The first records
 * whether placeholder offsets apply on the left and right of deleted text and turns those flags
 * into a character count. The second records a change as a DevExpress document start position and
 * a length, plus a bookmark name that callers may set later.
 */
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Provides placeholder offset information for deleted markup text
    /// </summary>
    internal struct MarkupDeletedTextPlaceholderOffsetInfo
    {
        /// <summary>
        /// Set only by the constructor; default(MarkupDeletedTextPlaceholderOffsetInfo) has both
        /// flags false.
        /// </summary>
        private bool mUseLeftOffset;
        private bool mUseRightOffset;

        /// <summary>
        /// Constructor
        /// </summary>
        public MarkupDeletedTextPlaceholderOffsetInfo(bool useLeftOffset, bool useRightOffset)
        {
            mUseLeftOffset = useLeftOffset;
            mUseRightOffset = useRightOffset;
        }

        /// <summary>
        /// Indicates whether the left placeholder offset should be used
        /// </summary>
        public bool UseLeftOffset
        {
            get { return mUseLeftOffset; }
        }

        /// <summary>
        /// Indicates whether the right placeholder offset should be used
        /// </summary>
        public bool UseRightOffset
        {
            get { return mUseRightOffset; }
        }

        /// <summary>
        /// Gets the length of the offset to use
        /// </summary>
        public int OffsetLength
        {
            // Each enabled side adds one, so both flags true gives 2, either one alone gives 1,
            // and neither gives 0.
            get
            {
                if(mUseLeftOffset)
                {
                    if(mUseRightOffset)
                    {
                        return 2;
                    }

                    return 1;
                }

                if(mUseRightOffset)
                {
                    return 1;
                }

                return 0;
            }
        }
    }

    /// <summary>
    /// Provides information about a markup document change event
    /// </summary>
    internal class MarkupDocumentChangeInfo
    {
        private DocumentPosition mStart;
        private int mLength;
        /// <summary>
        /// The constructor does not set this, so it stays null until it is assigned.
        /// </summary>
        private string mBookmarkName;

        /// <summary>
        /// Constructor
        /// </summary>
        public MarkupDocumentChangeInfo(DocumentPosition start, int length)
        {
            // The length is stored as given; it is neither checked against the document nor
            // required to be non-negative.
            mStart = start;
            mLength = length;
        }

        /// <summary>
        /// Gets the start position of the change
        /// </summary>
        public DocumentPosition Start
        {
            get { return mStart; }
        }

        /// <summary>
        /// Gets the length of the change
        /// </summary>
        public int Length
        {
            get { return mLength; }
        }

        /// <summary>
        /// Gets or sets the bookmark name of the change
        /// </summary>
        public string BookmarkName
        {
            get { return mBookmarkName; }
            set { mBookmarkName = value; }
        }
    }
}
