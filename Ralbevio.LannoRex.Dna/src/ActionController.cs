/*
 * Runs system actions against a project and records them in an ordered journal so they can be
 * undone and redone, with one controller per project kept in a static table that holds the project
 * only weakly. Every journal operation goes through doJournalMethod, which pins the project,
 * rejects reentrant calls, runs the journal work and then raises PropertyChanged for CanUndo,
 * CanRedo and CurrentActionIndex when they changed. Entries up to and including
 * mCurrentActionIndex are undoable and entries after it are redoable. Executing a new action drops
 * the redo tail, may merge into the current mergeable action, and trims the journal to
 * MaxActionJournalSize. A ReferenceWatcher records the references the project unlinks while an
 * action runs so that undoing can restore them, and hold mode parks the redo tail in
 * mHeldRedoStack so that undoing the held action brings that tail back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>Provides undo and redo features, and controls the execution of system actions.</summary>
	/// <remarks>
	/// Create an instance of a <b>ActionController</b> to execute system actions that provide
	/// undo and redo support. After your system class calls Execute to execute the action, you
	/// can call Undo and Redo on the controller to undo the action and redo it. The controller
	/// maintains an action journal that includes information about each action the controller has
	/// executed. Also, use the controller to discard any actions to free memory, execute an
	/// action in "hold" mode where you can undo it multiple times without saving undo information
	/// in the action journal, and more.
	/// </remarks>
	public sealed class ActionController : INotifyPropertyChanged
	{
		/// <summary>Returns an instance of the system action controller for the specified project.</summary>
		/// <param name="project">The project to return a controller for.</param>
		/// <returns>An instance of the controller for <paramref name="project" />.</returns>
		public static ActionController GetProjectController(Project project)
		{
			if (project == null)
			{
				throw new ArgumentNullException("project");
			}

			ActionController controller;
			// The static table is shared by every project, so lookups, purges and creation are
			// serialized on it; creating inside the lock means two threads can't both add a
			// controller for the same project.
			lock (mInstanceTable)
			{
				// Clean up and lookup in the instance table.
				controller = null;
				// Walks backwards so RemoveAt doesn't shift entries not yet visited, and keeps
				// going after a match so every entry whose project was collected is purged on this
				// call.
				for (int i = mInstanceTable.Count - 1; i >= 0; i--)
				{
					Project foundProject = (Project)mInstanceTable[i].mProject.Target;
					if (foundProject == null)
					{
						// A project was garbage collected. Remove the orphaned controller from the instance table.
						mInstanceTable.RemoveAt(i);
					}
					else if (foundProject == project)
					{
						// We've found it.
						controller = mInstanceTable[i];
					}
				}

				// Create a new controller and add it to the instance table if one didn't already exist in the table.
				if (controller == null)
				{
					controller = new ActionController(project);
					mInstanceTable.Add(controller);
				}

				return controller;
			}
		}

		private ActionController(Project project)
		{
			// The journal starts with a limit of 2000000000 entries, so trimming only happens once
			// that many actions are recorded or after MaxActionJournalSize is lowered.
			mMaxActionJournalSize = 2000000000;

			// Store a weak reference to the project. Holding a hard reference may cause the ActionController to be
			// a root when running with a garbage collecting memory manager, leaking the ActionController.
			mProject = new WeakReference(project);
			mActionJournal = new ObservableCollection<ActionExecutionInfo>();
			mReadOnlyActionJournal = new ReadOnlyActionCollection(mActionJournal);
			// -1 means no entry is applied, so there is nothing to undo; otherwise it is the index
			// of the most recently applied action.
			mCurrentActionIndex = -1;
		}

		/// <summary>
		/// Entries are removed only in GetProjectController, and only once their project has been
		/// garbage collected.
		/// </summary>
		static List<ActionController> mInstanceTable = new List<ActionController>();
		WeakReference mProject; // Project
		ObservableCollection<ActionExecutionInfo> mActionJournal;
		ReadOnlyActionCollection mReadOnlyActionJournal;
		/// <summary>
		/// Non-null means hold mode is on. It holds the redo tail that ExecuteHold removed, in its
		/// original journal order, and Undo or UndoTo puts it back; an empty array still counts as
		/// hold mode.
		/// </summary>
		ActionExecutionInfo[] mHeldRedoStack;
		int mMaxActionJournalSize;
		/// <summary>
		/// Created on the first QueueExecuteDirect call and drained in FIFO order by
		/// processDirectActionQueue.
		/// </summary>
		Queue<ISystemAction> mDirectActionQueue;
		int mCurrentActionIndex;
		/// <summary>
		/// Set only by doJournalMethod for the length of its callback; while it is true, CanUndo
		/// and CanRedo report false and any nested journal call throws.
		/// </summary>
		bool mChangingJournalState;
		/// <summary>
		/// Set by each execute, undo and redo method for its whole run; QueueExecuteDirect defers
		/// queued work while it is true.
		/// </summary>
		bool mIsExecutingAction;

		/// <summary>Gets or sets the maximum number of entries that the action journal can hold before the oldest
		/// entries are discarded.</summary>
		public int MaxActionJournalSize
		{
			get { return mMaxActionJournalSize; }
			set
			{
				// Zero is allowed and empties the journal: with 3 entries and the current index at
				// 2, trimming removes nothing from the end and 3 from the start, leaving the index
				// at -1.
				if (value < 0) { throw new ArgumentOutOfRangeException("value", value, Resources.ArgumentOutOfRangeException_MustBeNonNegative); }
				if (value != mMaxActionJournalSize)
				{
					// Routed through doJournalMethod so the call throws while an action is
					// running, and the trim's effect on CanUndo, CanRedo and CurrentActionIndex is
					// announced afterwards.
					doJournalMethod(project =>
						{
							mMaxActionJournalSize = value;
							trimActionJournal();
							OnPropertyChanged("MaxActionJournalSize");
						});
				}
			}
		}

		/// <summary>Gets a value that indicates whether the controller has any actions in its
		/// journal that can be undone.</summary>
		/// <value><b>true</b> if <see cref="ActionJournal" /> contains any items to undo; <b>false</b> if the
		/// action journal is empty.</value>
		public bool CanUndo
		{
			// Reports false while doJournalMethod is running a callback, so event handlers called
			// in the middle of an operation see nothing to undo.
			get { return mCurrentActionIndex >= 0 && !mChangingJournalState; }
		}

		/// <summary>Gets a value that indicates whether the controller has any actions in its
		/// journal that can be redone.</summary>
		/// <value><b>true</b> if <see cref="ActionJournal" /> contains any items to redo; <b>false</b> if
		/// nothing has been undone.</value>
		public bool CanRedo
		{
			// True only when at least one entry lies after the current index, such as index 1 in a
			// 4-entry journal; it is also false while the journal is changing.
			get { return mCurrentActionIndex < mActionJournal.Count - 1 && mActionJournal.Count > 0 && !mChangingJournalState; }
		}

		/// <summary>Gets the index in <see cref="ActionJournal"/> of the current action.</summary>
		public int CurrentActionIndex
		{
			get { return mCurrentActionIndex; }
		}

		/// <summary>Gets a list of the system actions the controller has executed. Use the methods <b>Execute</b>,
		/// <b>Undo</b>, and <b>Redo</b>  to execute actions and undo any actions included in this journal.</summary>
		/// <value>A list of the system actions the controller has executed.</value>
		public ReadOnlyActionCollection ActionJournal
		{
			get { return mReadOnlyActionJournal; }
		}

		/// <summary>Gets a value that indicates whether the controller is currently changing the undo or redo journal.</summary>
		internal bool IsChangingJournal
		{
			get { return mChangingJournalState; }
		}

		/// <summary>Gets an object that should be locked to provide thread safety when the callback for
		/// <see cref="doJournalMethod"/> is changing the action journal.</summary>
		internal object JournalChangeLock
		{
			// The journal collection doubles as the lock object; doJournalMethod holds it only
			// while checking the flag and raising notifications, not while the callback runs.
			get { return mActionJournal; }
		}

		/// <summary>Gets a value that indicates whether the controller is executing an action in its
		/// <see cref="Execute"/>, <see cref="Undo"/>, or <see cref="Redo"/> methods.</summary>
		/// <value><b>True</b> if the controller is executing an action; otherwise, <b>false</b>.</value>
		public bool IsExecutingAction
		{
			get { return mIsExecutingAction; }
		}

		/// <summary>Removes all actions from the action journal.</summary>
		/// <remarks>
		/// <para>This method also removes any actions that are being held in undone state, as described in
		/// <see cref="ExecuteHold" />.</para>
		/// <para>If you have a large number of items in the action journal, calling this method to remove
		/// actions may help reduce memory usage in your application.</para>
		/// </remarks>
		public void ClearJournal()
		{
			doJournalMethod(project =>
				{
					mActionJournal.Clear();
					// Dropping the held redo tail also ends hold mode, so a later Undo won't
					// restore anything.
					mHeldRedoStack = null;
					mCurrentActionIndex = -1;
					// Listeners get a single Reset notification rather than one per removed entry.
					OnJournalChanged(new ControllerJournalChangedEventArgs(ControllerJournalChangeType.Reset));
				});
		}

		/// <summary>Marks the current action as complete, preventing it from merging with the next action.</summary>
		/// <remarks>
		/// <para>Typically, execution of multiple actions blocks can easily undone and redone. However,
		/// you can create special purpose actions that implement <see cref="IMergableSystemAction"/> to
		/// automatically merge actions together. For example, if you drag a button on a form, a system action
		/// can subscribe to the control's move events and merge all the move actions into a single action for
		/// the whole drag. This way, the undo stack isn't polluted with dozens of little actions for each
		/// time the control moves whenever the mouse moves a pixel during the drag.</para>
		/// <para>This method gives a way to prevent actions from merging even with special purpose merged
		/// actions. The <see cref="FinishHold"/> method also stops special purpose merged actions from being
		/// merging, but it's specifically for ending hold mode.</para>
		/// </remarks>
		internal void SealCurrentAction()
		{
			doJournalMethod(project =>
				{
					sealCurrentAction();
				});
		}

		/// <summary>Turns off hold mode.</summary>
		/// <remarks>
		/// If the ActionController has executed any actions in hold mode, the timeline is committed to the state
		/// last undone and the redo timeline is discarded. The actions are finalized in the action journal and can
		/// no longer be undone or redone. If hold mode was already off or if no actions have been taken in hold mode,
		/// the call has no effect.
		/// </remarks>
		public void FinishHold()
		{
			doJournalMethod(project =>
				{
					// Null means hold mode is off, so the call does nothing.
					if (mHeldRedoStack != null)
					{
						// Discard all redo history from the first action on with the hold and resume normal
						// execution of actions.
						mHeldRedoStack = null;
						// Sealing the held action keeps a later Execute from merging into it, so
						// it stays a separate undo step.
						sealCurrentAction();
					}
				});
		}

		/// <summary>Executes the specified system action.</summary>
		/// <remarks>
		/// <para>When you use <b>Execute</b>, the <see cref="ActionController"/> adds the action being
		/// executed to the action journal. This allows you to undo and redo the action later.</para>
		/// </remarks>
		/// <param name="action">An <see cref="ISystemAction"/> representing the action to execute.</param>
		public void Execute(ISystemAction action)
		{
			// Set before the null check so the finally block resets it on every path.
			mIsExecutingAction = true;
			try
			{
				if (action == null) { throw new ArgumentNullException("action"); }

				doJournalMethod(project =>
					{
						IList<IProjectReference> referencesToRelinkOnUndo;

						// Execute the action and save reference information.
						using (ReferenceWatcher referenceWatcher = new ReferenceWatcher(project))
						{
							// If the action throws, the exception leaves before the journal is
							// touched, so a failed action is never recorded; the using block still
							// unsubscribes the watcher.
							executeAction(action, createContext(project));
							// Null when the action unlinked nothing.
							referencesToRelinkOnUndo = referenceWatcher.GetReferences();
						}

						// Trim the redo stack.
						while (mActionJournal.Count > mCurrentActionIndex + 1)
						{
							mActionJournal.RemoveAt(mActionJournal.Count - 1);
						}

						// Merging is tried only after the redo tail is gone. A merged action adds
						// no entry, raises no Do notification and leaves hold mode as it was.
						if (!tryMergeAction(action, referencesToRelinkOnUndo))
						{
							// Seal the current action and commit the hold timeline (if hold mode is still on).
							mHeldRedoStack = null;
							sealCurrentAction();

							// Save this action in the action journal.
							mActionJournal.Add(new ActionExecutionInfo(action, referencesToRelinkOnUndo));
							// The new entry becomes the current action, so CanRedo turns false
							// until something is undone.
							mCurrentActionIndex = mActionJournal.Count - 1;

							// Trimming can remove entries from the front and lower the index that
							// was just set.
							trimActionJournal();
							OnJournalChanged(new ControllerJournalChangedEventArgs(ControllerJournalChangeType.Do));
						}
					});
			}
			finally
			{
				mIsExecutingAction = false;
			}
		}

		/// <summary>Executes the specified system action without affecting the action journal.</summary>
		/// <remarks>
		/// <para>This method has a similar effect as <see cref="Execute"/>, but the action isn't saved
		/// in the action journal and can't be undone. Any actions queued with <see cref="QueueExecuteDirect"/>
		/// are executed afterwards.</para>
		/// </remarks>
		internal void ExecuteDirect(ISystemAction action)
		{
			mIsExecutingAction = true;
			try
			{
				if (action == null) { throw new ArgumentNullException("action"); }
				// Because this goes through doJournalMethod, calling it from inside an action run
				// by Execute, Undo or Redo throws the reentrancy exception; QueueExecuteDirect
				// defers the action instead.
				doJournalMethod(project =>
					{
						executeAction(action, createContext(project));
						OnJournalChanged(new ControllerJournalChangedEventArgs(ControllerJournalChangeType.ExecuteDirect));
					});
			}
			finally
			{
				mIsExecutingAction = false;
			}
			// Runs after the flag is cleared, so the queued actions' own ExecuteDirect calls can
			// proceed.
			processDirectActionQueue();
		}

		internal void QueueExecuteDirect(ISystemAction action)
		{
			if (mDirectActionQueue == null)
			{
				mDirectActionQueue = new Queue<ISystemAction>();
			}
			mDirectActionQueue.Enqueue(action);
			// While an action is running the call only enqueues. The action runs when the next
			// ExecuteDirect finishes, or on a later QueueExecuteDirect call made when nothing is
			// running.
			if (!mIsExecutingAction)
			{
				processDirectActionQueue();
			}
		}

		void processDirectActionQueue()
		{
			if (mDirectActionQueue != null)
			{
				while (mDirectActionQueue.Count > 0)
				{
					// Each ExecuteDirect drains the queue again through processDirectActionQueue,
					// so actions queued by one direct action run right after it, in the order they
					// were queued.
					ExecuteDirect(mDirectActionQueue.Dequeue());
				}
			}
		}

		/// <summary>Executes the specified system action and sets hold mode on.</summary>
		/// <remarks>
		/// <para>The specified action is normally added the action journal when executed, allowing you to undo
		/// and redo the action later. However, when you call ExecuteHold, actions are executed in hold mode where
		/// each newly executed action replaces the previous one in the action journal. No matter how many times
		/// hold mode is executed, there is only one actions saved in the action journal until you call
		/// <see cref="FinishHold"/>, at which point hold mode is turned off. When you call ExecuteHold, if hold mode
		/// is already on, any system actions that were undone in hold mode previously are deleted permanently.
		/// Hold mode is typically used with dragging and moving actions in applications. For example, when the
		/// user clicks the mouse on a form in a designer, you can begin executing actions that move the controls
		/// with the mouse. ExecuteHold will place the actions during the designer app's mouse down and mouse drag
		/// events into the action journal. After the user releases the mouse button, the drag-and-drop action is
		/// finished - you can call <see cref="FinishHold" />, and the actions are left in the journal exactly
		/// where they were executed at the time of the mouse up event.</para>
		/// </remarks>
		/// <param name="action">An <see cref="ISystemAction" /> representing the action to execute.</param>
		public void ExecuteHold(ISystemAction action)
		{
			mIsExecutingAction = true;
			try
			{
				if (action == null) { throw new ArgumentNullException("action"); }

				doJournalMethod(project =>
					{
						IList<IProjectReference> referencesToUnlink;

						// Execute the action, storing information about the references it unlinks.
						using (ReferenceWatcher referenceWatcher = new ReferenceWatcher(project))
						{
							executeAction(action, createContext(project));
							referencesToUnlink = referenceWatcher.GetReferences();
						}

						// Trim the redo stack and store the previous redo stack in mHeldRedoStack.
						mHeldRedoStack = new ActionExecutionInfo[mActionJournal.Count - mCurrentActionIndex - 1];
						while (mActionJournal.Count > mCurrentActionIndex + 1)
						{
							// Fills the array from its last slot down while removing from the
							// journal's end, so slot 0 gets the earliest removed redo entry and
							// the original order is kept.
							mHeldRedoStack[mActionJournal.Count - mCurrentActionIndex - 2] = mActionJournal[mActionJournal.Count - 1];
							mActionJournal.RemoveAt(mActionJournal.Count - 1);
						}

						// Seal the current action so the held action doesn't merge with it.
						sealCurrentAction();

						// Save this action in the action journal.
						mActionJournal.Add(new ActionExecutionInfo(action, referencesToUnlink));
						// After this call the held action is always the last entry, so a second
						// ExecuteHold finds an empty redo tail and replaces mHeldRedoStack with an
						// empty array.
						mCurrentActionIndex = mActionJournal.Count - 1;

						trimActionJournal();
						OnJournalChanged(new ControllerJournalChangedEventArgs(ControllerJournalChangeType.Do));
					});
			}
			finally
			{
				mIsExecutingAction = false;
			}
		}

		/// <summary>Undoes the last system action executed by a controller.</summary>
		/// <exception cref="InvalidOperationException"><see cref="CanUndo"/> is false.</exception>
		public void Undo()
		{
			mIsExecutingAction = true;
			try
			{
				doJournalMethod(project =>
					{
						// Checks only the index; reentrancy is already rejected by
						// doJournalMethod, so CanUndo's extra condition is not needed here.
						if (mCurrentActionIndex < 0)
						{
							throw new InvalidOperationException(Resources.InvalidOperationException_CannotUndo);
						}

						// This action is being undone and terminates any unclosed merges.
						sealCurrentAction();

						ISystemAction action = mActionJournal[mCurrentActionIndex].Action;
						// The action is undone before its unlinked references are relinked, and
						// relinking runs only if the undo didn't throw.
						undoAction(action, createContext(project));

						// Re-link referenced objects.
						ActionController.relinkReferences(mActionJournal[mCurrentActionIndex].UnlinkedReferences, project);

						// Handle hold.
						ControllerJournalChangeType changeType;
						if (mHeldRedoStack == null)
						{
							// With hold mode off, the entry is kept for redo, but its reference
							// list is cleared because those references were just restored; Redo
							// records a fresh list.
							mActionJournal[mCurrentActionIndex] = new ActionExecutionInfo(action, null);
							changeType = ControllerJournalChangeType.Undo;
						}
						else
						{
							// With hold mode on, the held action leaves the journal entirely and
							// is not redoable. Example: [A,B,C,D] at index 1, then ExecuteHold(H)
							// gives [A,B,H] with [C,D] held; Undo removes H and appends C and D,
							// giving [A,B,C,D] at index 1 again.
							while (mActionJournal.Count > mCurrentActionIndex)
							{
								mActionJournal.RemoveAt(mActionJournal.Count - 1);
							}

							// Restore the held redo actions.
							for (int i = 0; i < mHeldRedoStack.Length; i++)
							{
								mActionJournal.Add(mHeldRedoStack[i]);
							}

							changeType = ControllerJournalChangeType.UndoRestore;
						}

						// Update the current action index at the same time as the journal.
						mHeldRedoStack = null;
						// The index moves back one in both branches, because the held action sat
						// at the old index and the restored tail starts right after the new one.
						mCurrentActionIndex -= 1;
						trimActionJournal();

						OnJournalChanged(new ControllerJournalChangedEventArgs(changeType));
					});
			}
			finally
			{
				mIsExecutingAction = false;
			}
		}

		/// <summary>Reverses the effect of an <see cref="Undo" /> call by re-executing an undone system action.</summary>
		/// <exception cref="InvalidOperationException"><see cref="ActionJournal" /> is empty or there is nothing to redo
		/// (the index of <see cref="ActionJournal" /> is at the end).</exception>
		public void Redo()
		{
			mIsExecutingAction = true;
			try
			{
				doJournalMethod(project =>
					{
						// Fails when no entry lies after the current index, including on an empty
						// journal where the index is -1.
						if (mActionJournal.Count == 0 || mCurrentActionIndex >= mActionJournal.Count - 1)
						{
							throw new InvalidOperationException(Resources.InvalidOperationException_CannotRedo);
						}

						// Store action in local variable to avoid hitting list thread-safe accesses more than once.
						ISystemAction action = mActionJournal[mCurrentActionIndex + 1].Action;

						// Redo the action and update (probably) unlinked and linked references.
						using (ReferenceWatcher referenceWatcher = new ReferenceWatcher(project))
						{
							executeAction(action, createContext(project));
							// Re-executing can unlink a different set of references than the first
							// run, so the newly watched list replaces the entry's list.
							mActionJournal[mCurrentActionIndex + 1] = new ActionExecutionInfo(action, referenceWatcher.GetReferences());
						}

						// Update the current action index at the same time as the journal.
						mHeldRedoStack = null;
						mCurrentActionIndex += 1;
						trimActionJournal();
						OnJournalChanged(new ControllerJournalChangedEventArgs(ControllerJournalChangeType.Redo));
					});
			}
			finally
			{
				mIsExecutingAction = false;
			}
		}

		/// <summary>Undoes all system actions back to the specified action.</summary>
		/// <param name="action">The action to undo to.</param>
		/// <exception cref="ArgumentException"><paramref name="action" /> wasn't executed by the controller or isn't in the <see
		/// cref="ActionJournal" /> (that is, it's been discarded).</exception>
		[SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
		public void UndoTo(ISystemAction action)
		{
			mIsExecutingAction = true;
			try
			{
				if (action == null) { throw new ArgumentNullException("action"); }

				doJournalMethod(project =>
					{
						// Make sure the action is in the undo list.
						int actionIndex = -1;
						// Searches only from the current entry back to the start, so an action in
						// the redo tail or one already trimmed away is rejected with
						// ArgumentException.
						for (int i = mCurrentActionIndex; i >= 0; i--)
						{
							if (mActionJournal[i].Action == action)
							{
								actionIndex = i;
								break;
							}
						}
						if (actionIndex == -1) { throw new ArgumentException(Resources.ArgumentException_CannotUndoTo, "action"); }

						// This action is being undone and terminates any unclosed merges.
						sealCurrentAction();

						ActionContext context = createContext(project);
						int redoCount = 0;
						try
						{
							// The target is undone as well. Example: at index 4 with the target at
							// 2, entries 4, 3 and 2 are undone, the index ends at 1 and one Undo
							// notification reports 3.
							for (int i = mCurrentActionIndex; i >= actionIndex; i--)
							{
								ISystemAction currentAction = mActionJournal[i].Action;
								undoAction(currentAction, context);

								// Re-link referenced objects.
								ActionController.relinkReferences(mActionJournal[i].UnlinkedReferences, project);

								// Each undone entry follows the same hold and non-hold handling as
								// Undo. Hold mode can only affect the first one, because
								// mHeldRedoStack is cleared after it.
								if (mHeldRedoStack == null)
								{
									mActionJournal[i] = new ActionExecutionInfo(currentAction, null);
								}
								else
								{
									while (mActionJournal.Count > i)
									{
										mActionJournal.RemoveAt(mActionJournal.Count - 1);
									}

									// Restore the held redo actions.
									for (int j = 0; j < mHeldRedoStack.Length; j++)
									{
										mActionJournal.Add(mHeldRedoStack[j]);
									}

									// A restored hold is reported on its own instead of being counted as an undo.
									redoCount--;
									OnJournalChanged(
										new ControllerJournalChangedEventArgs(ControllerJournalChangeType.UndoRestore));
								}

								// Hold mode ends with the first undone action.
								mHeldRedoStack = null;
								redoCount++;

								// Decrement the current action index for every action undone.
								mCurrentActionIndex -= 1;
							}

							trimActionJournal();
						}
						finally
						{
							// Also runs when an undo throws partway through, so listeners still
							// learn how many actions were actually undone.
							if (redoCount > 0)
							{
								// Only make one change notification for the undone section.
								OnJournalChanged(
									new ControllerJournalChangedEventArgs(ControllerJournalChangeType.Undo, redoCount));
							}
						}
					});
			}
			finally
			{
				mIsExecutingAction = false;
			}
		}

		/// <summary>Redoes actions until the specified action has been executed again.</summary>
		/// <param name="action">The action to redo to.</param>
		/// <exception cref="ArgumentException"><paramref name="action" /> wasn't undone by the controller or isn't
		/// in the <see cref="ActionJournal" /> (that is, it's been discarded).</exception>
		[SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
		public void RedoTo(ISystemAction action)
		{
			mIsExecutingAction = true;
			try
			{
				if (action == null) { throw new ArgumentNullException("action"); }

				doJournalMethod(project =>
					{
						// Make sure the action is in the redo list.
						int actionIndex = -1;
						// Searches only the redo tail, from the end back to the entry after the
						// current one; undoable entries are rejected.
						for (int i = mActionJournal.Count - 1; i > mCurrentActionIndex; i--)
						{
							if (mActionJournal[i].Action == action)
							{
								actionIndex = i;
								break;
							}
						}
						if (actionIndex == -1) { throw new ArgumentException(Resources.ArgumentException_CannotRedoTo, "action"); }

						ActionContext context = createContext(project);
						int redoCount = 0;
						try
						{
							// Redoes every entry from the one after the current index through the
							// target. Example: at index 1 with the target at 3, entries 2 and 3
							// are redone, the index ends at 3 and the count is 2.
							for (int i = mCurrentActionIndex + 1; i <= actionIndex; i++)
							{
								// Store action in local variable to avoid hitting list thread-safe accesses more than once.
								ISystemAction currentAction = mActionJournal[i].Action;

								// Redo the action and update (probably) unlinked and linked references.
								using (ReferenceWatcher referenceWatcher = new ReferenceWatcher(project))
								{
									executeAction(currentAction, context);
									mActionJournal[i] = new ActionExecutionInfo(
										currentAction, referenceWatcher.GetReferences());
								}

								// Update the current action index at the same time as the journal.
								redoCount++;
								mCurrentActionIndex += 1;
							}
							trimActionJournal();
							// Runs only if every redo succeeded; if one throws, hold mode is left
							// unchanged.
							mHeldRedoStack = null;
						}
						finally
						{
							if (redoCount > 0)
							{
								// Only make one change notification for the redone section.
								OnJournalChanged(new ControllerJournalChangedEventArgs(
									ControllerJournalChangeType.Redo, redoCount));
							}
						}
					});
			}
			finally
			{
				mIsExecutingAction = false;
			}
		}

		/// <summary>Creates the context object that is passed to the action's Execute and Undo methods.</summary>
		/// <param name="project">The project on which the action is being executed.</param>
		/// <returns>The context object to pass to the action.</returns>
		private ActionContext createContext(Project project)
		{
			return new ActionContext(this, project);
		}

		/// <summary>
		/// Calls a callback provided by Execute, Undo, or Redo so they can all work on the action journal in a
		/// uniform fashion.
		/// </summary>
		private void doJournalMethod(Action<Project> callback)
		{
			// Hold a hard reference to the project for the duration of the call.
			Project project = (Project)mProject.Target;
			// The cast into a local keeps the project reachable until the callback returns, so it
			// can't be collected in the middle of an operation.
			if (project == null)
			{
				// The project has been collected. We can't execute any code that sets the starting dirty flag on the already
				// findalized project.
				throw new InvalidOperationException(Resources.InvalidOperationException_ControllerProjectCollected);
			}
			// These stay null when the method throws before taking the snapshot, as on a reentrant
			// call, so no property notifications are raised for a call that did nothing.
			bool? oldCanUndo = null;
			bool? oldCanRedo = null;
			int? oldCurrentActionIndex = null;

			try
			{
				lock (JournalChangeLock)
				{
					if (mChangingJournalState)
					{
						throw new InvalidOperationException(Resources.InvalidOperationException_ReentrantDoUndoRedo);
					}
					oldCanUndo = CanUndo;
					oldCanRedo = CanRedo;
					oldCurrentActionIndex = CurrentActionIndex;
					mChangingJournalState = true;
				}

				// The callback runs outside the lock; another call arriving meanwhile sees the
				// flag and throws rather than waiting.
				callback(project);
			}
			finally
			{
				lock (JournalChangeLock)
				{
					// Cleared before the comparisons so that CanUndo and CanRedo are read with
					// their real values when checking what changed.
					mChangingJournalState = false;

					if (oldCurrentActionIndex != null && oldCurrentActionIndex != CurrentActionIndex)
					{
						OnPropertyChanged("CurrentActionIndex");
					}
					if (oldCanRedo != null && oldCanUndo != CanUndo)
					{
						OnPropertyChanged("CanUndo");
					}
					if (oldCanRedo != null && oldCanRedo != CanRedo)
					{
						OnPropertyChanged("CanRedo");
					}
				}
			}
		}

		/// <summary>Calls SealCurrentAction at the proper time to signal that the current action won't merge with
		/// the action following it. This method doesn't call doJournalMethod -- it does the raw work that
		/// other methods need from the class.</summary>
		private void sealCurrentAction()
		{
			// At index -1 there is no current action, so nothing is sealed.
			if (mCurrentActionIndex >= 0)
			{
				IMergableSystemAction mergableAction = mActionJournal[mCurrentActionIndex].Action as IMergableSystemAction;
				if (mergableAction != null)
				{
					mergableAction.Seal();
				}
			}
		}

		/// <summary>Checks to see if the specified action needs to be merged into the most recently
		/// executed action. This method is called after executing the next action when an IMergableSystemAction
		/// action is running in a timeline.</summary>
		/// <param name="action">The action that is being run.</param>
		/// <param name="references">A list of IProjectReferences that will hold the list of references unlinked
		/// during the <paramref name="action" />, if the action can be merged.</param>
		/// <returns><b>true</b>, if the specified action can and should be merged into the most recent
		/// action; <b>false</b>, if it can't or shouldn't be merged.</returns>
		private bool tryMergeAction(ISystemAction action, IList<IProjectReference> references)
		{
			if (mCurrentActionIndex >= 0)
			{
				IMergableSystemAction mergableAction = mActionJournal[mCurrentActionIndex].Action as IMergableSystemAction;
				if (mergableAction != null && mergableAction.CanMerge(action))
				{
					// The current action absorbs the new one; the new action object is not stored
					// in the journal itself.
					mergableAction.Merge(action);

					// Don't allocate unless we need it.
					if (references != null && references.Count > 0)
					{
						// The stored list may be a read-only array returned by ReferenceWatcher,
						// so it is swapped for a writable copy before inserting.
						mActionJournal[mCurrentActionIndex].EnsureEditableReferenceList();
						IList<IProjectReference> previousReferences = mActionJournal[mCurrentActionIndex].UnlinkedReferences;
						for (int i = 0; i < references.Count; i++)
						{
							// The new references go to the front in their own order. Example: a new list
							// [c,b,a] and an existing list [x,y] become [c,b,a,x,y].
							previousReferences.Insert(i, references[i]);
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>Restores the specified references in the project as the last step in an undo process.</summary>
		/// <param name="references">The IProjectReferences to re-link.</param>
		/// <param name="project">The project whose reference manager restores the references.</param>
		private static void relinkReferences(IList<IProjectReference> references, Project project)
		{
			// Null means nothing was unlinked or the list was already restored by an earlier undo,
			// so there is nothing to do.
			if(references != null)
			{
				IProjectReferenceManager refManager = project.ReferenceManager;
				foreach (IProjectReference reference in references)
				{
					// References are restored in list order; lists from ReferenceWatcher put the
					// most recently unlinked reference first.
					refManager.RestoreReference(reference);
				}
			}
		}

		/// <summary>Notifies listeners that an action is about to be executed, executes the specified action, and notifies listeners of
		/// the new action's success or failure.</summary>
		/// <param name="action">The action to execute.</param>
		/// <param name="context">The context to pass to the action's Execute method.</param>
		private void executeAction(ISystemAction action, ActionContext context)
		{
			SystemActionEventArgs e = new SystemActionEventArgs(action, context);
			try
			{
				// The Executing notification sits inside the try, so an exception from one of its
				// handlers is also reported through ActionExecuted with the exception and
				// rethrown, and the action doesn't run.
				OnActionExecuting(e);
				action.Execute(context);
			}
			catch (Exception ex)
			{
				e = new SystemActionEventArgs(action, context, ex);
				OnActionExecuted(e);
				// The failure notification carries the exception, and the rethrow keeps the
				// original stack trace.
				throw;
			}
			// Raised only on success and outside the try, so an exception from an ActionExecuted
			// handler propagates without a second notification.
			OnActionExecuted(e);
		}

		/// <summary>Notifies listeners that an action is about to be undone, undoes the specified action, and notifies listeners of
		/// the action's success or failure.</summary>
		/// <param name="action">The action to undo.</param>
		/// <param name="context">The context to pass to the action's Undo method.</param>
		private void undoAction(ISystemAction action, ActionContext context)
		{
			SystemActionEventArgs e = new SystemActionEventArgs(action, context);
			try
			{
				// Works like executeAction: a failure in a handler or in Undo is reported through
				// ActionUndone with the exception, then rethrown.
				OnActionUndoing(e);
				action.Undo(context);
			}
			catch (Exception ex)
			{
				e = new SystemActionEventArgs(action, context, ex);
				OnActionUndone(e);
				throw;
			}
			OnActionUndone(e);
		}

		/// <summary>Trims the action journal's size so that the number of items in the action journal is less than or equal to
		/// the MaxActionJournalSize property.</summary>
		private void trimActionJournal()
		{
			// Redo entries are dropped from the end first. Example: 10 entries at index 2 with a
			// limit of 5 remove 5 from the end and keep 2 redo entries; 10 entries at index 7
			// remove the 2 redo entries and then the 3 oldest, moving the index to 4.
			if (mActionJournal.Count > mMaxActionJournalSize)
			{
				// Actions that can be redone are removed from the end first; if that isn't enough, the oldest
				// actions are removed from the start.
				int keepRedoCount = mCurrentActionIndex + 1; // The number of actions up to and including the current action.
				int keepUndoCount;
				int keepFinalCount;
				if (keepRedoCount < mMaxActionJournalSize)
				{
					keepFinalCount = keepRedoCount;
					// The room left under the limit goes to redo entries, counted from just after
					// the current action.
					keepUndoCount = mMaxActionJournalSize - keepRedoCount;
				}
				else
				{
					keepFinalCount = mMaxActionJournalSize;
					keepUndoCount = 0;
				}

				// Remove items from the end
				int removeCount = mActionJournal.Count - keepRedoCount - keepUndoCount;
				for (int i = 0; i < removeCount; i++)
				{
					mActionJournal.RemoveAt(mActionJournal.Count - 1);
				}

				// Remove the oldest items from the start.
				removeCount = keepRedoCount - keepFinalCount;
				for (int i = 0; i < removeCount; i++)
				{
					mCurrentActionIndex--;
					mActionJournal.RemoveAt(0);
				}
            }
		}

		/// <summary>Raises the PropertyChanged event for the specified property.</summary>
		/// <param name="propertyName">The name of the property that changed, used to select the property to notify for.</param>
		private void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>Raises the PropertyChanged event for the specified property.</summary>
		/// <param name="e">Data for the event.</param>
		private void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, e);
			}
		}
		/// <include file='..\Ralbevio.LannoRex.Dna.Framework.Core\Dna.Common.xml' path='DNA/Events/PropertyChanged/*'/>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Raises the JournalChanged event with the specified data.</summary>
		/// <param name="e">Data for the event.</param>
		private void OnJournalChanged(ControllerJournalChangedEventArgs e)
		{
			// Raised from inside the doJournalMethod callback, so handlers see CanUndo and CanRedo
			// as false, and calling Execute, Undo or Redo from a handler throws.
			if (JournalChanged != null)
			{
				JournalChanged(this, e);
			}
		}
		/// <summary>Occurs after an action is executed in either Undo, Redo, or Execute.</summary>
		/// <remarks>
		/// <para>This event isn't raised if the most recent action is merged into a <see cref="IMergableSystemAction"/>,
		/// which will not increase the size of the action stack. In this case, <see cref="ActionExecuted"/> is raised
		/// with an identical event but without a call to OnJournalChanged.</para>
		/// <para>You can find out what action was merged by looking at the last action in <see cref="ActionJournal"/> in the
		/// scope of the JournalChanged event handler.</para></remarks>
		internal event EventHandler<ControllerJournalChangedEventArgs> JournalChanged;

		/// <summary>Raises the ActionExecuting event with the specified data.</summary>
		/// <param name="e">Data for the event.</param>
		private void OnActionExecuting(SystemActionEventArgs e)
		{
			if (ActionExecuting != null)
			{
				ActionExecuting(this, e);
			}
		}
		/// <summary>Occurs before an action is executed.</summary>
		internal event EventHandler<SystemActionEventArgs> ActionExecuting;

		/// <summary>Raises the ActionExecuted event with the specified data.</summary>
		/// <param name="e">Data for the event.</param>
		private void OnActionExecuted(SystemActionEventArgs e)
		{
			if (ActionExecuted != null)
			{
				ActionExecuted(this, e);
			}
		}
		/// <summary>Occurs after an action is executed.</summary>
		internal event EventHandler<SystemActionEventArgs> ActionExecuted;

		/// <summary>Raises the ActionUndoing event with the specified data.</summary>
		/// <param name="e">Data for the event.</param>
		private void OnActionUndoing(SystemActionEventArgs e)
		{
			if (ActionUndoing != null)
			{
				ActionUndoing(this, e);
			}
		}
		/// <summary>Occurs before an action is undone.</summary>
		internal event EventHandler<SystemActionEventArgs> ActionUndoing;

		/// <summary>Raises the ActionUndone event with the specified data.</summary>
		/// <param name="e">Data for the event.</param>
		private void OnActionUndone(SystemActionEventArgs e)
		{
			if (ActionUndone != null)
			{
				ActionUndone(this, e);
			}
		}
		/// <summary>Occurs after an action is undone.</summary>
		internal event EventHandler<SystemActionEventArgs> ActionUndone;

		/// <summary>Used during execution of a system action to capture project references that are unlinked
		/// during the action's execution so they can be restored later when the action is undone.</summary>
		private class ReferenceWatcher : IDisposable
		{
			/// <summary>
			/// The project whose reference manager is subscribed to from construction until
			/// Dispose.
			/// </summary>
			Project mProject;
			/// <summary>
			/// Created on the first unlink, so it is null whenever nothing was unlinked.
			/// </summary>
			List<IProjectReference> mReferences;

			/// <summary>Creates a new instance of <b>ReferenceWatcher</b> for the specified project.</summary>
			/// <param name="project">The project to watch.</param>
			public ReferenceWatcher(Project project)
			{
				mProject = project;
				// Subscribes right away, so every unlink from now until Dispose is captured; the
				// instance must be disposed, which the callers do with using blocks.
				mProject.ReferenceManager.ReferenceUnlinked += new EventHandler<ReferenceEventArgs>(ReferenceManager_ReferenceUnlinked);
			}

			/// <summary>Gets a list of all the references unlinked during the life of this instance.</summary>
			/// <returns>A list of references unlinked during the life of this instance.</returns>
			public IList<IProjectReference> GetReferences()
			{
				if(mReferences != null)
				{
					// Return an immutable array that's in the reverse order they were added. Because we only do unlinks, this is
					// so that RestoreReferences can be called easily by UndoTo with a list that's sorted in the reverse order that
					// they need to be restored.
					IProjectReference[] returnArray = new IProjectReference[mReferences.Count];
					for (int i = 0; i < returnArray.Length; i++)
					{
						// Reverses the order: unlinks a, b, c give [c,b,a], so relinkReferences
						// restores the most recent unlink first.
						returnArray[i] = mReferences[returnArray.Length - i - 1];
					}
					return returnArray;
				}
				// Returns null rather than an empty array when nothing was unlinked, which callers
				// treat as having nothing to restore or merge.
				return null;
			}

			///<summary>Handles the ReferenceUnlinked event of the mProject.ReferenceManager object.</summary>
			/// <param name="sender">The object that raised the event.</param>
			/// <param name="e">Data for the event.</param>
			void ReferenceManager_ReferenceUnlinked(object sender, ReferenceEventArgs e)
			{
				if (mReferences == null)
				{
					mReferences = new List<IProjectReference>();
				}
				mReferences.Add(e.Reference);
			}

			/// <summary>Disconnects the event handler that collects references unlinked during the life of this instance.</summary>
			public void Dispose()
			{
				// A new delegate for the same instance method compares equal to the one added in
				// the constructor, so this removes that subscription.
				mProject.ReferenceManager.ReferenceUnlinked -= new EventHandler<ReferenceEventArgs>(ReferenceManager_ReferenceUnlinked);
				GC.SuppressFinalize(this);
			}
		}
	}
}
