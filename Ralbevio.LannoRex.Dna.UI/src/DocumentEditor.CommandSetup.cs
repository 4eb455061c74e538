/*
 * Connects the pane's routed commands to DevExpress RichEdit commands. InitializeCommands pairs
 * each routed command with its own can-execute and execute handlers, then adds one shared callback
 * that every command must also pass, for both querying and running. The handlers turn a
 * RichEditCommandId into a fresh RichEdit command through the editor's command factory service,
 * and they check CanExecute again just before running it. Helpers also read a command's checked
 * state for toggle buttons. The clipboard handlers show the pattern: cut and paste add a read-only
 * check, and cut and copy call invalidateSelection after they run.
 */
#pragma warning disable 1591

namespace Ralbevio.LannoRex.Dna.UI
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;
	using ActiproSoftware.Windows.Controls.Docking;
	using DevExpress.XtraRichEdit;
	using DevExpress.XtraRichEdit.Commands;
	using DevExpress.XtraRichEdit.Services;
	using Ralbevio.LannoRex.Dna.UI.Commands;
	using Fonts = System.Windows.Media.Fonts;

	#region DocumentEditor

	/// <summary>
	/// Provides an actual rich text document editor frame.
	/// </summary>
	internal sealed partial class DocumentEditor : IWeakEventListener
	{
		#region Overrides and Event Handlers

		/// <summary>
		/// Provides an opportunity for subclasses to initialize the <see cref="CommandTable"/>.
		/// </summary>
		/// <param name="commandTable">The <see cref="CommandTable"/> to initialize.</param>
		[SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0" )]
		protected override void InitializeCommands( CommandTable commandTable )
		{
			// Each registration ties a routed command to a predicate and an action of this class
			// with the same name stem. EditingCommands and ApplicationCommands are the WPF
			// built-ins. DocumentCommands holds the rest, so the source of a command's identity
			// decides which sender can reach it.
			commandTable.AddCommand( EditingCommands.ToggleBold, canToggleBold, executeToggleBold );
			commandTable.AddCommand( EditingCommands.ToggleItalic, canToggleItalic, executeToggleItalic );
			commandTable.AddCommand( DocumentCommands.SetSpecificUnderline, canSetSpecificUnderline, executeSetSpecificUnderline );
			commandTable.AddCommand( DocumentCommands.ToggleDefaultUnderline, canToggleDefaultUnderline, executeToggleDefaultUnderline );
			commandTable.AddCommand( DocumentCommands.ShowUnderlinesDialog, canShowUnderlinesDialog, executeShowUnderlinesDialog );
			commandTable.AddCommand( DocumentCommands.SetSpecificStrikethrough, canSetSpecificStrikethrough, executeSetSpecificStrikethrough );
			commandTable.AddCommand( DocumentCommands.ToggleDefaultStrikethrough, canToggleDefaultStrikethrough, executeToggleDefaultStrikethrough );
			commandTable.AddCommand( DocumentCommands.SetFontFamily, canSetFontFamily, executeSetFontFamily );
			commandTable.AddCommand( DocumentCommands.SetFontSize, canSetFontSize, executeSetFontSize );
			commandTable.AddCommand( EditingCommands.IncreaseFontSize, canIncreaseFontSize, executeIncreaseFontSize );
			commandTable.AddCommand( EditingCommands.DecreaseFontSize, canDecreaseFontSize, executeDecreaseFontSize );
			commandTable.AddCommand( EditingCommands.ToggleSubscript, canToggleSubscript, executeToggleSubscript );
			commandTable.AddCommand( EditingCommands.ToggleSuperscript, canToggleSuperscript, executeToggleSuperscript );
			commandTable.AddCommand( DocumentCommands.Lowercase, canLowerCase, executeLowerCase );
			commandTable.AddCommand( DocumentCommands.Uppercase, canUpperCase, executeUpperCase );
			commandTable.AddCommand( DocumentCommands.ToggleCase, canToggleCase, executeToggleCase );
			commandTable.AddCommand( DocumentCommands.SetSpecificTextColor, canSetSpecificTextColor, executeSetSpecificTextColor );
			commandTable.AddCommand( DocumentCommands.SetCurrentTextColor, canSetCurrentTextColor, executeSetCurrentTextColor );
			commandTable.AddCommand( DocumentCommands.SetAutomaticTextColor, canSetAutomaticTextColor, executeSetAutomaticTextColor );
			commandTable.AddCommand( DocumentCommands.ChooseTextColor, canChooseTextColor, executeChooseTextColor );
			commandTable.AddCommand( DocumentCommands.SetSpecificHighlightColor, canSetSpecificHighlightColor, executeSetSpecificHighlightColor );
			commandTable.AddCommand( DocumentCommands.SetBlankHighlightColor, canSetBlankHighlightColor, executeSetBlankHighlightColor );
			commandTable.AddCommand( DocumentCommands.SetCurrentHighlightColor, canSetCurrentHighlightColor, executeSetCurrentHighlightColor );
			commandTable.AddCommand( DocumentCommands.StopHighlighting, canStopHighlighting, executeStopHighlighting );
			commandTable.AddCommand( DocumentCommands.ShowFontDialog, canShowFontDialog, executeShowFontDialog );
			commandTable.AddCommand( EditingCommands.ToggleBullets, canToggleBullets, executeToggleBullets );
			commandTable.AddCommand( DocumentCommands.SetSpecificBulletStyle, canSetSpecificBulletStyle, executeSetSpecificBulletStyle );
			commandTable.AddCommand( DocumentCommands.EditBulletFormats, canEditBulletFormats, executeEditBulletFormats );
			commandTable.AddCommand( EditingCommands.ToggleNumbering, canToggleNumbering, executeToggleNumbering );
			commandTable.AddCommand( DocumentCommands.SetSpecificNumberingStyle, canSetSpecificNumberingStyle, executeSetSpecificNumberingStyle );
			commandTable.AddCommand( DocumentCommands.EditNumberingFormats, canEditNumberingFormats, executeEditNumberingFormats );
			commandTable.AddCommand( DocumentCommands.ToggleMultilevelList, canToggleMultilevelList, executeToggleMultilevelList );
			commandTable.AddCommand( DocumentCommands.SetSpecificMultilevelListStyle, canSetSpecificMultilevelListStyle, executeSetSpecificMultilevelListStyle );
			commandTable.AddCommand( DocumentCommands.EditMultilevelListFormats, canEditMultilevelListFormats, executeEditMultilevelListFormats );
			commandTable.AddCommand( DocumentCommands.SetListLevel, canSetListLevel, executeSetListLevel );
			commandTable.AddCommand( DocumentCommands.SetListNumbering, canSetListNumbering, executeSetListNumbering );
			commandTable.AddCommand( DocumentCommands.EditListSetup, canEditListSetup, executeEditListSetup );
			commandTable.AddCommand( DocumentCommands.ToggleFormattingMarks, canToggleFormattingMarks, executeToggleFormattingMarks );
			commandTable.AddCommand( EditingCommands.AlignLeft, canAlignLeft, executeAlignLeft );
			commandTable.AddCommand( EditingCommands.AlignCenter, canAlignCenter, executeAlignCenter );
			commandTable.AddCommand( EditingCommands.AlignRight, canAlignRight, executeAlignRight );
			commandTable.AddCommand( EditingCommands.AlignJustify, canAlignJustify, executeAlignJustify );
			commandTable.AddCommand( EditingCommands.DecreaseIndentation, canDecreaseIndentation, executeDecreaseIndentation );
			commandTable.AddCommand( EditingCommands.IncreaseIndentation, canIncreaseIndentation, executeIncreaseIndentation );
			commandTable.AddCommand( DocumentCommands.SetPercentageLineSpacing, canSetPercentageLineSpacing, executeSetPercentageLineSpacing );
			commandTable.AddCommand( DocumentCommands.ToggleSpaceBeforeParagraph, canToggleSpaceBeforeParagraph, executeToggleSpaceBeforeParagraph );
			commandTable.AddCommand( DocumentCommands.ToggleSpaceAfterParagraph, canToggleSpaceAfterParagraph, executeToggleSpaceAfterParagraph );
			commandTable.AddCommand( DocumentCommands.ToggleInsideHorizontalBorder, canToggleInsideHorizontalBorder, executeToggleInsideHorizontalBorder );
			commandTable.AddCommand( DocumentCommands.ToggleInsideVerticalBorder, canToggleInsideVerticalBorder, executeToggleInsideVerticalBorder );
			commandTable.AddCommand( DocumentCommands.ToggleInsideBorders, canToggleInsideBorders, executeToggleInsideBorders );
			commandTable.AddCommand( DocumentCommands.ToggleAllBorders, canToggleAllBorders, executeToggleAllBorders );
			commandTable.AddCommand( DocumentCommands.ToggleLeftBorder, canToggleLeftBorder, executeToggleLeftBorder );
			commandTable.AddCommand( DocumentCommands.ToggleRightBorder, canToggleRightBorder, executeToggleRightBorder );
			commandTable.AddCommand( DocumentCommands.ToggleTopBorder, canToggleTopBorder, executeToggleTopBorder );
			commandTable.AddCommand( DocumentCommands.ToggleBottomBorder, canToggleBottomBorder, executeToggleBottomBorder );
			commandTable.AddCommand( DocumentCommands.ToggleOutsideBorders, canToggleOutsideBorders, executeToggleOutsideBorders );
			commandTable.AddCommand( DocumentCommands.ExecuteCurrentBorderCommand, canExecuteCurrentBorderCommand, executeExecuteCurrentBorderCommand );
			commandTable.AddCommand( DocumentCommands.SetNoBorder, canSetNoBorder, executeSetNoBorder );
			commandTable.AddCommand( DocumentCommands.ShowBordersDialog, canShowBordersDialog, executeShowBordersDialog );
			commandTable.AddCommand( DocumentCommands.ShowParagraphDialog, canShowParagraphDialog, executeShowParagraphDialog );
			commandTable.AddCommand( DocumentCommands.ShowLineSpacingDialog, canShowLineSpacingDialog, executeShowLineSpacingDialog );
			commandTable.AddCommand( DocumentCommands.InsertTable, canInsertTable, executeInsertTable );
			commandTable.AddCommand( DocumentCommands.SelectTableCell, canSelectTableCell, executeSelectTableCell );
			commandTable.AddCommand( DocumentCommands.SelectTableColumn, canSelectTableColumn, executeSelectTableColumn );
			commandTable.AddCommand( DocumentCommands.SelectTableRow, canSelectTableRow, executeSelectTableRow );
			commandTable.AddCommand( DocumentCommands.SelectTable, canSelectTable, executeSelectTable );
			commandTable.AddCommand( DocumentCommands.ToggleTableGridLines, canToggleTableGridLines, executeToggleTableGridLines );
			commandTable.AddCommand( DocumentCommands.ToggleTableGridLinesFromBorder, canToggleTableGridLinesFromBorder, executeToggleTableGridLinesFromBorder );
			commandTable.AddCommand( DocumentCommands.SetSpecificBackgroundColor, canSetSpecificBackgroundColor, executeSetSpecificBackgroundColor );
			commandTable.AddCommand( DocumentCommands.SetCurrentBackgroundColor, canSetCurrentBackgroundColor, executeSetCurrentBackgroundColor );
			commandTable.AddCommand( DocumentCommands.SetBlankBackgroundColor, canSetBlankBackgroundColor, executeSetBlankBackgroundColor );
			commandTable.AddCommand( DocumentCommands.ChooseBackgroundColor, canChooseBackgroundColor, executeChooseBackgroundColor );
			commandTable.AddCommand( DocumentCommands.DeleteTableCells, canDeleteTableCells, executeDeleteTableCells );
			commandTable.AddCommand( DocumentCommands.DeleteTableColumns, canDeleteTableColumns, executeDeleteTableColumns );
			commandTable.AddCommand( DocumentCommands.DeleteTableRows, canDeleteTableRows, executeDeleteTableRows );
			commandTable.AddCommand( DocumentCommands.DeleteTable, canDeleteTable, executeDeleteTable );
			commandTable.AddCommand( DocumentCommands.InsertTableRowsAbove, canInsertTableRowsAbove, executeInsertTableRowsAbove );
			commandTable.AddCommand( DocumentCommands.InsertTableRowsBelow, canInsertTableRowsBelow, executeInsertTableRowsBelow );
			commandTable.AddCommand( DocumentCommands.InsertTableColumnsLeft, canInsertTableColumnsLeft, executeInsertTableColumnsLeft );
			commandTable.AddCommand( DocumentCommands.InsertTableColumnsRight, canInsertTableColumnsRight, executeInsertTableColumnsRight );
			commandTable.AddCommand( DocumentCommands.SplitTable, canSplitTable, executeSplitTable );
			commandTable.AddCommand( DocumentCommands.SplitTableCells, canSplitTableCells, executeSplitTableCells );
			commandTable.AddCommand( DocumentCommands.MergeTableCells, canMergeTableCells, executeMergeTableCells );
			commandTable.AddCommand( DocumentCommands.DistributeTableColumns, canDistributeTableColumns, executeDistributeTableColumns );
			commandTable.AddCommand( DocumentCommands.SetTableCellAlignment, canSetTableCellAlignment, executeSetTableCellAlignment );
			commandTable.AddCommand( DocumentCommands.ShowTableProperties, canShowTableProperties, executeShowTableProperties );
			commandTable.AddCommand( DocumentCommands.ShowTableCellMargins, canShowTableCellMargins, executeShowTableCellMargins );
			commandTable.AddCommand( DocumentCommands.InsertDateTime, canInsertDateTime, executeInsertDateTime );
			commandTable.AddCommand( DocumentCommands.InsertReplacement, canInsertReplacement, executeInsertReplacement );
			commandTable.AddCommand( DocumentCommands.InsertBlankPage, canInsertBlankPage, executeInsertBlankPage );
			commandTable.AddCommand( DocumentCommands.InsertPageBreak, canInsertPageBreak, executeInsertPageBreak );
			commandTable.AddCommand( DocumentCommands.InsertSymbol, canInsertSymbol, executeInsertSymbol );
			commandTable.AddCommand( DocumentCommands.ShowInsertSymbolDialog, canShowInsertSymbolDialog, executeShowInsertSymbolDialog );
			commandTable.AddCommand( DocumentCommands.InsertPicture, canInsertPicture, executeInsertPicture );
			commandTable.AddCommand( DocumentCommands.InsertHyperlink, canInsertHyperlink, executeInsertHyperlink );
			commandTable.AddCommand( DocumentCommands.InsertFlowchart, canInsertFlowchart, executeInsertFlowchart );
			commandTable.AddCommand( DocumentCommands.InsertMockup, canInsertMockup, executeInsertMockup );
			commandTable.AddCommand( DocumentCommands.ManageStyles, canManageStyles, executeManageStyles );
			commandTable.AddCommand( DocumentCommands.SetSpecificStyle, canSetSpecificStyle, executeSetSpecificStyle );
			commandTable.AddCommand( DocumentCommands.ClearFormatting, canClearFormatting, executeClearFormatting );
			commandTable.AddCommand( DocumentCommands.SaveSelectionAsStyle, canSaveSelectionAsStyle, executeSaveSelectionAsStyle );
			// Cut, Copy, Paste and SelectAll use WPF's ApplicationCommands rather than
			// DocumentCommands, so anything that raises those standard routed commands is served
			// by the handlers below.
			commandTable.AddCommand( ApplicationCommands.Cut, canCut, executeCut );
			commandTable.AddCommand( ApplicationCommands.Copy, canCopy, executeCopy );
			commandTable.AddCommand( ApplicationCommands.Paste, canPaste, executePaste );
			commandTable.AddCommand( DocumentCommands.Undo, canUndo, executeUndo );
			commandTable.AddCommand( DocumentCommands.Redo, canRedo, executeRedo );
			commandTable.AddCommand( ApplicationCommands.SelectAll, canSelectAll, executeSelectAll );
			commandTable.AddCommand( DocumentCommands.FormatPainter, canFormatPainter, executeFormatPainter );
			commandTable.AddCommand( ApplicationCommands.Find, canFind, executeFind );
			commandTable.AddCommand( ApplicationCommands.Replace, canReplace, executeReplace );
			commandTable.AddCommand( DocumentCommands.SpellCheck, canSpellCheck, executeSpellCheck );
			commandTable.AddCommand( DocumentCommands.ShowPictureProperties, canShowPictureProperties, executeShowPictureProperties );
			commandTable.AddCommand( DocumentCommands.EditDiagram, canEditDiagram, executeEditDiagram );
			// The one predicate checks in order: not disposed, not updating, no dialog open, an
			// active view, enabled, visible, and an open project. Because && short-circuits, the
			// later properties are never read once IsDisposed is true. mIsDialogShowing is
			// compared with zero rather than tested as a flag, so any nonzero value blocks every
			// command.
			CommandCallback globalExecuteHandler = ( command, parameter ) => ( !IsDisposed && !IsUpdating && ( mIsDialogShowing == 0 ) && ( editor.ActiveView != null ) && ( IsEnabled ) && ( Visibility == Visibility.Visible ) && ( Context.Project != null ) );
			// The global check is added after all the per-command handlers, but it applies to
			// every entry in the table.
			commandTable.AddGlobalCanExecuteCallback( globalExecuteHandler );
			// The same predicate gates execution as well as can-execute. A command raised
			// directly, for example by a gesture, while the pane is busy or hidden is therefore
			// refused, not merely shown as disabled.
			commandTable.AddGlobalExecuteCallback( globalExecuteHandler );
		}
		#endregion // Overrides and Event Handlers

		#region Command Helpers
		/// <summary>
		/// Builds a fresh command for the id through getCommand. If the factory service is missing
		/// this returns false instead of throwing.
		/// </summary>
		private bool canRunCommand( RichEditCommandId id )
		{
			var command = getCommand( id );
			return canRunCommand( command );
		}

		/// <summary>
		/// Accepts null and treats it as "cannot run". The answer reflects the editor's selection
		/// and state at the moment of the call, because each command is newly created.
		/// </summary>
		private bool canRunCommand( RichEditCommand command )
		{
			return ( command != null ) && ( command.CanExecute() );
		}

		/// <summary>
		/// Creates a new command on every call, so no command object outlives one invocation. If
		/// the id cannot be resolved, nothing happens.
		/// </summary>
		private void runCommand( RichEditCommandId id )
		{
			var command = getCommand( id );
			runCommand( command );
		}

		private void runCommand( RichEditCommand command )
		{
			// CanExecute is checked again here because the routed can-execute query and the
			// execute call happen at different times. The selection may have changed in between,
			// and a command that can no longer run is skipped silently rather than executed.
			if( ( command != null ) && ( command.CanExecute() ) )
			{
				command.Execute();
			}
		}

		/// <summary>
		/// Reports whether the RichEdit command for this id would show as checked, for example
		/// whether bold is active on the current selection. It uses the same fresh-command lookup
		/// as the run helpers.
		/// </summary>
		private bool getIsCommandChecked( RichEditCommandId id )
		{
			var command = getCommand( id );
			return getIsCommandChecked( command );
		}

		private bool getIsCommandChecked( RichEditCommand editCommand )
		{
			if( editCommand != null )
			{
				// Starts from the command's default UI state, then lets the command fill in
				// Checked for the current selection.
				var state = editCommand.CreateDefaultCommandUIState();
				try
				{
					// If UpdateUIState throws ArgumentException, the exception is swallowed and
					// state keeps its default values. The method then returns that default Checked
					// value instead of propagating the error to the caller.
					editCommand.UpdateUIState( state );
				}
				catch( ArgumentException )
				{
				}
				return state.Checked;
			}
			// A null command, meaning no factory service or no command for the id, reads as
			// unchecked.
			return false;
		}

		/// <summary>
		/// Fetches IRichEditCommandFactoryService from the editor's service container on each call.
		/// It returns null when the service is absent or the factory yields no command, and every
		/// caller above treats null as "not available".
		/// </summary>
		private RichEditCommand getCommand( RichEditCommandId commandId )
		{
			var service = editor.GetService<IRichEditCommandFactoryService>();
			if( service != null )
			{
				var command = service.CreateCommand( commandId );
				if( command != null )
				{
					return command;
				}
			}
			return null;
		}
		#endregion // Command Helpers


		/// <summary>
		/// Cut removes text, so it requires IsReadOnly to be false in addition to RichEdit's own
		/// CutSelection check and the global callback.
		/// </summary>
		private bool canCut( ICommand command, Object parameter )
		{
			return ( IsReadOnly == false ) &&
				   ( canRunCommand( RichEditCommandId.CutSelection ) );
		}

		/// <summary>
		/// Returns true whenever the pane is editable, even if CutSelection turned out not to be
		/// executable inside runCommand. The result says the request was accepted, not that text
		/// was removed.
		/// </summary>
		private bool executeCut( ICommand command, Object parameter )
		{
			if( IsReadOnly == false )
			{
				runCommand( RichEditCommandId.CutSelection );
				// invalidateSelection is called only after the cut command so that it runs against
				// the document as changed by the cut.
				invalidateSelection();
				return true;
			}
			// In read-only mode nothing runs and false is returned. This matches canCut, which
			// already reports the command unavailable in that mode.
			return false;
		}

		/// <summary>
		/// Copy has no read-only check because it leaves the document unchanged. Only RichEdit's
		/// CopySelection check and the global callback decide it.
		/// </summary>
		private bool canCopy( ICommand command, Object parameter )
		{
			return canRunCommand( RichEditCommandId.CopySelection );
		}

		/// <summary>
		/// Always returns true. runCommand still skips the copy if CopySelection cannot execute at
		/// this moment, and invalidateSelection runs either way.
		/// </summary>
		private bool executeCopy( ICommand command, Object parameter )
		{
			runCommand( RichEditCommandId.CopySelection );
			invalidateSelection();
			return true;
		}

		/// <summary>
		/// Paste changes the document, so, like cut, it requires the pane to be editable as well as
		/// RichEdit's PasteSelection check.
		/// </summary>
		private bool canPaste( ICommand command, Object parameter )
		{
			return ( IsReadOnly == false ) &&
				   ( canRunCommand( RichEditCommandId.PasteSelection ) );
		}
	}

	#endregion // DocumentEditor

}

#pragma warning restore 1591
