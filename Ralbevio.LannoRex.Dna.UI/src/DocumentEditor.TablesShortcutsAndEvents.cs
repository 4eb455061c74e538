/*
 * Holds the pane's table, text and keyboard-shortcut command handlers and its events. Most table
 * commands come in pairs: a can-handler that is false in read-only mode and otherwise asks
 * canRunCommand about one RichEditCommandId, and an execute-handler that also refuses while
 * IsUpdating and then passes the same id to runCommand. Cell alignment is chosen by a
 * TableCellContentAlignment carried in the parameter's Tag, and the properties and margins
 * commands take a TableStyleInfo snapshot of the selection, show a dialog and apply the snapshot
 * only if the dialog is accepted. Shortcuts are bound in one list of KeyboardCommand entries, and
 * each event is raised through its own On method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Ralbevio.LannoRex.Dna.UI.Commands;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Commands;
using Table = DevExpress.XtraRichEdit.API.Native.Table;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Summary description for DocumentEditor.xaml
	/// </summary>
	internal sealed partial class DocumentEditor : ContentPane, IDisposable, IWeakEventListener
	{
		#region command handlers

		#region tables

		/// <summary>
		/// Every can-handler here is false in read-only mode; a true result still does not promise
		/// execution, because the matching execute-handler also refuses while IsUpdating is set.
		/// </summary>
		private bool canDeleteTable(ICommand command, object parameter)
		{
			return !IsReadOnly && canRunCommand(RichEditCommandId.DeleteTable);
		}

		/// <summary>
		/// True means the id was handed to runCommand; false means nothing ran because the pane is
		/// updating or read-only.
		/// </summary>
		private bool executeDeleteTable(ICommand command, object parameter)
		{
			if (IsUpdating || IsReadOnly)
				return false;
			runCommand(RichEditCommandId.DeleteTable);
			return true;
		}

		private bool canInsertTableRowsAbove(ICommand command, object parameter)
		{
			return !IsReadOnly && canRunCommand(RichEditCommandId.InsertTableRowAbove);
		}

		private bool executeInsertTableRowsAbove(ICommand command, object parameter)
		{
			if (IsUpdating || IsReadOnly)
				return false;
			runCommand(RichEditCommandId.InsertTableRowAbove);
			return true;
		}

		private bool canInsertTableRowsBelow(ICommand command, object parameter)
		{
			return !IsReadOnly && canRunCommand(RichEditCommandId.InsertTableRowBelow);
		}

		private bool executeInsertTableRowsBelow(ICommand command, object parameter)
		{
			if (IsUpdating || IsReadOnly)
				return false;
			runCommand(RichEditCommandId.InsertTableRowBelow);
			return true;
		}

		private bool canInsertTableColumnsLeft(ICommand command, object parameter)
		{
			return !IsReadOnly && canRunCommand(RichEditCommandId.InsertTableColumnToTheLeft);
		}

		private bool executeInsertTableColumnsLeft(ICommand command, object parameter)
		{
			if (IsUpdating || IsReadOnly)
				return false;
			runCommand(RichEditCommandId.InsertTableColumnToTheLeft);
			return true;
		}

		private bool canInsertTableColumnsRight(ICommand command, object parameter)
		{
			return !IsReadOnly && canRunCommand(RichEditCommandId.InsertTableColumnToTheRight);
		}

		private bool executeInsertTableColumnsRight(ICommand command, object parameter)
		{
			if (IsUpdating || IsReadOnly)
				return false;
			runCommand(RichEditCommandId.InsertTableColumnToTheRight);
			return true;
		}

		private bool canSplitTable(ICommand command, object parameter)
		{
			return !IsReadOnly && canRunCommand(RichEditCommandId.SplitTable);
		}

		private bool executeSplitTable(ICommand command, object parameter)
		{
			if (IsUpdating || IsReadOnly)
				return false;
			runCommand(RichEditCommandId.SplitTable);
			return true;
		}

		/// <summary>
		/// Uses the id that shows the editor's split-cells form rather than splitting at once, so
		/// the user picks the row and column counts.
		/// </summary>
		private bool canSplitTableCells(ICommand command, object parameter)
		{
			return !IsReadOnly && canRunCommand(RichEditCommandId.ShowSplitTableCellsForm);
		}

		private bool executeSplitTableCells(ICommand command, object parameter)
		{
			if (IsUpdating || IsReadOnly)
				return false;
			runCommand(RichEditCommandId.ShowSplitTableCellsForm);
			return true;
		}

		private bool canMergeTableCells(ICommand command, object parameter)
		{
			return !IsReadOnly && canRunCommand(RichEditCommandId.MergeTableCells);
		}

		private bool executeMergeTableCells(ICommand command, object parameter)
		{
			if (IsUpdating || IsReadOnly)
				return false;
			runCommand(RichEditCommandId.MergeTableCells);
			return true;
		}

		/// <summary>
		/// Always false, so distributing columns stays disabled and its execute-handler never acts.
		/// </summary>
		private bool canDistributeTableColumns(ICommand command, object parameter)
		{
			return false;
		}

		private bool executeDistributeTableColumns(ICommand command, object parameter)
		{
			return false;
		}

		/// <summary>
		/// Vertical Center and Bottom are matched explicitly and any other vertical value falls to
		/// the Top group; likewise horizontal Center and Right are matched and every other value
		/// maps to Left. For example, Bottom with Right gives ToggleTableCellsBottomRightAlignment,
		/// and Top with Justify gives ToggleTableCellsTopLeftAlignment.
		/// </summary>
		RichEditCommandId mapTableCellAlignmentToCommand(TableCellContentAlignment alignment)
		{
			if (alignment.VerticalAlignment == TableCellVerticalAlignment.Center)
			{
				if (alignment.HorizontalAlignment == ParagraphAlignment.Center)
					return RichEditCommandId.ToggleTableCellsMiddleCenterAlignment;
				else if (alignment.HorizontalAlignment == ParagraphAlignment.Right)
					return RichEditCommandId.ToggleTableCellsMiddleRightAlignment;
				else
					return RichEditCommandId.ToggleTableCellsMiddleLeftAlignment;
			}
			else if (alignment.VerticalAlignment == TableCellVerticalAlignment.Bottom)
			{
				if (alignment.HorizontalAlignment == ParagraphAlignment.Center)
					return RichEditCommandId.ToggleTableCellsBottomCenterAlignment;
				else if (alignment.HorizontalAlignment == ParagraphAlignment.Right)
					return RichEditCommandId.ToggleTableCellsBottomRightAlignment;
				else
					return RichEditCommandId.ToggleTableCellsBottomLeftAlignment;
			}
			else
			{
				if (alignment.HorizontalAlignment == ParagraphAlignment.Center)
					return RichEditCommandId.ToggleTableCellsTopCenterAlignment;
				else if (alignment.HorizontalAlignment == ParagraphAlignment.Right)
					return RichEditCommandId.ToggleTableCellsTopRightAlignment;
				else
					return RichEditCommandId.ToggleTableCellsTopLeftAlignment;
			}
		}

		/// <summary>
		/// Only a checkable parameter whose Tag holds a TableCellContentAlignment is accepted.
		/// IsChecked and Handled are set before the read-only test, so the button still shows the
		/// current alignment when the document cannot be edited.
		/// </summary>
		private bool canSetTableCellAlignment(ICommand command, object parameter)
		{
			ICheckableCommandParameter commandParameter = parameter as ICheckableCommandParameter;
			if ((commandParameter != null) && (commandParameter.Tag is TableCellContentAlignment))
			{
				TableCellContentAlignment alignment = (TableCellContentAlignment)commandParameter.Tag;
				RichEditCommandId commandId = mapTableCellAlignmentToCommand(alignment);
				commandParameter.IsChecked = getIsCommandChecked(commandId);
				commandParameter.Handled = true;
				return !IsReadOnly && canRunCommand(commandId);
			}
			else
				return false;
		}

		/// <summary>
		/// Decodes the Tag with the same mapping as canSetTableCellAlignment, so the id that runs
		/// is the one whose state and availability were reported.
		/// </summary>
		private bool executeSetTableCellAlignment(ICommand command, object parameter)
		{
			if (IsUpdating || IsReadOnly)
				return false;
			ICheckableCommandParameter commandParameter = parameter as ICheckableCommandParameter;
			if ((commandParameter != null) && (commandParameter.Tag is TableCellContentAlignment))
			{
				TableCellContentAlignment alignment = (TableCellContentAlignment)commandParameter.Tag;
				RichEditCommandId commandId = mapTableCellAlignmentToCommand(alignment);
				runCommand(commandId);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Enabled whenever a table is selected, without asking the editor about a command id.
		/// </summary>
		private bool canShowTableProperties(ICommand command, object parameter)
		{
			return !IsReadOnly && getSelectedTable() != null;
		}

		private bool executeShowTableProperties(ICommand command, object parameter)
		{
			if (IsUpdating || IsReadOnly)
				return false;
			Table selectedTable = getSelectedTable();
			if (selectedTable != null)
			{
				// compose table formatting properties
				TableStyleInfo tableStyle = TableStyleInfo.CreateFromSelection(editor);
				TablePropertiesDialog dialog = new TablePropertiesDialog();
				dialog.TableStyle = tableStyle;
				if (Context.ShowDialog(dialog) == true)
					tableStyle.ApplyToEditor();
				return true;
			}
			return false;
		}

		private bool canShowTableCellMargins(ICommand command, object parameter)
		{
			return !IsReadOnly && getSelectedTable() != null;
		}

		/// <summary>
		/// Same flow as executeShowTableProperties, but the snapshot is edited in
		/// TableOptionsDialog.
		/// </summary>
		private bool executeShowTableCellMargins(ICommand command, object parameter)
		{
			if (IsUpdating || IsReadOnly)
				return false;
			Table selectedTable = getSelectedTable();
			if (selectedTable != null)
			{
				// compose table formatting properties
				TableStyleInfo tableStyle = TableStyleInfo.CreateFromSelection(editor);
				TableOptionsDialog dialog = new TableOptionsDialog();
				dialog.TableStyle = tableStyle;
				if (Context.ShowDialog(dialog) == true)
					tableStyle.ApplyToEditor();
				return true;
			}
			return false;
		}

		#endregion

		#region text

		/// <summary>
		/// Creates a new list, replacing any earlier one. Entries with a fourth argument pass that
		/// StandardStyleId to setStandardStyle, so Ctrl+Shift+N applies Normal and Ctrl+Alt+1 to 3
		/// apply Heading1 to Heading3.
		/// </summary>
		void intializeCustomCommands()
		{
			mCustomCommands = new List<KeyboardCommand>();
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.Control, Key.F, find));
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.Control, Key.H, replace));
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.Control | ModifierKeys.Shift, Key.N, setStandardStyle, StandardStyleId.Normal));
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.Alt | ModifierKeys.Control, Key.D1, setStandardStyle, StandardStyleId.Heading1));
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.Alt | ModifierKeys.Control, Key.D2, setStandardStyle, StandardStyleId.Heading2));
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.Alt | ModifierKeys.Control, Key.D3, setStandardStyle, StandardStyleId.Heading3));
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.Control | ModifierKeys.Shift, Key.L, toggleBullets));
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.Alt | ModifierKeys.Control, Key.L, toggleNumbering));
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.Control | ModifierKeys.Shift, Key.F3, switchCase));
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.Control | ModifierKeys.Shift, Key.C, copySelectionFormat));
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.Control | ModifierKeys.Shift, Key.V, formatPaintSelection));
			mCustomCommands.Add(new KeyboardCommand(ModifierKeys.None, Key.Escape, cancelActiveModes));
		}

		/// <summary>
		/// styleId must be a boxed StandardStyleId, or the cast throws. The style is applied
		/// through DocumentCommands.SetSpecificStyle and CanExecuteCommand, so the shortcut follows
		/// the same enablement rules as the routed command.
		/// </summary>
		void setStandardStyle(object styleId)
		{
			DocumentStyle style = Context.Project.GetStandardStyle((StandardStyleId)styleId);
			ICommand command = DocumentCommands.SetSpecificStyle;
			StyleValueCommandParameter parameter = new StyleValueCommandParameter();
			parameter.Value = style;
			if (CanExecuteCommand(command, parameter))
				ExecuteCommand(command, parameter);
		}

		void switchCase()
		{
			if (IsReadOnly)
				return;
			DocumentRange wordRange = getSurroundingWordRange();
			// The selection is moved to the word around the caret, toggled, and put back inside
			// the using block, so the scope from CreateUpdate is disposed even if the case command
			// throws.
			using (editor.CreateUpdate())
			{
				DocumentRange originalRange = editor.Document.Selection;
				editor.Document.Selection = getSurroundingWordRange();
				ToggleTextCaseCommand command = new ToggleTextCaseCommand(editor);
				if (command.CanExecute())
					command.Execute();
				// Restoring the saved range returns the user's caret or selection after only the
				// surrounding word had its case changed.
				editor.Document.Selection = originalRange;
			}
		}

		/// <summary>
		/// Escape ends both modes together; each stop method is called whether or not its mode is
		/// active.
		/// </summary>
		void cancelActiveModes()
		{
			stopHighlighting();
			stopFormatPainter();
		}

		/// <summary>
		/// Routes the WPF EditingCommands toggle through CanExecuteCommand with a null parameter,
		/// so nothing happens when the command is disabled.
		/// </summary>
		void toggleBullets()
		{
			ICommand command = EditingCommands.ToggleBullets;
			if (CanExecuteCommand(command, null))
				ExecuteCommand(command, null);
		}

		void toggleNumbering()
		{
			ICommand command = EditingCommands.ToggleNumbering;
			if (CanExecuteCommand(command, null))
				ExecuteCommand(command, null);
		}

		#endregion

		#endregion

		#region ReceiveWeakEvent
		/// <summary>
		/// Any property change raised by mLastProject reapplies the page format with false, unless
		/// mPreservePageFormatAndStyles is set.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager))
			{
				if (sender == mLastProject)
				{
					if (!mPreservePageFormatAndStyles)
						applyPageFormat(false);
				}
				// True for every PropertyChanged event, including ones from other senders, which
				// are acknowledged but ignored; events from any other manager return false.
				return true;
			}
			return false;
		}
		#endregion

		#region event methods

		#region OnScrolledToLink
		public event EventHandler<DocumentScrollEventArgs> ScrolledToLink;
		void OnScrolledToLink(DocumentScrollEventArgs e)
		{
			// Copying the delegate to a local before the null test means a handler removed between
			// the test and the call cannot make the call fail; every On method below follows this
			// pattern.
			var handler = ScrolledToLink;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#region OnIsDirtyChanged
		/// <summary>
		/// The DependencyPropertyChangedEventArgs is passed on unchanged, so handlers see the old
		/// and new values as given by the caller.
		/// </summary>
		public event DependencyPropertyChangedEventHandler IsDirtyChanged;
		void OnIsDirtyChanged(DependencyPropertyChangedEventArgs e)
		{
			var handler = IsDirtyChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#region OnFormatPainterStarted
		internal event EventHandler FormatPainterStarted;
		void OnFormatPainterStarted(EventArgs e)
		{
			var handler = FormatPainterStarted;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#region OnFormatPainterStopped
		internal event EventHandler FormatPainterStopped;
		void OnFormatPainterStopped(EventArgs e)
		{
			var handler = FormatPainterStopped;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#region OnHighlightingStarted
		internal event EventHandler HighlightingStarted;
		void OnHighlightingStarted(EventArgs e)
		{
			var handler = HighlightingStarted;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#region OnHighlightingStopped
		internal event EventHandler HighlightingStopped;
		void OnHighlightingStopped(EventArgs e)
		{
			var handler = HighlightingStopped;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#region OnQueryIsSecondaryEditor
		/// <summary>
		/// Handlers run synchronously, so whatever they write into e can be read by the caller as
		/// soon as OnQueryIsSecondaryEditor returns.
		/// </summary>
		internal event EventHandler<QueryStateEventArgs> QueryIsSecondaryEditor;
		void OnQueryIsSecondaryEditor(QueryStateEventArgs e)
		{
			var handler = QueryIsSecondaryEditor;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#region OnDroppedItems
		/// <summary>
		/// The sender handlers receive is always this pane, with the dropped items carried in e.
		/// </summary>
		internal event EventHandler<DroppedItemsEventArgs> DroppedItems;
		void OnDroppedItems(DroppedItemsEventArgs e)
		{
			var handler = DroppedItems;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#region OnPageInfoChanged
		internal event EventHandler PageInfoChanged;
		void OnPageInfoChanged(EventArgs e)
		{
			var handler = PageInfoChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#region OnZoomChanged
		/// <summary>
		/// Carries EventArgs only, so handlers must read the new zoom from the pane itself.
		/// </summary>
		internal event EventHandler ZoomChanged;
		void OnZoomChanged(EventArgs e)
		{
			var handler = ZoomChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#endregion
	}
}
