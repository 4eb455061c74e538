/*
 * Writes a requirements report into a rich-edit document. The constructor first settles the item
 * tree, building it from the project's categories when none is given, and sorts the chosen columns
 * into detail-table columns or the id and description switches. AddDocumentStylesCore then
 * registers the report's paragraph styles, and AppendDocumentCore writes the section headers
 * followed by every group and requirement. When a baseline snapshot is given, every item is first
 * tagged as added, changed, deleted or normal, and appendRequirement turns those tags into markup
 * while recording each change range in mChanges. Bookmarks for the ranges are created only after
 * all text is written, and the navigation overrides then read mChanges by index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis;

// Analysis disable CheckNamespace

namespace Ralbevio.LannoRex.Dna.UI
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal class RequirementReportGenerator : DocumentGenerator
    {
        /// <summary>
        /// Names of the report's own paragraph styles. AddDocumentStylesCore registers them under
        /// these names and the writing code looks them up by the same names, so any rename must be
        /// made in both places.
        /// </summary>
        const string RequirementNameStyleName = "REQUIREMENTNAME¢";
        const string RequirementDescriptionStyleName = "REQUIREMENTDESCRIPTION¢";
        const string DetailLineStyleName = "DETAILLINE¢";
        const string GroupStyleName = "GROUP¢";
        static readonly Color GroupColor = Color.FromArgb(64, 64, 64);
        /// <summary>
        /// Indentation is in twips. At nesting level n the requirement name starts at n × 144 and
        /// its description and detail table start 180 further in, so level 2 gives 288 and 468.
        /// </summary>
        const int IndentationAmount = 144; // 1/10 inch
        const int DescriptionIndentationAmount = 180; // 1/8 inch
        /// <summary>
        /// Border widths are in twips and are passed through TwipsToPoints before being assigned to
        /// a cell border.
        /// </summary>
        const int DetailLineBorderThickness = 20; // twips
        const int GroupBorderThickness = 40; // twips
        /// <summary>
        /// Top spacing for the group and requirement-name paragraph styles, in the same twip units
        /// as the indents.
        /// </summary>
        const int GroupNameTopSpacing = 0;
        const int RequirementNameTopSpacing = 144; // 1/10 inch

        /// <summary>
        /// Kept only so CreateClone can rebuild a generator with the same column choice.
        /// </summary>
        private IEnumerable<RequirementReportColumn> mOriginalColumns;
        /// <summary>
        /// Holds only the columns that become detail-table cells (Name, Id and Description are
        /// excluded). A column's index here is its cell index in every table and the value stored
        /// in ChangedColumnIndexes.
        /// </summary>
        private List<ColumnInfo> mColumns;
        /// <summary>
        /// Next number used for a change bookmark. AppendDocumentCore resets it to 10 on each run.
        /// </summary>
        private int mNextId;
        /// <summary>
        /// Document offset where the requirement now being written begins. The page-break check
        /// measures from it, and it moves forward after each requirement.
        /// </summary>
        private int mRequirementStartPosition;
        private RequirementReportItem[] mItems;
        /// <summary>
        /// Number of groups and requirements at every nesting depth. It is the progress
        /// denominator, and when it is zero AppendDocumentCore writes nothing.
        /// </summary>
        private int mItemCount;
        /// <summary>
        /// Set when an Id or Description column was chosen. These become the id prefix on the name
        /// line and the description paragraph instead of table cells.
        /// </summary>
        private bool mShowId;
        private bool mShowDescription;
        private DirectProjectSettings mSettings;
        /// <summary>
        /// Null for a plain report. When set, it switches on comparison tagging, markup and change
        /// tracking.
        /// </summary>
        private SnapshotProjectInfo mBaselineInfo;
        private SpecOptions mOptions;
        private RequirementComparisonOptions mComparisonOptions;
        /// <summary>
        /// Stays null unless a baseline is present. Entries are added as the document grows, so
        /// their start positions rise in order.
        /// </summary>
        private List<MarkupDocumentChangeInfo> mChanges;

        /// <summary>
        /// Checks the required arguments, freezes the item tree into an array and counts it, then
        /// builds table columns from the chosen list. For example, choosing Id, Name, Priority and
        /// Description yields one table column (Priority) with mShowId and mShowDescription set.
        /// </summary>
        public RequirementReportGenerator
            (Project project,
            ProjectStorage storage,
            DirectProjectSettings settings,
            SpecOptions options,
            RequirementComparisonOptions comparisonOptions,
            IEnumerable<RequirementReportColumn> columns,
            IEnumerable<RequirementReportItem> items,
            Snapshot baseline)
            : base(project, storage)
        {
            if (columns == null)
                throw new ArgumentNullException("columns");

            if (settings == null)
                throw new ArgumentNullException("settings");
            // report must contain all requirements in all cases, otherwise when a heading
            // is deleted the requirements go away also.
            if (items == null)
                items = getCategorizedRequirements(project);

            if (options == null)
                throw new ArgumentNullException("options");

            // Comparison options are needed only when a baseline exists; a plain report accepts
            // null.
            if (baseline != null)
            {
                if (comparisonOptions == null)
                    throw new ArgumentNullException("comparisonOptions");
            }

            mSettings = settings;
            mItems = items.ToArray();
            if (baseline != null)
                mBaselineInfo = baseline.CreateProjectInfo();
            mOptions = options;
            mComparisonOptions = comparisonOptions;
            // countItems adds to mItemCount rather than resetting it, so it must run exactly once
            // per instance, after mItems is set.
            countItems(mItems);

            mOriginalColumns = columns;

            mColumns = new List<ColumnInfo>();

            // A null info means a Name, Id or Description column. Id and Description become
            // switches; the name is always printed as the requirement heading, so its column needs
            // no handling.
            foreach (var column in columns)
            {
                var info = createInfoForColumn(column);

                if (info != null)
                    mColumns.Add(info);
                else if (column.Prototype != null)
                {
                    if (column.Prototype.PropertyName == "Id")
                        mShowId = true;
                    else if (column.Prototype.PropertyName == "Description")
                        mShowDescription = true;
                }
            }

            // The settings can force descriptions on even when no Description column was chosen.
            mShowDescription |= mSettings.AlwaysShowRequirementDescriptions;
        }

        protected override PageSetupInfo PageSetup
        {
            get { return Project.ReportPageSetup; }
        }

        /// <summary>
        /// Printable width in twips. For landscape the page height is taken as the width, so a
        /// 12240 × 15840 page with 1440 margins gives 9360 in portrait and 12960 in landscape.
        /// </summary>
        private float PageWidth
        {
            get
            {
                float pageWidth;

                if (PageSetup.IsLandscape)
                    pageWidth = PageSetup.PageHeight;
                else
                    pageWidth = PageSetup.PageWidth;

                return pageWidth - PageSetup.LeftMargin - PageSetup.RightMargin;
            }
        }

        private float PageWidthD
        {
            get { return DocumentUtility.TwipsToDocumentUnits(PageWidth); }
        }

        // here we leave a minimum space for all columns
        private float MaxIndentationAmount
        {
            // Caps any indent so each table column keeps at least 14.4 twips. With 9360 of width
            // and 3 columns the cap is 9316.8.
            get { return PageWidth - (14.4f * mColumns.Count); } // 14.4 twips == 1/100 inch
        }

        protected override string DocumentTitle
        {
            get { return mSettings.RequirementReportTitle; }
        }

        /// <summary>
        /// The report is not treated as a two-document comparison even when a baseline is set.
        /// Differences are marked inline in this one document instead.
        /// </summary>
        protected override bool IsComparisonDocument
        {
            get { return false; }
        }

        protected override string SourceDocumentName
        {
            get { return mSettings.RequirementReportTitle; }
        }

        protected override string SourceSnapshotName
        {
            get { return String.Empty; }
        }

        protected override string ComparisonDocumentName
        {
            get { return null; }
        }

        /// <summary>
        /// Reports zero when no comparison has been generated.
        /// </summary>
        public override int ChangeCount
        {
            get
            {
                if (mChanges != null)
                    return mChanges.Count;

                return 0;
            }
        }

        protected override bool IncludeTitlePage
        {
            get { return mSettings.IncludeRequirementTitlePage; }
        }

        /// <summary>
        /// Bookmark names are filled in at the end of AppendDocumentCore, so they can be read only
        /// after the document has been generated.
        /// </summary>
        public override string GetChangeBookmarkName(int index)
        {
            if (mChanges != null)
                return mChanges[index].BookmarkName;

            return base.GetChangeBookmarkName(index);
        }

        /// <summary>
        /// Selects the change's range and scrolls the editor to the physical layout Y of its start.
        /// This needs mChanges from a comparison run.
        /// </summary>
        protected override void SelectChangeCore(DocumentEditor editor, int changeIndex)
        {
            editor.Editor.Select(mChanges[changeIndex].Start, mChanges[changeIndex].Length);
            var bounds = editor.Editor.GetLayoutPhysicalBoundsFromPosition(mChanges[changeIndex].Start);
            editor.ScrollTo(bounds.Y);
        }

        /// <summary>
        /// Scans backward and returns the last change that starts at or before the position. With
        /// starts 100, 250 and 400, position 300 returns 1 and position 50 returns -1. This relies
        /// on the starts rising in order.
        /// </summary>
        public override int FindChangeIndexBefore(DevExpress.XtraRichEdit.API.Native.DocumentPosition documentPosition)
        {
            for (int i = mChanges.Count - 1; i >= 0; i--)
            {
                if (mChanges[i].Start <= documentPosition)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// The clone reuses the already resolved item array, so it does not rebuild the category
        /// tree. It also recreates the baseline info from the same snapshot.
        /// </summary>
        protected override DocumentGenerator CreateClone(ProjectStorage newStorage)
        {
            return
                mBaselineInfo != null ?
                new RequirementReportGenerator(Project, newStorage, mSettings, mOptions, mComparisonOptions, mOriginalColumns, mItems, mBaselineInfo.Snapshot) :
                new RequirementReportGenerator(Project, newStorage, mSettings, mOptions, mComparisonOptions, mOriginalColumns, mItems, null);
        }

        /// <summary>
        /// Sets up the section, tags the items, and writes them starting from level 0. Comparison
        /// preparation uses the first 10 percent of progress and writing uses the rest; a plain
        /// report spends all of its progress on writing.
        /// </summary>
        protected override void AppendDocumentCore(double progressAmount)
        {
            if (mItemCount == 0)
                return;

            // Bookmark numbering starts again at 10 on every generation, so each run produces the
            // same names.
            mNextId = 10;

            // The section and its header table are set up before any body text, so the column
            // headers repeat on every page.
            createSection();

            AnnotatedRequirementReportItem[] items;
            double itemsStartPercent;

            if (mBaselineInfo != null)
            {
                mChanges = new List<MarkupDocumentChangeInfo>();
                // These tables map each displayed property to its mColumns index, so compareItems
                // can report which visible cells changed.
                var standardColumnIndexTable = new Dictionary<ColumnPrototype, int>();
                var customColumnIndexTable = new Dictionary<ICustomPropertyInfo, int>();

                for (int i = 0; i < mColumns.Count; i++)
                {
                    if (mColumns[i].Column.CustomProperty == null)
                        standardColumnIndexTable[mColumns[i].Column.Prototype] = i;
                    else
                        customColumnIndexTable[mColumns[i].Column.CustomProperty] = i;
                }

                int itemCount = 0;
                // itemCount is passed by reference so nested groups keep adding to one running
                // total for progress.
                var itemList = prepareItems(mItems, ref itemCount, standardColumnIndexTable, customColumnIndexTable, 0, 10);

                if (mBaselineInfo != null && mComparisonOptions.IncludeDeletedRequirements)
                {
                    // A baseline requirement whose id is missing from the project is appended at
                    // top level as Deleted. Its item has no original requirement and no sub-items,
                    // so these always print last, after the live tree.
                    foreach (var oldRequirement in mBaselineInfo.Requirements)
                    {
                        if (!Project.Requirements.ContainsId(oldRequirement.Id))
                        {
                            itemList.Add(
                                new AnnotatedRequirementReportItem
                                {
                                    Item = new RequirementReportItem(oldRequirement),
                                    State = RequirementState.Deleted
                                });
                        }
                    }
                }

                items = itemList.ToArray();
                itemsStartPercent = 10;
            }
            else
            {
                // Without a baseline every item is Normal and no change list exists.
                items = createAnnotatedBasicItems(mItems);
                itemsStartPercent = 0;
            }

            // Print layout is required because getPageNumber reads pages only from a
            // PrintLayoutView; in any other view it returns null and no page breaks are adjusted.
            Editor.ActiveViewType = DevExpress.XtraRichEdit.RichEditViewType.PrintLayout;

            // used to determine page number of each requirement
            mRequirementStartPosition = Editor.Document.Range.End.ToInt();

            appendItems(items, 0, itemsStartPercent, progressAmount - itemsStartPercent);

            // since this is where we know bookmarks have stopped being added,
            // mark all the bookmarks so that the app can find them later.
            if (mChanges != null)
            {
                foreach (var change in (IEnumerable<MarkupDocumentChangeInfo>)mChanges)
                {
                    // Bookmarks are numbered in the order the changes were added (Bookmark_10,
                    // Bookmark_11 and so on). The stored name is what GetChangeBookmarkName
                    // returns.
                    change.BookmarkName = Editor.Document.CreateBookmark(change.Start, change.Length, getNextBookmarkName()).Name;
                }
            }
        }

        /// <summary>
        /// XmlConvert formats the number without regard to culture. The post-increment makes each
        /// call return a new name.
        /// </summary>
        private string getNextBookmarkName()
        {
            return "Bookmark_" + XmlConvert.ToString(mNextId++);
        }

        /// <summary>
        /// Builds the annotated tree in the same shape as the input. Requirements found in the
        /// baseline by id are compared, those not found are Added, and group items stay Normal but
        /// recurse into their children.
        /// </summary>
        private List<AnnotatedRequirementReportItem> prepareItems(
            IEnumerable<RequirementReportItem> originals,
            ref int itemCount,
            Dictionary<ColumnPrototype, int> standardColumnIndexTable,
            Dictionary<ICustomPropertyInfo, int> customColumnIndexTable,
            double progressStart, double progressAmount)
        {
            var result = new List<AnnotatedRequirementReportItem>();

            foreach (var original in originals)
            {
                AnnotatedRequirementReportItem item;

                if (original.IsRequirement)
                {
                    item = new AnnotatedRequirementReportItem { Item = original };

                    IRequirementInfo oldRequirement;

                    if (mBaselineInfo.Requirements.TryGetById(original.Requirement.Id, out oldRequirement))
                    {
                        item.OriginalRequirement = oldRequirement;
                        compareItems(original.Requirement, oldRequirement, standardColumnIndexTable, customColumnIndexTable, item);
                    }
                    else
                    {
                        item.State = RequirementState.Added;
                    }
                }
                else
                {
                    item = new AnnotatedRequirementReportItem { Item = original, State = RequirementState.Normal };
                }

                if (original.IsGroup)
                {
                    item.SubItems = prepareItems(
                        original.GetSubItems(),
                        ref itemCount, standardColumnIndexTable, customColumnIndexTable,
                        progressStart, progressAmount);
                }

                result.Add(item);

                itemCount++;
                // Progress advances in proportion to items handled so far. For example, with
                // progressAmount 10 and mItemCount 40, the eighth item puts progress at 0 + 10 /
                // 40 × 8 = 2.
                Progress = progressStart + (progressAmount / mItemCount) * itemCount;
            }

            return result;
        }

        /// <summary>
        /// Starts at Normal and becomes Changed on the first difference in any standard or custom
        /// property. It records text diffs for the name and description and the table indexes of
        /// changed displayed columns.
        /// </summary>
        private void compareItems(IRequirementInfo newRequirement, IRequirementInfo oldRequirement,
            Dictionary<ColumnPrototype, int> standardColumnIndexTable,
            Dictionary<ICustomPropertyInfo, int> customColumnIndexTable,
            AnnotatedRequirementReportItem annotation)
        {
            annotation.State = RequirementState.Normal;

            var changedIndexes = new List<int>(mColumns.Count);

            // Every known prototype is compared, not only the displayed ones. A requirement can
            // therefore be Changed with no visible diff, and appendRequirement then marks its name
            // position instead.
            foreach (var prototype in ColumnHelper.ColumnTable.Values)
            {
                var newValue = ColumnHelper.GetColumnValue(newRequirement, prototype);
                var oldValue = ColumnHelper.GetColumnValue(oldRequirement, prototype);

                if (!valuesAreEqual(newValue, oldValue))
                {
                    annotation.State = RequirementState.Changed;

                    // Name and description are never table columns, so their differences are kept
                    // as text diffs to be marked inside the printed text.
                    if (prototype.PropertyName == "Name")
                    {
                        annotation.NameChanges = getTextChanges(
                            oldValue as string, // maybe null
                            newValue as string); // maybe null
                    }
                    else if (prototype.PropertyName == "Description")
                    {
                        annotation.DescriptionChanges = getTextChanges(
                            oldValue as string, // maybe null
                            newValue as string); // maybe null
                    }
                    else
                    {
                        int index;

                        if (standardColumnIndexTable.TryGetValue(prototype, out index))
                            changedIndexes.Add(index);
                    }
                }
            }

            // Custom properties are compared with each definition's own CompareValues, where
            // nonzero means different. Only definitions that are displayed contribute a column
            // index.
            foreach (var definition in Project.CustomPropertyDefinitions)
            {
                var newValue = newRequirement.GetCustomProperty(definition);
                var oldValue = oldRequirement.GetCustomProperty(definition);

                if (definition.CompareValues(newValue, oldValue) != 0)
                {
                    annotation.State = RequirementState.Changed;

                    int index;

                    if (customColumnIndexTable.TryGetValue(definition, out index))
                        changedIndexes.Add(index);
                }
            }

            annotation.ChangedColumnIndexes = changedIndexes.ToArray();
        }

        /// <summary>
        /// Either side may be null when a name or description is missing in one version.
        /// </summary>
        private static IList<ChangeInfo> getTextChanges(string x, string y)
        {
            return DifferenceAnalyzer.AnalyzeTextOnly(x, y);
        }

        /// <summary>
        /// Two nulls are equal and a single null is unequal. Otherwise the new value's Equals
        /// decides, so boxed numbers such as 5 and 5 compare equal by value.
        /// </summary>
        private static bool valuesAreEqual(object x, object y)
        {
            if (x == null)
            {
                return y == null;
            }
            else if (y == null)
            {
                return false;
            }
            else
            {
                // as objects they should have a consistent way to compare
                return x.Equals(y);
            }
        }

        /// <summary>
        /// Wraps every item as Normal, keeping the group nesting, with no comparison data.
        /// </summary>
        private AnnotatedRequirementReportItem[] createAnnotatedBasicItems(IEnumerable<RequirementReportItem> originals)
        {
            var result = new List<AnnotatedRequirementReportItem>();

            foreach (var original in originals)
            {
                var item = new AnnotatedRequirementReportItem { Item = original, State = RequirementState.Normal };

                if (original.IsGroup)
                    item.SubItems = createAnnotatedBasicItems(original.GetSubItems());

                result.Add(item);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Recursively counts both group items and requirements.
        /// </summary>
        private void countItems(IEnumerable<RequirementReportItem> items)
        {
            foreach (RequirementReportItem item in items)
            {
                mItemCount++;
                if (item.IsGroup)
                    countItems(item.GetSubItems());
            }
        }

        /// <summary>
        /// Builds the default tree. Requirements without a category come first, sorted by id,
        /// followed by the category hierarchy from the project's root subcategories.
        /// </summary>
        private static IEnumerable<RequirementReportItem> getCategorizedRequirements(Project project)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            var categoryCache = new Dictionary<long, List<Requirement>>();
            var unmatchedRequirements = new List<Requirement>();

            // Requirements are bucketed by category id so each category's list is built in a
            // single pass over all requirements.
            foreach (var requirement in project.Requirements)
            {
                if (requirement.Category != null)
                {
                    List<Requirement> requirementList;

                    if (!categoryCache.TryGetValue(requirement.Category.Id, out requirementList))
                    {
                        requirementList = new List<Requirement>();
                        categoryCache.Add(requirement.Category.Id, requirementList);
                    }

                    requirementList.Add(requirement);
                }
                else
                {
                    unmatchedRequirements.Add(requirement);
                }
            }

            // Both the uncategorized list and each category list are sorted by ascending id, so
            // requirement ids 7, 2 and 5 print as 2, 5 and 7.
            unmatchedRequirements.Sort(
                delegate(Requirement a, Requirement b)
                {
                    return a.Id.CompareTo(b.Id);
                });

            foreach (var value in categoryCache.Values)
            {
                value.Sort(
                    delegate(Requirement a, Requirement b)
                    {
                        return a.Id.CompareTo(b.Id);
                    });
            }

            var result = new List<RequirementReportItem>();

            foreach (var requirement in unmatchedRequirements)
            {
                result.Add(new RequirementReportItem(requirement));
            }

            result.AddRange(getCategorizedSubItems(project.RootSubcategories, categoryCache));
            return result;
        }

        /// <summary>
        /// For each category, its own requirements are added at the current level, followed by a
        /// group item whose sub-items are built from its subcategories. A category with no
        /// requirements still produces a group.
        /// </summary>
        private static IEnumerable<RequirementReportItem> getCategorizedSubItems(ReferenceTargetCollection<Category, Category> items, Dictionary<long, List<Requirement>> categoryRequirementLists)
        {
            var result = new List<RequirementReportItem>();

            foreach (var item in items)
            {
                List<Requirement> requirementList;

                if (categoryRequirementLists.TryGetValue(item.Id, out requirementList))
                {
                    foreach (var requirement in requirementList)
                    {
                        result.Add(new RequirementReportItem(requirement));
                    }
                }

                result.Add(new RequirementReportItem(item.CategoryName,
                    getCategorizedSubItems(item.Subcategories, categoryRequirementLists)));
            }

            return result;
        }

        /// <summary>
        /// With a title page, section 0 holds that page, so the body is section 1 and takes the
        /// report page setup here. Without one, the body is section 0.
        /// </summary>
        private void createSection()
        {
            DevExpress.XtraRichEdit.API.Native.Section section;

            if (IncludeTitlePage)
            {
                section = Editor.Document.Sections[1];
                DocumentUtility.ApplyPageSetupToSection(Editor, section, PageSetup);
            }
            else
            {
                section = Editor.Document.Sections[0];
            }

            CreateHeadersAndFooters(section, mSettings.FooterPageNumberFormat);
            createColumnHeaders(section);
        }

        /// <summary>
        /// Adds a paragraph to the page header and a one-row, no-underline table holding each
        /// column's header text. Its indent of min(cap, 180) lines it up with level-0 detail
        /// tables, whose content starts at 0 + 180.
        /// </summary>
        private void createColumnHeaders(DevExpress.XtraRichEdit.API.Native.Section section)
        {
            if (mColumns.Count > 0)
            {
                var header = section.BeginUpdateHeader();
                header.AppendText(NewLine);

                var range = header.Paragraphs[header.Paragraphs.Count - 1].Range;
                var props = header.BeginUpdateParagraphs(range);
                props.Style = Editor.Document.ParagraphStyles[DetailLineStyleName];
                header.EndUpdateParagraphs(props);

                var table = addTable(header, header.Range.End, Math.Min(MaxIndentationAmount, IndentationAmount * 1.25f), false);

                if (table != null)
                {
                    table.ForEachCell(delegate(DevExpress.XtraRichEdit.API.Native.TableCell cell, int row, int col)
                    {
                        header.InsertText(cell.Range.Start, mColumns[col].Header);
                    });
                }

                section.EndUpdateHeader(header);
            }
        }

        /// <summary>
        /// Walks the annotated tree depth-first. Each group writes its title bar and then its
        /// children one level deeper. The deleted heading is written once per call, just before the
        /// first Deleted requirement at that level.
        /// </summary>
        private void appendItems(IEnumerable<AnnotatedRequirementReportItem> items, int indentationLevel, double progressStart, double progressAmount)
        {
            bool deletedHeadingWritten = false;

            foreach (var item in items)
            {
                if (item.Item.IsRequirement)
                {
                    if (!deletedHeadingWritten && item.State == RequirementState.Deleted)
                    {
                        appendDeletedHeading();
                        deletedHeadingWritten = true;
                    }

                    appendRequirement(item, indentationLevel);
                }
                else
                {
                    appendGroup(item.Item.GroupTitle, indentationLevel);

                    appendItems(item.SubItems, indentationLevel + 1, progressStart, progressAmount);
                }

                // Progress advances by the per-item share of mItemCount after each item.
                Progress += (progressAmount / mItemCount);
            }
        }

        /// <summary>
        /// Appends the configured heading as a Heading 1 paragraph in the deleted-text color.
        /// PerformReplacements is then applied to that line only.
        /// </summary>
        private void appendDeletedHeading()
        {
            var range = AppendFormattedLine(
                mSettings.ReportDeletedItemsHeading,
                props =>
                {
                    props.Reset();
                    props.Style = Editor.Document.CharacterStyles[StyleUtility.DefaultCharacterStyleName];
                    props.ForeColor = MarkupHelper.DeletedTextColor;
                },
                props =>
                {
                    props.Reset();
                    props.Style = GetStandardParagraphStyle(StandardStyleId.Heading1);
                });

            PerformReplacements(Editor.Document, false, range);
        }

        /// <summary>
        /// Draws a group title as a borderless one-row, two-cell table the full width of the page.
        /// The first cell is an empty spacer as wide as the indent, and the second holds the title.
        /// </summary>
        private void appendGroup(string title, int indentationLevel)
        {
            var table = Editor.Document.Tables.Add(Editor.Document.Range.End, 1, 2);

            if (table != null)
            {
                // The title starts where that level's detail content would. At level 1 this is 144
                // + 180 = 324 twips, so the spacer is 324 wide and the title cell takes the
                // remaining PageWidth − 324.
                float leftPositionInTwips = Math.Min((indentationLevel * IndentationAmount) + DescriptionIndentationAmount, MaxIndentationAmount);

                table.Indent = 0;

                float availableWidth = PageWidth - leftPositionInTwips;

                table.ForEachCell(delegate(DevExpress.XtraRichEdit.API.Native.TableCell cell, int row, int column)
                {
                    cell.PreferredWidthType = DevExpress.XtraRichEdit.API.Native.WidthType.Fixed;

                    if (column == 0) // header
                        cell.PreferredWidth = DocumentUtility.TwipsToDocumentUnits(PageWidth - availableWidth);
                    else if (column == 1) // content
                        cell.PreferredWidth = DocumentUtility.TwipsToDocumentUnits(availableWidth);

                    cell.TopPadding = 0;
                    cell.BottomPadding = 0;
                    cell.LeftPadding = 0;
                    cell.RightPadding = 0;

                    cell.Borders.Top.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.None;
                    cell.Borders.Top.LineThickness = 0;
                    cell.Borders.Left.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.None;
                    cell.Borders.Left.LineThickness = 0;
                    cell.Borders.Right.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.None;
                    cell.Borders.Right.LineThickness = 0;

                    var paraProps = Editor.Document.BeginUpdateParagraphs(cell.Range);
                    paraProps.Reset();
                    paraProps.Style = Editor.Document.ParagraphStyles[GroupStyleName];
                    Editor.Document.EndUpdateParagraphs(paraProps);

                    var charProps = Editor.Document.BeginUpdateCharacters(cell.Range);
                    charProps.Reset();
                    charProps.Style = Editor.Document.CharacterStyles[StyleUtility.DefaultCharacterStyleName];
                    // The title cell swaps the Normal style's colors: the text uses Normal's
                    // background color and the cell fill uses Normal's text color, giving an
                    // inverted bar.
                    if (column == 1) // content
                        charProps.ForeColor = DocumentUtility.ToDrawingColor(Project.GetStandardStyle(StandardStyleId.Normal).CharacterFormatting.BackgroundColor.Value);
                    Editor.Document.EndUpdateCharacters(charProps);

                    if (column == 0) // header
                    {
                        cell.Borders.Bottom.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.None;
                        cell.Borders.Bottom.LineThickness = 0;
                    }
                    else if (column == 1) // content
                    {
                        cell.Borders.Bottom.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.None;
                        cell.Borders.Bottom.LineThickness = 0;

                        cell.BackgroundColor = DocumentUtility.ToDrawingColor(Project.GetStandardStyle(StandardStyleId.Normal).CharacterFormatting.TextColor.Value);

                        Editor.Document.InsertText(cell.Range.Start, title);
                    }
                });

                table.SetPreferredWidth(DocumentUtility.TwipsToDocumentUnits(PageWidth), DevExpress.XtraRichEdit.API.Native.WidthType.Fixed);
            }
        }

        /// <summary>
        /// Writes one requirement: the name line with an optional id, an annotation and name diffs;
        /// an optional description; and a detail table with an extra row of old values when
        /// displayed columns changed. It then records change ranges and may push the requirement
        /// onto the next page.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void appendRequirement(AnnotatedRequirementReportItem item, int indentationLevel)
        {
            var requirement = item.Item.Requirement;

            // The name indent and content indent are both capped by MaxIndentationAmount. The name
            // line's indent is converted to document units here, while the content indent stays in
            // twips for addTable.
            float leftPositionInDocumentUnits = DocumentUtility.TwipsToDocumentUnits(Math.Min(indentationLevel * IndentationAmount, MaxIndentationAmount));
            float contentLeftPositionInTwips = Math.Min((indentationLevel * IndentationAmount) + DescriptionIndentationAmount, MaxIndentationAmount);
            int? startPageNo = getPageNumber(mRequirementStartPosition);
            // The offset of the final paragraph mark, where this requirement's text begins.
            // Deleted markup later covers from here to the end.
            int startPosition = Editor.Document.Range.End.ToInt() - 1;

            // Restyles the trailing empty paragraph as the requirement-name paragraph before any
            // text is appended into it.
            FormatText(
                Editor.Document.CreateRange(Editor.Document.Range.End.ToInt() - 1, 1),
                props =>
                {
                    props.Reset();
                    props.Style = Editor.Document.CharacterStyles[StyleUtility.DefaultCharacterStyleName];
                },
                props =>
                {
                    props.Reset();
                    props.Style = Editor.Document.ParagraphStyles[RequirementNameStyleName];
                    props.LeftIndent = leftPositionInDocumentUnits;
                }
                );

            DevExpress.XtraRichEdit.API.Native.DocumentPosition leftEdge;

            // When the id is shown, the annotation point is 3 positions before the end and the
            // name goes in 2 before the end. Both offsets depend on how many characters the
            // resource prefix format places after the id.
            if (mShowId)
            {
                AppendText(String.Format(CultureInfo.CurrentCulture, Properties.Resources.RequirementReport_RequirementIdPrefixFormat, requirement.Id));
                leftEdge = Editor.Document.CreatePosition(Editor.Document.Range.End.ToInt() - 3);
            }
            else
            {
                leftEdge = Editor.Document.CreatePosition(Editor.Document.Range.End.ToInt() - 1);
            }

            // Added and Changed insert a marker at the left edge. Without an id prefix, a plain
            // space keeps the marker apart from the name that follows.
            if (item.State == RequirementState.Added)
            {
                MarkupHelper.InsertAddedAnnotation(Editor, mSettings, leftEdge);

                if (!mShowId)
                    InsertFormattedText(Editor.Document.Range.End, " ", props =>
                    {
                        props.Reset();
                        props.Style = Editor.Document.CharacterStyles[StyleUtility.DefaultCharacterStyleName];
                    });
            }
            else if (item.State == RequirementState.Changed)
            {
                MarkupHelper.InsertChangedAnnotation(Editor, mSettings, leftEdge);

                if (!mShowId)
                    InsertFormattedText(Editor.Document.Range.End, " ", props =>
                    {
                        props.Reset();
                        props.Style = Editor.Document.CharacterStyles[StyleUtility.DefaultCharacterStyleName];
                    });
            }
            else if (item.State == RequirementState.Deleted)
            {
                // A deleted requirement is recorded as a zero-length change at its left edge. The
                // whole block is marked deleted after it has been written.
                mChanges.Add(new MarkupDocumentChangeInfo(leftEdge, 0));
            }


            DevExpress.XtraRichEdit.API.Native.DocumentRange nameRange;
            if (mShowId)
                nameRange = InsertText(Editor.Document.CreatePosition(Editor.Document.Range.End.ToInt() - 2), requirement.Name);
            else
                nameRange = InsertText(Editor.Document.Range.End, requirement.Name);

            // Name diffs are positioned from the start of the freshly inserted name, and each
            // marked range is added to mChanges.
            if (item.State == RequirementState.Changed)
            {
                if (item.NameChanges != null && item.NameChanges.Count > 0)
                {
                    mChanges.AddRange(
                            MarkupHelper.MarkupChangedDocument(Editor.Document, nameRange.Start, item.NameChanges,
                            null, mComparisonOptions.IncludeDeletedText, null, null));
                }
            }

            if (mShowDescription)
            {
                // The description paragraph is written when there is text or when diffs exist, so
                // a description that was removed in this version still shows its deleted text.
                if (!String.IsNullOrEmpty(requirement.Description) ||
                    (item.DescriptionChanges != null && item.DescriptionChanges.Count > 0))
                {
                    var range = AppendFormattedLine(
                        requirement.Description,
                        props =>
                        {
                            props.Reset();
                            props.Style = Editor.Document.CharacterStyles[StyleUtility.DefaultCharacterStyleName];
                        },
                        props =>
                        {
                            props.Reset();
                            props.Style = Editor.Document.ParagraphStyles[RequirementDescriptionStyleName];
                            props.LeftIndent = DocumentUtility.TwipsToDocumentUnits(contentLeftPositionInTwips);
                        });

                    if (item.State == RequirementState.Changed)
                    {
                        if (item.DescriptionChanges != null && item.DescriptionChanges.Count > 0)
                        {
                            mChanges.AddRange(
                                MarkupHelper.MarkupChangedDocument(Editor.Document, range.Start, item.DescriptionChanges,
                                null, mComparisonOptions.IncludeDeletedText, null, null));
                        }
                    }
                }
            }

            // Counts the changed cells actually marked. The fallback annotation below depends on
            // this count rather than the expected number of changes.
            int cellAnnotationCount = 0;

            if (mColumns.Count > 0)
            {
                var table = addTable(Editor.Document, Editor.Document.Range.End, contentLeftPositionInTwips, true);

                if (table != null)
                {
                    bool addOriginalData;

                    if (item.State == RequirementState.Changed &&
                        item.ChangedColumnIndexes != null &&
                        item.ChangedColumnIndexes.Count > 0)
                    {
                        // The second row for old values is added only when displayed columns
                        // changed and the row append succeeds.
                        addOriginalData = table.Rows.Append() != null;
                    }
                    else
                    {
                        addOriginalData = false;
                    }

                    var props = Editor.Document.BeginUpdateParagraphs(table.Range);
                    props.Reset();
                    props.Style = Editor.Document.ParagraphStyles[DetailLineStyleName];
                    Editor.Document.EndUpdateParagraphs(props);

                    var charProps = Editor.Document.BeginUpdateCharacters(table.Range);
                    charProps.Reset();
                    charProps.Style = Editor.Document.CharacterStyles[StyleUtility.DefaultCharacterStyleName];
                    Editor.Document.EndUpdateCharacters(charProps);

                    Action<DevExpress.XtraRichEdit.API.Native.CharacterProperties> propertySetter = null;

                    for (int i= 0; i < mColumns.Count; i++)
                    {
                        string value;

                        if (mColumns[i].Column.Prototype != null)
                            value = ColumnHelper.GetColumnDisplayText(requirement, mColumns[i].Column.Prototype);
                        else
                            value = ColumnHelper.GetColumnDisplayText(requirement, mColumns[i].Column.CustomProperty);

                        var cell = table.Rows[0].Cells[i];

                        // The setter is created once and reuses the shared loop variable i, so on
                        // each call it checks the column being filled at that moment.
                        InsertFormattedText(cell.Range.Start, value, propertySetter ?? (propertySetter = characterProperties =>
                            {
                                if (addOriginalData && item.ChangedColumnIndexes.Contains(i)) // read the index each time, because it changes
                                    characterProperties.BackColor = MarkupHelper.AddedTextBackColor;
                            }));

                        if (addOriginalData && item.ChangedColumnIndexes.Contains(i))
                        {
                            cell.BackgroundColor = MarkupHelper.AddedTextBackColor;
                            cellAnnotationCount++;
                        }

                    }

                    // The old-values row has a top rule and no bottom rule. Only changed cells
                    // receive the original value, marked as deleted, and each change range points
                    // at the new value's cell in the first row.
                    if (addOriginalData)
                    {
                        for (int i = 0; i < mColumns.Count; i++)
                        {
                            var cell = table.Rows[1].Cells[i];

                            cell.Borders.Bottom.LineThickness = 0;
                            cell.Borders.Bottom.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.None;
                            
                            cell.Borders.Top.LineColor = Color.Empty;
                            cell.Borders.Top.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.Single;
                            cell.Borders.Top.LineThickness = DocumentUtility.TwipsToPoints(DetailLineBorderThickness);

                            if (item.ChangedColumnIndexes.Contains(i))
                            {
                                string value;

                                if (mColumns[i].Column.Prototype != null)
                                    value = ColumnHelper.GetColumnDisplayText(item.OriginalRequirement, mColumns[i].Column.Prototype);
                                else
                                    value = ColumnHelper.GetColumnDisplayText(item.OriginalRequirement, mColumns[i].Column.CustomProperty);

                                var newRange = InsertText(cell.Range.Start, value);

                                MarkupHelper.MarkupDeletedText(Editor.Document, newRange);

                                mChanges.Add(
                                    new MarkupDocumentChangeInfo(
                                        table.Rows[0].Cells[i].Range.Start,
                                        table.Rows[0].Cells[i].Range.Length));
                            }
                        }
                    }
                }
            }

            // Now add an annotation on the last row, but only if the nothing else has been annotated in this requirement
            // It's important we use cellAnnoationCount and not the number of expected annotations so that we get correct results.
            if (item.State == RequirementState.Changed)
            {
                // A Changed requirement with no name, description or cell markup would otherwise
                // have nothing to navigate to, so its left edge is recorded instead.
                if ((item.NameChanges == null || item.NameChanges.Count == 0) &&
                    (!mShowDescription || item.DescriptionChanges == null || item.DescriptionChanges.Count == 0) &&
                    cellAnnotationCount == 0)
                {
                    mChanges.Add(new MarkupDocumentChangeInfo(leftEdge, 0));
                }
            }

            // The whole deleted requirement, from its first paragraph mark to the current end, is
            // marked as deleted text.
            if (item.State == RequirementState.Deleted)
            {
                MarkupHelper.MarkupDeletedText(
                    Editor.Document,
                    Editor.Document.CreateRange(startPosition, Editor.Document.Range.End.ToInt() - startPosition));
            }

#pragma warning disable 0162
            // Analysis disable ConditionIsAlwaysFalse
            if (startPageNo != null)
            {
                // If the requirement ends on a later page than it started, a form feed is inserted
                // at its start to move it whole. For example, a start on page 3 and an end on page
                // 4 gets the break. The break is removed again if the requirement still spans
                // pages or now starts past page 4.
                int? endPageNo = getPageNumber(Editor.Document.Range.End.ToInt());

                if (endPageNo != null && endPageNo > startPageNo)
                {
                    // Requirement starts on a new page. Insert a page break.
                    InsertText(Editor.Document.CreatePosition(mRequirementStartPosition), "\f");

                    int? newPageNo = getPageNumber(mRequirementStartPosition + 1);
                    int? oldPageNo = getPageNumber(Editor.Document.Range.End.ToInt());
                    if (newPageNo != null && oldPageNo != null)
                    {
                        if (oldPageNo > newPageNo ||
                            newPageNo > startPageNo + 1)
                        {
                            // Not a new page break, or new page starts too late
                            Editor.Document.Delete(Editor.Document.CreateRange(mRequirementStartPosition, 1));
                        }
                    }
                }
            }
            // Analysis restore ConditionIsAlwaysFalse
#pragma warning restore 0162

            AppendLine();
            // The next requirement begins after the paragraph just appended.
            mRequirementStartPosition = Editor.Document.Range.End.ToInt();
        }

        /// <summary>
        /// Moves the selection to the position and asks a print-layout caret for its page. A page
        /// number is returned only when the caret's input position equals mRequirementStartPosition
        /// and the layout update succeeds; otherwise the result is null.
        /// </summary>
        private int? getPageNumber(int fixedPosition)
        {
            var printLayout = Editor.ActiveView as DevExpress.XtraRichEdit.PrintLayoutView;
            if (printLayout != null)
            {
                Editor.Document.Selection = Editor.Document.CreateRange(fixedPosition, 0);

                // this value is outdated until we update the caret position
                var caret = new DevExpress.XtraRichEdit.Layout.CaretPosition(printLayout);

                if (caret.GetInputPosition().LogPosition.ToInt() == mRequirementStartPosition &&
                    caret.Update(DevExpress.XtraRichEdit.Layout.DocumentLayoutDetailsLevel.Page))
                {
                    return caret.LayoutPosition.Page.PageOrdinal;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds an indented one-row table with one cell per column and no padding or side borders,
        /// plus an optional bottom rule. Each column gets its minimum width plus an equal share of
        /// what is left. With 8892 available and minimums of 1440 and 720, each gets 3366 more,
        /// giving 4806 and 4086.
        /// </summary>
        private DevExpress.XtraRichEdit.API.Native.Table addTable(DevExpress.XtraRichEdit.API.Native.SubDocument document, DevExpress.XtraRichEdit.API.Native.DocumentPosition position, float leftPosition, bool underline)
        {
            var table = document.Tables.Add(position, 1, mColumns.Count);

            if (table != null)
            {
                table.Indent = DocumentUtility.TwipsToDocumentUnits(leftPosition);

                float availableWidth = PageWidth - leftPosition;

                // auto size the columns
                float[] widths = new float[mColumns.Count];

                float totalWidth = 0;
                for (int i = 0; i < widths.Length; i++)
                {
                    widths[i] = mColumns[i].MinimumWidth;
                    totalWidth += widths[i];
                }

                float leftoverWidth = availableWidth - totalWidth;
                if (leftoverWidth != 0)
                {
                    totalWidth = 0;
                    // there will always be at least one column, so not checking for divide by zero.
                    for (int i = 0; i < widths.Length; i++)
                    {
                        // The leftover can be negative when the minimums exceed the available
                        // width, in which case every column shrinks by an equal share.
                        widths[i] += (leftoverWidth / widths.Length);
                        totalWidth += widths[i];
                    }
                }

                table.ForEachCell(delegate(DevExpress.XtraRichEdit.API.Native.TableCell cell, int row, int column)
                {
                    cell.PreferredWidth = DocumentUtility.TwipsToDocumentUnits(widths[column]);
                    cell.PreferredWidthType = DevExpress.XtraRichEdit.API.Native.WidthType.Fixed;

                    cell.TopPadding = 0;
                    cell.BottomPadding = 0;
                    cell.LeftPadding = 0;
                    cell.RightPadding = 0;

                    cell.Borders.Top.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.None;
                    cell.Borders.Top.LineThickness = 0;
                    cell.Borders.Left.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.None;
                    cell.Borders.Left.LineThickness = 0;
                    cell.Borders.Right.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.None;
                    cell.Borders.Right.LineThickness = 0;

                    if (underline)
                    {
                        cell.Borders.Bottom.LineColor = Color.Empty;
                        cell.Borders.Bottom.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.Single;
                        cell.Borders.Bottom.LineThickness = DocumentUtility.TwipsToPoints(DetailLineBorderThickness);
                    }
                    else
                    {
                        cell.Borders.Bottom.LineStyle = DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.None;
                        cell.Borders.Bottom.LineThickness = 0;
                    }

                    var props = document.BeginUpdateParagraphs(cell.Range);
                    props.Reset();
                    props.Style = Editor.Document.ParagraphStyles[DetailLineStyleName];
                    document.EndUpdateParagraphs(props);

                    var charProps = document.BeginUpdateCharacters(cell.Range);
                    charProps.Reset();
                    charProps.Style = Editor.Document.CharacterStyles[StyleUtility.DefaultCharacterStyleName];
                    document.EndUpdateCharacters(charProps);
                });

                table.SetPreferredWidth(DocumentUtility.TwipsToDocumentUnits(availableWidth), DevExpress.XtraRichEdit.API.Native.WidthType.Fixed);
            }

            return table;
        }
        
        /// <summary>
        /// Registers the four report paragraph styles, each based on the project's Normal style,
        /// and advances progress by a quarter after each one. The markup character styles are added
        /// only for comparisons.
        /// </summary>
        protected override void AddDocumentStylesCore(double progressAmount)
        {
            double amount = progressAmount / 4;
            ParagraphStyle normalStyle = (ParagraphStyle)Project.GetStandardStyle(StandardStyleId.Normal);

            AddDocumentParagraphStyle(RequirementNameStyleName, normalStyle, RequirementNameStyleName,
                charStyle =>
                {
                    charStyle = normalStyle.CharacterFormatting.Clone();
                    // Requirement names are bold only when detail columns exist, which sets them
                    // apart from the table beneath them.
                    charStyle.IsBold = mColumns.Count > 0;
                    charStyle.IsItalic = false;
                    charStyle.UnderlineStyle = UnderlineStyle.None;
                    charStyle.StrikethroughStyle = StrikethroughStyle.None;
                    return charStyle;
                },
                paraStyle =>
                {
                    paraStyle = ParagraphStyleInfo.Default.Clone();
                    paraStyle.TopSpacing = RequirementNameTopSpacing;
                    return paraStyle;
                });
            Progress += amount;
                    


            AddDocumentParagraphStyle(RequirementDescriptionStyleName, normalStyle, RequirementDescriptionStyleName,
                charStyle =>
                {
                    charStyle = normalStyle.CharacterFormatting.Clone();
                    charStyle.IsBold = false;
                    charStyle.IsItalic = true;
                    // keep a minimum point size of 1 point
                    charStyle.FontSize = Math.Max(1, normalStyle.CharacterFormatting.FontSize.Value - 40);
                    charStyle.UnderlineStyle = UnderlineStyle.None;
                    charStyle.StrikethroughStyle = StrikethroughStyle.None;
                    return charStyle;
                },
                paraStyle =>
                {
                    paraStyle = ParagraphStyleInfo.Default.Clone();
                    paraStyle.TopSpacing = 60;
                    return paraStyle;
                });
            Progress += amount;



            AddDocumentParagraphStyle(DetailLineStyleName, normalStyle, DetailLineStyleName,
                charStyle =>
                {
                    charStyle = normalStyle.CharacterFormatting.Clone();
                    charStyle.IsBold = false;
                    charStyle.IsItalic = false;
                    // keep a minimum point size of 1 point
                    charStyle.FontSize = Math.Max(1, normalStyle.CharacterFormatting.FontSize.Value - 40);
                    charStyle.UnderlineStyle = UnderlineStyle.None;
                    charStyle.StrikethroughStyle = StrikethroughStyle.None;
                    return charStyle;
                },
                paraStyle =>
                {
                    paraStyle = ParagraphStyleInfo.Default.Clone();
                    paraStyle.TopSpacing = 60;
                    return paraStyle;
                });
            Progress += amount;



            AddDocumentParagraphStyle(GroupStyleName, normalStyle, DetailLineStyleName,
                charStyle =>
                {
                    charStyle = normalStyle.CharacterFormatting.Clone();
                    charStyle.IsBold = true;
                    charStyle.IsItalic = true;
                    charStyle.UnderlineStyle = UnderlineStyle.None;
                    charStyle.StrikethroughStyle = StrikethroughStyle.None;
                    // Group text is set to the fixed dark gray, but appendGroup overrides the
                    // title cell's color when it draws the bar.
                    charStyle.TextColor = DocumentUtility.ToColorInfo(GroupColor);
                    return charStyle;
                },
                paraStyle =>
                {
                    paraStyle = ParagraphStyleInfo.Default.Clone();
                    paraStyle.TopSpacing = GroupNameTopSpacing;
                    return paraStyle;
                }
            );


            if (mBaselineInfo != null)
            {
                MarkupHelper.AddMarkupCharacterStyles(Editor, Project);
            }

            Progress += amount;
        }

        /// <summary>
        /// One detail-table column: its source column, minimum width in twips and header text.
        /// </summary>
        private class ColumnInfo
        {
            public RequirementReportColumn Column;
            public int MinimumWidth;
            public string Header;
        }

        /// <summary>
        /// A report item with its comparison result. Sub-items mirror the group nesting, and
        /// ChangedColumnIndexes holds indexes into mColumns.
        /// </summary>
        private class AnnotatedRequirementReportItem
        {
            public RequirementReportItem Item;
            public RequirementState State;

            // these are null for basic documents
            public IRequirementInfo OriginalRequirement;
            public IList<int> ChangedColumnIndexes;
            public IList<ChangeInfo> NameChanges;
            public IList<ChangeInfo> DescriptionChanges;

            public IEnumerable<AnnotatedRequirementReportItem> SubItems;
        }

        /// <summary>
        /// Returns null for Name, Description and Id, which the constructor handles as the heading
        /// and the two switches. Other columns take their header from the prototype title or the
        /// custom property's name.
        /// </summary>
        private static ColumnInfo createInfoForColumn(RequirementReportColumn column)
        {
            if (column.Prototype != null)
            {
                if (column.Prototype.PropertyName == "Name"
                    || column.Prototype.PropertyName == "Description"
                    || column.Prototype.PropertyName == "Id")
                    return null;
            }

            ColumnInfo info = new ColumnInfo();

            if (column.Prototype != null)
                info.Header = column.Prototype.Title;
            else
                info.Header = column.CustomProperty.Name;

            if (column.Prototype != null)
                info.MinimumWidth = (int)((column.Prototype.DefaultWidth / 96.0) * DocumentUtility.TwipsPerInch); // 96 dpi screen/column auto widths, 1440 twips per inch
            else
                info.MinimumWidth = getCustomPropertyColumnWidth(column.CustomProperty);

            info.Column = column;

            return info;
        }

        /// <summary>
        /// Minimum width by custom property type: one inch for text and other types, three
        /// quarters of an inch for numbers, and half an inch for yes/no values.
        /// </summary>
        private static int getCustomPropertyColumnWidth(ICustomPropertyInfo propertyDefinition)
        {
            switch (propertyDefinition.PropertyType)
            {
                case CustomPropertyType.Text:
                    return DocumentUtility.TwipsPerInch; // one inch
                case CustomPropertyType.Number:
                    return (int)(0.75 * DocumentUtility.TwipsPerInch); // 3/4 inch
                case CustomPropertyType.Boolean:
                    return (int)(0.5 * DocumentUtility.TwipsPerInch); // 1/2 inch
                default:
                    return DocumentUtility.TwipsPerInch;
            }
        }

        /// <summary>
        /// Comparison result for an item. Groups and every item in a plain report stay Normal.
        /// </summary>
        private enum RequirementState
        {
            Normal,
            Added,
            Changed,
            Deleted
        }
    }
}
