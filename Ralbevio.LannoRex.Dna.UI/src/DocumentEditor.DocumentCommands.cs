/*
 * Implements the editor's ribbon command handlers as can/execute pairs. Each can method decides
 * whether a command is enabled, and each execute method performs it, returning false when the
 * editor is read-only, mid-update, or given an unusable parameter. The insertion handlers (symbol,
 * picture, flowchart, mockup, hyperlink) build their content first, then replace the current
 * selection inside an editor update scope. Find, replace and spell check let the context reuse an
 * open dialog, and otherwise create one. The list handlers read the selection's list style through
 * DocumentUtility and either apply or remove a list. The toggle commands share their style with
 * the set-specific commands through the ToggleStyle values on DocumentCommands: a set-specific
 * execute writes that value and the next toggle reads it.
 */
namespace Ralbevio.LannoRex.Dna.UI {
    using ActiproSoftware.Windows.Controls.Ribbon.Input;
    using DevExpress.Office;
    using DevExpress.XtraRichEdit.API.Native;
    using Ralbevio.LannoRex.Dna.Diagram;
    using Ralbevio.LannoRex.Dna.UI.Commands;
    using Ralbevio.LannoRex.Dna.UI.Diagram;
    using Ralbevio.LannoRex.Dna.UI.Properties;
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.IO.Compression;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Table = DevExpress.XtraRichEdit.API.Native.Table;
    using TableRow = DevExpress.XtraRichEdit.API.Native.TableRow;

    internal sealed partial class DocumentEditor {
        #region InsertSymbol

        /// <summary>
        /// Inserts the symbol carried by a SymbolValueCommandParameter in place of the selection
        /// and sets the font of just that character. It then puts the caret after the character
        /// with the prior font restored. Returns false only for the read-only, updating or
        /// wrong-parameter cases; any other action, or a null SymbolInfo, still returns true
        /// without editing.
        /// </summary>
        private bool executeInsertSymbol(ICommand command, object parameter) {
            // Returns false without touching the document while the editor is updating or
            // read-only; most execute methods below open with this same guard.
            if (this.IsUpdating || this.IsReadOnly) {
                return false;
            }

            // Get the command parameters
            SymbolValueCommandParameter commandParameter = parameter as SymbolValueCommandParameter;
            // Any other parameter type is rejected, so the command does nothing unless it receives
            // a SymbolValueCommandParameter.
            if (commandParameter == null) {
                return false;
            }

            // Check for value
            if (commandParameter.Action == ValueCommandParameterAction.Commit) {
                // Insert the symbol as specified using the right font

                // Get the symbol info
                SymbolInfo symbolInfo = commandParameter.Value;
                if (symbolInfo != null) {
                    using (this.editor.CreateUpdate()) {
                        // The symbol is recorded in the recent list inside the same update scope
                        // as the insertion.
                        DocumentCommands.InsertSymbol.AddRecentSymbol(symbolInfo);

                        // The start is captured before Replace because the selection changes
                        // afterwards; it anchors the one-character range below. Example: with text
                        // selected from 10 to 14, the symbol replaces those four characters and
                        // occupies 10..11.
                        int startPosition = this.editor.SelectionRange.Start.ToInt();

                        // Insert the symbol
                        this.editor.Document.Replace(this.editor.SelectionRange, symbolInfo.Character.ToString());

                        // Select the new symbol character
                        DocumentRange range = this.editor.Document.CreateRange(startPosition, 1);
                        // The end of the new character (11 in the example above) is where typing
                        // resumes, so it is both where the old font is restored and where the
                        // caret lands.
                        DocumentPosition position = range.End;

                        // Holds the font the new character had before any change, as carried over
                        // from the replaced text; it is written back at the caret once the symbol
                        // font is set.
                        string oldFontName;
                        using (IDisposableCharacterProperties properties = this.editor.CreateCharacterUpdate(range)) {
                            oldFontName = properties.FontName;

                            // A symbol with its own typeface always gets that font. Otherwise the
                            // current font is kept unless FontItemsCollection does not know it or
                            // it is itself a symbol font; in those cases a text font is
                            // substituted.
                            if (!String.IsNullOrEmpty(symbolInfo.TypefaceName)) {
                                // Specify the specified typeface name
                                properties.FontName = symbolInfo.TypefaceName;
                            }
                            else {
                                NamedTypeface namedTypeface = FontItemsCollection.Instance.Find(properties.FontName);
                                // The substitute is the project's Normal standard style font
                                // family when a project is open, and the system menu font when
                                // none is.
                                if (namedTypeface == null || DocumentUtility.IsSymbolFont(namedTypeface)) {
                                    // Specify the editor font
                                    if (Context.Project != null) {
                                        properties.FontName = Context.Project.GetStandardStyle(StandardStyleId.Normal).CharacterFormatting.FontFamily;
                                    }
                                    else {
                                        properties.FontName = System.Windows.Forms.SystemInformation.MenuFont.Name;
                                    }
                                }
                            }
                        }

                        // Reset font to what it was before - otherwise, it will always stick with the symbol font after it's been used once
                        using (IDisposableCharacterProperties restoreProperties = this.editor.CreateCharacterUpdate(this.editor.Document.CreateRange(position, 0))) {
                            // The zero-length range at the character's end sets the old font for
                            // text typed next, without changing the formatting of the symbol
                            // itself.
                            restoreProperties.FontName = oldFontName;
                        }

                        // Move the cursor
                        this.editor.Select(position, 0);
                    }

                    // Refresh the insert symbol command
                    this.invalidateSelection();
                }
            }

            // Also returned when the action is not Value, so such calls count as executed without
            // changing the document.
            return true;
        }

