/*
 * Handles input, selection, zoom and page tracking for a rich-text pane built on the DevExpress
 * RichEdit control. Mouse, keyboard and drag events from the editor are routed to diagram editing,
 * custom keyboard commands, the highlighter and format painter, or a DroppedItems event. Selection
 * changes recompute the selected table's id and raise special-context notifications only when that
 * id changes. Zoom is held as a mode plus a factor: UpdateZoom turns the available control size
 * and the page geometry, all in twips, into a factor. setEditorZoom applies that factor later
 * through the dispatcher, or caches it until a view exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.UI.Controls;
using Ralbevio.LannoRex.Dna.UI.Diagram;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Menu;
using DevExpress.XtraRichEdit.API.Native.Implementation;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for DocumentEditor.xaml
    /// </summary>
    internal sealed partial class DocumentEditor : ContentPane, IDisposable, IWeakEventListener, IComponentConnector
    {
        /// <summary>
        /// Handles the PreviewMouseDoubleClick event of the editor control.
        /// </summary>
        void editor_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only left-button double-clicks can open a diagram; other buttons fall through to the
            // editor's normal handling.
            if (e.ChangedButton != MouseButton.Left)
                return;
            // Diagrams are not edited in read-only mode, or when the selection spans more than one
            // position.
            if (IsReadOnly || editor.Document.Selection.Length > 1)
                return;
            DocumentImage image = getSelectedImage();
            if (image == null)
                return;
            // Only images whose native bitmap carries a DiagramInfo attachment are diagrams;
            // ordinary pictures return here and the editor handles the double-click as usual.
            DiagramInfo diagram = ImageAttachment.GetAttachment(image.Image.NativeImage) as DiagramInfo;
            if (diagram == null)
                return;

            DiagramWindow diagramWindow;
            {
                // The event is marked handled before the modal window opens, so the editor does
                // not also process the double-click.
                e.Handled = true;
                // If the editor (or a control whose nearest RichEditorPlus ancestor is the editor)
                // still holds mouse capture from the click, it is released so the capture does not
                // persist while the modal dialog is shown.
                if (TreeUtility.FindAncestor<RichEditorPlus>(Mouse.Captured as DependencyObject) == editor)
                    Mouse.Capture(null);
                // The caller's override cursor is saved so the wait cursor can be undone either
                // when the window first activates or when the dialog closes, whichever comes
                // first.
                Cursor oldCursor = Mouse.OverrideCursor;
                // Cleared by the Activated handler; once cleared, the finally block no longer
                // touches the cursor.
                bool resetCursor = true;
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    diagramWindow = new DiagramWindow(this.Context, diagram);
                    // Restores the cursor as soon as the diagram window is ready, rather than
                    // keeping the wait cursor for the whole time the modal dialog is open.
                    EventHandler readyHandler = (sender2, e2) =>
                    {
                        Mouse.OverrideCursor = oldCursor;
                        resetCursor = false;
                    };
                    diagramWindow.Activated += readyHandler;
                    try
                    {
                        Context.ShowDialog(diagramWindow);
                    }
                    finally
                    {
                        // The handler is detached even if ShowDialog throws, so the window keeps
                        // no reference to this closure.
                        diagramWindow.Activated -= readyHandler;
                    }
                }
                finally
                {
                    // Runs when the window never activated or construction failed, so the wait
                    // cursor is never left in place.
                    if (resetCursor)
                        Mouse.OverrideCursor = oldCursor;
                }
            }
            // A reference comparison: if the dialog returned a different DiagramInfo instance, the
            // image is regenerated at the selection start using the original image's width and
            // height, so the new picture keeps the old size.
            if (diagramWindow.FinalDiagram != diagram)
            {
                diagram = diagramWindow.FinalDiagram;
                regenerateDiagram(image.Image, editor.Document.Selection.Start, image.Image.NativeImage.Width, image.Image.NativeImage.Height, diagram);
            }
        }

        private void editor_KeyDown(object sender, KeyEventArgs e)
        {
            // The first custom command whose key gesture matches runs and marks the event handled;
            // any later matching commands are never reached.
            if (mCustomCommands != null)
            {
                foreach (KeyboardCommand command in mCustomCommands)
                {
                    if (!command.IsMatched(e))
                        continue;
                    command.Perform();
                    e.Handled = true;
                    break;
                }
            }
        }

        /// <Summary>
        /// Handles the DragEnter event of the editor control.
        /// </Summary>
        void editor_DragEnter(object sender, DragEventArgs e)
        {
            // Copy is added only if the source allows it, so a source that permits only Move gets
            // no added effect from this handler.
            if (e.Data.GetDataPresent(typeof(DraggedItemsInfo)))
            {
                e.Effects |= (e.AllowedEffects & DragDropEffects.Copy);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the DragOver event of the editor control.
        /// </summary>
        void editor_DragOver(object sender, DragEventArgs e)
        {
            // Repeats the DragEnter rule on every move so the Copy effect is kept while the
            // pointer stays over the editor.
            if (e.Data.GetDataPresent(typeof(DraggedItemsInfo)))
            {
                e.Effects |= (e.AllowedEffects & DragDropEffects.Copy);
                e.Handled = true;
            }
        }

        /// <Summary>
        /// Handles the DragDrop event of the editor control.
        /// </Summary>
        void editor_DropInner(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // The list stays empty unless the payload comes from this application; the event below
            // is still raised with an empty list in that case.
            List<IdPair> idPairs = new List<IdPair>();
            DraggedItemsInfo draggedInfo = e.Data.GetData(typeof(DraggedItemsInfo)) as DraggedItemsInfo;
            if (draggedInfo != null && draggedInfo.IsFromCurrentApplication)
            {
                foreach (IdPair idPair in draggedInfo.IdPairs)
                    idPairs.Add(idPair);
            }

            {
                // DroppedItems is always raised, and SuppressNextDrop is then called on the editor
                // in every case, whether or not any id pairs were collected.
                OnDroppedItems(new DroppedItemsEventArgs(idPairs));
                editor.SuppressNextDrop();
            }
            return;
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the editor. This method is for catching the end of the highlighter drag.
        /// </summary>
        void editor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The highlighter is applied only if the drag actually selected something; a plain
            // click leaves highlighting mode active.
            if (mIsHighlighting && editor.SelectionRange.Length > 0)
            {
                highlightSelection();
                stopHighlighting();
            }

            // Unlike the highlighter, the format painter is applied and turned off on any
            // left-button release, even with an empty selection.
            if (mIsFormatPainting)
            {
                formatPaintSelection();
                stopFormatPainter();
            }
        }

        /// <summary>
        /// Handles the ActiveViewChanged event of the editor.
        /// </summary>
        private void editor_ActiveViewChanged(object sender, EventArgs e)
        {
            updatePageInfo();

            // A zoom set while no view existed was stored in mCachedZoom; it is cleared before
            // reapplying so setEditorZoom compares against the new view's factor, not the stale
            // cache.
            if (mCachedZoom != null)
            {
                float zoomFactor = mCachedZoom.Value;
                mCachedZoom = null;
                setEditorZoom(zoomFactor);
            }
            else
                handleEditorZoomed();
        }

        void updatePageInfo()
        {
            // Both values are nullable; a change to or from null counts as a change.
            int? pageIndex = this.PageIndex;
            int? pageCount = this.PageCount;

            bool fireChange = false;
            if (pageIndex != mLastPageIndex)
            {
                mLastPageIndex = pageIndex;
                fireChange = true;
            }
            if (pageCount != mLastPageCount)
            {
                mLastPageCount = pageCount;
                fireChange = true;
            }
            // The event fires at most once per call, even when both index and count have changed.
            if (fireChange)
                OnPageInfoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Updates the context menu suggestions.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void updateContextMenuSuggestions()
        {
            // Suggestions are built only while as-you-type spell checking is active in an editable
            // document; otherwise the correction items are cleared.
            if (!IsReadOnly && mAutomaticSpellChecker.SpellCheckMode == DevExpress.XtraSpellChecker.SpellCheckMode.AsYouType)
            {
                DocumentImage image = getSelectedImage();
                // When an image is selected, the existing correction items are left as they are.
                if (image == null)
                {
                    try
                    {
                        // The DevExpress spell checker command builder fills a StandinEditorMenu,
                        // whose ready items are then passed to this pane's own context menu.
                        StandinEditorMenu standinMenu = new StandinEditorMenu();
                        SpellCheckerCommandBuilder commandBuilder = new SpellCheckerCommandBuilder(editor, new XpfRichEditMenuBuilderUIFactory());
                        commandBuilder.PopulatePopupMenu(standinMenu);
                        mContextMenuItems.SetCorrectionItems(standinMenu.CreateReadyItems());
                    }
                    catch (Exception ex)
                    {
                        // Fatal runtime exceptions are rethrown; any other failure just removes
                        // the correction items so the menu still opens.
                        if (ex is OutOfMemoryException || ex is StackOverflowException || ex is System.Threading.ThreadAbortException)
                            throw;
                        mContextMenuItems.ClearCorrectionItems();
                    }
                }
            }
            else
                mContextMenuItems.ClearCorrectionItems();
        }

        /// <summary>
        /// Invalidates any selection-related information. Preserves highlighting if requested.
        /// </summary>
        /// <param name="keepHighlighting">Whether to preserve the state of the highlighting.</param>
        private void invalidateSelection()
        {
            invalidateSelection(false);
        }

        private void invalidateSelection(bool keepHighlighting)
        {
            // The table context is refreshed even when highlighting is kept.
            updateTable();
            if (!keepHighlighting)
            {
                stopHighlighting();
                stopFormatPainter();
            }
            // Asks WPF to re-evaluate CanExecute for all commands, since their availability
            // depends on the selection.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Updates the information pertaining to the selected table.
        /// </summary>
        private void updateTable()
        {
            // The cached table info is dropped on every call, even when the selected table id is
            // unchanged.
            mCachedTableInfo = null;
            int? selectedTableId = getSelectedTableId();
            // True when the nullable ids differ: null to 3 fires, 3 to 5 fires, 3 to 3 and null to
            // null do not.
            if (((!selectedTableId.HasValue && mLastTableId.HasValue) || (selectedTableId.HasValue && !mLastTableId.HasValue)) || (selectedTableId.HasValue && mLastTableId.HasValue && selectedTableId.Value != mLastTableId.Value))
            {
                mLastTableId = selectedTableId;
                // The Table special context is turned on only while the caret is inside a table.
                SetSpecialContext(SpecialContexts.Table, mLastTableId.HasValue);
                OnSpecialContextIdChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the table cell at the given position or <c>null</c> if given position is not in a table.
        /// </summary>
        /// <param name="position">The position.</param>
        private TableCell getTableCell(DocumentPosition position)
        {
            var paragraph = editor.Document.GetParagraph(position);
            // The model paragraph is checked for an enclosing cell first, so GetTableCell is
            // called only for positions known to be inside a table.
            var nativeParagraph = paragraph as NativeParagraph;
            if (nativeParagraph != null)
            {
                DevExpress.XtraRichEdit.Model.TableCell tableCell = nativeParagraph.InnerParagraph.GetCell();
                if (tableCell != null)
                    return editor.Document.GetTableCell(position);
            }
            // Also returned when the paragraph is not a NativeParagraph.
            return null;
        }

        /// <summary>
        /// Gets the last selected table.
        /// </summary>
        private Table getSelectedTable()
        {
            // Returns null after disposal so a late selection event does not use the disposed
            // editor.
            if (IsDisposed)
                return null;

            Table retVal = null;
            // Uses the effective caret position, so the result follows the caret rather than the
            // whole selection range.
            var paragraph = editor.Document.GetParagraph(editor.EffectiveCaretPosition);
            var nativeParagraph = paragraph as NativeParagraph;
            if (nativeParagraph != null)
            {
                DevExpress.XtraRichEdit.Model.TableCell tableCell = nativeParagraph.InnerParagraph.GetCell();
                if (tableCell != null)
                {
                    TableCell cell = editor.Document.GetTableCell(editor.EffectiveCaretPosition);
                    if (cell != null)
                        retVal = cell.Table;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the id of the selected table (or <c>null</c> if no table is selected).
        /// </summary>
        private int? getSelectedTableId()
        {
            Table table = getSelectedTable();
            if (table != null)
                return TableIdManager.GetTableId(table);

            return null;
        }

        /// <summary>
        /// Invoked when user tries to get notifications about a special context.
        /// </summary>
        /// <param name="context">The context to provide notifications for.</param>
        protected override object GetSpecialContextIdCore(SpecialContexts context)
        {
            if (!IsDisposed)
            {
                switch (context)
                {
                    // Only the Table context is answered here; the value is the id cached by
                    // updateTable, not a fresh lookup.
                    case SpecialContexts.Table:
                        return mLastTableId;
                }
            }

            // Also reached after disposal, so a disposed pane reports the base class value.
            return base.GetSpecialContextIdCore(context);
        }

        /// <summary>
        /// Invoked before a dialog window is opened from a method call (as opposed to a result of user action).
        /// </summary>
        protected override void PrepareForDialog()
        {
            // A counter rather than a flag, so nested dialogs are balanced by matching
            // CleanupAfterDialog calls.
            mIsDialogShowing++;
        }

        /// <summary>
        /// Invoked after a dialog window is opened from a method call (as opposed to a result of user action).
        /// </summary>
        protected override void CleanupAfterDialog()
        {
            mIsDialogShowing--;
        }

        /// <summary>
        /// Gets info about the zoom level of the control.
        /// </summary>
        /// <param name="zoomMode">How is content being zoomed.</param>
        /// <param name="zoomFactor">Current zoom factor.</param>
        internal void GetZoomInfo(out ZoomMode zoomMode, out float zoomFactor)
        {
            zoomMode = mZoomMode;
            // A factor of 1.0 (100%) is reported when no view exists yet.
            if (editor.ActiveView != null)
                zoomFactor = editor.ActiveView.ZoomFactor;
            else
                zoomFactor = 1.0f;
        }

        /// <summary>
        /// Gets info about the zoom level of the control.
        /// </summary>
        /// <param name="zoomMode">How is content being zoomed.</param>
        /// <param name="zoomFactor">Current zoom factor.</param>
        /// <param name="controlWidth">Current width of the control in twips.</param>
        /// <param name="controlHeight">Current height of the control in twips.</param>
        /// <param name="pageWidth">Width of page in twips (or <c>null</c> if not able to get).</param>
        /// <param name="pageHeight">Height of the page in twips (or <c>null</c> if not able to get).</param>
        /// <param name="textWidth">Width of the text (not including any margins) in twips (or <c>null</c> if not able to get).</param>
        internal void GetZoomInfo(out ZoomMode zoomMode, out float zoomFactor, out int controlWidth, out int controlHeight, out int? pageWidth, out int? pageHeight, out int? textWidth)
        {
            // Print Layout reports all three page measures; Draft has no page height or margins,
            // so only page width; other views report none.
            if (editor.ActiveViewType == RichEditViewType.PrintLayout)
            {
                pageWidth = getPageWidthInTwips();
                pageHeight = getPageHeightInTwips();
                textWidth = getTextWidthInTwips();
            }
            else if (editor.ActiveViewType == RichEditViewType.Draft)
            {
                pageWidth = getPageWidthInTwips();
                pageHeight = null;
                textWidth = null;
            }
            else
            {
                pageWidth = null;
                pageHeight = null;
                textWidth = null;
            }

            // The control size is always reported, whatever the view type.
            controlWidth = getTextControlWidthInTwips();
            controlHeight = getTextControlHeightInTwips();

            zoomMode = mZoomMode;
            if (editor.ActiveView != null)
                zoomFactor = editor.ActiveView.ZoomFactor;
            else
                zoomFactor = 1.0f;
        }

        /// <summary>
        /// Sets the zoom info.
        /// </summary>
        internal void SetZoomInfo(ZoomMode zoomMode, float currentZoom)
        {
            // The mode is stored first, so a later UpdateZoom recomputes the factor using this
            // mode.
            mZoomMode = zoomMode;
            setEditorZoom(currentZoom);
        }

        /// <summary>
        /// Sets the zoom of the editor control.
        /// </summary>
        /// <param name="zoomFactor">The new zoom.</param>
        void setEditorZoom(float zoomFactor)
        {
            // Work is posted only when the factor differs from the active view's factor, or, with
            // no view, from the cached factor; BeginInvoke applies it after the current handler or
            // layout pass has returned.
            if (editor.ActiveView != null ? zoomFactor != editor.ActiveView.ZoomFactor : zoomFactor != mCachedZoom)
                this.Dispatcher.BeginInvoke(new Action<float>(setEditorZoomCore), zoomFactor);
        }

        private void setEditorZoomCore(float zoomFactor)
        {
            // The factor is clamped to the range 0.1 to 5.0: a request of 7.5 becomes 5.0 and 0.05
            // becomes 0.1.
            if (editor.ActiveView != null)
                editor.ActiveView.ZoomFactor = Math.Min(5.0f, Math.Max(0.1f, zoomFactor));
            else
                mCachedZoom = zoomFactor;
            // Runs even when the factor was only cached, so the left margin is updated in both
            // cases.
            handleEditorZoomed();
        }


        private void handleEditorZoomed()
        {
            // The Zoom dependency property is set through its key and stored as a double; it is
            // left unchanged when no view exists.
            if (editor.ActiveView != null)
                this.SetValue(ZoomPropertyKey, (double)editor.ActiveView.ZoomFactor);
            updateTextAreaLeftMargin();
        }



        /// <summary>
        /// We arrange using our arrange bounds not the top level arrange, so actually this is somewhat useless.
        /// Unfortunatley WPF is grossly unreliable about sending this arrange message anyway, so we have to update our zoom on Measure too.
        /// </summary>
        /// <param name="arrangeBounds"></param>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The zoom is recomputed on every arrange pass before the base layout runs.
            UpdateZoom();
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Called when the available width of the content control is changed.
        /// </summary>

        static void OnAvailableControlSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DocumentEditor)(d)).UpdateZoom();
        }

        /// <summary>
        /// Gets the width of the text area of the current control in twips.
        /// </summary>
        private int getTextControlWidthInTwips()
        {
            // The available width in WPF device-independent units (96 per inch) is turned into
            // inches and then twips (1440 per inch): 960 units is 10 inches, or 14400 twips.
            return (int)Math.Round(MeasureHelper.Convert(((double)GetValue(AvailableControlWidthProperty) / 96.0), MeasureUnit.Inches, MeasureUnit.Twips));
        }

        /// <summary>
        /// Gets the height of the text area of the current control in twips.
        /// </summary>
        private int getTextControlHeightInTwips()
        {
            // Same conversion as the width: 720 units is 7.5 inches, or 10800 twips.
            return (int)Math.Round(MeasureHelper.Convert(((double)GetValue(AvailableControlHeightProperty) / 96.0), MeasureUnit.Inches, MeasureUnit.Twips));
        }

        /// <summary>
        /// Gets the width of the page in twips.
        /// </summary>
        private int getPageWidthInTwips()
        {
            // Only the first section's page setup is used; in landscape the stored height is the
            // visible width, so a letter page reports 15840 twips instead of 12240.
            if (editor.Document.Sections[0].Page.Landscape)
                return (int)Math.Round(DocumentUtility.DocumentUnitsToTwips(editor.Document.Sections[0].Page.Height));
            else
                return (int)Math.Round(DocumentUtility.DocumentUnitsToTwips(editor.Document.Sections[0].Page.Width));
        }

        /// <summary>
        /// Gets the height of the page in twips.
        /// </summary>
        private int getPageHeightInTwips()
        {
            // The mirror of getPageWidthInTwips: landscape swaps in the stored width.
            if (editor.Document.Sections[0].Page.Landscape)
                return (int)Math.Round(DocumentUtility.DocumentUnitsToTwips(editor.Document.Sections[0].Page.Width));
            else
                return (int)Math.Round(DocumentUtility.DocumentUnitsToTwips(editor.Document.Sections[0].Page.Height));
        }

        /// <summary>
        /// Gets the width of the text in the page in twips.
        /// </summary>
        private int getTextWidthInTwips()
        {
            // Page width minus the first section's left and right margins: 12240 − 1440 − 1440
            // gives 9360 twips.
            return (int)Math.Round((double)(getPageWidthInTwips() - DocumentUtility.DocumentUnitsToTwips(editor.Document.Sections[0].Margins.Left) - DocumentUtility.DocumentUnitsToTwips(editor.Document.Sections[0].Margins.Right)));
        }

        void updateZoomBindings()
        {
            // Bindings are built only once all four rulers and scroll bars exist; otherwise the
            // available size values are cleared.
            if (editor.HorizontalScrollBar != null && editor.VerticalScrollBar != null && editor.HorizontalRuler != null && editor.VerticalRuler != null)
            {
                // One converter instance serves both bindings; the height binding tells them apart
                // with the parameter "h".
                AvailableLengthConverter converter = new AvailableLengthConverter();
                // The width is derived from the editor width, the vertical ruler and scroll bar
                // widths, the view type and both visibilities, so any change to these updates the
                // value and triggers OnAvailableControlSizeChanged.
                SetBinding(AvailableControlWidthProperty, new MultiBinding()
                {
                    Converter = converter,
                    Bindings =
                    {
                        new Binding("ActualWidth") { Source=editor },
                        new Binding("ActualWidth") { Source=editor.VerticalRuler }, 
                        new Binding("ActualWidth") { Source=editor.VerticalScrollBar },
                        new Binding("ActiveView.Type") { Source=editor},
                        new Binding("Visibility") { Source=editor.VerticalRuler},
                        new Binding("VerticalScrollBarVisibility") { Source=editor}
                    }
                });
                // Mirrors the width binding with heights and the horizontal ruler and scroll bar.
                SetBinding(AvailableControlHeightProperty, new MultiBinding()
                {
                    Converter = converter,
                    ConverterParameter = "h",
                    Bindings =
                    {
                        new Binding("ActualHeight") { Source=editor },
                        new Binding("ActualHeight") { Source=editor.HorizontalRuler }, 
                        new Binding("ActualHeight") { Source=editor.HorizontalScrollBar },
                        new Binding("ActiveView.Type") { Source=editor},
                        new Binding("Visibility") { Source=editor.HorizontalRuler},
                        new Binding("HorizontalScrollBarVisibility") { Source=editor}
                    }
                });
            }
            else
            {
                // Clearing returns both properties to their defaults, which the twips helpers then
                // convert.
                ClearValue(AvailableControlWidthProperty);
                ClearValue(AvailableControlHeightProperty);
            }
        }

        internal void UpdateZoom()
        {
            // Percentage mode has no case, so a fixed factor is never recomputed from the layout.
            switch (mZoomMode)
            {
                case ZoomMode.PageWidth:
                    // Page-width fitting works in Print Layout and Draft; in any other view the
                    // mode falls back to Percentage and stays there after returning to a page
                    // view.
                    if (editor.ActiveViewType == RichEditViewType.PrintLayout || editor.ActiveViewType == RichEditViewType.Draft)
                    {
                        setEditorZoom(DocumentUtility.GetPageWidthZoom(getTextControlWidthInTwips(), getTextControlHeightInTwips(), getPageWidthInTwips()));
                    }
                    else
                        mZoomMode = ZoomMode.Percentage;
                    break;
                case ZoomMode.TextWidth:
                    // Text width needs page margins, which only Print Layout reports, so other
                    // views fall back to Percentage.
                    if (editor.ActiveViewType == RichEditViewType.PrintLayout)
                    {
                        setEditorZoom(DocumentUtility.GetTextWidthZoom(getTextControlWidthInTwips(), getTextControlHeightInTwips(), getTextWidthInTwips()));
                    }
                    else
                        mZoomMode = ZoomMode.Percentage;
                    break;
                case ZoomMode.WholePage:
                    if (editor.ActiveViewType == RichEditViewType.PrintLayout)
                    {
                        // Each page dimension is padded by half an inch (720 twips) before
                        // fitting, so a 12240 × 15840 page is fitted as 12960 × 16560.
                        setEditorZoom(DocumentUtility.GetWholePageZoom(getTextControlWidthInTwips(), getTextControlHeightInTwips(), getPageWidthInTwips() + (int)MeasureHelper.Convert(0.5M, MeasureUnit.Inches, MeasureUnit.Twips), getPageHeightInTwips() + (int)MeasureHelper.Convert(0.5M, MeasureUnit.Inches, MeasureUnit.Twips)));
                    }
                    else
                        mZoomMode = ZoomMode.Percentage;
                    break;
            }
        }
    }
}
