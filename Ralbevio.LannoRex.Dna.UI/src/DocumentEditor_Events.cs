/*
 * Ribbon command handlers for the rich-text editor, in pairs. A can-method reports whether the
 * command is enabled and, through the command parameter, the current checked state or value; an
 * execute-method applies the change. Editing handlers return early when IsReadOnly, and most also
 * when IsUpdating. They then either run a RichEditCommandId through runCommand, or build a command
 * object, refresh its UI state, write the chosen value and force-execute it, usually followed by
 * invalidateSelection. The default underline and strikethrough toggles share state with the
 * specific-style galleries through the Tag of the matching Commands.DocumentCommands entry, which
 * holds the last chosen style and falls back to Single. Text colour uses Color.Empty to mean
 * automatic, and the editor's default text colour is mapped to and from that empty value; printing
 * converts the document through Open XML and Aspose.Words to XPS bytes.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Utils;
using DevExpress.Utils.Commands;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Services;
using DevExpress.XtraRichEdit.Utils;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.Xpf.RichEdit;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Keyoti.RapidSpell;
using Color = System.Drawing.Color;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal sealed partial class DocumentEditor
    {
        #region Paste
        /// <summary>
        /// Executes the paste.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executePaste(ICommand command, object parameter)
        {
            // In read-only mode nothing is pasted and false is returned; unlike most other execute
            // handlers here, IsUpdating is not checked.
            if (!IsReadOnly)
            {
                // Pastes through the editor's PasteSelection command id rather than reading the
                // clipboard here, and invalidateSelection runs afterwards, as after the other
                // edits in this file that change the selection's content.
                runCommand(RichEditCommandId.PasteSelection);
                invalidateSelection();
                return true;
            }
            return false;
        }
        #endregion

        #region Undo
        /// <summary>
        /// Determines whether [can undo] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can undo] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        private bool canUndo(ICommand command, object parameter)
        {
            // Both conditions must hold, so a read-only pane disables Undo even when the editor
            // still has undo history.
            return (!IsReadOnly) && editor.CanUndo;
        }

        /// <summary>
        /// Executes the undo.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executeUndo(ICommand command, object parameter)
        {
            // Returns true whenever the pane is editable, even if CanUndo turns out false and
            // nothing is undone; false only means the pane is read-only.
            if (!IsReadOnly)
            {
                // CanUndo is rechecked here so Undo is called only when a step exists, whatever
                // state the button last showed.
                if (editor.CanUndo)
                    editor.Undo();
                return true;
            }
            return false;
        }
        #endregion

        #region Redo
        /// <summary>
        /// Determines whether [can redo] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can redo] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        private bool canRedo(ICommand command, object parameter)
        {
            // Mirror of canUndo: requires an editable pane and at least one redo step reported by
            // the editor.
            return (!IsReadOnly) && editor.CanRedo;
        }

        /// <summary>
        /// Executes the redo.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executeRedo(ICommand command, object parameter)
        {
            // Same contract as executeUndo: true for any editable pane, whether or not a redo step
            // was available.
            if (!IsReadOnly)
            {
                if (editor.CanRedo)
                    editor.Redo();
                return true;
            }
            return false;
        }

        #endregion

        #region Select All
        /// <summary>
        /// Determines whether [can execute select all] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can execute select all] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        private bool canSelectAll(ICommand command, object parameter)
        {
            // Always enabled, including in read-only mode, since selecting changes no content.
            return true;
        }

        /// <summary>
        /// Executes the select all.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executeSelectAll(ICommand command, object parameter)
        {
            // No IsReadOnly or IsUpdating guard, so the whole document can be selected in a
            // read-only pane.
            runCommand(RichEditCommandId.SelectAll);
            return true;
        }

        #endregion

        #region Format Painter
        /// <summary>
        /// Determines whether [can execute format painter] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can execute format painter] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        private bool canFormatPainter(ICommand command, object parameter)
        {
            // The checked state comes from mIsFormatPainting rather than from the editor; the tag
            // handed to the callback is ignored.
            return canToggleCommand(parameter, (tag) => mIsFormatPainting);
        }

        /// <summary>
        /// Handles the execution of the FormatPainterCommand.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executeFormatPainter(ICommand command, object parameter)
        {
            // Like the style toggles, format painting is blocked while IsUpdating or read-only,
            // returning false in both cases.
            if (IsUpdating || IsReadOnly)
                return false;

            // A first click starts painting and a click while mIsFormatPainting is set stops it,
            // so the same command switches the mode both ways.
            if (!mIsFormatPainting)
            {
                startFormatPainter(false);
            }
            else
            {
                stopFormatPainter();
            }
            // True is returned for either direction of the toggle.
            return true;
        }
        #endregion

        #region Print

        /// <summary>
        /// Determines whether [can print] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can print] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        private bool canPrint(ICommand command, object parameter)
        {
            // Always enabled; printing only reads the document, so no read-only or updating check
            // is made.
            return true;
        }

        /// <summary>
        /// Prints the specified document.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executePrint(ICommand command, object parameter)
        {
            // Printing takes three in-memory steps: export from the editor as Open XML, load into
            // Aspose.Words, and save as XPS; the editor's document itself is not modified.
            Aspose.Words.Document asposeDoc;
            using (var stream = new System.IO.MemoryStream())
            {
                // The export writes the whole document, not just the current selection.
                editor.Document.SaveDocument(stream, DocumentFormat.OpenXml);
                // SaveDocument leaves the stream positioned at its end; without rewinding,
                // Aspose.Words would start reading at the end and find no content.
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                // LoadFormat is fixed to Docx to match the Open XML export above instead of
                // relying on format detection; the document is loaded in full before the using
                // block disposes the stream.
                asposeDoc = new Aspose.Words.Document(stream, new Aspose.Words.LoadOptions { LoadFormat = Aspose.Words.LoadFormat.Docx });
            }

            byte[] documentBytes;
            using (var asposeStream = new System.IO.MemoryStream())
            {
                // XPS is a fixed-page format, so the page layout Aspose.Words computes during this
                // save is what is printed.
                asposeDoc.Save(asposeStream, Aspose.Words.SaveFormat.Xps);
                // ToArray copies the whole buffer regardless of the stream position, so no rewind
                // is needed before it.
                documentBytes = asposeStream.ToArray();
            }

            // The XPS bytes are handed to PrintingHelper together with Context and an empty
            // string.
            PrintingHelper.PrintDocument(Context, documentBytes, string.Empty);

            // Always true once the conversion finishes; an exception from any of the steps
            // propagates to the caller instead.
            return true;
        }
        #endregion

        #region Print Preview
        /// <summary>
        /// Determines whether [can print preview] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can print preview] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        private bool canPrintPreview(ICommand command, object parameter)
        {
            // Always enabled, like canPrint, with no read-only or updating check.
            return true;
        }

        /// <summary>
        /// Shows a print preview of the document.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executePrintPreview(ICommand command, object parameter)
        {
            // Same Open XML to Aspose.Words to XPS pipeline as executePrint; only the final
            // PrintingHelper call differs, so a change to the conversion has to be made in both
            // handlers.
            Aspose.Words.Document asposeDoc;
            using (var stream = new System.IO.MemoryStream())
            {
                editor.Document.SaveDocument(stream, DocumentFormat.OpenXml);
                // Rewind after saving so the load below reads the document from its first byte.
                stream.Seek(0, SeekOrigin.Begin);

                asposeDoc = new Aspose.Words.Document(stream, new Aspose.Words.LoadOptions { LoadFormat = Aspose.Words.LoadFormat.Docx });
            }

            byte[] documentBytes;
            using (var asposeStream = new System.IO.MemoryStream())
            {
                asposeDoc.Save(asposeStream, Aspose.Words.SaveFormat.Xps);
                documentBytes = asposeStream.ToArray();
            }

            // The same XPS bytes go to the preview method instead of the print method.
            PrintingHelper.PrintPreviewDocument(Context, documentBytes, string.Empty);

            return true;
        }
        #endregion

        /// <summary>
        /// Shared can-handler for toggle buttons. When the parameter is checkable, the callback
        /// decides IsChecked from the parameter's Tag and Handled is set. Enablement depends only
        /// on IsReadOnly, for any parameter type.
        /// </summary>
        private bool canToggleCommand(object parameter, Func<object, bool?> isCheckedCallback)
        {
            var checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null)
            {
                // A null result from the callback puts the button in the indeterminate state that
                // bool? allows.
                checkableParameter.IsChecked = isCheckedCallback(checkableParameter.Tag);
                checkableParameter.Handled = true;
            }

            // Returned even for a non-checkable parameter, so enablement never depends on the
            // callback's answer.
            return (!IsReadOnly);
        }

        #region Toggle Bold
        /// <summary>
        /// Determines whether [can execute toggle bold] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can execute toggle bold] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        private bool canToggleBold(ICommand command, object parameter)
        {
            // The bold button's checked state is read from the editor's ToggleFontBold command
            // through getIsCommandChecked; the tag is not used.
            return canToggleCommand(parameter, (tag) => getIsCommandChecked(RichEditCommandId.ToggleFontBold));
        }

        /// <summary>
        /// Executes the toggle bold.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executeToggleBold(ICommand command, object parameter)
        {
            // Blocked while IsUpdating as well as when read-only, returning false in both cases.
            if (IsUpdating || IsReadOnly)
                return false;

            // Runs the editor's bold toggle on the current selection; no invalidateSelection call
            // follows, unlike paste and the case commands.
            runCommand(RichEditCommandId.ToggleFontBold);
            return true;
        }
        #endregion


        #region Toggle Italic
        /// <summary>
        /// Determines whether [can execute toggle italic] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can execute toggle italic] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        private bool canToggleItalic(ICommand command, object parameter)
        {
            // Checked state comes from ToggleFontItalic, in the same way as bold.
            return canToggleCommand(parameter, (tag) => getIsCommandChecked(RichEditCommandId.ToggleFontItalic));
        }

        /// <summary>
        /// Executes the toggle italic.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executeToggleItalic(ICommand command, object parameter)
        {
            // Same guard as bold: false while updating or read-only.
            if (IsUpdating || IsReadOnly)
                return false;

            runCommand(RichEditCommandId.ToggleFontItalic);
            return true;
        }
        #endregion

        #region Underline and Strikethrough commands
        /// <summary>
        /// Returns a range that always covers text to inspect. A non-empty range comes back
        /// unchanged, and an empty one (a caret) becomes the single character before it, or the
        /// character at it when the caret is at the document start. For a caret at position 5 the
        /// result starts at 4 with length 1.
        /// </summary>
        DocumentRange getInfoRange(DocumentRange range)
        {
            if (range.Length == 0)
            {
                // Comparing against Document.Range.Start keeps the start from moving below the
                // document's first position.
                if (range.Start > editor.Document.Range.Start)
                    return editor.Document.CreateRange(range.Start.ToInt() - 1, 1);
                else
                    return editor.Document.CreateRange(range.Start, 1);
            }
            else
                return range;
        }

        #region Underline Command
        /// <summary>
        /// Reports underline state to a style gallery. A command built with UnderlineType.None is
        /// used only to read the selection's current underline type into UpdatedValue, and whether
        /// it can run decides enablement together with IsReadOnly.
        /// </summary>
        bool canSetSpecificUnderline(ICommand command, object parameter)
        {
            UnderlineStyleValueCommandParameter iCommandPar = parameter as UnderlineStyleValueCommandParameter;
            // Created even when the parameter is of another type, because canRunCommand needs it
            // for the return value.
            var toggleUnderlineGenericCommand = new ToggleUnderlineGenericCommand(editor, UnderlineType.None);

            if (iCommandPar != null)
            {
                // UpdatedValue takes whatever GetUnderlineType returns, null included.
                iCommandPar.UpdatedValue = toggleUnderlineGenericCommand.GetUnderlineType();
                iCommandPar.Handled = true;
            }

            return (!IsReadOnly) && this.canRunCommand(toggleUnderlineGenericCommand);
        }
        /// <summary>
        /// Applies an underline type picked from a gallery, then remembers it as the style for the
        /// plain underline toggle.
        /// </summary>
        bool executeSetSpecificUnderline(ICommand command, object parameter)
        {
            UnderlineStyleValueCommandParameter iCommandPar = parameter as UnderlineStyleValueCommandParameter;

            // A parameter of another type or a null one is refused with false, as are IsUpdating
            // and read-only.
            if (IsUpdating || iCommandPar == null || IsReadOnly)
                return false;

            // Since we don't have access to the UnderlineCommand used by RichEditView directly, we'll create a default one and we'll
            // execute it with the specified underline type.
            if (iCommandPar.Action == ValueCommandParameterAction.Commit)
            {
                // A Changed action without a value returns false; any other action falls through
                // to return true without touching the document.
                if (iCommandPar.Value == null)
                    return false;
                // Each choice gets a fresh command built with the picked type; .Value.Value
                // unwraps the nullable held in the parameter.
                ToggleUnderlineGenericCommand toggleUnderlineGenericCommand = new ToggleUnderlineGenericCommand(editor, iCommandPar.Value.Value);
                ICommandUIState state = toggleUnderlineGenericCommand.CreateDefaultCommandUIState();
                // The state is refreshed by UpdateUIState so that Enabled reflects the current
                // selection before anything is applied.
                toggleUnderlineGenericCommand.UpdateUIState(state);
                if (state.Enabled)
                {
                    // ForceExecute applies the change using the prepared state.
                    toggleUnderlineGenericCommand.ForceExecute(state);
                    // Storing the type in ToggleDefaultUnderline.Tag makes the next click of the
                    // default underline button apply this same style, and
                    // canToggleDefaultUnderline compares the selection against it.
                    Commands.DocumentCommands.ToggleDefaultUnderline.Tag = iCommandPar.Value;
                    // Handled is set only when the change was applied; a disabled state leaves it
                    // unset but still returns true.
                    iCommandPar.Handled = true;
                    invalidateSelection();
                }
            }
            return true;
        }
        #endregion
        #region Toggle Default Underline
        /// <summary>
        /// Checks the default underline button when the selection's underline type equals the
        /// remembered Tag, and shows it indeterminate when no single type is reported.
        /// </summary>
        bool canToggleDefaultUnderline(ICommand command, object parameter)
        {
            var checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null)
            {
                // On first use Tag falls back to UnderlineType.Single, so the button has a style
                // to compare and apply before any gallery choice.
                if (Commands.DocumentCommands.ToggleDefaultUnderline.Tag == null)
                    Commands.DocumentCommands.ToggleDefaultUnderline.Tag = UnderlineType.Single;

                // If Tag holds something other than an UnderlineType, the checked state is left
                // alone and Handled stays unset.
                if (Commands.DocumentCommands.ToggleDefaultUnderline.Tag is UnderlineType)
                {
                    // As in canSetSpecificUnderline, a command built with None serves only to read
                    // the current type.
                    var checkCommand = new ToggleUnderlineGenericCommand(editor, UnderlineType.None);
                    UnderlineType? currentValue = checkCommand.GetUnderlineType();
                    // Example: with Tag Single, a double underline gives false, a single underline
                    // gives true, and a null reading gives the indeterminate state.
                    if (currentValue != null)
                        checkableParameter.IsChecked = (currentValue.Value == (UnderlineType)Commands.DocumentCommands.ToggleDefaultUnderline.Tag);
                    else
                        checkableParameter.IsChecked = null;
                    checkableParameter.Handled = true;
                }
            }
            // Enablement depends only on IsReadOnly, whatever the parameter.
            return (!IsReadOnly);
        }

        /// <summary>
        /// Applies the remembered underline type from Tag to the selection and copies the resulting
        /// checked state back to the button.
        /// </summary>
        bool executeToggleDefaultUnderline(ICommand command, object parameter)
        {
            if (IsUpdating || IsReadOnly)
                return false;
            // A missing or wrong-typed Tag is reset to Single before the cast below, so that cast
            // always finds an UnderlineType.
            if (!(Commands.DocumentCommands.ToggleDefaultUnderline.Tag is UnderlineType))
                Commands.DocumentCommands.ToggleDefaultUnderline.Tag = UnderlineType.Single;

            // Nothing is applied unless the parameter is checkable; a plain invocation still
            // returns true.
            var checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null)
            {
                var value = (UnderlineType)Commands.DocumentCommands.ToggleDefaultUnderline.Tag;
                // Built with the remembered type, and refreshed before Enabled is tested, as in
                // executeSetSpecificUnderline.
                ToggleUnderlineGenericCommand toggleUnderlineGenericCommand = new ToggleUnderlineGenericCommand(editor, value);
                ICommandUIState state = toggleUnderlineGenericCommand.CreateDefaultCommandUIState();
                toggleUnderlineGenericCommand.UpdateUIState(state);
                if (state.Enabled)
                {
                    toggleUnderlineGenericCommand.ForceExecute(state);
                    // The button's checked value is taken from state.Checked after execution.
                    checkableParameter.IsChecked = state.Checked;
                    checkableParameter.Handled = true;
                    invalidateSelection();
                }
            }
            // True also when the command was disabled and nothing changed.
            return true;
        }
        #endregion
        #region ShowUnderlinesDialog Command
        /// <summary>
        /// Enabled whenever the pane is editable; no command state is consulted.
        /// </summary>
        bool canShowUnderlinesDialog(ICommand command, object parameter)
        {
            return (!IsReadOnly);
        }
        bool executeShowUnderlinesDialog(ICommand command, object parameter)
        {
            // True is returned once showFontDialog returns; its outcome is not examined, and
            // read-only mode returns false without opening anything.
            if (!IsReadOnly)
            {
                showFontDialog(true);
                return true;
            }
            return false;
        }
        #endregion
        #region Strinkthrough
        /// <summary>
        /// Strikethrough counterpart of canSetSpecificUnderline: a command built with
        /// StrikeoutType.None reads the current strikeout type into UpdatedValue, and enablement
        /// needs both an editable pane and canRunCommand.
        /// </summary>
        bool canSetSpecificStrikethrough(ICommand command, object parameter)
        {
            StrikethroughStyleValueCommandParameter iCommandPar = parameter as StrikethroughStyleValueCommandParameter;
            var toggleStrikethroughCommand = new ToggleStrikethroughGenericCommand(editor, StrikeoutType.None);

            if (iCommandPar != null)
            {
                iCommandPar.UpdatedValue = toggleStrikethroughCommand.GetStrikeoutType();
                iCommandPar.Handled = true;
            }

            return (!IsReadOnly) && this.canRunCommand(toggleStrikethroughCommand);
        }
        /// <summary>
        /// Applies a strikeout type picked from a gallery and stores it in
        /// ToggleDefaultStrikethrough.Tag, with the same steps and return values as
        /// executeSetSpecificUnderline.
        /// </summary>
        bool executeSetSpecificStrikethrough(ICommand command, object parameter)
        {
            StrikethroughStyleValueCommandParameter iCommandPar = parameter as StrikethroughStyleValueCommandParameter;

            if (IsUpdating || iCommandPar == null || IsReadOnly)
                return false;

            // Since we don't have access to the StrikethroughCommand used by RichEditView directly, we'll create a default one and we'll
            // execute it with the specified StrikeoutType.
            if (iCommandPar.Action == ValueCommandParameterAction.Commit)
            {
                // A Changed action with no value is refused; other actions return true untouched.
                if (iCommandPar.Value == null)
                    return false;
                ToggleStrikethroughGenericCommand toggleStrikethroughCommand = new ToggleStrikethroughGenericCommand(editor, iCommandPar.Value.Value);
                ICommandUIState state = toggleStrikethroughCommand.CreateDefaultCommandUIState();
                // UpdateUIState must run before Enabled is read, otherwise the unrefreshed default
                // state would be tested.
                toggleStrikethroughCommand.UpdateUIState(state);
                if (state.Enabled)
                {
                    toggleStrikethroughCommand.ForceExecute(state);
                    // Remembered so the default strikethrough button applies and compares against
                    // this type next.
                    Commands.DocumentCommands.ToggleDefaultStrikethrough.Tag = iCommandPar.Value;
                    iCommandPar.Handled = true;
                    invalidateSelection();
                }
            }
            return true;
        }
        #endregion

        #region ToggleDefaultStrikethrough Command
        /// <summary>
        /// Same checking rule as the default underline button, using strikeout types and a Single
        /// fallback.
        /// </summary>
        bool canToggleDefaultStrikethrough(ICommand command, object parameter)
        {
            var checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null)
            {
                if (Commands.DocumentCommands.ToggleDefaultStrikethrough.Tag == null)
                    Commands.DocumentCommands.ToggleDefaultStrikethrough.Tag = StrikeoutType.Single;

                if (Commands.DocumentCommands.ToggleDefaultStrikethrough.Tag is StrikeoutType)
                {
                    var checkCommand = new ToggleStrikethroughGenericCommand(editor, StrikeoutType.None);
                    StrikeoutType? currentValue = checkCommand.GetStrikeoutType();
                    // A null reading from GetStrikeoutType sets IsChecked to null, the
                    // indeterminate state.
                    if (currentValue != null)
                        checkableParameter.IsChecked = (currentValue.Value == (StrikeoutType)Commands.DocumentCommands.ToggleDefaultStrikethrough.Tag);
                    else
                        checkableParameter.IsChecked = null;
                    checkableParameter.Handled = true;
                }
            }
            return (!IsReadOnly);
        }

        /// <summary>
        /// Applies the remembered strikeout type, resetting Tag to Single when it is missing or of
        /// another type.
        /// </summary>
        bool executeToggleDefaultStrikethrough(ICommand command, object parameter)
        {
            if (IsUpdating || IsReadOnly)
                return false;
            if (!(Commands.DocumentCommands.ToggleDefaultStrikethrough.Tag is StrikeoutType))
                Commands.DocumentCommands.ToggleDefaultStrikethrough.Tag = StrikeoutType.Single;

            // As with underline, only a checkable parameter leads to a change; others return true
            // with no effect.
            var checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null)
            {
                var value = (StrikeoutType)Commands.DocumentCommands.ToggleDefaultStrikethrough.Tag;
                ToggleStrikethroughGenericCommand toggleStrikethroughCommand = new ToggleStrikethroughGenericCommand(editor, value);
                ICommandUIState state = toggleStrikethroughCommand.CreateDefaultCommandUIState();
                toggleStrikethroughCommand.UpdateUIState(state);
                if (state.Enabled)
                {
                    toggleStrikethroughCommand.ForceExecute(state);
                    // The checked state after execution comes from the command's UI state.
                    checkableParameter.IsChecked = state.Checked;
                    checkableParameter.Handled = true;
                    invalidateSelection();
                }
            }

            return true;
        }
        #endregion
        #endregion

        #region Font commands
        /// <summary>
        /// Determines whether [can execute set font family] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can execute set font family] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        bool canSetFontFamily(ICommand command, object parameter)
        {
            // Shows the selection's current font in the font box: the name from FontCommand is
            // looked up in FontItemsCollection.Instance and written to UpdatedValue.
            var typefaceParameter = parameter as TypefaceValueCommandParameter;
            var fontCommand = new FontCommand(editor);
            if (typefaceParameter != null)
            {
                typefaceParameter.UpdatedValue = FontItemsCollection.Instance.Find(fontCommand.GetName());
                typefaceParameter.Handled = true;
            }
            // Enablement requires both an editable pane and a runnable FontCommand.
            return (!IsReadOnly) && this.canRunCommand(fontCommand);
        }

        /// <summary>
        /// Executes the set font family.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        bool executeSetFontFamily(ICommand command, object parameter)
        {
            var typefaceParameter = parameter as TypefaceValueCommandParameter;

            // Refused when updating, read-only or when the parameter is not a
            // TypefaceValueCommandParameter.
            if (IsUpdating || typefaceParameter == null || IsReadOnly)
                return false;

            // Only a Changed action applies a font; other actions return true with nothing done.
            if (typefaceParameter.Action == ValueCommandParameterAction.Commit)
            {
                if (typefaceParameter.Value == null)
                    return false;
                getSurroundingWordRange();
                bool shouldRepaintSelection;

                var fontCommand = new FontCommand(editor);
                // The UI state is cast to a string-valued state because the font is set by name.
                var state = fontCommand.CreateDefaultCommandUIState() as IValueBasedCommandUIState<string>;
                fontCommand.UpdateUIState(state);
                if (state.Enabled)
                {
                    // The typeface's DisplayName becomes the font name written to the selection.
                    state.Value = typefaceParameter.Value.DisplayName;
                    fontCommand.ForceExecute(state);
                    // Recorded as a recent font only after the font was actually applied.
                    FontItemsCollection.Instance.AddRecentFont(typefaceParameter.Value);
                    shouldRepaintSelection = true;
                }
                else
                    shouldRepaintSelection = false;

                // Handled is set whether or not the font was applied, while the selection is
                // invalidated only when it was.
                typefaceParameter.Handled = true;
                if (shouldRepaintSelection)
                    invalidateSelection();
            }
            return true;
        }
        #endregion

        #region Lowercase Command
        /// <summary>
        /// Determines whether [can toggle lower case] [the specified command,parameter].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can toggle lower case] [the specified command,parameter]; otherwise, <c>false</c>.
        /// </returns>
        private bool canLowerCase(ICommand command, object parameter)
        {
            // Enabled only for an editable pane where the editor can run MakeTextLowerCase.
            return (!IsReadOnly) && canRunCommand(RichEditCommandId.MakeTextLowerCase);
        }
        /// <summary>
        /// Executes the lower case.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executeLowerCase(ICommand command, object parameter)
        {
            if (IsUpdating || IsReadOnly)
                return false;

            // The case change applies to the current selection and is followed by
            // invalidateSelection, as with upper case and toggle case.
            runCommand(RichEditCommandId.MakeTextLowerCase);
            invalidateSelection();

            return true;
        }

        #endregion

        #region Uppercase

        /// <summary>
        /// Determines whether [can toggle upper case] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can toggle upper case] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        private bool canUpperCase(ICommand command, object parameter)
        {
            // Same rule as canLowerCase, checked against MakeTextUpperCase.
            return (!IsReadOnly) && canRunCommand(RichEditCommandId.MakeTextUpperCase);
        }
        /// <summary>
        /// Executes the upper case.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executeUpperCase(ICommand command, object parameter)
        {
            if (IsUpdating || IsReadOnly)
                return false;
            runCommand(RichEditCommandId.MakeTextUpperCase);
            invalidateSelection();
            return true;
        }

        #endregion

        #region Toggle Case Command
        /// <summary>
        /// Determines whether [can toggle case] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can toggle case] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        private bool canToggleCase(ICommand command, object parameter)
        {
            // Enabled when the pane is editable and ToggleTextCase can run.
            return (!IsReadOnly) && canRunCommand(RichEditCommandId.ToggleTextCase);
        }
        /// <summary>
        /// Executes the case.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool executeToggleCase(ICommand command, object parameter)
        {
            if (IsUpdating || IsReadOnly)
                return false;
            runCommand(RichEditCommandId.ToggleTextCase);
            invalidateSelection();
            return true;
        }

        #endregion

        #region Change Color Commands
        #region Text Color
        /// <summary>
        /// Determines whether [can execute set specific text color] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can execute set specific text color] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        bool canSetSpecificTextColor(ICommand command, object parameter)
        {
            // Reports the selection's text colour to a colour picker: the default colour and
            // Color.Empty both show as a null brush, any other colour as a new SolidColorBrush.
            var brushParameter = parameter as BrushValueCommandParameter;
            var textColorCommand = new TextColorCommand(editor);
            if (brushParameter != null)
            {
                Color? color = textColorCommand.GetColor();
                if (color != null)
                {
                    // Example: a selection in the default CharacterStyleInfo text colour gives a
                    // null UpdatedValue, the same as an empty colour or a null reading, while a
                    // red selection gives a red SolidColorBrush.
                    if ((color.Value.IsEmpty) || color.Value == CharacterStyleInfo.Default.TextColor.Value.ToDrawingColor())
                        brushParameter.UpdatedValue = null;
                    else
                        brushParameter.UpdatedValue = new SolidColorBrush(color.Value.ToMediaColor());
                }
                else
                    brushParameter.UpdatedValue = null;
                brushParameter.Handled = true;
            }

            // Enablement needs an editable pane and a runnable TextColorCommand.
            return (!IsReadOnly) && this.canRunCommand(textColorCommand);
        }

        /// <summary>
        /// Executes the set specific text color.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        bool executeSetSpecificTextColor(ICommand command, object parameter)
        {
            BrushValueCommandParameter brushParameter = parameter as BrushValueCommandParameter;

            // Refused when updating, read-only or when the parameter is not a
            // BrushValueCommandParameter.
            if (IsUpdating || brushParameter == null || IsReadOnly)
                return false;

            // Since we don't have access to the TextColorCommand used by RichEditView directly, we'll create a default one and we'll
            // execute it with the specified SolidColorBrush.
            if (brushParameter.Action == ValueCommandParameterAction.Commit)
            {
                // A value that is not a SolidColorBrush, or no value at all, yields null here and
                // is applied as the automatic colour.
                SolidColorBrush brush = brushParameter.Value as SolidColorBrush;
                var textColorCommand = new TextColorCommand(editor);
                var state = textColorCommand.CreateDefaultCommandUIState() as IValueBasedCommandUIState<Color>;
                textColorCommand.UpdateUIState(state);
                if (state.Enabled)
                {
                    // Color.Empty stands for the automatic text colour, the same value
                    // canSetSpecificTextColor maps back to a null brush.
                    if (brush == null)
                        state.Value = Color.Empty;
                    else
                        state.Value = brush.Color.ToDrawingColor();

                    textColorCommand.ForceExecute(state);
                    invalidateSelection();
                    // After applying, the chosen brush, possibly null, is passed to
                    // DocumentUtility.UpdateTextColorBrush with false.
                    DocumentUtility.UpdateTextColorBrush(brush, false);
                    brushParameter.Handled = true;
                }
            }
            return true;
        }
        #endregion

        #region Set Current Command
        /// <summary>
        /// Determines whether [can execute set current text color, by parameter] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can execute set current text color, by parameter] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        bool canSetCurrentTextColor(ICommand command, object parameter)
        {
          // The brush is not examined here, so a null CurrentBrush shows up only as a false return
          // from execute.
          return (!IsReadOnly) && canRunCommand(new TextColorCommand(editor));
        }

        /// <summary>
        /// Executes the set current text color, by parameter.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        bool executeSetCurrentTextColor(ICommand command, object parameter)
        {
            // The colour comes from the command's CurrentBrush; the parameter is ignored.
            SolidColorBrush brush = Commands.DocumentCommands.SetCurrentTextColor.CurrentBrush;

            if (IsUpdating || brush == null || IsReadOnly)
                return false;
            
            TextColorCommand textcmd = new TextColorCommand(editor);
            IValueBasedCommandUIState<Color> state = textcmd.CreateDefaultCommandUIState() as IValueBasedCommandUIState<Color>;
            textcmd.UpdateUIState(state);
            if (state.Enabled)
            {
                // The DynamicBrushes.WindowText brush is treated as automatic and stored as
                // Color.Empty; every other brush contributes its own colour.
                if (brush == DynamicBrushes.WindowText)
                    state.Value = Color.Empty;
                else
                    state.Value = brush.Color.ToDrawingColor();

                textcmd.ForceExecute(state);
                invalidateSelection();
            }

            // True even when the command was disabled and no colour was applied.
            return true;
        }
        #endregion

        #region Automatic TextColor Command
        /// <summary>
        /// Determines whether [can set automatic text color] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can set automatic text color] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        bool canSetAutomaticTextColor(ICommand command, object parameter)
        {
            // The automatic button is checked when the selection's colour is empty or equals the
            // default text colour, and indeterminate when no colour is reported.
            var checkableParameter = parameter as ICheckableCommandParameter;
            var textcmd = new TextColorCommand(editor);
            if (checkableParameter != null)
            {
                Color? color = textcmd.GetColor();
                if (color != null)
                {
                    checkableParameter.IsChecked = (color.Value.IsEmpty || color.Value == CharacterStyleInfo.Default.TextColor.Value.ToDrawingColor());
                }
                else
                    checkableParameter.IsChecked = null;
                checkableParameter.Handled = true;
            }
            // Enablement, as for the other colour commands, needs an editable pane and a runnable
            // TextColorCommand.
            return (!IsReadOnly) && canRunCommand(textcmd);
        }
        /// <summary>
        /// Executes the set automatic text color.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        bool executeSetAutomaticTextColor(ICommand command, object parameter)
        {
            if (IsUpdating || IsReadOnly)
                return false;
            var textcmd = new TextColorCommand(editor);
            var state = textcmd.CreateDefaultCommandUIState() as IValueBasedCommandUIState<Color>;
            textcmd.UpdateUIState(state);
            if (state.Enabled)
            {
                // Color.Empty requests the automatic colour, matching how the other colour
                // handlers encode it.
                state.Value = Color.Empty;
                textcmd.ForceExecute(state);
                var checkableParameter = parameter as ICheckableCommandParameter;
                if (checkableParameter != null)
                {
                    // The button is marked checked straight away rather than waiting for the next
                    // can-query.
                    checkableParameter.IsChecked = true;
                    checkableParameter.Handled = true;
                }
                // A null brush is passed to UpdateTextColorBrush for the automatic colour.
                DocumentUtility.UpdateTextColorBrush(null, false);
                invalidateSelection();
                // Unlike most handlers here, a disabled command makes this one return false.
                return true;
            }
            return false;
        }
        #endregion

        #region Choose Color
        /// <summary>
        /// Determines whether [can choose text color] [the specified command].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [can choose text color] [the specified command]; otherwise, <c>false</c>.
        /// </returns>
        bool canChooseTextColor(ICommand command, object parameter)
        {
            // Same enablement rule as canSetCurrentTextColor.
            return (!IsReadOnly) && canRunCommand(new TextColorCommand(editor));
        }

        /// <summary>
        /// Executes the choose text color.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        bool executeChooseTextColor(ICommand command, object parameter)
        {
            if (IsUpdating || IsReadOnly)
                return false;
            var textcmd = new TextColorCommand(editor);
            ICommandUIState state = textcmd.CreateDefaultCommandUIState();
            // If the state is not value-based, the dialog is never shown and false is returned.
            var valueUIState = state as IValueBasedCommandUIState<Color>;
            if (valueUIState != null)
            {
                textcmd.UpdateUIState(state);
                if (state.Enabled)
                {
                    var colorPickerDialog = new ColorPickerDialog();
                    // The dialog opens on the selection's colour, or on the default text colour
                    // when GetColor reports none.
                    Color? currentColor = textcmd.GetColor();
                    colorPickerDialog.Color = (currentColor != null ? currentColor.GetValueOrDefault() : CharacterStyleInfo.Default.TextColor.Value.ToDrawingColor()).ToMediaColor();
                    colorPickerDialog.InitialColor = colorPickerDialog.Color;
                    colorPickerDialog.ShowTransparency = true;
                    // Only an explicit true from ShowDialog applies the colour; cancelling still
                    // returns true below.
                    bool? dialogResult = Context.ShowDialog(colorPickerDialog);
                    if (dialogResult == true)
                    {
                        // Picking exactly the default text colour stores Color.Empty, so it is
                        // applied as automatic; any other colour is applied as picked.
                        if (colorPickerDialog.Color.ToDrawingColor() == CharacterStyleInfo.Default.TextColor.Value.ToDrawingColor())
                            valueUIState.Value = Color.Empty;
                        else
                            valueUIState.Value = colorPickerDialog.Color.ToDrawingColor();
                        // state and valueUIState are the same object, so the value set through
                        // valueUIState is what ForceExecute uses.
                        textcmd.ForceExecute(state);
                        // The picked colour is passed as a new brush to UpdateTextColorBrush with
                        // true, even when it was stored as automatic.
                        DocumentUtility.UpdateTextColorBrush(new SolidColorBrush(colorPickerDialog.Color), true);
                        invalidateSelection();
                    }

                    return true;
                }
            }
            // False when the state is not value-based or the command is disabled.
            return false;
        }
        #endregion

        #endregion
    }
}
