/*
 * Part of the DocumentEditor class that pairs "can" and "execute" handlers for ribbon commands
 * acting on the editor's selection. Most execute handlers refuse to run while IsUpdating, and the
 * editing ones also refuse while IsReadOnly. Value-style and checkable commands report the
 * selection's current state back through their command parameter and set Handled. List handlers
 * read the selection's list and level through findListIndexAndLevel or
 * DocumentUtility.GetListStyle, show a dialog, and then rewrite numbering lists, levels or
 * paragraph list indexes. Table handlers insert tables using saved default sizes, hand selection
 * to built-in RichEdit commands, toggle grid-line visibility and cache the selected table's style
 * for border toggles.
 */
using System;
using System.Windows.Input;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.API.Native.Implementation;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;

namespace Ralbevio.LannoRex.Dna.UI
{
    using Ralbevio.LannoRex.Dna.UI.Commands;

    internal sealed partial class DocumentEditor
    {
        #region List Style Conditions

        /// <summary>
        /// Applies or removes a multilevel list for the selection from a gallery value. Preview
        /// actions return true without changing the document; only a Commit action edits the
        /// document and marks the parameter handled.
        /// </summary>
        private bool executeSetSpecificMultilevelListStyle(ICommand command, object parameter)
        {
            // Parameter must be ListStyleWrapperValueCommandParameter and FormattingWrapper must exist and we must not be updating
            var commandParameter = parameter as ListStyleWrapperValueCommandParameter;
            if (this.IsUpdating || commandParameter == null || this.IsReadOnly)
                return false;

            // Confirm this is a commit and not a preview
            if (commandParameter.Action == ValueCommandParameterAction.Commit)
            {
                ListStyleWrapper listStyle = commandParameter.Value;
                if (listStyle == null)
                    return false;

                // When NoneType equals ListType.None, the style's formatting is applied as a
                // multilevel list; any other NoneType value removes the list from the selection
                // instead.
                if (listStyle.NoneType == ListType.None)
                {
                    // The last argument passes whether the selection is an empty caret of length
                    // 0.
                    DocumentUtility.ApplyListStyle(this.editor, this.editor.SelectionRange, ListType.Multilevel, null, listStyle.Style.Formatting, this.editor.SelectionRange.Length == 0);

                    // ToggleStyle is remembered only for styles that belong to the current
                    // project; styles from other projects are applied but not stored.
                    if (listStyle.Style != null && listStyle.Style.Project == Context.Project)
                        DocumentCommands.SetSpecificMultilevelListStyle.ToggleStyle = listStyle.Style.Formatting;
                }
                else
                {
                    // Removes list
                    DocumentUtility.RemoveListStyle(Context.Project, this.editor, this.editor.SelectionRange);
                }

                commandParameter.Handled = true;
            }

            // Returns true for preview actions as well, even though they change nothing.
            return true;
        }

        private bool canEditMultilevelListFormats(ICommand command, object parameter)
        {
            return !this.IsReadOnly;
        }

        private bool executeEditMultilevelListFormats(ICommand command, object parameter)
        {
            if (this.IsReadOnly || this.IsUpdating)
                return false;

            return true;
        }

        /// <summary>
        /// Reports the selection's list level to the UI as a one-based number, and enables the
        /// command only for multilevel lists in an editable document. Example: a paragraph at
        /// internal level 0 shows as 1, and a selection with no single level shows null.
        /// </summary>
        private bool canSetListLevel(ICommand command, object parameter)
        {
            var commandParameter = parameter as Int32ValueCommandParameter;
            if (commandParameter != null)
            {
                ListType? listType;
                int? listLevel;
                DocumentUtility.GetListStyle(editor, editor.SelectionRange, out listType, out listLevel);

                if (listLevel.HasValue)
                    commandParameter.UpdatedValue = listLevel.Value + 1;
                else
                    commandParameter.UpdatedValue = null;

                commandParameter.Handled = true;

                return listType.HasValue && listType.Value == ListType.Multilevel && !this.IsReadOnly;
            }

            return false;
        }

