/*
 * Ribbon handlers on the editor's partial class let commands toggle quick borders on the selected
 * table, open a full borders dialog, shade the selected cells and delete cells, columns or rows.
 * Each command has a can-handler and an execute-handler. The can-handler checks read-only state
 * plus a selection or a runnable command, and may push the current check state or brush back
 * through the parameter. The execute-handler also refuses while IsUpdating. All border commands
 * funnel through executeToggleTableBorder, which compares the selection with the mQuickTableBorder
 * style, size and color. The shading commands share getSelectedCellsColor and
 * setSelectedCellsColor, which walk the same selected cell ranges.
 */
using System;
using System.Linq;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using static Ralbevio.LannoRex.Dna.UI.Commands.DocumentCommands;
using System.Windows.Media;
using System.Drawing;
using DevExpress.XtraRichEdit.Commands;

namespace Ralbevio.LannoRex.Dna.UI {
    partial class DocumentEditor {
        #region Quick table borders
        /// <summary>
        /// Bit flags naming table edges, so one toggle can address several edges at once. Each
        /// single edge has its own bit, and the combined members are unions of those bits.
        /// </summary>
        [Flags]
        public enum TableBorders {
            Left = 0x00000001,
            Top = 0x00000002,
            Right = 0x00000004,
            Bottom = 0x00000008,
            InnerHorizontal = 0x00000010,
            InnerVertical = 0x00000020,
            /// <summary>
            /// Inner is 0x10 | 0x20, both inside edges.
            /// </summary>
            Inner = 0x00000030,
            /// <summary>
            /// Outer is 0x1 | 0x2 | 0x4 | 0x8, the four outside edges.
            /// </summary>
            Outer = 0x0000000F,
            /// <summary>
            /// None is zero, so a flag test against it can never select an edge; the methods below
            /// test for it by equality before any flag test.
            /// </summary>
            None = 0x00000000,
            /// <summary>
            /// All is 0x3F, the union of every edge bit; executeToggleTableBorder uses it in place
            /// of None when clearing.
            /// </summary>
            All = 0x0000003F,
        }
        /// <summary>
        /// Reports whether the requested edges of the selection already look like the quick border.
        /// For None it instead asks whether all six edges have no border, with each style at or
        /// below zero. Otherwise every requested edge must match the quick style, size and color
        /// exactly, and edges outside the mask are ignored. Example: Outer with matching left, top
        /// and right edges but a different bottom color yields false.
        /// </summary>
        static bool getAreQuickTableBordersSet(TableStyleInfo table, TableBorders borders) {
            if (borders == TableBorders.None)
                return (
                    table.SelectionStyle.LeftBorderStyle <= 0 &&
                    table.SelectionStyle.TopBorderStyle <= 0 &&
                    table.SelectionStyle.RightBorderStyle <= 0 &&
                    table.SelectionStyle.BottomBorderStyle <= 0 &&
                    table.SelectionStyle.InnerHorizontalBorderStyle <= 0 &&
                    table.SelectionStyle.InnerVerticalBorderStyle <= 0
                ) ? true : false;
            // Starts true and is only ever narrowed, so a mask that requests no edges would report
            // true.
            bool result = true;
            if ((borders & TableBorders.Left) == TableBorders.Left) result = result &&
                table.SelectionStyle.LeftBorderStyle == mQuickTableBorderStyle &&
                table.SelectionStyle.LeftBorderSize == mQuickTableBorderSize &&
                table.SelectionStyle.LeftBorderColor == mQuickTableBorderColor;
            if ((borders & TableBorders.Top) == TableBorders.Top) result = result &&
                table.SelectionStyle.TopBorderStyle == mQuickTableBorderStyle &&
                table.SelectionStyle.TopBorderSize == mQuickTableBorderSize &&
                table.SelectionStyle.TopBorderColor == mQuickTableBorderColor;
            if ((borders & TableBorders.Right) == TableBorders.Right) result = result &&
                table.SelectionStyle.RightBorderStyle == mQuickTableBorderStyle &&
                table.SelectionStyle.RightBorderSize == mQuickTableBorderSize &&
                table.SelectionStyle.RightBorderColor == mQuickTableBorderColor;
            if ((borders & TableBorders.Bottom) == TableBorders.Bottom) result = result &&
                table.SelectionStyle.BottomBorderStyle == mQuickTableBorderStyle &&
                table.SelectionStyle.BottomBorderSize == mQuickTableBorderSize &&
                table.SelectionStyle.BottomBorderColor == mQuickTableBorderColor;
            if ((borders & TableBorders.InnerHorizontal) == TableBorders.InnerHorizontal) result = result &&
                table.SelectionStyle.InnerHorizontalBorderStyle == mQuickTableBorderStyle &&
                table.SelectionStyle.InnerHorizontalBorderSize == mQuickTableBorderSize &&
                table.SelectionStyle.InnerHorizontalBorderColor == mQuickTableBorderColor;
            if ((borders & TableBorders.InnerVertical) == TableBorders.InnerVertical) result = result &&
                table.SelectionStyle.InnerVerticalBorderStyle == mQuickTableBorderStyle &&
                table.SelectionStyle.InnerVerticalBorderSize == mQuickTableBorderSize &&
                table.SelectionStyle.InnerVerticalBorderColor == mQuickTableBorderColor;
            return result;
        }
        bool executeToggleTableBorder(TableBorders borders, object parameter) {
            ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null) {
                TableStyleInfo table = getSelectedTableStyle();
                if (table != null) {
                    var areOld = getAreQuickTableBordersSet(table, borders);
                    // areOld is computed from the original mask before None is widened below. As a
                    // result, a fully matching edge set is cleared, an unset or partly matching
                    // set gets the quick border, and None always clears. Example: toggling Outer
                    // when only the left edge matches gives areOld false, so all four outside
                    // edges receive the quick style, size and color.
                    var targetStyle = (areOld || borders == TableBorders.None) ? TableBorderLineStyle.None : mQuickTableBorderStyle;
                    var targetSize = (areOld || borders == TableBorders.None) ? 0f : mQuickTableBorderSize;
                    // A fresh ColorInfo is the cleared color, written together with style None and
                    // size zero.
                    var targetColor = (areOld || borders == TableBorders.None) ? new ColorInfo() : mQuickTableBorderColor;
                    // None carries no edge bits, so it is widened to All here to make the
                    // assignments below touch all six edges.
                    if (borders == TableBorders.None) borders = TableBorders.All;
                    if ((borders & TableBorders.Left) == TableBorders.Left) {
                        table.SelectionStyle.LeftBorderStyle = targetStyle;
                        table.SelectionStyle.LeftBorderSize = targetSize;
                        table.SelectionStyle.LeftBorderColor = targetColor;
                    }
                    if ((borders & TableBorders.Top) == TableBorders.Top) {
                        table.SelectionStyle.TopBorderStyle = targetStyle;
                        table.SelectionStyle.TopBorderSize = targetSize;
                        table.SelectionStyle.TopBorderColor = targetColor;
                    }
                    if ((borders & TableBorders.Right) == TableBorders.Right) {
                        table.SelectionStyle.RightBorderStyle = targetStyle;
                        table.SelectionStyle.RightBorderSize = targetSize;
                        table.SelectionStyle.RightBorderColor = targetColor;
                    }
                    if ((borders & TableBorders.Bottom) == TableBorders.Bottom) {
                        table.SelectionStyle.BottomBorderStyle = targetStyle;
                        table.SelectionStyle.BottomBorderSize = targetSize;
                        table.SelectionStyle.BottomBorderColor = targetColor;
                    }
                    if ((borders & TableBorders.InnerHorizontal) == TableBorders.InnerHorizontal) {
                        table.SelectionStyle.InnerHorizontalBorderStyle = targetStyle;
                        table.SelectionStyle.InnerHorizontalBorderSize = targetSize;
                        table.SelectionStyle.InnerHorizontalBorderColor = targetColor;
                    }
                    if ((borders & TableBorders.InnerVertical) == TableBorders.InnerVertical) {
                        table.SelectionStyle.InnerVerticalBorderStyle = targetStyle;
                        table.SelectionStyle.InnerVerticalBorderSize = targetSize;
                        table.SelectionStyle.InnerVerticalBorderColor = targetColor;
                    }
                    // The assignments above only change the TableStyleInfo; nothing reaches the
                    // document until ApplyToEditor runs.
                    table.ApplyToEditor();
                    // The button's check state follows the new state: checked after setting the
                    // quick border, unchecked after clearing it.
                    checkableParameter.IsChecked = !areOld;
                    checkableParameter.Handled = true;
                    return true;
                }
                // With no selected table, nothing is changed and the button is shown unchecked.
                checkableParameter.IsChecked = false;
                checkableParameter.Handled = true;
                return false;
            }
            // A parameter that is not checkable is left alone, and nothing is applied.
            return false;
        }
        #endregion
        #region ToggleInsideHorizontalBorder
        /// <summary>
        /// Border can-handlers check only IsReadOnly before delegating to canToggleTableBorder; the
        /// matching execute-handlers also refuse while IsUpdating.
        /// </summary>
        bool canToggleInsideHorizontalBorder(ICommand command, object parameter) {
            if (IsReadOnly)
                return false;
            return canToggleTableBorder(TableBorders.InnerHorizontal, parameter);
        }
        bool executeToggleInsideHorizontalBorder(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            // Every border execute-handler records its command in
            // ExecuteCurrentBorderCommand.AdoptedCommand once the guards pass. This happens before
            // the toggle runs, even when no table ends up selected.
            ExecuteCurrentBorderCommand.AdoptedCommand = command;
            return executeToggleTableBorder(TableBorders.InnerHorizontal, parameter);
        }
        #endregion
        #region ToggleInsideVerticalBorder
        bool canToggleInsideVerticalBorder(ICommand command, object parameter) {
            if (IsReadOnly)
                return false;
            return canToggleTableBorder(TableBorders.InnerVertical, parameter);
        }
        bool executeToggleInsideVerticalBorder(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            ExecuteCurrentBorderCommand.AdoptedCommand = command;
            return executeToggleTableBorder(TableBorders.InnerVertical, parameter);
        }
        #endregion
        #region ToggleInsideBorders
        bool canToggleInsideBorders(ICommand command, object parameter) {
            if (IsReadOnly)
                return false;
            return canToggleTableBorder(TableBorders.Inner, parameter);
        }
        bool executeToggleInsideBorders(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            ExecuteCurrentBorderCommand.AdoptedCommand = command;
            return executeToggleTableBorder(TableBorders.Inner, parameter);
        }
        #endregion
        #region ToggleAllBorders
        bool canToggleAllBorders(ICommand command, object parameter) {
            if (IsReadOnly)
                return false;
            return canToggleTableBorder(TableBorders.All, parameter);
        }
        bool executeToggleAllBorders(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            ExecuteCurrentBorderCommand.AdoptedCommand = command;
            return executeToggleTableBorder(TableBorders.All, parameter);
        }
        #endregion
        #region ToggleLeftBorder
        bool canToggleLeftBorder(ICommand command, object parameter) {
            if (IsReadOnly)
                return false;
            return canToggleTableBorder(TableBorders.Left, parameter);
        }
        bool executeToggleLeftBorder(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            ExecuteCurrentBorderCommand.AdoptedCommand = command;
            return executeToggleTableBorder(TableBorders.Left, parameter);
        }
        #endregion
        #region ToggleRightBorder
        bool canToggleRightBorder(ICommand command, object parameter) {
            if (IsReadOnly)
                return false;
            return canToggleTableBorder(TableBorders.Right, parameter);
        }
        bool executeToggleRightBorder(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            ExecuteCurrentBorderCommand.AdoptedCommand = command;
            return executeToggleTableBorder(TableBorders.Right, parameter);
        }
        #endregion
        #region ToggleTopBorder
        bool canToggleTopBorder(ICommand command, object parameter) {
            if (IsReadOnly)
                return false;
            return canToggleTableBorder(TableBorders.Top, parameter);
        }
        bool executeToggleTopBorder(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            ExecuteCurrentBorderCommand.AdoptedCommand = command;
            return executeToggleTableBorder(TableBorders.Top, parameter);
        }
        #endregion
        #region ToggleBottomBorder
        bool canToggleBottomBorder(ICommand command, object parameter) {
            if (IsReadOnly)
                return false;
            return canToggleTableBorder(TableBorders.Bottom, parameter);
        }
        bool executeToggleBottomBorder(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            ExecuteCurrentBorderCommand.AdoptedCommand = command;
            return executeToggleTableBorder(TableBorders.Bottom, parameter);
        }
        #endregion
        #region ToggleOutsideBorders
        bool canToggleOutsideBorders(ICommand command, object parameter) {
            if (IsReadOnly)
                return false;
            return canToggleTableBorder(TableBorders.Outer, parameter);
        }
        bool executeToggleOutsideBorders(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            ExecuteCurrentBorderCommand.AdoptedCommand = command;
            return executeToggleTableBorder(TableBorders.Outer, parameter);
        }
        #endregion
        #region SetNoBorder
        bool canSetNoBorder(ICommand command, object parameter) {
            if (IsReadOnly)
                return false;
            bool result = canToggleTableBorder(TableBorders.None, parameter);
            ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null)
                checkableParameter.IsChecked = false;
            return result;
        }
        bool executeSetNoBorder(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            ExecuteCurrentBorderCommand.AdoptedCommand = command;
            return executeToggleTableBorder(TableBorders.None, parameter);
        }
        #endregion
        #region ShowBordersDialog
        bool canShowBordersDialog(ICommand command, object parameter) {
            // The dialog button is never shown checked. Its enablement depends only on IsReadOnly,
            // not on a table being selected.
            ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null) {
                checkableParameter.IsChecked = false;
                checkableParameter.Handled = true;
            }
            return !IsReadOnly;
        }
        /// <summary>
        /// Returns true once past the guards, whether or not a table was selected or the dialog was
        /// accepted.
        /// </summary>
        bool executeShowBordersDialog(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            ExecuteCurrentBorderCommand.AdoptedCommand = command;
            showBordersDialog();
            return true;
        }
        /// <summary>
        /// Builds a fresh TableStyleInfo from the current selection and hands it to the dialog
        /// through CurrentStyle. The same object is applied only when the dialog returns true, so a
        /// false or null result leaves the document unchanged. The apply runs inside the using
        /// block opened by editor.CreateUpdate, so it stays within that update scope until
        /// disposal.
        /// </summary>
        void showBordersDialog() {
            Table currentTable = getSelectedTable();
            if (currentTable != null) {
                TableStyleInfo table = TableStyleInfo.CreateFromSelection(editor);
                TableBordersDialog dialog = new TableBordersDialog();
                dialog.CurrentStyle = table;
                if (Context.ShowDialog(dialog) == true) {
                    using (editor.CreateUpdate()) {
                        table.ApplyToEditor();
                    }
                }
            }
        }
        #endregion
        #region SetSpecificBackgroundColor
        /// <summary>
        /// Pushes the current shading of the selected cells into the brush parameter so the picker
        /// can show it. A single shared color other than Empty or Transparent becomes a
        /// SolidColorBrush. Blank shading, mixed colors or no readable cells all give null. The
        /// return value is only enablement: not read-only and a table selected.
        /// </summary>
        bool canSetSpecificBackgroundColor(ICommand command, object parameter) {
            BrushValueCommandParameter brushParameter = parameter as BrushValueCommandParameter;
            if (brushParameter != null) {
                System.Drawing.Color? currentTableCellsBackgroundColor = getSelectedCellsColor();
                if (currentTableCellsBackgroundColor.HasValue) {
                    if (currentTableCellsBackgroundColor.Value != System.Drawing.Color.Empty && currentTableCellsBackgroundColor.Value != System.Drawing.Color.Transparent)
                        brushParameter.UpdatedValue = new SolidColorBrush(DocumentUtility.ToMediaColor(currentTableCellsBackgroundColor.Value));
                    else brushParameter.UpdatedValue = null;
                }
                else brushParameter.UpdatedValue = null;
                // Handled is set on every branch, so null is also reported as the updated value
                // for blank or mixed selections.
                brushParameter.Handled = true;
            }
            return !IsReadOnly && this.getSelectedTable() != null;
        }
        bool executeSetSpecificBackgroundColor(ICommand command, object parameter) {
            BrushValueCommandParameter brushParameter = parameter as BrushValueCommandParameter;
            if (IsUpdating || brushParameter == null || IsReadOnly)
                return false;
            // Only a Commit action changes cells; any other action returns true and leaves the
            // document untouched.
            if (brushParameter.Action == ValueCommandParameterAction.Commit) {
                SolidColorBrush brush = brushParameter.Value as SolidColorBrush;
                // A brush that is not a SolidColorBrush has no single color to apply, so it is
                // rejected.
                if (brush == null)
                    return false;
                setSelectedCellsColor(DocumentUtility.ToDrawingColor(brush.Color));
                invalidateSelection();
                // The committed brush is passed with false, the same flag the blank command uses,
                // while the color dialog path passes true.
                DocumentUtility.UpdateBackgroundColorBrush(brush, false);
                brushParameter.Handled = true;
            }
            return true;
        }
        #endregion
        #region SetCurrentBackgroundColor
        bool canSetCurrentBackgroundColor(ICommand command, object parameter) {
            return !IsReadOnly && getSelectedTable() != null;
        }
        bool executeSetCurrentBackgroundColor(ICommand command, object parameter) {
            // Uses the brush held in SetCurrentBackgroundColor.CurrentBrush rather than anything
            // in the parameter; with no brush there the command does nothing and returns false.
            SolidColorBrush brush = SetCurrentBackgroundColor.CurrentBrush;
            if (IsUpdating || brush == null || IsReadOnly)
                return false;
            setSelectedCellsColor(DocumentUtility.ToDrawingColor(brush.Color));
            invalidateSelection();
            return true;
        }
        #endregion
        /// <summary>
        /// Returns the one background color shared by every selected cell. It returns null when
        /// colors differ, no cell is visited, no table is selected, or the selection is not a
        /// SelectedCellsCollection. Null therefore means mixed or unknown, never blank; blank cells
        /// report Empty or Transparent.
        /// </summary>
        System.Drawing.Color? getSelectedCellsColor() {
            Table table = getSelectedTable();
            if (table != null) {
                using (editor.CreateUpdate()) {
                    DevExpress.XtraRichEdit.Tables.Native.SelectedCellsCollection selectedCells = editor.Model.Selection.SelectedCells as DevExpress.XtraRichEdit.Tables.Native.SelectedCellsCollection;
                    // Casting to object makes this a plain reference test that bypasses any
                    // overloaded equality operator.
                    if ((object)selectedCells != null) {
                        System.Drawing.Color? result = null;
                        // first records whether the first visited cell has already seeded result.
                        bool first = false;
                        DevExpress.XtraRichEdit.Model.TableCell tableCell;
                        for (int iRange = 0; iRange < selectedCells.RowsCount; iRange++) {
                            DevExpress.XtraRichEdit.Tables.Native.SelectedCellsIntervalInRow range = selectedCells[iRange];
                            // Rows with a negative IndexInTable are skipped, both here and in
                            // setSelectedCellsColor.
                            if (range.Row.IndexInTable >= 0) {
                                // The normalized start and end indices are both inclusive.
                                for (int i = range.NormalizedStartCellIndex; i <= range.NormalizedEndCellIndex; i++) {
                                    tableCell = range.Row.Cells[i];
                                    // Once a mismatch sets result to null, HasValue stays false
                                    // and later cells cannot restore it. Example: red, red, blue,
                                    // red gives red after two cells, null at blue, and still null
                                    // at the end.
                                    if (!first) {
                                        result = tableCell.BackgroundColor;
                                        first = true;
                                    }
                                    else if (result.HasValue &&
                                        result.Value != tableCell.BackgroundColor)
                                        result = null;
                                }
                            }
                        }
                        return result;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Writes the same color to every selected cell found by the walk used in
        /// getSelectedCellsColor. With no table, or a selection of another type, it does nothing.
        /// Callers follow it with invalidateSelection.
        /// </summary>
        void setSelectedCellsColor(System.Drawing.Color color) {
            Table table = getSelectedTable();
            if (table != null) {
                using (editor.CreateUpdate()) {
                    DevExpress.XtraRichEdit.Tables.Native.SelectedCellsCollection selectedCells = editor.Model.Selection.SelectedCells as DevExpress.XtraRichEdit.Tables.Native.SelectedCellsCollection;
                    if ((object)selectedCells != null) {
                        for (int iRange = 0; iRange < selectedCells.RowsCount; iRange++) {
                            DevExpress.XtraRichEdit.Tables.Native.SelectedCellsIntervalInRow range = selectedCells[iRange];
                            if (range.Row.IndexInTable >= 0) {
                                for (int i = range.NormalizedStartCellIndex; i <= range.NormalizedEndCellIndex; i++) {
                                    DevExpress.XtraRichEdit.Model.TableCell tableCell = range.Row.Cells[i];
                                    tableCell.BackgroundColor = color;
                                }
                            }
                        }
                    }
                }
            }
        }
        #region SetBlankBackgroundColor
        /// <summary>
        /// Checks the blank-shading button when the selected cells share Empty or Transparent, and
        /// unchecks it for any other shared color. With mixed colors or no readable cells, the
        /// parameter is left untouched and not marked Handled.
        /// </summary>
        bool canSetBlankBackgroundColor(ICommand command, object parameter) {
            ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null) {
                System.Drawing.Color? currentTableCellsBackgroundColor = getSelectedCellsColor();
                if (currentTableCellsBackgroundColor.HasValue) {
                    if (currentTableCellsBackgroundColor.Value == System.Drawing.Color.Empty ||
                        currentTableCellsBackgroundColor == System.Drawing.Color.Transparent)
                        checkableParameter.IsChecked = true;
                    else checkableParameter.IsChecked = false;
                    checkableParameter.Handled = true;
                }
            }
            // Enablement is independent of the check state: not read-only and a table selected.
            return !IsReadOnly && this.getSelectedTable() != null;
        }
        bool executeSetBlankBackgroundColor(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            // Blank shading is written as Transparent, not Empty; getSelectedCellsColor then
            // reports Transparent, which the can-handlers above treat as blank.
            setSelectedCellsColor(System.Drawing.Color.Transparent);
            DocumentUtility.UpdateBackgroundColorBrush(null, false);
            invalidateSelection();
            return true;
        }
        #endregion
        #region ChooseBackgroundColor
        bool canChooseBackgroundColor(ICommand command, object parameter) {
            return !IsReadOnly && getSelectedTable() != null;
        }
        bool executeChooseBackgroundColor(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            var dialog = new ColorPickerDialog();
            // Mixed or unknown shading (null) falls back to Empty, so it joins blank shading in
            // seeding the dialog with opaque white.
            System.Drawing.Color currentBackgroundColor = getSelectedCellsColor() ?? System.Drawing.Color.Empty;
            if (currentBackgroundColor == System.Drawing.Color.Empty || currentBackgroundColor == System.Drawing.Color.Transparent)
                currentBackgroundColor = System.Drawing.Color.FromArgb(255, 255, 255, 255);
            dialog.Color = DocumentUtility.ToMediaColor(currentBackgroundColor);
            // InitialColor and Color start equal, both taken from the seeded shading.
            dialog.InitialColor = dialog.Color;
            var dialogResult = Context.ShowDialog(dialog);
            if (dialogResult == true && dialogResult.HasValue) {
                currentBackgroundColor = DocumentUtility.ToDrawingColor(dialog.Color);
                // Opaque white maps back to Transparent, so choosing white clears the shading and
                // mirrors the white seed used for blank cells. Example: blank cells open as white,
                // and accepting that unchanged writes Transparent, so they stay blank.
                if (currentBackgroundColor == System.Drawing.Color.FromArgb(255, 255, 255, 255))
                    currentBackgroundColor = System.Drawing.Color.Transparent;
                setSelectedCellsColor(currentBackgroundColor);
                // The brush passed on carries the dialog's color even when the cells were set to
                // Transparent.
                DocumentUtility.UpdateBackgroundColorBrush(new SolidColorBrush(dialog.Color), true);
                invalidateSelection();
            }
            // Returns true once past the guards, whether the dialog was accepted or cancelled.
            return true;
        }
        #endregion
        #region DeleteTableCells
        /// <summary>
        /// Enabled only when not read-only and canRunCommand accepts the DevExpress command id,
        /// here the command that shows the delete-cells form.
        /// </summary>
        bool canDeleteTableCells(ICommand command, object parameter) {
            return !this.IsReadOnly && this.canRunCommand(RichEditCommandId.ShowDeleteTableCellsForm);
        }
        bool executeDeleteTableCells(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            // Runs ShowDeleteTableCellsForm, the form command, rather than deleting cells
            // directly. The true result does not report what happened in the form.
            runCommand(RichEditCommandId.ShowDeleteTableCellsForm);
            return true;
        }
        #endregion
        #region DeleteTableColumns
        bool canDeleteTableColumns(ICommand command, object parameter) {
            // Columns and rows use their own DevExpress command ids, with the same read-only and
            // canRunCommand test as cells.
            return !this.IsReadOnly && this.canRunCommand(RichEditCommandId.DeleteTableColumns);
        }
        bool executeDeleteTableColumns(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            // Deletes through the command id without a form; the handler returns true once
            // runCommand has been called.
            runCommand(RichEditCommandId.DeleteTableColumns);
            return true;
        }
        #endregion
        #region DeleteTableRows
        bool canDeleteTableRows(ICommand command, object parameter) {
            return !this.IsReadOnly && this.canRunCommand(RichEditCommandId.DeleteTableRows);
        }
        bool executeDeleteTableRows(ICommand command, object parameter) {
            if (IsUpdating || IsReadOnly)
                return false;
            // Mirrors the column handler: past the guards, runCommand is called and true is
            // returned.
            runCommand(RichEditCommandId.DeleteTableRows);
            return true;
        }
        #endregion
    }
}
