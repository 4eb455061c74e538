/*
 * Implements the ribbon's formatting commands for the editing pane as pairs of methods: a can
 * method and an execute method. Each can method says whether the command is enabled. When it gets
 * a checkable or value parameter, it also writes the selection's current state into that parameter
 * and marks it Handled. Each execute method returns false, doing nothing, while the pane is
 * updating or read-only, and otherwise applies the change to the editor. Highlighting has two
 * paths: with text selected, a HighlightColorCommand is forced with a colour state and the
 * selection then collapses to its start; with an empty selection, a highlighting mode held in
 * mIsHighlighting is entered or left through startHighlighting and stopHighlighting. Paragraph
 * settings are read and written through a disposable paragraph-properties update over the
 * selection, and most changes end with invalidateSelection.
 */
#region Using Directives


using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;

using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Drawing;
using DevExpress.XtraRichEdit.Services;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.Utils.Commands;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.UI.Commands;

using Color = System.Drawing.Color;
using Ralbevio.LannoRex.Dna.UI.Properties;
using ICSharpCode.SharpZipLib.Zip;
#endregion

namespace Ralbevio.LannoRex.Dna.UI
{
	using ParagraphAlignment = DevExpress.XtraRichEdit.API.Native.ParagraphAlignment;

	/// <summary>
	/// An advanced content pane containing a rich-text editing surface which supports spell checking.
	/// </summary>
#pragma warning disable 1591
	sealed partial class DocumentEditor : ContentPane, IDisposable, IWeakEventListener
	{
		#region DocumentEditor

		#region UI Commands...
		
		/// <summary>
		/// Reports the selection's highlight to a colour-picker parameter. A non-empty colour that
		/// differs from the default character background becomes a SolidColorBrush; no single
		/// colour, an empty colour, or the default background all become null. The command is
		/// enabled only when the document is editable and the underlying command can run.
		/// </summary>
		private bool canSetSpecificHighlightColor(ICommand command, object parameter)
		{
			BrushValueCommandParameter commandParameter = parameter as BrushValueCommandParameter;

			// The command is created even when the parameter is null, because the return value
			// depends on whether it can run.
			HighlightColorCommand internalCommand = new HighlightColorCommand(editor);
			if (commandParameter != null)
			{
				Color? color = internalCommand.GetColor();
				if ((color != null) && (color.HasValue))
				{
					// Comparing against the default character background keeps that background
					// from being reported as a highlight colour.
					if ((!color.Value.IsEmpty) && (color != DocumentUtility.ToDrawingColor(CharacterStyleInfo.Default.BackgroundColor.Value)))
						commandParameter.UpdatedValue = new SolidColorBrush(DocumentUtility.ToMediaColor(color.Value));
					else
						commandParameter.UpdatedValue = null;
				}
				else
					commandParameter.UpdatedValue = null;
				commandParameter.Handled = true;
			}

			return (!this.IsReadOnly) && (canRunCommand(internalCommand));
		}

		/// <summary>
		/// Applies a colour picked from the gallery. Only the SetCurrentValue action changes
		/// anything. Other actions fall through and still return true without touching the
		/// document.
		/// </summary>
		private bool executeSetSpecificHighlightColor(ICommand command, object parameter)
		{
			BrushValueCommandParameter commandParameter = parameter as BrushValueCommandParameter;
			if (this.IsUpdating || commandParameter == null || this.IsReadOnly)
				return false;

			if (commandParameter.Action == ValueCommandParameterAction.Commit)
			{
				SolidColorBrush newBrush = commandParameter.Value as SolidColorBrush;
				// With nothing selected there is no text to colour, so highlighting mode is
				// entered instead. If the mode is already on, it stays on.
				if (editor.SelectionRange.Length == 0)
				{
					if (!mIsHighlighting)
						startHighlighting();
				}
				else
				{
					HighlightColorCommand internalCommand = new HighlightColorCommand(editor);
					// UpdateUIState fills the default state from the current selection, so Enabled
					// is known before the value is overwritten. ForceExecute then applies the
					// value carried in the state.
					IValueBasedCommandUIState<Color> state = internalCommand.CreateDefaultCommandUIState() as IValueBasedCommandUIState<Color>;
					internalCommand.UpdateUIState(state);
					if (state.Enabled)
					{
						// A null brush clears the highlight by applying Color.Empty.
						if (newBrush == null)
							state.Value = Color.Empty;
						else
							state.Value = DocumentUtility.ToDrawingColor(newBrush.Color);
						internalCommand.ForceExecute(state);
						// Collapses the selection so the caret sits at the start of the text just
						// coloured.
						editor.Select(editor.SelectionRange.Start, 0);
						commandParameter.Handled = true;
					}
					invalidateSelection();
				}
				// Recorded in both branches, including when the brush is null and whether or not
				// the command was enabled.
				DocumentUtility.UpdateHighlightColorBrush(newBrush, false);
			}
			return true;
		}

