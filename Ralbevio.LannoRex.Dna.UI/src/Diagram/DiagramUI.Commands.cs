/*
 * Implements the diagram editor's command handlers: undo and redo across the project history, PNG
 * export, e-mailing and printing of the rendered diagram, clipboard cut, copy and paste, format
 * painting, and nudging or resizing the selection by an offset. initializeCommands must run first;
 * it removes the diagram control's built-in bindings for save, print and clipboard commands and
 * registers can/execute pairs in mCommandTable, which then routes every command here. Each pair
 * shares the Enabled flag and the control's current selection. Changes to the model are grouped in
 * ModelTransaction scopes named after the command, so one user action becomes one history entry.
 * Export, e-mail, print and clipboard copy all start from the bitmap that GetDiagramImage renders.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using ActiproSoftware.Windows.Controls.Docking;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.UI.Commands;
using Northwoods.GoXam;
using Northwoods.GoXam.Model;
using Northwoods.GoXam.Tool;
using Northwoods.GoXam.Layout;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Clipboard = System.Windows.Clipboard;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Threading;

#endregion

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Represents a UI of a diagram.
	/// </summary>
	internal partial class DiagramUI : NotifyPropertyChanged, IInterfaceScope, System.Windows.IWeakEventListener
	{
		#region Private Methods

		#region Initialization

		/// <summary>
		/// Unhooks the control's own handlers for the save, print and clipboard commands and then
		/// registers this class's handlers. Without the removal, the diagram control's built-in
		/// bindings would keep handling those commands and the handlers registered below would not
		/// take effect for them.
		/// </summary>
		private void initializeCommands()
		{
			// Remove the default commands from the diagram control, since we need to override them.
			var clipboardCommands = new HashSet<ICommand>(new ICommand[]
			{
				System.Windows.Input.ApplicationCommands.SaveAs,
				System.Windows.Input.ApplicationCommands.Print,
				System.Windows.Input.ApplicationCommands.PrintPreview,
				System.Windows.Input.ApplicationCommands.Cut,
				System.Windows.Input.ApplicationCommands.Copy,
				System.Windows.Input.ApplicationCommands.Paste,
			});
			// The loop walks backwards so that RemoveAt only shifts entries that have already been
			// checked; a forward loop would skip the binding that follows each removed one.
			for (int index = mDiagramControl.CommandBindings.Count - 1; index >= 0; index--)
			{
				// The HashSet lookup matches by command instance, so only the six commands listed
				// above are removed and every other built-in binding stays in place.
				if (clipboardCommands.Contains(mDiagramControl.CommandBindings[index].Command))
				{
                    mDiagramControl.CommandBindings.RemoveAt(index);
				}
			}

			//the undo/redo commands operate on the entire project which isn't just the diagram, so use ProjectCommands instead
			mCommandTable.AddCommand(ProjectCommands.Undo, this.canUndo, this.executeUndo);
			mCommandTable.AddCommand(ProjectCommands.Redo, this.canRedo, this.executeRedo);
			mCommandTable.AddCommand(ProjectCommands.UndoTo, this.canUndoTo, this.executeUndoTo);
			mCommandTable.AddCommand(ProjectCommands.RedoTo, this.canRedoTo, this.executeRedoTo);

			mCommandTable.AddCommand(DiagramCommands.CopyEntireDiagram, this.canCopyEntireDiagram, this.executeCopyEntireDiagram);
			mCommandTable.AddCommand(DiagramCommands.SendAsImage, this.canSendAsImage, this.executeSendAsImage);
			mCommandTable.AddCommand(DiagramCommands.DiagramProperties, this.canDiagramProperties, this.executeDiagramProperties);

			mCommandTable.AddCommand(System.Windows.Input.ApplicationCommands.SaveAs, this.canSaveAs, this.executeSaveAs);
			mCommandTable.AddCommand(System.Windows.Input.ApplicationCommands.Print, this.canPrint, this.executePrint);
			mCommandTable.AddCommand(System.Windows.Input.ApplicationCommands.PrintPreview, this.canPrintPreview, this.executePrintPreview);
			mCommandTable.AddCommand(System.Windows.Input.ApplicationCommands.Cut, this.canCut, this.executeCut);
			mCommandTable.AddCommand(System.Windows.Input.ApplicationCommands.Copy, this.canCopy, this.executeCopy);
			mCommandTable.AddCommand(System.Windows.Input.ApplicationCommands.Paste, this.canPaste, this.executePaste);
			mCommandTable.AddCommand(DiagramCommands.FormatPainter, this.canFormatPainter, this.executeFormatPainter);

			mCommandTable.AddCommand(DiagramCommands.BringToFront, this.canBringToFront, this.executeBringToFront);
			mCommandTable.AddCommand(DiagramCommands.BringForward, this.canBringForward, this.executeBringForward);
			mCommandTable.AddCommand(DiagramCommands.SendToBack, this.canSendToBack, this.executeSendToBack);
			mCommandTable.AddCommand(DiagramCommands.SendBackward, this.canSendBackward, this.executeSendBackward);

			// All six alignment commands share one handler pair, which receives the invoking
			// command and can tell them apart from it; the same pattern is used for the three
			// size-matching commands below.
			mCommandTable.AddCommand(DiagramCommands.AlignLefts, this.canAlignParts, this.executeAlignParts);
			mCommandTable.AddCommand(DiagramCommands.AlignCenters, this.canAlignParts, this.executeAlignParts);
			mCommandTable.AddCommand(DiagramCommands.AlignRights, this.canAlignParts, this.executeAlignParts);
			mCommandTable.AddCommand(DiagramCommands.AlignTops, this.canAlignParts, this.executeAlignParts);
			mCommandTable.AddCommand(DiagramCommands.AlignMiddles, this.canAlignParts, this.executeAlignParts);
			mCommandTable.AddCommand(DiagramCommands.AlignBottoms, this.canAlignParts, this.executeAlignParts);

			mCommandTable.AddCommand(DiagramCommands.DistributeHorizontally, this.canDistributeHorizontally, this.executeDistributeHorizontally);
			mCommandTable.AddCommand(DiagramCommands.DistributeVertically, this.canDistributeVertically, this.executeDistributeVertically);

			mCommandTable.AddCommand(DiagramCommands.MakeSameWidth, this.canMakeSameSize, this.executeMakeSameSize);
			mCommandTable.AddCommand(DiagramCommands.MakeSameHeight, this.canMakeSameSize, this.executeMakeSameSize);
			mCommandTable.AddCommand(DiagramCommands.MakeSameSize, this.canMakeSameSize, this.executeMakeSameSize);

			mCommandTable.AddCommand(DiagramCommands.ToggleGridlines, this.canToggleGridlines, this.executeToggleGridlines);
			mCommandTable.AddCommand(DiagramCommands.ToggleSnapToGrid, this.canToggleSnapToGrid, this.executeToggleSnapToGrid);
			mCommandTable.AddCommand(DiagramCommands.ToggleSnaplines, this.canToggleSnaplines, this.executeToggleSnaplines);

			mCommandTable.AddCommand(DiagramCommands.Group, this.canGroup, this.executeGroup);
			mCommandTable.AddCommand(DiagramCommands.Ungroup, this.canUngroup, this.executeUngroup);
			mCommandTable.AddCommand(DiagramCommands.AlignContent, this.canAlignContent, this.executeAlignContent);

			mCommandTable.AddCommand(DiagramCommands.SetFontFamily, this.canSetFontFamily, this.executeSetFontFamily);
			mCommandTable.AddCommand(DiagramCommands.SetFontSize, this.canSetFontSize, this.executeSetFontSize);
			mCommandTable.AddCommand(EditingCommands.ToggleBold, this.canToggleBold, this.executeToggleBold);
			mCommandTable.AddCommand(EditingCommands.ToggleItalic, this.canToggleItalic, this.executeToggleItalic);
			mCommandTable.AddCommand(EditingCommands.ToggleUnderline, this.canToggleUnderline, this.executeToggleUnderline);

			mCommandTable.AddCommand(DiagramCommands.SetCurrentTextColor, this.canSetCurrentTextColor, this.executeSetCurrentTextColor);
			mCommandTable.AddCommand(DiagramCommands.SetSpecificTextColor, this.canSetSpecificTextColor, this.executeSetSpecificTextColor);
			mCommandTable.AddCommand(DiagramCommands.ChooseTextColor, this.canChooseTextColor, this.executeChooseTextColor);

			mCommandTable.AddCommand(DiagramCommands.SetCurrentFillColor, this.canSetCurrentFillColor, this.executeSetCurrentFillColor);
			mCommandTable.AddCommand(DiagramCommands.SetSpecificFillColor, this.canSetSpecificFillColor, this.executeSetSpecificFillColor);
			mCommandTable.AddCommand(DiagramCommands.ChooseFillColor, this.canChooseFillColor, this.executeChooseFillColor);

			mCommandTable.AddCommand(DiagramCommands.SetCurrentOutlineColor, this.canSetCurrentOutlineColor, this.executeSetCurrentOutlineColor);
			mCommandTable.AddCommand(DiagramCommands.SetSpecificOutlineColor, this.canSetSpecificOutlineColor, this.executeSetSpecificOutlineColor);
			mCommandTable.AddCommand(DiagramCommands.ChooseOutlineColor, this.canChooseOutlineColor, this.executeChooseOutlineColor);

			mCommandTable.AddCommand(DiagramCommands.SetLineWeight, this.canSetLineWeight, this.executeSetLineWeight);
			mCommandTable.AddCommand(DiagramCommands.SetLineStyle, this.canSetLineStyle, this.executeSetLineStyle);
			mCommandTable.AddCommand(DiagramCommands.SetLineArrowheads, this.canSetLineArrowheads, this.executeSetLineArrowheads);
			mCommandTable.AddCommand(DiagramCommands.SetLineCurvature, this.canSetLineCurvature, this.executeSetLineCurvature);

			mCommandTable.AddCommand(DiagramCommands.SetShape, this.canSetShape, this.executeSetShape);

			mCommandTable.AddCommand(DiagramCommands.SetOpacity, this.canSetOpacity, this.executeSetOpacity);
			mCommandTable.AddCommand(DiagramCommands.SetValue, this.canSetValue, this.executeSetValue);
			mCommandTable.AddCommand(DiagramCommands.SetImage, this.canSetImage, this.executeSetImage);
			mCommandTable.AddCommand(DiagramCommands.ChooseImage, this.canChooseImage, this.executeChooseImage);
			mCommandTable.AddCommand(DiagramCommands.SizeToImage, this.canSizeToImage, this.executeSizeToImage);
			mCommandTable.AddCommand(DiagramCommands.SetImageSize, this.canSetImageSize, this.executeSetImageSize);
			mCommandTable.AddCommand(DiagramCommands.SetImagePlacement, this.canSetImageAlignment, this.executeSetImageAlignment);
			mCommandTable.AddCommand(DiagramCommands.SetImageFromClipboard, this.canSetImageFromClipboard, this.executeSetImageFromClipboard);

			mCommandTable.AddCommand(DiagramCommands.ToggleSelected, this.canToggleSelected, this.executeToggleSelected);
			mCommandTable.AddCommand(DiagramCommands.ToggleEnabled, this.canToggleEnabled, this.executeToggleEnabled);
			mCommandTable.AddCommand(DiagramCommands.ToggleAutoSize, this.canToggleAutoSize, this.executeToggleAutoSize);

			mCommandTable.AddCommand(DiagramCommands.SetCurrentSecondaryColor, this.canSetCurrentSecondaryColor, this.executeSetCurrentSecondaryColor);
			mCommandTable.AddCommand(DiagramCommands.SetSpecificSecondaryColor, this.canSetSpecificSecondaryColor, this.executeSetSpecificSecondaryColor);
			mCommandTable.AddCommand(DiagramCommands.ChooseSecondaryColor, this.canChooseSecondaryColor, this.executeChooseSecondaryColor);

			mCommandTable.AddCommand(DiagramCommands.Nudge, this.canNudge, this.executeNudge);
			mCommandTable.AddCommand(DiagramCommands.NudgeSize, this.canNudgeSize, this.executeNudgeSize);
		}

		#endregion Initialization

		#region Command execution and availability

		#region Nudging

		/// <summary>
		/// Nudging is offered whenever at least one part is selected, whatever its type.
		/// </summary>
		private bool canNudge(ICommand command, object parameter)
		{
			return Enabled && mDiagramControl.SelectedParts.Count > 0;
		}

		/// <summary>
		/// Moves every selected part by the Point passed as the parameter, treated as a relative
		/// offset; for example (0, -1) shifts each part one unit up. Any other parameter type does
		/// nothing and returns false.
		/// </summary>
		private bool executeNudge(ICommand command, object parameter)
		{
			if (Enabled && mDiagramControl.SelectedParts.Count > 0 && parameter is System.Windows.Point)
			{
				HashSet<object> requiredReroutes = null;
				System.Windows.Point offset = (System.Windows.Point)parameter;
				// All moves run inside one transaction named after the command, so a whole nudge
				// of a multi-part selection is one history step.
				using (ModelTransaction edit = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					foreach (Part part in mDiagramControl.SelectedParts)
					{
						// requiredReroutes starts as null and is passed by ref, so
						// movePartRelative can fill one set shared by every part in the selection.
						movePartRelative(part.Data, offset, ref requiredReroutes);
					}
					if (requiredReroutes != null && requiredReroutes.Count > 0)
						edit.Commit();
				}
				return true;
			}
			return false;
		}

		private bool canNudgeSize(ICommand command, object parameter)
		{
			return Enabled && mDiagramControl.SelectedParts.Count > 0;
		}

		/// <summary>
		/// Resizes every selected part by the Point offset in the same way executeNudge moves them,
		/// using the same shared reroute set and a single named transaction.
		/// </summary>
		private bool executeNudgeSize(ICommand command, object parameter)
		{
			if (Enabled && mDiagramControl.SelectedParts.Count > 0 && parameter is System.Windows.Point)
			{
				HashSet<object> requiredReroutes = null;
				System.Windows.Point offset = (System.Windows.Point)parameter;
				using (ModelTransaction edit = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					foreach (Part part in mDiagramControl.SelectedParts)
					{
						resizePartRelative(part.Data, offset, ref requiredReroutes);
					}
					if (requiredReroutes != null && requiredReroutes.Count > 0)
						edit.Commit();
				}
				return true;
			}
			return false;
		}

		#endregion

		#region Undo/Redo

		/// <summary>
		/// Undo is read from the model's UndoManager, whose history the command registration treats
		/// as covering the whole project, not only this diagram.
		/// </summary>
		private bool canUndo(ICommand command, object parameter)
		{
			return Enabled && mDiagramControl.Model.UndoManager.CanUndo();
		}

		/// <summary>
		/// The Enabled and CanUndo checks are repeated here because a command can be executed
		/// without its can-handler being queried first.
		/// </summary>
		private bool executeUndo(ICommand command, object parameter)
		{
			if (!Enabled) return false;
			UndoManager undoManager = mDiagramControl.Model.UndoManager;
			if (undoManager.CanUndo())
			{
				undoManager.Undo();
				return true;
			}
			return false;
		}

		private bool canRedo(ICommand command, object parameter)
		{
			return Enabled && mDiagramControl.Model.UndoManager.CanRedo();
		}

		private bool executeRedo(ICommand command, object parameter)
		{
			if (!Enabled) return false;
			UndoManager undoManager = mDiagramControl.Model.UndoManager;
			if (undoManager.CanRedo())
			{
				undoManager.Redo();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Enabled only when the parameter is an edit that is in CompoundEdits and at or before
		/// UndoEditIndex, which means it is still undoable. The &gt;= 0 test matters because
		/// IndexOf returns -1 for an unknown edit, and -1 would otherwise pass the &lt;= check.
		/// </summary>
		private bool canUndoTo(ICommand command, object parameter)
		{
			if (Enabled)
			{
				IUndoableEdit specificUndoableEdit = parameter as IUndoableEdit;
				if (specificUndoableEdit != null)
				{
					UndoManager undoManager = mDiagramControl.Model.UndoManager;
					if (undoManager.CanUndo() && undoManager.CompoundEdits.IndexOf(specificUndoableEdit) <= undoManager.UndoEditIndex && undoManager.CompoundEdits.IndexOf(specificUndoableEdit) >= 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool executeUndoTo(ICommand command, object parameter)
		{
			if (!Enabled) return false;
			//Repeat undos until we pass beyond the specified point in history
			IUndoableEdit specificUndoableEdit = parameter as IUndoableEdit;
			if (specificUndoableEdit != null)
			{
				UndoManager undoManager = mDiagramControl.Model.UndoManager;
				// Each Undo moves UndoEditIndex back by one, so the loop stops right after the
				// target itself is undone. With edits [A,B,C,D], UndoEditIndex 3 and target B
				// (index 1), it undoes D, C and B and stops at index 0.
				while (undoManager.CanUndo() && undoManager.CompoundEdits.IndexOf(specificUndoableEdit) <= undoManager.UndoEditIndex && undoManager.CompoundEdits.IndexOf(specificUndoableEdit) >= 0)
				{
					undoManager.Undo();
				}
				// Returns true for any IUndoableEdit parameter, even one not in the history; in
				// that case the loop does not run.
				return true;
			}
			return false;
		}

		/// <summary>
		/// The mirror of canUndoTo: the target must be in CompoundEdits and after UndoEditIndex, so
		/// it is currently undone and can be redone.
		/// </summary>
		private bool canRedoTo(ICommand command, object parameter)
		{
			if (Enabled)
			{
				IUndoableEdit specificUndoableEdit = parameter as IUndoableEdit;
				if (specificUndoableEdit != null)
				{
					UndoManager undoManager = mDiagramControl.Model.UndoManager;
					if (undoManager.CanRedo() && undoManager.CompoundEdits.IndexOf(specificUndoableEdit) > undoManager.UndoEditIndex && undoManager.CompoundEdits.IndexOf(specificUndoableEdit) >= 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool executeRedoTo(ICommand command, object parameter)
		{
			if (!Enabled) return false;
			//Repeat redos until we reach the specified point in history
			IUndoableEdit specificUndoableEdit = parameter as IUndoableEdit;
			if (specificUndoableEdit != null)
			{
				UndoManager undoManager = mDiagramControl.Model.UndoManager;
				// Each Redo moves UndoEditIndex forward, so the loop stops once the target is
				// redone. With [A,B,C,D], UndoEditIndex 0 and target C (index 2), it redoes B and
				// C and leaves D undone.
				while (undoManager.CanRedo() && undoManager.CompoundEdits.IndexOf(specificUndoableEdit) > undoManager.UndoEditIndex && undoManager.CompoundEdits.IndexOf(specificUndoableEdit) >= 0)
				{
					undoManager.Redo();
				}
				return true;
			}
			return false;
		}

		#endregion

		#region Save As, Print, And Export

		private bool canDiagramProperties(ICommand command, object parameter)
		{
			return Enabled;
		}

		/// <summary>
		/// The transaction is opened before the dialog is shown, so changes the dialog makes to the
		/// Diagram are recorded in it; Commit is called only when the dialog returns true.
		/// </summary>
		private bool executeDiagramProperties(ICommand command, object parameter)
		{
			if (Enabled)
			{
				DiagramPropertiesDialog dlg = new DiagramPropertiesDialog(this.Diagram);
				using (ModelTransaction edit = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					if (ShowDialog(dlg) == true)
					{
						edit.Commit();
						// After a confirmed edit, the diagram's settings are copied into the
						// project settings for its type. Any type other than Flowchart goes to
						// MockupSettings.
						if (this.Diagram.DiagramType == Ralbevio.LannoRex.Dna.Diagram.DiagramType.Flowchart)
						{
							this.mContext.ProjectSettings.FlowchartSettings.ReadFrom(this.Diagram);
						}
						else
						{
							this.mContext.ProjectSettings.MockupSettings.ReadFrom(this.Diagram);
						}
					}
				}
				return true;
			}
			return false;
		}

		private bool canCopyEntireDiagram(ICommand command, object parameter)
		{
			return Enabled;
		}

		private bool executeCopyEntireDiagram(ICommand command, object parameter)
		{
			if (Enabled)
			{
				// Renders the whole diagram to a bitmap and puts it on the clipboard as an image,
				// not in the diagram-fragment format that Copy uses.
				Clipboard.SetImage(GetDiagramImage(Diagram, Double.NaN, Double.NaN, Double.NaN, false));
				return true;
			}
			return false;
		}

		private bool canSendAsImage(ICommand command, object parameter)
		{
			return Enabled;
		}

		/// <summary>
		/// Writes the diagram as a PNG to a unique temporary path, then hands the title and that
		/// file to MapiUtility.SendMail.
		/// </summary>
		private bool executeSendAsImage(ICommand command, object parameter)
		{
			if (Enabled)
			{
				try
				{
					// The same formatted title serves as the temporary file's base name and as the
					// mail subject.
					string suggestedTitle = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Diagram_DefaultFileNameFormat, mContext.GetUserVisibleProjectName());
					string filePath = MapiUtility.GetUniqueTempName(string.Format(CultureInfo.InvariantCulture, "{0}.png", suggestedTitle));
					// The stream is closed at the end of the using block, before SendMail runs, so
					// the PNG is fully written and released first.
					using (Stream stream = System.IO.File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						BitmapSource source = GetDiagramImage(Diagram, Double.NaN, Double.NaN, Double.NaN, false);
						PngBitmapEncoder encoder = new PngBitmapEncoder();
						encoder.Frames.Add(BitmapFrame.Create(source));
						encoder.Save(stream);
					}

					// Invoking an empty delegate at Background priority blocks until the
					// dispatcher has processed all queued work of higher priority, letting the UI
					// catch up before SendMail runs.
					Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
					if (!MapiUtility.SendMail(suggestedTitle, filePath))
					{
						// A false result from SendMail is turned into an exception so that it
						// reaches the same catch block and message as the write failures.
						throw new InvalidOperationException(Properties.Resources.SpecCommands_SendEmailError);
					}
				}
				catch (Exception ex)
				{
					// Out-of-memory, thread-abort and stack-overflow exceptions are rethrown;
					// every other exception becomes a message box, and the command still returns
					// true.
					if (ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException || ex is StackOverflowException)
						throw;
					MessageBox(string.Format(CultureInfo.CurrentCulture, Properties.Resources.Document_ExportError, ex.Message));
				}
				return true;
			}
			return false;
		}

		private bool canSaveAs(ICommand command, object parameter)
		{
			return Enabled;
		}

		/// <summary>
		/// Exports the diagram as a PNG to a path the user picks. Returns true once the dialog is
		/// confirmed, even if writing then fails and an error message is shown; returns false on
		/// cancel.
		/// </summary>
		private bool executeSaveAs(ICommand command, object parameter)
		{
			if (Enabled)
			{
				string suggestedTitle = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Diagram_DefaultFileNameFormat, mContext.GetUserVisibleProjectName());
				SaveFileDialog dlg = new SaveFileDialog();
				dlg.Filter = Properties.Resources.Diagram_ExportFilter;
				// DefaultExt supplies ".png" when the user types a name without an extension.
				dlg.DefaultExt = "png";
				dlg.FileName = suggestedTitle;
				if (ShowDialog(dlg) == true)
				{
					try
					{
						// FileMode.Create overwrites an existing file at the chosen path.
						using (Stream stream = System.IO.File.Open(dlg.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
						{
							BitmapSource source = GetDiagramImage(Diagram, Double.NaN, Double.NaN, Double.NaN, false);
							PngBitmapEncoder encoder = new PngBitmapEncoder();
							encoder.Frames.Add(BitmapFrame.Create(source));
							encoder.Save(stream);
						}
					}
					catch (Exception ex)
					{
						if (ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException || ex is StackOverflowException)
							throw;
						MessageBox(string.Format(CultureInfo.CurrentCulture, Properties.Resources.Document_ExportError, ex.Message));
					}
					return true;
				}
			}
			return false;
		}

		private bool canPrint(ICommand command, object parameter)
		{
			return Enabled;
		}

		private bool executePrint(ICommand command, object parameter)
		{
			if (Enabled)
			{
				// Print and PrintPreview pass 300 as the third argument to GetDiagramImage, where
				// export, e-mail and copy pass NaN.
				PrintingHelper.PrintImage(mContext, GetDiagramImage(Diagram, Double.NaN, Double.NaN, 300d, false), true);
			}
			return false;
		}

		private bool canPrintPreview(ICommand command, object parameter)
		{
			return Enabled;
		}

		private bool executePrintPreview(ICommand command, object parameter)
		{
			if (Enabled)
			{
				PrintingHelper.PrintPreviewImage(mContext, GetDiagramImage(Diagram, Double.NaN, Double.NaN, 300d, false), true);
			}
			return false;
		}

		#endregion

		#region Format Painter
		/// <summary>
		/// Besides returning availability, this sets the checkable parameter's IsChecked from
		/// mIsFormatPainting and marks it handled, so a toggle control shows whether painting is
		/// active.
		/// </summary>
		private bool canFormatPainter(ICommand command, object parameter)
		{
			if (Enabled)
			{
				ICheckableCommandParameter checkable = parameter as ICheckableCommandParameter;
				if (checkable != null)
				{
					checkable.IsChecked = mIsFormatPainting;
					checkable.Handled = true;
				}
				// While painting is active the command stays enabled even with nothing selected,
				// so the user can always switch it off.
				return mIsFormatPainting || mDiagramControl.SelectedParts.Count > 0;
			}
			return false;
		}

		private bool executeFormatPainter(ICommand command, object parameter)
		{
			if (Enabled)
			{
				// Each execution flips the painting state: it starts when off and stops when on.
				if (!mIsFormatPainting)
					startFormatPainter();
				else
					StopFormatPainter();
			}
			return false;
		}
		#endregion

		#region Copy And Paste

		private bool canCut(ICommand command, object parameter)
		{
			return Enabled && mDiagramControl.SelectedParts.Count > 0;
		}

		/// <summary>
		/// Deletes the selection only after copyDiagramSelection reports success, so a failed copy
		/// never loses parts.
		/// </summary>
		private bool executeCut(ICommand command, object parameter)
		{
			//If there is text actively being edited, we let the control do standard cut/copy/paste in that case
			if (Enabled && mDiagramControl.CommandHandler.CanCut() && copyDiagramSelection())
			{
				mDiagramControl.CommandHandler.Delete();
			}
			return false;
		}

		private bool canCopy(ICommand command, object parameter)
		{
			return Enabled && mDiagramControl.SelectedParts.Count > 0;
		}

		/// <summary>
		/// CanCopy on the control's command handler is consulted first, so the copy only runs when
		/// the control itself allows copying.
		/// </summary>
		private bool executeCopy(ICommand command, object parameter)
		{
			if (Enabled && mDiagramControl.CommandHandler.CanCopy())
			{
				copyDiagramSelection();
			}
			return false;
		}

		private bool canPaste(ICommand command, object parameter)
		{
			// Paste is offered for either a diagram fragment or an image on the clipboard.
			return Enabled && (Clipboard.ContainsData(DiagramFragmentClipboardDataType) || canPasteImage());
		}

		private bool executePaste(ICommand command, object parameter)
		{
			if (Enabled)
			{
				// An image is checked first, so when the clipboard offers both an image and a
				// fragment, the image is pasted.
				if (canPasteImage())
				{
					BitmapSource imageSource = getImageFromClipboard();
					if (imageSource != null)
					{
						DiagramImage newItem = new DiagramImage(Diagram);
						DiagramItem parentGroup;
						// The position is chosen before the transaction starts; GetNewItemPosition
						// also returns, through parentGroup, a group the new image should belong
						// to, or null.
						newItem.Location = GetNewItemPosition(newItem, out parentGroup).TopLeft;

						// Adding the node, styling it, sizing it, setting its image and linking it
						// to a group all happen in one transaction, so a single undo removes the
						// pasted image.
						using (ModelTransaction edit = mDiagramControl.CreateTransaction(Properties.Resources.Diagram_Edit_PasteImage))
						{
							mDiagramControl.Model.AddNode(newItem);
							mDiagramControl.ApplyAutoStyle(newItem);
							// The size comes from the bitmap's pixel dimensions; a zero dimension
							// falls back to the palette item size. For example, a 640x0 bitmap
							// gives width 640 and height PaletteItemHeight.
							if (imageSource.PixelWidth > 0) newItem.Width = imageSource.PixelWidth;
							else newItem.Width = DiagramWindow.PaletteItemWidth;
							if (imageSource.PixelHeight > 0) newItem.Height = imageSource.PixelHeight;
							else newItem.Height = DiagramWindow.PaletteItemHeight;
							newItem.Image = imageSource;
							if (parentGroup != null)
							{
								// Both sides of the group link are set, the child's ParentGroupId
								// and the group's SubitemIds, so the relation reads the same from
								// either end.
								newItem.ParentGroupId = parentGroup.Id;
								parentGroup.SubitemIds.Add(newItem.Id);
							}
							edit.Commit();
						}
						// Selecting the node for the new data and focusing the control leaves the
						// pasted image selected for further editing.
						Node newNode = mDiagramControl.PartManager.AddNodeForData(newItem, mDiagramControl.Model);
						if (newNode != null)
						{
							mDiagramControl.SelectedPart = newNode;
							mDiagramControl.Focus();
						}
					}
				}
				else if (Clipboard.ContainsData(DiagramFragmentClipboardDataType))
				{
					// The fragment is read as a byte array; clipboard data of any other type gives
					// null and nothing is pasted.
					byte[] fragment = Clipboard.GetData(DiagramFragmentClipboardDataType) as byte[];
					if (fragment != null)
					{
						DiagramFragment f = null;
						try
						{
							// Parsing errors of the listed exception types are caught and leave f
							// null, so malformed fragment data pastes nothing and raises no
							// message.
							f = DiagramFragment.CreateFromData(fragment, Diagram);
						}
						catch (InvalidOperationException)
						{
						}
						catch (XmlException)
						{
						}
						catch (IOException)
						{
						}
						catch (FormatException)
						{
						}
						catch (ArgumentException)
						{
						}
						if (f != null)
						{
							pasteFragment(f);
						}
					}
				}
			}
			return false;
		}
		#endregion

		#endregion

		#endregion
	}
}
