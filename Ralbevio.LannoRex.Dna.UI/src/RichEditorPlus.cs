/*
 * A WPF rich text editor built on the DevExpress control that replaces several inner services
 * (command factory, keyboard handler, mouse handler, painter, measurement strategy) with
 * subclasses nested in this class. Enter and Tab get list-aware and linked-style behaviour, and
 * file, print, find and dialog shortcuts are unregistered. Image resizes are detected by watching
 * the model's undo history and are raised as ImageResized once the content has been updated.
 * GetIndexableText exports plain text, strips field codes and markers, inserts a placeholder per
 * image, and records offsets so positions can be mapped both ways. Style names can be switched to
 * internal names for a project under a reference count. The class also offers an override cursor,
 * drop suppression and disposable update scopes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DevExpress.Office.History;
using DevExpress.Utils;
using DevExpress.Utils.Commands;
using DevExpress.Utils.KeyboardHandler;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Drawing;
using DevExpress.XtraRichEdit.Export;
using DevExpress.XtraRichEdit.Internal;
using DevExpress.XtraRichEdit.Keyboard;
using DevExpress.XtraRichEdit.Layout;
using DevExpress.XtraRichEdit.Model;
using DevExpress.XtraRichEdit.Mouse;
using DevExpress.XtraRichEdit.Services;
using DevExpress.XtraRichEdit.Services.Implementation;
using DevExpress.XtraRichEdit.Utils;
using DevExpress.Xpf.RichEdit;
using DevExpress.Xpf.Core;
using DevExpress.XtraRichEdit.API.Native;
using Color = System.Drawing.Color;
using Cursor = System.Windows.Input.Cursor;
using DragEventArgs = System.Windows.Forms.DragEventArgs;
using ParagraphAlignment = DevExpress.XtraRichEdit.API.Native.ParagraphAlignment;
using ParagraphFirstLineIndent = DevExpress.XtraRichEdit.API.Native.ParagraphFirstLineIndent;
using ParagraphLineSpacing = DevExpress.XtraRichEdit.API.Native.ParagraphLineSpacing;
using StrikeoutType = DevExpress.XtraRichEdit.API.Native.StrikeoutType;
using UnderlineType = DevExpress.XtraRichEdit.API.Native.UnderlineType;

namespace Ralbevio.LannoRex.Dna.UI
{
  /// <summary>Provides rich text editing functionality.</summary>
  internal class RichEditorPlus : RichEditControl, ILogicalOwner, IInnerRichEditControlOwner,
    IInnerRichEditDocumentServerOwner
  {
    #region SubClasses

    #region CustomCommandFactoryService

    /// <summary>Defines a custom set of commands that are available in this editor.</summary>
    private class CustomCommandFactoryService : XpfRichEditCommandFactoryService
    {
      #region CustomEnterKeyCommand

      /// <summary>Overridden version of the EnterKeyCommand.</summary>
      private class CustomEnterKeyCommand : EnterKeyCommand
      {
        public CustomEnterKeyCommand(IRichEditControl editor) : base(editor)
        {
        }

        /// <summary>Overridden to replace the insert paragraph command with CustomInsertParagraphCommand.</summary>
        protected override void CreateCommands()
        {
          // The sub-command list keeps hyperlink opening and only swaps paragraph insertion for
          // CustomInsertParagraphCommand. This is the path by which the Enter key reaches the
          // linked character style logic in CustomInsertParagraphCoreCommand.
          Commands.Add(new OpenHyperlinkAtCaretPositionCommand(Control));
          Commands.Add(new CustomInsertParagraphCommand(Control));
        }
      }

      #endregion

      #region CustomInsertParagraphCommand

      /// <summary>Custom command to insert a new paragraph into the document.</summary>
      private class CustomInsertParagraphCommand : InsertParagraphCommand
      {
        public CustomInsertParagraphCommand(IRichEditControl editor) : base(editor)
        {
        }

        /// <summary>Overridden to return a CustomInsertParagraphCoreCommand.</summary>
        /// <returns>A CustomInsertParagraphCoreCommand.</returns>
        protected override RichEditCommand CreateInsertObjectCommand()
        {
          // The base insert command delegates the real model change to this core command.
          // Returning the custom core command is the only change, so every other part of paragraph
          // insertion still comes from the base class.
          return new CustomInsertParagraphCoreCommand(Control);
        }
      }

      #endregion

      #region CustomInsertParagraphCoreCommand

      /// <summary>Special inner command to handle all the details related to manually inserting a new paragraph into
      /// the document.</summary>
      private class CustomInsertParagraphCoreCommand : InsertParagraphCoreCommand
      {
        /// <summary>
        /// Carries a character style index from ModifyModel to AfterUpdate, which applies it only
        /// after layout has run. Null means nothing is pending. AfterUpdate clears it, so a later
        /// execution of the same instance cannot reapply an old style.
        /// </summary>
        private int? mPreparedCharacterStyleIndex;

        public CustomInsertParagraphCoreCommand(IRichEditControl editor) : base(editor)
        {
        }

        /// <summary>Overridden to record the character style index.</summary>
        protected override void ModifyModel()
        {
          // Allow default functionality to handle the insertion.
          base.ModifyModel();
          
          // Only perform the special work if the editor is a RichEditorPlus.
          var lRichEditor = Control as RichEditorPlus;
          // Control is only typed as IRichEditControl. The style carry-over runs only when the
          // host is this editor, and base.ModifyModel has already inserted the paragraph at this
          // point.
          if (lRichEditor != null)
          {
            // Record the style index so changes can be applied after layout has been done.
            DocumentLogPosition lLogPosition = DocumentModel.Selection.End;
            // A non-negative result is the index of the paragraph found for the selection end. A
            // negative result is the bitwise complement of an insertion point, and the branches
            // below turn only one such case into a paragraph.
            ParagraphIndex lParagraphIndex = RichEditAlgorithms.BinarySearch(ActivePieceTable.Paragraphs,
              new ParagraphAndLogPositionComparable(lLogPosition));
            DevExpress.XtraRichEdit.Model.Paragraph lParagraph = null;
            if (lParagraphIndex >= new ParagraphIndex(0))
            {
              lParagraph = ActivePieceTable.Paragraphs[lParagraphIndex];
            }
            else if (lParagraphIndex == new ParagraphIndex(~ActivePieceTable.Paragraphs.Count))
            {
              // A complement equal to ~Count means the search ran past the last paragraph, so the
              // last paragraph is used. Any other negative result leaves lParagraph null, and
              // nothing is prepared.
              lParagraph = ActivePieceTable.Paragraphs[new ParagraphIndex(ActivePieceTable.Paragraphs.Count - 1)];
            }

            // Length 1 means the paragraph holds nothing but its paragraph mark. Only an empty
            // paragraph whose paragraph style has a linked character style qualifies.
            if (lParagraph != null && lParagraph.Length == 1 && lParagraph.ParagraphStyle != null
              && lParagraph.ParagraphStyle.HasLinkedStyle)
            {
              CaretPosition lCaretPosition = CaretPosition;
              if (lCaretPosition != null)
              {
                InputPosition lCaretInputPosition = lCaretPosition.GetInputPosition();
                // The style is prepared only when the caret's input position sits exactly one
                // before the paragraph's start. For example, a paragraph starting at log position
                // 40 needs an input position of 39, and any other caret position leaves the field
                // null.
                if (lCaretInputPosition != null && lCaretInputPosition.LogPosition == lParagraph.LogPosition - 1)
                {
                  mPreparedCharacterStyleIndex =
                    DocumentModel.CharacterStyles.IndexOf(lParagraph.ParagraphStyle.LinkedStyle);
                }
              }
            }
          }
        }

        /// <summary>Overridden to apply any prepared changes after layout has been done.</summary>
        protected override void AfterUpdate()
        {
          // Allow default functionality to update the layout if needed.
          base.AfterUpdate();
          
          // Runs after base.AfterUpdate so the style is applied to the updated layout. It is
          // applied to one character at the caret position. The caret's InputPosition then gets
          // the same style index, so the next typed text uses the linked style too.
          if (mPreparedCharacterStyleIndex != null)
          {
            // The character position for the style should be the caret position.
            InputPosition lCaretInputPosition = CaretPosition.GetInputPosition();
            ActivePieceTable.ApplyCharacterStyle(lCaretInputPosition.LogPosition, 1,
              mPreparedCharacterStyleIndex.Value);

            // Update the InputPosition as well to reflect the applied style.
            lCaretInputPosition.CharacterStyleIndex = mPreparedCharacterStyleIndex.Value;
            // The input position's character formatting is copied from its own current Info with a
            // fresh CharacterFormattingOptions, right after CharacterStyleIndex has been changed.
            lCaretInputPosition.CharacterFormatting.CopyFrom(lCaretInputPosition.CharacterFormatting.Info,
              new CharacterFormattingOptions());

            // Clear the prepared value so other commands won't accidentally trigger this change.
            mPreparedCharacterStyleIndex = null;
          }
        }
      }

      #endregion

      public CustomCommandFactoryService(RichEditorPlus editor) : base(editor)
      {
      }

      /// <summary>Overridden to add CustomEnterKeyCommand to the default command constructor table.</summary>
      /// <param name="table">Table of command constructors to populate.</param>
      protected override void PopulateConstructorTable(RichEditCommandConstructorTable table)
      {
        // First allow the default commands to be added by the base method, then remove the original Enter key
        // command.
        base.PopulateConstructorTable(table);
        // The base table already maps EnterKey to the stock command, so that entry is removed
        // first. The id then resolves only to CustomEnterKeyCommand.
        table.Remove(RichEditCommandId.EnterKey);

        // Finally add any new commands.
        AddCommandConstructor(table, RichEditCommandId.EnterKey, typeof(CustomEnterKeyCommand));
      }
    }

    #endregion

    #region CustomInnerRichEditControl

    /// <summary>An inner rich edit control with modifications.</summary>
    private class CustomInnerRichEditControl : InnerRichEditControl
    {
      #region Public Properties

      /// <summary>Gets the mouse handler.</summary>
      /// <value>The mouse handler.</value>
      public MouseHandler MouseHandler
      {
        // Returns null while MouseHandlers is null, so callers such as OnOverrideCursorChanged can
        // test for null instead of reaching a handler that does not exist yet.
        get { return (MouseHandlers != null) ? base.MouseHandler : null; }
      }

      #endregion

      #region Member Variables

      /// <summary>
      /// Set by SuppressNextDrop and read by the next OnDragDrop. Only a suppressed drop clears it,
      /// so one call skips exactly one default drop.
      /// </summary>
      private bool mSuppressNextDrop;

      #endregion

      /// <summary>Initializes a new instance of the <see cref="CustomInnerRichEditControl"/> class.</summary>
      public CustomInnerRichEditControl(RichEditorPlus owner) : base(owner)
      {
      }

      #region Public Methods

      public void SuppressNextDrop()
      {
        mSuppressNextDrop = true;
      }

      #endregion

      #region Document Content Changes

      /// <summary>Replace the core part of document load with history handler updating.</summary>
      public override void CreateNewDocument()
      {
        // The handler is removed before the base call and added after it, with Model.History read
        // again each time. It therefore ends up attached to whatever history the model has once
        // the new document exists, and operations performed during creation never reach it.
        var lOwner = (RichEditorPlus)Owner;
        lOwner.Model.History.OperationCompleted -= lOwner.Model_History_OperationCompleted;
        base.CreateNewDocument();
        lOwner.Model.History.OperationCompleted += lOwner.Model_History_OperationCompleted;
      }

      /// <summary>Replace the core part of document load with history handler updating.</summary>
      protected override void LoadDocumentCore(Stream stream, DocumentFormat documentFormat, string sourceUri)
      {
        // Same detach and reattach pattern as CreateNewDocument, so history operations replayed
        // while the stream loads are not inspected for image resizes.
        var lOwner = (RichEditorPlus)Owner;
        lOwner.Model.History.OperationCompleted -= lOwner.Model_History_OperationCompleted;
        base.LoadDocumentCore(stream, documentFormat, sourceUri);
        lOwner.Model.History.OperationCompleted += lOwner.Model_History_OperationCompleted;
      }

      /// <summary>
      /// The empty-document notification is wrapped the same way, so anything the base class
      /// records while setting up the empty model bypasses the resize tracking.
      /// </summary>
      protected override void OnEmptyDocumentCreated()
      {
        var lOwner = (RichEditorPlus)Owner;
        lOwner.Model.History.OperationCompleted -= lOwner.Model_History_OperationCompleted;
        base.OnEmptyDocumentCreated();
        lOwner.Model.History.OperationCompleted += lOwner.Model_History_OperationCompleted;
      }

      /// <summary>Replace the core part of document load with history handler updating.</summary>
      protected override void OnDocumentLoaded()
      {
        // Applied to the loaded notification as well, so the handler stays attached exactly once
        // to the current history after every load path.
        var lOwner = (RichEditorPlus)Owner;
        lOwner.Model.History.OperationCompleted -= lOwner.Model_History_OperationCompleted;
        base.OnDocumentLoaded();
        lOwner.Model.History.OperationCompleted += lOwner.Model_History_OperationCompleted;
      }

      #endregion

      #region Keyboard

      /// <summary>Create a new keyboard handler that overrides the default Tab key handling.</summary>
      /// <returns>A new keyboard handler.</returns>
      protected override NormalKeyboardHandler CreateDefaultKeyboardHandler()
      {
        // The custom handler changes only how TabKey commands are created. Every other key goes
        // through the normal handler, including those left registered by
        // InitializeDefaultViewKeyboardHandlers.
        return new CustomKeyboardHandler();
      }

      /// <summary>Unregister keyboard shortcuts that are inappropriate for this control.</summary>
      /// <param name="keyboardHandler">The keyboard handler.</param>
      /// <param name="provider">The provider.</param>
      protected override void InitializeDefaultViewKeyboardHandlers(NormalKeyboardHandler keyboardHandler,
        IKeyHashProvider provider)
      {
        // Allow the default keyboard shortcuts to be defined.
        base.InitializeDefaultViewKeyboardHandlers(keyboardHandler, provider);

        // New Document shortcut.
        keyboardHandler.UnregisterKeyHandler(provider, Keys.N, Keys.Control);

        // Open Document shortcut.
        keyboardHandler.UnregisterKeyHandler(provider, Keys.O, Keys.Control);

        // Save shortcut.
        keyboardHandler.UnregisterKeyHandler(provider, Keys.S, Keys.Control);
        keyboardHandler.UnregisterKeyHandler(provider, Keys.F12, Keys.None);

        // Print shortcut.
        keyboardHandler.UnregisterKeyHandler(provider, Keys.P, Keys.Control);

        // Font dialog.
        keyboardHandler.UnregisterKeyHandler(provider, Keys.D, Keys.Control);

        // Insert hyperlink.
        keyboardHandler.UnregisterKeyHandler(provider, Keys.K, Keys.Control);

        // Find shortcut.
        keyboardHandler.UnregisterKeyHandler(provider, Keys.F, Keys.Control);

        // Replace shortcut.
        keyboardHandler.UnregisterKeyHandler(provider, Keys.H, Keys.Control);

        // Find Again shortcut.
        keyboardHandler.UnregisterKeyHandler(provider, Keys.F3, Keys.None);
        keyboardHandler.UnregisterKeyHandler(provider, Keys.F3, Keys.Shift);

        // Switch Field Codes shortcut.
        keyboardHandler.UnregisterKeyHandler(provider, Keys.F9, Keys.Control);
      }

      /// <summary>Overridden to notify the owner when this is the active inner control.</summary>
      protected override void OnInnerSelectionChanged(object sender, EventArgs e)
      {
        // Default functionality must still work.
        base.OnInnerSelectionChanged(sender, e);
        
        // If this is the active inner control then fire the event.
        if (this == ((IRichEditControl)Owner).InnerControl)
        {
          ((RichEditorPlus)Owner).OnDocumentSelectionChanged(EventArgs.Empty);
        }
      }

      #endregion

      #region Drag and Drop

      /// <summary>Notify the owner of the drop and skip the default handling if the drop was suppressed.</summary>
      /// <param name="e">Drag event parameters.</param>
      protected override void OnDragDrop(DragEventArgs e)
      {
        ((RichEditorPlus)Owner).OnDropInner(e);
        // The owner is notified before the suppression check. A DropInner handler can therefore
        // call SuppressNextDrop during the event and still cancel the default handling of this
        // same drop.
        if (!mSuppressNextDrop)
        {
          base.OnDragDrop(e);
        }
        else
        {
          // Resetting here limits suppression to one drop. A drop that was not suppressed leaves
          // the flag untouched.
          mSuppressNextDrop = false;
        }
      }

      #endregion

      #region CustomKeyboardHandler

      /// <summary>A special version of the NormalKeyboardHandler that uses a different command when Tab is
      /// pressed.</summary>
      private class CustomKeyboardHandler : NormalKeyboardHandler
      {
        /// <summary>Overridden to return a special Tab key handler that checks list levels before indenting.</summary>
        /// <param name="id">Command identifier.</param>
        /// <returns>A special Tab key handler.</returns>
        public override Command CreateHandlerCommand(RichEditCommandId id)
        {
          // Only TabKey is intercepted. Every other command id keeps the base handler's command.
          if (id == RichEditCommandId.TabKey)
          {
            return new ListLevelCheckingTabKeyCommand(View.Control);
          }
          return base.CreateHandlerCommand(id);
        }
      }

      #endregion

      #region ListLevelCheckingTabKeyCommand

      /// <summary>Special version of the Tab key command that checks the selection before indenting.</summary>
      private class ListLevelCheckingTabKeyCommand : TabKeyCommand
      {
        public ListLevelCheckingTabKeyCommand(IRichEditControl editor) : base(editor)
        {
        }

        #region Item Indent and Tabs

        /// <summary>Exact copy of the default except that when Insert Tab is to be performed, CanExecute
        /// is forced to be true - thus ignoring the list level check.</summary>
        protected override void ChangeIndent()
        {
          // Normalized start and end are used so a backwards selection gives the same paragraph
          // range as a forwards one.
          DocumentLogPosition selectionStart = DocumentModel.Selection.NormalizedStart;
          DocumentLogPosition selectionEnd = DocumentModel.Selection.NormalizedEnd;

          DocumentModelPosition first = PositionConverter.ToDocumentModelPosition(ActivePieceTable, selectionStart);
          DocumentModelPosition last;
          if (selectionEnd == selectionStart)
          {
            last = first;
          }
          else
          {
            // End minus one is the last character inside the selection. A selection ending right
            // after a paragraph mark therefore does not pull in the following paragraph.
            last = PositionConverter.ToDocumentModelPosition(ActivePieceTable, selectionEnd - 1);
          }

          // check if all of these are in the same list & in the same level
          NumberingListIndex? listIndex = null;
          // Becomes false as soon as a paragraph has no numbering list or belongs to a different
          // list than the first one. For example, paragraphs in lists 3, 3, 5 stop the scan at the
          // third paragraph.
          bool allListElementsAreTheSame = true;
          for (ParagraphIndex paragraphIndex = first.ParagraphIndex; paragraphIndex <= last.ParagraphIndex; paragraphIndex++)
          {
            DevExpress.XtraRichEdit.Model.Paragraph paragraph = ActivePieceTable.Paragraphs[paragraphIndex];
            NumberingListIndex numberingListIndex = paragraph.NumberingListIndex;
            // Both "not set" and "no numbering list" count as outside a list, and either one ends
            // the check.
            if (numberingListIndex != NumberingListIndex.ListIndexNotSetted && numberingListIndex != NumberingListIndex.NoNumberingList)
            {
              if (!listIndex.HasValue)
              {
                listIndex = numberingListIndex;
                // The first list paragraph only records the list index. Later paragraphs are
                // compared against it.
                continue;
              }
              if (listIndex.Value != numberingListIndex)
              {
                allListElementsAreTheSame = false;
                break;
              }
            }
            else
            {
              allListElementsAreTheSame = false;
              break;
            }
          }
          // All selected paragraphs share one list here. The special handling applies only when
          // that list is not multi-level, and anything else falls through to the default indent
          // logic.
          if (allListElementsAreTheSame && listIndex.HasValue)
          {
            DevExpress.XtraRichEdit.Model.NumberingList list = DocumentModel.NumberingLists[listIndex.Value];
            if (NumberingListHelper.GetListType(list) != DevExpress.XtraRichEdit.Model.NumberingType.MultiLevel)
            {
              // When first and last compare equal, as they do for an empty selection, a tab
              // character is inserted by forcing the insert-tab command past its own list-level
              // check. When they differ, the method returns without changing anything.
              if (first == last)
              {
                // Force the execution of the Insert Tab command regardless of the list level
                CreateInsertTabCommand().ForceExecute(CreateDefaultCommandUIState());
              }

              return;
            }
          }

          // Mixed lists, non-list paragraphs and multi-level lists all get the stock indent
          // behaviour.
          base.ChangeIndent();
        }

        #endregion

        protected override void ExecuteCore()
        {
          base.ExecuteCore();
        }
      }

      #endregion
    }

    #endregion

    #region CustomMeasurementAndDrawingStrategy

    /// <summary>Custom version of the measurement and drawing strategy that uses a custom painter.</summary>
    private class CustomMeasurementAndDrawingStrategy : WpfMeasurementAndDrawingStrategy
    {
      public CustomMeasurementAndDrawingStrategy(DocumentModel model) : base(model)
      {
      }

      /// <summary>Overridden to return a custom version of the document painter.</summary>
      /// <param name="surface"></param>
      /// <returns></returns>
      public override Painter CreateDocumentPainter(IDrawingSurface surface)
      {
        // The surface is cast to XpfDrawingSurface, which is the type the CustomPainter
        // constructor takes.
        return new CustomPainter(DocumentModel.LayoutUnitConverter, (XpfDrawingSurface)surface);
      }
    }

    #endregion

    #region CustomMouseHandler

    private class CustomMouseHandler : XpfRichEditMouseHandler
    {
      public CustomMouseHandler(RichEditorPlus editor) : base(editor)
      {
      }

      /// <summary>Overridden to return a CustomMouseState.</summary>
      /// <returns>A custom XpfDefaultMouseHandlerState.</returns>
      protected override DefaultMouseHandlerState CreateDefaultState()
      {
        // Supplying CustomMouseState here is what lets the override cursor and UpdateCursor work.
        // OnOverrideCursorChanged finds this state through the handler's State property.
        return new CustomMouseState(this);
      }
    }

    private class CustomMouseState : XpfDefaultMouseHandlerState
    {
      /// <summary>
      /// The cursor last requested by the base mouse logic. It is kept so the correct normal cursor
      /// can be restored when OverrideCursor is cleared, without waiting for the mouse to move.
      /// </summary>
      private RichEditCursor mLastCursor;

      public CustomMouseState(CustomMouseHandler handler) : base(handler)
      {
      }

      /// <summary>Recalculates the mouse cursor given the existing X/Y information and the new override settings.
      /// </summary>
      public void UpdateCursor()
      {
        // Called from OnOverrideCursorChanged. It re-runs the cursor choice with the remembered
        // cursor, so a change of OverrideCursor shows at once.
        setMouseCursorCore(mLastCursor);
      }

      /// <summary>Override the default method to set the specified mouse cursor.</summary>
      /// <param name="cursor">A RichEditCursor object specifying the cursor.</param>
      protected override void SetMouseCursor(RichEditCursor cursor)
      {
        // A null request is ignored and mLastCursor keeps its previous value, so UpdateCursor
        // still has a cursor to restore.
        if (cursor == null)
        {
          return;
        }

        // Record the last cursor and setup the new one.
        mLastCursor = cursor as RichEditCursor;
        setMouseCursorCore(mLastCursor);
      }

      /// <summary>Set the specified mouse cursor, using the override cursor when one is set.</summary>
      /// <param name="cursor">A RichEditCursor object specifying the cursor.</param>
      private void setMouseCursorCore(RichEditCursor cursor)
      {
        if (cursor == null)
        {
          return;
        }

        var lRichEditor = Control as RichEditorPlus;
        // While OverrideCursor is set, it always wins over the cursor the editor chose. The
        // editor's choice is still recorded in mLastCursor for later.
        if (lRichEditor.OverrideCursor != null)
        {
          // The override Cursor is set, so use it instead of the normal one.
          lRichEditor.setCursor(lRichEditor.OverrideCursor);
        }
        else
        {
          base.SetMouseCursor(cursor as RichEditCursor);
        }
      }
    }

    #endregion

    #region CustomPainter

    /// <summary>Custom version of the default painter used to put together the control content.</summary>
    private class CustomPainter : XpfPainterOverwrite
    {
      /// <summary>
      /// True only while base.DrawImage runs, so CreateRectangle can tell which created rectangle
      /// belongs to an image.
      /// </summary>
      private bool mIsDrawingImage;
      /// <summary>
      /// The rectangle captured during the current image draw. It is cleared after its transform is
      /// reported, so the next image starts clean.
      /// </summary>
      private Rectangle mImageRectangle;

      public CustomPainter(DocumentLayoutUnitConverter converter, XpfDrawingSurface surface)
        : base(converter, surface)
      {
      }

      /// <summary>Overridden to handle live image resize notification.</summary>
      /// <param name="img"></param>
      /// <param name="bounds"></param>
      public override void DrawImage(RichEditImage img, System.Drawing.Rectangle bounds)
      {
        // The finally block resets mIsDrawingImage even if drawing throws. Without it, later
        // non-image rectangles would be captured as image rectangles.
        try
        {
          // Record that an image is being drawn so any rectangle instances generated will be a part of it.
          mIsDrawingImage = true;
          base.DrawImage(img, bounds);
          // A rectangle that has no RenderTransform is not reported. It also stays stored until
          // the next image draw replaces it.
          if (mImageRectangle != null && mImageRectangle.RenderTransform != null)
          {
            // There will not be a comparable transform in RichEditImage until after layout is finished.
            var lTransform = mImageRectangle.RenderTransform as MatrixTransform;
            if (lTransform != null)
            {
              // The matrix scale M11 is passed together with the offsets rounded to whole units.
              // For example, OffsetX 12.6 and OffsetY 3.4 become 13 and 3.
              SetMatrixTransform(lTransform, lTransform.Matrix.M11, (int)Math.Round(lTransform.Matrix.OffsetX),
                (int)Math.Round(lTransform.Matrix.OffsetY));
            }
            mImageRectangle = null;
          }
        }
        finally
        {
          mIsDrawingImage = false;
        }
      }

      /// <summary>Overridden to record the rectangle instance used to draw an image - for live resize notification
      /// purposes.</summary>
      /// <returns></returns>
      protected override Rectangle CreateRectangle()
      {
        // Every rectangle comes from the base method. Only rectangles created while an image is
        // being drawn are remembered, and when several are created the last one wins.
        Rectangle lResult = base.CreateRectangle();
        if (mIsDrawingImage)
        {
          // For image resize work, the transform cannot be updated until after layout has been completed.
          mImageRectangle = lResult;
        }
        return lResult;
      }
    }

    #endregion

    #region ImageResizeInfo

    /// <summary>A structure used to store details about an image that was resized.</summary>
    private class ImageResizeInfo : IEquatable<ImageResizeInfo>
    {
      /// <summary>
      /// These values are captured when a resize is detected in history. The event is raised later
      /// from OnContentChanged, after the document content has been updated.
      /// </summary>
      public RichEditImage Image;
      public InlinePictureProperties Properties;
      public DocumentPosition Position;

      public ImageResizeInfo(DevExpress.XtraRichEdit.API.Native.Document document, RichEditImage image,
        InlinePictureProperties properties, DocumentModelPosition modelPosition)
      {
        Image = image;
        Properties = properties;
        // The position is converted to an API DocumentPosition now, so Verify can later check the
        // same location in the public Document.
        Position = document.CreatePosition(modelPosition.LogPosition.ToInt());
      }

      /// <summary>Verify the image at the stored position still exists.</summary>
      /// <param name="editor">Editor to check image references from.</param>
      /// <returns>True if verified, false otherwise.</returns>
      public bool Verify(RichEditControl editor)
      {
        // Make sure the stored position exists and only has one image at that location.
        if (editor.Document.Range.Contains(Position))
        {
          DocumentImageCollection lImages = editor.Document.GetImages(editor.Document.CreateRange(Position, 1));
          // Valid only when the one-character range at the stored position holds exactly one
          // image, and that image is the same object that was resized. If the image was deleted or
          // moved, no event is raised for it.
          return (lImages != null && lImages.Count == 1 && lImages[0].Image == Image);
        }
        return false;
      }

      public sealed override int GetHashCode()
      {
        // Equality and hashing use the image object alone. In the pending set, a second resize of
        // the same image replaces the first instead of adding a duplicate.
        return Image.GetHashCode();
      }

      public sealed override bool Equals(object obj)
      {
        var lOther = obj as ImageResizeInfo;
        return (lOther != null && Equals(lOther));
      }

      public bool Equals(ImageResizeInfo other)
      {
        return (other != null && other.Image == Image);
      }
    }

    #endregion

    #region ParagraphUpdateWrapper

    /// <summary>Wrapper class to satisfy IDisposable interface requirement for updating paragraph properties.</summary>
    private class ParagraphUpdateWrapper : IDisposableParagraphProperties
    {
      private RichEditorPlus mEditor;
      private ParagraphProperties mInnerProperties;

      public ParagraphUpdateWrapper(RichEditorPlus editor, DocumentRange range)
      {
        mEditor = editor;
        // BeginUpdateParagraphs is called in the constructor, so every property set through this
        // wrapper goes to the returned properties until Dispose ends the update.
        mInnerProperties = mEditor.Document.BeginUpdateParagraphs(range);
      }

      #region IDisposable Implementation

      /// <summary>Finish the update.</summary>
      public void Dispose()
      {
        // mEditor is nulled after EndUpdateParagraphs, so calling Dispose again does nothing and
        // the update is never ended twice.
        if (mEditor != null)
        {
          mEditor.Document.EndUpdateParagraphs(mInnerProperties);
          mEditor = null;
        }
      }

      #endregion

      #region ParagraphProperties

      public DevExpress.XtraRichEdit.API.Native.ParagraphStyle Style
      {
        // Each property below forwards directly to the properties returned by
        // BeginUpdateParagraphs. Changes take effect in the document when Dispose ends the update.
        get { return mInnerProperties.Style; }
        set { mInnerProperties.Style = value; }
      }

      #endregion

      #region ParagraphPropertiesBase

      public DevExpress.XtraRichEdit.API.Native.ParagraphAlignment? Alignment
      {
        get { return mInnerProperties.Alignment; }
        set { mInnerProperties.Alignment = value; }
      }

      #endregion

      #region ParagraphPropertiesWithTabs

      public TabInfoCollection BeginUpdateTabs(bool onlyOwnTabs)
      {
        return mInnerProperties.BeginUpdateTabs(onlyOwnTabs);
      }

      public void EndUpdateTabs(TabInfoCollection tabs)
      {
        mInnerProperties.EndUpdateTabs(tabs);
      }

      #endregion

      public float? FirstLineIndent
      {
        get { return mInnerProperties.FirstLineIndent; }
        set { mInnerProperties.FirstLineIndent = value; }
      }

      public ParagraphFirstLineIndent? FirstLineIndentType
      {
        get { return mInnerProperties.FirstLineIndentType; }
        set { mInnerProperties.FirstLineIndentType = value; }
      }

      public float? LeftIndent
      {
        get { return mInnerProperties.LeftIndent; }
        set { mInnerProperties.LeftIndent = value; }
      }

      public float? LineSpacing
      {
        get { return mInnerProperties.LineSpacing; }
        set { mInnerProperties.LineSpacing = value; }
      }

      public float? LineSpacingMultiplier
      {
        get { return mInnerProperties.LineSpacingMultiplier; }
        set { mInnerProperties.LineSpacingMultiplier = value; }
      }

      public ParagraphLineSpacing? LineSpacingType
      {
        get { return mInnerProperties.LineSpacingType; }
        set { mInnerProperties.LineSpacingType = value; }
      }

      public int? OutlineLevel
      {
        get { return mInnerProperties.OutlineLevel; }
        set { mInnerProperties.OutlineLevel = value; }
      }

      public void Reset()
      {
        mInnerProperties.Reset();
      }

      public float? RightIndent
      {
        get { return mInnerProperties.RightIndent; }
        set { mInnerProperties.RightIndent = value; }
      }

      public float? SpacingAfter
      {
        get { return mInnerProperties.SpacingAfter; }
        set { mInnerProperties.SpacingAfter = value; }
      }

      public float? SpacingBefore
      {
        get { return mInnerProperties.SpacingBefore; }
        set { mInnerProperties.SpacingBefore = value; }
      }

      public bool? SuppressHyphenation
      {
        get { return mInnerProperties.SuppressHyphenation; }
        set { mInnerProperties.SuppressHyphenation = value; }
      }

      public bool? SuppressLineNumbers
      {
        get { return mInnerProperties.SuppressLineNumbers; }
        set { mInnerProperties.SuppressLineNumbers = value; }
      }
    }

    #endregion

    #region CharacterUpdateWrapper

    /// <summary>Wrapper class to satisfy IDisposable interface requirement for updating character properties.</summary>
    private class CharacterUpdateWrapper : IDisposableCharacterProperties
    {
      private RichEditorPlus mEditor;
      private CharacterProperties mInnerProperties;

      public CharacterUpdateWrapper(RichEditorPlus editor, DocumentRange range)
      {
        mEditor = editor;
        // Opens the character update for the range immediately. The using block around the wrapper
        // then owns the call that ends it.
        mInnerProperties = mEditor.Document.BeginUpdateCharacters(range);
      }

      #region IDisposable Implementation

      /// <summary>Finish the update.</summary>
      public void Dispose()
      {
        // Ends the character update only once. A second Dispose finds mEditor null and returns.
        if (mEditor != null)
        {
          mEditor.Document.EndUpdateCharacters(mInnerProperties);
          mEditor = null;
        }
      }

      #endregion

      #region CharacterProperties

      public DevExpress.XtraRichEdit.API.Native.CharacterStyle Style
      {
        get { return mInnerProperties.Style; }
        set { mInnerProperties.Style = value; }
      }

      #endregion

      #region CharacterPropertiesBase

      public bool? AllCaps
      {
        get { return mInnerProperties.AllCaps; }
        set { mInnerProperties.AllCaps = value; }
      }

      public Color? BackColor
      {
        get { return mInnerProperties.BackColor; }
        set { mInnerProperties.BackColor = value; }
      }

      public bool? Bold
      {
        get { return mInnerProperties.Bold; }
        set { mInnerProperties.Bold = value; }
      }

      public string FontName
      {
        get { return mInnerProperties.FontName; }
        set { mInnerProperties.FontName = value; }
      }

      public float? FontSize
      {
        get { return mInnerProperties.FontSize; }
        set { mInnerProperties.FontSize = value; }
      }

      public Color? ForeColor
      {
        get { return mInnerProperties.ForeColor; }
        set { mInnerProperties.ForeColor = value; }
      }

      public bool? Hidden
      {
        get { return mInnerProperties.Hidden; }
        set { mInnerProperties.Hidden = value; }
      }

      public bool? Italic
      {
        get { return mInnerProperties.Italic; }
        set { mInnerProperties.Italic = value; }
      }

      public void Reset()
      {
        mInnerProperties.Reset();
      }

      public StrikeoutType? Strikeout
      {
        get { return mInnerProperties.Strikeout; }
        set { mInnerProperties.Strikeout = value; }
      }

      public bool? Subscript
      {
        get { return mInnerProperties.Subscript; }
        set { mInnerProperties.Subscript = value; }
      }

      public bool? Superscript
      {
        get { return mInnerProperties.Superscript; }
        set { mInnerProperties.Superscript = value; }
      }

      public UnderlineType? Underline
      {
        get { return mInnerProperties.Underline; }
        set { mInnerProperties.Underline = value; }
      }

      public Color? UnderlineColor
      {
        get { return mInnerProperties.UnderlineColor; }
        set { mInnerProperties.UnderlineColor = value; }
      }

      #endregion
    }

    #endregion

    #region TextOffsetMapper

    /// <summary>Converts between index positions in the document text and the text returned from the rich edit
    /// instance.</summary>
    private class TextOffsetMapper : Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis.IOffsetMapper
    {
      /// <summary>
      /// Parallel lists in ascending text order. mIndexList[i] is a position in the cleaned text,
      /// and mOffsetList[i] is how far document positions run ahead of text positions from that
      /// point on.
      /// </summary>
      private List<int> mIndexList;
      private List<int> mOffsetList;
      private int mDocumentLength;
      private int mTextLength;

      public TextOffsetMapper()
      {
        mIndexList = new List<int>();
        mOffsetList = new List<int>();
      }

      #region IOffsetMapper Members

      public int MapToDocumentIndex(int indexInText)
      {
        // Finds the last recorded index at or before the text position and adds its offset. For
        // example, with indexes [2, 5] and offsets [6, 7], text index 5 maps to 12 and text index
        // 1 (before any entry) maps to 1 unchanged.
        int lIndex = mIndexList.BinarySearch(indexInText);
        if (lIndex < 0)
        {
          lIndex = ~lIndex - 1;
        }
        return ((lIndex >= 0 && lIndex < mOffsetList.Count) ? indexInText + mOffsetList[lIndex] : indexInText);
      }

      public int MapToTextIndex(int indexInDocument)
      {
        int lDocumentIndex = 0;
        int lTextIndex = 0;
        // Walks segment by segment. Each segment runs from the current text index to the next
        // recorded index, and the document index advances by that length plus the extra removed
        // characters. With indexes [2, 5], offsets [6, 7] and document length 14, document index
        // 12 reaches 5, and document index 4, which falls inside removed field code, reaches 2.
        for (int i = 0; i < mIndexList.Count && lDocumentIndex < indexInDocument && lDocumentIndex < mDocumentLength;
          i++)
        {
          int lLengthToMap = mIndexList[i] - lTextIndex;
          if (indexInDocument - lDocumentIndex <= lLengthToMap)
          {
            return lTextIndex + (indexInDocument - lDocumentIndex);
          }
          lTextIndex += lLengthToMap;
          
          int lAdjustment = mOffsetList[i];
          if (i > 0)
          {
            lAdjustment -= mOffsetList[i - 1];
          }
          // The offsets are cumulative, so the difference from the previous entry is the number of
          // characters removed at this boundary. In the example, the step at index 5 adds 7 - 6 =
          // 1.
          lDocumentIndex += lLengthToMap + lAdjustment;
        }

        // If target still hasn't been found then add the remaining length to the text index.
        if (lDocumentIndex < indexInDocument && lDocumentIndex < mDocumentLength)
        {
          // Past the last recorded index the two texts advance one to one. The tail length comes
          // from the lengths given to Finish; with text length 7, document index 13 maps to 6.
          int lRemainingLength = mTextLength - lTextIndex;
          if (indexInDocument - lDocumentIndex <= lRemainingLength)
          {
            return lTextIndex + (indexInDocument - lDocumentIndex);
          }
        }
        // Reached when the target lies inside removed characters or beyond the document length.
        // The text index of the nearest preceding boundary is returned.
        return lTextIndex;
      }

      #endregion

      /// <summary>
      /// Must be called after the last AddOffsetPosition and before MapToTextIndex is used. Without
      /// it, both lengths are zero and the loop and the tail step stop immediately.
      /// </summary>
      public void Finish(int documentLength, int textLength)
      {
        mDocumentLength = documentLength;
        mTextLength = textLength;
      }

      /// <summary>
      /// Entries must be added in increasing text index order, because MapToDocumentIndex
      /// binary-searches mIndexList.
      /// </summary>
      public void AddOffsetPosition(int index, int offset)
      {
        mIndexList.Add(index);
        mOffsetList.Add(offset);
      }
    }

    #endregion

    #region UpdateWrapper

    private class UpdateWrapper : IDisposable
    {
      private RichEditorPlus mEditor;

      public UpdateWrapper(RichEditorPlus editor)
      {
        mEditor = editor;
        // The control update is opened before the history transaction, and Dispose closes them in
        // reverse order. The scopes therefore nest properly and every change inside forms one
        // history transaction.
        mEditor.BeginUpdate();
        mEditor.Model.History.BeginTransaction();
      }

      #region IDisposable Implementation

      public void Dispose()
      {
        if (mEditor != null)
        {
          // Nulling mEditor makes a repeated Dispose do nothing, so EndTransaction and EndUpdate
          // each run once per wrapper.
          mEditor.Model.History.EndTransaction();
          mEditor.EndUpdate();
          mEditor = null;
        }
      }

      #endregion
    }

    #endregion

    #region StyleNameInternalizer

    /// <summary>Wrapper class to support a using scope for internalizing style names.</summary>
    private class StyleNameInternalizer : IDisposable
    {
      private RichEditorPlus mEditor;
      private Project mProject;
      private bool mAllowUndo;

      public StyleNameInternalizer(RichEditorPlus editor, Project project, bool internalize, bool allowUndo)
      {
        mEditor = editor;
        mProject = project;
        mAllowUndo = allowUndo;
        // Construction already raises the internal-name count, and may rename styles. Dispose must
        // therefore run exactly once to release that count.
        mEditor.MakeStyleNamesInternal(mProject, internalize, mAllowUndo);
      }

      public void Dispose()
      {
        if (mEditor != null)
        {
          // Passes force as false, so the release only counts against the same project that was
          // registered. The names become readable only when the count drops to zero.
          mEditor.MakeStyleNamesReadable(mProject, false, mAllowUndo);
          mEditor = null;
        }
      }
    }

    #endregion

    #endregion

    #region Public Properties

    /// <summary>
    /// Get or set an override cursor to use instead of the default one.
    /// </summary>
    public Cursor OverrideCursor
    {
      get { return (Cursor)GetValue(OverrideCursorProperty); }
      set { SetValue(OverrideCursorProperty, value); }
    }

    /// <summary>Property used to get or set an override cursor.</summary>
    public static DependencyProperty OverrideCursorProperty = DependencyProperty.Register("OverrideCursor",
      typeof(Cursor), typeof(RichEditorPlus), new FrameworkPropertyMetadata(null, OnOverrideCursorChanged));

    /// <summary>Get a reference to the underlying document model.</summary>
    public DocumentModel Model
    {
      // Reads the model from the inner control each time, so it reflects whichever model the
      // current document uses.
      get { return (DocumentModel)InnerControl.Model; }
    }

    /// <summary>Get the current selection start position.</summary>
    public int SelectionStart
    {
      get { return Document.Selection.Start.ToInt(); }
    }

    /// <summary>Get the current selection start <see cref="DocumentPosition"/> information.</summary>
    public DocumentPosition SelectionPosition
    {
      get { return Document.Selection.Start; }
    }

    /// <summary>Get the position (adjusted as needed) of the caret.</summary>
    public DocumentPosition EffectiveCaretPosition
    {
      get
      {
        // If the caret position is at the beginning of a paragraph and does not equal the original caret position
        // then the selection may have included paragraph information and the caret position needs to be pushed 
        // back one character.
        DocumentPosition lPosition = Document.CaretPosition;
        // Adjusts only when the caret sits at the last position of a non-empty selection. For
        // example, selecting "Hello" plus its paragraph mark from 0 with length 6 leaves the caret
        // at 6, at the start of the next paragraph; this returns 5 instead.
        if (lPosition == DocumentUtility.GetLastPosition(Document.Selection) && Document.Selection.Length > 0)
        {
          DevExpress.XtraRichEdit.API.Native.Paragraph lParagraph = Document.GetParagraph(lPosition);
          // Position 0 is never moved back, so the result is never negative.
          if (lParagraph.Range.Start == lPosition && lPosition.ToInt() > 0)
          {
            lPosition = Document.CreatePosition(lPosition.ToInt() - 1);
          }
        }
        return lPosition;
      }
    }

    /// <summary>Get the current selection length.</summary>
    public int SelectionLength
    {
      get { return Document.Selection.Length; }
    }

    /// <summary>Get the current selection range.</summary>
    public DocumentRange SelectionRange
    {
      get { return Document.Selection; }
    }

    /// <summary>Get whether style names are currently readable.</summary>
    /// <value><c>true</c> if [are style names readable]; otherwise, <c>false</c>.</value>
    public bool AreStyleNamesReadable
    {
      // Readable means no project currently holds internal names. Any positive count, or a project
      // set by a force call, makes this false.
      get { return mInternalizedStyleNameProject == null; }
    }

    /// <summary>Get the position (adjusted as needed) of the caret.</summary>
    /// <value>The caret position.</value>
    public CaretPosition CaretPosition
    {
      get 
      { 
        // The RichEditView property is not public, so it is looked up once by reflection and
        // cached in a static field. The getter returns null when the property cannot be found or
        // when there is no active view.
        if (mCaretPositionProperty == null)
        {
          // Find the property from RichEditView.
          mCaretPositionProperty = typeof(RichEditView).GetProperty("CaretPosition", 
            BindingFlags.NonPublic | BindingFlags.Instance);
        }

        // Get the value from the control if possible.
        return (mCaretPositionProperty != null && ActiveView != null) 
          ? mCaretPositionProperty.GetValue(ActiveView, null) as CaretPosition 
          : null;
      }
    }

    #endregion

    public RichEditorPlus()
    {
      // The set must exist before the history handler is attached, because processCompletedAction
      // adds to it when operations complete.
      mDelayedImageResizeEvents = new HashSet<ImageResizeInfo>();

      Model.History.OperationCompleted += Model_History_OperationCompleted;
    }

    #region SuppressNextDrop

    /// <summary>
    /// Suppress the next drop event.
    /// </summary>
    public void SuppressNextDrop()
    {
      ((CustomInnerRichEditControl)InnerControl).SuppressNextDrop();
    }

    #endregion

    #region Document Loading

    /// <summary>Create a new document with history handler updating.</summary>
    public override void CreateNewDocument()
    {
      // Same detach and reattach as the inner control's override, so the handler follows the
      // model's current history after a new document is created.
      Model.History.OperationCompleted -= Model_History_OperationCompleted;
      base.CreateNewDocument();
      Model.History.OperationCompleted += Model_History_OperationCompleted;
    }

    /// <summary>Load a document with history handler updating.</summary>
    /// <param name="stream">Stream to load the document from.</param>
    /// <param name="documentFormat">Format of the document.</param>
    public override void LoadDocument(Stream stream, DocumentFormat documentFormat)
    {
      // Loading through the stream overload also detaches the handler for the duration of the
      // load, so history operations from loading are not scanned for image resizes.
      Model.History.OperationCompleted -= Model_History_OperationCompleted;
      base.LoadDocument(stream, documentFormat);
      Model.History.OperationCompleted += Model_History_OperationCompleted;
    }

    #endregion

    #region Creating Update Wrappers

    /// <summary>Obtain a IDisposableCharacterProperties interface that can be used with a using statement.</summary>
    /// <param name="range">The range to be modified.</param>
    /// <returns>A CharacterUpdateWrapper.</returns>
    public IDisposableCharacterProperties CreateCharacterUpdate(DocumentRange range)
    {
      return new CharacterUpdateWrapper(this, range);
    }

    /// <summary>Obtain a IDisposableParagraphProperties interface that can be used with a using statement.</summary>
    /// <param name="range">The range to be modified.</param>
    /// <returns>A ParagraphUpdateWrapper.</returns>
    public IDisposableParagraphProperties CreateParagraphUpdate(DocumentRange range)
    {
      return new ParagraphUpdateWrapper(this, range);
    }

    /// <summary>Create an IDisposable object to scope a batch of changes both to the rich text control
    /// and the underlying HistoryItem hierarchy.</summary>
    /// <returns>An IDisposable object for use with using () { ... }.</returns>
    public IDisposable CreateUpdate()
    {
      return new UpdateWrapper(this);
    }

    #endregion

    #region Selection Ranges

    /// <summary>Resets the existing selection to the new parameters.</summary>
    /// <param name="start">Starting point.</param>
    /// <param name="length">Number of characters.</param>
    public void Select(int start, int length)
    {
      // Replacing Document.Selection with a new range both moves the caret and sets the selection
      // length.
      Document.Selection = Document.CreateRange(start, length);
    }

    /// <summary>Resets the existing selection to the new parameters.</summary>
    /// <param name="start">Starting point.</param>
    /// <param name="length">Number of characters.</param>
    public void Select(DocumentPosition start, int length)
    {
      Document.Selection = Document.CreateRange(start, length);
    }

    /// <summary>Force a refresh of the current view to reflect the appearance of the current selection.</summary>
    public void RefreshSelection()
    {
      // Redraws only the selection, without a full relayout.
      RefreshView(RefreshAction.Selection);
    }
    #endregion

    /// <summary>Get a set of options that is suitable for exporting this document to plain text for indexes.</summary>
    /// <returns>Export options.</returns>
    public static PlainTextDocumentExporterOptions GetIndexableTextOptions()
    {
      // These values match the options built inside GetIndexableText. Text exported with them
      // therefore carries the same field markers that fixupFields strips.
      return new PlainTextDocumentExporterOptions
      {
        ExportHiddenText = true,
        ExportBulletsAndNumbering = false,                                                      // Skip these fields.
        FieldCodeStartMarker = FieldStart.ToString(),
        FieldCodeEndMarker = FieldSeparator.ToString(),      
        FieldResultEndMarker = FieldEnd.ToString(),
        Encoding = Encoding.UTF8,
      };
    }

    /// <summary>Get the document text.</summary>
    /// <param name="range">Range of document to retrieve the text from.</param>
    /// <returns>The text in the rich text editor.</returns>
    public Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis.OffsetMappingText GetIndexableText(DocumentRange range)
    {
      // Character inserted in place of each image.
      char lObjectReplacementCharacter = '\uFFFC';

      // Get the document contents limited to the range.
      var lExportOptions = new PlainTextDocumentExporterOptions();
      lExportOptions.ExportHiddenText = true;
      lExportOptions.ExportBulletsAndNumbering = false;                                 // Skip these fields.
      lExportOptions.FieldCodeStartMarker = FieldStart.ToString();
      lExportOptions.FieldCodeEndMarker = FieldSeparator.ToString();
      lExportOptions.FieldResultEndMarker = FieldEnd.ToString();
      lExportOptions.Encoding = Encoding.UTF8;
      // The export wraps each field as FieldStart, code, FieldSeparator, result, FieldEnd. Bullets
      // and numbering are left out and hidden text is kept, so only the field markup and images
      // need correcting afterwards.
      var lTextBuilder = new StringBuilder(Document.GetText(range, lExportOptions));

      // Replace all of the carrier return characters with new line characters.
      lTextBuilder.Replace("\r\n", "\n");

      // Get a set of document pictures within the specified range.
      int lTextLength = lTextBuilder.Length;
      // lCurrentIndexOffset is kept at zero or below. It is the net change from removed field
      // characters plus inserted image placeholders, and it converts document-relative positions
      // into indexes in lTextBuilder.
      int lCurrentIndexOffset = 0;
      int lFieldState = 0;                    // 0 = Normal; 1 = In Start MarkerCharacters; 2 = In Separator Characters.
      int lObjectPosition = 0;
      var lMapper = new TextOffsetMapper();
      DocumentImageCollection lDocumentImages = Document.GetImages(range);
      // Images are handled in order. The text before each image is cleaned of fields first, so the
      // image's document offset plus the running adjustment gives its index in the cleaned text.
      foreach (DocumentImage lImage in lDocumentImages)
      {
        // Get the raw document position of the image.
        int lRawPosition = lImage.Range.Start.ToInt() - range.Start.ToInt();

        // Fixup the fields and document length to reflect exported text and not the original document.
        fixupFields(lTextBuilder, lMapper, lObjectPosition, lRawPosition, ref lFieldState, ref lCurrentIndexOffset);

        // Adjust the actual position to reflect the changes made in this call.
        lRawPosition += lCurrentIndexOffset;

        // Insert the object character at the image position. This fixes the problem caused
        // by the xpf/winforms exports producing different length documents.
        if (lRawPosition <= lTextBuilder.Length)
        {
          // The placeholder sits where the image is in the document, so later characters keep
          // their relative spacing. For an image at offset 2 in "abcd", the text becomes "ab",
          // placeholder, "cd" and the next scan starts at 3.
          lTextBuilder.Insert(lRawPosition, lObjectReplacementCharacter);
          lObjectPosition = lRawPosition + 1;
          // lTextLength counts the document-side length. Each inserted placeholder adds one, and
          // this total is later passed to Finish as the document length.
          lTextLength++;
        }
        else
        {
          // Object not found in this chunk so shift object position without making changes.
          lObjectPosition = lRawPosition;
        }
      }

      // Finish up the final chunk of text.
      fixupFields(lTextBuilder, lMapper, lObjectPosition, lTextBuilder.Length - lCurrentIndexOffset, ref lFieldState,
        ref lCurrentIndexOffset);
      // The document length includes field markup and placeholders, while the builder length is
      // the cleaned text. For "ab[FS]CODE[SEP]res[FE]cd" these are 14 and 7 ("abrescd").
      lMapper.Finish(lTextLength, lTextBuilder.Length);

      // Return the cleaned up result.
      return new DifferenceAnalysis.OffsetMappingText(lTextBuilder.ToString(), lMapper);
    }

    #region fix text function

    /// <summary>
    /// Marker characters placed into the export by the options above. They must not occur in
    /// ordinary document text, otherwise fixupFields would strip real content.
    /// </summary>
    private static readonly char FieldStart = '\uFFF9';
    private static readonly char FieldSeparator = '\uFFFA';
    private static readonly char FieldEnd = '\uFFFB';

    /// <summary>Scan a chunk of text to fix up field values that may be in that chunk.</summary>
    /// <param name="builder">Builder containing text to check.</param>
    /// <param name="mapper">Used to convert between rich text and clean text indexes.</param>
    /// <param name="fromIndex">Starting index of this range of text.</param>
    /// <param name="toRawPosition">Stopping position of this range of text.</param>
    /// <param name="fieldState">Scanning state: 0 outside a field, 1 in the field code, 2 in the field result.</param>
    /// <param name="indexOffset">Number of characters to adjust document positions by.</param>
    private void fixupFields(StringBuilder builder, TextOffsetMapper mapper, int fromIndex, int toRawPosition,
      ref int fieldState, ref int indexOffset)
    {
      int lFieldStartIndex = -1;
      // The scan stops at the chunk end converted by the current offset. While a field code is
      // still open (state 1), it keeps going to the end of the builder, so a code is never split
      // across image chunks.
      for (int lScanIndex = fromIndex;
        (fieldState == 1 && lScanIndex < builder.Length) || lScanIndex < toRawPosition + indexOffset;
        lScanIndex++)
      {
        char lChar = builder[lScanIndex];
        if (fieldState == 0)
        {
          // Search for start of a new field.
          if (lChar == FieldStart)
          {
            lFieldStartIndex = lScanIndex;
            fieldState = 1;
          }
        }
        else if (fieldState == 1)
        {
          // We should either see a separator character or the field didn't have contents so should see an end
          // character.  If we see the separator then it's the start of a field name.
          if (lChar == FieldSeparator)
          {
            // Removes everything from FieldStart through FieldSeparator. For "ab[FS]CODE[SEP]..."
            // with FieldStart at 2 and FieldSeparator at 7, six characters go, the scan index
            // moves back to 1, and the offset becomes -6.
            int lPrefixLength = lScanIndex - lFieldStartIndex + 1;
            builder.Remove(lFieldStartIndex, lPrefixLength);
            lScanIndex -= lPrefixLength;
            indexOffset -= lPrefixLength;
            // The first result character now sits at lScanIndex + 1. It is recorded with the
            // positive count removed so far, which in the example is (2, 6).
            mapper.AddOffsetPosition(lScanIndex + 1, -indexOffset);
            fieldState = 2;
          }
        }
        else if (lChar == FieldEnd)
        {
          // See an end character indicates the end of the field.
          indexOffset--;
          // Dropping the end marker moves later text back by one. In the example it is recorded as
          // (5, 7), so 'c' at text index 5 maps back to document index 12.
          builder.Remove(lScanIndex, 1);
          lScanIndex--;
          mapper.AddOffsetPosition(lScanIndex + 1, -indexOffset);
          fieldState = 0;
        }
      }
    }

    #endregion

    protected override void OnPopupMenu(Point point)
    {
      base.OnPopupMenu(point);
      // The base popup handling runs first. ShowContextMenu subscribers then receive the same
      // point.
      OnShowContextMenu(new RichEditorContextMenuEventArgs(point));
    }

    protected override InnerRichEditControl CreateInnerControl()
    {
      // Supplying the custom inner control is what brings in the custom keyboard handler, the
      // shortcut removals, drop suppression and selection notification.
      return new CustomInnerRichEditControl(this);
    }

    #region Event Code

    /// <summary>This event is fired when the user has a context menu request sent by the control.</summary>
    public event EventHandler<RichEditorContextMenuEventArgs> ShowContextMenu;
    /// <summary>This event is fired when the document's "current" selection changes.</summary>
    public event EventHandler DocumentSelectionChanged;

    /// <summary>Fire the context menu event handler.</summary>
    /// <param name="e">Context menu specific parameters.</param>
    private void OnShowContextMenu(RichEditorContextMenuEventArgs e)
    {
      // The delegate is copied to a local, so a subscriber removed between the check and the call
      // cannot cause a null invocation.
      EventHandler<RichEditorContextMenuEventArgs> lHandler = ShowContextMenu;
      if (lHandler != null)
      {
        lHandler(this, e);
      }
    }

    /// <summary>Fire the document selection changed event handler.</summary>
    /// <param name="e">Standard event parameters.</param>
    private void OnDocumentSelectionChanged(EventArgs e)
    {
      EventHandler lHandler = DocumentSelectionChanged;
      if (lHandler != null)
      {
        lHandler(this, e);
      }
    }

    #endregion

    #region IServiceContainer Access

    /// <summary>Add additional services.</summary>
    protected override void AddServicesPlatformSpecific()
    {
      // The custom command factory is added before the base platform services are registered. This
      // factory is what the Enter key override reaches through PopulateConstructorTable.
      AddService(typeof(IRichEditCommandFactoryService), new CustomCommandFactoryService(this));
      base.AddServicesPlatformSpecific();
    }

    #endregion

    #region ILogicalOwner Implementation

    /// <summary>Handle addition of a content container.</summary>
    /// <param name="child">Reference to the child being added.</param>
    private void ILogicalOwner_AddChild(object child)
    {
      // Only process addition of a non-primary content container.
      var lContainer = child as FloatingWindowContainer;
      if (lContainer != null)
      {
        // Only FloatingWindowContainer children are watched for content changes. Every child is
        // still added as a logical child.
        addContainerContentDescriptorHandler(lContainer);
      }

      AddLogicalChild(child);
    }

    void ILogicalOwner.AddChild(object child)
    {
      ILogicalOwner_AddChild(child);
    }

    private void ILogicalOwner_RemoveChild(object child)
    {
      // The content watch is dropped on any child removal, whichever child is being removed.
      removeContainerContentDescriptorHandler();
      RemoveLogicalChild(child);
    }

    void ILogicalOwner.RemoveChild(object child)
    {
      ILogicalOwner_RemoveChild(child);
    }

    #endregion

    #region Encapsulate Image Update Notifications

    /// <summary>Clear the theme name property on all known controls to minimize setting values.</summary>
    /// <param name="parent">Parent control to process.</param>
    private void removeThemeFromKnownControls(DependencyObject parent)
    {
      // When there is only a button, it appears to be buried within a FloatingWindowContainer, DialogControl group.
      // The actual button has the IsFrontButton property which is not unique enough to check for.
      var lPresenter = parent as ContentPresenter;
      // Descends through ContentPresenter content and then through logical children, so buttons
      // nested inside containers and dialogs at any depth are reached.
      if (lPresenter != null)
      {
        // Move on to the child control - it may be a FloatingWindowContainer.
        var lChild = lPresenter.Content as DependencyObject;
        if (lChild != null)
        {
          removeThemeFromKnownControls(lChild);
        }
      }

      // Given what appears to be a DialogControl, search for the button contained within it.
      foreach (object lChild in LogicalTreeHelper.GetChildren(parent))
      {
        var lControl = lChild as DependencyObject;
        if (lControl != null)
        {
          removeThemeFromKnownControls(lControl);
          // Children are processed before the button check, so a button containing other controls
          // is still searched inside.
          if (lControl is System.Windows.Controls.Button)
          {
            // Found the button - update it's theme name.
            ThemeManager.SetThemeName(lControl, "None");
          }
        }
      }
    }

    /// <summary>Add a change notification handler to the given container.</summary>
    /// <param name="container">Container to listen to.</param>
    private void addContainerContentDescriptorHandler(FloatingWindowContainer container)
    {
      // Any previous container's handler is removed first, so only one container is watched at a
      // time. The descriptor is created once and reused.
      removeContainerContentDescriptorHandler();
      if (mActiveContainerContentDescriptor == null)
      {
        mActiveContainerContentDescriptor = DependencyPropertyDescriptor.FromProperty(
          BaseFloatingContainer.ContentProperty, typeof(FloatingWindowContainer));
      }
      mActiveContainer = container;
      // The handler fires when the container's Content property changes, which is when its dialog
      // content becomes available.
      mActiveContainerContentDescriptor.AddValueChanged(mActiveContainer, handleContainerContentChanged);
    }

    /// <summary>Clear the notification handler for the current container.</summary>
    private void removeContainerContentDescriptorHandler()
    {
      if (mActiveContainer != null)
      {
        mActiveContainerContentDescriptor.RemoveValueChanged(mActiveContainer, handleContainerContentChanged);
      }
    }

    /// <summary>Handle container content properties.</summary>
    /// <param name="sender">Sender of the notification.</param>
    /// <param name="e">Standard event handler parameters.</param>
    private void handleContainerContentChanged(object sender, EventArgs e)
    {
      // The watch is removed as soon as the content changes, so the theme clearing runs at most
      // once per container.
      removeContainerContentDescriptorHandler();
      if (mActiveContainer == sender && mActiveContainer != null)
      {
        var lDialog = mActiveContainer.Content as DialogControl;
        if (lDialog != null)
        {
          removeThemeFromKnownControls(lDialog);
          // Both the dialog itself and its DialogContent are searched, since a button may sit in
          // either tree.
          removeThemeFromKnownControls(lDialog.DialogContent);
        }
      }
    }

    /// <summary>
    /// Shared by the add, remove and change handlers. mActiveContainer identifies the container the
    /// descriptor currently listens to.
    /// </summary>
    private DependencyPropertyDescriptor mActiveContainerContentDescriptor;
    private FloatingWindowContainer mActiveContainer;

    #endregion

    #region Image Update Notifications
    /// <summary>
    /// Resizes found in history wait here until OnContentChanged raises them. Equality by image
    /// keeps at most one entry per image.
    /// </summary>
    private HashSet<ImageResizeInfo> mDelayedImageResizeEvents;
    /// <summary>
    /// mLastHistoryIndex is the last history index already scanned, and mLastHistoryCount is the
    /// history count seen on the previous call. Together they keep the same item from being scanned
    /// on every notification.
    /// </summary>
    private int mLastHistoryIndex;
    private int mLastHistoryCount;

    /// <summary>Event fired when an image is resized.</summary>
    public event EventHandler<EditorImageEventArgs> ImageResized;

    /// <summary>Monitor completion of operations to dispatch image resize notifications.</summary>
    /// <param name="sender">Sender of the notification.</param>
    /// <param name="e">Standard event handler parameters.</param>
    private void Model_History_OperationCompleted(object sender, EventArgs e)
    {
      // Grab a reference to the history item.
      DocumentHistory lHistory = Model.History;
      // When the history has not grown since the last call, the recorded index resets to -1, so
      // the last item becomes eligible for scanning again. For example, after count 5 to 5, index
      // 4 is checked again if it is current.
      if (lHistory.Count <= mLastHistoryCount)
      {
        mLastHistoryIndex = -1;
      }
      mLastHistoryCount = lHistory.Count;

      // Notification of changes is done when an item is added but not if one is updated or when the
      // end of a transaction is reached.
      if (lHistory.CurrentIndex == lHistory.Count - 1
        && lHistory.CurrentIndex >= 0
        && lHistory.CurrentIndex > mLastHistoryIndex)
      {
        mLastHistoryIndex = lHistory.CurrentIndex;
        // Scanning happens only when the current item is the newest one. After an undo,
        // CurrentIndex is below Count - 1 and nothing is scanned.
        checkHistoryItemRecursive(lHistory[Model.History.Count - 1]);
      }
    }

    /// <summary>Analyze a history item and schedule a notification if there are images to be tracked.</summary>
    /// <param name="historyItem">History item to check.</param>
    private void checkHistoryItemRecursive(HistoryItem historyItem)
    {
      // Composite history items must be recursively checked if possible.
      var lCompositeItem = historyItem as DevExpress.XtraRichEdit.Model.History.RichEditCompositeHistoryItem;
      // Composite items are flattened recursively, so a picture change nested inside a transaction
      // is still found.
      if (lCompositeItem != null)
      {
        for (int i = 0; i < lCompositeItem.Count; i++)
        {
          checkHistoryItemRecursive(lCompositeItem[i]);
        }
        return;
      }

      processCompletedAction(historyItem);
    }

    /// <summary>Check the completed history item and potentially fire off resize interest items.</summary>
    /// <param name="historyItem">History item to check.</param>
    private void processCompletedAction(HistoryItem historyItem)
    {
      // Only image properties changed items need to be tracked.
      var lPictureItem = historyItem as RunInlinePicturePropertiesChangedHistoryItem;
      if (lPictureItem != null)
      {
        var lNewProperties = lPictureItem.GetObject() as InlinePictureProperties;
        if (lNewProperties != null)
        {
          // Attempt to obtain the image object's info before applying the changes (using the old index to get it).
          int? lIndex = lPictureItem.OldIndex;
          // The old properties come from the picture info cache through OldIndex. The index must
          // lie inside the cache, otherwise the change is skipped.
          if (Model.Cache != null && Model.Cache.InlinePictureInfoCache != null
            && lIndex >= 0 && lIndex < Model.Cache.InlinePictureInfoCache.Count)
          {
            InlinePictureInfo lOldPictureInfo = Model.Cache.InlinePictureInfoCache[lIndex.Value];
            if (lOldPictureInfo != null)
            {
              // Only update if a real change has taken place.
              if (lOldPictureInfo.ScaleX != lNewProperties.ScaleX
                || lOldPictureInfo.ScaleY != lNewProperties.ScaleY)
              {
                // Only a change to ScaleX or ScaleY counts as a resize. The run index must also be
                // valid in the piece table, and the run must be a picture run with an image.
                if (lPictureItem.RunIndex >= new RunIndex(0)
                  && lPictureItem.RunIndex < new RunIndex(lPictureItem.PieceTable.Runs.Count))
                {
                  var lRun = lPictureItem.PieceTable.Runs[lPictureItem.RunIndex] as InlinePictureRun;
                  if (lRun != null && lRun.Image != null)
                  {
                    var lNewUpdate = new ImageResizeInfo(Document, lRun.Image, lNewProperties,
                      DocumentModelPosition.FromRunStart(lPictureItem.PieceTable, lPictureItem.RunIndex));
                    // HashSet.Add does not replace an equal entry, so the old entry is removed
                    // first. This way the newest properties and position win when one image is
                    // resized twice before the content update.
                    if (mDelayedImageResizeEvents.Contains(lNewUpdate))
                    {
                      mDelayedImageResizeEvents.Remove(lNewUpdate);
                    }
                    mDelayedImageResizeEvents.Add(lNewUpdate);
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>Override to play scheduled events after operation is completed.</summary>
    /// <param name="oldValue">Old Content property value.</param>
    /// <param name="newValue">New Content property value.</param>
    protected override void OnContentChanged(RichEditDocumentContent oldValue, RichEditDocumentContent newValue)
    {
      // Perform regular work.
      base.OnContentChanged(oldValue, newValue);

      // Grab a safe copy of the events data structure and clear it.
      var lScheduledEvents = new List<ImageResizeInfo>(mDelayedImageResizeEvents);
      // The set is copied and cleared before any event is raised. Handlers that trigger further
      // history operations therefore add to a fresh set instead of changing the one being
      // iterated.
      mDelayedImageResizeEvents.Clear();

      // Fire off events for any image that exists.
      foreach (ImageResizeInfo lDetails in lScheduledEvents)
      {
        // Images that no longer exist at their recorded position are dropped silently. The event
        // carries the history index as it stands now.
        if (lDetails.Verify(this))
        {
          OnImageResized(new EditorImageEventArgs(lDetails.Image, lDetails.Position, lDetails.Properties,
            Model.History.CurrentIndex));
        }
      }
    }

    /// <summary>Trigger the imageresized event notification.</summary>
    /// <param name="e">Standard event parameters.</param>
    protected virtual void OnImageResized(EditorImageEventArgs e)
    {
      EventHandler<EditorImageEventArgs> lHandler = ImageResized;
      if (lHandler != null)
      {
        lHandler(this, e);
      }
    }
    #endregion

    #region Style Name Management Code

    /// <summary>Used to defer name flipping until explicitly disposed (or using statement goes out of scope).</summary>
    /// <example>
    /// using (resultControl.ForceFlagNamesAsInternal(project))
    /// {
    ///   // Perform work
    /// }
    /// // Deterministic name flipping at end of using block.
    /// </example>
    /// <param name="project">Project to internalize styles for.</param>
    /// <returns>IDisposable object for using statement.</returns>
    public IDisposable ForceFlagNamesAsInternal(Project project)
    {
      if (project == null)
      {
        // Passes internalize as false. The project is registered and counted, but style names are
        // not changed until the release path externalizes them.
        throw new ArgumentNullException("project");
      }

      // Just using the wrapper will make the change.
      return new StyleNameInternalizer(this, project, false, false);
    }

    /// <summary>Attempt to switch to readable style flag names using the given project.</summary>
    /// <param name="project">Project to make readable names from.</param>
    public void ForceStyleNamesReadable(Project project)
    {
      MakeStyleNamesReadable(project, true, false);
    }

    /// <summary>Internalize style names with no support for undo.</summary>
    /// <param name="project">Project to internalize style names from.</param>
    /// <returns>IDisposable object to use with using (...) { } statements.</returns>
    public IDisposable InternalizeStyleNames(Project project)
    {
      // Without undo, the rename is followed by ClearUndo, so the undo history is emptied.
      return InternalizeStyleNames(project, false);
    }

    /// <summary>Internalize style names with support for undo.</summary>
    /// <param name="project">Project to internalize style names from.</param>
    /// <param name="allowUndo">True if undo should be supported, false otherwise.</param>
    /// <returns>IDisposable object to use with using (...) { } statements.</returns>
    public IDisposable InternalizeStyleNames(Project project, bool allowUndo)
    {
      if (project == null)
      {
        throw new ArgumentNullException("project");
      }

      // The project is checked here so the failure happens before a wrapper exists that would need
      // disposing.
      return new StyleNameInternalizer(this, project, true, allowUndo);
    }

    /// <summary>
    /// The project whose internal names are active, and how many open scopes use it. Names return
    /// to readable form only when the count returns to zero.
    /// </summary>
    private Project mInternalizedStyleNameProject;
    private int mInternalizedNameCount;

    private void MakeStyleNamesReadable(Project project, bool force, bool allowUndo)
    {
      if (project == null)
      {
        throw new ArgumentNullException("project");
      }

      // A release counts only for the registered project. A forced call with no project registered
      // goes straight to externalizing, because the count is already zero.
      if (mInternalizedStyleNameProject == project || (mInternalizedStyleNameProject == null && force))
      {
        mInternalizedStyleNameProject = project;
        // For example, two nested InternalizeStyleNames(p) calls raise the count to 2. The first
        // Dispose lowers it to 1 and keeps internal names; the second lowers it to 0 and restores
        // readable names.
        if (mInternalizedNameCount > 0)
        {
          mInternalizedNameCount--;
        }
        if (mInternalizedNameCount == 0)
        {
          externalizeStyleNames(allowUndo);
          mInternalizedStyleNameProject = null;
        }
      }
      else if (mInternalizedStyleNameProject != null)
      {
        // A release for a different project while one is registered is rejected, and the state is
        // left unchanged.
        throw new InvalidOperationException(Properties.Resources.InvalidOperationException_InternalizeStyleNameProjectMismatch);
      }
    }

    private void MakeStyleNamesInternal(Project project, bool internalize, bool allowUndo)
    {
      if (project == null)
      {
        throw new ArgumentNullException("project");
      }

      // Only the first scope renames styles. Nested scopes for the same project just raise the
      // count, and a different project is refused until the current one is fully released.
      if (mInternalizedStyleNameProject == null)
      {
        // Project wasn't using internal flag names before, so flip to them.
        mInternalizedStyleNameProject = project;
        mInternalizedNameCount++;
        if (internalize)
        {
          internalizeStyleNames(allowUndo);
        }
      }
      else if (mInternalizedStyleNameProject != project)
      {
        // Project was already using internal names for a different project - that project must clean up before
        // this project can use it.
        throw new InvalidOperationException(Properties.Resources.InvalidOperationException_InternalizeStyleNameProjectMismatch);
      }
      else
      {
        // Project was already using internal flag names - just increment the count.
        mInternalizedNameCount++;
      }
    }

    private void internalizeStyleNames(bool allowUndo)
    {
      // Check all of the editors paragraph styles and use linked style names for paragraph styles (and normal style names for others).
      try
      {
        Document.BeginUpdate();
        // Keyed by the project's readable style names. Add throws if the project has two styles
        // with the same name.
        var lFlagNames = new Dictionary<string, DocumentStyle>();
        foreach (DocumentStyle lStyle in mInternalizedStyleNameProject.DocumentStyles)
        {
          lFlagNames.Add(lStyle.Name, lStyle);
        }
        foreach (DevExpress.XtraRichEdit.API.Native.ParagraphStyle lStyle in Document.ParagraphStyles)
        {
          DocumentStyle lFlagStyle;
          if (lFlagNames.TryGetValue(lStyle.Name, out lFlagStyle))
          {
            var lParagraphStyle = lFlagStyle as ParagraphStyle;
            if (lParagraphStyle != null)
            {
              // Make the flag style name appear as a sentence.
              lStyle.Name = StyleUtility.GetInternalStyleName(lParagraphStyle);
            }
          }
        }
        foreach (DevExpress.XtraRichEdit.API.Native.CharacterStyle lStyle in Document.CharacterStyles)
        {
          DocumentStyle lFlagStyle;
          if (lFlagNames.TryGetValue(lStyle.Name, out lFlagStyle))
          {
            var lParagraphStyle = lFlagStyle as ParagraphStyle;
            // A character style matching a paragraph flag style gets the linked internal name only
            // when it is itself linked. Otherwise it is renamed only if the project style is a
            // character style.
            if (lParagraphStyle != null && lStyle.LinkedStyle != null)
            {
              lStyle.Name = StyleUtility.GetInternalLinkedStyleName(lParagraphStyle);

            }
            else
            {
              var lCharacterStyle = lFlagStyle as CharacterStyle;
              if (lCharacterStyle != null)
              {
                lStyle.Name = StyleUtility.GetInternalStyleName(lCharacterStyle);
              }
            }
          }
        }
      }
      finally
      {
        Document.EndUpdate();
      }
      if (!allowUndo)
      {
        // Without undo, the rename is removed from history, so the user cannot undo it.
        ClearUndo();
      }
    }

    private void externalizeStyleNames(bool allowUndo)
    {
      // Check all of the editors paragraph styles and use readable names.
      try
      {
        Document.BeginUpdate();
        var lReadableNames = new Dictionary<string, string>();
        foreach (DocumentStyle lStyle in mInternalizedStyleNameProject.DocumentStyles)
        {
          var lParagraphStyle = lStyle as ParagraphStyle;
          if (lParagraphStyle != null)
          {
            // A paragraph style contributes two keys, its linked internal name and its plain
            // internal name, both mapping to its readable name. Both forms produced by
            // internalizeStyleNames are therefore reversed.
            lReadableNames.Add(StyleUtility.GetInternalLinkedStyleName(lParagraphStyle), lParagraphStyle.Name);
          }
          lReadableNames.Add(StyleUtility.GetInternalStyleName(lStyle), lStyle.Name);
        }
        foreach (DevExpress.XtraRichEdit.API.Native.ParagraphStyle lStyle in Document.ParagraphStyles)
        {
          string lReadableName;
          if (lReadableNames.TryGetValue(lStyle.Name, out lReadableName))
          {
            // Document styles whose names are not project internal names are left as they are.
            lStyle.Name = lReadableName;
          }
        }
        foreach (DevExpress.XtraRichEdit.API.Native.CharacterStyle lStyle in Document.CharacterStyles)
        {
          string lReadableName;
          if (lReadableNames.TryGetValue(lStyle.Name, out lReadableName))
          {
            lStyle.Name = lReadableName;
          }
        }
      }
      finally
      {
        Document.EndUpdate();
      }
      if (!allowUndo)
      {
        ClearUndo();
      }
    }

    #endregion

    #region Drop Notification Support

    /// <summary>Fired when a drop event takes place.</summary>
    public event EventHandler<DragEventArgs> DropInner;

    /// <summary>Trigger the drop event.</summary>
    /// <param name="e">Drag event parameters.</param>
    protected virtual void OnDropInner(DragEventArgs e)
    {
      // Raised from CustomInnerRichEditControl.OnDragDrop before the default drop runs, which
      // gives handlers the chance to call SuppressNextDrop.
      EventHandler<DragEventArgs> lHandler = DropInner;
      if (lHandler != null)
      {
        lHandler(this, e);
      }
    }

    #endregion

    #region Create Handler Methods

    /// <summary>Handle creation of the measurement and drawing strategy.</summary>
    /// <param name="documentModel">Model to be modified.</param>
    /// <returns>A CustomMeasurementAndDrawingStrategy.</returns>
    DevExpress.XtraRichEdit.Drawing.MeasurementAndDrawingStrategy IInnerRichEditDocumentServerOwner.CreateMeasurementAndDrawingStrategy(DocumentModel documentModel)
    {
      // This strategy creates the painter that captures image rectangles, which is how image
      // transforms are reported.
      return new CustomMeasurementAndDrawingStrategy(documentModel);
    }

    /// <summary>Handle creation of the mouse handler.</summary>
    /// <returns>A CustomMouseHandler.</returns>
    DevExpress.XtraRichEdit.Mouse.RichEditMouseHandler IInnerRichEditControlOwner.CreateMouseHandler()
    {
      // The mouse handler creates CustomMouseState, which applies OverrideCursor.
      return new CustomMouseHandler(this);
    }

    #endregion

    #region External Work Methods

    /// <summary>Duplicate the base version.</summary>
    /// <param name="cursor">Cursor to use.</param>
    private void setCursor(Cursor cursor)
    {
      // The cursor goes on the drawing surface when there is one, otherwise on the control itself.
      System.Windows.Controls.Panel lSurface = Surface;
      if (lSurface != null)
      {
        lSurface.Cursor = cursor;
      }
      else
      {
        Cursor = cursor;
      }
    }

    /// <summary>Handle the override cursor changing and update the cursor if necessary.</summary>
    /// <param name="d">Dependency object associated with the property.</param>
    /// <param name="e">Specific parameters for this property change event.</param>
    private static void OnOverrideCursorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var lRichEditor = (RichEditorPlus)d;
      // Nothing happens before the inner control has a mouse handler or a custom state. The new
      // override takes effect at the next cursor update instead.
      var lHandler = ((CustomInnerRichEditControl)lRichEditor.InnerControl).MouseHandler as CustomMouseHandler;
      if (lHandler != null)
      {
        var lState = lHandler.State as CustomMouseState;
        if (lState != null)
        {
          lState.UpdateCursor();
        }
      }
    }

    #endregion

    #region CursorPosition property extensions

    /// <summary>Reflection support for the CaretPosition property.</summary>
    private static PropertyInfo mCaretPositionProperty = null;

    #endregion
  }
}
