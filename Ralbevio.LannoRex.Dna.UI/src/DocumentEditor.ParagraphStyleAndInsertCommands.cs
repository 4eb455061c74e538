/*
 * Implements the paragraph, style, picture and insert commands of the editor pane as pairs of can
 * and execute handlers, which the ribbon commands call. Most can handlers report !IsReadOnly, and
 * some also write the current gallery value into the command parameter. Execute handlers refuse
 * while IsUpdating or IsReadOnly, change the rich-edit control through paragraph and character
 * update scopes or its built-in commands, and then call invalidateSelection. Style work maps
 * project DocumentStyle objects to the control's styles through StyleUtility. At the caret, it
 * falls back to the control's model to set style indices. Pictures and diagrams are resized by
 * reinserting or regenerating the image at the selection start, converting between twips, document
 * units and 96-DPI pixels.
 */
using System;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Layout;
using Ralbevio.LannoRex.Dna.UI.Commands;
using DevExpress.Xpf.RichEdit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Ralbevio.LannoRex.Dna.UI {
	/// <summary>
	/// An editor for documents.
	/// </summary>
	internal sealed partial class DocumentEditor : ContentPane {
		
		/// <summary>
		/// Toggles the SpacingAfter of the selected paragraphs and relabels the shared ribbon
		/// command so that it shows the opposite action next time.
		/// </summary>
		private bool executeToggleSpaceAfterParagraph(ICommand command, object parameter) {
			if (IsReadOnly || IsUpdating) { return false; }
			using (IDisposableParagraphProperties paragraphUpdate = editor.CreateParagraphUpdate(editor.SelectionRange)) {
				// Spacing is added only when every selected paragraph has exactly 0; HasValue is
				// false for mixed values. For example, one paragraph at 0 and one at 12pt give no
				// value, so the else branch clears both to 0.
				if ((paragraphUpdate.SpacingAfter.HasValue) && (paragraphUpdate.SpacingAfter.Value == 0)) {
					paragraphUpdate.SpacingAfter = DocumentUtility.PointsToDocumentUnits(12);
					DocumentCommands.ToggleSpaceAfterParagraph.ImageSourceSmall = mRemoveSpaceAfterParagraphImageSource;
					DocumentCommands.ToggleSpaceAfterParagraph.Label = Ralbevio.LannoRex.Dna.UI.Properties.Resources.DocumentEditor_RemoveSpaceAfterParagraph;
				} else {
					paragraphUpdate.SpacingAfter = 0;
					DocumentCommands.ToggleSpaceAfterParagraph.ImageSourceSmall = mAddSpaceAfterParagraphImageSource;
					DocumentCommands.ToggleSpaceAfterParagraph.Label = Ralbevio.LannoRex.Dna.UI.Properties.Resources.DocumentEditor_AddSpaceAfterParagraph;
				}
			}
			this.invalidateSelection();
			return true;
		}
		#region Indentation Support
		/// <summary>
		/// Enabled only when editable and when the control's own IncreaseIndent command can run at
		/// the current selection.
		/// </summary>
		private bool canIncreaseIndentation(ICommand command, object parameter) {
			return (!IsReadOnly) && (this.canRunCommand(DevExpress.XtraRichEdit.Commands.RichEditCommandId.IncreaseIndent));
		}
		private bool executeIncreaseIndentation(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			this.runCommand(DevExpress.XtraRichEdit.Commands.RichEditCommandId.IncreaseIndent);
			return true;
		}
		private bool canDecreaseIndentation(ICommand command, object parameter) {
			return (!IsReadOnly) && (this.canRunCommand(DevExpress.XtraRichEdit.Commands.RichEditCommandId.DecreaseIndent));
		}
		private bool executeDecreaseIndentation(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			this.runCommand(DevExpress.XtraRichEdit.Commands.RichEditCommandId.DecreaseIndent);
			return true;
		}
		#endregion
		#region Paragraph Support
		private bool canShowParagraphDialog(ICommand command, object parameter) {
			return !IsReadOnly;
		}
		private bool executeShowParagraphDialog(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			this.showParagraphDialog(false);
			return true;
		}
		private bool canShowLineSpacingDialog(ICommand command, object parameter) {
			return !IsReadOnly;
		}
		private bool executeShowLineSpacingDialog(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			this.showParagraphDialog(true);
			return true;
		}
		/// <summary>
		/// Both dialogs edit one shared ParagraphStyleInfo. The tab settings are read into it only
		/// after the paragraph dialog closes, and only when that dialog asks for the tabs dialog.
		/// Each accepted dialog's part is applied separately, so canceling the paragraph dialog but
		/// accepting tabs changes only the tabs.
		/// </summary>
		private void showParagraphDialog(bool focusLineSpacing) {
			ParagraphStyleInfo style;

			ParagraphStyleParagraphDialog paragraphDialog = new ParagraphStyleParagraphDialog();
			style = new ParagraphStyleInfo();
			DocumentUtility.GetParagraphStyleParagraphAttributes(this.editor, this.editor.SelectionRange, style);
			paragraphDialog.CurrentStyle = style;

			// The preview text is set only when the selection holds text; an empty selection
			// leaves the dialog's own preview.
			if (this.editor.SelectionRange.Length > 0) {
				var text = this.editor.Document.GetText(this.editor.SelectionRange);
				if (text.Length > 0) { 
					paragraphDialog.PreviewText = text;
				}
			}
			if (focusLineSpacing) { paragraphDialog.FocusLineSpacing(); }

			// A null dialog result counts as canceled.
			bool paragraphAccepted = Context.ShowDialog(paragraphDialog) ?? false;

			ParagraphStyleTabsDialog tabsDialog;
			bool tabsAccepted;
			// The tabs dialog opens whether or not the paragraph dialog was accepted, because the
			// request comes through ShowTabsDialog and not through the dialog result.
			if (paragraphDialog.ShowTabsDialog) {
				tabsDialog = new ParagraphStyleTabsDialog();
				DocumentUtility.GetParagraphStyleTabs(this.editor, this.editor.SelectionRange, style);
				tabsDialog.CurrentStyle = style;
				tabsAccepted = Context.ShowDialog(tabsDialog) ?? false;
			} else {
				tabsAccepted = false;
			}
			if ((paragraphAccepted) || (tabsAccepted)) {
				// Both applications share one update scope, and invalidateSelection runs only
				// after the scope has been disposed.
				using (editor.CreateUpdate()) {
					if (paragraphAccepted) {
						DocumentUtility.ApplyParagraphStyleParagraphAttributesToDocument(this.editor, this.editor.SelectionRange, style);
					}
					if (tabsAccepted) {
						DocumentUtility.ApplyParagraphStyleTabsToDocument(this.editor, this.editor.SelectionRange, style);
					}
				}
				this.invalidateSelection();
			}
		}
		/// <summary>
		/// Works as a toggle. If the whole selection already has newAlignment, fallbackAlignment is
		/// applied instead. For example, pressing center on centered paragraphs applies the
		/// fallback. Mixed alignments have no value, so newAlignment is applied.
		/// </summary>
		private void setAlignment(object parameter, DevExpress.XtraRichEdit.API.Native.ParagraphAlignment newAlignment, DevExpress.XtraRichEdit.API.Native.ParagraphAlignment fallbackAlignment) {
			DevExpress.XtraRichEdit.API.Native.ParagraphAlignment alignment;
			using (IDisposableParagraphProperties paragraphUpdate = editor.CreateParagraphUpdate(editor.SelectionRange)) {
				if ((paragraphUpdate.Alignment.HasValue) && (paragraphUpdate.Alignment.Value == newAlignment)) {
					alignment = fallbackAlignment;
				} else {
					alignment = newAlignment;
				}
				paragraphUpdate.Alignment = alignment;

				ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
				if (checkableParameter != null) {
					// The ribbon button is shown checked only when newAlignment was actually
					// applied, so pressing it a second time unchecks it.
					checkableParameter.IsChecked = alignment == newAlignment;
					checkableParameter.Handled = true;
				}
			}
			this.invalidateSelection();
		}
		#endregion
		#region Style Support
		/// <summary>
		/// Works out which project style the style gallery should show as current and writes it
		/// into the parameter. Enablement depends only on IsReadOnly, not on whether a style was
		/// found.
		/// </summary>
		private bool canSetSpecificStyle(ICommand command, object parameter) {
			StyleValueCommandParameter valueParameter = parameter as StyleValueCommandParameter;
			if (valueParameter != null) {
				DocumentStyle selectedStyle = null;
				
				// Get current style
				if (editor.SelectionRange.Length == 0) {
					// No selection, get at input position
					var caretPosition = editor.CaretPosition;
					if (caretPosition != null) {
						var inputPosition = caretPosition.GetInputPosition();
						if (inputPosition != null) {
							int index = inputPosition.CharacterStyleIndex;
							// A non-default character style at the input position takes
							// precedence. The model index is turned into a name and looked up in
							// the document's character styles, because FindProjectStyle takes the
							// document-level style.
							if ((index >= 0) && (editor.Model.CharacterStyles[index].StyleName != StyleUtility.DefaultCharacterStyleName)) {
								// Character style selected, find applied style instance
								var characterStyle = editor.Document.CharacterStyles[editor.Model.CharacterStyles[index].StyleName];
								if (characterStyle != null) {
									selectedStyle = StyleUtility.FindProjectStyle(Context.Project, characterStyle);
								}
							}

							// Check against paragraph style if there was no manually applied character style
							if (selectedStyle == null) {
								// With no character style, the style of the paragraph at the
								// selection start is used. If it has no project counterpart, the
								// gallery value stays null.
								selectedStyle = StyleUtility.FindProjectStyle(Context.Project, this.editor.Document.GetParagraph(this.editor.Document.Selection.Start).Style);
							}
						}
					}
				} else {
					// One or more characters selected
					using (IDisposableCharacterProperties characterUpdate = editor.CreateCharacterUpdate(editor.SelectionRange)) {
						// For a selection, Style is null when the selected characters carry
						// different character styles, so the code goes on to the paragraph style.
						if ((characterUpdate.Style != null) && (characterUpdate.Style.Name != StyleUtility.DefaultCharacterStyleName)) {
							selectedStyle = StyleUtility.FindProjectStyle(Context.Project, characterUpdate.Style);
						}
					}
					if (selectedStyle == null) {
						// Check against paragraph style if there was no manually applied character style
						using (IDisposableParagraphProperties paragraphUpdate = editor.CreateParagraphUpdate(editor.SelectionRange)) {
							selectedStyle = StyleUtility.FindProjectStyle(Context.Project, paragraphUpdate.Style);
						}
					}
				}
				valueParameter.UpdatedValue = selectedStyle;
				valueParameter.Handled = true;
			}
			return !IsReadOnly;
		}
		/// <summary>
		/// Only a Commit action changes the document. Any other action of a valid parameter returns
		/// true without touching the selection.
		/// </summary>
		private bool executeSetSpecificStyle(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			
			// See if we have the right data
			StyleValueCommandParameter valueParameter = parameter as StyleValueCommandParameter;
			if ((this.IsUpdating) || (valueParameter == null) || (this.IsReadOnly)) { return false; }

			if (valueParameter.Action == ValueCommandParameterAction.Commit) {
				DocumentStyle style = valueParameter.Value;
				// A commit with no style chosen returns false and leaves the parameter unhandled.
				if (style == null) { return false; }
				
				applyStyleToSelection(style);
				valueParameter.Handled = true;
			}
			return true;
		}
		/// <summary>
		/// Style management ignores IsReadOnly, so it stays available in a read-only pane. It acts
		/// on the project's styles through StyleUtility, not on the selected text.
		/// </summary>
		private bool canManageStyles(ICommand command, object parameter) {
			return true;
		}
		private bool executeManageStyles(ICommand command, object parameter) {
			if (IsUpdating) { return false; }
			// The selection is invalidated only when the dialog reports a change.
			if (StyleUtility.ShowStyleDialog(Context)) {
				this.invalidateSelection();
			}
			return true;
		}
		private bool canClearFormatting(ICommand command, object parameter) {
			return !IsReadOnly;
		}
		/// <summary>
		/// The range to clear comes from getSurroundingWordRange. Ranges that cover whole
		/// paragraphs lose both paragraph and character formatting; partial ranges lose only
		/// character formatting.
		/// </summary>
		private bool executeClearFormatting(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			
			var range = this.getSurroundingWordRange();

			if (this.isOneOrMoreParagraphs(range)) {
				this.unformatParagraphs(range);
			} else {
				this.unformatCharacters(range);
			}
			this.invalidateSelection();
			return true;
		}
		private bool canSaveSelectionAsStyle(ICommand command, object parameter) {
			return !IsReadOnly;
		}
		
		/// <summary>
		/// The current character and paragraph styles seed the dialog. It is also told whether the
		/// selection spans whole paragraphs, so it can offer the fitting kind of style.
		/// </summary>
		private bool executeSaveSelectionAsStyle(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }

			var characterStyle = DocumentUtility.GetCharacterStyle(this.editor, this.editor.SelectionRange);
			var paragraphStyle = DocumentUtility.GetParagraphStyle(this.editor, this.editor.SelectionRange);

			DocumentStyle style = StyleUtility.ShowCreateSelectionStyleDialog(this.Context, characterStyle, paragraphStyle, this.isOneOrMoreParagraphs(this.editor.SelectionRange));
			if (style != null) {
				// The new style is registered with the control before it is applied, because
				// applyStyleToSelection needs the control's version of the style.
				StyleUtility.EnsureStyle(this.editor, style);
				this.applyStyleToSelection(style);
			}
			return true;
		}
		#endregion
		#region Helper Support
		/// <summary>
		/// Returns the index of the only model style with this exact name, or -1. A duplicate name
		/// also gives -1, so for example two entries named "Quote" at 3 and 7 return -1, not 3.
		/// </summary>
		private int getModelStyleIndexByName<T>(DevExpress.XtraRichEdit.Model.StyleCollectionBase<T> styles, string name) where T : DevExpress.XtraRichEdit.Model.StyleBase<T> {
			int? result = null;
			for (int i = 0; i < styles.Count; i++) {
				if (styles[i].StyleName == name) {
					if (result.HasValue == false) { result = i; } else { return -1; }
				}
			}
			if (result.HasValue) { return (int)result; } else { return -1; }
		}
		/// <summary>
		/// Returns null whenever the index lookup gives -1, so duplicated names count as missing.
		/// </summary>
		private T getModelStyleByName<T>(DevExpress.XtraRichEdit.Model.StyleCollectionBase<T> styles, string name) where T : DevExpress.XtraRichEdit.Model.StyleBase<T> {
			int index = getModelStyleIndexByName(styles, name);
			if (index >= 0) {
				return styles[index];
			} else {
				return null;
			}
		}
		/// <summary>
		/// Applies a project style to the selection in one update scope. Character styles go to the
		/// caret's input position or the selection. Paragraph styles set the paragraph style and
		/// their linked character style.
		/// </summary>
		private void applyStyleToSelection(DocumentStyle style) {
			using (editor.CreateUpdate()) {
				// See if we're applying a character style
				var characterStyle = style as CharacterStyle;
				if (characterStyle != null) {
					// EnsureStyle gives back the control's style, and the cast keeps only a
					// character style. Any other result skips the application.
					var actualStyle = StyleUtility.EnsureStyle(editor, characterStyle) as DevExpress.XtraRichEdit.API.Native.CharacterStyle;
					if (actualStyle != null) {
						if (editor.SelectionRange.Length == 0) {
							// No selection
							int styleIndex = getModelStyleIndexByName(editor.Model.CharacterStyles, actualStyle.Name);
							if (styleIndex >= 0) {
								var position = editor.CaretPosition;
								if (position != null) {
									var inputPosition = position.GetInputPosition();
									if (inputPosition != null) {
										// Use model for index-based assignment, because it doesn't seem to be available through the OpenXml ande it doesn't provide the real css information
										inputPosition.CharacterStyleIndex = styleIndex;
									}
								}
							}
						} else {
							// Character range selected.							
							using (IDisposableCharacterProperties characterUpdate = editor.CreateCharacterUpdate(this.getSurroundingWordRange(editor.SelectionRange))) {
								characterUpdate.Reset();
								characterUpdate.Style = actualStyle;
							}
						}
					}
				} else {
					// See if we're applying a paragraph style
					var paragraphStyle = style as ParagraphStyle;
					if (paragraphStyle != null) {
						StyleUtility.EnsureStyle(editor, style);
						DevExpress.XtraRichEdit.API.Native.ParagraphStyle actualParagraphStyle;
						DevExpress.XtraRichEdit.API.Native.CharacterStyle actualCharacterStyle;
						// The project paragraph style maps to a control paragraph style and a
						// linked character style. Both must exist, or nothing is applied.
						StyleUtility.FindControlStyle(editor, paragraphStyle, out actualParagraphStyle, out actualCharacterStyle);
						if ((actualParagraphStyle != null) && (actualCharacterStyle != null)) {
							// The paragraph style is set only when the selection covers whole
							// paragraphs, or when the caret sits in an empty paragraph. A
							// paragraph range of length 1 holds only its paragraph mark.
							if ((this.isOneOrMoreParagraphs(editor.SelectionRange)) || ((editor.SelectionRange.Length == 0) && (editor.Document.GetParagraph(editor.SelectionRange.Start).Range.Length == 1))) {
								if (editor.SelectionRange.Length == 0) {
									// No selection, apply on paragraph
									editor.Document.GetParagraph(editor.SelectionRange.Start).Style = actualParagraphStyle;
								} else {
									// Apply on selection
									using (IDisposableParagraphProperties paragraphUpdate = editor.CreateParagraphUpdate(editor.SelectionRange)) {
										// Reset clears direct paragraph formatting first, so the
										// new style is not masked by earlier manual settings.
										paragraphUpdate.Reset();
										paragraphUpdate.Style = actualParagraphStyle;
									}
								}
							}

							// The linked character style is always applied, even when the
							// paragraph part was skipped for a partial selection.
							if (editor.SelectionRange.Length == 0) {
								int styleIndex = getModelStyleIndexByName(editor.Model.CharacterStyles, actualCharacterStyle.Name);
								if (styleIndex >= 0) {
									var position = editor.CaretPosition;
									if (position != null) {
										var inputPosition = position.GetInputPosition();
										if (inputPosition != null) {
											// Use model for index-based assignment, because it doesn't seem to be available through the OpenXml ande it doesn't provide the real css information
											inputPosition.CharacterStyleIndex = styleIndex;
										}
									}
								}
							} else {
								using (IDisposableCharacterProperties characterUpdate = editor.CreateCharacterUpdate(editor.SelectionRange)) {
									characterUpdate.Reset();
									characterUpdate.Style = actualCharacterStyle;
								}
							}
						}
					}
				}
				this.invalidateSelection();
			}
		}
		/// <summary>
		/// Resets direct character formatting on the range, then sets the default character style.
		/// If the document has no style of that name, the range is left reset only.
		/// </summary>
		private void unformatCharacters(DocumentRange range) {
			using (IDisposableCharacterProperties characterUpdate = editor.CreateCharacterUpdate(range)) {
				characterUpdate.Reset();
				var style = editor.Document.CharacterStyles[StyleUtility.DefaultCharacterStyleName];
				if (style != null) {
					characterUpdate.Style = style;
				}
			}
		}
		/// <summary>
		/// Resets paragraph formatting and sets the control style mapped from the project's
		/// standard Normal style, then does the same for characters, all in one update scope. The
		/// cast assumes the standard Normal style is a ParagraphStyle.
		/// </summary>
		private void unformatParagraphs(DocumentRange range) {
			using (var scopedUpdate = editor.CreateUpdate()) {
				using (IDisposableParagraphProperties paragraphUpdate = editor.CreateParagraphUpdate(range)) {
					paragraphUpdate.Reset();
					var paragraphStyle = StyleUtility.FindControlStyle(editor, (ParagraphStyle)Context.Project.GetStandardStyle(Ralbevio.LannoRex.Dna.StandardStyleId.Normal));
					if (paragraphStyle != null) {
						paragraphUpdate.Style = paragraphStyle;
					}
					using (IDisposableCharacterProperties characterUpdate = editor.CreateCharacterUpdate(range)) {
						characterUpdate.Reset();
						var style = editor.Document.CharacterStyles[StyleUtility.DefaultCharacterStyleName];
						if (style != null) {
							characterUpdate.Style = style;
						}
					}
				}
			}
		}
		/// <summary>
		/// True when the range touches more than one paragraph, or lies over all of its one
		/// paragraph. For example, selecting three words inside one paragraph returns false, while
		/// selecting that paragraph from start to end returns true.
		/// </summary>
		private bool isOneOrMoreParagraphs(DocumentRange range) {
			var paragraphs = editor.Document.GetParagraphs(range);
			if (paragraphs != null) {
				if (paragraphs.Count > 1) { return true; }
				foreach (var paragraph in paragraphs) {
					if ((paragraph.Range.Start >= range.Start) && (paragraph.Range.End <= range.End)) { return true; }
				}
			}
			return false;
		}
		/// <summary>
		/// Throws NullReferenceException for a null style.
		/// </summary>
		private static string getStyleReadableName(DocumentStyle style) {
			return style.Name;
		}
		#endregion
		#region Picture / Diagram Support
		/// <summary>
		/// Enabled only when editable and when exactly one image sits at the selection start.
		/// </summary>
		private bool canShowPictureProperties(ICommand command, object parameter) {
			return ((!IsReadOnly) && (this.getSelectedImage() != null));
		}
		private bool executeShowPictureProperties(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			var image = this.getSelectedImage();
			if (image != null) {
				// A DiagramInfo attachment on the native image marks the picture as a diagram,
				// which is regenerated at a new size rather than rescaled.
				Ralbevio.LannoRex.Dna.Diagram.DiagramInfo attachment = ImageAttachment.GetAttachment(image.Image.NativeImage) as Ralbevio.LannoRex.Dna.Diagram.DiagramInfo;
				float w, h;
				float scaledW, scaledH;
				if (attachment == null) {
					// Regular picture attachment, no Diagram Designer content
					w = DocumentUtility.DocumentUnitsToTwips(image.OriginalSize.Width);
					h = DocumentUtility.DocumentUnitsToTwips(image.OriginalSize.Height);
					scaledW = w * image.ScaleX;
					scaledH = h * image.ScaleY;
				} else {
					// Diagram Designer image attachment
					Size diagramCenterPixelSize;
					diagramCenterPixelSize = Diagram.DiagramUI.GetDiagramImageSize(attachment, double.NaN);
					// A diagram's own size is its rendered pixel size converted at 1440 twips per
					// inch and 96 pixels per inch. For example, 96 px becomes 1440 twips.
					w = (float)(diagramCenterPixelSize.Width * DocumentUtility.TwipsPerInch / 96);
					h = (float)(diagramCenterPixelSize.Height * DocumentUtility.TwipsPerInch / 96);
					scaledW = (float)(DocumentUtility.DocumentUnitsToTwips(image.OriginalSize.Width)) * image.ScaleX;
					scaledH = (float)(DocumentUtility.DocumentUnitsToTwips(image.OriginalSize.Height)) * image.ScaleY;
				}
				var dlg = new ImageDialog(w, h, scaledW, scaledH);
				if (Context.ShowDialog(dlg) == true) {
					if (attachment == null) {
						// Regular picture attachment, no Diagram Designer content
						using (editor.CreateUpdate()) {
							var img = image.Image.NativeImage;
							// Removes the one-character image at the selection start and inserts
							// the same native image there. The new scale is the requested size
							// over the original: an original of 2880 twips set to 1440 gives
							// ScaleX 0.5.
							editor.Document.Delete(editor.Document.CreateRange(editor.SelectionRange.Start, 1));
							var replacement = editor.Document.InsertImage(editor.SelectionRange.Start, img);
							replacement.ScaleX = dlg.ImageWidth / w;
							replacement.ScaleY = dlg.ImageHeight / h;
						}
					} else {
						// The requested twips are converted back to 96-DPI pixels, so 1440 twips
						// gives a 96 px wide diagram image.
						this.regenerateDiagram(image.Image, this.editor.SelectionRange.Start, dlg.ImageWidth / 1440d * 96d, dlg.ImageHeight / 1440d * 96d, attachment);
					}						
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Enabled only for a selection of exactly one character that is an image carrying a
		/// DiagramInfo attachment.
		/// </summary>
		private bool canEditDiagram(ICommand command, object parameter) {
			if ((!IsReadOnly)
				// Only one image is selected and it's a diagram
				&& (this.editor.SelectionRange.Length == 1)) { 
				var image = this.getSelectedImage();
				if (image != null) {
					return (ImageAttachment.GetAttachment(image.Image.NativeImage) as Ralbevio.LannoRex.Dna.Diagram.DiagramInfo) != null;
				}
			}
			return false;
		}
		private bool executeEditDiagram(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			if ((this.editor.SelectionRange.Length == 1)) {
				var image = this.getSelectedImage();
				if (image != null) {
					var attachment = ImageAttachment.GetAttachment((image).Image.NativeImage) as Ralbevio.LannoRex.Dna.Diagram.DiagramInfo;
					if (attachment != null) {
						var diagramWindow = new Diagram.DiagramWindow(this.Context, attachment);
						this.Context.ShowDialog(diagramWindow);
						// Regenerates only when the window returns a different diagram object than
						// it was given. The image keeps its current displayed size, which is its
						// pixel size times its scale.
						if (diagramWindow.FinalDiagram != attachment) {
							attachment = diagramWindow.FinalDiagram;
							float newWidth = image.Image.SizeInPixels.Width * image.ScaleX;
							float newHeight = image.Image.SizeInPixels.Height * image.ScaleY;
							regenerateDiagram(image.Image, this.editor.SelectionRange.Start, newWidth, newHeight, attachment);
						}
						// Returns true once the window has been shown, even if the diagram did not
						// change.
						return true;
					}
				}
			}
			return false;
		}
		private DocumentImage getSelectedImage() {
			// Range selected, can only be empty or 1 character
			if (this.editor.SelectionRange.Length <= 1) { 
				// Looks only at a zero-length range at the selection start, so a one-character
				// selection counts when its first character is the image. Zero images or more than
				// one gives null.
				var images = this.editor.Document.GetImages(this.editor.Document.CreateRange(this.editor.Document.Selection.Start, 0));
				if ((images != null) && (images.Count == 1)) {
					return images[0];
				}
			}
			return null;
		}
		#endregion
		#region Insert Support
		private bool canInsertPageBreak(ICommand command, object parameter) {
			return !IsReadOnly;
		}
		
		private bool executeInsertPageBreak(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			// Uses the control's built-in page break at the selection, then refreshes the
			// selection state.
			this.runCommand(DevExpress.XtraRichEdit.Commands.RichEditCommandId.InsertPageBreak);
			this.invalidateSelection();
			return true;
		}
		private bool canInsertBlankPage(ICommand command, object parameter) {
			return !IsReadOnly;
		}
		
		private bool executeInsertBlankPage(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			using (editor.CreateUpdate()) {
				// Insert two page breaks to get a blank page.
				this.runCommand(DevExpress.XtraRichEdit.Commands.RichEditCommandId.InsertPageBreak);
				this.runCommand(DevExpress.XtraRichEdit.Commands.RichEditCommandId.InsertPageBreak);
			}
			this.invalidateSelection();
			return true;
		}

		private bool canInsertDateTime(ICommand command, object parameter) {
			return !IsReadOnly;
		}
		
		private bool executeInsertDateTime(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			var dialog = new InsertDateTimeDialog();
			if (this.Context.ShowDialog(dialog) == true) {
				using (editor.CreateUpdate()) {
					// Replaces the selection with the current local time and offset, formatted
					// with the dialog's format string under the current culture.
					editor.Document.Replace(editor.SelectionRange, DateTimeOffset.Now.ToString(dialog.Format, System.Globalization.CultureInfo.CurrentCulture));
					this.invalidateSelection();
				}
			}
			return true;
		}

		private bool canInsertReplacement(ICommand command, object parameter) {
			return !IsReadOnly;
		}
		
		private bool executeInsertReplacement(ICommand command, object parameter) {
			if (this.IsUpdating || this.IsReadOnly) { return false; }
			var dialog = new InsertReplacementDialog(this.Context);
			if (this.Context.ShowDialog(dialog) == true) {
				using (editor.CreateUpdate()) {
					// Replaces the selection with whatever text the replacement dialog returned.
					editor.Document.Replace(editor.SelectionRange, dialog.SelectedReplacement);
					this.invalidateSelection();
				}
			}
			return true;
		}
		
		private bool canInsertSymbol(ICommand command, object parameter) {
			// Handles only symbol parameters. It clears their current value, so no symbol shows as
			// selected, and enables them unless read-only. Any other parameter leaves the command
			// disabled.
			if (parameter is SymbolValueCommandParameter symbolParameter) {
				symbolParameter.UpdatedValue = null;
				symbolParameter.Handled = true;
				return !IsReadOnly;
			}
			return false;
		}
		#endregion
	}
}
