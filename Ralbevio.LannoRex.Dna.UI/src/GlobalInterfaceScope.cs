/*
 * Routes the application-wide commands (new, open, save, close, undo and redo, properties, import,
 * page setup, snapshots, comparisons, generation, help, welcome, options and the comparison
 * toggles) to pairs of callbacks: one decides whether the command may run, the other runs it. The
 * constructor registers every pair once in a CommandTable, and the three interface-scope members
 * only forward to that table. Most handlers gate on a project being loaded and work through the
 * shared ApplicationContext for dialogs, message boxes, opening, saving and the action controller.
 * On each project-opened event the scope swaps its change monitor onto the new project's
 * controller, and Dispose releases whichever monitor is current.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Commands;
using Ralbevio.LannoRex.Dna.UI.Importing;
using Ralbevio.LannoRex.Dna.UI.Properties;
using Microsoft.Win32;

namespace Ralbevio.LannoRex.Dna.UI {
	/// <summary>
	/// Holds the context and the command table for its whole lifetime; only the change monitor is
	/// replaced after construction.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal class GlobalInterfaceScope : IInterfaceScope, IDisposable {
		private ApplicationContext mContext;
		private CommandTable mCommandTable;
		/// <summary>
		/// Null until a project opens, and null again after an open event that leaves no project;
		/// otherwise it watches the current controller.
		/// </summary>
		private ControllerChangeMonitor mSnapshotChangeMonitor;

		/// <summary>
		/// Subscribes to ProjectOpened and then builds the table, so every callback can rely on
		/// mContext being non-null.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public GlobalInterfaceScope(ApplicationContext context) {
			if (context == null) throw new ArgumentNullException("context");

			mContext = context;
			mContext.ProjectOpened += new EventHandler(mContext_ProjectOpened);
			initCommands();
		}

		/// <summary>
		/// Runs on every project open. It disposes the monitor tied to the previous controller
		/// before building a new one on the current controller, and builds one only if a project is
		/// actually present.
		/// </summary>
		private void mContext_ProjectOpened(object sender, EventArgs e) {
			// Handle possible listeners on old project
			if (mSnapshotChangeMonitor != null) {
				mSnapshotChangeMonitor.Dispose();
				mSnapshotChangeMonitor = null;
			}

			// Handle possible listeners on new project
			if (mContext.Project != null) {
				mSnapshotChangeMonitor = new ControllerChangeMonitor(mContext.Controller);
			}
		}

		/// <summary>
		/// These members require the table built in initCommands, which the constructor always
		/// runs.
		/// </summary>
		public bool CanExecuteCommand(ICommand command, object parameter) {
			return mCommandTable.CanExecuteCommand(command, parameter);
		}

		public bool ExecuteCommand(ICommand command, object parameter) {
			return mCommandTable.ExecuteCommand(command, parameter);
		}

		public bool IsFinalInterfaceScope(ICommand command) {
			return mCommandTable.IsFinalInterfaceScope(command);
		}

		/// <summary>
		/// Every command registered in the table; MainWindow binds each one to its command
		/// tunneler, so the routed command reaches this scope when no pane handles it.
		/// </summary>
		public IEnumerable<ICommand> HandledCommands {
			get { return mCommandTable.HandledCommands; }
		}

		/// <summary>
		/// Most callbacks test this first, because mContext.Project and mContext.Controller are
		/// only used while a project is loaded.
		/// </summary>
		private bool Enabled {
			get {
				return (mContext.Project != null);
			}
		}

		/// <summary>
		/// Each execute-callback here returns false when its preconditions fail, and true once it
		/// has acted or shown its dialog, even if the user then cancelled or an error was reported.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void initCommands() {
			mCommandTable = new CommandTable();

			mCommandTable.AddCommand(ApplicationCommands.New,
				new CommandCallback(canNewProject), new CommandCallback(executeNewProject));
			mCommandTable.AddCommand(ApplicationCommands.Open,
				new CommandCallback(canOpen), new CommandCallback(executeOpen));
			mCommandTable.AddCommand(ApplicationCommands.Save,
				new CommandCallback(canSave), new CommandCallback(executeSave));
			mCommandTable.AddCommand(ApplicationCommands.SaveAs,
				new CommandCallback(canSaveAs), new CommandCallback(executeSaveAs));
			mCommandTable.AddCommand(ApplicationCommands.Close,
				new CommandCallback(canClose), new CommandCallback(executeClose));

			mCommandTable.AddCommand(ApplicationCommands.Help,
				new CommandCallback(canHelp), new CommandCallback(executeHelp));
			mCommandTable.AddCommand(UICommands.OpenWelcomeDialog,
				new CommandCallback(canWelcome), new CommandCallback(executeWelcome));

			// Guarded only by the license check, so it works with no project open.
			mCommandTable.AddCommand(OnlineReviewCommands.ConfigService,
				new CommandCallback(canConfigService), new CommandCallback(executeConfigService));

			// Exit, help, welcome, application options and style management need neither a project
			// nor a license check.
			mCommandTable.AddCommand(ProjectCommands.Exit,
				new CommandCallback(canExit), new CommandCallback(executeExit));

			mCommandTable.AddCommand(ApplicationCommands.Properties,
				new CommandCallback(canApplicationProperties), new CommandCallback(executeApplicationProperties));
			mCommandTable.AddCommand(ProjectCommands.Properties,
				new CommandCallback(canProjectProperties), new CommandCallback(executeProjectProperties));
			mCommandTable.AddCommand(ProjectCommands.EditCustomProperties,
				new CommandCallback(canProjectProperties), new CommandCallback(executeEditCustomProperties));
			mCommandTable.AddCommand(ProjectCommands.FlatRequirements,
				new CommandCallback(canProjectProperties), new CommandCallback(executeFlatRequirements));
			mCommandTable.AddCommand(ProjectCommands.GlobalRequirementSearch,
				new CommandCallback(canGlobalRequirementSearch), new CommandCallback(executeGlobalRequirementSearch));

			mCommandTable.AddCommand(ProjectCommands.Undo,
				new CommandCallback(canUndo), new CommandCallback(executeUndo));
			mCommandTable.AddCommand(ProjectCommands.Redo,
				new CommandCallback(canRedo), new CommandCallback(executeRedo));
			mCommandTable.AddCommand(ProjectCommands.UndoTo,
				new CommandCallback(canUndoTo), new CommandCallback(executeUndoTo));
			mCommandTable.AddCommand(ProjectCommands.RedoTo,
				new CommandCallback(canRedoTo), new CommandCallback(executeRedoTo));

			mCommandTable.AddCommand(SpecCommands.Generate,
				new CommandCallback(canGenerate), new CommandCallback(executeGenerate));
			mCommandTable.AddCommand(SpecCommands.SpecOptions,
				new CommandCallback(canSpecOptions), new CommandCallback(executeSpecOptions));
			mCommandTable.AddCommand(SpecCommands.CustomizeText,
				new CommandCallback(canCustomizeText), new CommandCallback(executeCustomizeText));

			mCommandTable.AddCommand(SpecCommands.GenerateComparison,
				new CommandCallback(canGenerateComparison), new CommandCallback(executeGenerateComparison));
			mCommandTable.AddCommand(SpecCommands.TakeSnapshot,
				new CommandCallback(canTakeSnapshot), new CommandCallback(executeTakeSnapshot));
			mCommandTable.AddCommand(SpecCommands.ToggleIncludeComparisonChangeLog,
				new CommandCallback(canToggleIncludeComparisonChangeLog), new CommandCallback(executeToggleIncludeComparisonChangeLog));
			mCommandTable.AddCommand(SpecCommands.ToggleIncludeDeletedTextInComparison,
				new CommandCallback(canToggleIncludeDeletedTextInComparison), new CommandCallback(executeToggleIncludeDeletedTextInComparison));
			mCommandTable.AddCommand(SpecCommands.ToggleChangedRequirementsInComparison,
				new CommandCallback(canToggleChangedRequirementsInComparison), new CommandCallback(executeToggleChangedRequirementsInComparison));

			mCommandTable.AddCommand(DocumentCommands.PageSetup,
				new CommandCallback(canPageSetup), new CommandCallback(executePageSetup));
			mCommandTable.AddCommand(DocumentCommands.RequirementReportPageSetup,
				new CommandCallback(canRequirementReportPageSetup), new CommandCallback(executeRequirementReportPageSetup));

			mCommandTable.AddCommand(ProjectCommands.Import,
				new CommandCallback(canImport), new CommandCallback(executeImport));
			mCommandTable.AddCommand(ProjectCommands.ImportSetup,
				new CommandCallback(canImportSetup), new CommandCallback(executeImportSetup));

			mCommandTable.AddCommand(GridCommands.ManageGridSetups,
				new CommandCallback(canManageGridSetups), new CommandCallback(executeManageGridSetups));

			mCommandTable.AddCommand(DocumentCommands.ManageStyles,
				new CommandCallback(canManageStyles), new CommandCallback(executeManageStyles));
		}

		private bool canUndo(ICommand command, object parameter) {
			// The short-circuit keeps Controller from being read while no project is loaded.
			return Enabled && mContext.Controller.CanUndo;
		}

		private bool executeUndo(ICommand command, object parameter) {
			// The conditions are checked again here instead of trusting that the can-callback ran
			// first.
			if (!Enabled) return false;

			ActionController controller = mContext.Controller;
			if (controller.CanUndo) {
				controller.Undo();
				return true;
			}

			return false;
		}

		private bool canRedo(ICommand command, object parameter) {
			return Enabled && mContext.Controller.CanRedo;
		}

		private bool executeRedo(ICommand command, object parameter) {
			if (!Enabled) return false;

			ActionController controller = mContext.Controller;
			if (controller.CanRedo) {
				controller.Redo();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Undo-to targets an action already applied: its journal index must be at or below
		/// CurrentActionIndex. For example, with journal entries 0 to 4 and a current index of 2,
		/// actions 0, 1 and 2 qualify and 3 does not.
		/// </summary>
		private bool canUndoTo(ICommand command, object parameter) {
			if (Enabled) {
				ISystemAction action = (parameter as ISystemAction);
				if (action != null) {
					ActionController controller = mContext.Controller;
					if (controller.CanUndo && (controller.ActionJournal.IndexOf(action) <= controller.CurrentActionIndex)) return true;
				}
			}
			return false;
		}

		private bool executeUndoTo(ICommand command, object parameter) {
			if (!Enabled) return false;

			ISystemAction action = (parameter as ISystemAction);
			if (action != null) {
				ActionController controller = mContext.Controller;
				// Repeats the journal test so a direct invocation cannot undo to an action that is
				// not applied.
				if (controller.CanUndo && (controller.ActionJournal.IndexOf(action) <= controller.CurrentActionIndex)) {
					controller.UndoTo(action);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Redo-to targets an undone action, whose index is strictly above CurrentActionIndex. With
		/// the same journal and index 2, only actions 3 and 4 qualify, so the undo and redo
		/// conditions never overlap.
		/// </summary>
		private bool canRedoTo(ICommand command, object parameter) {
			if (Enabled) {
				ISystemAction action = (parameter as ISystemAction);
				if (action != null) {
					ActionController controller = mContext.Controller;
					if (controller.CanRedo && (controller.ActionJournal.IndexOf(action) > controller.CurrentActionIndex)) return true;
				}
			}
			return false;

		}

		private bool executeRedoTo(ICommand command, object parameter) {
			if (!Enabled) return false;

			ISystemAction action = (parameter as ISystemAction);
			if (action != null) {
				ActionController controller = mContext.Controller;
				// Same strict test as canRedoTo, rechecked at execution time.
				if (controller.CanRedo && (controller.ActionJournal.IndexOf(action) > controller.CurrentActionIndex)) {
					controller.RedoTo(action);
					return true;
				}
			}

			return false;
		}

		private bool canManageGridSetups(ICommand command, object parameter) {
			return Enabled;

		}

		private bool executeManageGridSetups(ICommand command, object parameter) {
			if (Enabled) {
				mContext.ShowDialog(
					new GridSetupsDialog(mContext)
				);

				return true;
			}
			return false;
		}

		/// <summary>
		/// Enabled by any non-empty string parameter alone; the loaded-project check is not applied
		/// here.
		/// </summary>
		private bool canGlobalRequirementSearch(ICommand command, object parameter) {
			string reqId = (parameter as string);
			return !string.IsNullOrEmpty(reqId);
		}

		private bool executeGlobalRequirementSearch(ICommand command, object parameter) {
			string reqId = (parameter as string);
			if (!string.IsNullOrEmpty(reqId)) {
				// The search runs through the content pane manager with the given requirement id.
				NavigationUtility.SearchRequirements(mContext.ContentPaneManager, reqId);

				return true;
			}

			return false;
		}

		private bool canNewProject(ICommand command, object parameter) {
			return LicenseUtility.CanOperate;
		}

		/// <summary>
		/// The current project is closed first; if CloseProject returns false, no new project is
		/// created and the command returns false.
		/// </summary>
		private bool executeNewProject(ICommand command, object parameter) {
			if (!LicenseUtility.CanOperate) return false;
			if (mContext.CloseProject()) {
				string templateFile = (parameter as string);
				// When no template path is passed, Template.dna in the directory of the executing
				// assembly is used.
				if (string.IsNullOrEmpty(templateFile)) templateFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Template.dna");

				Exception ex;
				// Any exception from the template open is dropped here; only the success flag
				// becomes the command's result.
				return mContext.TryOpenProjectFromTemplate(templateFile, true, false, out ex);
			}
			return false;
		}

		private bool canOpen(ICommand command, object parameter) {
			return LicenseUtility.CanOperate;
		}

		/// <summary>
		/// The parameter can be a path string, a document reference from the document-management
		/// list, or anything else, in which case an open-file dialog prefilled with the current
		/// project file is shown.
		/// </summary>
		private bool executeOpen(ICommand command, object parameter) {
			if (!LicenseUtility.CanOperate) return false;

			// Determine project file name
			string fileName = (parameter as string);
			if (fileName == null) {
				ActiproSoftware.Windows.DocumentManagement.IDocumentReference documentReference = (parameter as ActiproSoftware.Windows.DocumentManagement.IDocumentReference);
				if (documentReference != null) {
					fileName = documentReference.Location.OriginalString;
				}
				else {
					OpenFileDialog dialog = new OpenFileDialog();
					dialog.FileName = mContext.ProjectFileName;
					dialog.Filter = Resources.File_ProjectDialogFilter;
					// If the dialog is cancelled, fileName stays null and the method falls through
					// to return false.
					if (dialog.ShowDialog() == true) fileName = dialog.FileName;
				}
			}

			// Open project file, if any
			if (!string.IsNullOrEmpty(fileName)) {
				Exception ex;
				// The openability check is skipped when the chosen file is the project already
				// loaded. Paths are compared as full paths so that, for example, "proj.dna" and
				// "C:\work\proj.dna" match when the working directory is C:\work.
				if (string.IsNullOrEmpty(mContext.ProjectFileName) || (Path.GetFullPath(fileName) != Path.GetFullPath(mContext.ProjectFileName))) {
					if (!ApplicationContext.CanOpenFile(fileName, out ex)) {
						mContext.MessageBox(string.Format(CultureInfo.CurrentCulture, Resources.Project_ErrorOpening, ex.Message), Resources.DialogTitle);
						// Returns true because the failure was already reported to the user.
						return true;
					}
				}

				// Try open auto save file, if any
				ex = null;
				// A non-empty result is the path of an auto-save copy found for this file.
				string autoSaveFileName = mContext.CheckAutoSave(fileName);
				if (!string.IsNullOrEmpty(autoSaveFileName)) {
					if (mContext.MessageBox(Resources.Project_OpenAutoSavePrompt, Resources.DialogTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes) {
						// On Yes the auto-save copy is opened through the template path. A failure
						// is reported only when an exception came back; a false result with no
						// exception stays silent.
						if (!mContext.TryOpenProjectFromTemplate(autoSaveFileName, false, true, out ex) && ex != null) {
							mContext.MessageBox(string.Format(CultureInfo.CurrentCulture, Resources.Project_ErrorOpening, ex.Message), Resources.DialogTitle);
						}
						else if (mContext.Project != null) {
							// Forced dirty so the recovered content is not treated as matching the
							// file on disk.
							mContext.ForceDirty();
						}
					}
					else {
						// On No the user is told which auto-save file is being ignored, and then
						// the original file is opened.
						mContext.MessageBox(string.Format(CultureInfo.CurrentCulture, Resources.Project_IgnoreAutoSavePromptFormat, autoSaveFileName), Resources.DialogTitle);
						if (!mContext.TryOpenProjectFile(fileName, out ex)) {
							if (ex != null) mContext.MessageBox(string.Format(CultureInfo.CurrentCulture, Resources.Project_ErrorOpening, ex.Message), Resources.DialogTitle);
						}
					}
				}
				else if (!mContext.TryOpenProjectFile(fileName, out ex)) {
					if (ex != null) mContext.MessageBox(string.Format(CultureInfo.CurrentCulture, Resources.Project_ErrorOpening, ex.Message), Resources.DialogTitle);
				}

				// Once a file name was chosen the command counts as handled, whether or not
				// opening succeeded, since failures were already shown.
				return true;
			}
			return false;
		}

		private bool canProjectProperties(ICommand command, object parameter) {
			return (mContext.Project != null);
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		private bool executeProjectProperties(ICommand command, object parameter) {
			// Unlike most handlers, this does not recheck for a project; it relies on
			// canProjectProperties having been consulted.
			ProjectPropertiesDialog dialog = new ProjectPropertiesDialog(mContext);
			mContext.ShowDialog(dialog, Resources.Project_EditProperties);
			return true;
		}

		/// <summary>
		/// Opens the project properties dialog on its custom properties tab, as the info pane's
		/// define button does.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		private bool executeEditCustomProperties(ICommand command, object parameter) {
			if (!Enabled) return false;

			ProjectPropertiesDialog dialog = new ProjectPropertiesDialog(mContext);
			dialog.SelectCustomPropertiesTab();
			mContext.ShowDialog(dialog, Resources.Project_EditProperties);
			return true;
		}

		/// <summary>
		/// Shows the grid of every requirement of the project, the pane MainWindow opens with each
		/// project, reusing it when it is still open.
		/// </summary>
		private bool executeFlatRequirements(ICommand command, object parameter) {
			if (!Enabled) return false;

			mContext.ContentPaneManager.ShowPane(new CategoryGridPaneCreator(null, null));
			return true;
		}

		private bool canClose(ICommand command, object parameter) {
			return (mContext.Project != null);
		}

		private bool executeClose(ICommand command, object parameter) {
			// The command's result is CloseProject's result, so a refused close reports false.
			return mContext.CloseProject();
		}

		private bool canHelp(ICommand command, object parameter) {
			return true;
		}

		private bool executeHelp(ICommand command, object parameter) {
			// The compiled help file sits beside the executing assembly and opens at its table of
			// contents, with the desktop window as its parent.
			string compiledHelpFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "LannoRex.Dna.chm");
			NativeMethods.HtmlHelp(NativeMethods.GetDesktopWindow(), compiledHelpFile, NativeMethods.HtmlHelpCommand.DisplayTableOfContents, null);
			return true;

		}

		private bool canWelcome(ICommand command, object parameter) {
			return true;
		}

		/// <summary>
		/// The welcome dialog is always shown; the example project is opened only if the dialog
		/// asks for it when it closes.
		/// </summary>
		private bool executeWelcome(ICommand command, object parameter) {
			Welcome welcomeDialog = new Welcome();
			mContext.ShowDialog(welcomeDialog);

			// Open sample project, if requested
			if (welcomeDialog.OpenExampleAfterClose) {
				string tempFileName = null;
				Exception ex = null;
				bool ret = false;
				try {
					// GetTempFileName already creates an empty file, which is why the finally
					// block deletes it whenever a name was obtained, even if writing fails.
					tempFileName = Path.GetTempFileName();
					try {
						File.WriteAllBytes(tempFileName, Resources.Example_Project);
					}
					catch (ArgumentException e) { ex = e; }
					catch (IOException e) { ex = e; }
					catch (System.NotSupportedException e) { ex = e; }
					catch (UnauthorizedAccessException e) { ex = e; }
					catch (SecurityException e) { ex = e; }

					// Opened through the template path, so the example does not become tied to the
					// temporary file name.
					if (ex == null) ret = mContext.TryOpenProjectFromTemplate(tempFileName, false, false, out ex);
				}
				finally {
					if (tempFileName != null) {
						try {
							File.Delete(tempFileName);
						}
						catch (ArgumentException e) { ex = e; }
						catch (IOException e) { ex = e; }
						catch (System.NotSupportedException e) { ex = e; }
						catch (UnauthorizedAccessException e) { ex = e; }
					}
				}
				// An error message appears only when the open failed and an exception was recorded
				// by the open or by the cleanup.
				if (ex != null && !ret) mContext.MessageBox(string.Format(CultureInfo.CurrentCulture, Resources.Project_ErrorOpening, ex.Message));
			}
			return true;
		}

		private bool canSave(ICommand command, object parameter) {
			return Enabled;
		}

		/// <summary>
		/// A project that has never been saved has no file name, so it falls back to the Save As
		/// prompt; cancelling that prompt returns false.
		/// </summary>
		private bool executeSave(ICommand command, object parameter) {
			string fileName = mContext.ProjectFileName;
			if (string.IsNullOrEmpty(fileName)) {
				if (!tryGetProjectFileName(out fileName)) return false;
			}

			Exception ex;
			if (!mContext.TrySaveProject(fileName, out ex)) {
				if (ex != null) mContext.MessageBox(string.Format(CultureInfo.CurrentCulture, Resources.Project_ErrorSaving, ex.Message), Resources.DialogTitle);
			}

			// Returns true even when saving failed, because the error was already shown.
			return true;
		}

		private bool canSaveAs(ICommand command, object parameter) {
			return Enabled;
		}

		/// <summary>
		/// Always asks for a name, even if the project already has one.
		/// </summary>
		private bool executeSaveAs(ICommand command, object parameter) {
			string fileName;
			if (!tryGetProjectFileName(out fileName)) return false;

			Exception ex;
			if (!mContext.TrySaveProject(fileName, out ex)) {
				if (ex != null) mContext.MessageBox(string.Format(CultureInfo.CurrentCulture, Resources.Project_ErrorSaving, ex.Message), Resources.DialogTitle);
			}

			return true;
		}

		/// <summary>
		/// Shows a save dialog that defaults to the dna extension and is prefilled with the current
		/// project file. The file name is null and the result false when the user cancels.
		/// </summary>
		private bool tryGetProjectFileName(out string fileName) {
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = Resources.File_ProjectDialogFilter;
			dialog.ValidateNames = true;
			dialog.DefaultExt = "dna";
			if (!string.IsNullOrEmpty(mContext.ProjectFileName)) dialog.FileName = mContext.ProjectFileName;
			if (dialog.ShowDialog() == true) {
				fileName = dialog.FileName;
				return true;
			}
			else {
				fileName = null;
				return false;
			}
		}

		private bool canConfigService(ICommand command, object parameter) {
			return LicenseUtility.CanOperate;
		}

		private bool executeConfigService(ICommand command, object parameter) {
			OrsConfigDialog configDialog = new OrsConfigDialog(mContext);
			mContext.ShowDialog(configDialog);
			return true;
		}

		private bool canExit(ICommand command, object parameter) {
			return true;
		}

		/// <summary>
		/// The main window is closed only after the project closed successfully, so refusing the
		/// close keeps the application running.
		/// </summary>
		private bool executeExit(ICommand command, object parameter) {
			if (mContext.CloseProject()) {
				Application.Current.MainWindow.Close();
				return true;
			}
			else {
				return false;
			}
		}

		private bool canApplicationProperties(ICommand command, object parameter) {
			return true;
		}

		private bool executeApplicationProperties(ICommand command, object parameter) {
			OptionsWindow dialog = new OptionsWindow(mContext);
			mContext.ShowDialog(dialog);
			return true;
		}

		private bool canPageSetup(ICommand command, object parameter) {
			return Enabled;
		}

		/// <summary>
		/// Loops until the user cancels or the new setup is accepted. If the page-setup action
		/// throws ArgumentException, its message is shown and the dialog reopens seeded with the
		/// rejected values so they can be corrected.
		/// </summary>
		private bool executePageSetup(ICommand command, object parameter) {
			if (!Enabled) return false;

			PageSetupInfo currentPageSetup = mContext.Project.PageSetup;
			bool doContinue = false;
			while (!doContinue) {
				PageSetupDialog dialog = new PageSetupDialog(currentPageSetup);
				if (mContext.ShowDialog(dialog) == true) {
					currentPageSetup = dialog.PageSetup;
					try {
						// Applied as an action through the controller rather than by setting the
						// project property directly.
						mContext.Controller.Execute(ProjectActions.PageSetup(currentPageSetup));
						doContinue = true;
					}
					catch (ArgumentException ex) { mContext.MessageBox(ex.Message); }
				}
				else {
					doContinue = true;
				}
			}
			// Returns true on cancel as well as on success.
			return true;
		}

		private bool canRequirementReportPageSetup(ICommand command, object parameter) {
			return Enabled;
		}

		/// <summary>
		/// Same retry loop as executePageSetup, applied to the report page setup through its own
		/// action.
		/// </summary>
		private bool executeRequirementReportPageSetup(ICommand command, object parameter) {
			if (!Enabled) return false;

			PageSetupInfo currentPageSetup = mContext.Project.ReportPageSetup;
			bool doContinue = false;
			while (!doContinue) {
				PageSetupDialog dialog = new PageSetupDialog(currentPageSetup);
				if (mContext.ShowDialog(dialog) == true) {
					currentPageSetup = dialog.PageSetup;
					try {
						mContext.Controller.Execute(ProjectActions.ReportPageSetup(currentPageSetup));
						doContinue = true;
					}
					catch (ArgumentException ex) { mContext.MessageBox(ex.Message); }
				}
				else {
					doContinue = true;
				}
			}
			return true;
		}

			private bool canImport(ICommand command, object parameter) {
			// Import also needs project settings, because the stored importer lives there.
			return Enabled && mContext.ProjectSettings != null;
		}

		private bool executeImport(ICommand command, object parameter) {
			if (Enabled && mContext.ProjectSettings != null) {
				// With no stored importer the setup wizard runs first; otherwise the stored
				// importer runs again, reading fresh data from its source.
				if (mContext.ProjectSettings.Importer == null) setupImport(false);
				else import(true);
				return true;
			}
			return false;
		}

		private bool canImportSetup(ICommand command, object parameter) {
			return Enabled && mContext.ProjectSettings != null;
		}

		private bool executeImportSetup(ICommand command, object parameter) {
			if (Enabled && mContext.ProjectSettings != null) {
				setupImport(false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// startFromMapping opens the wizard at the mapping page, which is used after a column
		/// mismatch; otherwise it starts at source selection.
		/// </summary>
		private void setupImport(bool startFromMapping) {
			ImportInfoPage page;
			if (startFromMapping) page = new MappingPage(mContext);
			else page = new SourceSelectPage(mContext);
			WizardDialog dialog = new WizardDialog(page, Resources.Import_WizardTitle, @"Images\Commands\Import32.png");

			// On OK the importer is tagged with the current project's id, and one clone is stored
			// in the project settings and another as the last used importer.
			if (mContext.ShowDialog(dialog) == true) {
				Importer importer = page.Importer;
				importer.Mapper.OriginalProjectId = mContext.Project.Id;
				mContext.ProjectSettings.Importer = importer.Clone();
				Settings.Default.LastUsedImporter = importer.Clone();

				if (page.PerformImport) {
					// If the wizard's source already finished reading without error or
					// cancellation, that data is copied into the stored importer and the import
					// skips re-reading; otherwise the import reads from the source again.
					if (page.Importer.Source.IsFinished && page.Importer.Source.Error == null && !page.Importer.Source.IsCanceled) {
						mContext.ProjectSettings.Importer.ReadDataFromSource(page.Importer.Source);
						import(false);
					}
					else import(true);
				}
			}
		}

		/// <summary>
		/// The operation is started before the modal progress dialog opens, so the dialog shows
		/// work already running. Results are shown only when the operation finished without error
		/// or cancellation and produced a result.
		/// </summary>
		private void import(bool readFromSource) {
			ImportOperation operation = new ImportOperation(mContext.ProjectSettings.Importer, readFromSource, mContext.Project);
			ProgressDialog pd = new ProgressDialog(operation, Resources.Import_ProgressDialog_Title);
			operation.StartAsync();
			mContext.ShowDialog(pd);
			if (operation.IsFinished && operation.Error == null && !operation.IsCanceled && operation.Result != null) {
				ImportResultDialog resultDialog = new ImportResultDialog(mContext.ProjectSettings.Importer, operation.Result);
				mContext.ShowDialog(resultDialog);
			}
			else if (operation.Error != null) {
				// A column mismatch reopens the wizard at the mapping page. Since setupImport may
				// call import again, this repeats until the user cancels the wizard or the columns
				// match.
				if (operation.Error is SourceToMappingColumnMismatchException) {
					mContext.MessageBox(Resources.Import_ColumnMismatchWarning);
					setupImport(true);
				}
				else mContext.MessageBox(string.Format(CultureInfo.CurrentCulture, Resources.Import_Error_MessageFormat, operation.Error.Message));
			}
		}

		private bool canManageStyles(ICommand command, object parameter) {
			return true;
		}

		private bool executeManageStyles(ICommand command, object parameter) {
			StyleUtility.ShowStyleDialog(mContext);
			return true;
		}

		private bool canGenerate(ICommand command, object parameter) {
			return Enabled && mContext.SpecOptions != null;
		}

		private bool executeGenerate(ICommand command, object parameter) {
			if (Enabled && mContext.SpecOptions != null) {
				// Opens the generated specification pane; generation requires spec options as well
				// as a project.
				mContext.ContentPaneManager.ShowPane(new SpecDocumentPaneCreator(null));
				return true;
			}
			return false;
		}

		private bool canSpecOptions(ICommand command, object parameter) {
			return Enabled && mContext.DirectProjectSettings != null;
		}

		private bool executeSpecOptions(ICommand command, object parameter) {
			if (Enabled && mContext.DirectProjectSettings != null) {
				mContext.ShowDialog(
					new SpecOptionsDialog(mContext)
				);
				return true;
			}
			return false;
		}

		private bool canCustomizeText(ICommand command, object parameter) {
			return Enabled && mContext.DirectProjectSettings != null;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		private bool executeCustomizeText(ICommand command, object parameter) {
			if (Enabled && mContext.DirectProjectSettings != null) {
				mContext.ShowDialog(
					new CustomTextDialog(mContext)
				);
				return true;
			}
			return false;
		}

		private bool canGenerateComparison(ICommand command, object parameter) {
			// Relies on Enabled short-circuiting before Snapshots is read; at least one snapshot
			// must exist to compare against.
			return Enabled && (mContext.Project.Snapshots.Count > 0);
		}

		private bool executeGenerateComparison(ICommand command, object parameter) {
			if (Enabled && (mContext.Project.Snapshots.Count > 0)) {
				ComparisonDialog dialog = new ComparisonDialog(mContext, null, true);
				if (mContext.ShowDialog(dialog) == true) {
					// Passes the chosen snapshot's id, or null when the dialog returned no
					// snapshot.
					mContext.ContentPaneManager.ShowPane(new ComparisonSpecDocumentPaneCreator(null, (dialog.ComparisonSnapshot != null ? dialog.ComparisonSnapshot.Id : (long?)null)));
				}
				return true;
			}
			return false;
		}

		private bool canTakeSnapshot(ICommand command, object parameter) {
			return Enabled;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		private bool executeTakeSnapshot(ICommand command, object parameter) {
			if (Enabled) {
				NewSnapshotDialog dialog = new NewSnapshotDialog();
				if (mContext.ShowDialog(dialog) == true) {
					string name = dialog.editor.SnapshotName;
					string comment = dialog.editor.SnapshotComment;

					mContext.RequestProjectUpdate();
					mContext.Project.CreateSnapshot(name, comment);
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Shared by the three comparison toggles. When the parameter is a checkable ribbon
		/// parameter, it receives the current value and is marked handled so the button shows the
		/// right state. Any other parameter still yields true once check passes.
		/// </summary>
		private static bool canToggle(object parameter, Func<bool> check, Func<bool> getCurrentValue) {
			if (!check()) return false;

			ICheckableCommandParameter checkableParameter = (parameter as ICheckableCommandParameter);
			if (checkableParameter != null) {
				checkableParameter.IsChecked = getCurrentValue();
				checkableParameter.Handled = true;
			}

			return true;
		}

		/// <summary>
		/// updateValue flips the option and returns the new value. For example, an option that was
		/// false becomes true, and the checkable parameter is then set to checked.
		/// </summary>
		private static bool executeToggle(object parameter, Func<bool> check, Func<bool> updateValue) {
			if (!check()) return false;

			bool isChecked = updateValue();

			ICheckableCommandParameter checkableParameter = (parameter as ICheckableCommandParameter);
			if (checkableParameter != null) {
				checkableParameter.IsChecked = isChecked;
				checkableParameter.Handled = true;
			}

			return true;
		}

		private bool canToggleIncludeComparisonChangeLog(ICommand command, object parameter) {
			// The lambdas read SpecOptions at call time, so they follow the project currently
			// loaded.
			return canToggle(parameter, delegate { return (mContext.SpecOptions != null); }, delegate { return mContext.SpecOptions.IncludeComparisonChangeLog; });
		}

		private bool executeToggleIncludeComparisonChangeLog(ICommand command, object parameter) {
			return executeToggle(parameter, delegate { return (mContext.SpecOptions != null); }, delegate { return mContext.SpecOptions.IncludeComparisonChangeLog = !mContext.SpecOptions.IncludeComparisonChangeLog; });
		}

		private bool canToggleIncludeDeletedTextInComparison(ICommand command, object parameter) {
			return canToggle(parameter, delegate { return (mContext.SpecOptions != null); }, delegate { return mContext.SpecOptions.IncludeDeletedTextInComparison; });
		}

		private bool executeToggleIncludeDeletedTextInComparison(ICommand command, object parameter) {
			return executeToggle(parameter, delegate { return (mContext.SpecOptions != null); }, delegate { return mContext.SpecOptions.IncludeDeletedTextInComparison = !mContext.SpecOptions.IncludeDeletedTextInComparison; });
		}

		private bool canToggleChangedRequirementsInComparison(ICommand command, object parameter) {
			return canToggle(parameter, delegate { return (mContext.SpecOptions != null); }, delegate { return mContext.SpecOptions.IncludeChangedRequirementsInComparison; });
		}

		private bool executeToggleChangedRequirementsInComparison(ICommand command, object parameter) {
			return executeToggle(parameter, delegate { return (mContext.SpecOptions != null); }, delegate { return mContext.SpecOptions.IncludeChangedRequirementsInComparison = !mContext.SpecOptions.IncludeChangedRequirementsInComparison; });
		}

		#region IDisposable Members

		/// <summary>
		/// Releases the change monitor and the project-opened subscription; the command table and
		/// the context are left as they are.
		/// </summary>
		public void Dispose() {
			mContext.ProjectOpened -= new EventHandler(mContext_ProjectOpened);
			if (mSnapshotChangeMonitor != null) {
				mSnapshotChangeMonitor.Dispose();
				mSnapshotChangeMonitor = null;
			}

			// No unmanaged resources, suppress finalization to minimize garbage collection
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
