/*
 * Suggests existing requirements as the user types a name, and raises events when one is picked or
 * a new one with the typed name is asked for. The pane keeps its own copy of the project's
 * requirements, kept current through weak collection-changed events, and bumps a version counter
 * on every change. Each text change is classified as a small edit or not: small edits ask the
 * running Searcher to refine its matches, while anything else throws the Searcher away and starts
 * a new one. A Searcher scans the shared list on a thread-pool thread and posts each match to the
 * list box through the dispatcher. One lock object guards the list, the version, the current
 * Searcher, its flags and the list box items.
 */
using System.CodeDom.Compiler;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Linq;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Pane that lets the user select or add a requirement.
	/// </summary>
    internal partial class NewRequirementPane :
        ContentPane,
        IWeakEventListener,
        IDisposable
    {
        #region statics
        /// <summary>
        /// Routed command for adding a category, created with an Alt+Return key gesture.
        /// </summary>
        public static RoutedCommand AddCategoryCommand
        {
            get { return mAddCategoryCommand; }
        }
        private static RoutedCommand mAddCategoryCommand = new RoutedCommand(
            "AddCategory", typeof(NewRequirementPane),
            CommandUtility.Gestures(new KeyGesture(System.Windows.Input.Key.Return, ModifierKeys.Alt)));

        /// <summary>
        /// Registered with a default of true, so category adding is enabled unless a caller turns
        /// it off.
        /// </summary>
        public static DependencyProperty EnableAddCategoryProperty = DependencyProperty.Register(
            "EnableAddCategory", typeof(bool), typeof(NewRequirementPane), new FrameworkPropertyMetadata(true));
        #endregion

        #region fields
        /// <summary>
        /// Guards mAllRequirements, mRequirementsVersion, mSearcher, the Searcher flags and changes
        /// to lstMatches.Items, because the UI thread and a thread-pool Searcher both touch them.
        /// </summary>
        private object mLock = new object();
        /// <summary>
        /// The one Searcher whose results may reach the list box; its work items check against this
        /// field before touching the list box.
        /// </summary>
        private Searcher mSearcher;
        /// <summary>
        /// Text as of the previous TextChanged, compared with the new text to decide between
        /// refining and restarting the search.
        /// </summary>
        private string mLastText;
        /// <summary>
        /// The same list instance is read by the Searcher, so it must only be changed under mLock.
        /// </summary>
        private List< Requirement> mAllRequirements;
        /// <summary>
        /// Bumped on every change to mAllRequirements; a Searcher that sees a different value
        /// rechecks its matches and scans again from the start.
        /// </summary>
        private int mRequirementsVersion;
        #endregion

        #region API
        /// <summary>
        /// Create new requirement selector/adder
        /// </summary>
        public NewRequirementPane()
        {
            InitializeComponent();

            // Starting mLastText empty makes the first typed character count as a one-character
            // append, which reaches updateMatching and from there restartMatching, since no
            // Searcher exists yet.
            this.mAllRequirements = new List< Requirement>();
            this.mLastText = string.Empty;

            this.txtName.GotFocus += new RoutedEventHandler(txtName_GotFocus);
        }

        private void txtName_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed path does any work; the finalizer path has nothing to release here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Ends the spell checking that WpfTextBoxAdapter keeps for the name box.
                WpfTextBoxAdapter.EndSpellChecking(this.txtName);
            }
        }

        /// <summary>
        /// Are we allowed to add a new category?
        /// </summary>
        public bool EnableAddCategory
        {
            get { return (bool)this.GetValue(EnableAddCategoryProperty); }
            set { this.SetValue(EnableAddCategoryProperty, value); }
        }
        #endregion

        #region ContentPane overrides
        /// <summary>
        /// Moves the collection-changed subscription from the old project to the new one and
        /// rebuilds the local copy of its requirements. With no project the copy stays empty.
        /// </summary>
        protected override void BindToProject(Project oldProject, Project project)
        {
            // Removing the old listener first keeps changes to the old project's requirements from
            // reaching this pane.
            if (oldProject != null)
                CollectionChangedEventManager.RemoveListener(oldProject.Requirements, this);

            lock (this.mLock)
            {
                this.mAllRequirements.Clear();

                if (project != null)
                {
                    foreach (Requirement requirement in project.Requirements)
                    {
                        this.mAllRequirements.Add(requirement);
                    }
                    CollectionChangedEventManager.AddListener(project.Requirements, this);
                }
                // Bumping the version makes any running Searcher drop stale matches and rescan the
                // rebuilt list.
                this.mRequirementsVersion++;
            }
        }
        #endregion

        #region handlers
        /// <summary>
        /// The item template puts each requirement on a Button, so the Button's DataContext is the
        /// requirement that was clicked.
        /// </summary>
        private void item_Click(object sender, RoutedEventArgs e)
        {
            if (e.Source is Button item)
            {
                if (item.DataContext is Requirement requirement)
                {
                    // Clearing the box before raising the event also empties the match list,
                    // because TextChanged stops matching on empty text.
                    this.txtName.Clear();
                    this.OnRequirementSelected(new RequirementSelectedEventArgs(requirement));
                }
            }
        }

        private void lstMatches_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Requirement requirement = this.lstMatches.SelectedItem as Requirement;
                if (requirement != null)
                {
                    this.txtName.Clear();
                    this.OnRequirementSelected(new RequirementSelectedEventArgs(requirement));
                }
            }
            else if (e.Key == Key.Up)
            {
                // Up on the first item hands focus back to the text box, which pairs with Down in
                // txtName_PreviewKeyDown moving into the list.
                if (this.lstMatches.SelectedIndex == 0)
                {
                    this.txtName.Focus();
                }
            }
        }

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			this.addRequirement();
		}

		private void txtName_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				// Return adds only while the Add button is enabled and some text has been typed.
				if (btnAdd.IsEnabled && txtName.Text.Length > 0)
				{
					addRequirement();
				}
			}
		}

        /// <summary>
        /// Handled on preview so Down reaches the list before the text box deals with the key; it
        /// selects the first match and moves focus into the list.
        /// </summary>
        private void txtName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                if (this.lstMatches.Items.Count > 0)
                {
                    this.lstMatches.SelectedIndex = 0;
                    this.lstMatches.Focus();
                }
            }
        }

		/// <summary>
		/// Does nothing without a context, a project or typed text. Otherwise it raises
		/// QueryAddRequirement with the typed name and leaves the actual creation to the event's
		/// handlers.
		/// </summary>
		private void addRequirement()
		{
			if (base.Context != null)
			{
				Project project = base.Context.Project;
				if (project != null && !string.IsNullOrEmpty(this.txtName.Text))
				{
					// The name is captured first because the next line empties the text box.
					var name = this.txtName.Text;

					this.txtName.Clear();
					this.OnQueryAddRequirement(new QueryAddItemEventArgs(name));
					// Focus is put back through the dispatcher so that it happens after the
					// current input and the handlers have finished, rather than inside them.
					this.Dispatcher.BeginInvoke(new Action(
						delegate
						{
							this.txtName.Focus();
						}
					));
				}
			}
		}

		/// <summary>
		/// An empty box stops matching. Otherwise the edit is checked for being small. Same length
		/// with at most one differing character, such as "abc" to "abd", counts as small. One
		/// character added or removed at either end, such as "abc" to "abcd", "xabc" or "ab", also
		/// counts. Small edits refine the current Searcher. Anything else, such as "abd" to "abxd"
		/// or pasting several characters, restarts it.
		/// </summary>
		private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtName.Text))
            {
                this.stopMatching();
            }
            else
            {
                bool isSmallEdit = true;
                if (this.txtName.Text.Length == this.mLastText.Length)
                {
                    // Set on the first differing character; a second difference marks the edit as
                    // too large.
                    bool foundDifference = false;
                    for (int i = 0; i < this.mLastText.Length; i++)
                    {
                        if (this.mLastText[i] != this.txtName.Text[i])
                        {
                            if (!foundDifference)
                            {
                                foundDifference = true;
                            }
                            else
                            {
                                isSmallEdit = false;
                                break;
                            }
                        }
                    }
                }
                else if (this.txtName.Text.Length == this.mLastText.Length + 1)
                {
                    // The new text must be the old text with one character added at the end or at
                    // the front.
                    if (!this.txtName.Text.StartsWith(this.mLastText, StringComparison.Ordinal) && !this.txtName.Text.EndsWith(this.mLastText, StringComparison.Ordinal))
                    {
                        isSmallEdit = false;
                    }
                }
                else if (this.txtName.Text.Length == this.mLastText.Length - 1)
                {
                    // The old text must be the new text with one character removed from the end or
                    // the front.
                    if (!this.mLastText.StartsWith(this.txtName.Text, StringComparison.Ordinal) && !this.mLastText.EndsWith(this.txtName.Text, StringComparison.Ordinal))
                    {
                        isSmallEdit = false;
                    }
                }
                else
                {
                    isSmallEdit = false;
                }
                if (!isSmallEdit)
                {
                    this.restartMatching();
                }
                else
                {
                    this.updateMatching();
                }
            }
            // Stored whatever path was taken, so the next change is compared with this text; the
            // null check keeps the later length comparisons from failing.
            this.mLastText = (this.txtName.Text ?? string.Empty);
        }

        /// <summary>
        /// Cancels the current Searcher and empties the list box. Its queued dispatcher work sees
        /// mSearcher changed or the cancel flag and adds or removes nothing.
        /// </summary>
        private void stopMatching()
        {
            lock (this.mLock)
            {
                if (this.mSearcher != null)
                {
                    this.mSearcher.Stop();
                    this.mSearcher = null;
                }
                this.lstMatches.Items.Clear();
            }
        }

        /// <summary>
        /// Lets the existing Searcher keep matches that still fit the new text and drop the rest,
        /// so the list box changes only where needed. Without a Searcher it starts one.
        /// </summary>
        private void updateMatching()
        {
            lock (this.mLock)
            {
                if (this.mSearcher != null)
                {
                    this.mSearcher.Update(this.txtName.Text);
                }
                else
                {
                    this.restartMatching();
                }
            }
        }

        /// <summary>
        /// Stopping and creating happen under one lock, which Monitor lets this thread take again
        /// inside stopMatching. The new Searcher's worker therefore cannot see the pane between the
        /// two steps.
        /// </summary>
        private void restartMatching()
        {
            lock (this.mLock)
            {
                this.stopMatching();
                this.mSearcher = new Searcher(this, this.txtName.Text);
            }
        }

        /// <summary>
        /// Applies the collection change to the local copy. Reset reloads it from the current
        /// project, and any other action changes nothing but the version. It then bumps the version
        /// and hands the current text to the Searcher again, so matches are rechecked against the
        /// changed list.
        /// </summary>
        private void handleRequirementsChanged(NotifyCollectionChangedEventArgs e)
        {
            lock (this.mLock)
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    for (int i =0; i < e.NewItems.Count; i++)
                    {
                        this.mAllRequirements.Add((Requirement)e.NewItems[i]);
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    for (int j = 0; j < e.OldItems.Count; j++)
                    {
                        this.mAllRequirements.Remove((Requirement)e.OldItems[j]);
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Replace)
                {
                    for (int k = 0; k < e.OldItems.Count; k++)
                    {
                        // Each old item is replaced in place, keeping its position in the local
                        // list.
                        int index = this.mAllRequirements.IndexOf((Requirement)e.OldItems[k]);
                        this.mAllRequirements[index] = (Requirement)e.NewItems[k];
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    this.mAllRequirements.Clear();
                    foreach (Requirement requirement in base.Context.Project.Requirements)
                    {
                        this.mAllRequirements.Add(requirement);
                    }
                }
                this.mRequirementsVersion++;
                // Monitor locks are re-entrant, so taking mLock again here on the same thread does
                // not block.
                lock (this.mLock)
                {
                    if (this.mSearcher != null)
                    {
                        this.mSearcher.Update(this.txtName.Text);
                    }
                }
            }
        }
        #endregion

        #region IWeakEventListener Members
        /// <summary>
        /// Part of the WPF weak-event pattern: returns true only for CollectionChangedEventManager
        /// events, which tells the manager the event was handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                NotifyCollectionChangedEventArgs args = e as NotifyCollectionChangedEventArgs;
                if (args == null)
                {
                    // Arguments that are not collection-change arguments are treated as Reset, so
                    // the whole list is reloaded from the project.
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                }
				handleRequirementsChanged(args);
                return true;
            }
            return false;
        }
        #endregion

        #region Events
        /// <summary>
        /// Event raised when a requirement was selected.
        /// </summary>
        public event EventHandler< RequirementSelectedEventArgs> RequirementSelected;

        protected virtual void OnRequirementSelected(RequirementSelectedEventArgs e)
        {
            // Copying the delegate before the null check keeps a handler removed in between from
            // causing a null call.
            EventHandler< RequirementSelectedEventArgs> handlers = this.RequirementSelected;
            if (handlers != null)
            {
                handlers(this, e);
            }
        }

        /// <summary>
        /// Event raised when asked to create a new requirement.
        /// </summary>
        public event EventHandler< QueryAddItemEventArgs> QueryAddRequirement;

        protected virtual void OnQueryAddRequirement(QueryAddItemEventArgs e)
        {
            EventHandler< QueryAddItemEventArgs> handlers = this.QueryAddRequirement;
            if (handlers != null)
            {
                handlers(this, e);
            }
        }

        /// <summary>
        /// Event raised when asked to create a new category.
        /// </summary>
        public event EventHandler< QueryAddItemEventArgs> QueryAddCategory;

        protected virtual void OnQueryAddCategory(QueryAddItemEventArgs e)
        {
            EventHandler< QueryAddItemEventArgs> handlers = this.QueryAddCategory;
            if (handlers != null)
            {
                handlers(this, e);
            }
        }
		#endregion

		#region Searcher
		/// <summary>
		/// Finds requirements whose names match a text, running on the thread pool. It holds the
		/// owner's own requirement list and lock rather than copies. It tracks the owner's version
		/// to know when its matches must be rechecked, and reports additions and removals to the
		/// list box on the UI thread.
		/// </summary>
		private class Searcher
        {
            #region attributes
            private NewRequirementPane mOwner;
            private List< Requirement> mAllRequirements;
            private int mAllRequirementsVersion;
            private List< Requirement> mMatches;
            private TextSearcher mSearcher;
            private bool mIsFinished;
            private bool mIsCancelled;
            #endregion

            #region API
            /// <summary>
            /// Starting one version behind the owner makes the first pass run a recheck, which is
            /// empty, and then scan from index 0.
            /// </summary>
            public Searcher(NewRequirementPane owner, string text)
            {
                this.mOwner = owner;
                this.mAllRequirements = this.mOwner.mAllRequirements;
                // With text "ab" and owner version 5, this stores 4; the worker sees 4 != 5,
                // stores 5, rechecks and scans.
                this.mAllRequirementsVersion = this.mOwner.mRequirementsVersion - 1;
                this.mMatches = new List< Requirement>();
                // Set here so the Update call below queues the first work item.
                this.mIsFinished = true;
                this.Update(text);
            }

            /// <summary>
            /// Update to match a new text.
            /// </summary>
            public void Update(string text)
            {
                this.mAllRequirementsVersion = this.mOwner.mRequirementsVersion - 1;
                this.mSearcher = new TextSearcher(text, false);
                if (this.mIsFinished)
                {
                    // A work item is queued only while mIsFinished is set.
                    this.mIsFinished = false;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(this.threadStart));
                }
            }

            /// <summary>
            /// Stop matching requirements.
            /// </summary>
            public void Stop()
            {
                // Cancelling under the owner's lock means the worker sees it at its next locked
                // check, and UI-thread callbacks stop changing the list box.
                lock (this.mOwner.mLock)
                {
                    this.mIsCancelled = true;
                }
            }
            #endregion

            #region threading
            private void threadStart(object state)
            {
                this.findMatches();
            }

            /// <summary>
            /// Called on the worker thread, it re-posts itself to the UI thread with BeginInvoke
            /// and returns. BeginInvoke does not wait, so the worker is not blocked while it holds
            /// the lock. On the UI thread the item is added only if this is still the owner's
            /// Searcher, it is not cancelled, and the requirement was not removed from the matches
            /// meanwhile.
            /// </summary>
            private void addRequirementToOwner(Requirement requirement)
            {
                if (Thread.CurrentThread != this.mOwner.Dispatcher.Thread)
                {
                    this.mOwner.Dispatcher.BeginInvoke(new Action< Requirement>(this.addRequirementToOwner), requirement);
                    return;
                }
                lock (this.mOwner.mLock)
                {
                    if (this.mOwner.mSearcher == this && !this.mIsCancelled && this.mMatches.Contains(requirement))
                    {
                        this.mOwner.lstMatches.Items.Add(requirement);
                    }
                }
            }

            /// <summary>
            /// Mirrors addRequirementToOwner. The item is removed only if it has not been matched
            /// again before the UI thread runs this.
            /// </summary>
            private void removeRequirementFromOwner(Requirement requirement)
            {
                if (Thread.CurrentThread != this.mOwner.Dispatcher.Thread)
                {
                    this.mOwner.Dispatcher.BeginInvoke(new Action< Requirement>(this.removeRequirementFromOwner), requirement);
                    return;
                }
                lock (this.mOwner.mLock)
                {
                    if (this.mOwner.mSearcher == this && !this.mIsCancelled && !this.mMatches.Contains(requirement))
                    {
                        this.mOwner.lstMatches.Items.Remove(requirement);
                    }
                }
            }
            #endregion

            /// <summary>
            /// Worker loop. It first checks cancellation, then version changes, which trigger a
            /// recheck and restart the scan at 0. Otherwise it tests one requirement per pass.
            /// Matching itself runs outside the lock so the UI thread is not held up.
            /// </summary>
            private void findMatches()
            {
                int i = 0;
                while (true)
                {
                    bool versionChanged;
                    Requirement item;
                    lock (this.mOwner.mLock)
                    {
                        if (this.mIsCancelled)
                        {
                            lock (this.mOwner.mLock)
                            {
                                this.mIsFinished = true;
                            }
                            return;
                        }
                        if (this.mAllRequirementsVersion != this.mOwner.mRequirementsVersion)
                        {
                            this.mAllRequirementsVersion = this.mOwner.mRequirementsVersion;
                            versionChanged = true;
                        }
                        else
                        {
                            if (this.mOwner.mSearcher != this)
                            {
                                // Waits 100 ms at a time until this instance is the owner's
                                // current Searcher.
                                Thread.Sleep(100);
                                continue;
                            }
                            versionChanged = false;
                        }
                    }

                    if (versionChanged)
                    {
                        if (!this.recheck())
                        {
                            lock (this.mOwner.mLock)
                            {
                                this.mIsFinished = true;
                            }
                            break;
                        }
                        i = 0;
                    }
                    else
                    {
                        // At the end of the list the scan finishes only if nothing changed
                        // meanwhile; otherwise the next pass sees the new version and rechecks.
                        if (i >= this.mAllRequirements.Count)
                        {
                            lock (this.mOwner.mLock)
                            {
                                if (this.mAllRequirementsVersion == this.mOwner.mRequirementsVersion)
                                {
                                    this.mIsFinished = true;
                                    break;
                                }
                                continue;
                            }
                        }

                        lock (this.mOwner.mLock)
                        {
                            // The list may have shrunk since the count was checked above, so the
                            // index is tested again under the lock before reading.
                            if (i < 0 || i >= this.mAllRequirements.Count)
                            {
                                continue;
                            }
                            item = this.mAllRequirements[i];
                        }
                        // Requirements already matched are skipped, so a rescan after Update adds
                        // only newcomers.
                        if (!this.mMatches.Contains(item) && this.isMatch(item))
                        {
                            lock (this.mOwner.mLock)
                            {
                                this.mMatches.Add(item);
                                if (this.mIsCancelled)
                                {
                                    this.mIsFinished = true;
                                    break;
                                }
                                // Reported to the list box now; the UI thread adds it only if it
                                // is still among the matches when the post runs.
                                {
                                    this.addRequirementToOwner(item);
                                }
                            }
                        }
                        i++;
                    }
                }
            }

            /// <summary>
            /// Walks the matches backward so RemoveAt does not shift entries still to be visited.
            /// Returns false only when cancelled. It returns true early if the version changes
            /// during the walk; the caller then resets the scan index and the next pass starts
            /// another recheck.
            /// </summary>
            private bool recheck()
            {
                for (int i = this.mMatches.Count - 1; i >= 0; i--)
                {
                    Requirement requirement = this.mMatches[i];
                    if (!this.isMatch(requirement))
                    {
                        lock (this.mOwner.mLock)
                        {
                            this.mMatches.RemoveAt(i);
                            if (this.mIsCancelled)
                            {
                                return false;
                            }
                            // The list box is told about a dropped match before any early return.
                            this.removeRequirementFromOwner(requirement);
                            if (this.mAllRequirementsVersion != this.mOwner.mRequirementsVersion)
                            {
                                return true;
                            }
                        }
                    }
                }
                return true;
            }

            #region support
            private bool isMatch(Requirement requirement)
            {
                // Uses whichever TextSearcher Update last stored.
                return this.mSearcher.IsMatch(requirement.Name);
            }
            #endregion
        }
        #endregion
    }
}