        /// <summary>
        /// Enabled whenever the editor is editable; unlike the execute method it does not also
        /// check IsUpdating.
        /// </summary>
        private bool canShowInsertSymbolDialog(ICommand command, object parameter) {
            return !this.IsReadOnly;
        }

        private bool executeShowInsertSymbolDialog(ICommand command, object parameter) {
            if (this.IsUpdating || this.IsReadOnly) {
                return false;
            }

            // The first lambda recognises an already open AddSymbolDialog and the second creates a
            // new one, so this method never constructs the dialog itself.
            this.Context.Show(
                window => window is AddSymbolDialog,
                () => new AddSymbolDialog(this.Context, false));

            return true;
        }

        #endregion

        #region InsertPicture

        private bool canInsertPicture(ICommand command, object parameter) {
            return !this.IsReadOnly;
        }

        /// <summary>
        /// Asks for an image file, loads it into a System.Drawing image and replaces the selection
        /// with it. Every listed load failure is caught and leaves the image null, which leads to
        /// the invalid-image message instead. Cancelling the file dialog changes nothing. Always
        /// returns true once past the read-only and updating checks.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool executeInsertPicture(ICommand command, object parameter) {
            if (this.IsUpdating || this.IsReadOnly) {
                return false;
            }

            // Configure open file dialog box 
            OpenFileDialog dlg = new OpenFileDialog();
            // Restrict the image types that can be loaded
            dlg.Filter = Properties.Resources.DocumentCommands_InsertPicture_Filter;

            // Show open file dialog box 
            bool? result = this.Context.ShowDialog(dlg);

            // Process open file dialog box results
            if (result == true) {
                // Open document 
                string fileName = dlg.FileName;
                // Stays null unless a load path succeeds; the null check after the catch blocks
                // relies on this to choose between inserting and showing the message.
                Image image = null;

                try {
                    // Get image from file
                    // Check if .wmp
                    string extension = Path.GetExtension(fileName);
                    // This branch decodes the file with WmpBitmapDecoder and re-encodes it as PNG
                    // in memory, then builds the Image from the PNG bytes.
                    if (String.Compare(extension, ".wmp", StringComparison.OrdinalIgnoreCase) == 0) {
                        using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read)) {
                            // The whole file is copied into a memory buffer sized to the file
                            // length; BitmapCacheOption.OnLoad makes the decoder read the pixels
                            // while that buffer is still open.
                            using (MemoryStream memoryStream = new MemoryStream((int)stream.Length)) {
                                // Resize memory stream
                                memoryStream.SetLength(stream.Length);

                                // Copy bytes to memory stream
                                stream.Read(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);

                                // Create decoder
                                WmpBitmapDecoder decoder = new WmpBitmapDecoder(memoryStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

                                // Save image from wmp
                                using (MemoryStream convertedStream = new MemoryStream()) {
                                    // Only frame 0 is encoded, so any further frames in the file
                                    // are not part of the inserted picture.
                                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                                    encoder.Frames.Add(decoder.Frames[0]);
                                    encoder.Save(convertedStream);

                                    // Save leaves the position at the end of the stream, and
                                    // FromStream reads from the current position, so the stream
                                    // must be rewound first.
                                    convertedStream.Seek(0, SeekOrigin.Begin);
                                    image = Image.FromStream(convertedStream);
                                }
                            }
                        }
                    }
                    else {
                        // GDI+ reports an unsupported or corrupt image file from Image.FromFile as
                        // OutOfMemoryException, which is why that type appears among the catch
                        // blocks below.
                        image = Image.FromFile(fileName);
                    }
                }
                catch (ArgumentException) {
                    // Do nothing
                }
                catch (FileFormatException) {
                    // Do nothing
                }
                catch (FileNotFoundException) {
                    // Do nothing
                }
                catch (UnauthorizedAccessException) {
                    // Do nothing
                }
                catch (System.Security.SecurityException) {
                    // Do nothing
                }
                catch (FormatException) {
                    // Do nothing
                }
                catch (IOException) {
                    // Do nothing
                }
                catch (OutOfMemoryException) {
                    // Do nothing
                }

                if (image != null) {
                    using (this.editor.CreateUpdate()) {
                        // Deleting first collapses the selection, so the picture is inserted at
                        // its start and takes the place of the selected content within one update.
                        this.editor.Document.Delete(this.editor.SelectionRange);
                        this.editor.Document.InsertImage(this.editor.SelectionRange.Start, image);
                    }
                }
                else {
                    // Reached for any caught exception, so an unreadable or missing file shows the
                    // same message as a file in a wrong format.
                    this.Context.MessageBox(Properties.Resources.DocumentEditor_InvalidImage, Properties.Resources.DialogTitle, MessageBoxButton.OK);
                }
            }