		/// <summary>
		/// The check state follows highlighting mode, not the colour of the selected text.
		/// </summary>
		private bool canSetCurrentHighlightColor(ICommand command, object parameter)
		{
			ICheckableCommandParameter commandParameter = parameter as ICheckableCommandParameter;
			if (commandParameter != null)
			{
				commandParameter.IsChecked = mIsHighlighting;
				commandParameter.Handled = true;
			}
			return !this.IsReadOnly;
		}

		/// <summary>
		/// Main part of the highlight button. It uses the shared CurrentBrush rather than the
		/// parameter and refuses when that brush is null. With an empty selection it toggles
		/// highlighting mode and reports the new mode back. With a selection it applies
		/// CurrentBrush once.
		/// </summary>
		private bool executeSetCurrentHighlightColor(ICommand command, object parameter)
		{
			SolidColorBrush newBrush = Commands.DocumentCommands.SetCurrentHighlightColor.CurrentBrush;
			if (this.IsUpdating || newBrush == null || this.IsReadOnly)
				return false;

			if (editor.SelectionRange.Length == 0)
			{
				if (!mIsHighlighting)
					startHighlighting();
				else
					stopHighlighting();

				ICheckableCommandParameter commandParameter = parameter as ICheckableCommandParameter;
				if (commandParameter != null)
				{
					commandParameter.IsChecked = mIsHighlighting;
					commandParameter.Handled = true;
				}
			}
			else
			{
				HighlightColorCommand internalCommand = new HighlightColorCommand(editor);
				IValueBasedCommandUIState<Color> state = internalCommand.CreateDefaultCommandUIState() as IValueBasedCommandUIState<Color>;
				internalCommand.UpdateUIState(state);
				if (state.Enabled)
				{
					// This is a reference comparison. Only the DynamicBrushes.Window instance
					// itself clears the highlight; a different brush of the same colour is applied
					// as a colour.
					if ((object)newBrush == (object)DynamicBrushes.Window)
						state.Value = Color.Empty;
					else
						state.Value = DocumentUtility.ToDrawingColor(newBrush.Color);
					internalCommand.ForceExecute(state);
					editor.Select(editor.SelectionRange.Start, 0);
					invalidateSelection();
				}
			}

			return true;
		}

		/// <summary>
		/// The button is checked when the selection's highlight is empty or transparent. It is
		/// null, meaning indeterminate, when the command reports no single colour.
		/// </summary>
		private bool canSetBlankHighlightColor(ICommand command, object parameter)
		{
			ICheckableCommandParameter commandParameter = parameter as ICheckableCommandParameter;
			HighlightColorCommand internalCommand = new HighlightColorCommand(editor);
			if (commandParameter != null)
			{
				Color? color = internalCommand.GetColor();
				if (color != null && color.HasValue)
					commandParameter.IsChecked = ((color.Value.IsEmpty) || (color.Value == Color.Transparent));
				else
					commandParameter.IsChecked = null;
				commandParameter.Handled = true;
			}

			return (!this.IsReadOnly) && (canRunCommand(internalCommand));
		}
		
		/// <summary>
		/// Clears the highlight from the selected text. With an empty selection it only ever turns
		/// highlighting mode on, never off. The current brush is reset to null only when a
		/// selection was actually cleared.
		/// </summary>
		private bool executeSetBlankHighlightColor(ICommand command, object parameter)
		{
			if (this.IsUpdating || this.IsReadOnly)
				return false;

			if (this.IsUpdating || this.IsReadOnly)
				return false;

			if (editor.SelectionRange.Length == 0)
			{
				if (!mIsHighlighting)
					startHighlighting();
			}
			else
			{
				HighlightColorCommand internalCommand = new HighlightColorCommand(editor);
				IValueBasedCommandUIState<Color> state = internalCommand.CreateDefaultCommandUIState() as IValueBasedCommandUIState<Color>;
				internalCommand.UpdateUIState(state);
				if (state.Enabled)
				{
					state.Value = Color.Empty;
					internalCommand.ForceExecute(state);
					editor.Select(editor.SelectionRange.Start, 0);
					DocumentUtility.UpdateHighlightColorBrush(null, false);
					invalidateSelection();
				}
			}
			return true;
		}