        private bool executeSetListLevel(ICommand command, object parameter)
        {
            var commandParameter = parameter as Int32ValueCommandParameter;
            if (this.IsReadOnly || this.IsUpdating || commandParameter == null || (commandParameter.Value == null))
                return false;

            // Converts the one-based value from the UI back to the zero-based level index, so 3
            // becomes 2; null values were already rejected above.
            int index = commandParameter.Value.Value - 1;

            DocumentUtility.UpdateListStyle(editor, editor.SelectionRange, null, index, null, false);

            return true;
        }

        /// <summary>
        /// Finds the one numbering list and level shared by every list paragraph from the first to
        /// the last paragraph of the range. Non-list paragraphs before the first list paragraph are
        /// skipped, but a non-list paragraph after one ends the scan with listIndex null. Example:
        /// paragraphs at (list 2, level 0) and (list 2, level 1) give listIndex 2 and levelIndex
        /// null.
        /// </summary>
        private void findListIndexAndLevel(DocumentRange range, out int? listIndex, out int? levelIndex)
        {
            Paragraph firstParagraph = this.editor.Document.GetParagraph(DocumentUtility.GetFirstPosition(range));
            Paragraph lastParagraph = this.editor.Document.GetParagraph(DocumentUtility.GetLastPosition(range));

            listIndex = null;
            levelIndex = null;

            for (int i = firstParagraph.Index; i <= lastParagraph.Index; i++)
            {
                int currentListIndex = this.editor.Document.Paragraphs[i].ListIndex;
                int currentListLevel = this.editor.Document.Paragraphs[i].ListLevel;
                if (currentListIndex >= 0)
                {
                    // A second list index clears listIndex but leaves levelIndex at the level
                    // already found, so callers must check listIndex before trusting levelIndex.
                    if (listIndex != null && currentListIndex != listIndex)
                    {
                        listIndex = null;
                        return;
                    }

                    listIndex = currentListIndex;
                    if (levelIndex == null)
                    {
                        levelIndex = currentListLevel;
                    }
                    else
                    {
                        // Mixed levels clear levelIndex but keep listIndex, which is why
                        // canEditListSetup can still pass with only listIndex set.
                        if (currentListLevel != levelIndex)
                        {
                            levelIndex = null;
                            return;
                        }
                    }
                }
                else
                {
                    if (listIndex != null)
                    {
                        listIndex = null;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Enabled only when the whole selection lies in one list at one level, since the dialog
        /// edits a single OverrideListLevel.
        /// </summary>
        private bool canSetListNumbering(ICommand command, object parameter)
        {
            int? listIndex;
            int? levelIndex;
            findListIndexAndLevel(editor.SelectionRange, out listIndex, out levelIndex);
            return (listIndex != null && levelIndex != null && listIndex.Value >= 0 && !IsReadOnly);
        }

        /// <summary>
        /// Opens the numbering dialog for the selection's list level. It then either leaves the
        /// list alone, changes the level's start override, moves the paragraphs into a new copy of
        /// the list, or joins them to the list above. Returns true whenever a list and level were
        /// found, whether or not the dialog was accepted or anything changed.
        /// </summary>
        private bool executeSetListNumbering(ICommand command, object parameter)
        {
            if (this.IsReadOnly || this.IsUpdating)
                return false;

            int? listIndex, levelIndex;
            findListIndexAndLevel(editor.SelectionRange, out listIndex, out levelIndex);

            if (listIndex != null && levelIndex != null)
            {
                if (listIndex >= 0)
                {
                    // List found - user wants to edit it

                    DocumentUtility.InvalidateLists(editor.Document);
                    NumberingList list = this.editor.Document.NumberingLists[listIndex.Value];
                    OverrideListLevel level = list.Levels[levelIndex.Value];

                    var dialog = new SetListNumberingDialog();
                    dialog.RestartListNumbering = level.OverrideStart;
                    // The dialog starts from the override start when one is set, and otherwise
                    // from the level's own start value.
                    dialog.FirstNumber = level.OverrideStart ? level.NewStart : level.Start;
                    if (Context.ShowDialog(dialog) == true)
                    {
                        Paragraph firstParagraph = editor.Document.GetParagraph(DocumentUtility.GetFirstPosition(editor.SelectionRange));
                        // Changes apply only if the selection's first paragraph belongs to the
                        // found list; otherwise the accepted dialog has no effect.
                        if (firstParagraph.ListIndex == list.Index)
                        {
                            // Update OverrideListLevel

                            NativeParagraph nativeFirstParagraph = firstParagraph as NativeParagraph;
                            NativeAbstractNumberingList nativeOriginalAbstractNumberingList = list.AbstractNumberingList as NativeAbstractNumberingList;
                            // If either object is not the native implementation type, no change is
                            // made.
                            if (nativeFirstParagraph != null && nativeOriginalAbstractNumberingList != null)
                            {
                                // The calculator over the original abstract list gives the number
                                // the first paragraph currently shows. That number is used below
                                // to spot a restart that would change nothing.
                                ListNumberCalculator listNumberCalculator = new ListNumberCalculator(editor.Model,
                                    nativeOriginalAbstractNumberingList.InnerAbstractNumberingList);

                                // This paragraph's list level number
                                int firstParagraphListLevelNumber = listNumberCalculator.GetParagraphListIndex(nativeFirstParagraph.InnerParagraph);

                                // Whether updating this list level should split existing lists
                                bool listSplittingRequired = false;

                                // If paragraph above is list, determine its list index
                                if (firstParagraph.Index > 0)
                                {
                                    // Splitting is required when the paragraph directly above is
                                    // in a list that shares this list's abstract numbering list,
                                    // or whose style ListDoesNotConflict accepts. A paragraph at
                                    // index 0 has nothing above it, so the flag stays false.
                                    Paragraph paragraphAbove = editor.Document.Paragraphs[firstParagraph.Index - 1];
                                    if (paragraphAbove.IsInList)
                                    {
                                        NumberingList listAbove = editor.Document.NumberingLists[paragraphAbove.ListIndex];
                                        if (listAbove.AbstractNumberingListIndex == list.AbstractNumberingListIndex)
                                        {
                                            listSplittingRequired = true;
                                        }
                                        else
                                        {
                                            // Paragraphs are different, but they could have been the same.
                                            // Do the lists conflict?

                                            ListType? listType;
                                            int? levelIndex1;
                                            // The style compared here is read from the first
                                            // selected paragraph's own range, not from the
                                            // paragraph above.
                                            ListStyleInfo previousList = DocumentUtility.GetListStyle(editor, firstParagraph.Range, out listType, out levelIndex1);

                                            if (DocumentUtility.ListDoesNotConflict(listAbove, previousList))
                                            {
                                                listSplittingRequired = true;
                                            }
                                        }
                                    }
                                }

                                // If can't restart the numbering, it can either be restarted with a start value
                                // or not restarted
                                int updateMethod;
                                // updateMethod meanings: 0 changes nothing, 1 edits the override
                                // on the existing list's level, 2 copies the list so the run can
                                // restart on its own, and -1 moves the run into the list of the
                                // paragraph above. Example: continuing numbering with a list above
                                // that shares the abstract list gives -1, and restarting at the
                                // number already shown on a level without an override gives 0.
                                if (dialog.RestartListNumbering == false)
                                {
                                    // When not restarting and the level has no override, the run
                                    // either joins the list above or stays as it is. With an
                                    // override, it either joins above or has the override turned
                                    // off on the existing list.
                                    if (list.Levels[firstParagraph.ListLevel].OverrideStart == false)
                                    {
                                        if (listSplittingRequired)
                                            updateMethod = -1;
                                        else
                                            updateMethod = 0;
                                    }
                                    else
                                    {
                                        if (listSplittingRequired)
                                            updateMethod = -1;
                                        else
                                            updateMethod = 1;
                                    }
                                }
                                else
                                {
                                    if (list.Levels[firstParagraph.ListLevel].OverrideStart == true)
                                    {
                                        // An existing override that already has the chosen start
                                        // number needs no change.
                                        if (list.Levels[firstParagraph.ListLevel].NewStart == dialog.FirstNumber)
                                        {
                                            updateMethod = 0;
                                        }
                                        else
                                            updateMethod = 1;
                                    }
                                    else
                                    {
                                        // must create new ListIndex to restart numbering
                                        if (dialog.FirstNumber == firstParagraphListLevelNumber)
                                        {
                                            // Restarting at the number the paragraph already shows
                                            // changes nothing, so no new list is created.
                                            updateMethod = 0;
                                        }
                                        else
                                            updateMethod = 2;
                                    }
                                }

                                if (updateMethod != 0)
                                {
                                    // Determine total number of paragraphs after
                                    int end = firstParagraph.Index;
                                    // Finds the contiguous run of paragraphs, starting at the
                                    // first selected one, that still use this list. Example: if
                                    // paragraphs 4 to 7 use the list and 8 does not, the loop
                                    // stops at 8 and the decrement gives 7. Later paragraphs of
                                    // the same list that come after a gap keep the old list.
                                    for (; end < editor.Document.Paragraphs.Count; end++)
                                    {
                                        if (editor.Document.Paragraphs[end].ListIndex != list.Index)
                                            break;
                                    }
                                    --end; // Now index of final paragraph in list

                                    // Batches the paragraph and level changes into a single editor
                                    // update.
                                    using (editor.CreateUpdate())
                                    {
                                        // Copy list if necessary

                                        if (updateMethod == 2)
                                        {
                                            // The new list shares the abstract numbering list, so
                                            // the run keeps its formatting but gets its own level
                                            // overrides. list is then pointed at the copy so the
                                            // override below lands on it.
                                            NumberingList newList = editor.Document.NumberingLists.CreateNew(list.AbstractNumberingListIndex);
                                            for (int i = firstParagraph.Index; i <= end; i++)
                                            {
                                                editor.Document.Paragraphs[i].ListIndex = newList.Index;
                                            }
                                            list = newList;
                                        }

                                        // For method 1 with RestartListNumbering false, this turns
                                        // the override off; NewStart is written only when
                                        // restarting.
                                        if (updateMethod > 0)
                                        {
                                            // Update Level

                                            list.Levels[levelIndex.Value].SetOverrideStart(dialog.RestartListNumbering);
                                            if (dialog.RestartListNumbering)
                                            {
                                                list.Levels[levelIndex.Value].NewStart = dialog.FirstNumber;
                                            }
                                        }
                                        else if (updateMethod == -1)
                                        {
                                            // The run takes the ListIndex of the paragraph
                                            // directly above, so its numbers continue from that
                                            // list instead of restarting.
                                            if (firstParagraph.Index > 0 && this.editor.Document.Paragraphs[firstParagraph.Index-1].ListIndex >= 0)
                                            {
                                                int newListIndex = this.editor.Document.Paragraphs[firstParagraph.Index-1].ListIndex;
                                                for (int i = firstParagraph.Index; i <= end; i++)
                                                {
                                                    editor.Document.Paragraphs[i].ListIndex = newListIndex;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Returns true even when the dialog was cancelled or nothing changed.
                    return true;
                }
            }

            // Reached when the selection spans several lists, mixed levels or no list at all.
            return false;
        }

        #endregion

        #region List Edit Setup

        /// <summary>
        /// Enabled only when the selected list paragraphs share one list, GetListStyle reports a
        /// style whose type isn't ListType.None, and the editor is editable.
        /// </summary>
        private bool canEditListSetup(ICommand command, object parameter)
        {
            int? listIndex;
            int? levelIndex;
            findListIndexAndLevel(editor.SelectionRange, out listIndex, out levelIndex);
            if (listIndex != null)
            {
                ListType? listType;
                int? levelIndex1;
                ListStyleInfo list = DocumentUtility.GetListStyle(editor, editor.SelectionRange, out listType, out levelIndex1);
                if (listType != null && list != null)
                {
                    return (listType != ListType.None && !IsReadOnly);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Edits one level of the selection's list style in a dialog and applies the result to the
        /// selection. The dialog gets a clone of the level at the index GetListStyle reports. The
        /// style is changed through SetLevel only when the dialog returns true. Returns true once a
        /// dialog has been shown, whether or not it was accepted.
        /// </summary>
        private bool executeEditListSetup(ICommand command, object parameter)
        {
            if (this.IsReadOnly || this.IsUpdating)
                return false;

            int? listIndex;
            int? levelIndex;
            findListIndexAndLevel(editor.SelectionRange, out listIndex, out levelIndex);

            if (listIndex != null)
            {
                ListType? listType;
                int? levelIndex1;
                ListStyleInfo list = DocumentUtility.GetListStyle(editor, editor.SelectionRange, out listType, out levelIndex1);

                if (listType != null && list != null && levelIndex1 != null)
                {
                    var dialog = new ListSetupDialog();
                    dialog.Level = list.GetLevel(levelIndex1.Value).Clone();
                    dialog.LevelIndex = levelIndex1.Value;
                    if (Context.ShowDialog(dialog) == true)
                    {
                        list.SetLevel(levelIndex1.Value, dialog.Level);
                        DocumentUtility.UpdateListStyle(editor, editor.SelectionRange, listType, levelIndex1, list, true);
                    }

                    return true;
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds all nine levels of foundStyle against testStyle; a style marked as a simple
        /// list counts as one level, otherwise as nine. Levels within foundStyle's count keep
        /// foundStyle's settings, but the attributes their type doesn't use are copied from the
        /// matching testStyle level. Levels beyond foundStyle's count are taken straight from
        /// testStyle. Nothing happens for a null foundStyle, while testStyle must not be null.
        /// </summary>
        private void matchInvalidAttributes(ListStyleInfo testStyle, ListStyleInfo foundStyle)
        {
            if (foundStyle != null)
            {
                int testLevels;
                if (testStyle.HasIsSimpleList == true && testStyle.IsSimpleList.Value == true)
                    testLevels = 1;
                else
                    testLevels = ListStyleInfo.MaxLevelCount;
                int foundLevels;
                if (foundStyle.HasIsSimpleList == true && foundStyle.IsSimpleList.Value == true)
                    foundLevels = 1;
                else
                    foundLevels = ListStyleInfo.MaxLevelCount;
                // Example: a simple foundStyle against a full testStyle keeps its own level 0,
                // with its unused attributes filled in from testStyle level 0, and takes levels 1
                // to 8 from testStyle.
                for (int i = 0; i < ListStyleInfo.MaxLevelCount; i++)
                {
                    if (i < foundLevels)
                    {
                        // This level is based on foundStyle's level
                        var testLevel = foundStyle.GetLevel(i).Clone();
                        ListLevelInfo matchingLevel;
                        if (i < testLevels)
                        {
                            matchingLevel = testStyle.GetLevel(i);
                        }
                        else
                        {
                            // When testStyle is simple and i is 1 or more, the level is matched
                            // against its own clone, so those levels stay unchanged.
                            matchingLevel = testLevel; // Increment list level defaults to current level.
                        }

                        // A bulleted level takes the numbering fields and a numbered level takes
                        // the bullet fields; levels with no type or another type are stored back
                        // unchanged.
                        if (testLevel.HasType == true)
                        {
                            if (testLevel.Type.Value == ListLevelType.BulletList)
                            {
                                testLevel.NumberingStyle = matchingLevel.NumberingStyle;
                                testLevel.FormatString = matchingLevel.FormatString;
                            }
                            else if (testLevel.Type.Value == ListLevelType.NumberList)
                            {
                                testLevel.Bullet = matchingLevel.Bullet;
                                testLevel.BulletFontName = matchingLevel.BulletFontName;
                            }
                        }

                        foundStyle.SetLevel(i, testLevel);
                    }
                    else
                    {
                        // Default to lower level's settings
                        foundStyle.SetLevel(i, testStyle.GetLevel(i));
                    }
                }
            }
        }
        #endregion

        #region Table Conditions and Commands

        private bool canInsertTable(ICommand command, object parameter)
        {
            return !IsReadOnly;
        }

        /// <summary>
        /// Shows the insert-table dialog preset with the row and column counts from user settings,
        /// and stores new counts there only when SaveDimensions is set. The table is added at the
        /// caret, sized to the window, and the caret moves into its first cell. Returns true even
        /// when the dialog is cancelled.
        /// </summary>
        private bool executeInsertTable(ICommand command, object parameter)
        {
            if (IsUpdating || IsReadOnly)
                return false;

            var dialog = new InsertTableDialog();
            dialog.Rows = Properties.Settings.Default.DocumentEditor_NewGridRowCount;
            dialog.Columns = Properties.Settings.Default.DocumentEditor_NewGridColumnCount;
            if (Context.ShowDialog(dialog) == true)
            {
                if (dialog.SaveDimensions == true)
                {
                    Properties.Settings.Default.DocumentEditor_NewGridRowCount = dialog.Rows;
                    Properties.Settings.Default.DocumentEditor_NewGridColumnCount = dialog.Columns;
                }

                using (editor.CreateUpdate())
                {
                    Table table = editor.Document.Tables.Add(editor.SelectionPosition, dialog.Rows, dialog.Columns,
                        AutoFitBehaviorType.AutoFitToWindow);

                    // The inside horizontal border copies the top border's color, style and
                    // thickness, so lines between rows match the table's top edge.
                    table.Borders.InsideHorizontalBorder.LineColor = table.Borders.Top.LineColor;
                    table.Borders.InsideHorizontalBorder.LineStyle = table.Borders.Top.LineStyle;
                    table.Borders.InsideHorizontalBorder.LineThickness = table.Borders.Top.LineThickness;

                    // The inside vertical border likewise copies the left border, so lines between
                    // columns match the left edge.
                    table.Borders.InsideVerticalBorder.LineColor = table.Borders.Left.LineColor;
                    table.Borders.InsideVerticalBorder.LineStyle = table.Borders.Left.LineStyle;
                    table.Borders.InsideVerticalBorder.LineThickness = table.Borders.Left.LineThickness;

                    // set selection in first cell
                    editor.Select(table.Rows.First.Cells.First.Range.Start, 0);

                    // With the caret now inside the new table, the table state is refreshed and
                    // the Table special context is activated; if the selection gives no table id,
                    // neither happens.
                    int? tableId = getSelectedTableId();
                    if (tableId != null)
                    {
                        updateTable();
                        UICommands.ActivateSpecialContext.Execute(SpecialContexts.Table, this);
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Available only while the Table special context flag is set and RichEdit can run its
        /// built-in command; the column, row and table handlers below follow the same pattern.
        /// </summary>
        private bool canSelectTableCell(ICommand command, object parameter)
        {
            return ((this.SpecialContexts & SpecialContexts.Table) == SpecialContexts.Table) &&
                canRunCommand(RichEditCommandId.SelectTableCell);
        }

        private bool executeSelectTableCell(ICommand command, object parameter)
        {
            // Cannot select while updating
            //
            if (this.IsUpdating)
                return false;


            // Hands the selection change to RichEdit's built-in command rather than working out
            // cell ranges here.
            this.runCommand(RichEditCommandId.SelectTableCell);

            return true;
        }

        private bool canSelectTableColumn(ICommand command, object parameter)
        {
            return ((this.SpecialContexts & SpecialContexts.Table) == SpecialContexts.Table) &&
                canRunCommand(RichEditCommandId.SelectTableColumns);
        }

        private bool executeSelectTableColumn(ICommand command, object parameter)
        {
            // Cannot select while updating
            //
            if (this.IsUpdating)
                return false;


            this.runCommand(RichEditCommandId.SelectTableColumns);

            return true;
        }

        private bool canSelectTableRow(ICommand command, object parameter)
        {
            return ((this.SpecialContexts & SpecialContexts.Table) == SpecialContexts.Table) &&
                canRunCommand(RichEditCommandId.SelectTableRow);
        }

        private bool executeSelectTableRow(ICommand command, object parameter)
        {
            // Cannot select while updating
            //
            if (this.IsUpdating)
                return false;


            this.runCommand(RichEditCommandId.SelectTableRow);

            return true;
        }

        private bool canSelectTable(ICommand command, object parameter)
        {
            return ((this.SpecialContexts & SpecialContexts.Table) == SpecialContexts.Table) &&
                canRunCommand(RichEditCommandId.SelectTable);
        }

        private bool executeSelectTable(ICommand command, object parameter)
        {
            // Cannot select while updating
            //
            if (this.IsUpdating)
                return false;


            this.runCommand(RichEditCommandId.SelectTable);

            return true;
        }

        /// <summary>
        /// Shows the button as checked when grid lines are visible, and always returns true, so the
        /// toggle stays enabled even in read-only mode.
        /// </summary>
        private bool canToggleTableGridLines(ICommand command, object parameter)
        {
            var commandParameter = parameter as ICheckableCommandParameter;
            if (commandParameter != null)
            {
                commandParameter.IsChecked = (editor.Options.TableOptions.GridLines == RichEditTableGridLinesVisibility.Visible);
                commandParameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Flips grid-line visibility. Example: with grid lines Visible, isChecked becomes false,
        /// the button is shown unchecked, and the option is set to Hidden. Only IsUpdating blocks
        /// this toggle; read-only mode does not.
        /// </summary>
        private bool executeToggleTableGridLines(ICommand command, object parameter)
        {
            // Cannot select while updating
            //
            if (this.IsUpdating)
                return false;

            bool isChecked = !(editor.Options.TableOptions.GridLines == RichEditTableGridLinesVisibility.Visible);

            // Update command parameter, if applicable
            //
            var commandParameter = parameter as ICheckableCommandParameter;
            if (commandParameter != null)
            {
                commandParameter.IsChecked = isChecked;
                commandParameter.Handled = true;
            }

            editor.Options.TableOptions.GridLines = (isChecked) ? RichEditTableGridLinesVisibility.Visible : RichEditTableGridLinesVisibility.Hidden;

            return true;
        }

        /// <summary>
        /// Enablement is delegated to whatever command is currently adopted as the border command,
        /// using the same parameter.
        /// </summary>
        private bool canExecuteCurrentBorderCommand(ICommand command, object parameter)
        {
            return this.CanExecuteCommand(
                DocumentCommands.ExecuteCurrentBorderCommand.AdoptedCommand, parameter);
        }

        /// <summary>
        /// Runs the adopted border command and returns its result.
        /// </summary>
        private bool executeExecuteCurrentBorderCommand(ICommand command, object parameter)
        {
            return this.ExecuteCommand(
                DocumentCommands.ExecuteCurrentBorderCommand.AdoptedCommand, parameter);
        }

        private bool canToggleTableGridLinesFromBorder(ICommand command, object parameter)
        {
            return this.canToggleTableGridLines(command, parameter);
        }

        /// <summary>
        /// After a successful toggle, this command becomes the adopted border command, so a later
        /// ExecuteCurrentBorderCommand repeats it. A refused toggle leaves the adopted command
        /// unchanged.
        /// </summary>
        private bool executeToggleTableGridLinesFromBorder(ICommand command, object parameter)
        {
            if (this.executeToggleTableGridLines(command, parameter))
            {
                DocumentCommands.ExecuteCurrentBorderCommand.AdoptedCommand = command;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Builds the table style from the selection on first use and keeps it in mCachedTableInfo.
        /// It is computed only when a table is selected. Once set, it is returned without checking
        /// the selection again, so a fresh result needs the field cleared first.
        /// </summary>
        private TableStyleInfo getSelectedTableStyle()
        {
            if (mCachedTableInfo == null)
            {
                if (this.getSelectedTableId() != null)
                {
                    mCachedTableInfo = TableStyleInfo.CreateFromSelection(this.editor);
                }
            }
            return mCachedTableInfo;
        }

        /// <summary>
        /// Sets the checkable parameter to getAreQuickTableBordersSet's answer for the given
        /// borders on the selected table. With no table selected, the button is shown unchecked and
        /// the command is disabled. Parameters that aren't checkable also disable it.
        /// </summary>
        private bool canToggleTableBorder(TableBorders borders, object parameter)
        {
            if (parameter is ICheckableCommandParameter)
            {
                var selectedTableStyle = this.getSelectedTableStyle();
                if (selectedTableStyle != null)
                {
                    ((ICheckableCommandParameter)parameter).IsChecked = getAreQuickTableBordersSet(selectedTableStyle, borders);
                    ((ICheckableCommandParameter)parameter).Handled = true;
                    return true;
                }

                ((ICheckableCommandParameter)parameter).IsChecked = false;
                ((ICheckableCommandParameter)parameter).Handled = true;
                return false;
            }
            return false;
        }
        #endregion
    }
}
