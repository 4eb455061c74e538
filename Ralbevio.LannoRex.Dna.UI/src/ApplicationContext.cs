/*
 * Holds the single open project of the desktop tool together with its file storage, its
 * per-project settings and a hidden auto-save copy, and swaps all of them as one unit whenever a
 * project is opened, saved under a new name or closed. Every change of project goes through
 * setProjectCore, which clears the old undo journal and then calls setStorage, resetAutoSave and
 * resetSettings in that order, because auto-save needs the new storage's name and settings are
 * read from that storage. Settings travel as XML annotations inside the storage, and a
 * DispatcherTimer writes the project and its settings to the auto-save copy. The nested
 * WindowManager hides tool windows around every modal dialog and message box and can wrap a
 * dialog's edits in one undoable transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Security;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Central state object. It raises property-change notifications for Project, Controller,
	/// Storage, ProjectFileName, IsProjectChanged and the three settings objects whenever the open
	/// project or its storage is swapped.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public sealed class ApplicationContext : NotifyPropertyChanged, IWeakEventListener, IDisposable
	{
		#region Constants

		/// <summary>
		/// Bounds of the auto-save interval, in minutes. setAutoSaveInterval itself only applies a
		/// floor of 1 with a literal rather than these constants.
		/// </summary>
		internal const int AutoSaveTimerMinimumInterval = 1;
		internal const int AutoSaveTimerMaximumInterval = 60;
		/// <summary>
		/// Clamp range for the undo journal. In limitActionJournalSize a setting of 5 becomes 10
		/// and a setting of 5000 becomes 1000.
		/// </summary>
		internal const int MinimumEditHistory = 10;
		internal const int MaximumEditHistory = 1000;
		/// <summary>
		/// Annotation keys under which the three settings objects are stored as XML bytes inside
		/// the project storage.
		/// </summary>
		private const string AutoProjectSettingsKey = "Ralbevio.LannoRex.Dna.UI.ProjectSettings";
		private const string SpecOptionsKey = "Ralbevio.LannoRex.Dna.UI.SpecOptions";
		/// <summary>
		/// Written only when saveSettings runs with saveExplicit true, that is on explicit saves
		/// and auto-saves, never when a project is closed.
		/// </summary>
		private const string DirectProjectSettingsKey = "Ralbevio.LannoRex.Dna.UI.ProjectSettings2";

		#endregion

		#region Fields

		/// <summary>
		/// Null until a project is loaded from or saved to a file. Projects opened from templates
		/// or from memory have no storage and are treated as unsaved.
		/// </summary>
		private IContentPaneManager mContentPaneManager;
		private GlobalInterfaceScope mGlobalScope;
		private Project mProject;
		private ProjectStorage mStorage;
		/// <summary>
		/// Separate hidden storage that auto-save writes to. Only present while a project is open,
		/// auto-save is enabled and its set-up succeeded.
		/// </summary>
		private ProjectStorage mAutoSaveStorage;
		private DispatcherTimer mAutoSaveTimer;
		/// <summary>
		/// Cached controller of mProject. It is reset to null whenever the project changes, so the
		/// Controller getter looks it up again.
		/// </summary>
		private ActionController mController;
		private Requirement mDefiningRequirement;
		/// <summary>
		/// Tracks edits only while a project has no file storage. With storage, the storage's own
		/// change flag is used instead.
		/// </summary>
		private ProjectChangeMonitor mSimpleChangeMonitor;
		private WindowManager mWindowManager;
		private ControllerChangeEventWatcher mChangeNotifier;
		private ProjectSettings mProjectSettings;
		private SpecOptions mSpecOptions;
		private DirectProjectSettings mDirectProjectSettings;
		/// <summary>
		/// Extra dirty flag set by ForceDirty. It is cleared by setStorage and by a successful save
		/// in place.
		/// </summary>
		private bool mForceIsDirty;

		#endregion

		#region Constructor

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal ApplicationContext(IContentPaneManager contentPaneManager, Window dialogOwner)
		{
			mContentPaneManager = contentPaneManager;
			mGlobalScope = new GlobalInterfaceScope(this);
			mWindowManager = new WindowManager(this, dialogOwner);
			// Weak listeners keep the application-wide settings object from holding this context
			// alive. Changes arrive in ReceiveWeakEvent.
			PropertyChangedEventManager.AddListener(Properties.Settings.Default, this, "Behavior_MaxUndoOperations");
			PropertyChangedEventManager.AddListener(Properties.Settings.Default, this, "Behavior_EnableAutoSave");
			PropertyChangedEventManager.AddListener(Properties.Settings.Default, this, "Behavior_AutoSaveInterval");
		}

		#endregion

		#region Properties

		public IContentPaneManager ContentPaneManager
		{
			get { return mContentPaneManager; }
		}

		public IInterfaceScope GlobalScope
		{
			get { return mGlobalScope; }
		}

		public Project Project
		{
			get { return mProject; }
		}

		public ProjectSettings ProjectSettings
		{
			get { return mProjectSettings; }
		}

		public SpecOptions SpecOptions
		{
			get { return mSpecOptions; }
		}

		public DirectProjectSettings DirectProjectSettings
		{
			get { return mDirectProjectSettings; }
		}

		public ProjectStorage Storage
		{
			[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
			get { return mStorage; }
		}

		/// <summary>
		/// Accepts only a requirement of the current project, and throws if no project is open.
		/// Null is always accepted. PropertyChanged fires only on an actual change.
		/// </summary>
		public Requirement DefiningRequirement
		{
			get { return mDefiningRequirement; }
			set
			{
				if (value != null && (mProject == null || value.Project != mProject))
				{
					throw new ArgumentException(Properties.Resources.InvalidOperationException_ProjectMismatch, "value");
				}

				if (value != mDefiningRequirement)
				{
					mDefiningRequirement = value;
					OnPropertyChanged("DefiningRequirement");
				}
			}
		}

		public string ProjectFileName
		{
			get
			{
				return (mStorage == null ? null : mStorage.Name);
			}
		}

		public bool IsProjectChanged
		{
			// Dirty state comes from three sources in order of precedence: the forced flag, then
			// the storage's change tracking when a file is loaded, otherwise the simple monitor.
			// With no project and no storage the result is false.
			get
			{
				if (mForceIsDirty)
				{
					return true;
				}

				if (mStorage != null && mStorage.KnownProject != null)
				{
					return mStorage.IsKnownProjectChanged;
				}
				else
				{
					return mSimpleChangeMonitor != null && mSimpleChangeMonitor.IsChanged;
				}
			}
		}

		public event EventHandler ProjectSaved;
		public event EventHandler ProjectSaving;
		public event CancelEventHandler ProjectClosing;
		public event EventHandler ProjectClosed;
		public event EventHandler ProjectOpened;
		public event EventHandler SavingProjectSettings;
		public event EventHandler<DialogEventArgs> DialogShowing;
		public event EventHandler<DialogEventArgs> DialogClosed;
		public event EventHandler ControllerStateChanged;

		public ActionController Controller
		{
			// Looked up lazily from mProject, so a consumer reading it before any project is open
			// gets whatever GetProjectController returns for null.
			get
			{
				if (mController == null)
				{
					mController = ActionController.GetProjectController(mProject);
				}

				return mController;
			}
		}

		public static string AutoSaveFolder
		{
			// Holds backup copies made by backupAutoSave. Auto-saves of never-saved projects live
			// in its "New" subfolder.
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Example Software\LannoRex DNA\AutoSave");
			}
		}

		private static string NewProjectAutoSaveFolder
		{
			get
			{
				return Path.Combine(AutoSaveFolder, "New");
			}
		}

		public event EventHandler ProjectUpdateRequested;

		#endregion

		#region Events

		internal event EventHandler ForcedIsDirty;

		#endregion

		#region Methods

		public void ForceDirty()
		{
			// PropertyChanged is raised only on the transition from clean to dirty, but
			// ForcedIsDirty is raised on every call.
			if(!IsProjectChanged)
			{
				mForceIsDirty = true;
				OnPropertyChanged("IsProjectChanged");
			}
			else
			{
				mForceIsDirty = true;
			}

			OnForcedIsDirty(EventArgs.Empty);
		}

		/// <summary>
		/// Returns false only when a ProjectClosing handler cancels. With no project open it
		/// returns true at once.
		/// </summary>
		public bool CloseProject()
		{
			if (mProject == null)
			{
				return true;
			}

			// Lets editors push pending edits into the project before handlers decide whether to
			// cancel the close.
			RequestProjectUpdate();

			CancelEventArgs cea = new CancelEventArgs();
			OnProjectClosing(cea);

			if (cea.Cancel)
			{
				return false;
			}

			if (mStorage != null)
			{
				// Settings are persisted only to a real file storage. saveExplicit is false here,
				// so DirectProjectSettings keeps the value from the last explicit save.
				OnSavingProjectSettings(EventArgs.Empty);

				try
				{
					saveSettings(mStorage, false, null);
				}
				catch (Exception exc)
				{
					// Fatal runtime exceptions are rethrown. Any other failure to write settings
					// is ignored so that the close still completes.
					if(exc is OutOfMemoryException || exc is StackOverflowException || exc is System.Threading.ThreadAbortException)
					{
						throw;
					}
				}
			}

			// Closes the storage, deletes the auto-save file and clears the settings through the
			// normal swap path.
			setProjectCore(null, null);
			OnProjectClosed(EventArgs.Empty);
			OnPropertyChanged("ProjectFileName");
			return true;
		}

		public void RequestProjectUpdate()
		{
			OnProjectUpdateRequested(EventArgs.Empty);
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public bool TryOpenProjectFile(string path, out Exception error)
		{
			error = null;

			// First, close any other open project
			if (mProject != null && !CloseProject())
			{
				return false;
			}

			// The wait cursor is always restored in the finally block, including on the early
			// returns.
			Cursor old = Mouse.OverrideCursor;

			try
			{
				Mouse.OverrideCursor = Cursors.Wait;

				ProjectStorage loadedStorage = null;
				Project project = null;

				try
				{
					loadedStorage = DnaSerializer.OpenFileStorage(path);
					// Setting the name before loading makes ProjectFileName and the sibling
					// auto-save path derive from the opened path.
					loadedStorage.Name = path;
					project = loadedStorage.LoadProject();
				}
				catch (Exception exc)
				{
					if(exc is OutOfMemoryException || exc is StackOverflowException || exc is System.Threading.ThreadAbortException)
					{
						throw;
					}

					// A storage that opened but whose project failed to load is closed, so the
					// file is not left held open.
					if (loadedStorage != null)
					{
						loadedStorage.Close();
					}

					error = exc;
					return false;
				}

				setProjectCore(project, loadedStorage);
				OnProjectOpened(EventArgs.Empty);
				OnPropertyChanged("ProjectFileName");
				return true;
			}
			finally
			{
				Mouse.OverrideCursor = old;
			}
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public bool TryOpenProjectFromTemplate(string path, bool allowFallback, bool treatAsFullProject, out Exception error)
		{
			error = null;

			// First, close any other open project
			if (mProject != null && !CloseProject())
			{
				return false;
			}

			Cursor old = Mouse.OverrideCursor;

			try
			{
				Mouse.OverrideCursor = Cursors.Wait;

				ProjectStorage loadedStorage = null;
				Project project = null;

				if (File.Exists(path))
				{
					try
					{
						// The extra true argument selects the template's way of opening the
						// storage. treatAsFullProject is passed straight to the loader.
						loadedStorage = DnaSerializer.OpenFileStorage(path, true);
						project = loadedStorage.LoadProjectTemplate(treatAsFullProject);
					}
					catch (Exception exc)
					{
						if(exc is OutOfMemoryException || exc is StackOverflowException || exc is System.Threading.ThreadAbortException)
						{
							throw;
						}

						if (loadedStorage != null)
						{
							loadedStorage.Close();
						}

						// With allowFallback a missing or unreadable template yields an empty
						// Project with default settings instead of an error.
						if (allowFallback)
						{
							project = new Project();
							loadedStorage = null;
						}
						else
						{
							error = exc;
							return false;
						}
					}
				}
				else
				{
					if (allowFallback)
					{
						project = new Project();
					}
					else
					{
						error = new FileNotFoundException(Properties.Resources.FileNotFoundException_TemplateNotFound, path);
						return false;
					}
				}

				// setProjectCore first installs default settings because it receives no storage.
				// resetSettings then replaces them with the template's stored settings when
				// loadedStorage is set.
				setProjectCore(project, null);
				resetSettings(project, loadedStorage);

				if (loadedStorage != null)
				{
					loadedStorage.Close();
				}
				OnProjectOpened(EventArgs.Empty);
				OnPropertyChanged("ProjectFileName");
				return true;
			}
			finally
			{
				Mouse.OverrideCursor = old;
			}
		}

		/// <summary>
		/// Installs an in-memory project without storage. Change tracking then falls to the simple
		/// monitor and auto-save goes to the "New" folder.
		/// </summary>
		public bool OpenProject(Project project)
		{
			// First, close any other open project
			if (mProject != null && !CloseProject())
			{
				return false;
			}

			setProjectCore(project, null);
			OnProjectOpened(EventArgs.Empty);
			OnPropertyChanged("ProjectFileName");
			return true;
		}

		/// <summary>
		/// Looks for an auto-save left next to a project file and returns the path of a backup copy
		/// of it, or null. Nothing is returned when the file is the one already open, when either
		/// file is missing, or when the auto-save cannot be opened exclusively, for example because
		/// a running instance still holds it.
		/// </summary>
		public string CheckAutoSave(string projectFilePath)
		{
			string autoSaveFilename = getAutoSaveFileName(projectFilePath);

			// Compares full paths ignoring case, so relative and absolute spellings of the open
			// file match.
			if (this.ProjectFileName != null && String.Compare(Path.GetFullPath(projectFilePath), Path.GetFullPath(this.ProjectFileName), StringComparison.OrdinalIgnoreCase) == 0)
			{
				return null; // Not that this doesn't check if project is opened from templates, etc.
			}

			Exception error;

			if(File.Exists(autoSaveFilename) && File.Exists(projectFilePath) && CanOpenFile(autoSaveFilename, out error))
			{
				// If copying fails, backupAutoSave returns the auto-save path itself, so callers
				// may receive the original file.
				return backupAutoSave(autoSaveFilename);
			}

			return null;
		}

		/// <summary>
		/// Recovers auto-saves of never-saved projects. Each file in the "New" folder that can be
		/// opened exclusively is copied to a backup and then deleted. Files still held by another
		/// process are skipped. A missing or inaccessible folder yields an empty array.
		/// </summary>
		public static string[] CheckForNewProjectAutoSaves()
		{
			string newProjectAutoSaveFolder = NewProjectAutoSaveFolder;
			string[] possibleAutoSaveFiles = null;

			try
			{
				possibleAutoSaveFiles = Directory.GetFiles(newProjectAutoSaveFolder);
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (ArgumentException)
			{
			}

			if (possibleAutoSaveFiles != null)
			{
				List<string> autoSaveFilesRecovered = new List<string>(possibleAutoSaveFiles.Length);

				for (int i = 0; i < possibleAutoSaveFiles.Length; i++)
				{
					Exception error;

					if (CanOpenFile(possibleAutoSaveFiles[i], out error))
					{
						string recoveryPath = backupAutoSave(possibleAutoSaveFiles[i]);

						// The same path comes back when no backup could be made. The original is
						// then kept and reported rather than deleted.
						if (recoveryPath != possibleAutoSaveFiles[i])
						{
							try
							{
								File.Delete(possibleAutoSaveFiles[i]);
							}
							catch (IOException)
							{
							}
							catch (UnauthorizedAccessException)
							{
							}
							catch (NotSupportedException)
							{
							}
							catch (ArgumentException)
							{
							}

							autoSaveFilesRecovered.Add(recoveryPath);
						}
						else
						{
							autoSaveFilesRecovered.Add(possibleAutoSaveFiles[i]);
						}
					}
				}

				return autoSaveFilesRecovered.ToArray();
			}

			return new string[0];
		}

		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public string GetUserVisibleProjectName()
		{
			return ProjectUtility.GetUserVisibleProjectName(mProject, mStorage);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Opens the file for read-write with FileShare.None and closes it at once. Success proves
		/// the file exists and no other handle is open on it.
		/// </summary>
		internal static bool CanOpenFile(string fileName, out Exception error)
		{
			try
			{
				using (FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
				{
				}

				error = null;
				return true;
			}
			catch (Exception exc)
			{
				if(exc is OutOfMemoryException || exc is StackOverflowException || exc is System.Threading.ThreadAbortException)
				{
					throw;
				}

				error = exc;
				return false;
			}
		}

		/// <summary>
		/// Copies an auto-save into AutoSaveFolder under a name built from its base name, the
		/// current time and its extension. It returns the new path, or the source path when the
		/// folder cannot be created or the copy fails, including when the target name already
		/// exists.
		/// </summary>
		private static string backupAutoSave(string autoSavePath)
		{
			string autoSaveFolder = AutoSaveFolder;

			if (!Directory.Exists(autoSaveFolder))
			{
				try
				{
					Directory.CreateDirectory(autoSaveFolder);
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
				catch (ArgumentException)
				{
				}
				catch (NotSupportedException)
				{
				}
			}

			if (Directory.Exists(autoSaveFolder))
			{
				string backupFileName = String.Format(CultureInfo.CurrentCulture, Properties.Resources.Project_AutoSaveBackupFileNameFormat, Path.GetFileNameWithoutExtension(autoSavePath), DateTimeOffset.Now, Path.GetExtension(autoSavePath));

				// Characters that are illegal in file names, whatever the resource format and
				// culture produce, are replaced by '-'.
				foreach (char c in Path.GetInvalidFileNameChars())
				{
					backupFileName = backupFileName.Replace(c, '-');
				}

				try
				{
					string backupPath = Path.Combine(autoSaveFolder, backupFileName);
					File.Copy(autoSavePath, backupPath);

					try
					{
						// Auto-save files are created hidden in initializeAutoSave. The backup has
						// the Hidden attribute removed so the user can find it.
						File.SetAttributes(backupPath, File.GetAttributes(backupPath) & ~FileAttributes.Hidden);
					}
					catch (UnauthorizedAccessException)
					{
					}
					catch (ArgumentException)
					{
					}
					catch (IOException)
					{
					}
					catch (NotSupportedException)
					{
					}

					return backupPath;
				}
				catch (UnauthorizedAccessException)
				{
				}
				catch (ArgumentException)
				{
				}
				catch (IOException)
				{
				}
				catch (NotSupportedException)
				{
				}
			}

			return autoSavePath;
		}

		/// <summary>
		/// Handles a project swap. The old project's undo journal is cleared, DefiningRequirement
		/// is reset while the old project is still current, and the controller cache is dropped so
		/// the journal limit and change watcher apply to the new project. Storage, auto-save and
		/// settings are reset even when the project reference did not change.
		/// </summary>
		private void setProjectCore(Project project, ProjectStorage storage)
		{
			Project previous = mProject;

			if (project != previous)
			{
				if (mChangeNotifier != null)
				{
					mChangeNotifier.ControllerStateChanged -= mChangeNotifier_ControllerStateChanged;
					mChangeNotifier.Dispose();
				}

				if (previous != null)
				{
					ActionController previousController = ActionController.GetProjectController(previous);
					previousController.ClearJournal();
				}

				DefiningRequirement = null;
				mProject = project;
				mController = null;
				limitActionJournalSize();

				if (mProject != null)
				{
					mChangeNotifier = new ControllerChangeEventWatcher(Controller);
					mChangeNotifier.ControllerStateChanged += mChangeNotifier_ControllerStateChanged;
				}

				OnPropertyChanged("Project");
				OnPropertyChanged("Controller");
			}

			// The order matters. resetAutoSave reads mStorage to choose the auto-save path and to
			// copy from it, so the storage must be set first.
			setStorage(storage);
			resetAutoSave();
			resetSettings(project, storage);
		}

		/// <summary>
		/// Swaps the storage. The old storage is closed and its failures other than fatal ones are
		/// ignored. Then the right change tracker is attached: storage property events when a file
		/// is open, otherwise a ProjectChangeMonitor. IsProjectChanged and ProjectFileName are
		/// compared before and after, so they are announced only when their values differ.
		/// </summary>
		private void setStorage(ProjectStorage newStorage)
		{
			// Cleared before wasChanged is captured, so a forced dirty state is discarded with
			// every storage assignment.
			mForceIsDirty = false;

			if (newStorage != mStorage)
			{
				bool wasChanged = this.IsProjectChanged;
				string name = this.ProjectFileName;

				if (mSimpleChangeMonitor != null)
				{
					mSimpleChangeMonitor.IsChangedChanged -= mSimpleChangeMonitor_IsChangedChanged;
					mSimpleChangeMonitor.Dispose();
					mSimpleChangeMonitor = null;
				}

				if (mStorage != null)
				{
					mStorage.PropertyChanged -= mStorage_PropertyChanged;

					try
					{
						mStorage.Close();
					}
					catch (Exception exc)
					{
						if(exc is OutOfMemoryException || exc is StackOverflowException || exc is System.Threading.ThreadAbortException)
						{
							throw;
						}
					}

					mStorage = null;
				}

				mStorage = newStorage;

				if (mStorage == null)
				{
					if (mProject != null)
					{
						mSimpleChangeMonitor = new ProjectChangeMonitor(mProject, true);
						mSimpleChangeMonitor.IsChangedChanged += mSimpleChangeMonitor_IsChangedChanged;
					}
				}
				else
				{
					mStorage.PropertyChanged += mStorage_PropertyChanged;
				}

				OnPropertyChanged("Storage");

				if (this.IsProjectChanged != wasChanged)
				{
					OnPropertyChanged("IsProjectChanged");
				}

				if (this.ProjectFileName != name)
				{
					OnPropertyChanged("ProjectFileName");
				}
			}
			else if (mStorage == null)
			{
				// Same null storage as before. The simple monitor is still brought in line with
				// the project: removed when no project is open, created when a project has none
				// yet.
				if (mProject == null)
				{
					if (mSimpleChangeMonitor != null)
					{
						mSimpleChangeMonitor.Dispose();
						mSimpleChangeMonitor = null;
					}
				}
				else if (mProject != null && mSimpleChangeMonitor == null)
				{
					mSimpleChangeMonitor = new ProjectChangeMonitor(mProject, true);
					mSimpleChangeMonitor.IsChangedChanged += mSimpleChangeMonitor_IsChangedChanged;
				}
			}
		}

		/// <summary>
		/// Deletes the current auto-save file and drops its storage and timer subscription. When a
		/// project is open it then starts a fresh auto-save: a new file in the "New" folder without
		/// storage, or a sibling of the project file with storage. The teardown runs only when
		/// auto-save storage exists.
		/// </summary>
		private void resetAutoSave()
		{
			if (mAutoSaveStorage != null)
			{
				mAutoSaveStorage.Close();
				try
				{
					File.Delete(mAutoSaveStorage.Name);
				}
				catch (ArgumentException)
				{
				}
				catch (IOException)
				{
				}
				catch (NotSupportedException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
				mAutoSaveStorage.Dispose();
				mAutoSaveStorage = null;

				if (mAutoSaveTimer != null)
				{
					mAutoSaveTimer.Stop();
					mAutoSaveTimer.Tick -= autoSaveTimerCallback;
					mAutoSaveTimer = null;
				}
			}

			if (mProject != null)
			{
				if (mStorage == null)
				{
					initializeAutoSave(findNewProjectAutoSaveFileName(), true);
				}
				else
				{
					initializeAutoSave(mStorage.Name, false);
				}
			}
		}

		/// <summary>
		/// Chooses the first free name in the "New" folder: the default resource name, then the
		/// numbered format with 2, 3 and so on. It creates an empty file at once so the next call
		/// sees the name as taken.
		/// </summary>
		private static string findNewProjectAutoSaveFileName()
		{
			string fileName = Properties.Resources.Project_NewProjectAutoSaveDefaultFileName;
			string fileExtension = ".dna";
			string autoSaveDir = NewProjectAutoSaveFolder;
			string filePath;

			if (File.Exists(filePath = Path.Combine(autoSaveDir, fileName + fileExtension)))
			{
				fileName = Properties.Resources.Project_NewProjectAutoSaveFileNameFormat;

				for (int i = 2; File.Exists(filePath = Path.Combine(autoSaveDir, String.Format(CultureInfo.CurrentCulture, fileName, i) + fileExtension)); i++)
				{
				}
			}

			if (!Directory.Exists(autoSaveDir))
			{
				Directory.CreateDirectory(autoSaveDir);
			}

			File.Create(filePath).Close();
			return filePath;
		}

		/// <summary>
		/// Prepares the auto-save file and storage. Any stale file at the path is deleted. If
		/// auto-save is disabled nothing more is created and no timer starts. If it is enabled, an
		/// empty hidden file is created and then either filled with the new project or copied from
		/// mStorage. Any non-fatal failure deletes the file and leaves auto-save off.
		/// </summary>
		private void initializeAutoSave(string fileName, bool isNewProject)
		{
			string autoSaveFile = null;

			try
			{
				if (isNewProject)
				{
					autoSaveFile = fileName;
				}
				else
				{
					autoSaveFile = getAutoSaveFileName(fileName);
				}

				try
				{
					if (File.Exists(autoSaveFile))
					{
						File.Delete(autoSaveFile);
					}

					if (Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.Behavior_EnableAutoSave)
					{
						File.Create(autoSaveFile).Close();
						File.SetAttributes(autoSaveFile, File.GetAttributes(autoSaveFile) | FileAttributes.Hidden);
					}
				}
				catch (NotSupportedException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
				catch (ArgumentException)
				{
				}
				catch (IOException)
				{
				}

				if (Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.Behavior_EnableAutoSave)
				{
					if (isNewProject)
					{
						mAutoSaveStorage = DnaSerializer.CreateFileStorage(autoSaveFile, true);

						// This is a new project, so we don't do the cool substitution trick
						// because the main file isn't valid. However, we do need to save
						// the defaults before we can reset auto saving or it would appear
						// to be dirty.
						using (DelayedProjectTransaction transaction = mAutoSaveStorage.SaveProject(mProject, true))
						{
							saveSettings(mAutoSaveStorage, true, transaction);
						}
					}
					else
					{
						// For a file-backed project the auto-save starts as a copy of the real
						// storage, so its change tracking begins from the saved state.
						mAutoSaveStorage = DnaSerializer.CopyFileStorage(mStorage, autoSaveFile);
					}
				}
			}
			catch (Exception exc)
			{
				if(exc is OutOfMemoryException || exc is StackOverflowException || exc is System.Threading.ThreadAbortException)
				{
					throw;
				}

				if (!String.IsNullOrEmpty(autoSaveFile))
				{
					try
					{
						File.Delete(autoSaveFile);
					}
					catch (ArgumentException)
					{
					}
					catch (IOException)
					{
					}
					catch (NotSupportedException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
				}

				mAutoSaveStorage = null;
			}

			if (mAutoSaveStorage != null)
			{
				// The name is kept so that resetAutoSave can delete this file later.
				mAutoSaveStorage.Name = autoSaveFile;
				mAutoSaveTimer = new DispatcherTimer();
				setAutoSaveInterval();
				mAutoSaveTimer.Tick += autoSaveTimerCallback;
				mAutoSaveTimer.Start();
			}
		}

		private void setAutoSaveInterval()
		{
			// The interval is in whole minutes with a floor of 1. A setting of 0 gives 1 minute
			// and a setting of 15 gives 15 minutes.
			mAutoSaveTimer.Interval = new TimeSpan(0, Math.Max(1, Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.Behavior_AutoSaveInterval), 0);
		}

		private void autoSaveTimerCallback(object sender, EventArgs e)
		{
			System.Windows.Application.Current.Dispatcher.Invoke(new Action(autoSave));
		}

		/// <summary>
		/// Writes only when the auto-save storage reports changes since its own last save and no
		/// background save is running. Editors are first asked to flush pending edits. Project and
		/// all three settings go into one delayed transaction.
		/// </summary>
		private void autoSave()
		{
			if (mProject != null && mAutoSaveStorage != null && mAutoSaveStorage.IsKnownProjectChanged && !mAutoSaveStorage.IsBackgroundSaveInProgress)
			{
				RequestProjectUpdate();

				using (DelayedProjectTransaction transaction = mAutoSaveStorage.SaveProject(mProject, true))
				{
					saveSettings(mAutoSaveStorage, true, transaction);
				}
			}
		}

		/// <summary>
		/// Derives the auto-save name by replacing the first character of the base name that is not
		/// '~' with '~', keeping the folder and extension. For example C:\Docs\Plan.dna gives
		/// C:\Docs\~lan.dna, and ~Plan.dna gives ~~lan.dna.
		/// </summary>
		private static string getAutoSaveFileName(string originalPath)
		{
			string dir = Path.GetDirectoryName(originalPath);
			string fileName = Path.GetFileNameWithoutExtension(originalPath);
			string newName = null;

			for (int i = 0; i < fileName.Length; i++)
			{
				if (fileName[i] != '~')
				{
					newName = fileName.Substring(0, i) + "~" + fileName.Substring(i + 1) + Path.GetExtension(originalPath);
					break;
				}
			}

			if (newName == null)
			{
				// A base name made only of tildes has its first character replaced by '!'. For
				// example ~~.dna gives !~.dna.
				if(fileName.Length > 0)
				{
					newName = "!" + fileName.Substring(1) + Path.GetExtension(originalPath);
				}
				else
				{
					fileName = Path.GetFileName(originalPath);

					if(fileName.Length > 1)
					{
						fileName = fileName.Substring(0) + "!" + fileName.Substring(2);
					}
					else if (fileName == "~")
					{
						fileName = "!";
					}
					else
					{
						fileName = "~";
					}

					newName = fileName;
				}
			}

			return Path.Combine(dir, newName);
		}

		void mStorage_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// We have to crudely assume this change causes messes with our own
			// IsDirty bit, because we don't have any way of knowing if the change
			// really would have otherwise caused our IsDirty bit to be false.
			OnPropertyChanged("IsProjectChanged");
		}

		void mSimpleChangeMonitor_IsChangedChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("IsProjectChanged");
		}

		/// <summary>
		/// Builds the settings for a project. With storage, each object is deserialized from its
		/// annotation. Missing or unreadable ones fall back to fresh defaults. With no project all
		/// three become null. Notifications are raised only for references that actually change.
		/// </summary>
		private void resetSettings(Project project, Ralbevio.LannoRex.Dna.Serialization.ProjectStorage storage)
		{
			ProjectSettings newSettings = null;
			SpecOptions newSpecOptions = null;
			DirectProjectSettings newDirectProjectSettings = null;

			if (project != null)
			{
				if (storage != null)
				{
					newSettings = loadAnnotation<ProjectSettings>(storage, AutoProjectSettingsKey);
					newSpecOptions = loadAnnotation<SpecOptions>(storage, SpecOptionsKey);
					newDirectProjectSettings = loadAnnotation<DirectProjectSettings>(storage, DirectProjectSettingsKey);
				}

				if (newSettings == null)
				{
					newSettings = new ProjectSettings(true);
				}

				if (newSpecOptions == null)
				{
					newSpecOptions = new SpecOptions();
				}

				if (newDirectProjectSettings == null)
				{
					newDirectProjectSettings = new DirectProjectSettings();
				}
			}

			if (newSettings != mProjectSettings)
			{
				mProjectSettings = newSettings;
				OnPropertyChanged("ProjectSettings");
			}

			if (newSpecOptions != mSpecOptions)
			{
				mSpecOptions = newSpecOptions;
				OnPropertyChanged("SpecOptions");
			}

			if (newDirectProjectSettings != mDirectProjectSettings)
			{
				mDirectProjectSettings = newDirectProjectSettings;
				OnPropertyChanged("DirectProjectSettings");
			}
		}

		void mProjectSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Writes the two automatically maintained settings objects always, and
		/// DirectProjectSettings only when saveExplicit is true.
		/// </summary>
		private void saveSettings(ProjectStorage storage, bool saveExplicit, DelayedProjectTransaction transaction)
		{
			saveAnnotation(storage, AutoProjectSettingsKey, mProjectSettings, transaction);
			saveAnnotation(storage, SpecOptionsKey, mSpecOptions, transaction);

			if (saveExplicit)
			{
				saveAnnotation(storage, DirectProjectSettingsKey, mDirectProjectSettings, transaction);
			}
		}

		/// <summary>
		/// Serializes the object with XmlSerializer into a byte array and hands it to the storage
		/// under the key. The transaction is passed through so the write can join a project save.
		/// With no storage it does nothing.
		/// </summary>
		private void saveAnnotation<T>(ProjectStorage storage, string annotationKey, T objectToSave, DelayedProjectTransaction transaction)
		{
			if (storage == null)
			{
				return;
			}

			byte[] newSettingsAsBytes;
			XmlSerializer serializer = new XmlSerializer(typeof(T));

			using (MemoryStream ms = new MemoryStream())
			{
				serializer.Serialize(ms, objectToSave);
				newSettingsAsBytes = ms.ToArray();
			}

			storage.SaveProjectAnnotation(annotationKey, newSettingsAsBytes, transaction);
		}

		/// <summary>
		/// Returns default(T) when the annotation is absent or cannot be deserialized.
		/// resetSettings then replaces that with a new default object.
		/// </summary>
		private static T loadAnnotation<T>(ProjectStorage storage, string annotationKey)
		{
			byte[] settingsAsBytes = storage.LoadProjectAnnotation(annotationKey);

			if (settingsAsBytes != null)
			{
				using (MemoryStream ms = new MemoryStream(settingsAsBytes))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(T));

					try
					{
						return (T)serializer.Deserialize(ms);
					}
					catch (FormatException)
					{
					}
					catch (OverflowException)
					{
					}
					catch (InvalidOperationException)
					{
					}
					catch (System.Runtime.Serialization.SerializationException)
					{
					}
					catch (ArgumentException)
					{
					}
					catch (InvalidCastException)
					{
					}
					catch (System.Xml.XmlException)
					{
					}
					catch (IOException)
					{
					}
				}
			}

			return default(T);
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public bool TrySaveProject(string path, out Exception error)
		{
			error = null;

			// With no project open it returns false with a null error, and no event is raised.
			if (mProject == null)
			{
				return false;
			}

			OnProjectSaving(EventArgs.Empty);

			Cursor old = Mouse.OverrideCursor;

			try
			{
				Mouse.OverrideCursor = Cursors.Wait;

				ProjectStorage savedStorage = null;

				// Name is compared as an exact string, so a differently spelled path to the same
				// file takes the new-storage branch.
				if (mStorage == null || mStorage.Name != path)
				{
					try
					{
						savedStorage = DnaSerializer.CreateFileStorage(path, true);
					}
					catch (Exception exc)
					{
						if(exc is OutOfMemoryException || exc is StackOverflowException || exc is System.Threading.ThreadAbortException)
						{
							throw;
						}

						if (savedStorage != null)
						{
							savedStorage.Close();
						}

						error = exc;
						return false;
					}

					savedStorage.Name = path;
				}
				else
				{
					savedStorage = mStorage;
				}

				if (savedStorage == mStorage)
				{
					try
					{
						savedStorage.SaveProject(mProject);
					}
					catch (Exception exc)
					{
						if(exc is OutOfMemoryException || exc is StackOverflowException || exc is System.Threading.ThreadAbortException)
						{
							throw;
						}

						error = exc;
						return false;
					}

					saveSettings(mStorage, true, null);

					// Clearing the forced flag announces IsProjectChanged only if that flag alone
					// had kept the project dirty.
					if (this.IsProjectChanged)
					{
						mForceIsDirty = false;

						if (!this.IsProjectChanged)
						{
							OnPropertyChanged("IsProjectChanged");
						}
					}
				}
				else
				{
					try
					{
						if (mStorage != null)
						{
							savedStorage.SaveProjectFrom(mStorage);
						}
						else
						{
							savedStorage.SaveProject(mProject);
						}
					}
					catch(Exception exc)
					{
						if(exc is OutOfMemoryException || exc is StackOverflowException || exc is System.Threading.ThreadAbortException)
						{
							throw;
						}

						savedStorage.Close();
						error = exc;
						return false;
					}
					
					// setStorage closes the previous file and clears the forced flag. Settings are
					// written afterwards so they land in the new file.
					this.setStorage(savedStorage);
					saveSettings(mStorage, true, null);

					// The auto-save moves to a sibling of the new file name, and the old auto-save
					// file is deleted.
					this.resetAutoSave();
				}

				OnProjectSaved(EventArgs.Empty);
				return true;
			}
			finally
			{
				Mouse.OverrideCursor = old;
			}
		}

		private void limitActionJournalSize()
		{
			// With no project open nothing is set. The limit is applied again when setProjectCore
			// installs the next project.
			if (mProject != null)
			{
				Controller.MaxActionJournalSize = Math.Min(Math.Max(MinimumEditHistory, Properties.Settings.Default.Behavior_MaxUndoOperations), MaximumEditHistory);
			}
		}

		/// <summary>
		/// Each shorter overload fills in one default: the resource dialog title, OK, no icon,
		/// result None and options None. All of them end in WindowManager.MessageBox.
		/// </summary>
		public MessageBoxResult MessageBox(string messageBoxText)
		{
			return MessageBox(messageBoxText, Properties.Resources.DialogTitle);
		}

		public MessageBoxResult MessageBox(string messageBoxText, string caption)
		{
			return MessageBox(messageBoxText, caption, MessageBoxButton.OK);
		}

		public MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button)
		{
			return MessageBox(messageBoxText, caption, button, MessageBoxImage.None);
		}

		public MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			return MessageBox(messageBoxText, caption, button, icon, MessageBoxResult.None);
		}

		public MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
		{
			return MessageBox(messageBoxText, caption, button, icon, defaultResult, MessageBoxOptions.None);
		}

		public MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
		{
			return mWindowManager.MessageBox(messageBoxText, caption, button, icon, defaultResult, options);
		}

		public bool? ShowDialog(Window window)
		{
			return mWindowManager.ShowDialog(window);
		}

		public bool? ShowDialog(PrintDialog printDialog)
		{
			return mWindowManager.ShowDialog(printDialog);
		}

		public bool? ShowDialog(Window window, string transactionName)
		{
			// The cast picks the four-argument overload. Null callbacks mean the dialog result and
			// recorded actions alone decide whether the edits are kept.
			return ShowDialog(window, transactionName, null, (Func<bool, bool>)null);
		}

		public bool? ShowDialog(Window window, string transactionName, Func<bool> beforeShowCallback, Func<bool, bool> afterShowCallback)
		{
			return mWindowManager.ShowDialog(window, transactionName, beforeShowCallback, afterShowCallback);
		}

		public bool? ShowDialog(CommonDialog dialog)
		{
			return mWindowManager.ShowDialog(dialog);
		}

		/// <summary>
		/// Brings up a tool window, reusing an open one that searchCallback matches, or otherwise
		/// creating one with createCallback.
		/// </summary>
		public void Show(Func<Window, bool> searchCallback, Func<Window> createCallback)
		{
			mWindowManager.Show(searchCallback, createCallback);
		}

		public Window FindOpenWindow(Func<Window, bool> searchCallback)
		{
			return mWindowManager.FindOpenWindow(searchCallback);
		}

		void mChangeNotifier_ControllerStateChanged(object sender, EventArgs e)
		{
			OnControllerStateChanged(e);
		}

		#endregion

		#region IWeakEventListener Members

		/// <summary>
		/// Reacts to changes of the three behaviour settings: the undo limit, the auto-save
		/// interval, and enabling or disabling auto-save, which rebuilds the auto-save. It returns
		/// true for every PropertyChangedEventManager event, whatever its sender, and false for
		/// other managers.
		/// </summary>
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager))
			{
				PropertyChangedEventArgs pea = e as PropertyChangedEventArgs;

				if (sender == Properties.Settings.Default && pea != null)
				{
					if (pea.PropertyName == "Behavior_MaxUndoOperations" || String.IsNullOrEmpty(pea.PropertyName))
					{
						limitActionJournalSize();
					}
					else if (pea.PropertyName == "Behavior_AutoSaveInterval" || String.IsNullOrEmpty(pea.PropertyName))
					{
						if (mAutoSaveTimer != null)
						{
							setAutoSaveInterval();
						}
					}
					else if (pea.PropertyName == "Behavior_EnableAutoSave" || String.IsNullOrEmpty(pea.PropertyName))
					{
						resetAutoSave();
					}
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// mProject is cleared first, so setStorage attaches no monitor and resetAutoSave only
		/// deletes the auto-save file without creating a new one. The old project's undo journal is
		/// not cleared here, unlike in setProjectCore.
		/// </summary>
		public void Dispose()
		{
			mProject = null;
			setStorage(null);
			resetAutoSave();
			resetSettings(null, null);

			if (mChangeNotifier != null)
			{
				mChangeNotifier.Dispose();
			}

			mGlobalScope.Dispose();
			OnPropertyChanged("Project");
			OnPropertyChanged("Controller");
		}

		#endregion

		#region On{Event} Methods

		/// <summary>
		/// Each raiser copies the delegate to a local before the null check, so the handler list
		/// cannot become null between the check and the call.
		/// </summary>
		private void OnProjectSaved(EventArgs e)
		{
			var handler = ProjectSaved;
			if(handler != null) handler(this, e);
		}

		private void OnProjectSaving(EventArgs e)
		{
			var handler = ProjectSaving;
			if(handler != null) handler(this, e);
		}

		private void OnProjectClosing(CancelEventArgs e)
		{
			var handler = ProjectClosing;
			if(handler != null) handler(this, e);
		}

		private void OnProjectClosed(EventArgs e)
		{
			var handler = ProjectClosed;
			if(handler != null) handler(this, e);
		}

		private void OnProjectOpened(EventArgs e)
		{
			var handler = ProjectOpened;
			if(handler != null) handler(this, e);
		}

		private void OnSavingProjectSettings(EventArgs e)
		{
			var handler = SavingProjectSettings;
			if(handler != null) handler(this, e);
		}

		private void OnDialogShowing(DialogEventArgs e)
		{
			var handler = DialogShowing;
			if(handler != null) handler(this, e);
		}

		private void OnDialogClosed(DialogEventArgs e)
		{
			var handler = DialogClosed;
			if(handler != null) handler(this, e);
		}

		private void OnControllerStateChanged(EventArgs e)
		{
			EventHandler handler = this.ControllerStateChanged;
			if(handler != null) handler(this, e);
		}

		private void OnProjectUpdateRequested(EventArgs e)
		{
            EventHandler handler = this.ProjectUpdateRequested;
			if(handler != null) handler(this, e);
		}

		private void OnForcedIsDirty(EventArgs e)
		{
			EventHandler handler = this.ForcedIsDirty;
			if(handler != null) handler(this, e);
		}

		#endregion

		/// <summary>
		/// Manages tool windows and dialogs for the context. The non-modal windows are kept in show
		/// order, most recent last. All of them are hidden while any modal dialog or message box is
		/// up, and they are shown again afterwards.
		/// </summary>
		class WindowManager
		{
			private List<Window> mNonModalWindows;
			private bool mIsDialogShowing;
			private Window mDialogOwner;
			private ApplicationContext mContext;

			public WindowManager(ApplicationContext context, Window dialogOwner)
			{
				mContext = context;
				mDialogOwner = dialogOwner;
				mNonModalWindows = new List<Window>();
			}

			/// <summary>
			/// DialogShowing fires before the tool windows are hidden. The finally block always
			/// restores the windows and raises DialogClosed, even if showing the box throws.
			/// </summary>
			public MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
			{
				try
				{
					mContext.OnDialogShowing(new DialogEventArgs(null));
					mIsDialogShowing = true;
					hideNonModalWindows();
					return System.Windows.MessageBox.Show(mDialogOwner, messageBoxText, caption, button, icon, defaultResult, options);
				}
				finally
				{
					mIsDialogShowing = false;
					showNonModalWindowIfPossible();
					mContext.OnDialogClosed(new DialogEventArgs(null));
				}
			}

			public bool? ShowDialog(Window window)
			{
				try
				{
					mContext.OnDialogShowing(new DialogEventArgs(window));
					mIsDialogShowing = true;
					hideNonModalWindows();
					// The owner is set for the dialog's lifetime and cleared in finally. A window
					// that implements IDisposable is disposed after it closes, so the same
					// instance must not be shown twice.
					window.Owner = mDialogOwner;
					return window.ShowDialog();
				}
				finally
				{
					window.Owner = null;
					mIsDialogShowing = false;
					showNonModalWindowIfPossible();
					mContext.OnDialogClosed(new DialogEventArgs(window));
					IDisposable iwindow = window as IDisposable;

					if (iwindow != null)
					{
						iwindow.Dispose();
					}
				}
			}

			public bool? ShowDialog(PrintDialog printDialog)
			{
				try
				{
					mContext.OnDialogShowing(new DialogEventArgs(printDialog));
					mIsDialogShowing = true;
					hideNonModalWindows();
					return printDialog.ShowDialog();
				}
				finally
				{
					mIsDialogShowing = false;
					showNonModalWindowIfPossible();
					mContext.OnDialogClosed(new DialogEventArgs(printDialog));
				}
			}

			/// <summary>
			/// Wraps everything done while the dialog is open in one held, mergeable transaction.
			/// Edits are kept when afterShowCallback returns true, or, without a callback, when the
			/// dialog returned true and the transaction recorded actions. In every other case,
			/// including a false beforeShowCallback (which returns null) or an exception, the
			/// controller is undone back to the transaction.
			/// </summary>
			public bool? ShowDialog(Window window, string transactionName, Func<bool> beforeShowCallback, Func<bool, bool> afterShowCallback)
			{
				try
				{
					mContext.OnDialogShowing(new DialogEventArgs(window));
					mIsDialogShowing = true;
					hideNonModalWindows();
					window.Owner = mDialogOwner;
					MergableTransactionAction mta = new MergableTransactionAction(transactionName);
					
					bool? result;
					bool ranToCompletion = false;

					try
					{
						mContext.Controller.ExecuteHold(mta);

						if (beforeShowCallback != null)
						{
							if (!beforeShowCallback())
							{
								return null;
							}
						}

						result = window.ShowDialog();

						bool commit;

						// A null dialog result counts as false. For example, closing with Cancel
						// and no callback always rolls back.
						if (result ?? false)
						{
							if (afterShowCallback != null)
							{
								commit = afterShowCallback(true);
							}
							else
							{
								commit = mta.HasActions;
							}
						}
						else
						{
							if (afterShowCallback != null)
							{
								commit = afterShowCallback(false);
							}
							else
							{
								commit = false;
							}
						}

						if (commit)
						{
							mta.Seal();
							mContext.Controller.FinishHold();
							ranToCompletion = true;
						}
					}
					finally
					{
						if (!ranToCompletion)
						{
							mContext.Controller.UndoTo(mta);
						}
					}

					return result;
				}
				finally
				{
					window.Owner = null;
					mIsDialogShowing = false;
					showNonModalWindowIfPossible();
					mContext.OnDialogClosed(new DialogEventArgs(window));
					IDisposable iwindow = window as IDisposable;

					if (iwindow != null)
					{
						iwindow.Dispose();
					}
				}
			}

			public bool? ShowDialog(CommonDialog dialog)
			{
				try
				{
					mContext.OnDialogShowing(new DialogEventArgs(null));
					mIsDialogShowing = true;
					hideNonModalWindows();
					return dialog.ShowDialog(mDialogOwner);
				}
				finally
				{
					mIsDialogShowing = false;
					showNonModalWindowIfPossible();
					mContext.OnDialogClosed(new DialogEventArgs(null));
				}
			}

			/// <summary>
			/// Hides every tool window and then shows only the requested one. A matching existing
			/// window is moved to the end of the list. A new one is created, owned and tracked
			/// until it closes. The other windows come back when a dialog ends or a tool window
			/// closes.
			/// </summary>
			public void Show(Func<Window, bool> searchCallback, Func<Window> createCallback)
			{
				if (searchCallback == null)
				{
					throw new ArgumentNullException("searchCallback");
				}

				if (createCallback == null)
				{
					throw new ArgumentNullException("createCallback");
				}

				hideNonModalWindows();

				Window window = null;

				foreach (Window w in mNonModalWindows)
				{
					if (searchCallback(w))
					{
						window = w;
						break;
					}
				}

				if (window != null)
				{
					mNonModalWindows.Remove(window);
					mNonModalWindows.Add(window);
					window.Show();
				}
				else
				{
					window = createCallback();
					window.Closed += window_Closed;
					mNonModalWindows.Add(window);
					window.Owner = mDialogOwner;

					try
					{
						window.Show();
					}
					catch (InvalidOperationException)
					{
						// Happens when window has break point set before it actually displays
						window_Closed(window, EventArgs.Empty);
					}
				}
			}

			public Window FindOpenWindow(Func<Window, bool> searchCallback)
			{
				foreach (Window window in mNonModalWindows)
				{
					if (searchCallback(window))
					{
						return window;
					}
				}

				return null;
			}

			/// <summary>
			/// Stops tracking the closed window, shows the hidden windows below it, and disposes it
			/// if it implements IDisposable.
			/// </summary>
			private void window_Closed(object sender, EventArgs e)
			{
				Window window = (Window) sender;
				window.Closed -= window_Closed;

				int index = mNonModalWindows.IndexOf(window);
				mNonModalWindows.RemoveAt(index);
				showNonModalWindowIfPossible();
				window.Owner = null;
				IDisposable idisp = window as IDisposable;

				if (idisp != null)
				{
					idisp.Dispose();
				}
			}

			/// <summary>
			/// Walks the list from the most recent window backwards, showing hidden windows until
			/// it meets a visible one. For example, with A, B and C tracked and C just closed after
			/// Show hid A and B, B is shown and then A. Nothing happens while a dialog is showing.
			/// </summary>
			private void showNonModalWindowIfPossible()
			{
				if (!mIsDialogShowing)
				{
					for (int i = mNonModalWindows.Count - 1; i >= 0; i--)
					{
						if (mNonModalWindows[i].Visibility != Visibility.Visible)
						{
							mNonModalWindows[i].Show();
						}
						else
						{
							break;
						}
					}
				}
			}

			private void hideNonModalWindows()
			{
				foreach (Window window in mNonModalWindows)
				{
					window.Hide();
				}
			}
		}
	}
}