		/// <summary>
		/// Enabled exactly while highlighting mode is on, regardless of read-only state.
		/// </summary>
		private bool canStopHighlighting(ICommand command, object parameter)
		{
			return mIsHighlighting;
		}

		/// <summary>
		/// Returns false when the mode is already off, so the call is not reported as carried out.
		/// </summary>
		private bool executeStopHighlighting(ICommand command, object parameter)
		{
			if (mIsHighlighting)
			{
				stopHighlighting();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Feeds the font-size box. The command state holds a nullable int, so a uniform size comes
		/// through as a whole number of points. A null state value, which occurs when the selection
		/// has no single size, is reported as NaN.
		/// </summary>
		private bool canSetFontSize(ICommand command, object parameter)
		{
			DoubleValueCommandParameter commandParameter = parameter as DoubleValueCommandParameter;
			ChangeFontSizeCommand internalCommand = new ChangeFontSizeCommand(editor);
			IValueBasedCommandUIState<int?> state = internalCommand.CreateDefaultCommandUIState() as IValueBasedCommandUIState<int?>;
			if (commandParameter != null)
			{
				internalCommand.UpdateUIState(state);
				int? fontSize = state.Value;
				if (fontSize != null)
					commandParameter.UpdatedValue = state.Value.Value;
				else
					commandParameter.UpdatedValue = Double.NaN;
				commandParameter.Handled = true;
			}

			return (!this.IsReadOnly) && (canRunCommand(internalCommand));
		}

		private bool executeSetFontSize(ICommand command, object parameter)
		{
			DoubleValueCommandParameter commandParameter = parameter as DoubleValueCommandParameter;
			// Unlike the other execute methods, this one rejects only a missing parameter and the
			// updating state.
			if (this.IsUpdating || commandParameter == null)
				return false;

			if (commandParameter.Action == ValueCommandParameterAction.Commit)
			{
				ChangeFontSizeCommand internalCommand = new ChangeFontSizeCommand(editor);
				IValueBasedCommandUIState<int?> state = internalCommand.CreateDefaultCommandUIState() as IValueBasedCommandUIState<int?>;
				internalCommand.UpdateUIState(state);
				if (state.Enabled)
				{
					// The cast truncates toward zero, so an entered 10.5 is applied as size 10.
					state.Value = (int)commandParameter.Value;
					internalCommand.ForceExecute(state);
					invalidateSelection();
				}
			}

			return true;
		}

		private bool canIncreaseFontSize(ICommand command, object parameter)
		{
			// Increase and decrease go through the editor's built-in commands by id, using the
			// same read-only guard as the other commands.
			return (!this.IsReadOnly) && (canRunCommand(RichEditCommandId.IncreaseFontSize));
		}

		private bool executeIncreaseFontSize(ICommand command, object parameter)
		{
			if (this.IsUpdating || this.IsReadOnly)
				return false;

			runCommand(RichEditCommandId.IncreaseFontSize);
			invalidateSelection();
			return true;
		}

		private bool canDecreaseFontSize(ICommand command, object parameter)
		{
			return (!this.IsReadOnly) && (canRunCommand(RichEditCommandId.DecreaseFontSize));
		}	

		private bool executeDecreaseFontSize(ICommand command, object parameter)
		{
			if (this.IsUpdating || this.IsReadOnly)
				return false;

			runCommand(RichEditCommandId.DecreaseFontSize);
			invalidateSelection();
			return true;
		}

		private bool canToggleSubscript(ICommand command, object parameter)
		{
			// canToggleCommand receives a delegate that supplies the check state; here that state
			// is read from the editor's own subscript command.
			return canToggleCommand(parameter, delegate(object arg) { return getIsCommandChecked(RichEditCommandId.ToggleFontSubscript); });
		}

		private bool executeToggleSubscript(ICommand command, object parameter)
		{
			if (this.IsUpdating || this.IsReadOnly)
				return false;

			runCommand(RichEditCommandId.ToggleFontSubscript);
			invalidateSelection();
			return true;
		}

		private bool canToggleSuperscript(ICommand command, object parameter)
		{
			// Same pattern as subscript, reading the superscript command's check state.
			return canToggleCommand(parameter, delegate(object arg) { return getIsCommandChecked(RichEditCommandId.ToggleFontSuperscript); });
		}

		private bool executeToggleSuperscript(ICommand command, object parameter)
		{
			if (this.IsUpdating || this.IsReadOnly)
				return false;

			runCommand(RichEditCommandId.ToggleFontSuperscript);
			invalidateSelection();
			return true;
		}

		private bool canShowFontDialog(ICommand command, object parameter)
		{
			// The dialog is offered whenever the document is editable, whatever is selected.
			return (!this.IsReadOnly);
		}

		private bool executeShowFontDialog(ICommand command, object parameter)
		{
			if (this.IsUpdating || this.IsReadOnly)
				return false;

			showFontDialog(false);
			return true;
		}

		/// <summary>
		/// Opens the font dialog seeded with the selection's character style, taken through
		/// getInfoRange. On OK, the chosen style is applied to the range around the caret returned
		/// by getSurroundingWordRange, not to the raw selection. The same range supplies the
		/// preview text. focusUnderline is false when the dialog is opened from the ribbon command.
		/// </summary>
		private void showFontDialog(bool focusUnderline)
		{
			FontDialog dialog = new FontDialog();
			dialog.SetValue(CharacterStyleEditor.ShowHighlightColorProperty, true);
			dialog.CurrentStyle = DocumentUtility.GetCharacterStyle(editor, getInfoRange(editor.SelectionRange));

			// One range serves both as the preview source and as the target for the chosen style,
			// so the preview shows the text that will change.
			DocumentRange historyRange = getSurroundingWordRange();

			dialog.ShowHighlightColor = true;

			// Get the preview text
			if (historyRange.Length > 0)
			{
				string previewText = editor.Document.GetText(historyRange);
				// The preview stops at the first line break. For example, "Hello\r\nWorld"
				// previews as "Hello". A range that starts with a line break yields empty text,
				// and the dialog keeps its own preview.
				int newlineIndex = previewText.IndexOfAny(new char[] { '\r', '\n' });
				if (newlineIndex >= 0)
					previewText = previewText.Substring(0, newlineIndex);

				if (previewText.Length > 0)
					dialog.PreviewText = previewText;
			}

			// Focus the underline
			if (focusUnderline)
				dialog.FocusUnderline();

			// Show the dialog
			if (Context.ShowDialog(dialog) == true)
			{
				// Runs only when ShowDialog returns true; false or null leaves the document
				// unchanged.
				DocumentUtility.ApplyCharacterStyleToDocument(editor, historyRange, dialog.CurrentStyle, true);
				invalidateSelection();
			}
		}

		/// <summary>
		/// Always enabled, read-only or not. The check state follows the editor's show-whitespace
		/// command.
		/// </summary>
		private bool canToggleFormattingMarks(ICommand command, object parameter)
		{
			ICheckableCommandParameter commandParameter = parameter as ICheckableCommandParameter;
			if (commandParameter != null)
			{
				commandParameter.IsChecked = getIsCommandChecked(RichEditCommandId.ToggleShowWhitespace);
				commandParameter.Handled = true;
			}
			return true;
		}

		private bool executeToggleFormattingMarks(ICommand command, object parameter)
		{
			// Toggles through the command id, then reads the state back so the button shows the
			// result rather than a guess.
			runCommand(RichEditCommandId.ToggleShowWhitespace);

			ICheckableCommandParameter commandParameter = parameter as ICheckableCommandParameter;
			if (commandParameter != null)
			{
				commandParameter.IsChecked = getIsCommandChecked(RichEditCommandId.ToggleShowWhitespace);
				commandParameter.Handled = true;
			}

			return true;
		}

		/// <summary>
		/// Each alignment check opens a paragraph update over the selection only to read Alignment.
		/// When Alignment has no value, as with paragraphs of mixed alignment, the delegate returns
		/// null and the button is indeterminate.
		/// </summary>
		private bool canAlignLeft(ICommand command, object parameter)
		{
			return canToggleCommand(parameter, delegate(object arg) 
			{ 
				using (IDisposableParagraphProperties properties = editor.CreateParagraphUpdate(editor.SelectionRange))
				{
					if (properties.Alignment.HasValue)
						return (properties.Alignment.Value == ParagraphAlignment.Left);
					else
						return null;
				}
			});
		}	

		private bool executeAlignLeft(ICommand command, object parameter)
		{
			if (this.IsUpdating || this.IsReadOnly)
				return false;

			// setAlignment gets a second alignment besides the target: Justify for the left
			// button, and Left for the center, right and justify buttons.
			setAlignment(parameter, ParagraphAlignment.Left, ParagraphAlignment.Justify);
			return true;
		}	
	
		private bool canAlignCenter(ICommand command, object parameter)
		{
			return canToggleCommand(parameter, delegate(object arg) 
			{ 
				using (IDisposableParagraphProperties properties = editor.CreateParagraphUpdate(editor.SelectionRange))
				{
					if (properties.Alignment.HasValue)
						return (properties.Alignment.Value == ParagraphAlignment.Center);
					else
						return null;
				}
			});
		}

		private bool executeAlignCenter(ICommand command, object parameter)
		{
			if (this.IsUpdating || this.IsReadOnly)
				return false;
			
			setAlignment(parameter, ParagraphAlignment.Center, ParagraphAlignment.Left);
			return true;
		}

		private bool canAlignRight(ICommand command, object parameter)
		{
			return canToggleCommand(parameter, delegate(object arg) 
			{ 
				using (IDisposableParagraphProperties properties = editor.CreateParagraphUpdate(editor.SelectionRange))
				{
					if (properties.Alignment.HasValue)
						return (properties.Alignment.Value == ParagraphAlignment.Right);
					else
						return null;
				}
			});
		}
		private bool executeAlignRight(ICommand command, object parameter)
		{
			if (this.IsUpdating || this.IsReadOnly)
				return false;
			
			setAlignment(parameter, ParagraphAlignment.Right, ParagraphAlignment.Left);
			return true;
		}

		private bool canAlignJustify(ICommand command, object parameter)
		{
			return canToggleCommand(parameter, delegate(object arg) 
			{ 
				using (IDisposableParagraphProperties properties = editor.CreateParagraphUpdate(editor.SelectionRange))
				{
					if (properties.Alignment.HasValue)
						return (properties.Alignment.Value == ParagraphAlignment.Justify);
					else
						return null;
				}
			});
		}

		private bool executeAlignJustify(ICommand command, object parameter)
		{
			if (this.IsUpdating || this.IsReadOnly)
				return false;
			
			setAlignment(parameter, ParagraphAlignment.Justify, ParagraphAlignment.Left);
			return true;
		}

		/// <summary>
		/// The button's tag carries a float multiplier. The button is checked only when the
		/// selected paragraphs all use Multiple spacing with exactly that amount. Any other mode or
		/// amount gives false, and a tag that is not a float gives null.
		/// </summary>
		private bool canSetPercentageLineSpacing(ICommand command, object parameter)
		{
			return canToggleCommand(parameter, delegate(object tag) 
			{ 
				if (tag is float)
				{
					using (IDisposableParagraphProperties properties = editor.CreateParagraphUpdate(editor.SelectionRange))
					{
						LineSpacing? currentSpacing = DocumentUtility.GetLineSpacing(properties);
						// Matching uses exact float equality, so a tag of 1.5 matches a stored
						// amount of 1.5 but not one of 1.49.
						if ((currentSpacing != null) && (currentSpacing.Value.Mode == LineSpacingMode.Percentage))
							return (currentSpacing.Value.Amount == (float)tag);
						else
							return false;
					}
				}
				else
					return null;
			}); 
		}

		private bool executeSetPercentageLineSpacing(ICommand command, object parameter)
		{
			
			if (this.IsUpdating || this.IsReadOnly)
				return false;

			ICheckableCommandParameter commandParameter = parameter as ICheckableCommandParameter;
			if ((commandParameter != null) && (commandParameter.Tag is float))
			{
				// A tag of 2.0 applies Multiple spacing with amount 2 to every selected paragraph.
				float lineSpacingFactor = (float)commandParameter.Tag;
				using (IDisposableParagraphProperties properties = editor.CreateParagraphUpdate(editor.SelectionRange))
				{
					DocumentUtility.ApplyLineSpacing(properties, new LineSpacing(LineSpacingMode.Percentage, lineSpacingFactor));
				}
				// The parameter is marked checked straight away instead of waiting for the next
				// can query.
				commandParameter.IsChecked = true;
				commandParameter.Handled = true;
				return true;
			}
			// Reached when the parameter is missing or its tag is not a float; nothing is applied.
			return false;

		}	
		
		/// <summary>
		/// Besides reporting enablement, this updates the button's image and label whenever it is
		/// queried. If every selected paragraph has zero space before, it shows the add image and
		/// label; a non-zero or mixed (null) value shows the remove ones.
		/// </summary>
		private bool canToggleSpaceBeforeParagraph(ICommand command, object parameter)
		{
			if (!this.IsReadOnly)
			{
				// Check the current spacing
				using (IDisposableParagraphProperties properties = editor.CreateParagraphUpdate(editor.SelectionRange))
				{
					if ((properties.SpacingBefore != null) && (properties.SpacingBefore.Value == 0))
					{
						Commands.DocumentCommands.ToggleSpaceBeforeParagraph.ImageSourceSmall = mAddSpaceBeforeParagraphImageSource;
						Commands.DocumentCommands.ToggleSpaceBeforeParagraph.Label = Ralbevio.LannoRex.Dna.UI.Properties.Resources.DocumentEditor_AddSpaceBeforeParagraph;
					}
					else
					{
						Commands.DocumentCommands.ToggleSpaceBeforeParagraph.ImageSourceSmall = mRemoveSpaceBeforeParagraphImageSource;
						Commands.DocumentCommands.ToggleSpaceBeforeParagraph.Label = Ralbevio.LannoRex.Dna.UI.Properties.Resources.DocumentEditor_RemoveSpaceBeforeParagraph;
					}
				}
				return true;
			}
			return false;			
		}

		private bool executeToggleSpaceBeforeParagraph(ICommand command, object parameter)
		{

			if (this.IsReadOnly || this.IsUpdating)
				return false;

			// Check the current spacing
			using (IDisposableParagraphProperties properties = editor.CreateParagraphUpdate(editor.SelectionRange))
			{
				// Zero space before becomes 12 points, converted to document units. Any other
				// value, including mixed, is set to 0 for every selected paragraph. The image and
				// label switch at once to the opposite action.
				if ((properties.SpacingBefore != null) && (properties.SpacingBefore.Value == 0))
				{
					properties.SpacingBefore = DocumentUtility.PointsToDocumentUnits(12);
					Commands.DocumentCommands.ToggleSpaceBeforeParagraph.ImageSourceSmall = mRemoveSpaceBeforeParagraphImageSource;
					Commands.DocumentCommands.ToggleSpaceBeforeParagraph.Label = Ralbevio.LannoRex.Dna.UI.Properties.Resources.DocumentEditor_RemoveSpaceBeforeParagraph;
				}
				else
				{
					properties.SpacingBefore = 0;
					Commands.DocumentCommands.ToggleSpaceBeforeParagraph.ImageSourceSmall = mAddSpaceBeforeParagraphImageSource;
					Commands.DocumentCommands.ToggleSpaceBeforeParagraph.Label = Ralbevio.LannoRex.Dna.UI.Properties.Resources.DocumentEditor_AddSpaceBeforeParagraph;
				}
			}
			invalidateSelection();

			return true;			
		}

		/// <summary>
		/// Follows the same pattern as the before-spacing query but reads SpacingAfter. All-zero
		/// space after selects the add image and label; non-zero or mixed selects the remove ones.
		/// </summary>
		private bool canToggleSpaceAfterParagraph(ICommand command, object parameter)
		{
			if (!this.IsReadOnly)
			{
				// Check the current spacing
				using (IDisposableParagraphProperties properties = editor.CreateParagraphUpdate(editor.SelectionRange))
				{
					if ((properties.SpacingAfter != null) && (properties.SpacingAfter.Value == 0))
					{
						Commands.DocumentCommands.ToggleSpaceAfterParagraph.ImageSourceSmall = mAddSpaceAfterParagraphImageSource;
						Commands.DocumentCommands.ToggleSpaceAfterParagraph.Label = Ralbevio.LannoRex.Dna.UI.Properties.Resources.DocumentEditor_AddSpaceAfterParagraph;
					}
					else
					{
						Commands.DocumentCommands.ToggleSpaceAfterParagraph.ImageSourceSmall = mRemoveSpaceAfterParagraphImageSource;
						Commands.DocumentCommands.ToggleSpaceAfterParagraph.Label = Ralbevio.LannoRex.Dna.UI.Properties.Resources.DocumentEditor_RemoveSpaceAfterParagraph;
					}
				}
				return true;
			}
			return false;
		}
		
		#endregion

		#endregion

#pragma warning restore 1591
	}
}
