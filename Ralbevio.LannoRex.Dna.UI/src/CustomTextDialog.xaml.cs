/*
 * Lets the user edit a fixed set of text settings on a working copy of the project's
 * DirectProjectSettings and previews each one in sample text blocks. The constructor builds one
 * LinkInfo per setting. Each LinkInfo binds the edit box two-way to the copy and binds its sample
 * blocks one-way, through a converter. The constructor then copies the live settings in and
 * selects the first entry. Choosing an entry, in the list or by clicking a sample, hides the
 * previous LinkInfo, shows the new one and switches between the spec and report sample panels.
 * Only the OK button copies the edits back to the context, so closing any other way discards them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.IO;
using Ralbevio.LannoRex.Dna.UI.Properties;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Export;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// This control will allow the user to change the default text in use in both the spec used to specify the
    /// overall spec and within the requirements report.
    /// </summary>
    /// 
    internal partial class CustomTextDialog : Window, IDisposable
    {
        /// <summary>
        /// Supplies sample names, the converters' parameter and the live settings that are read at
        /// start and written on OK.
        /// </summary>
        private ApplicationContext mContext;
        /// <summary>
        /// Working copy that every binding targets, so edits never touch the live settings before
        /// OK.
        /// </summary>
        private DirectProjectSettings mCopiedSettings;
        /// <summary>
        /// Entry whose samples are highlighted and whose property the edit box is bound to, or null
        /// when none is shown.
        /// </summary>
        private LinkInfo mActiveLinkInfo;

        #region initialize
        /// <summary>
        /// Create a new object and initialize values in the interface.
        /// </summary>
        /// <param name="context">The context to use for sample values.</param>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Ralbevio.LannoRex.Dna.UI.CustomTextDialog.LinkInfo.#ctor(System.String,System.String,System.Windows.Data.IValueConverter,System.Windows.Controls.TextBlock[])")]
        public CustomTextDialog(ApplicationContext context)
        {
            // The context is needed for sample names, converter parameters and the settings to
            // edit, so it is required.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            WindowUtility.HideIcon(this);
            // Must run before any named element below is used, since it creates them.
            InitializeComponent();
            mContext = context;
            // Must exist before any LinkInfo is built, because each LinkInfo binds to this object
            // as its source.
            mCopiedSettings = new DirectProjectSettings();
            // Deleted headings and names are only colored, while the sample report requirements
            // below are also struck through.
            colorAsDeleted(txTocDeletedHeading);
            colorAsDeleted(txTocDeletedSection);
            colorAsDeleted(txDeletedSectionName);
            colorAsDeleted(txSectionRemoved);
            colorAsDeleted(txRequirementRemoved);
            formatAsChanged(txTocChanged);
            formatAsChanged(txSectionChanged);
            formatAsNew(txTocNew);
            colorAsDeleted(txRequirementsDeletedHeader);
            formatAsDeleted(txDeletedRequirement1);
            formatAsDeleted(txDeletedRequirement2);
            formatAsDeleted(txDeletedRequirement3);
            formatAsDeleted(txDeletedRequirement4);
            formatAsDeleted(txDeletedRequirement5);
            txProjectName.Text = mContext.GetUserVisibleProjectName();
            txRequirementReportProjectName.Text = mContext.GetUserVisibleProjectName();
            RealReplacementConverter realReplacementConverter = new RealReplacementConverter();
            AnnotationConverter annotationConverter = new AnnotationConverter();

            // The order of these entries is the order shown in the list, and the first one is
            // selected when the constructor ends.
            lstTexts.Items.Add(
                new LinkInfo(this,
                    "RequirementReportTitle",
                    "Requirement report title",
                    realReplacementConverter,
                    txRequirementReportTitle));
            
            lstTexts.Items.Add(
                new LinkInfo(this,
                    "ReportDeletedItemsHeading",
                    "Deleted requirements header",
                    realReplacementConverter,
                    txRequirementsDeletedHeader));

            lstTexts.Items.Add(
                new LinkInfo(this,
                    "FooterPageNumberFormat",
                    "Page number format",
                    realReplacementConverter,
                    txPage));

            lstTexts.Items.Add(
                new LinkInfo(this,
                    "ProjectSourceName",
                    "Current project name",
                    realReplacementConverter,
                    txCurrentProjectName));

            lstTexts.Items.Add(
                new LinkInfo(this,
                    "SpecDeletedItemsTocHeading",
                    "Deleted sections header",
                    realReplacementConverter,
                    txTocDeletedHeading));

            // One setting can drive several samples: both the contents entry and the section
            // heading show the changed annotation.
            lstTexts.Items.Add(
                new LinkInfo(this,
                    "ChangedAnnotation",
                    "Changed annotation",
                    annotationConverter,
                    txTocChanged,
                    txSectionChanged));

            lstTexts.Items.Add(
                new LinkInfo(this,
                    "NewAnnotation",
                    "New annotation",
                    annotationConverter,
                    txTocNew));
            lstTexts.Items.Add(
                new LinkInfo(this,
                    "DeletedSectionAnnotation",
                    "Deleted annotation (section)",
                    annotationConverter,
                    txSectionRemoved));
            lstTexts.Items.Add(
                new LinkInfo(this,
                    "DeletedRequirementAnnotation",
                    "Deleted annotation (requirement)",
                    annotationConverter,
                    txRequirementRemoved));
            lstTexts.Items.Add(
                new LinkInfo(this,
                    "DefinedRequirementsHeader",
                    "Defined requirements header",
                    realReplacementConverter,
                    txDefinedRequirementsHeader));
            lstTexts.Items.Add(
                new LinkInfo(this,
                    "RelatedSectionsHeader",
                    "Related sections header",
                    realReplacementConverter,
                    txRelatedSectionsHeader));
            // Sample related section inside the spec, shown with page 3 because page numbers are
            // enabled.
            lstTexts.Items.Add(
                new LinkInfo(this,
                    "RelatedSectionWithPageFormat",
                    "Related section in spec",
                    new RelatedSectionConverter(true, "Added Section", 3),
                    txRelatedSectionWithPage));
            // Page numbers are disabled here, so the page placeholder becomes empty and the 0 is
            // never shown.
            lstTexts.Items.Add(
                new LinkInfo(this,
                    "RelatedSectionWithoutPageFormat",
                    "Related section outside spec",
                    new RelatedSectionConverter(false, "Other Section", 0),
                    txRelatedSectionWithoutPage));

            // Runs only after the list is filled, because copySettings copies just the properties
            // named by the list entries.
            copySettings(mContext.DirectProjectSettings, mCopiedSettings);
            // Setting the index raises SelectionChanged, which shows the first entry's samples and
            // binds the edit box to it.
            lstTexts.SelectedIndex = 0;
        }
        #endregion

        #region dispose
        /// <summary>
        /// Release resources utilized by the control.
        /// </summary>
        public void Dispose()
        {
            // Ends spell checking on the edit box, which is the only resource this method
            // releases.
            WpfTextBoxAdapter.EndSpellChecking(txtCustom);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region private operations
        /// <summary>
        /// Copy custom text values between direct project settings objects.
        /// </summary>
        /// <param name="from">The object containing the values to copy.</param>
        /// <param name="to">The object to receive the copied values.</param>
        private void copySettings(DirectProjectSettings from, DirectProjectSettings to)
        {
            //copy all the texts.
            foreach (LinkInfo info in lstTexts.Items)
            {
                // Each entry's PropertyName must name a public instance property of
                // DirectProjectSettings, otherwise GetProperty returns null and the next line
                // throws.
                PropertyInfo pi = typeof(DirectProjectSettings).GetProperty(info.PropertyName, BindingFlags.Public | BindingFlags.Instance);
                pi.SetValue(to, pi.GetValue(from, null), null);
            }
        }

        /// <summary>
        /// Format the given TextBlock as deleted by applying the proper coloring and effects.
        /// </summary>
        /// <param name="textBlock">The TextBlock to format.</param>
        static private void formatAsDeleted(TextBlock textBlock)
        {
            // Reuses the deleted color and adds strikethrough on top, so deleted requirements look
            // different from deleted headings.
            colorAsDeleted(textBlock);
            textBlock.TextDecorations.Add(TextDecorations.Strikethrough);
        }

        /// <summary>
        /// Color the given TextBlock as deleted by applying the proper coloring.
        /// </summary>
        /// <param name="textBlock">The TextBlock to format.</param>
        static private void colorAsDeleted(TextBlock textBlock)
        {
            // Each call builds its own brush from the shared deleted-text color, converted to a
            // WPF color.
            textBlock.Foreground = new SolidColorBrush(DocumentUtility.ToMediaColor(MarkupHelper.DeletedTextColor));
        }

        /// <summary>
        /// Format the given text block as a new annotation by applying the proper coloring and italicizing.
        /// </summary>
        /// <param name="textBlock">The text block to format.</param>
        static private void formatAsNew(TextBlock textBlock)
        {
            // New and changed annotations differ only in color; both are bold italic.
            textBlock.Foreground = new SolidColorBrush(DocumentUtility.ToMediaColor(MarkupHelper.AddedAnnotationColor));
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.FontStyle = FontStyles.Italic;
        }

        /// <summary>
        /// Format the given text block as a changed annotation by applying the proper coloring and italicizing.
        /// </summary>
        /// <param name="textBlock">The text block to format.</param>
        static private void formatAsChanged(TextBlock textBlock)
        {
            textBlock.Foreground = new SolidColorBrush(DocumentUtility.ToMediaColor(MarkupHelper.ChangedAnnotationColor));
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.FontStyle = FontStyles.Italic;
        }

        /// <summary>
        /// Handle changes to the selection on the items in the list box.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void lstTexts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            update();
        }

        /// <summary>
        /// Update the view to show the proper editing environment.
        /// </summary>
        private void update()
        {
            // A null selection, or one that is not a LinkInfo, counts as nothing selected.
            LinkInfo selected = lstTexts.SelectedItem as LinkInfo;
            // Selecting the already active entry again does nothing, so its binding is not
            // rebuilt.
            if (selected != mActiveLinkInfo)
            {
                if (mActiveLinkInfo != null)
                {
                    // The old entry is hidden first so its highlight and edit box binding are gone
                    // before the new entry binds.
                    mActiveLinkInfo.Hide();
                }

                if (selected != null)
                {
                    txtCustom.IsEnabled = true;
                    selected.Show();
                }
                else
                {
                    // With nothing selected the edit box is disabled, and Hide has already cleared
                    // its binding if an entry was active.
                    txtCustom.IsEnabled = false;
                }
                mActiveLinkInfo = selected;
            }
        }

        /// <summary>
        /// Handle the event fired when the OK button is clicked.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Edits reach the context's settings only here, copied property by property for the
            // listed entries.
            copySettings(mCopiedSettings, mContext.DirectProjectSettings);
            // Setting DialogResult closes a window shown with ShowDialog and reports true to the
            // caller.
            DialogResult = true;
        }

        /// <summary>
        /// Perform set replacements on a sample format with the given function.
        /// </summary>
        /// <param name="format">The format to perform replacements on.</param>
        /// <param name="replacementFunction">The function to call on each replacement.</param>
        /// <returns>The format with replacements applied.</returns>
        static private string performReplacements(string format, Func<string, string> replacementFunction)
        {
            // Line breaks are reduced to single \n characters before any index is computed, so
            // CRLF never splits across positions.
            StringBuilder builder = new StringBuilder(format.Replace("\r\n", "\n"));
            // Starts at -1 so the first search begins at index 0.
            int curIndex = -1;
            // Each pass resumes one past the last '{' found. Text just inserted there is therefore
            // scanned again, and a '{' that cannot be used is simply stepped over.
            while ((curIndex = findInStringBuilder(builder, '{', curIndex + 1)) != -1)
            {
                bool reduceIndex = false;
                // A '{' in the last position cannot open a placeholder and stays as it is.
                if (curIndex < builder.Length - 1)
                {
                    // The search starts at the '{' itself, which never matches '}', so a found
                    // brace is always after curIndex and -1 means there is no closing brace.
                    int endIndex = findInStringBuilder(builder, '}', curIndex);
                    if (endIndex > curIndex)
                    {
                        // Worked example: in "Page {X}" the braces sit at 5 and 7, which gives
                        // length 3 and path "X".
                        int actualLength = endIndex - curIndex + 1;
                        string path = builder.ToString(curIndex + 1, actualLength - 2);
                        // A nested '{' means this brace is not a placeholder. It is skipped, and
                        // the inner '{' is tried on a later pass.
                        if (path.IndexOf('{') == -1)
                        {
                            //Clean it of white space.
                            path = path.Replace(" ", "").Replace("\t", "").Replace("\r", "").Replace("\n", "");
                            // Once spaces, tabs and line breaks are removed, "{ X }" asks for the
                            // same placeholder as "{X}". A null answer means the placeholder is
                            // unknown and leaves the text untouched.
                            string cellReplacement = replacementFunction.Invoke(path);
                            if (cellReplacement != null)
                            {
                                // The whole braced span, braces included, is replaced, so "Page
                                // {X}" with the answer "3" becomes "Page 3".
                                builder.Remove(curIndex, actualLength);
                                builder.Insert(curIndex, replacementFunction.Invoke(path));
                            }
                        }
                    }
                }
                if (reduceIndex)
                {
                    curIndex = curIndex - 1;
                }
                else
                {
                    curIndex = curIndex;
                }
            }

            // With no '{' at all the text comes back unchanged apart from the line break
            // normalization.
            return builder.ToString();
        }

        /// <summary>
        /// Find the first index of a character in a string builder starting at the given index.
        /// </summary>
        /// <param name="builder">The builder to search for the character in.</param>
        /// <param name="c">The character to search for.</param>
        /// <param name="startIndex">The index to start searching at.</param>
        /// <returns>The index where the character was found. -1 is returned if the character is not found.</returns>
        static private int findInStringBuilder(StringBuilder builder, char c, int startIndex)
        {
            int i;

            // A startIndex at or past the end returns -1 without looking at any character.
            for (i = startIndex; i < builder.Length; i++)
            {
                if (builder[i] == c)
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion

        #region LinkInfo (nested class)
        /// <summary>
        /// Information linking a custom text property to the sample text blocks that display it.
        /// </summary>
        private class LinkInfo
        {
            /// <summary>
            /// Shared by all entries and painted behind the samples of the selected entry.
            /// </summary>
            static private readonly Brush HighlightBrush;

            private CustomTextDialog mDialog;
            private string mName;
            /// <summary>
            /// Two-way binding handed to the edit box, whose path also serves as the property name
            /// that copySettings uses.
            /// </summary>
            private Binding mBinding;
            private TextBlock[] mTextBlocks;
            /// <summary>
            /// Sample panel holding this entry's blocks and the panel hidden while this entry is
            /// shown. Both stay null if the blocks sit in neither panel.
            /// </summary>
            private StackPanel mOwnerPanel;
            private StackPanel mOtherPanel;

            #region initialize
            [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
            static LinkInfo()
            {
                SolidColorBrush brush = new SolidColorBrush();
                // Sets the color through the system highlight color resource key, then fades the
                // brush to 20% opacity.
                brush.SetValue(SolidColorBrush.ColorProperty, new DynamicResourceExtension(SystemColors.HighlightColorKey).ProvideValue(null));
                brush.Opacity = .2;
                CustomTextDialog.LinkInfo.HighlightBrush = brush;
            }

            /// <summary>
            /// Create a new object.
            /// </summary>
            /// <param name="dialog">The dialog this link info is associated with.</param>
            /// <param name="property">The name of the property on DirectProjectSettings this link info handles.</param>
            /// <param name="name">The name to display for this association.</param>
            /// <param name="textBlocks">The actual blocks of text.</param>
            public LinkInfo(CustomTextDialog dialog, string property, string name, params TextBlock[] textBlocks)
                : this(dialog, property, name, null, textBlocks)
            {
            }

            /// <summary>
            /// Create a new object with a converter.
            /// </summary>
            /// <param name="dialog">The dialog this link info is associated with.</param>
            /// <param name="property">The name of the property on DirectProjectSettings this link info handles.</param>
            /// <param name="name">The name to display for this association.</param>
            /// <param name="converter">The converter to apply to the output.</param>
            /// <param name="textBlocks">The actual blocks of text.</param>
            public LinkInfo(CustomTextDialog dialog, string property, string name, IValueConverter converter, params TextBlock[] textBlocks)
            {
                mDialog = dialog;
                mName = name;
                // With the PropertyChanged trigger, every keystroke in the edit box is written to
                // the working copy immediately.
                mBinding = new Binding(property);
                mBinding.Mode = BindingMode.TwoWay;
                mBinding.Source = dialog.mCopiedSettings;
                mBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                mTextBlocks = textBlocks;

                foreach(TextBlock block in mTextBlocks)
                {
                    // Each sample block gets its own one-way binding to the same property, so it
                    // reads the value but never writes back.
                    Binding realBinding = new Binding(property);
                    realBinding.Mode = BindingMode.OneWay;
                    realBinding.Source = dialog.mCopiedSettings;
                    realBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    if (converter != null)
                    {
                        // The application context is passed as the converter parameter, which
                        // RealReplacementConverter needs for its sample values.
                        realBinding.Converter = converter;
                        realBinding.ConverterParameter = dialog.mContext;
                    }
                    block.SetBinding(TextBlock.TextProperty, realBinding);
                    // The hand cursor marks the sample as clickable, since clicking it selects
                    // this entry.
                    block.Cursor = Cursors.Hand;

                    // Only the first block decides the owner panel, so all blocks of one entry are
                    // expected in the same panel.
                    if (mOwnerPanel == null)
                    {
                        DependencyObject curControl = block;
                        // Climbs StackPanel ancestors until it reaches one of the two sample
                        // panels or the tree runs out.
                        while (curControl != dialog.pnlSpec 
                            &&  curControl != dialog.pnlRequirementReport
                            && curControl != null)
                        {
                            curControl = TreeUtility.FindAncestor<StackPanel>(curControl);
                         }
                        mOwnerPanel = curControl as StackPanel;
                        if (mOwnerPanel == dialog.pnlRequirementReport)
                        {
                            mOtherPanel = dialog.pnlSpec;
                        }
                        else if (mOwnerPanel == dialog.pnlSpec)
                        {
                            mOtherPanel = dialog.pnlRequirementReport;
                        }
                    }

                    // Every block, not just the first, selects this entry when clicked.
                    block.MouseLeftButtonUp += new MouseButtonEventHandler(textBlock_MouseLeftButtonUp);
                }
            }
            #endregion

            #region event handler
            /// <summary>
            /// Handle the event fired when the mouse button is released from a text block.
            /// </summary>
            /// <param name="sender">The sender of the event.</param>
            /// <param name="e">The arguments for the event.</param>
            void textBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
                // The click counts only if the pointer is still inside the block's rendered area
                // when the button is released.
                TextBlock block = (TextBlock)e.Source;
                Rect renderBounds = new Rect(0, 0, block.RenderSize.Width, block.RenderSize.Height);
                if (renderBounds.Contains(e.GetPosition(block)))
                {
                    // Changing the selection raises SelectionChanged, which runs update and shows
                    // this entry.
                    mDialog.lstTexts.SelectedItem = this;
                }

            }
            #endregion

            #region public property
            /// <summary>
            /// The binding used to connect the text box to other controls.
            /// </summary>
            public Binding Binding
            {
                get { return mBinding; }
            }

            /// <summary>
            /// The actual UI elements displaying this text.
            /// </summary>
            public TextBlock[] TextBlocks
            {
                get { return mTextBlocks; }
            }

            /// <summary>
            /// Name of the property this link info refers to.
            /// </summary>
            public string PropertyName
            {
                // Read from the binding path, so it is exactly the property name passed to the
                // constructor.
                get { return mBinding.Path.Path; }
            }
            #endregion

            #region public operation
            /// <summary>
            /// Show the UI elements for this link info.
            /// </summary>
            public void Show()
            {
                // Switches the preview to this entry's panel. With no owner panel, the current
                // panel stays as it is.
                if (mOtherPanel != null)
                {
                    mOtherPanel.Visibility = Visibility.Collapsed;
                }
                if (mOwnerPanel != null)
                {
                    mOwnerPanel.Visibility = Visibility.Visible;
                }
                foreach (TextBlock block in mTextBlocks)
                {
                    block.Background = HighlightBrush;
                }
                // Points the edit box at this entry's property in the working copy, replacing any
                // previous binding.
                mDialog.txtCustom.SetBinding(TextBox.TextProperty, mBinding);
            }

            /// <summary>
            /// Hide the UI elements for this link info.
            /// </summary>
            public void Hide()
            {
                foreach (TextBlock block in mTextBlocks)
                {
                    // Clearing the local value removes the highlight and restores the default
                    // background.
                    block.ClearValue(TextBlock.BackgroundProperty);
                }
                // Clearing the text property drops the binding, so later typing cannot reach this
                // entry's property.
                mDialog.txtCustom.ClearValue(TextBox.TextProperty);
            }
            #endregion

            #region override
            /// <summary>
            /// Get a string representation of this object.
            /// </summary>
            /// <returns>A string representation of this object.</returns>
            public override string ToString()
            {
                // The list box shows this display name for each entry.
                return mName;
            }
            #endregion
        }
        #endregion

        #region AnnotationConverter (nested class)
        /// <summary>
        /// Pretty-printing converter for annotations.
        /// </summary>
        private class AnnotationConverter : IValueConverter
        {
            #region IValueConverter Members

            /// <summary>
            /// Convert the given text into something to use for display purposes.
            /// </summary>
            /// <param name="value">The value to convert.</param>
            /// <param name="targetType">The type to convert to.</param>
            /// <param name="parameter">Any additional parameter.</param>
            /// <param name="culture">The culture to use when performing the conversion.</param>
            /// <returns>The converted value.</returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Non-string values give Binding.DoNothing, so the block keeps its current text.
                string str = value as string;
                if (str != null)
                {
                    // A leading space is added only to non-empty text that does not already start
                    // with whitespace. For example, "new" shows as " new", while "" and " new"
                    // stay as they are.
                    if (str.Length != 0 && !char.IsWhiteSpace(str[0]))
                    {
                        str = " " + str;
                    }
                    return str;
                }
                
                return Binding.DoNothing;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The samples bind one-way, so this is not used by the bindings in this dialog.
                return Binding.DoNothing;
            }

            #endregion
        }
        #endregion

        #region RealReplacementConverter (nested class)
        /// <summary>
        /// Converter that applies sample replacement values to a format.
        /// </summary>
        private class RealReplacementConverter : IValueConverter
        {
            #region IValueConverter Members

            /// <summary>
            /// Convert the given text into something to use for display purposes.
            /// </summary>
            /// <param name="value">The value to convert.</param>
            /// <param name="targetType">The type to convert to.</param>
            /// <param name="parameter">Any additional parameter.</param>
            /// <param name="culture">The culture to use when performing the conversion.</param>
            /// <returns>The converted value.</returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                string str = value as string;
                ApplicationContext context = parameter as ApplicationContext;
                // Both the text and an ApplicationContext parameter are required; without either,
                // the block keeps its current text.
                if (str != null && context != null)
                {
                    return ConvertText(str, context);
                }
                return Binding.DoNothing;
            }

            /// <summary>
            /// Convert the text given using replacements from the application.
            /// </summary>
            /// <param name="text">The text to convert.</param>
            /// <param name="context">The application context to use in performing the conversion.</param>
            /// <returns>The converted text.</returns>
            protected virtual string ConvertText(string text, ApplicationContext context)
            {
                // Each placeholder is looked up with DocumentGenerator.GetReplacementExample, and
                // a null result leaves that placeholder's text in place.
                return performReplacements(text, (replacement) =>
                {
                    return DocumentGenerator.GetReplacementExample(replacement, context);
                });
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }

            #endregion
        }
        #endregion

        #region RelatedSectionConverter (nested class)
        /// <summary>
        /// Converter that will present a sample of a related section list entry with the given page number
        /// and projected related section name.
        /// </summary>
        private class RelatedSectionConverter : RealReplacementConverter
        {
            private bool mEnablePageNumber;
            private string mSectionName;
            private string mPageNumber;

            /// <summary>
            /// Create a new object.
            /// </summary>
            /// <param name="enablePageNumber">True if the page number should be shown.</param>
            /// <param name="sectionName">The sample name of the related section.</param>
            /// <param name="pageNumber">The page number to apply with the text.</param>
            public RelatedSectionConverter(bool enablePageNumber, string sectionName, int pageNumber)
            {
                mEnablePageNumber = enablePageNumber;
                mSectionName = sectionName;
                // The page number is turned into text once, using the current culture.
                mPageNumber = pageNumber.ToString(CultureInfo.CurrentCulture);
            }

            /// <summary>
            /// Convert the given format to a real string.
            /// </summary>
            /// <param name="text">The text to convert.</param>
            /// <param name="context">The application context.</param>
            /// <returns>The converted text.</returns>
            protected override string ConvertText(string text, ApplicationContext context)
            {
                return performReplacements(text, (replacement) =>
                {
                    // Placeholders are compared case-insensitively with the two resource names,
                    // after performReplacements has removed the whitespace.
                    if (String.Compare(replacement, Properties.Resources.Replacement_RelatedSection_Section, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return mSectionName;
                    }
                    if (String.Compare(replacement, Properties.Resources.Replacement_RelatedSection_Page, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // With page numbers disabled the page placeholder becomes empty, so the
                        // stored number never appears.
                        return mEnablePageNumber ? mPageNumber : String.Empty;
                    }
                    // Any other placeholder returns null and stays as typed, because this override
                    // does not fall back to the base class examples.
                    return null;
                });
            }
        }
        #endregion
    }
}