            return true;
        }

        #endregion

        #region InsertFlowchart

        /// <summary>
        /// The flowchart and mockup commands differ only in the DiagramType they pass to
        /// insertDiagram, which does all the work.
        /// </summary>
        private bool canInsertFlowchart(ICommand command, object parameter) {
            return !this.IsReadOnly;
        }

        private bool executeInsertFlowchart(ICommand command, object parameter) {
            if (this.IsUpdating || this.IsReadOnly) {
                return false;
            }

            return this.insertDiagram(DiagramType.Flowchart);
        }

        #endregion

        #region InsertMockup

        /// <summary>
        /// Same enabling rule as the flowchart command: only the read-only state matters.
        /// </summary>
        private bool canInsertMockup(ICommand command, object parameter) {
            return !this.IsReadOnly;
        }

        private bool executeInsertMockup(ICommand command, object parameter) {
            if (this.IsUpdating || this.IsReadOnly) {
                return false;
            }

            return this.insertDiagram(DiagramType.Mockup);
        }

        #endregion

        /// <summary>
        /// Opens a modal DiagramWindow for a new diagram seeded from project settings. If the
        /// window returns a different DiagramInfo, the diagram is rendered to a PNG image scaled to
        /// fit the first section's text width and inserted in place of the selection, with the
        /// diagram attached. Always returns true, whether or not anything is inserted.
        /// </summary>
        private bool insertDiagram(DiagramType diagramType) {
            // Create diagram info
            DiagramInfo diagramInfo = new DiagramInfo();
            diagramInfo.DiagramType = diagramType;
            // Only Flowchart is tested, so every other diagram type receives the mockup settings.
            if (diagramType == DiagramType.Flowchart) {
                this.Context.ProjectSettings.FlowchartSettings.Apply(diagramInfo);
            }
            else {
                this.Context.ProjectSettings.MockupSettings.Apply(diagramInfo);
            }

            // Show the diagram window
            DiagramWindow window;
            // The wait cursor covers window construction and first display. oldCursor is put back
            // exactly once, either by the Activated handler or by the outer finally block.
            Cursor oldCursor = Mouse.OverrideCursor;
            bool resetCursor = true;
            try {
                Mouse.OverrideCursor = Cursors.Wait;
                window = new DiagramWindow(this.Context, diagramInfo);
                // On activation the cursor is restored and resetCursor is cleared, so the finally
                // block does not restore it a second time after the dialog closes. If the
                // constructor throws or the window never activates, resetCursor stays true and the
                // finally block restores the cursor.
                EventHandler activeHandler = (sender2, e2) => { Mouse.OverrideCursor = oldCursor; resetCursor = false; };
                try {
                    window.Activated += activeHandler;
                    this.Context.ShowDialog(window);
                }
                finally {
                    // The handler is removed once ShowDialog returns, so it is attached only while
                    // the dialog is showing.
                    window.Activated -= activeHandler;
                }
            }
            finally {
                if (resetCursor) {
                    Mouse.OverrideCursor = oldCursor;
                }
            }
            // Getting back the very instance passed in leaves the document untouched; only a
            // different instance is treated as a finished diagram and replaces diagramInfo.
            if (!Object.ReferenceEquals(window.FinalDiagram, diagramInfo)) {
                // Add a new editable diagram
                diagramInfo = window.FinalDiagram;

                // Get the diagram size
                System.Windows.Size imageSize = DiagramUI.GetDiagramImageSize(diagramInfo, double.NaN);

                // Calculate the maximum image size
                double imageSizeMaximumWidth = imageSize.Width / 96d * DocumentUtility.TwipsPerInch;

                // Get the available width
                float availableWidth;
                // Dividing by 96 and multiplying by 1440 treats imageSize as 1/96-inch units and
                // yields twips: a 960-wide diagram is 10 inches, or 14400 twips. The page width is
                // read from the first section only, taking Height when the page is marked
                // landscape and Width otherwise.
                if (this.editor.Document.Sections[0].Page.Landscape) {
                    availableWidth = this.editor.Document.Sections[0].Page.Height;
                }
                else {
                    availableWidth = this.editor.Document.Sections[0].Page.Width;
                }

                // The text width is the page width less both side margins, converted from document
                // units to twips so it can be compared with the image width.
                double availableWidthTwips = DocumentUtility.DocumentUnitsToTwips(availableWidth - this.editor.Document.Sections[0].Margins.Left - this.editor.Document.Sections[0].Margins.Right);
                double imageSizeRatio;
                const int margin = 0;
                // The image is shrunk only when it is wider than the text area and that area is
                // positive; with margin at 0 the subtraction has no effect. Example: 14400 twips
                // of image against 9360 twips available gives a ratio of 0.65, so a 960 by 600
                // diagram is rendered at 624 by 390. A narrower image, or a non-positive width,
                // keeps a ratio of 1.
                if (imageSizeMaximumWidth > (availableWidthTwips - margin) && availableWidthTwips - margin > 0) {
                    imageSizeRatio = (availableWidthTwips - margin) / imageSizeMaximumWidth;
                }
                else {
                    imageSizeRatio = 1;
                }

                // Create the image
                BitmapSource bitmapSource = DiagramUI.GetDiagramImage(diagramInfo, imageSize.Width * imageSizeRatio, imageSize.Height * imageSizeRatio, double.NaN, true);

                // The scaled WPF bitmap goes through a PNG stream because InsertImage here takes a
                // System.Drawing image. The stream is rewound before FromStream reads it.
                Image image;
                using (MemoryStream imageStream = new MemoryStream()) {
                    PngBitmapEncoder imageEncoder = new PngBitmapEncoder();
                    imageEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                    imageEncoder.Save(imageStream);

                    imageStream.Seek(0, SeekOrigin.Begin);
                    using (Image streamImage = Image.FromStream(imageStream))
                        image = new Bitmap(streamImage);
                }

                // Ties the final DiagramInfo to this image object before the image is inserted
                // into the document.
                ImageAttachment.SetAttachment(image, diagramInfo);
                using (this.editor.CreateUpdate()) {
                    // Same delete-then-insert order as the picture command: the selection
                    // collapses to its start and the diagram image takes its place.
                    this.editor.Document.Delete(this.editor.SelectionRange);
                    this.editor.Document.InsertImage(this.editor.SelectionRange.Start, image);
                }
            }

            return true;
        }

        #region InsertHyperlink

        private bool canInsertHyperlink(ICommand command, object parameter) {
            return !this.IsReadOnly;
        }

        /// <summary>
        /// Creates a hyperlink over the word around the caret, or edits the hyperlink the caret is
        /// in, using the values entered in DocumentHyperlinkDialog. Nothing changes when the dialog
        /// is cancelled or the address is left empty.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "TXTextControl.Selection.set_Text(System.String)")]
        private bool executeInsertHyperlink(ICommand command, object parameter) {
            if (this.IsUpdating || this.IsReadOnly) {
                return false;
            }

            // Get the surrounding word
            DocumentRange wordRange = this.getSurroundingWordRange();

            // Create the dialog and pre-populate
            DocumentHyperlinkDialog dialog = new DocumentHyperlinkDialog();
            // A zero-length word range leaves the dialog's display text at its default.
            if (wordRange.Length > 0) {
                dialog.DisplayText = this.editor.Document.GetText(wordRange);
            }

            // Need to find whether or not we are modifying an existing hyperlink
            DevExpress.XtraRichEdit.API.Native.Hyperlink existingHyperlink = null;
            // The first hyperlink whose range contains the selection start is the one being
            // edited. Its address and its full text replace the surrounding-word prefill.
            foreach (DevExpress.XtraRichEdit.API.Native.Hyperlink hyperlink in this.editor.Document.Hyperlinks) {
                if (hyperlink.Range.Contains(this.editor.SelectionRange.Start)) {
                    existingHyperlink = hyperlink;
                    break;
                }
            }
            // oldText is kept so that, on confirm, the link text is rewritten only when the user
            // changed it.
            string oldText = null;
            if (existingHyperlink != null) {
                dialog.Address = existingHyperlink.NavigateUri;
                oldText = this.editor.Document.GetText(existingHyperlink.Range);
                dialog.DisplayText = oldText;
            }

            // Show hyperlink dialog
            if (this.Context.ShowDialog(dialog) == true) {
                string displayText = dialog.DisplayText;
                string address = dialog.Address;
                // An empty address ends the command with no edit, for new and existing links
                // alike.
                if (!String.IsNullOrEmpty(address)) {
                    using (this.editor.CreateUpdate()) {
                        if (existingHyperlink == null) {
                            // Insert new hyperlink
                            if (String.IsNullOrEmpty(displayText)) {
                                // A new link with no display text shows its address instead.
                                displayText = address;
                            }

                            // The word range start is captured before Replace so that the new link
                            // range can be rebuilt from it afterwards.
                            int startPosition = wordRange.Start.ToInt();

                            // Insert the display text
                            this.editor.Document.Replace(wordRange, displayText);

                            // Create the hyperlink over the new text
                            DocumentRange newRange = this.editor.Document.CreateRange(startPosition, displayText.Replace("\r\n", "\n").Length);
                            // The range length counts each \r\n in the display text as one
                            // position, so text "a\r\nb" gives a link range of 3 positions, not 4.
                            DevExpress.XtraRichEdit.API.Native.Hyperlink link = this.editor.Document.CreateHyperlink(newRange);
                            link.NavigateUri = dialog.Address;

                            // Enforce standard hyperlink formatting on the new content
                            DocumentStyle hyperlinkStyle = this.Context.Project.GetStandardStyle(StandardStyleId.Hyperlink);
                            // EnsureStyle makes the project's Hyperlink standard style available
                            // in this editor; if the result is not a CharacterStyle, no style is
                            // applied to the new link.
                            CharacterStyle hyperlinkDocumentStyle = StyleUtility.EnsureStyle(this.editor, hyperlinkStyle) as CharacterStyle;
                            if (hyperlinkDocumentStyle != null) {
                                using (IDisposableCharacterProperties linkProperties = this.editor.CreateCharacterUpdate(newRange)) {
                                    linkProperties.Style = hyperlinkDocumentStyle;
                                }
                            }

                            // Move the cursor
                            this.editor.Select(newRange.End, 0);
                        }
                        else {
                            // Overwrite existing hyperlink
                            if (displayText != oldText) {
                                // Only replace the output text if the value has changed
                                this.editor.Document.Replace(existingHyperlink.Range, displayText);
                            }
                            // Text and address are compared separately, so only the part the user
                            // changed is written; the text replacement goes through the existing
                            // link's range.
                            if (dialog.Address != existingHyperlink.NavigateUri) {
                                // Only do it if value has changed
                                existingHyperlink.NavigateUri = dialog.Address;
                            }
                        }
                    }
                }
            }

            // Returned whenever the guards pass, including after a cancelled dialog or an empty
            // address.
            return true;
        }

        #endregion

        #region Find
        /// <summary>
        /// Find depends only on the read-only state, and its execute method checks only IsReadOnly,
        /// not IsUpdating.
        /// </summary>
        private bool canFind(ICommand command, object parameter) {
            return !this.IsReadOnly;
        }

        private bool executeFind(ICommand command, object parameter) {
            if (this.IsReadOnly) {
                return false;
            }

            this.find();
            return true;
        }

        #endregion

        #region Replace
        private bool canReplace(ICommand command, object parameter) {
            return !this.IsReadOnly;
        }

        /// <summary>
        /// Opens the shared find dialog with replacement allowed, through the same findReplace path
        /// as find.
        /// </summary>
        private bool executeReplace(ICommand command, object parameter) {
            if (this.IsReadOnly) {
                return false;
            }

            this.replace();
            return false;
        }

        #endregion

        #region SpellCheck

        /// <summary>
        /// Spell checking is also disabled in a secondary editor, a check that the execute method
        /// repeats.
        /// </summary>
        private bool canSpellCheck(ICommand command, object parameter) {
            return !this.IsReadOnly && !this.getIsSecondaryEditor();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private bool executeSpellCheck(ICommand command, object parameter) {
            if (this.IsReadOnly || this.IsUpdating || this.getIsSecondaryEditor()) {
                return false;
            }

            // An open SpellCheckDialog is reset, focused and reported as matched by the first
            // lambda. Any other window is rejected, and the second lambda creates a new dialog.
            this.Context.Show(
                window => {
                    SpellCheckDialog scd = window as SpellCheckDialog;
                    if (scd != null) {
                        scd.Reset();
                        scd.Focus();
                        return true;
                    }

                    return false;
                },
                () => new SpellCheckDialog(this.Context));

            return true;
        }

        private void find() {
            this.findReplace(false);
        }

        private void replace() {
            this.findReplace(true);
        }

        /// <summary>
        /// Shared by find and replace: the flag sets AllowReplace, so one FindReplaceDialog serves
        /// both modes and switches mode when reused.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void findReplace(bool replace) {
            // Get the surrounding word
            DocumentRange wordRange = this.getSurroundingWordRange();
            // The word text is read once before Show, so both lambdas capture the same value. An
            // empty result leaves FindText as Reset or the constructor left it.
            string selectedWord = this.editor.Document.GetText(wordRange);

            this.Context.Show(
                window => {
                    FindReplaceDialog frd = window as FindReplaceDialog;
                    if (frd != null) {
                        // Reset runs before AllowReplace and FindText are assigned, so it cannot
                        // overwrite the mode and text chosen for this call.
                        frd.Reset();
                        frd.AllowReplace = replace;
                        if (!String.IsNullOrEmpty(selectedWord)) {
                            frd.FindText = selectedWord;
                        }
                        frd.Focus();
                        frd.FocusFind();
                        return true;
                    }

                    return false;
                },
                () => {
                    FindReplaceDialog d = new FindReplaceDialog(this.Context);
                    d.AllowReplace = replace;
                    if (!String.IsNullOrEmpty(selectedWord)) {
                        d.FindText = selectedWord;
                    }

                    d.FocusFind();
                    return d;
                });
        }

        #endregion

        #region ToggleBullets

        /// <summary>
        /// The lambda returns true only if the selection is a bullet list whose style matches the
        /// current bullet toggle style. canToggleCommand receives that lambda together with the
        /// command parameter.
        /// </summary>
        private bool canToggleBullets(ICommand command, object parameter) {
            return this.canToggleCommand(
                parameter,
                a => {
                    ListStyleInfo toggleStyle = DocumentCommands.SetSpecificBulletStyle.ToggleStyle;
                    ListType? existingListType;
                    int? existingInstanceID;
                    ListStyleInfo existingStyle = DocumentUtility.GetListStyle(this.editor, this.editor.SelectionRange, out existingListType, out existingInstanceID);
                    this.matchInvalidAttributes(toggleStyle, existingStyle);
                    return existingListType != null && existingListType == ListType.Bullet && toggleStyle.Matches(existingStyle);
                });
        }

        /// <summary>
        /// Turns bullets on or off for the selection using the shared toggle style. A selection
        /// already in a bullet list that matches that style has its list removed. Anything else,
        /// including a numbered list or a different bullet style, gets the toggle style applied.
        /// </summary>
        private bool executeToggleBullets(ICommand command, object parameter) {
            if (this.IsReadOnly || this.IsUpdating) {
                return false;
            }

            // The toggle style is read through DocumentCommands.SetSpecificBulletStyle and written
            // by executeSetSpecificBulletStyle, so the toggle applies the last project bullet
            // style chosen there.
            ListStyleInfo toggleStyle = DocumentCommands.SetSpecificBulletStyle.ToggleStyle;

            ListType? existingListType;
            int? existingInstanceID;
            ListStyleInfo existingStyle = DocumentUtility.GetListStyle(this.editor, this.editor.SelectionRange, out existingListType, out existingInstanceID);
            // Called before the match test, in the same order as in canToggleBullets, so the
            // button state and the execute decision compare the styles in the same condition.
            this.matchInvalidAttributes(toggleStyle, existingStyle);

            bool newValue;
            if (existingListType != null && existingListType == ListType.Bullet && existingStyle != null && existingStyle.Matches(toggleStyle)) {
                newValue = false;
            }
            else {
                newValue = true;
            }

            using (this.editor.CreateUpdate()) {
                if (newValue) {
                    // Both branches run in one update scope; the last argument passes whether the
                    // selection is collapsed to a caret.
                    DocumentUtility.ApplyListStyle(this.editor, this.editor.SelectionRange, ListType.Bullet, null, toggleStyle, this.editor.SelectionRange.Length == 0);
                }
                else {
                    DocumentUtility.RemoveListStyle(this.Context.Project, this.editor, this.editor.SelectionRange);
                }
            }
            return true;
        }

        #endregion

        #region ToggleBulletStyle

        /// <summary>
        /// Does not enable by style. It reports the selection's current bullet style through
        /// commandParameter.UpdatedValue and marks the parameter handled, and its return value
        /// depends only on whether the editor is editable.
        /// </summary>
        private bool canSetSpecificBulletStyle(ICommand command, object parameter) {
            ListStyleWrapperValueCommandParameter commandParameter = parameter as ListStyleWrapperValueCommandParameter;
            if (commandParameter != null) {
                ListType? existingListType;
                int? existingInstanceID;
                ListStyleInfo existingStyle = DocumentUtility.GetListStyle(this.editor, this.editor.SelectionRange, out existingListType, out existingInstanceID);
                // The default report is ListStyleWrapper.BulletNone; it is replaced only when the
                // selection is a bullet list and a project list style matches it.
                ListStyleWrapper newValue = ListStyleWrapper.BulletNone;
                if (existingStyle != null && existingListType != null && existingListType == ListType.Bullet) {
                    DocumentListStyle match = null;
                    // Project styles are tried in order and the first whose formatting matches
                    // wins, so of two equivalent styles the earlier one is reported.
                    foreach (DocumentListStyle style in this.Context.Project.DocumentListStyles) {
                        this.matchInvalidAttributes(style.Formatting, existingStyle);
                        if (style.Formatting != null && style.Formatting.Matches(existingStyle)) {
                            match = style;
                            break;
                        }
                    }

                    if (match != null) {
                        newValue = new ListStyleWrapper();
                        newValue.Style = match;
                        // Lock is called on the new wrapper before it is handed out as the updated
                        // value.
                        newValue.Lock();
                    }
                }

                commandParameter.UpdatedValue = newValue;
                commandParameter.Handled = true;
            }

            return !this.IsReadOnly;
        }

        /// <summary>
        /// Applies the chosen bullet style to the selection, or removes the list, depending on the
        /// wrapper's NoneType. A parameter whose Action is not Value is left unhandled and returns
        /// true; a null value returns false.
        /// </summary>
        private bool executeSetSpecificBulletStyle(ICommand command, object parameter) {
            // Get the command parameters
            ListStyleWrapperValueCommandParameter commandParameter = parameter as ListStyleWrapperValueCommandParameter;
            if (this.IsUpdating || commandParameter == null || this.IsReadOnly) {
                return false;
            }

            // Check for value
            if (commandParameter.Action == ValueCommandParameterAction.Commit) {
                ListStyleWrapper style = commandParameter.Value;
                if (style == null) {
                    return false;
                }

                // A NoneType of ListType.None marks a wrapper that carries a real style; any other
                // NoneType removes the list from the selection.
                if (style.NoneType == ListType.None) {
                    DocumentUtility.ApplyListStyle(this.editor, this.editor.SelectionRange, ListType.Bullet, null, style.Style.Formatting, this.editor.SelectionRange.Length == 0);

                    // Only a style owned by the open project becomes the toggle style, so the next
                    // bullet toggle reapplies it.
                    if (style.Style != null && style.Style.Project == this.Context.Project) {
                        DocumentCommands.SetSpecificBulletStyle.ToggleStyle = style.Style.Formatting;
                    }
                }
                else {
                    DocumentUtility.RemoveListStyle(this.Context.Project, this.editor, this.editor.SelectionRange);
                }
                commandParameter.Handled = true;
            }

            return true;
        }

        #endregion

        #region EditBulletFormats

        private bool canEditBulletFormats(ICommand command, object parameter) {
            return !this.IsReadOnly;
        }

        private bool executeEditBulletFormats(ICommand command, object parameter) {
            if (this.IsReadOnly || this.IsUpdating) {
                return false;
            }

            return true;
        }

        #endregion

        #region ToggleNumberedList

        /// <summary>
        /// Same test as canToggleBullets, but checks for ListType.Numbered against the numbering
        /// toggle style.
        /// </summary>
        private bool canToggleNumbering(ICommand command, object parameter) {
            return this.canToggleCommand(
                parameter,
                a => {
                    ListStyleInfo toggleStyle = DocumentCommands.SetSpecificNumberingStyle.ToggleStyle;
                    ListType? existingListType;
                    int? existingInstanceID;
                    ListStyleInfo existingStyle = DocumentUtility.GetListStyle(this.editor, this.editor.SelectionRange, out existingListType, out existingInstanceID);
                    this.matchInvalidAttributes(toggleStyle, existingStyle);
                    return existingListType != null && existingListType == ListType.Numbered && toggleStyle.Matches(existingStyle);
                });
        }

        /// <summary>
        /// Mirrors executeToggleBullets with ListType.Numbered and
        /// SetSpecificNumberingStyle.ToggleStyle. A matching numbered list is removed; any other
        /// selection, including a bullet list, gets the numbering toggle style applied.
        /// </summary>
        private bool executeToggleNumbering(ICommand command, object parameter) {
            if (this.IsReadOnly || this.IsUpdating) {
                return false;
            }

            ListStyleInfo toggleStyle = DocumentCommands.SetSpecificNumberingStyle.ToggleStyle;

            ListType? existingListType;
            int? existingInstanceID;
            ListStyleInfo existingStyle = DocumentUtility.GetListStyle(this.editor, this.editor.SelectionRange, out existingListType, out existingInstanceID);
            this.matchInvalidAttributes(toggleStyle, existingStyle);

            bool newValue;
            if (existingListType != null && existingListType == ListType.Numbered && existingStyle != null && existingStyle.Matches(toggleStyle)) {
                newValue = false;
            }
            else {
                newValue = true;
            }

            using (this.editor.CreateUpdate()) {
                if (newValue) {
                    DocumentUtility.ApplyListStyle(this.editor, this.editor.SelectionRange, ListType.Numbered, null, toggleStyle, this.editor.SelectionRange.Length == 0);
                }
                else {
                    DocumentUtility.RemoveListStyle(this.Context.Project, this.editor, this.editor.SelectionRange);
                }
            }

            return true;
        }

        #endregion

        #region ToggleNumberingStyle

        /// <summary>
        /// Same reporting as canSetSpecificBulletStyle, restricted to numbered lists and searching
        /// the same project list style collection in the same order.
        /// </summary>
        private bool canSetSpecificNumberingStyle(ICommand command, object parameter) {
            ListStyleWrapperValueCommandParameter commandParameter = parameter as ListStyleWrapperValueCommandParameter;
            if (commandParameter != null) {
                ListType? existingListType;
                int? existingInstanceID;
                ListStyleInfo existingStyle = DocumentUtility.GetListStyle(this.editor, this.editor.SelectionRange, out existingListType, out existingInstanceID);
                // The default report here is also ListStyleWrapper.BulletNone, used whenever the
                // selection is not a numbered list or no project style matches.
                ListStyleWrapper newValue = ListStyleWrapper.BulletNone;
                if (existingStyle != null && existingListType != null && existingListType == ListType.Numbered) {
                    DocumentListStyle match = null;
                    foreach (DocumentListStyle style in this.Context.Project.DocumentListStyles) {
                        this.matchInvalidAttributes(style.Formatting, existingStyle);
                        if (style.Formatting != null && style.Formatting.Matches(existingStyle)) {
                            match = style;
                            break;
                        }
                    }

                    if (match != null) {
                        newValue = new ListStyleWrapper();
                        newValue.Style = match;
                        newValue.Lock();
                    }
                }

                commandParameter.UpdatedValue = newValue;
                commandParameter.Handled = true;
            }

            return !this.IsReadOnly;
        }

        /// <summary>
        /// Numbering counterpart of executeSetSpecificBulletStyle. A real style is applied as a
        /// numbered list and, if it belongs to the open project, becomes the numbering toggle
        /// style; any other wrapper removes the list.
        /// </summary>
        private bool executeSetSpecificNumberingStyle(ICommand command, object parameter) {
            // Get the command parameters
            ListStyleWrapperValueCommandParameter commandParameter = parameter as ListStyleWrapperValueCommandParameter;
            if (this.IsUpdating || commandParameter == null || this.IsReadOnly) {
                return false;
            }

            // Check for value
            if (commandParameter.Action == ValueCommandParameterAction.Commit) {
                ListStyleWrapper style = commandParameter.Value;
                if (style == null) {
                    return false;
                }

                if (style.NoneType == ListType.None) {
                    DocumentUtility.ApplyListStyle(this.editor, this.editor.SelectionRange, ListType.Numbered, null, style.Style.Formatting, this.editor.SelectionRange.Length == 0);

                    if (style.Style != null && style.Style.Project == this.Context.Project) {
                        // Written only for project-owned styles, so a style from elsewhere is
                        // applied once without changing what the numbering toggle applies next.
                        DocumentCommands.SetSpecificNumberingStyle.ToggleStyle = style.Style.Formatting;
                    }
                }
                else {
                    DocumentUtility.RemoveListStyle(this.Context.Project, this.editor, this.editor.SelectionRange);
                }
                commandParameter.Handled = true;
            }

            return true;
        }

        #endregion

        #region EditNumberingFormats

        private bool canEditNumberingFormats(ICommand command, object parameter) {
            return !this.IsReadOnly;
        }

        private bool executeEditNumberingFormats(ICommand command, object parameter) {
            if (this.IsReadOnly || this.IsUpdating) {
                return false;
            }

            return true;
        }

        #endregion

        #region ToggleMultilevelList

        /// <summary>
        /// Same test as the bullet and numbering toggles, but checks for ListType.Multilevel
        /// against the multilevel toggle style.
        /// </summary>
        private bool canToggleMultilevelList(ICommand command, object parameter) {
            return this.canToggleCommand(
                parameter,
                a => {
                    ListStyleInfo toggleStyle = DocumentCommands.SetSpecificMultilevelListStyle.ToggleStyle;
                    ListType? existingListType;
                    int? existingInstanceID;
                    ListStyleInfo existingStyle = DocumentUtility.GetListStyle(this.editor, this.editor.SelectionRange, out existingListType, out existingInstanceID);
                    this.matchInvalidAttributes(toggleStyle, existingStyle);
                    return existingListType != null && existingListType == ListType.Multilevel && toggleStyle.Matches(existingStyle);
                });
        }

        /// <summary>
        /// Mirrors the other toggles with ListType.Multilevel: a selection already in a matching
        /// multilevel list loses its list, and any other selection gets the multilevel toggle
        /// style.
        /// </summary>
        private bool executeToggleMultilevelList(ICommand command, object parameter) {
            if (this.IsReadOnly || this.IsUpdating) {
                return false;
            }

            ListStyleInfo toggleStyle = DocumentCommands.SetSpecificMultilevelListStyle.ToggleStyle;

            ListType? existingListType;
            int? existingInstanceID;
            ListStyleInfo existingStyle = DocumentUtility.GetListStyle(this.editor, this.editor.SelectionRange, out existingListType, out existingInstanceID);
            this.matchInvalidAttributes(toggleStyle, existingStyle);

            bool newValue;
            if (existingListType != null && existingListType == ListType.Multilevel && existingStyle != null && existingStyle.Matches(toggleStyle)) {
                newValue = false;
            }
            else {
                newValue = true;
            }

            using (this.editor.CreateUpdate()) {
                if (newValue) {
                    // As in the other toggles, the caret-only flag is computed from the selection
                    // length at the moment of applying.
                    DocumentUtility.ApplyListStyle(this.editor, this.editor.SelectionRange, ListType.Multilevel, null, toggleStyle, this.editor.SelectionRange.Length == 0);
                }
                else {
                    DocumentUtility.RemoveListStyle(this.Context.Project, this.editor, this.editor.SelectionRange);
                }
            }

            return true;
        }

        #endregion

        #region ToggleMultilevelListStyle

        /// <summary>
        /// Reports the selection's multilevel list style the same way the bullet and numbering
        /// versions do; the three differ only in the ListType checked.
        /// </summary>
        private bool canSetSpecificMultilevelListStyle(ICommand command, object parameter) {
            ListStyleWrapperValueCommandParameter commandParameter = parameter as ListStyleWrapperValueCommandParameter;
            if (commandParameter != null) {
                ListType? existingListType;
                int? existingInstanceID;
                ListStyleInfo existingStyle = DocumentUtility.GetListStyle(this.editor, this.editor.SelectionRange, out existingListType, out existingInstanceID);
                ListStyleWrapper newValue = ListStyleWrapper.BulletNone;
                if (existingStyle != null && existingListType != null && existingListType == ListType.Multilevel) {
                    DocumentListStyle match = null;
                    foreach (DocumentListStyle style in this.Context.Project.DocumentListStyles) {
                        this.matchInvalidAttributes(style.Formatting, existingStyle);
                        if (style.Formatting != null && style.Formatting.Matches(existingStyle)) {
                            match = style;
                            break;
                        }
                    }

                    if (match != null) {
                        newValue = new ListStyleWrapper();
                        newValue.Style = match;
                        // Locked like the other reported wrappers before being assigned to
                        // UpdatedValue.
                        newValue.Lock();
                    }
                }

                commandParameter.UpdatedValue = newValue;
                commandParameter.Handled = true;
            }

            // As in the other set-specific can methods, the result depends only on IsReadOnly,
            // never on whether a style matched.
            return !this.IsReadOnly;
        }

        #endregion
    }
}
