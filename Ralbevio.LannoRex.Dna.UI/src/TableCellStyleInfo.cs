/*
 * Holds one table cell's editable formatting (vertical alignment, shading, four borders, margins,
 * preferred width and text fitting) and raises a change notification whenever a setter stores a
 * new value. Every setter follows the same pattern. It returns early on an equal value. Otherwise
 * it opens one or more WatchSelectionProperty scopes on the owning TableStyleInfo, writes the
 * field and raises the notification inside them, and closes the scopes in reverse order. Margins
 * that were never set read through to the owning style's defaults, and ApplyOtherCell copies
 * another cell's values in bulk without opening any scopes.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Every setter and every margin getter goes through the TableStyleInfo passed at construction,
    /// so a null style makes them throw NullReferenceException.
    /// </summary>
    internal class TableCellStyleInfo : NotifyPropertyChanged
    {
        #region Private Variables

        TableStyleInfo mStyle;
        int mColumnSpan;
        /// <summary>
        /// Starts false and changes only through SetIsMergedDown, which raises no notification.
        /// </summary>
        bool mIsMergedDown = false;
        /// <summary>
        /// Fixed at construction; TableColumnStyleInfo skips cells with this flag when reading or
        /// writing a column.
        /// </summary>
        bool mIsMergedUp = false;
        DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment mVerticalAlignment;
        /// <summary>
        /// Null in any of these fields means no value is held for that side; setters accept null
        /// like any other value, and lifted equality makes a null-to-null assignment a no-op.
        /// </summary>
        ColorInfo? mBackgroundColor;
        float? mTopBorderSize;
        float? mBottomBorderSize;
        float? mLeftBorderSize;
        float? mRightBorderSize;
        DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? mTopBorderStyle;
        DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? mBottomBorderStyle;
        DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? mLeftBorderStyle;
        DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? mRightBorderStyle;
        ColorInfo? mTopBorderColor;
        ColorInfo? mBottomBorderColor;
        ColorInfo? mLeftBorderColor;
        ColorInfo? mRightBorderColor;
        /// <summary>
        /// Null means unset; the margin getters then fall back to the style's defaults and the
        /// matching HasXMargin property reports false.
        /// </summary>
        float? mLeftMargin;
        float? mRightMargin;
        float? mTopMargin;
        float? mBottomMargin;
        /// <summary>
        /// Stored as a plain TableWidth (watched as TableWidth?), so it always holds a value, the
        /// type's default until assigned.
        /// </summary>
        TableWidth mPreferredWidth;
        bool mWrapText = false;
        bool mFitText = false;
        #endregion

        #region Constructor

        /// <summary>
        /// Column span and merged-up state are set only here; IsMergedDown starts false, and every
        /// formatting value starts at its default until assigned.
        /// </summary>
        public TableCellStyleInfo(TableStyleInfo style, int columnSpan, bool isMergedUp)
        {
            this.mStyle = style;
            this.mColumnSpan = columnSpan;
            this.mIsMergedUp = isMergedUp;
        }
        #endregion

        #region Public Properties

        public int ColumnSpan
        {
            get { return this.mColumnSpan; }
        }
        public bool IsMergedDown
        {
            get { return this.mIsMergedDown; }
        }
        public bool IsMergedUp
        {
            get { return this.mIsMergedUp; }
        }
        public DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment VerticalAlignment
        {
            get { return this.mVerticalAlignment; }
            set
            {
                // Equal values return before any watch scope opens, so reassigning the current
                // value neither notifies nor touches the style.
                if (value == this.mVerticalAlignment) return;
                // The scope stays open across both the field write and OnPropertyChanged and is
                // disposed after both have run, even if a handler throws.
                using (this.mStyle.WatchSelectionProperty<DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment?>("VerticalAlignment"))
                {
                    this.mVerticalAlignment = value;
                    OnPropertyChanged("VerticalAlignment");
                }
            }
        }

        public ColorInfo? BackgroundColor
        {
            get { return this.mBackgroundColor; }
            set
            {
                if (value == this.mBackgroundColor) return;
                using (this.mStyle.WatchSelectionProperty<ColorInfo?>("BackgroundColor"))
                {
                    this.mBackgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }

        public float? TopBorderSize
        {
            get { return this.mTopBorderSize; }
            set
            {
                if (value == this.mTopBorderSize) return;
                // Two scopes are opened because a top edge change is watched under both its own
                // name and the inner horizontal name; the inner scope is disposed first, then the
                // outer.
                using (this.mStyle.WatchSelectionProperty<float?>("TopBorderSize"))
                {
                    using (this.mStyle.WatchSelectionProperty<float?>("InnerHorizontalBorderSize"))
                    {
                        this.mTopBorderSize = value;
                        OnPropertyChanged("TopBorderSize");
                    }
                }
            }
        }
        public float? BottomBorderSize
        {
            get { return this.mBottomBorderSize; }
            set
            {
                if (value == this.mBottomBorderSize) return;
                using (this.mStyle.WatchSelectionProperty<float?>("BottomBorderSize"))
                {
                    using (this.mStyle.WatchSelectionProperty<float?>("InnerHorizontalBorderSize"))
                    {
                        this.mBottomBorderSize = value;
                        OnPropertyChanged("BottomBorderSize");
                    }
                }
            }
        }
        public float? LeftBorderSize
        {
            get { return this.mLeftBorderSize; }
            set
            {
                if (value == this.mLeftBorderSize) return;
                // Left and right edges pair with the inner vertical name the same way top and
                // bottom pair with the inner horizontal one.
                using (this.mStyle.WatchSelectionProperty<float?>("LeftBorderSize"))
                {
                    using (this.mStyle.WatchSelectionProperty<float?>("InnerVerticalBorderSize"))
                    {
                        this.mLeftBorderSize = value;
                        OnPropertyChanged("LeftBorderSize");
                    }
                }
            }
        }
        public float? RightBorderSize
        {
            get { return this.mRightBorderSize; }
            set
            {
                if (value == this.mRightBorderSize) return;
                using (this.mStyle.WatchSelectionProperty<float?>("RightBorderSize"))
                {
                    using (this.mStyle.WatchSelectionProperty<float?>("InnerVerticalBorderSize"))
                    {
                        this.mRightBorderSize = value;
                        OnPropertyChanged("RightBorderSize");
                    }
                }
            }
        }
        public DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? TopBorderStyle
        {
            get { return this.mTopBorderStyle; }
            set
            {
                if (value == this.mTopBorderStyle) return;
                // Border styles use the same pairing as border sizes.
                using (this.mStyle.WatchSelectionProperty<DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?>("TopBorderStyle"))
                {
                    using (this.mStyle.WatchSelectionProperty<DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?>("InnerHorizontalBorderStyle"))
                    {
                        this.mTopBorderStyle = value;
                        OnPropertyChanged("TopBorderStyle");
                    }
                }
            }
        }
        public DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? BottomBorderStyle
        {
            get { return this.mBottomBorderStyle; }
            set
            {
                if (value == this.mBottomBorderStyle) return;
                using (this.mStyle.WatchSelectionProperty<DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?>("BottomBorderStyle"))
                {
                    using (this.mStyle.WatchSelectionProperty<DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?>("InnerHorizontalBorderStyle"))
                    {
                        this.mBottomBorderStyle = value;
                        OnPropertyChanged("BottomBorderStyle");
                    }
                }
            }
        }
        public DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? LeftBorderStyle
        {
            get { return this.mLeftBorderStyle; }
            set
            {
                if (value == this.mLeftBorderStyle) return;
                using (this.mStyle.WatchSelectionProperty<DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?>("LeftBorderStyle"))
                {
                    using (this.mStyle.WatchSelectionProperty<DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?>("InnerVerticalBorderStyle"))
                    {
                        this.mLeftBorderStyle = value;
                        OnPropertyChanged("LeftBorderStyle");
                    }
                }
            }
        }
        public DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle? RightBorderStyle
        {
            get { return this.mRightBorderStyle; }
            set
            {
                if (value == this.mRightBorderStyle) return;
                using (this.mStyle.WatchSelectionProperty<DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?>("RightBorderStyle"))
                {
                    using (this.mStyle.WatchSelectionProperty<DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle?>("InnerVerticalBorderStyle"))
                    {
                        this.mRightBorderStyle = value;
                        OnPropertyChanged("RightBorderStyle");
                    }
                }
            }
        }
        public ColorInfo? TopBorderColor
        {
            get { return this.mTopBorderColor; }
            set
            {
                if (value == this.mTopBorderColor) return;
                // Colors pair the same way: top and bottom with the inner horizontal color name,
                // left and right with the inner vertical one.
                using (this.mStyle.WatchSelectionProperty<ColorInfo?>("TopBorderColor"))
                {
                    using (this.mStyle.WatchSelectionProperty<ColorInfo?>("InnerHorizontalBorderColor"))
                    {
                        this.mTopBorderColor = value;
                        OnPropertyChanged("TopBorderColor");
                    }
                }
            }
        }
        public ColorInfo? BottomBorderColor
        {
            get { return this.mBottomBorderColor; }
            set
            {
                if (value == this.mBottomBorderColor) return;
                using (this.mStyle.WatchSelectionProperty<ColorInfo?>("BottomBorderColor"))
                {
                    using (this.mStyle.WatchSelectionProperty<ColorInfo?>("InnerHorizontalBorderColor"))
                    {
                        this.mBottomBorderColor = value;
                        OnPropertyChanged("BottomBorderColor");
                    }
                }
            }
        }
        public ColorInfo? LeftBorderColor
        {
            get { return this.mLeftBorderColor; }
            set
            {
                if (value == this.mLeftBorderColor) return;
                using (this.mStyle.WatchSelectionProperty<ColorInfo?>("LeftBorderColor"))
                {
                    using (this.mStyle.WatchSelectionProperty<ColorInfo?>("InnerVerticalBorderColor"))
                    {
                        this.mLeftBorderColor = value;
                        OnPropertyChanged("LeftBorderColor");
                    }
                }
            }
        }
        public ColorInfo? RightBorderColor
        {
            get { return this.mRightBorderColor; }
            set
            {
                if (value == this.mRightBorderColor) return;
                using (this.mStyle.WatchSelectionProperty<ColorInfo?>("RightBorderColor"))
                {
                    using (this.mStyle.WatchSelectionProperty<ColorInfo?>("InnerVerticalBorderColor"))
                    {
                        this.mRightBorderColor = value;
                        OnPropertyChanged("RightBorderColor");
                    }
                }
            }
        }

        /// <summary>
        /// True only once a margin has been assigned or copied in by ApplyOtherCell; ResetMargins
        /// turns these back to false.
        /// </summary>
        public bool HasLeftMargin
        {
            get { return this.mLeftMargin.HasValue; }
        }
        public bool HasTopMargin
        {
            get { return this.mTopMargin.HasValue; }
        }
        public bool HasRightMargin
        {
            get { return this.mRightMargin.HasValue; }
        }
        public bool HasBottomMargin
        {
            get { return this.mBottomMargin.HasValue; }
        }


        /// <summary>
        /// Reads the cell's own margin when set and otherwise the style's DefaultLeftMargin; an
        /// unset cell with a style default of 5 reads 5, and after LeftMargin = 3 it reads 3.
        /// </summary>
        public float LeftMargin
        {
            get { return this.mLeftMargin ?? this.mStyle.DefaultLeftMargin; }
            set
            {
                // The float is compared with the float? field, so while the margin is unset the
                // test is false. The assignment then proceeds even when the value equals the style
                // default, which turns the margin explicit.
                if (value == this.mLeftMargin) return;
                // Records whether a margin existed before the write, so HasLeftMargin is notified
                // only on the unset-to-set change, after the watch scope has closed.
                var torf = HasLeftMargin;
                using (this.mStyle.WatchSelectionProperty<float?>("LeftMargin"))
                {
                    this.mLeftMargin = value;
                    OnPropertyChanged("LeftMargin");
                }
                if (!torf) OnPropertyChanged("HasLeftMargin");
            }
        }


        /// <summary>
        /// Same default fallback and first-set notification as LeftMargin, against
        /// DefaultRightMargin; top and bottom below follow the same pattern.
        /// </summary>
        public float RightMargin
        {
            get { return this.mRightMargin ?? this.mStyle.DefaultRightMargin; }
            set
            {
                if (value == this.mRightMargin) return;
                var torf = HasRightMargin;
                using (this.mStyle.WatchSelectionProperty<float?>("RightMargin"))
                {
                    this.mRightMargin = value;
                    OnPropertyChanged("RightMargin");
                }
                if (!torf) OnPropertyChanged("HasRightMargin");
            }
        }
        public float TopMargin
        {
            get { return this.mTopMargin ?? this.mStyle.DefaultTopMargin; }
            set
            {
                if (value == this.mTopMargin) return;
                var torf = HasTopMargin;
                using (this.mStyle.WatchSelectionProperty<float?>("TopMargin"))
                {
                    this.mTopMargin = value;
                    OnPropertyChanged("TopMargin");
                }
                if (!torf) OnPropertyChanged("HasTopMargin");
            }
        }
        public float BottomMargin
        {
            get { return this.mBottomMargin ?? this.mStyle.DefaultBottomMargin; }
            set
            {
                if (value == this.mBottomMargin) return;
                var torf = HasBottomMargin;
                using (this.mStyle.WatchSelectionProperty<float?>("BottomMargin"))
                {
                    this.mBottomMargin = value;
                    OnPropertyChanged("BottomMargin");
                }
                if (!torf) OnPropertyChanged("HasBottomMargin");
            }
        }

        /// <summary>
        /// Watched under five style-level names: PreferredWidth, FirstPreferredWidth, ColumnWidth,
        /// FirstColumnWidth and Width. The scopes are disposed innermost first, so Width closes
        /// before PreferredWidth. TableColumnStyleInfo.Width writes this property once for each
        /// cell of a column.
        /// </summary>
        public TableWidth PreferredWidth
        {
            get { return this.mPreferredWidth; }
            set
            {
                if (value == mPreferredWidth) return;
                using (this.mStyle.WatchSelectionProperty<TableWidth?>("PreferredWidth"))
                {
                    using (this.mStyle.WatchSelectionProperty<TableWidth?>("FirstPreferredWidth"))
                    {
                        using (this.mStyle.WatchSelectionProperty<TableWidth?>("ColumnWidth"))
                        {
                            using (this.mStyle.WatchSelectionProperty<TableWidth?>("FirstColumnWidth"))
                            {
                                using (this.mStyle.WatchSelectionProperty<TableWidth?>("Width"))
                                {
                                    this.mPreferredWidth = value;
                                    OnPropertyChanged("PreferredWidth");
                                }
                            }
                        }
                    }
                }
            }
        }

        public bool WrapText
        {
            get { return this.mWrapText; }
            set
            {
                if (value == this.mWrapText) return;
                using (this.mStyle.WatchSelectionProperty<Boolean?>("WrapText"))
                {
                    this.mWrapText = value;
                    OnPropertyChanged("WrapText");
                }
            }
        }
        public bool FitText
        {
            get { return this.mFitText; }
            set
            {
                if (value == this.mFitText) return;
                using (this.mStyle.WatchSelectionProperty<Boolean?>("FitText"))
                {
                    this.mFitText = value;
                    OnPropertyChanged("FitText");
                }
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns all four margins to unset so reads fall back to the style defaults again. No
        /// watch scope is opened and no notification is raised, so a caller that needs bound views
        /// updated has to raise them itself, for example through RaisePropertyChanged.
        /// </summary>
        internal void ResetMargins()
        {
            mLeftMargin = mTopMargin = mRightMargin = mBottomMargin = null;
        }
        /// <summary>
        /// Changes the merged-down flag with no notification and no watch scope.
        /// </summary>
        internal void SetIsMergedDown(bool isMergedDown)
        {
            this.mIsMergedDown = isMergedDown;
        }
        /// <summary>
        /// Exposes the protected OnPropertyChanged so other classes can notify for this cell, for
        /// example after ResetMargins or SetIsMergedDown.
        /// </summary>
        internal void RaisePropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Copies every formatting field from other straight into the backing fields, bypassing the
        /// setters, so no equality checks or watch scopes run; column span and both merge flags
        /// keep their values. One notification with an empty name then follows, the WPF convention
        /// for all properties changed, so bindings re-read everything at once.
        /// </summary>
        internal void ApplyOtherCell(TableCellStyleInfo other)
        {
            // the column span - we do not overrwrite
            // the IsMergedDown or IsMergedUp plubic properties - do not overwrite

            this.mVerticalAlignment = other.mVerticalAlignment;
            this.mBackgroundColor = other.mBackgroundColor;
            this.mTopBorderSize = other.mTopBorderSize;
            this.mBottomBorderSize = other.mBottomBorderSize;
            this.mLeftBorderSize = other.mLeftBorderSize;
            this.mRightBorderSize = other.mRightBorderSize;
            this.mTopBorderStyle = other.mTopBorderStyle;
            this.mBottomBorderStyle = other.mBottomBorderStyle;
            this.mLeftBorderStyle = other.mLeftBorderStyle;
            this.mRightBorderStyle = other.mRightBorderStyle;
            this.mTopBorderColor = other.mTopBorderColor;
            this.mBottomBorderColor = other.mBottomBorderColor;
            this.mLeftBorderColor = other.mLeftBorderColor;
            this.mRightBorderColor = other.mRightBorderColor;
            this.mLeftMargin = other.mLeftMargin;
            this.mRightMargin = other.mRightMargin;
            this.mTopMargin = other.mTopMargin;
            this.mBottomMargin = other.mBottomMargin;
            this.mPreferredWidth = other.mPreferredWidth;
            this.mWrapText = other.mWrapText;
            this.mFitText = other.mFitText;
            this.OnPropertyChanged(String.Empty);
        }
        #endregion
    }
}
