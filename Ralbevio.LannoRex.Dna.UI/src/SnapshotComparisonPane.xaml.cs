/*
 * Shows one section's body as it is stored in a selected snapshot, inside an embedded document
 * editor. It shows either the saved text or a generated markup against the live project. Section,
 * Snapshot and IsComparing are dependency properties, and their change callbacks drive everything:
 * a new Section replaces the combo's sorted snapshot list and re-checks the selection, while a
 * non-null Snapshot or a toggled IsComparing reloads the editor through loadSnapshot. Weak
 * collection-changed listeners on the project's snapshot list keep both the combo list and the
 * selection current without holding the pane alive. Ribbon commands switch modes, step through the
 * change markers of the last generated comparison, regenerate, print or clear the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.UI.Commands;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	#region SnapshotComparisonPane
	internal partial class SnapshotComparisonPane : ContentPane, IWeakEventListener, IDisposable
	{
		/// <summary>Identifies the <see cref="Section"/> dependency property.</summary>
		public static readonly DependencyProperty SectionProperty =
			DependencyProperty.Register("Section", typeof(Section), typeof(SnapshotComparisonPane), new FrameworkPropertyMetadata(null, OnSectionChanged));
		/// <summary>Identifies the <see cref="Snapshot"/> dependency property.</summary>
		public static readonly DependencyProperty SnapshotProperty =
			DependencyProperty.Register("Snapshot", typeof(Snapshot), typeof(SnapshotComparisonPane), new FrameworkPropertyMetadata(null, OnSnapshotChanged));
		/// <summary>Identifies the <see cref="IsComparing"/> dependency property.</summary>
		public static readonly DependencyProperty IsComparingProperty =
			DependencyProperty.Register("IsComparing", typeof(bool), typeof(SnapshotComparisonPane), new FrameworkPropertyMetadata(false, OnIsComparingChanged));

		// Indicates if the user has called Dispose
		bool mIsDisposed = false;

		// Contains the document for comparison of snapshot input with current Project for the current section
		private SpecDocumentGenerator mComparisonDocument;
		/// <summary>
		/// Set from IsComparing at the end of every loadSnapshot, so it records the mode the
		/// editor's current document was produced in. It can lag IsComparing, because a mode change
		/// made while Context is null loads nothing.
		/// </summary>
		bool mIsEditorComparing;

		#region Constructor
		/// <summary>Initializes a new instance of the <see cref="SnapshotComparisonPane"/> class.</summary>
		public SnapshotComparisonPane()
		{
			// Must run before RegisterChildPane, because the editor field declared in the XAML is
			// assigned only inside the generated InitializeComponent.
			InitializeComponent();

			// Register child panes
			RegisterChildPane(editor);
		}
		#endregion
		#region Public Methods
		/// <summary>Gets the <see cref="Section"/> being shown in the document editor.</summary>
		public Section Section
		{
			get { return (Section)GetValue(SectionProperty); }
			set { SetValue(SectionProperty, value); }
		}
		/// <summary>Gets the selected snapshot</summary>
		public Snapshot Snapshot {
			get { return (Snapshot)GetValue(SnapshotProperty); }
			set { SetValue(SnapshotProperty, value); }
		}
		/// <summary>Gets if in comparison mode</summary>
		public bool IsComparing {
			get { return (bool)GetValue(IsComparingProperty); }
			set { SetValue(IsComparingProperty, value); }
		}
		/// <summary>Gets the document editor.</summary>
		public DocumentEditor Editor {
			get { return editor; }
		}
		/// <summary>Gets a value indicating whether the pane has been disposed.</summary>
		public override bool IsDisposed {
			get { return mIsDisposed; }
		}
		/// <summary>Releases the document editor and the comparison document.</summary>
		public void Dispose()
		{
			// The comparison document exists only after a load in comparison mode, hence the null
			// check before releasing it.
			editor.Dispose();
			if (mComparisonDocument != null)
				mComparisonDocument.Dispose();

			mIsDisposed = true;
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Runs after every Section change, including a change to null. The combo gets a fresh
		/// sorted, filtered list for the new section, and then refresh decides whether the current
		/// Snapshot still fits.
		/// </summary>
		private static void OnSectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Update the section
			SnapshotComparisonPane pane = (SnapshotComparisonPane)d;

			Section section = pane.Section;
			if (section != null) {
				// The collection constructor reads section.Project.Snapshots, so a section
				// assigned here must have a project.
				SortedSnapshotCollection collection = new SortedSnapshotCollection(section);

				pane.cboSnapshot.ItemsSource = collection;
			}
			else {
				pane.cboSnapshot.ItemsSource = null;
			}

			// refresh only reassigns Snapshot. If the value stays the same, WPF raises no change,
			// and the editor is not reloaded by this call.
			pane.refresh();
		}

		/// <summary>
		/// A non-null new value is loaded. Setting Snapshot to null also calls loadSnapshot,
		/// which unloads the editor.
		/// </summary>
		private static void OnSnapshotChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Attempt to reload the snapshot
			SnapshotComparisonPane pane = (SnapshotComparisonPane)d;
			Snapshot snapshot = (Snapshot)e.NewValue;
			if (snapshot != null) {
				// quick update of project if comparing before loading the snapshot
				if (pane.IsComparing && pane.Context != null) pane.Context.RequestProjectUpdate();
			}
			// loadSnapshot may read Context.Storage, and the comparison branch always does, so
			// this path expects Context to be set once a snapshot is chosen; null unloads.
			pane.loadSnapshot();
		}

		private static void OnIsComparingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Attempt to reload the snapshot
			SnapshotComparisonPane pane = (SnapshotComparisonPane)d;
			// With no Context the new mode is only stored and nothing reloads. A project update is
			// requested only when switching into comparison, before loadSnapshot generates the
			// markup.
			if (pane.Context != null) {
				// quick update of project if comparing before loading the snapshot
				if (((bool)e.NewValue) && pane.Context != null) pane.Context.RequestProjectUpdate();
				pane.loadSnapshot();
			}
		}
		/// <summary>Binds the pane to the project.</summary>
		/// <param name="oldProject">The old value of the <see cref="Pane.Project"/> property.</param>
		/// <param name="project">The new value of the <see cref="Pane.Project"/> property.</param>
		protected override void BindToProject(Project oldProject, Project project)
		{
			// The old project's snapshot list is detached before the new one is attached, so
			// ReceiveWeakEvent only hears about the current project's snapshots.
			if (oldProject != null) {
				CollectionChangedEventManager.RemoveListener(oldProject.Snapshots, this);
			}
			if (project != null) {
				CollectionChangedEventManager.AddListener(project.Snapshots, this);
			}

			// Re-checks the selection against the new project. refresh clears Snapshot when the
			// section belongs to a different project or there is none.
			refresh();
		}

		#endregion

		#region Private Methods
		private void refresh()
		{
			// Refresh the snapshot if necessary
			Snapshot snapshot;
			// Snapshot survives only if section, snapshot, context and project are all set, the
			// section belongs to the context's project, and the snapshot still contains the
			// section; in every other case null is assigned.
			if ((Section != null) && (Snapshot != null) && (Context != null) && (Context.Project != null) && (Section.Project == Context.Project)) {
				snapshot = Snapshot;

				// If it doesn't check out any more, don't keep showing it
				if (snapshot != null) {
					// This is the same test SortedSnapshotCollection uses to filter its items, so
					// a snapshot that fails it also disappears from the combo.
					if (!snapshot.CheckHasSection(Section.Id))
						snapshot = null;
				}
			}
			else {
				snapshot = null;
			}

			Snapshot = snapshot;
		}

		/// <summary>
		/// If Snapshot or Section is null, the editor is unloaded. Otherwise the editor shows the
		/// snapshot's stored body for the section unchanged, or, when IsComparing, a document
		/// generated from that body and the current project.
		/// </summary>
		private void loadSnapshot()
		{
			// Determine the document source to load and the ID pair
			IDocumentSource source;
			IdPair? idPair;

			if ((Snapshot != null) && (Section != null)) {
				IDocumentSource docSource = Snapshot.GetSectionBody(Section.Id);
				// The body's content is pulled from storage only on first use; later loads of the
				// same source reuse it.
				if (!docSource.IsContentLoaded) {
					docSource.LoadContent(Context.Storage);
				}

				// Use the documentsource to get the content
				source = docSource;
				// The id pair reaches the editor only in plain view; the comparison view passes
				// none.
				idPair = docSource.IdPair;
			}
			else {
				source = null;
				idPair = null;
			}

			if (source != null) {
				if (IsComparing) {
					// Get comparison document
					SpecOptions options = new SpecOptions();
					options.IncludeDeletedTextInComparison = true;
					// Every comparison load builds a new generator and replaces
					// mComparisonDocument. The next/previous change commands then query that
					// object for ChangeCount and marker positions.
					if (mComparisonDocument != null)
						mComparisonDocument.Dispose();
					mComparisonDocument = new SpecDocumentGenerator(Context.Storage, options, Context.DirectProjectSettings, Context.Project, Section, source,
						new SpecComparisonOptions() { IncludeChangedRequirements = false, IncludeDeletedText = true, ShowDifferencesOnly = false }, false);
					// Generation is started before the converted result is saved to memory as
					// Docx, and those bytes are handed to the editor.
					mComparisonDocument.Start(true);
					using (MemoryStream output = new MemoryStream()) {
						mComparisonDocument.SaveConvertedDocument(output, Aspose.Words.SaveFormat.Docx);
						editor.LoadDocument(output.ToArray(), null, true);
					}
				}
				else
					editor.LoadDocument(source.GetContent(), idPair);

			}

			else
				editor.UnloadDocument();

			mIsEditorComparing = IsComparing;

			// Reset the combo box binding
			BindingExpression expression = cboSnapshot.GetBindingExpression(Selector.SelectedItemProperty);
			// The first load creates a one-way binding from Snapshot to the combo's SelectedItem.
			// Later loads only push the current value again, so the combo shows the snapshot
			// actually loaded. User picks flow back through cboSnapshot_SelectionChanged, not
			// through this binding.
			if (expression != null) {
				expression.UpdateTarget();
			}
			else {
				cboSnapshot.SetBinding(Selector.SelectedItemProperty, new Binding() { Path = new PropertyPath(SnapshotProperty), Source = this, Mode = BindingMode.OneWay });
			}
		}

		#endregion

		#region IWeakEventListener Members
		/// <summary>Receives events from the centralized event manager.</summary>
		/// <param name="managerType">The <see cref="Type"/> of the <see cref="WeakEventManager"/> calling this method.</param>
		/// <param name="sender">Object that originated the event.</param>
		/// <param name="e">Event data.</param>
		/// <returns>
		/// <see langword="true"/> if the listener handled the event; otherwise, <see langword="false"/>.
		/// </returns>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			// The flag is applied in the finally block, so Snapshot is cleared only after the
			// return value is decided, on every path that set it.
			bool refreshSnapshot = false;
			try {
				if (managerType != typeof(CollectionChangedEventManager))
					return false;

				NotifyCollectionChangedEventArgs collechtionEventArgs = e as NotifyCollectionChangedEventArgs;
				// Only removals, replacements and resets go on, as do events without collection
				// args. Adds and moves are acknowledged and change nothing.
				if ((collechtionEventArgs != null) && (collechtionEventArgs.Action != NotifyCollectionChangedAction.Remove) && (collechtionEventArgs.Action != NotifyCollectionChangedAction.Replace) && (collechtionEventArgs.Action != NotifyCollectionChangedAction.Reset)) {
					return true;
				}

				// We refresh if the current snapshot wasn't deleted from the project but became invalid
				if (Snapshot != null) {
					RootItemCollection<Snapshot> snapshots = sender as RootItemCollection<Snapshot>;
					// A selected snapshot is cleared when the sender is a snapshot collection and
					// the context's project no longer holds its id; otherwise the selection
					// stands. This reads Context.Project directly, so both must be set while the
					// pane listens.
					if ((snapshots != null) && (Context.Project.Snapshots.ContainsId(Snapshot.Id) == false))
						refreshSnapshot = true;
				}
				else {
					// With nothing selected the flag is set as well, and assigning null to an
					// already null Snapshot raises no change.
					refreshSnapshot = true;
				}

				return true;
			}
			finally {
				if (refreshSnapshot)
					Snapshot = null;
			}
		}
		#endregion

		private void cboSnapshot_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Anything other than a Snapshot in the combo's selection, including no selection,
			// clears Snapshot. Picking the snapshot already shown causes no reload, because the
			// property value does not change.
			Snapshot snapshot = cboSnapshot.SelectedItem as Snapshot;
			if (snapshot != null)
				Snapshot = snapshot;
			else
				Snapshot = null;
		}

		#region Commands
		#region InitializeCommands
		/// <summary>Initializes the commands.</summary>
		/// <param name="commandTable">Command table to work with.</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override void InitializeCommands(CommandTable commandTable)
		{
			// Each command gets a can-execute and an execute handler. The two toggle commands act
			// as a radio pair over IsComparing.
			commandTable.AddCommand(SnapshotComparisonCommands.ToggleViewMode, canToggleViewMode, executeToggleViewMode);
			commandTable.AddCommand(SnapshotComparisonCommands.ToggleCompareMode, canToggleCompareMode, executeToggleCompareMode);
			commandTable.AddCommand(SnapshotComparisonCommands.NextChange, canNextChange, executeNextChange);
			commandTable.AddCommand(SnapshotComparisonCommands.PreviousChange, canPreviousChange, executePreviousChange);
			commandTable.AddCommand(SnapshotComparisonCommands.RefreshDocument, canRefreshDocument, executeRefreshDocument);
			commandTable.AddCommand(SnapshotComparisonCommands.Print, canPrint, executePrint);
			commandTable.AddCommand(SnapshotComparisonCommands.Close, canClose, executeClose);
		}
		#endregion
		#region ToggleViewMode
		private bool canToggleViewMode(ICommand command, object parameter)
		{
			ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
			if (checkableParameter != null) {
				// View mode shows as checked whenever the pane is not comparing. Both toggles are
				// enabled only while a snapshot is selected.
				checkableParameter.IsChecked = !IsComparing;
				checkableParameter.Handled = true;
			}

			// Check criteria for enabling the command
			return ((Snapshot != null));
		}
		/// <summary>
		/// Turning comparison off goes through OnIsComparingChanged, which reloads the plain
		/// snapshot; the check state is then refreshed from the new value.
		/// </summary>
		private bool executeToggleViewMode(ICommand command, object parameter)
		{
			if (Snapshot != null)
				IsComparing = false;

			ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
			if (checkableParameter != null) {
				checkableParameter.IsChecked = !IsComparing;
				checkableParameter.Handled = true;
			}

			return true;
		}
		#endregion
		#region ToggleCompareMode
		private bool canToggleCompareMode(ICommand command, object parameter)
		{
			ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
			if (checkableParameter != null) {
				checkableParameter.IsChecked = IsComparing;
				checkableParameter.Handled = true;
			}

			return ((Snapshot != null));
		}
		/// <summary>
		/// Turning comparison on goes through OnIsComparingChanged, which requests a project update
		/// and regenerates the comparison before the check state is refreshed.
		/// </summary>
		private bool executeToggleCompareMode(ICommand command, object parameter)
		{
			if (Snapshot != null)
				IsComparing = true;

			ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
			if (checkableParameter != null) {
				checkableParameter.IsChecked = IsComparing;
				checkableParameter.Handled = true;
			}

			return true;
		}
		#endregion
		#region NextChange
		private bool canNextChange(ICommand command, object parameter)
		{
			// Check if in comparison mode
			if ((Snapshot != null) && (IsComparing == true) && (mComparisonDocument != null) && (mComparisonDocument.ChangeCount > 0)) {
				// Check if there are change markers after this one
				int index = mComparisonDocument.FindChangeIndexBefore(editor.Editor.SelectionPosition);
				// Next is available while the marker found before the caret is below the last one.
				// With 4 changes, index 2 enables it and index 3 does not.
				return (index < mComparisonDocument.ChangeCount - 1);
			}
			return false;
		}
		private bool executeNextChange(ICommand command, object parameter)
		{
			// Check if in comparison mode

			if ((Snapshot != null) && (IsComparing == true) && (mComparisonDocument != null) && (mComparisonDocument.ChangeCount > 0) ) {
				// Check if there are change markers after this one
				int index = mComparisonDocument.FindChangeIndexBefore(editor.Editor.SelectionPosition);
				// Selects marker index + 1: index 1 of 3 moves to 2, and a lookup result of -1
				// would move to the first marker.
				if (index < mComparisonDocument.ChangeCount - 1) {
					// Move to the next marker
					mComparisonDocument.SelectChange(editor, index +1);
					return true;
				}
			}

			return false;
		}
		#endregion
		#region PreviousChange
		private bool canPreviousChange(ICommand command, object parameter)
		{
			// Check if in comparison mode
			if ((Snapshot != null) && (IsComparing == true) && (mComparisonDocument != null) && (mComparisonDocument.ChangeCount > 0)) {
				// Check if there are change markers before this one
				int index = mComparisonDocument.FindChangeIndexBefore(editor.Editor.SelectionPosition);
				// Previous needs a marker before the one found: index 2 enables it and index 0
				// does not.
				return (index > 0);
			}
			return false;
		}
		private bool executePreviousChange(ICommand command, object parameter)
		{
			// Check if in comparison mode

			if ((Snapshot != null) && (IsComparing == true) && (mComparisonDocument != null) && (mComparisonDocument.ChangeCount > 0)) {
				// Check if there are change markers before this one
				int index = mComparisonDocument.FindChangeIndexBefore(editor.Editor.SelectionPosition);
				// Selects marker index - 1, so from index 2 the selection moves to index 1.
				if (index > 0) {
					// Move to the previous marker
					mComparisonDocument.SelectChange(editor, index - 1);
					return true;
				}
			}

			return false;
		}
		#endregion
		#region RefreshDocument
		/// <summary>
		/// Only the comparison view is regenerated, so the command needs a snapshot and comparison
		/// mode.
		/// </summary>
		private bool canRefreshDocument(ICommand command, object parameter)
		{
			return (Snapshot != null) && (IsComparing);
		}
		private bool executeRefreshDocument(ICommand command, object parameter)
		{
			if (Snapshot != null && (IsComparing)) {
				// The project update is requested before loadSnapshot builds a new comparison
				// document. Context is used without a null check, so it must be set here.
				Context.RequestProjectUpdate();
				loadSnapshot();
			}
			return true;
		}
		#endregion
		#region Print
		private bool canPrint(ICommand command, object parameter)
		{
			return ((Context != null) && (Context.Project != null) && (Section != null) && (Snapshot != null));
		}
		private bool executePrint(ICommand command, object parameter)
		{
			if ((Context != null) && (Context.Project != null) && (Section != null) && (Snapshot != null)) {
				byte[] documentGenerated;
				string documentName;

				if (IsComparing) {
					// Print builds its own generator instead of reusing mComparisonDocument. It
					// takes Context.SpecOptions rather than the load-time options and is disposed
					// as soon as its XPS bytes are taken.
					using (SpecDocumentGenerator comparisonDocument = new SpecDocumentGenerator(Context.Storage, Context.SpecOptions, Context.DirectProjectSettings, Context.Project, Section, Snapshot.GetSectionBody(Section.Id),
							new SpecComparisonOptions() { IncludeChangedRequirements = false, IncludeDeletedText = true, ShowDifferencesOnly = false }, true)) {
						ProgressDialog dlg = new ProgressDialog(comparisonDocument, UI.Properties.Resources.Document_ProgressDialogTitle);
						// Generation starts asynchronously, the progress dialog tracks that
						// generator, and the XPS is fetched once Context.ShowDialog returns.
						comparisonDocument.StartAsync();
						Context.ShowDialog(dlg);
						documentGenerated = comparisonDocument.GetGeneratedXps();
					}
					documentName = String.Format(CultureInfo.CurrentCulture, UI.Properties.Resources.SnapshotComparisonPane_ComparisonPrintJobFormat, Section.Name);
				}
				else {
					// Plain view prints the snapshot's stored section body through a section
					// document generator.
					using (SectionDocumentGenerator generator = new SectionDocumentGenerator(Context.Project, Context.Storage, Snapshot.GetSectionBody(Section.Id), Context.DirectProjectSettings)) {
						ProgressDialog dlg = new ProgressDialog(generator, UI.Properties.Resources.Document_ProgressDialogTitle);
						generator.StartAsync();
						Context.ShowDialog(dlg);
						documentGenerated = generator.GetGeneratedXps();
					}
					string sectionName = Section.Name;
				}
				// If no XPS was generated, nothing is printed and the command returns false. The
				// print job is named after the pane's Title.
				if (documentGenerated != null) {
					PrintingHelper.PrintDocument(Context, documentGenerated, Title);
					return true;
				}
				return false;
			}
			return false;
		}
		#endregion
		#region Close
		private bool canClose(ICommand command, object parameter)
		{
			return ((Snapshot != null));
		}
		private bool executeClose(ICommand command, object parameter)
		{
			// Closing only clears Snapshot, and OnSnapshotChanged then unloads the editor.
			Snapshot = null;

			return true;
		}
		#endregion
		#region SortedSnapshotCollection class
		/// <summary>Displays a sorted collection of snapshots</summary>
		private class SortedSnapshotCollection : DependencyObject, IList<Snapshot>, INotifyCollectionChanged, INotifyPropertyChanged, IWeakEventListener
		{
			/// <summary>
			/// Holds the snapshots of the section's project that contain the section, newest first.
			/// </summary>
			private List<Snapshot> mList;
			private Section mSection;
			/// <summary>
			/// Incremented on every change, so an enumerator started earlier throws on its next
			/// step.
			/// </summary>
			private int mVersion;

			/// <summary>
			/// Builds the list once and then follows the project's snapshot list through a weak
			/// listener, so that list does not keep this collection alive.
			/// </summary>
			public SortedSnapshotCollection(Section section)
			{
				if (section == null)
					throw new ArgumentNullException("section");

				mSection = section;

				// Initialize the list
				resetList();

				// Listen to changes of the project snapshots
				CollectionChangedEventManager.AddListener(mSection.Project.Snapshots, this);
			}

			#region IWeakEventListener
			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType == typeof(CollectionChangedEventManager)) {
					NotifyCollectionChangedEventArgs eventArgs = e as NotifyCollectionChangedEventArgs;
					if (eventArgs != null) {
						handleSnapshotCollectionChanged(eventArgs);
					}
					else {
						// Events without collection args trigger a full rebuild.
						resetList();
					}
					return true;
				}
				return false;
			}
			#endregion
			private void handleSnapshotCollectionChanged(NotifyCollectionChangedEventArgs e)
			{
				// Replace is handled as removal of the old items followed by insertion of the new
				// ones, each with its own single-item notification. Move matches no branch and
				// leaves the list as it is.
				if ((e.Action == NotifyCollectionChangedAction.Remove) || (e.Action == NotifyCollectionChangedAction.Replace)) {
					foreach (Snapshot snapshot in e.OldItems) {
						int index = mList.IndexOf(snapshot);
						// Old items that were filtered out were never in the list, so they are
						// skipped without notification.
						if (index != -1) {
							mList.RemoveAt(index);
							mVersion++;
							// Count and the indexer name Item[] are the property names WPF
							// bindings watch when a list changes.
							OnPropertyChanged("Count");
							OnPropertyChanged("Item[]");
							OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, snapshot, index));
						}
					}
				}
				if ((e.Action == NotifyCollectionChangedAction.Add) || (e.Action == NotifyCollectionChangedAction.Replace)) {
					foreach (Snapshot snapshot in e.NewItems) {
						// A new item is inserted only if it contains the section, at the position
						// that keeps newest-first order.
						if (isSnapshotValid(snapshot)) {
							int index = findNewSnapshotIndex(snapshot);
							mList.Insert(index, snapshot);
							mVersion++;
							OnPropertyChanged("Count");
							OnPropertyChanged("Item[]");
							OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, snapshot, index));
						}
					}
				}
				if (e.Action == NotifyCollectionChangedAction.Reset) {
					resetList();
				}
			}

			/// <summary>
			/// Returns the first index that holds an older snapshot. With creation dates [10, 8,
			/// 5], a new 8 goes to index 2 after the existing 8, a new 12 goes to index 0, and a
			/// new 3 goes to the end at index 3.
			/// </summary>
			private int findNewSnapshotIndex(Snapshot snapshot)
			{
				// Snapshot sort order criterion: new snapshots are inserted just before previous, older snapshots
				DateTimeOffset snapshotCreationDate = snapshot.CreationDate;

				for (int index = 0; index < mList.Count; index++) {
					if (mList[index].CreationDate < snapshotCreationDate)
						return index;
				}

				// If none of them is older, insert it at the end
				return mList.Count;
			}

			private void resetList()
			{
				mList = new List<Snapshot>(mSection.Project.Snapshots);

				// Invalid entries are removed walking backward, so each removal leaves the indexes
				// still to be visited unchanged.
				for (int index = mList.Count - 1; index >= 0; index--) {
					if (!isSnapshotValid(mList[index]))
						mList.RemoveAt(index);
				}

				// A single Reset notification stands for the whole rebuild, so bound views reload
				// everything.
				sortList();
				mVersion++;
				OnPropertyChanged("Count");
				OnPropertyChanged("Item[]");
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}

			private bool isSnapshotValid(Snapshot snapshot)
			{
				return snapshot.CheckHasSection(mSection.Id);
			}

			private void sortList()
			{
				// Snapshot sort order criterion: newest first
				Comparison<Snapshot> sortPredicate = delegate (Snapshot x, Snapshot y) {
					// Negating CompareTo sorts by creation date in descending order. List.Sort is
					// not stable, so snapshots with equal dates may come in any order.
					return -x.CreationDate.CompareTo(y.CreationDate);
				};

				mList.Sort(sortPredicate);
			}

			#region IList<Snapshot> Members
			/// <summary>Gets the snapshot at the given index.</summary>
			public Snapshot this[int index] {
				get { return mList[index]; }
			}
			Snapshot IList<Snapshot>.this[int index] {
				get { return this[index]; }
				// The writable indexer and every interface mutator throw. The list changes only
				// through project snapshot events.
				set { throw new NotSupportedException(); }
			}
			/// <summary>Determines the index of a specific item in the <see cref="T:System.Collections.Generic.IList`1"/>.</summary>
			/// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.IList`1"/>.</param>
			/// <returns>The index of <paramref name="item"/> if found in the list; otherwise, -1.</returns>
			public int IndexOf(Snapshot item)
			{
				return mList.IndexOf(item);
			}
			void IList<Snapshot>.Insert(int index, Snapshot item)
			{
				throw new NotSupportedException();
			}
			void IList<Snapshot>.RemoveAt(int index)
			{
				throw new NotSupportedException();
			}
			#endregion
			#region ICollection<Snapshot> Members
			/// <summary>Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</summary>
			public int Count {
				get { return mList.Count; }
			}
			/// <summary>Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.</summary>
			public bool IsReadOnly {
				get { return true; }
			}
			/// <summary>Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.</summary>
			/// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
			/// <returns>True if item is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.</returns>
			public bool Contains(Snapshot item)
			{
				return IndexOf(item) != -1;
			}
			void ICollection<Snapshot>.CopyTo(Snapshot[] array, int arrayIndex)
			{
				// Copies directly from the underlying list.
				mList.CopyTo(array, arrayIndex);
			}
			void ICollection<Snapshot>.Add(Snapshot item)
			{
				throw new NotSupportedException();
			}
			void ICollection<Snapshot>.Clear()
			{
				throw new NotSupportedException();
			}
			bool ICollection<Snapshot>.Remove(Snapshot item)
			{
				throw new NotSupportedException();
			}
			#endregion
			#region IEnumerable<Snapshot> Members
			/// <summary>Returns an enumerator that iterates through the collection.</summary>
			/// <returns>A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.</returns>
			public IEnumerator<Snapshot> GetEnumerator()
			{
				// Because this is an iterator, count and version are captured on the first
				// MoveNext. Any change after that throws before the next item is returned, but a
				// change after the last item goes unnoticed.
				int count = Count;
				int version = mVersion;

				for (int index = 0; index < count; index++) {
					if (version != mVersion) {
						throw new InvalidOperationException(UI.Properties.Resources.InvalidOperationException_CannotEnumerateChangedCollection);
					}
					yield return this[index];
				}
			}
			#endregion
			#region IEnumerable Members
			/// <summary>Returns an enumerator that iterates through a collection.</summary>
			/// <returns>A <see cref="T:System.Collections.IEnumerator"/> that can be used to iterate through the collection.</returns>
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
			#endregion
			#region INotifyCollectionChanged Members
			/// <summary>Occurs when the collection changes.</summary>
			public event NotifyCollectionChangedEventHandler CollectionChanged;
			private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
			{
				// The handler is copied to a local before the null check, so an unsubscribe
				// between the check and the call cannot cause a null invocation.
				NotifyCollectionChangedEventHandler collectionChangedEvent = CollectionChanged;
				if (collectionChangedEvent != null)
					collectionChangedEvent(this, e);
			}
			#endregion
			#region INotifyPropertyChanged Members
			/// <summary>Occurs when a property value changes.</summary>
			public event PropertyChangedEventHandler PropertyChanged;
			private void OnPropertyChanged(string propertyName)
			{
				OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
			}
			private void OnPropertyChanged(PropertyChangedEventArgs e)
			{
				PropertyChangedEventHandler propertyChangedEvent = PropertyChanged;
				if (propertyChangedEvent != null)
					propertyChangedEvent(this, e);
			}
			#endregion
		}
		#endregion
		#endregion
	}
	#endregion
}
