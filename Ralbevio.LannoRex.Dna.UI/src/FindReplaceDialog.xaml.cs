/*
 * Runs find and replace over one document or the whole spec. Window commands go through a command
 * table to handlers that ask a SerialDocumentSearchManager for the next hit. The manager calls the
 * nested FindSearcher, which runs FindAll on a view's RichEdit document and steps through the
 * cached hits. The hit shown last is kept in mFindResult between Find Next and Replace. Changing
 * the find text, re-activating the window, or changing scope or direction resets the search from
 * the active editor, except while suppressReset is held. Options and texts persist in static
 * fields between dialogs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;

using ActiproSoftware.Windows.Controls.Ribbon.Input;

using DevExpress.XtraRichEdit.API.Native;

using Ralbevio.LannoRex.Dna.UI.Converters;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// A window that displays the <b>Find and Replace</b> dialog.
    /// </summary>
	/// <remarks>
	/// <para>See the <see cref="DocumentEditorView"/> topic for documentation and links to samples.</para>
	/// </remarks>
    public sealed partial class FindReplaceDialog : Window, IDisposable
    {
        #region Private Members

        /// <summary>
        /// Each command is routed through the command table built in initializeCommands. The XAML
        /// buttons bind both Command and Content to these, so changing a Label, as canCloseDialog
        /// does, relabels the button.
        /// </summary>
        private readonly RibbonCommand mFindNext = new RibbonCommand("FindNext", typeof(FindReplaceDialog), "Find Next");
        private readonly RibbonCommand mReplace = new RibbonCommand("Replace", typeof(FindReplaceDialog), "Replace");
        private readonly RibbonCommand mReplaceAll = new RibbonCommand("ReplaceAll", typeof(FindReplaceDialog), "Replace All");
        private readonly RibbonCommand mCloseDialog = new RibbonCommand("CloseDialog", typeof(FindReplaceDialog), Properties.Resources.Dialog_Cancel);

        /// <summary>
        /// These are static, so the last dialog's options and texts carry over to the next one
        /// opened in the same process. They are saved in OnClosed and read back in the constructor.
        /// </summary>
        private static bool mMatchCaseSetting;
        /// <summary>
        /// Null means Entire spec, true means Up and false means Down, so the initial false selects
        /// Down on first use.
        /// </summary>
        private static bool? mSearchUpSetting = false;
        private static string mFindTextSetting = string.Empty;
        private static string mReplaceTextSetting = string.Empty;

        private ApplicationContext mContext;
        private CommandTunneler mCommandTunneler;
        /// <summary>
        /// Set once any replacement has been made; canCloseDialog then relabels the cancel button
        /// as Close.
        /// </summary>
        private bool mHasTakenAction;
        /// <summary>
        /// The hit last shown by findNext or found by Replace All. replace acts only on this, and
        /// it is cleared by Reset and after each replacement.
        /// </summary>
        private SerialDocumentSearchResult? mFindResult;
        private SerialDocumentSearchManager mSearchManager;
        private FindSearcher mSearcher;
        /// <summary>
        /// Reset does nothing while this is above zero; ResetSuppressor raises and lowers it.
        /// </summary>
        private int mResetSuppressCount;

        #endregion // Private Members

        #region Public Static (Shared in VB) Members

        /// <summary>
        /// Shows or hides the Replace with box and the Replace and Replace All buttons through the
        /// XAML visibility bindings.
        /// </summary>
        public static readonly DependencyProperty AllowReplaceProperty
            = DependencyProperty.Register("AllowReplace", typeof(bool), typeof(FindReplaceDialog));

        /// <summary>
        /// Changing the text resets the search, so hits for the old text are not stepped through;
        /// the coercion drops line breaks first.
        /// </summary>
        public static readonly DependencyProperty FindTextProperty
            = DependencyProperty.Register("FindText", typeof(string), typeof(FindReplaceDialog),
            new FrameworkPropertyMetadata(OnFindTextChanged, CoerceFindText));

        public static readonly DependencyProperty ReplaceTextProperty
            = DependencyProperty.Register("ReplaceText", typeof(string), typeof(FindReplaceDialog));

        private static void OnFindTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FindReplaceDialog)d).Reset();
        }

        /// <summary>
        /// Non-string values, including null, pass through unchanged.
        /// </summary>
        private static object CoerceFindText(DependencyObject d, object value)
        {
            string s = value as string;
            if (s != null)
                return s.Replace("\r", "").Replace("\n", "");   // Just in case user hits Return in the box.
            
            return value;
        }

        #endregion // Public Static (Shared in VB) Members

        #region FindSearcher

        /// <summary>
        /// Finds matches for the search manager. For a given view and range it runs one FindAll on
        /// the RichEdit document, then hands back the cached hits one per call, moving forward or
        /// backward through the array.
        /// </summary>
        private class FindSearcher : DependencyObject, ISerialDocumentSearcher
        {
            /// <summary>
            /// Bound in the dialog constructor to the dialog's FindText, and MatchCase to the Match
            /// case check box, so each new FindAll uses the current options.
            /// </summary>
            public static DependencyProperty FindTextProperty
                = DependencyProperty.Register("FindText", typeof(string), typeof(FindSearcher),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

            public static DependencyProperty MatchCaseProperty
                = DependencyProperty.Register("MatchCase", typeof(bool), typeof(FindSearcher),
                new FrameworkPropertyMetadata(false));

            public string FindText
            {
                get { return (string)GetValue(FindTextProperty); }
                set { SetValue(FindTextProperty, value); }
            }

            public bool MatchCase
            {
                get { return (bool)GetValue(MatchCaseProperty); }
                set { SetValue(MatchCaseProperty, value); }
            }

            /// <summary>
            /// FindNext handles both directions, so the manager may search upward.
            /// </summary>
            public bool SupportsMovingUp
            {
                get { return true; }
            }

            /// <summary>
            /// Cache key and contents: the view and range last searched, the hits found there and
            /// the index of the hit last returned.
            /// </summary>
            private SerialDocumentView mFoundView;
            private DocumentPosition mFoundStartPosition;
            private DocumentPosition mFoundEndPosition;
            private DocumentRange[] mFoundRanges;
            private int mLastFoundIndex;

            /// <summary>
            /// Refinds the result.
            /// </summary>
            public void Refind()
            {
                // Clearing the cached view forces the next FindNext to run FindAll again, even for
                // the same view and range.
                mFoundView = null;
            }

            /// <summary>
            /// Resets this instance.
            /// </summary>
            public void Reset()
            {
            }

            /// <summary>
            /// Finds the next.
            /// </summary>
            /// <param name="view">The view.</param>
            /// <param name="startPosition">The start position.</param>
            /// <param name="endPosition">The end position.</param>
            /// <param name="direction">The direction.</param>
            public SerialDocumentSearchResult FindNext(SerialDocumentView view, DocumentPosition startPosition,
                DocumentPosition endPosition, SerialDocumentSearchDirection direction)
            {
                // A different view or boundary means the cached hits belong to another search, so
                // the range is searched again.
                if (view != mFoundView || startPosition != mFoundStartPosition || endPosition != mFoundEndPosition)
                {
                    SearchOptions searchOptions = SearchOptions.None;
                    if (MatchCase)
                        searchOptions = SearchOptions.CaseSensitive;
                    // The range length is the difference of the two offsets; for example, start
                    // 100 and end 250 give a 150-character range.
                    mFoundRanges = view.GetRichEditControl().Document.FindAll(FindText, searchOptions,
                        view.GetRichEditControl().Document.CreateRange(startPosition, endPosition.ToInt() - startPosition.ToInt()));

                    if (mFoundRanges != null)
                    {
                        mFoundView = view;
                        mFoundStartPosition = startPosition;
                        mFoundEndPosition = endPosition;

                        // The index starts one step outside the array, so the first step below
                        // lands on the first hit going down (-1 to 0) or the last hit going up
                        // (Length to Length - 1).
                        if (direction == SerialDocumentSearchDirection.Down)
                            mLastFoundIndex = -1;
                        else
                            mLastFoundIndex = mFoundRanges.Length;
                    }
                    else
                        mFoundView = null;
                }

                // Steps the index and returns the hit there; once it runs off either end the
                // result is Failure. For example, with three hits going down the calls return
                // indexes 0, 1, 2, then Failure, and later calls for the same view and range keep
                // failing.
                if ((mFoundRanges != null) && (mFoundRanges.Length > 0))
                {
                    if (direction == SerialDocumentSearchDirection.Down)
                        mLastFoundIndex += 1;
                    else
                        mLastFoundIndex -= 1;

                    if (mLastFoundIndex >= 0 && mLastFoundIndex < mFoundRanges.Length)
                        return new SerialDocumentSearchResult(view, mFoundRanges[mLastFoundIndex].Start,
                            mFoundRanges[mLastFoundIndex].Length);
                    else
                        return SerialDocumentSearchResult.Failure;
                }
                else
                    return SerialDocumentSearchResult.Failure;
            }

            /// <summary>
            /// Searches start exactly at the position the manager passes in.
            /// </summary>
            public DocumentPosition GetStartingPosition(SerialDocumentView view, DocumentPosition initialPosition)
            {
                return initialPosition;
            }
        }

        #endregion // FindSearcher

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="FindReplaceDialog"/> class.
        /// </summary>
        /// <param name="context">The <see cref="ApplicationContext"/>.</param>
        internal FindReplaceDialog(ApplicationContext context)
        {
            WindowUtility.HideIcon(this);
            
            this.InitializeComponent();

            // Restore the options saved by the previous dialog's OnClosed before commands and
            // bindings are set up.
            this.chkMatchCase.IsChecked = mMatchCaseSetting;
            if (!mSearchUpSetting.HasValue)
                this.rdoSpec.IsChecked = true;
            else if (mSearchUpSetting.Value)
                this.rdoUp.IsChecked = true;
            else
                this.rdoDown.IsChecked = true;

			// Sets the text boxes rather than FindText; FindText follows txtFind through its XAML
			// binding.
			this.txtFind.Text = mFindTextSetting;
			this.txtReplace.Text = mReplaceTextSetting;

            this.initializeCommands();

            // Wire things up
            mContext = context;
            mSearcher = new FindSearcher();
            Binding binding = new Binding("FindText");
            binding.Source = this;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            // The searcher's FindText follows the dialog's FindText, which the XAML binds to the
            // Find what box.
            BindingOperations.SetBinding(mSearcher, FindSearcher.FindTextProperty, binding);

            binding = new Binding("IsChecked");
            binding.Source = this.chkMatchCase;
            binding.Converter = new IsCheckedToBooleanConverter();
            // MatchCase follows the check box; the converter turns its nullable IsChecked into a
            // bool.
            BindingOperations.SetBinding(mSearcher, FindSearcher.MatchCaseProperty, binding);

            // The manager keeps the search position across documents and calls mSearcher for each
            // view it searches.
            mSearchManager = new SerialDocumentSearchManager(mContext, mSearcher);
            // Initializes the search from the active editor with the restored scope and direction.
            this.Reset();
        }

        #endregion // Construction

        #region Public Properties

        /// <summary>
        /// Gets or sets whether the dialog allows replacements.
        /// </summary>
        /// <value>
        /// <c>true</c> if the dialog allows replacements; otherwise, <c>false</c>.
        /// </value>
        public bool AllowReplace
        {
            get { return (bool)this.GetValue(AllowReplaceProperty); }
            set { this.SetValue(AllowReplaceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text to find.
        /// </summary>
        /// <value>The text find.</value>
        public string FindText
        {
            get { return (string)this.GetValue(FindTextProperty); }
            set { this.SetValue(FindTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the replace text.
        /// </summary>
        /// <value>The replace text.</value>
        public string ReplaceText
        {
            get { return (string)this.GetValue(ReplaceTextProperty); }
            set { this.SetValue(ReplaceTextProperty, value); }
        }

        private SerialDocumentSearchMode SearchMode
        {
            // Entire spec applies only when that radio button is checked; Up and Down both search
            // a single document.
            get { return rdoSpec.IsChecked ?? false ? SerialDocumentSearchMode.EntireSpec : SerialDocumentSearchMode.SingleDocument; }
        }

        private SerialDocumentSearchDirection SearchDirection
        {
            // Up applies only when Up is checked, so Entire spec searches downward.
            get { return rdoUp.IsChecked ?? false ? SerialDocumentSearchDirection.Up : SerialDocumentSearchDirection.Down; }
        }

        #endregion // Public Properties

        internal void FocusFind()
        {
            // Selects the whole find text so typing replaces it.
            this.txtFind.SelectAll();
            this.txtFind.Focus();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Deactivated"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Activated"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Coming back to the dialog restarts the search from the now-active editor. Code that
            // activates the dialog itself wraps the call in suppressReset, so the current hit
            // survives.
            this.Reset();
        }

        /// <summary>
        /// Resets the dialog.
        /// </summary>
        internal void Reset()
        {
			// Suppressed while the dialog re-activates itself or shows a message, which would
			// otherwise throw away the hit just found.
			if (mResetSuppressCount == 0)
			{
				// Restarts the manager from the active editor with the options now chosen and
				// forgets the current hit, so Replace must find again before replacing.
				mSearchManager.ResetSearchUsingActiveEditor(
					this.SearchMode,
					this.SearchDirection);
				mFindResult = null;
			}
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closed"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnClosed(EventArgs e)
        {
            // Save the options for the next dialog; Entire spec is stored as null.
            mMatchCaseSetting = this.chkMatchCase.IsChecked ?? false;
            if (this.rdoDown.IsChecked ?? false)
                mSearchUpSetting = false;
            else if (this.rdoUp.IsChecked ?? false)
                mSearchUpSetting = true;
            else
                mSearchUpSetting = null;
            mFindTextSetting = this.txtFind.Text;
            mReplaceTextSetting = this.txtReplace.Text;
            base.OnClosed(e);
        }

		#region IDisposable Members

		public void Dispose()
		{
			// The search manager is the only object released here.
			this.mSearchManager.Dispose();
		}

		#endregion

        #region Command Handling

        //
        // COMMANDS
        //

        #region FindNext

        public RibbonCommand FindNext
        {
            get { return mFindNext; }
        }

        #endregion // FindNext

        #region Replace

        public RibbonCommand Replace
        {
            get { return mReplace; }
        }

        #endregion // Replace

        #region ReplaceAll

        public RibbonCommand ReplaceAll
        {
            get { return mReplaceAll; }
        }

        #endregion // ReplaceAll

        #region CloseDialog

        public RibbonCommand CloseDialog
        {
            get { return mCloseDialog; }
        }

        #endregion // CloseDialog

        #region initializeCommands

        /// <summary>
        /// Maps each command to its can-execute and execute methods in a command table and hands
        /// the table to a tunneler. One window command binding per command then sends every routed
        /// CanExecute and Executed event to the tunneler, which calls the mapped method.
        /// </summary>
        private void initializeCommands()
        {
            // Create command table
            CommandTable table = new CommandTable();

            // Create a command tunneler
            mCommandTunneler = new CommandTunneler(table, null);

            // Add commands
            table.AddCommand(this.CloseDialog, this.canCloseDialog,
                this.executeCloseDialog);
            table.AddCommand(this.FindNext, this.canFindNext,
                this.executeFindNext);
            table.AddCommand(this.Replace, this.canReplace,
                this.executeReplace);
            table.AddCommand(this.ReplaceAll, this.canReplaceAll,
                this.executeReplaceAll);

            // Hook up all commands that have been added to the command binding collection
            foreach (ICommand command in table.HandledCommands)
                this.CommandBindings.Add(new CommandBinding(command, this.command_Executed, this.command_CanExecute));
        }

        #endregion // initializeCommands

        #region command_CanExecute

        /// <summary>
        /// Raises when the WPF command performs a can-execute check for any command on this form.
        /// </summary>
        /// <param name="sender">The control that the command event handler was attached to.</param>
        /// <param name="e"><b>CanExecuteRoutedEventArgs</b> provided with the event.</param>
        private void command_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Run can-execute tunneling
            mCommandTunneler.ProcessCanExecute(e);
        }

        #endregion // command_CanExecute

        #region command_Executed

        /// <summary>
        /// Raises when the WPF command is executed for any command on this form.
        /// </summary>
        /// <param name="sender">The control that the command event handler was attached to.</param>
        /// <param name="e"><b>ExecutedRoutedEventArgs</b> provided with the event.</param>
        private void command_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Run execute tunneling
            mCommandTunneler.ProcessExecute(e);
        }

        #endregion // command_Executed

        #region canCloseDialog

        /// <summary>
        /// Determines whether the command can execute at the time of the can-execute check.
        /// </summary>
        /// <param name="command">The <b>IRibbonCommand</b> instance that is being checked.</param>
        /// <param name="parameter">The parameter that was passed with the query.</param>
        /// <returns>True, if the command can execute; otherwise, false.</returns>
        private bool canCloseDialog(ICommand command, object parameter)
        {
            // The label reads Cancel until a replacement has been made, then Close.
            if (mHasTakenAction)
                this.CloseDialog.Label = Properties.Resources.Dialog_Close;
            else
                this.CloseDialog.Label = Properties.Resources.Dialog_Cancel;
            return true;    // Always allow Close button to work
        }

        #endregion // canCloseDialog

        #region executeCloseDialog

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="command">The <b>IRibbonCommand</b> instance that is being executed.</param>
        /// <param name="parameter">The parameter that was passed with the query.</param>
        /// <returns>True if the command has been handled.</returns>
        private bool executeCloseDialog(ICommand command, object parameter)
        {
            this.close();
            return true;
        }

        #endregion // executeCloseDialog

        #region canFindNext

        /// <summary>
        /// Determines whether the command can execute at the time of the can-execute check.
        /// </summary>
        /// <param name="command">The <b>IRibbonCommand</b> instance that is being checked.</param>
        /// <param name="parameter">The parameter that was passed with the query.</param>
        /// <returns>True, if the command can execute; otherwise, false.</returns>
        private bool canFindNext(ICommand command, object parameter)
        {
            // Reads the text box rather than FindText. When the manager cannot search, a Reset
            // tries the active editor again before answering; this runs whenever WPF requeries the
            // command.
            if (!string.IsNullOrEmpty(this.txtFind.Text))
            {
                if (!mSearchManager.CanSearch)
                    Reset();
                return mSearchManager.CanSearch;
            }
            else
                return false;
        }

        #endregion // canFindNext

        #region executeFindNext

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="command">The <b>IRibbonCommand</b> instance that is being executed.</param>
        /// <param name="parameter">The parameter that was passed with the query.</param>
        /// <returns>True if the command has been handled.</returns>
        private bool executeFindNext(ICommand command, object parameter)
        {
            // All finding, showing and reporting happens in findNext.
            this.findNext();
            return true;
        }

        #endregion // executeFindNext

        #region canReplace

        /// <summary>
        /// Determines whether the command can execute at the time of the can-execute check.
        /// </summary>
        /// <param name="command">The <b>IRibbonCommand</b> instance that is being checked.</param>
        /// <param name="parameter">The parameter that was passed with the query.</param>
        /// <returns>True, if the command can execute; otherwise, false.</returns>
        private bool canReplace(ICommand command, object parameter)
        {
            // Replace and Replace All are enabled exactly when Find Next is.
            return this.canFindNext(command, parameter);
        }

        #endregion // canReplace

        #region executeReplace

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="command">The <b>IRibbonCommand</b> instance that is being executed.</param>
        /// <param name="parameter">The parameter that was passed with the query.</param>
        /// <returns>True if the command has been handled.</returns>
        private bool executeReplace(ICommand command, object parameter)
        {
            // Replace works in two presses. With no current hit it only finds and selects the next
            // one; with a hit it replaces that hit, shows the replacement and moves on to the
            // next.
            if (mFindResult.HasValue)
            {
                this.replace(true);
                this.findNext();
            }
            else
                this.findNext();

            return true;
        }

        #endregion // executeReplace

        #region canReplaceAll

        /// <summary>
        /// Determines whether the command can execute at the time of the can-execute check.
        /// </summary>
        /// <param name="command">The <b>IRibbonCommand</b> instance that is being checked.</param>
        /// <param name="parameter">The parameter that was passed with the query.</param>
        /// <returns>True, if the command can execute; otherwise, false.</returns>
        private bool canReplaceAll(ICommand command, object parameter)
        {
            return this.canFindNext(command, parameter);
        }

        #endregion // canReplaceAll

        #region executeReplaceAll

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="command">The <b>IRibbonCommand</b> instance that is being executed.</param>
        /// <param name="parameter">The parameter that was passed with the query.</param>
        /// <returns>True if the command has been handled.</returns>
        private bool executeReplaceAll(ICommand command, object parameter)
        {
            // Reset first, so the run starts afresh from the active editor instead of continuing
            // from a hit already shown. Check again because the reset can leave the manager unable
            // to search.
            if (mSearchManager.CanSearch)
            {
                this.Reset();
                if (mSearchManager.CanSearch)
                {
                    int replacedCount = 0;
                    // A set, so a view with many replacements is shown only once afterwards.
                    HashSet<SerialDocumentView> updatedViews = new HashSet<SerialDocumentView>();

                    SerialDocumentSearchResult result;
                    // Each hit becomes mFindResult and is replaced without selecting it. The loop
                    // ends at the first invalid result, whether the search finished or nothing
                    // matched.
                    do
                    {
                        result = mSearchManager.FindNext();

                        if (result.IsValid)
                        {
                            updatedViews.Add(result.View);

                            mFindResult = result;
                            this.replace(false);

                            replacedCount++;
                        }
                    }
                    while (result.IsValid);

                    // Showing views and the message box change activation; suppression keeps those
                    // from resetting the search mid-report.
                    using (this.suppressReset())
                    {
                        if (replacedCount > 0)
                        {
                            foreach (SerialDocumentView view in updatedViews)
                                view.Show();

                            // The count is formatted in the current culture; for example, three
                            // replacements fill the format with 3.
                            mContext.MessageBox(string.Format(
                                CultureInfo.CurrentCulture,
                                Properties.Resources.ReplaceAll_CountFormat,
                                replacedCount));
                        }
                        else
                            mContext.MessageBox(Properties.Resources.ReplaceAll_NoneFound);
                    }

                    // Start the next search fresh now that the document text has changed.
                    this.Reset();
                }
            }

            return true;
        }

        #endregion // executeReplaceAll

        #endregion // Command Handling

        #region Private Methods

        /// <summary>
        /// Replaces the text of mFindResult with the Replace with text. showReplacement is true for
        /// a single Replace, which selects and shows the new text, and false for Replace All.
        /// </summary>
        private void replace(bool showReplacement)
        {
            // Nothing to do without a usable manager, a current hit, or an open view holding it.
            if (!mSearchManager.CanSearch || !mFindResult.HasValue || mFindResult.Value.View.IsClosed)
                return;

            // If scope or direction changed since the search began, the hit belongs to the old
            // search, so the search restarts and nothing is replaced.
            if (mSearchManager.Mode != this.SearchMode || mSearchManager.Direction != this.SearchDirection)
            {
                this.Reset();
                return;
            }

            // Taken straight from the text box, exactly as typed.
            string replacementWord = this.getReplacementWord();

            SerialDocumentSearchResult result = mFindResult.Value;
            // Replaces by position and length, so the hit must still sit where the search found
            // it.
            result.View.ReplaceText(result.StartPosition, result.Length, replacementWord);
            using (this.suppressReset())
            {
                if (showReplacement)
                {
                    // Selects by the replacement's length, not the found length; replacing a
                    // 3-character hit with 7 characters selects 7.
                    result.View.SelectText(result.StartPosition, replacementWord.Length);
                    result.Show(this.SearchDirection);
                }
                // Showing the hit can move focus to the editor. Re-activating the dialog inside
                // the suppression keeps OnActivated from resetting.
                this.Activate();
            }

            // Cleared so the next Replace press finds before it replaces again.
            mFindResult = null;

            // From here on the cancel button reads Close.
            mHasTakenAction = true;
        }

        private string getReplacementWord()
        {
            return this.txtReplace.Text;
        }
        
        /// <summary>
        /// Asks the manager for the next hit and either shows it or reports why there is none.
        /// </summary>
        private void findNext()
        {
            if (mSearchManager.CanSearch)
            {
                // A changed scope or direction restarts the search with the new options before
                // looking.
                if (mSearchManager.Mode != this.SearchMode || mSearchManager.Direction != this.SearchDirection)
                    this.Reset();

                SerialDocumentSearchResult result = mSearchManager.FindNext();

                using (this.suppressReset())
                {
                    if (!result.IsValid)
                    {
                        // FinishedSearch gets the search-finished message; any other invalid
                        // result is reported as not found.
                        if (result == SerialDocumentSearchResult.FinishedSearch)
                            mContext.MessageBox(Properties.Resources.DocumentEditor_SearchFinished);
                        else
                            mContext.MessageBox(Properties.Resources.Find_NotFound);
                    }
                    else
                    {
                        // Kept so a following Replace acts on this hit.
                        mFindResult = result;
                        // Shown in the search direction and selected, then the dialog is
                        // re-activated so Find Next can be pressed again.
                        result.Show(this.SearchDirection);
                        result.Select();
                        this.Activate();
                    }
                }
            }
        }

        #endregion // Private Methods

        #region Private Helper Methods

        private void close()
        {
            this.Close();
        }

        #endregion // Private Helper Methods

        #region ResetSuppressor

        /// <summary>
        /// Counted, so nested suppressions work: Reset stays off until every suppressor is
        /// disposed. Dispose clears the owner, so a second Dispose does not lower the count again.
        /// </summary>
        private class ResetSuppressor : IDisposable
        {
            private FindReplaceDialog mOwner;

            public ResetSuppressor(FindReplaceDialog owner)
            {
                mOwner = owner;
                mOwner.mResetSuppressCount++;
            }

            public void Dispose()
            {
                if (mOwner != null)
                {
                    mOwner.mResetSuppressCount--;
                    mOwner = null;
                }
            }
        }

        #endregion // ResetSuppressor

        /// <summary>
        /// Use in a using block around code that activates the dialog or shows a message.
        /// </summary>
        private IDisposable suppressReset()
        {
            return new ResetSuppressor(this);
        }
    }
}
