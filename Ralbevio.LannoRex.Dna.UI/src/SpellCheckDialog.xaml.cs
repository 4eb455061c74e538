/*
 * Runs a spelling pass over the open specification documents, one flagged word at a time, driven
 * by WPF commands bound to the dialog's buttons. SerialDocumentSearchManager walks the documents
 * and calls the nested SpellCheckSearcher, which feeds each view's indexable text to a RapidSpell
 * checker and wraps each reported bad word in a Mistake that carries both text offsets and
 * rich-edit document offsets. Each user action pushes an UndoPoint, edits the rich-edit document
 * and a StringBuilder copy of its text together, and then calls nextWord to advance. Losing window
 * focus resets the search unless an ActivationSuppressor is alive, so nextWord runs inside one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.UI.Controls;
using Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis;
using Keyoti.RapidSpell;

using RibbonCommand = ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand;
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	public sealed partial class SpellCheckDialog: Window, IDisposable
	{
		#region constructors...

		/// <summary>
		/// The order matters here. Commands are built before CommandBindings are added, and the
		/// searcher events are wired before the search manager can start a view. Reset must run
		/// before nextWord because it creates mChangeAllTable and points the search at the active
		/// editor. The first mistake is therefore found and shown during construction, and if there
		/// is none, the completion message appears and Close is called from here.
		/// </summary>
		internal SpellCheckDialog (ApplicationContext context)
		{
			if (context == null)
				throw new ArgumentNullException ("context");

			WindowUtility.HideIcon (this);

			InitializeComponent ();
			initializeCommands ();

			mUndoStack = new Stack<UndoPoint> ();
			mContext = context;
			mSearcher = new SpellCheckSearcher ();
			// StartingNewView turns off the editor's underline checker and clears undo history for
			// each new view. ReleasingView turns underline checking back on.
			mSearcher.StartingNewView += mSearcher_StartingNewView;
			mSearcher.ReleasingView += mSearcher_ReleasingView;

			mSearchManager = new SerialDocumentSearchManager (mContext, mSearcher);
			Reset ();
			nextWord ();
		}

		#endregion

		#region public properties...

		/// <summary>
		/// Each command is exposed as a property so the XAML bindings can find it through the
		/// Window ancestor. Each button's caption is the command's Label, which the can-execute
		/// handlers rewrite to match the current state.
		/// </summary>
		public RibbonCommand ContextuallyProceed
		{
			get { return mContextuallyProceed; }
		}

		public RibbonCommand IgnoreAll
		{
			get { return mIgnoreAll; }
		}

		public RibbonCommand AddToDictionary
		{
			get { return mAddToDictionary; }
		}

		public RibbonCommand Change
		{
			get { return mChange; }
		}

		public RibbonCommand ChangeAll
		{
			get { return mChangeAll; }
		}

		public RibbonCommand MakeAutomatic
		{
			get { return mMakeAutomatic; }
		}

		public RibbonCommand Options
		{
			get { return mOptions; }
		}

		public RibbonCommand Undo
		{
			get { return mUndo; }
		}

		public RibbonCommand CloseDialog
		{
			get { return mCloseDialog; }
		}

		#endregion

		#region public methods...

		/// <summary>
		/// Disposes only the search manager. The searcher's current view is released separately in
		/// OnClosed.
		/// </summary>
		public void Dispose ()
		{
			mSearchManager.Dispose ();
		}

		#endregion

		#region protected methods...

		/// <summary>
		/// Once another window is active the user can edit documents, so the cached view text and
		/// offsets can no longer be relied on. Releasing the view restores underline checking, and
		/// Reset pauses the pass so the first button reads Resume. While nextWord holds an
		/// ActivationSuppressor the count is nonzero, so activation changes from selecting text,
		/// calling Activate or showing the completion message do not reset anything.
		/// </summary>
		protected override void OnDeactivated (EventArgs e)
		{
			base.OnDeactivated (e);

			if (mIgnoreActivationSuspendCount == 0)
			{
				mSearcher.ReleaseView ();
				Reset ();
			}
		}

		protected override void OnActivated (EventArgs e)
		{
			base.OnActivated (e);
		}

		/// <summary>
		/// Releasing the view raises ReleasingView, so the editor's automatic spell checker is
		/// reactivated when the dialog closes.
		/// </summary>
		protected override void OnClosed (EventArgs e)
		{
			base.OnClosed (e);
			mSearcher.ReleaseView ();
		}

		/// <summary>
		/// Does nothing while activation is suppressed, so a reset raised during nextWord cannot
		/// wipe the search mid-step. Otherwise it clears undo history, drops the current view, and
		/// restarts the search from the active editor over the whole specification, going down. It
		/// also marks checking as paused and starts a fresh change-all table, so earlier Change All
		/// choices stop applying.
		/// </summary>
		internal void Reset ()
		{
			if (mIgnoreActivationSuspendCount == 0)
			{
				mUndoStack.Clear ();
				mSearcher.ReleaseView ();
				mSearchManager.ResetSearchUsingActiveEditor (SerialDocumentSearchMode.EntireSpec, SerialDocumentSearchDirection.Down);
				// Stays true until the searcher starts a view and suspendCheckAsYouType clears it.
				mIsCheckingPaused = true;
				// Keys compare by the current culture and are case-sensitive, so "Teh" and "teh"
				// are separate entries.
				mChangeAllTable = new Dictionary<string, string> (StringComparer.CurrentCulture);
			}
		}

		#endregion

		#region private methods...

		private void mSearcher_StartingNewView (object sender, DocumentViewEventArgs e)
		{
			suspendCheckAsYouType (e.View);
			mUndoStack.Clear ();
		}

		private void mSearcher_ReleasingView (object sender, DocumentViewEventArgs e)
		{
			resumeCheckAsYouType (e.View);
		}

		/// <summary>
		/// Each command is registered with its can-execute and execute delegates in a CommandTable.
		/// One CommandBinding per handled command routes WPF's CanExecute and Executed events to
		/// the CommandTunneler, which dispatches them to those delegates. Only commands in the
		/// table get a binding on this window.
		/// </summary>
		private void initializeCommands ()
		{
			CommandTable commandTable = new CommandTable ();

			mCommandTunneler = new CommandTunneler (commandTable, null);

			commandTable.AddCommand (CloseDialog, canCloseDialog, executeCloseDialog);
			commandTable.AddCommand (ContextuallyProceed, canContextuallyProceed, executeContextuallyProceed);
			commandTable.AddCommand (IgnoreAll, canIgnoreAll, executeIgnoreAll);
			commandTable.AddCommand (AddToDictionary, canAddToDictionary, executeAddToDictionary);
			commandTable.AddCommand (Change, canChange, executeChange);
			commandTable.AddCommand (ChangeAll, canChangeAll, executeChangeAll);
			commandTable.AddCommand (MakeAutomatic, canMakeAutomatic, executeMakeAutomatic);
			commandTable.AddCommand (Options, canOptions, executeOptions);
			commandTable.AddCommand (Undo, canUndo, executeUndo);

			foreach (ICommand command in commandTable.HandledCommands)
				CommandBindings.Add (new CommandBinding (command, command_Executed, command_CanExecute));
		}

		private void command_CanExecute (object sender, CanExecuteRoutedEventArgs e)
		{
			mCommandTunneler.ProcessCanExecute (e);
		}

		private void command_Executed (object sender, ExecutedRoutedEventArgs e)
		{
			mCommandTunneler.ProcessExecute (e);
		}

		/// <summary>
		/// Every can-execute and execute handler calls this first. If the manager has lost its
		/// place it is reset once, and a false result after that disables the command.
		/// </summary>
		private bool ensureCanSearch ()
		{
			if (!mSearchManager.CanSearch)
				Reset ();

			return mSearchManager.CanSearch;
		}

		/// <summary>
		/// The caption changes from Cancel to Close once any action has been taken. The command
		/// itself is always enabled.
		/// </summary>
		private bool canCloseDialog (ICommand command, object parameter)
		{
			if (mHasTakenAction)
				CloseDialog.Label = Properties.Resources.Dialog_Close;
			else
				CloseDialog.Label = Properties.Resources.Dialog_Cancel;

			return true;
		}

		private bool executeCloseDialog (ICommand command, object parameter)
		{
			close ();
			return true;
		}

		/// <summary>
		/// The first button has three roles: Resume while paused, Undo Edit after the user has
		/// typed in the sentence box, and Ignore otherwise. The order of the labels here must match
		/// the branch order in executeContextuallyProceed.
		/// </summary>
		private bool canContextuallyProceed (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			if (mIsCheckingPaused)
				ContextuallyProceed.Label = Properties.Resources.SpellCheck_Button_Resume;
			else if (mHasEdit)
				ContextuallyProceed.Label = Properties.Resources.SpellCheck_Button_UndoEdit;
			else
				ContextuallyProceed.Label = Properties.Resources.SpellCheck_Button_Ignore;

			return true;
		}

		private bool executeContextuallyProceed (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			if (mIsCheckingPaused)
			{
				// Resuming resets before searching, so a paused pass starts again from the active
				// editor rather than from the last mistake.
				Reset ();
				nextWord ();
			}
			else if (mHasEdit)
				undoEdit ();
			else
			{
				ignore ();
				nextWord ();
			}

			return true;
		}

		/// <summary>
		/// Offered only for a misspelling while a pass is running. The execute handler repeats the
		/// same test instead of relying on the button's enabled state.
		/// </summary>
		private bool canIgnoreAll (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			return !mIsCheckingPaused && !mIsDuplicate;
		}

		private bool executeIgnoreAll (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			if (!mIsCheckingPaused && !mIsDuplicate)
			{
				ignoreAll ();
				nextWord ();
				return true;
			}
			else
				return false;
		}

		private bool canAddToDictionary (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			return !mIsCheckingPaused && !mIsDuplicate;
		}

		private bool executeAddToDictionary (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			if (!mIsCheckingPaused && !mIsDuplicate)
			{
				addToDictionary ();
				nextWord ();
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// For a repeated word with no edit, the button becomes Delete. Otherwise it reads Change
		/// and is enabled for a misspelling that has suggestions or has been edited, or for a
		/// repeated word the user has edited. For example, a misspelling with no suggestions and no
		/// edit gives false || false, so Change is disabled.
		/// </summary>
		private bool canChange (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			if (!mIsCheckingPaused)
			{
				if (mIsDuplicate && !mHasEdit)
				{
					Change.Label = Properties.Resources.SpellCheck_Button_Delete;
					return true;
				}
				else
				{
					Change.Label = Properties.Resources.SpellCheck_Button_Change;
					return !mIsDuplicate && (!mHasNoSuggestions || mHasEdit) || (mIsDuplicate && mHasEdit);
				}
			}
			else
				return false;
		}

		/// <summary>
		/// The branches mirror canChange. A repeated word is deleted unless edited, and a
		/// misspelling needs a suggestion or an edit to supply the new word.
		/// </summary>
		private bool executeChange (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			if (!mIsCheckingPaused)
			{
				if (mIsDuplicate && !mHasEdit)
				{
					delete ();
					nextWord ();
					return true;
				}
				else if (mIsDuplicate)
				{
					if (mHasEdit)
					{
						change ();
						nextWord ();
						return true;
					}
				}
				else if (!mHasNoSuggestions || mHasEdit)
				{
					change ();
					nextWord ();
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A repeated word gets the Delete All caption, but the command stays disabled. Change All
		/// needs a replacement, taken either from the suggestion list or from an edit.
		/// </summary>
		private bool canChangeAll (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			if (!mIsCheckingPaused)
			{
				if (mIsDuplicate)
				{
					ChangeAll.Label = Properties.Resources.SpellCheck_Button_DeleteAll;
					return false;
				}
				else
				{
					ChangeAll.Label = Properties.Resources.SpellCheck_Button_ChangeAll;
					return (!mIsDuplicate && (!mHasNoSuggestions || mHasEdit));
				}
			}
			else
				return false;
		}

		private bool executeChangeAll (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			if (!mIsCheckingPaused)
			{
				if (mIsDuplicate)
					return false;
				else if (!mHasNoSuggestions || mHasEdit)
				{
					changeAll ();
					nextWord ();
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Make Automatic uses the same condition as Change All.
		/// </summary>
		private bool canMakeAutomatic (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			if (!mIsCheckingPaused)
			{
				if (mIsDuplicate)
					return false;
				else
					return (!mIsDuplicate && (!mHasNoSuggestions || mHasEdit));
			}
			else
				return false;
		}

		private bool executeMakeAutomatic (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			if (!mIsCheckingPaused)
			{
				if (mIsDuplicate)
					return false;
				else if (!mHasNoSuggestions || mHasEdit)
				{
					makeAutomatic ();
					nextWord ();
					return true;
				}
			}

			return false;
		}

		private bool canOptions (ICommand command, object parameter)
		{
			return true;
		}

		private bool executeOptions (ICommand command, object parameter)
		{
			showOptions ();

			return true;
		}

		private bool canUndo (ICommand command, object parameter)
		{
			if (!ensureCanSearch ())
				return false;

			return mUndoStack.Count > 0;
		}

		private bool executeUndo (ICommand command, object parameter)
		{
			undo ();

			return true;
		}

		/// <summary>
		/// Discards the typed edit by redrawing the sentence from the searcher's text, clearing the
		/// edit flag and subscribing to the box again, so the next keystroke counts as a new edit.
		/// </summary>
		private void undoEdit ()
		{
			showCurrentBadWord ();
			resetHasEdit ();
			startRecordingEdits ();
		}

		/// <summary>
		/// Finds and shows the next mistake. It loops rather than recursing because a misspelling
		/// already in mChangeAllTable is replaced on the spot and the search continues. When the
		/// search runs out, or the searcher has no current mistake, the completion message is shown
		/// and the dialog closes.
		/// </summary>
		private void nextWord ()
		{
			bool isReloop = true;
			while (isReloop) // avoid deep recursion when autocorrecting
			{
				isReloop = false;

				SerialDocumentSearchResult results;
				// Everything in this block may change window activation, so the suppressor keeps
				// OnDeactivated and Reset from discarding the search state.
				using (suppressReset ())
				{
					results = mSearchManager.FindNext ();
					Mistake badWord = mSearcher.CurrentMistake;
					if (!results.IsValid || badWord == null)
					{
						mContext.MessageBox (Properties.Resources.SpellCheck_Complete);
						Close ();
					}
					else if (badWord.Reason == MistakeReason.Misspelling)
					{
						string replace;
						if (mChangeAllTable.TryGetValue (badWord.WordText, out replace))
						{
							// Passing null as the undo point makes the overload push its own
							// ChangeUndoPoint, so each automatic replacement gets its own undo
							// entry.
							changeAll (badWord, replace, null);
							isReloop = true;
						}
						else
						{
							// The mistake is selected and scrolled into view in the editor, then
							// Activate brings the dialog back to the front so the user can choose
							// an action.
							results.Select ();
							results.Show (SerialDocumentSearchDirection.Down);
							Activate ();
							showChangeUI ();
						}
					}
					else if (badWord.Reason == MistakeReason.Duplicate)
					{
						results.Select ();
						results.Show (SerialDocumentSearchDirection.Down);
						Activate ();
						showDuplicateUI ();
					}
				}
			}
		}

		/// <summary>
		/// Ignore changes no text. It only records a checker state so the skip becomes part of the
		/// undo history.
		/// </summary>
		private void ignore ()
		{
			mUndoStack.Push (new UndoPoint (this));
			mHasTakenAction = true;
		}

		/// <summary>
		/// The undo point is created before the word is ignored, so it can see whether the word was
		/// already in the ignore list and only remove it on undo if this call added it.
		/// </summary>
		private void ignoreAll ()
		{
			mUndoStack.Push (new IgnoreAllUndoPoint (this, mSearcher.CurrentMistake.WordText));
			mSearcher.IgnoreAll (mSearcher.CurrentMistake.WordText);
			mHasTakenAction = true;
		}

		/// <summary>
		/// As with ignoreAll, the undo point checks the user dictionary before the word is added.
		/// </summary>
		private void addToDictionary ()
		{
			mUndoStack.Push (new AddToDictionaryUndoPoint (this, mSearcher.CurrentMistake.WordText));
			mSearcher.AddToDictionary (mSearcher.CurrentMistake.WordText);
			mHasTakenAction = true;
		}

		/// <summary>
		/// The undo point captures the checker state before changeWord calls ChangeMistake, so undo
		/// can restore the state from before the replacement.
		/// </summary>
		private void change ()
		{
			string newWord = getChangedWord ();
			Mistake oldWord = mSearcher.CurrentMistake;
			mUndoStack.Push (new ChangeUndoPoint (this, oldWord, newWord));
			changeWord (oldWord, newWord);
			mHasTakenAction = true;
		}

		/// <summary>
		/// Widens the mistake by one whitespace character so removing a repeated word does not
		/// leave two spaces. The space before the word is taken if there is one, otherwise the
		/// space after. oldWord is the same object as CurrentMistake, so the update widens it
		/// before it is pushed and deleted. Example: in "the the cat", the second "the" spans 4 to
		/// 7 and offset 3 is a space, so the range becomes 3 to 7 and the result is "the cat".
		/// </summary>
		private void delete ()
		{
			Mistake oldWord = mSearcher.CurrentMistake;
			StringBuilder text = mSearcher.CurrentViewContent;
			if ((oldWord.StartTextPosition > 0) && (char.IsWhiteSpace (text[oldWord.StartTextPosition - 1])))
				mSearcher.UpdateCurrentMistake (-1, 0);
			else if ((oldWord.EndTextPosition < text.Length) && (char.IsWhiteSpace (text[oldWord.EndTextPosition])))
				mSearcher.UpdateCurrentMistake (0, +1);

			mUndoStack.Push (new ChangeUndoPoint (this, oldWord, string.Empty));
			changeWord (oldWord, string.Empty);
			mHasTakenAction = true;
		}

		/// <summary>
		/// The ChangeAllUndoPoint is built before the table is updated, so it can record any
		/// earlier replacement for the same word. The overload then attaches the occurrence and
		/// makes the first replacement. Later occurrences are replaced by nextWord when it finds
		/// the word in mChangeAllTable.
		/// </summary>
		private void changeAll ()
		{
			Mistake mistake = mSearcher.CurrentMistake;
			string newWord = getChangedWord ();
			ChangeAllUndoPoint undoPoint = new ChangeAllUndoPoint (this, mistake.WordText, newWord);
			mUndoStack.Push (undoPoint);
			changeAll (mistake, newWord, undoPoint);
			mHasTakenAction = true;
		}

		/// <summary>
		/// Adds an autocorrect entry and then behaves like Change All, so the rest of this pass
		/// also replaces the word. The undo point reads any earlier autocorrect target for the word
		/// before Add runs.
		/// </summary>
		private void makeAutomatic ()
		{
			Mistake mistake = mSearcher.CurrentMistake;
			string newWord = getChangedWord ();
			MakeAutomaticUndoPoint undoPoint = new MakeAutomaticUndoPoint (this, mistake.WordText, newWord);
			mUndoStack.Push (undoPoint);
			SpellCheckHelper.CurrentSettings.AutocorrectTable.Add (new AutocorrectEntry (mistake.WordText, newWord));
			changeAll (mistake, newWord, undoPoint);
			mHasTakenAction = true;
		}

		private void showOptions ()
		{
			OptionsWindow options = new OptionsWindow (mContext, "SpellCheck");
			mContext.ShowDialog (options);
		}

		/// <summary>
		/// Undo points are popped in the reverse order of their actions. An empty stack does
		/// nothing.
		/// </summary>
		private void undo ()
		{
			if (mUndoStack.Count > 0)
			{
				UndoPoint point = mUndoStack.Pop ();
				point.Undo (this);
			}
		}

		private void close ()
		{
			Close ();
		}

		/// <summary>
		/// An edit in the sentence box takes precedence over the selected suggestion. When there
		/// are suggestions, showChangeUI preselects the first one.
		/// </summary>
		private string getChangedWord ()
		{
			if (mHasEdit)
				return txtBadWord.CurrentWord;
			else
				return (string)lstSuggestions.SelectedItem;
		}

		/// <summary>
		/// Applies one replacement in three places that must stay in step: the checker's own state,
		/// the StringBuilder copy used for sentence display and whitespace tests, and the rich-edit
		/// document. The text copy uses text offsets and the document uses document offsets, both
		/// taken from the Mistake, because the mapped text and the document can index differently.
		/// </summary>
		private void changeWord (Mistake mistake, string newWord)
		{
			using (mSearcher.CurrentView.GetRichEditControl ().CreateUpdate ())
			{
				mSearcher.ChangeMistake (mistake, newWord);
				changeWordInStringBuilder (mSearcher.CurrentViewContent, mistake.StartTextPosition, mistake.TextLength, newWord);
				mSearcher.CurrentView.ReplaceText (mSearcher.CurrentView.GetRichEditControl ().Document.CreatePosition (mistake.StartDocumentPosition), mistake.DocumentLength, newWord);
			}
		}

		/// <summary>
		/// Replaces oldLength characters at startPosition with newWord, in place. When the new word
		/// is longer, placeholder characters are inserted after the overlapping part and then
		/// overwritten. When it is shorter, the leftover tail is removed. Example: "teh" (3) to
		/// "there" (5) inserts 2 and overwrites 5. "thhe" (4) to "the" (3) overwrites 3 and removes
		/// 1.
		/// </summary>
		private static void changeWordInStringBuilder (StringBuilder builder, int startPosition, int oldLength, string newWord)
		{
			int newLength = newWord.Length;
			int replaceLength = Math.Min (oldLength, newLength);

			if (newLength > oldLength)
			{
				builder.Insert (startPosition + replaceLength, new char[newLength - replaceLength]);
				replaceLength = newLength;
			}

			for (int i = 0; i < replaceLength; i++)
				builder[i + startPosition] = newWord[i];

			if (newLength < oldLength)
				builder.Remove (startPosition + replaceLength, oldLength - replaceLength);
		}

		/// <summary>
		/// Records newWord as the replacement for this exact spelling, so nextWord applies it to
		/// later occurrences with identical WordText, and then replaces the current one. With an
		/// undo point, that point is told which occurrence it covers. Without one, as for automatic
		/// replacements from nextWord, a plain ChangeUndoPoint is pushed.
		/// </summary>
		private void changeAll (Mistake mistake, string newWord, ChangeAllUndoPoint undoPoint)
		{
			string originalWord;

			using (mSearcher.CurrentView.GetRichEditControl ().CreateUpdate ())
			{
				originalWord = mistake.WordText;

				mChangeAllTable[originalWord] = newWord;

				if (undoPoint != null)
					undoPoint.SetInstance (mistake);
				else
					mUndoStack.Push (new ChangeUndoPoint (this, mistake, newWord));

				changeWord (mistake, newWord);
			}
		}

		/// <summary>
		/// Fills the suggestion list for the current misspelling. When there are none, a
		/// placeholder entry is shown and mHasNoSuggestions is set, so resetHasEdit disables the
		/// list and Change needs an edit. The sentence box is then refreshed and starts listening
		/// for edits again.
		/// </summary>
		private void showChangeUI ()
		{
			lblMisspelled.Visibility = Visibility.Visible;
			lblDuplicate.Visibility = Visibility.Hidden;

			lstSuggestions.Items.Clear ();
			foreach (string suggestion in mSearcher.FindSuggestions (mSearcher.CurrentMistake.WordText))
				lstSuggestions.Items.Add (suggestion);

			mIsDuplicate = false;
			if (lstSuggestions.Items.Count == 0)
			{
				lstSuggestions.Items.Add (Properties.Resources.SpellCheck_NoSuggestions);
				mHasNoSuggestions = true;
			}
			else
			{
				lstSuggestions.SelectedItem = lstSuggestions.Items[0];
				mHasNoSuggestions = false;
			}

			showCurrentBadWord ();
			resetHasEdit ();
			startRecordingEdits ();
		}

		/// <summary>
		/// A repeated word gets no suggestions. The empty list and mIsDuplicate make the Change
		/// button read Delete.
		/// </summary>
		private void showDuplicateUI ()
		{
			lblMisspelled.Visibility = Visibility.Hidden;
			lblDuplicate.Visibility = Visibility.Visible;

			mIsDuplicate = true;

			lstSuggestions.Items.Clear ();

			showCurrentBadWord ();
			resetHasEdit ();
			startRecordingEdits ();
		}

		/// <summary>
		/// The red border marks the flagged word as unedited. The suggestion list stays enabled
		/// only if it holds real suggestions.
		/// </summary>
		private void resetHasEdit ()
		{
			mHasEdit = false;
			txtBadWord.HighlightBorderBrush = Brushes.Red;
			lblSuggestions.IsEnabled = true;
			lstSuggestions.IsEnabled = !mHasNoSuggestions;
		}

		/// <summary>
		/// The handler unsubscribes itself on the first change, so each subscription catches one
		/// edit notification.
		/// </summary>
		private void startRecordingEdits ()
		{
			txtBadWord.CurrentWordChanged += txtBadWord_CurrentWordChanged;
		}

		private void stopRecordingEdits ()
		{
			txtBadWord.CurrentWordChanged -= txtBadWord_CurrentWordChanged;
		}

		/// <summary>
		/// The first change to the word switches the dialog into edit mode. Change, Change All and
		/// Make Automatic then use the typed word, and the first button becomes Undo Edit.
		/// </summary>
		private void txtBadWord_CurrentWordChanged (object sender, EventArgs e)
		{
			stopRecordingEdits ();
			mHasEdit = true;
			txtBadWord.HighlightBorderBrush = DynamicBrushes.Highlight;
			lblSuggestions.IsEnabled = false;
			lstSuggestions.IsEnabled = false;
		}

		/// <summary>
		/// Shows the whole sentence around the mistake, with the word's offset and length relative
		/// to that sentence so the box can highlight it. The sentence end is inclusive, hence the
		/// +1. Example: a sentence from 10 to 29 with the word at 14 to 18 gives a 20-character
		/// string, highlight start 4 and length 4.
		/// </summary>
		private void showCurrentBadWord ()
		{
			Mistake currentBadWord = mSearcher.CurrentMistake;
			if (currentBadWord != null && mSearcher.CurrentView != null && mSearcher.CurrentViewContent != null)
			{
				int rangeStart = currentBadWord.StartTextPosition;
				int rangeEnd = currentBadWord.EndTextPosition;

				int startPosition = findSentenceStart (rangeStart);
				int endPosition = findSentenceEnd (rangeEnd);

				txtBadWord.SetText (mSearcher.CurrentViewContent.ToString (startPosition, endPosition - startPosition + 1), rangeStart - startPosition, rangeEnd - rangeStart);
			}
		}

		/// <summary>
		/// Walks backward one character at a time from the word and stops at a character from
		/// SpellCheck_SentenceDelimiters or at offset 0. It returns the last non-whitespace
		/// position visited. Because the delimiter itself is visited, the result can land on the
		/// previous sentence's delimiter. The starting index is clamped to the last character, and
		/// -1 is returned when no text is loaded.
		/// </summary>
		private int findSentenceStart (int start)
		{
			if (mSearcher.CurrentViewContent != null)
			{
				char[] delimiters = Properties.Resources.SpellCheck_SentenceDelimiters.ToCharArray ();

				int retValue = start;
				int position = Math.Min (start, mSearcher.CurrentViewContent.Length - 1);

				while (position > 0 && !currentTextMatchesAnyCharAtPosition (position, delimiters))
				{
					position--;
					if (!char.IsWhiteSpace (mSearcher.CurrentViewContent[position]))
						retValue = position;
				}

				return retValue;
			}

			return -1;
		}

		/// <summary>
		/// Returns the first delimiter at or after the word's end, which is included in the
		/// displayed sentence, or the last character when no delimiter follows.
		/// </summary>
		private int findSentenceEnd (int start)
		{
			if (mSearcher.CurrentViewContent != null)
			{
				char[] delimiters = Properties.Resources.SpellCheck_SentenceDelimiters.ToCharArray ();

				int position = indexOfAnyCharInCurrentTest (start, delimiters);
				if (position == -1)
					return mSearcher.CurrentViewContent.Length - 1;
				else
					return position;
			}

			return -1;
		}

		private bool currentTextMatchesAnyCharAtPosition (int position, char[] chars)
		{
			char test = mSearcher.CurrentViewContent[position];

			for (int i = 0; i < chars.Length; i++)
			{
				if (chars[i] == test)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Scans forward from startPosition and returns -1 when no delimiter follows, including
		/// when startPosition is at or past the end.
		/// </summary>
		private int indexOfAnyCharInCurrentTest (int startPosition, char[] chars)
		{
			int length = mSearcher.CurrentViewContent.Length;
			for (int i = startPosition; i < length; i++)
			{
				char test = mSearcher.CurrentViewContent[i];

				for (int j = 0; j < chars.Length; j++)
				{
					if (chars[j] == test)
						return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Runs when the searcher starts a view. It clears the paused flag because a pass is now
		/// running, and turns off the editor's underline checker while the dialog edits that
		/// document. Closed views and disposed editors are skipped.
		/// </summary>
		private void suspendCheckAsYouType (SerialDocumentView view)
		{
			mIsCheckingPaused = false;

			if (!view.IsClosed)
			{
				DocumentEditor editor = view.GetEditor ();
				if (editor != null && !editor.IsDisposed && editor.AutomaticSpellChecker != null)
					editor.AutomaticSpellChecker.Deactivate ();
			}
		}

		/// <summary>
		/// Marks the pass as paused, and reactivates underline checking only if the user setting
		/// enables it.
		/// </summary>
		private void resumeCheckAsYouType (SerialDocumentView view)
		{
			mIsCheckingPaused = true;

			if (!view.IsClosed)
			{
				DocumentEditor editor = view.GetEditor ();
				if (editor != null && !editor.IsDisposed && SpellCheckHelper.CurrentSettings.UnderlineWhileTyping && editor.AutomaticSpellChecker != null)
					editor.AutomaticSpellChecker.Activate ();
			}
		}

		/// <summary>
		/// Intended for using blocks. The returned object raises the suspend count and lowers it on
		/// Dispose, so nested suppressions stack.
		/// </summary>
		private IDisposable suppressReset ()
		{
			return new ActivationSuppressor (this);
		}

		private void btnOK_Click (object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		#endregion

		#region private types...

		/// <summary>
		/// Holds one flagged word in two coordinate systems: text offsets into the checker's plain
		/// text, and document offsets into the rich-edit document, converted through
		/// OffsetMappingText. Ends are exclusive, so each length is end minus start.
		/// </summary>
		private class Mistake
		{
			/// <summary>
			/// Returns null for a null bad word, so FindNext can pass NextBadWord's result straight
			/// through and treat null as the end of the search.
			/// </summary>
			public static Mistake Create (BadWord badWord, OffsetMappingText mapper)
			{
				if (badWord == null)
					return null;
				return new Mistake (badWord, mapper);
			}

			private Mistake (BadWord innerWord, OffsetMappingText mapper)
			{
				if (innerWord == null)
					throw new ArgumentNullException ("innerWord");

				mStartTextPosition = innerWord.StartPosition;
				mEndTextPosition = innerWord.EndPosition;
				// Without a mapper, text offsets and document offsets are taken to be the same.
				mStartDocumentPosition = mapper != null ? mapper.GetDocumentIndex (mStartTextPosition) : mStartTextPosition;
				mEndDocumentPosition = mapper != null ? mapper.GetDocumentIndex (mEndTextPosition) : mEndTextPosition;

				if (innerWord.Reason == BadWord.REASON_DUPLICATE)
					mReason = MistakeReason.Duplicate;
				else
					mReason = MistakeReason.Misspelling;

				mWordText = innerWord.Word;
			}

			/// <summary>
			/// Moves start and end by the given deltas and ignores a move that would leave the text
			/// bounds. It keeps the end from falling below the start, then rereads WordText from
			/// the mapped text so the word includes any whitespace added. Example: moveStart -1 on
			/// 4..7 gives 3..7 and a four-character word.
			/// </summary>
			public void Update (int moveStart, int moveEnd, OffsetMappingText mapper)
			{
				int newStart = mStartTextPosition + moveStart;
				if (newStart >= 0 && newStart <= mapper.Text.Length)
				{
					mStartDocumentPosition = mapper != null ? mapper.GetDocumentIndex (newStart) : newStart;
					mStartTextPosition = newStart;
				}

				int newEnd = mEndTextPosition + moveEnd;
				if (newEnd < mStartTextPosition)
					newEnd = mStartTextPosition;

				if (newEnd >= 0 && newEnd <= mapper.Text.Length)
				{
					mEndDocumentPosition = mapper != null ? mapper.GetDocumentIndex (newEnd) : newEnd;
					mEndTextPosition = newEnd;
				}

				mWordText = mapper.Text.Substring (mStartTextPosition, mEndTextPosition - mStartTextPosition);
			}

			public MistakeReason Reason
			{
				get { return mReason; }
			}

			public string WordText
			{
				get { return mWordText; }
			}

			public int StartDocumentPosition
			{
				get { return mStartDocumentPosition; }
			}

			public int EndDocumentPosition
			{
				get { return mEndDocumentPosition; }
			}

			public int DocumentLength
			{
				get { return mEndDocumentPosition - mStartDocumentPosition; }
			}

			public int StartTextPosition
			{
				get { return mStartTextPosition; }
			}

			public int EndTextPosition
			{
				get { return mEndTextPosition; }
			}

			public int TextLength
			{
				get { return mEndTextPosition - mStartTextPosition; }
			}

			private int mStartDocumentPosition;
			private int mEndDocumentPosition;
			private int mStartTextPosition;
			private int mEndTextPosition;
			private MistakeReason mReason;
			private string mWordText;
		}

		private enum MistakeReason
		{
			Misspelling,
			Duplicate
		}

		/// <summary>
		/// Connects the RapidSpell checker to the serial search manager. It owns the current view,
		/// that view's text copy and the current Mistake. It raises StartingNewView and
		/// ReleasingView so the dialog can toggle underline checking and clear undo history per
		/// document.
		/// </summary>
		private class SpellCheckSearcher: ISerialDocumentSearcher
		{
			public SpellCheckSearcher ()
			{ }

			/// <summary>
			/// Only downward searching is offered.
			/// </summary>
			public bool SupportsMovingUp
			{
				get { return false; }
			}

			public StringBuilder CurrentViewContent
			{
				get { return mCurrentViewContent; }
			}

			public SerialDocumentView CurrentView
			{
				get { return mCurrentView; }
			}

			public Mistake CurrentMistake
			{
				get { return mCurrentMistake; }
			}

			public ArrayList IgnoreList
			{
				get { return mSpellChecker.IgnoreList; }
			}

			public UserDictionary UserDictionary
			{
				get { return mSpellChecker.userDictionary; }
			}

			public void IgnoreAll (string word)
			{
				mSpellChecker.IgnoreAll (word);
			}

			public void AddToDictionary (string word)
			{
				mSpellChecker.AddWord (word);
			}

			/// <summary>
			/// Rebuilds a RapidSpell BadWord from the Mistake's word, text offsets and reason,
			/// because the checker's ChangeBadWord takes its own type.
			/// </summary>
			public void ChangeMistake (Mistake mistake, string newWord)
			{
				int reason;
				if (mistake.Reason == MistakeReason.Duplicate)
					reason = BadWord.REASON_DUPLICATE;
				else
					reason = BadWord.REASON_SPELLING;

				mSpellChecker.ChangeBadWord (new BadWord (mistake.WordText, mistake.StartTextPosition, mistake.EndTextPosition, reason), newWord);
			}

			public ArrayList FindSuggestions (string word)
			{
				return mSpellChecker.FindSuggestions (word);
			}

			/// <summary>
			/// These snapshots back the undo points. Each UndoPoint takes one at construction and
			/// restores it on Undo.
			/// </summary>
			public RapidSpellChecker.State GetUndoableStatePoint ()
			{
				return mSpellChecker.GetUndoableStatePoint ();
			}

			public void RevertToUndoableStatePoint (RapidSpellChecker.State state)
			{
				mSpellChecker.RevertToUndoableStatePoint (state);
			}

			public void UpdateCurrentMistake (int moveStart, int moveEnd)
			{
				if (mCurrentMistake != null)
					mCurrentMistake.Update (moveStart, moveEnd, mCurrentViewMappingText);
			}

			/// <summary>
			/// Releases the view and replaces the checker with a new one from SpellCheckHelper.
			/// </summary>
			public void Reset ()
			{
				ReleaseView ();

				mSpellChecker = SpellCheckHelper.CreateSpellChecker (true);
			}

			/// <summary>
			/// A change of view releases the old view and starts the new one, which loads its whole
			/// text into the checker. The document start is mapped to a text offset and the checker
			/// returns the next bad word from there. No word, or a word starting beyond
			/// endPosition, counts as failure. Clearing mCurrentMistake first means a failed search
			/// leaves no current mistake, which nextWord relies on.
			/// </summary>
			public SerialDocumentSearchResult FindNext (SerialDocumentView view, DocumentPosition startPosition, DocumentPosition endPosition, SerialDocumentSearchDirection direction)
			{
				mCurrentMistake = null;
				if (view != mCurrentView)
				{
					ReleaseView ();
					startView (view, startPosition.ToInt ());
				}

				mSpellChecker.SetPosition (mCurrentViewMappingText.GetTextIndex (startPosition.ToInt ()));
				mCurrentMistake = Mistake.Create (mSpellChecker.NextBadWord (), mCurrentViewMappingText);

				mLastChecker = mSpellChecker;

				if (mCurrentMistake == null || mCurrentMistake.StartDocumentPosition > endPosition.ToInt ())
					return SerialDocumentSearchResult.Failure;
				else
					return new SerialDocumentSearchResult (view, view.GetEditor ().Editor.Document.CreatePosition (mCurrentMistake.StartDocumentPosition), mCurrentMistake.EndDocumentPosition - mCurrentMistake.StartDocumentPosition);
			}

			/// <summary>
			/// The event is raised before the fields are cleared, so handlers still see the
			/// released view. With no view loaded the call does nothing.
			/// </summary>
			public void ReleaseView ()
			{
				if (mCurrentView != null)
				{
					OnReleasingView (new DocumentViewEventArgs (mCurrentView));
					mCurrentView = null;
					mCurrentViewContent = null;
					mCurrentMistake = null;
				}
			}

			/// <summary>
			/// StartingNewView fires first, so underline checking is off before the text is read.
			/// The StringBuilder copy and the checker receive the same mapped text, so their
			/// offsets agree.
			/// </summary>
			private void startView (SerialDocumentView view, int startPosition)
			{
				OnStartingNewView (new DocumentViewEventArgs (view));

				mCurrentView = view;
				RichEditorPlus editor = mCurrentView.GetEditor ().Editor;
				mCurrentViewMappingText = editor.GetIndexableText (editor.Document.Range);
				mCurrentViewContent = new StringBuilder (mCurrentViewMappingText.Text);
				mSpellChecker.Check (mCurrentViewMappingText.Text, mCurrentViewMappingText.GetTextIndex (startPosition));
			}

			/// <summary>
			/// Moves a start position that falls inside a word back to the whitespace before that
			/// word. If the character before the position is whitespace, the position is kept.
			/// Otherwise the last whitespace match from the document start up to the position is
			/// returned, or the position itself if there is none. Example: position 6 in "one two"
			/// has "w" before it, so the space at 3 is returned.
			/// </summary>
			public DocumentPosition GetStartingPosition (SerialDocumentView view, DocumentPosition initialPosition)
			{
				RichEditorPlus richEdit = view.GetRichEditControl ();
				if (richEdit != null && initialPosition.ToInt () > 0)
				{
					IRegexSearchResult searchResult = richEdit.Document.StartSearch (new Regex ("\\s"), richEdit.Document.CreateRange (initialPosition.ToInt () - 1, 1));
					if (searchResult.FindNext ())
						return initialPosition;

					searchResult = richEdit.Document.StartSearch (new Regex ("\\s"), richEdit.Document.CreateRange (0, initialPosition.ToInt ()));
					DocumentPosition retValue = initialPosition;
					while (searchResult.FindNext ())
						retValue = searchResult.CurrentResult.Start;

					return retValue;
				}

				return initialPosition;
			}

			protected virtual void OnReleasingView (DocumentViewEventArgs e)
			{
				EventHandler<DocumentViewEventArgs> releasingView = ReleasingView;
				if (releasingView != null)
					releasingView (this, e);
			}

			protected virtual void OnStartingNewView (DocumentViewEventArgs e)
			{
				EventHandler<DocumentViewEventArgs> startingNewView = StartingNewView;
				if (startingNewView != null)
					startingNewView (this, e);
			}

			public event EventHandler<DocumentViewEventArgs> ReleasingView;
			public event EventHandler<DocumentViewEventArgs> StartingNewView;

			private RapidSpellChecker mSpellChecker;
			private SerialDocumentView mCurrentView;
			private StringBuilder mCurrentViewContent;
			private OffsetMappingText mCurrentViewMappingText;
			private Mistake mCurrentMistake;
			private RapidSpellChecker mLastChecker;
		}

		/// <summary>
		/// The base undo entry captures the checker state when an action begins and restores it on
		/// Undo, which is all a plain Ignore needs. Subclasses undo their own side effects around
		/// this call.
		/// </summary>
		private class UndoPoint
		{
			public UndoPoint (SpellCheckDialog dialog)
			{
				mRapidSpellState = dialog.mSearcher.GetUndoableStatePoint ();
			}

			protected RapidSpellChecker.State RapidSpellState
			{
				get { return mRapidSpellState; }
			}

			public virtual void Undo (SpellCheckDialog dialog)
			{
				dialog.mSearcher.RevertToUndoableStatePoint (mRapidSpellState);
			}

			private RapidSpellChecker.State mRapidSpellState;
		}

		private class IgnoreAllUndoPoint: UndoPoint
		{
			/// <summary>
			/// The word is stored only if it was not already ignored, so undo does not remove an
			/// ignore that existed before this action.
			/// </summary>
			public IgnoreAllUndoPoint (SpellCheckDialog dialog, string word)
				: base (dialog)
			{
				if (!dialog.mSearcher.IgnoreList.Contains (word))
					mWord = word;
			}

			public override void Undo (SpellCheckDialog dialog)
			{
				base.Undo (dialog);
				if (mWord != null)
					dialog.mSearcher.IgnoreList.Remove (mWord);
			}

			private string mWord;
		}

		private class AddToDictionaryUndoPoint: UndoPoint
		{
			/// <summary>
			/// Reads the entire user dictionary to test membership. The word is kept only if this
			/// action is the one adding it.
			/// </summary>
			public AddToDictionaryUndoPoint (SpellCheckDialog dialog, string word)
				: base (dialog)
			{
				ArrayList words = new ArrayList ();
				dialog.mSearcher.UserDictionary.ReadAll (words);
				if (!words.Contains (word))
					mWord = word;
			}

			public override void Undo (SpellCheckDialog dialog)
			{
				base.Undo (dialog);
				if (mWord != null)
					dialog.mSearcher.UserDictionary.RemoveWord (mWord);
			}

			private string mWord;
		}

		private class ChangeUndoPoint: UndoPoint
		{
			public ChangeUndoPoint (SpellCheckDialog dialog, Mistake oldWord, string newWord)
				: base (dialog)
			{
				Initialize (oldWord, newWord);
				mView = dialog.mSearcher.CurrentView;
			}

			/// <summary>
			/// ChangeAllUndoPoint uses this constructor before the occurrence is known. mOldWord
			/// stays null until SetInstance, and Undo skips the text revert while it is null.
			/// </summary>
			protected ChangeUndoPoint (SpellCheckDialog dialog)
				: base (dialog)
			{ }

			protected void Initialize (Mistake oldWord, string newWord)
			{
				mOldWord = oldWord;
				mNewWord = newWord;
			}

			/// <summary>
			/// Reverts a replacement by undoing the last rich-edit operation and telling the view
			/// its text went from the new length back to the old. If the same view is still loaded,
			/// it also restores the word in the checker and in the StringBuilder copy. The checker
			/// state is restored last. The top rich-edit undo entry must be this replacement, so
			/// these points must be undone strictly in stack order.
			/// </summary>
			public override void Undo (SpellCheckDialog dialog)
			{
				if (mOldWord != null)
				{
					mView.GetRichEditControl ().Undo ();
					mView.ProcessTextChange (mView.GetRichEditControl ().Document.CreatePosition (mOldWord.StartDocumentPosition), mNewWord.Length, mOldWord.DocumentLength);

					if (dialog.mSearcher.CurrentView == mView)
					{
						dialog.mSearcher.ChangeMistake (mOldWord, mOldWord.WordText);
						changeWordInStringBuilder (dialog.mSearcher.CurrentViewContent, mOldWord.StartTextPosition, mNewWord.Length, mOldWord.WordText);
					}
				}

				base.Undo (dialog);
			}

			private Mistake mOldWord;
			private string mNewWord;
			private SerialDocumentView mView;
		}

		/// <summary>
		/// Also restores mChangeAllTable. The constructor records any replacement already set for
		/// the word, and Undo either puts that back or removes the entry.
		/// </summary>
		private class ChangeAllUndoPoint: ChangeUndoPoint
		{
			public ChangeAllUndoPoint (SpellCheckDialog dialog, string oldWord, string newWord)
				: base (dialog)
			{
				dialog.mChangeAllTable.TryGetValue (oldWord, out mPreviousChangeAllWord);
				mOldWord = oldWord;
				mNewWord = newWord;
			}

			protected string OldWord
			{
				get { return mOldWord; }
			}

			/// <summary>
			/// The changeAll overload calls this once the occurrence being replaced is known.
			/// </summary>
			public void SetInstance (Mistake replacedWord)
			{
				Initialize (replacedWord, mNewWord);
			}

			public override void Undo (SpellCheckDialog dialog)
			{
				base.Undo (dialog);
				if (mPreviousChangeAllWord != null)
					dialog.mChangeAllTable[mOldWord] = mPreviousChangeAllWord;
				else
					dialog.mChangeAllTable.Remove (mOldWord);
			}

			private string mOldWord;
			private string mNewWord;
			private string mPreviousChangeAllWord;
		}

		/// <summary>
		/// Records the word's previous autocorrect target. On Undo it re-adds that entry, or
		/// removes the word from the autocorrect table if there was none.
		/// </summary>
		private class MakeAutomaticUndoPoint: ChangeAllUndoPoint
		{
			public MakeAutomaticUndoPoint (SpellCheckDialog dialog, string oldWord, string newWord)
				: base (dialog, oldWord, newWord)
			{
				AutocorrectEntry oldPreviousEntry = SpellCheckHelper.CurrentSettings.AutocorrectTable.Find (oldWord);
				if (oldPreviousEntry != null)
					mOldReplacementWord = oldPreviousEntry.After;
				else
					mOldReplacementWord = null;
			}

			public override void Undo (SpellCheckDialog dialog)
			{
				base.Undo (dialog);
				if (mOldReplacementWord != null)
					SpellCheckHelper.CurrentSettings.AutocorrectTable.Add (new AutocorrectEntry (OldWord, mOldReplacementWord));
				else
					SpellCheckHelper.CurrentSettings.AutocorrectTable.Remove (OldWord);
			}

			private string mOldReplacementWord;
		}

		/// <summary>
		/// Dispose clears the owner reference, so disposing twice lowers the count only once.
		/// </summary>
		private class ActivationSuppressor: IDisposable
		{
			public ActivationSuppressor (SpellCheckDialog owner)
			{
				mOwner = owner;
				mOwner.mIgnoreActivationSuspendCount++;
			}

			public void Dispose ()
			{
				if (mOwner != null)
				{
					mOwner.mIgnoreActivationSuspendCount--;
					mOwner = null;
				}
			}

			private SpellCheckDialog mOwner;
		}

		private class DocumentViewEventArgs: EventArgs
		{
			public DocumentViewEventArgs (SerialDocumentView view)
			{
				if (view == null)
					throw new ArgumentNullException ("view");
				mView = view;
			}

			public SerialDocumentView View
			{
				get { return mView; }
			}

			private SerialDocumentView mView;
		}

		#endregion

		#region private data...

		/// <summary>
		/// These are the initial labels. The can-execute handlers overwrite the
		/// ContextuallyProceed, Change, ChangeAll and CloseDialog labels as the state changes.
		/// </summary>
		private readonly RibbonCommand mContextuallyProceed = new RibbonCommand ("ContextuallyProceed", typeof (SpellCheckDialog), Properties.Resources.SpellCheck_Button_Ignore);
		private readonly RibbonCommand mIgnoreAll = new RibbonCommand ("IgnoreAll", typeof (SpellCheckDialog), Properties.Resources.SpellCheck_Button_IgnoreAll);
		private readonly RibbonCommand mAddToDictionary = new RibbonCommand ("AddToDictionary", typeof (SpellCheckDialog), Properties.Resources.SpellCheck_Button_AddToDictionary);
		private readonly RibbonCommand mChange = new RibbonCommand ("Change", typeof (SpellCheckDialog), Properties.Resources.SpellCheck_Button_Change);
		private readonly RibbonCommand mChangeAll = new RibbonCommand ("ChangeAll", typeof (SpellCheckDialog), Properties.Resources.SpellCheck_Button_ChangeAll);
		private readonly RibbonCommand mMakeAutomatic = new RibbonCommand ("MakeAutomatic", typeof (SpellCheckDialog), Properties.Resources.SpellCheck_Button_MakeAutomatic);
		private readonly RibbonCommand mOptions = new RibbonCommand ("Options", typeof (SpellCheckDialog), Properties.Resources.SpellCheck_Button_Options);
		private readonly RibbonCommand mUndo = new RibbonCommand ("Undo", typeof (SpellCheckDialog), Properties.Resources.SpellCheck_Button_Undo);
		private readonly RibbonCommand mCloseDialog = new RibbonCommand ("CloseDialog", typeof (SpellCheckDialog), Properties.Resources.Dialog_Cancel);
		private ApplicationContext mContext;
		private SerialDocumentSearchManager mSearchManager;
		private SpellCheckSearcher mSearcher;
		private CommandTunneler mCommandTunneler;
		/// <summary>
		/// Maps misspelled text to its Change All replacement for the current pass. Reset recreates
		/// it.
		/// </summary>
		private Dictionary<string, string> mChangeAllTable;
		private Stack<UndoPoint> mUndoStack;
		/// <summary>
		/// True once the user types in the sentence box for the current mistake. resetHasEdit
		/// clears it for each new mistake.
		/// </summary>
		private bool mHasEdit;
		/// <summary>
		/// Set by any action to turn Cancel into Close. It is not cleared again.
		/// </summary>
		private bool mHasTakenAction;
		private bool mIsDuplicate;
		private bool mHasNoSuggestions;
		/// <summary>
		/// True between a reset or view release and the next view start. While it is true, only
		/// Resume, Options and Close are available.
		/// </summary>
		private bool mIsCheckingPaused;
		/// <summary>
		/// The number of live ActivationSuppressor instances. Reset and OnDeactivated act only when
		/// it is zero.
		/// </summary>
		private int mIgnoreActivationSuspendCount;

		#endregion
	}
}
