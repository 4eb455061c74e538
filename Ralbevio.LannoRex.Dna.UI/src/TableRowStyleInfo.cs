/*
 * Holds one table row's height, page-break and page-header settings and raises change
 * notifications for them. Each setter that changes a value does the assignment and its
 * notification inside a scope opened by WatchSelectionProperty on the owning TableStyleInfo, named
 * for the matching selection property. ApplyOtherRow copies all three settings at once and raises
 * one notification. RowSpan and SpanStartRowIndex can be set only from within the assembly.
 */
using System.Windows;
using System.Xml.Serialization;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class TableRowStyleInfo : NotifyPropertyChanged
    {
        /// <summary>
        /// Owning style, which every changing setter calls into, so a null style fails on the first
        /// real change because the constructor doesn't check it.
        /// </summary>
        private TableStyleInfo mStyle;
        private int mRowSpan;
        private int mSpanStartRowIndex;
        private int mVisibleIndex;

        private TableHeight mHeight;
        private bool mEnablePageBreak;
        private bool mIsPageHeader;
        private bool mCanSetAsPageHeader;

        public TableRowStyleInfo(TableStyleInfo style, int visibleIndex, bool canSetAsPageHeader)
        {
            mStyle = style;
            // A new row spans only itself until the internal setter changes its span.
            mRowSpan = 1;
            mVisibleIndex = visibleIndex;
            mCanSetAsPageHeader = canSetAsPageHeader;
        }

        public int RowSpan
        {
            get
            {
                return mRowSpan;
            }
            internal set
            {
                mRowSpan = value;
            }
        }

        public int SpanStartRowIndex
        {
            get
            {
                return mSpanStartRowIndex;
            }
            internal set
            {
                mSpanStartRowIndex = value;
            }
        }

        public int VisibleIndex
        {
            get { return mVisibleIndex; }
        }

        public TableHeight Height
        {
            get
            {
                return mHeight;
            }
            set
            {
                // Equal values return early, so no watch scope is opened and no notification is
                // raised.
                if (value == mHeight)
                    return;
                // The scope is disposed only after both the assignment and the notification have
                // run.
                using (mStyle.WatchSelectionProperty<TableHeight?>("RowHeight"))
                {
                    mHeight = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        public bool EnablePageBreak
        {
            get
            {
                return mEnablePageBreak;
            }
            set
            {
                if (value == mEnablePageBreak)
                    return;
                using (mStyle.WatchSelectionProperty<bool?>("RowEnablePageBreak"))
                {
                    mEnablePageBreak = value;
                    OnPropertyChanged("EnablePageBreak");
                }
            }
        }

        public bool CanSetAsPageHeader { get { return mCanSetAsPageHeader; } }

        public bool IsPageHeader
        {
            get { return mIsPageHeader; }
            set
            {
                // If the row may not be a page header, every assignment is ignored without an
                // error.
                if (value == mIsPageHeader || !mCanSetAsPageHeader)
                    return;
                using (mStyle.WatchSelectionProperty<bool?>("RowIsPageHeader"))
                {
                    mIsPageHeader = value;
                    OnPropertyChanged("IsPageHeader");
                }
            }
        }

        /// <summary>
        /// Writes the fields directly and skips the setters, so no watch scopes are opened and
        /// CanSetAsPageHeader is not checked. RowSpan, SpanStartRowIndex and VisibleIndex keep
        /// their values.
        /// </summary>
        internal void ApplyOtherRow(TableRowStyleInfo other)
        {
            this.mHeight = other.mHeight;
            this.mEnablePageBreak = other.mEnablePageBreak;
            this.mIsPageHeader = other.mIsPageHeader;
            // An empty property name tells WPF bindings that every property may have changed,
            // which covers all three copied fields with one event.
            OnPropertyChanged(string.Empty);
        }
    }
}
