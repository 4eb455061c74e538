/*
 * Groups system actions into one composite action that can be undone and redone as a unit. Merge
 * offers each incoming action to the current last child so that a mergable child can absorb it;
 * otherwise that child is sealed and the new action becomes the tail. Undo walks the children
 * backward and a repeated Execute walks them forward. If a child fails, the children already
 * processed are reversed before the error is rethrown, and both errors are wrapped in a
 * RollbackFailedException when that reversal also fails. A byte of flags records sealed, executed
 * and undone, and Undo requires a prior Execute.
 */
namespace Ralbevio.LannoRex.Dna
{
    using System;
    using System.Collections.Generic;
    using Ralbevio.LannoRex.Dna.Properties;

    /// <summary>
    /// An <see cref="IMergableSystemAction"/> that merges a collection of actions.
    /// </summary>
    public class MergableTransactionAction : IMergableSystemAction
    {
        /// <summary>
        /// State flags indicating the current status of the action.
        /// </summary>
        [Flags]
        private enum States : byte
        {
            /// <summary>
            /// The actions is unmerged and has not yet executed.
            /// </summary>
            None = 0x00,

            /// <summary>
            /// The action can no longer be merged.
            /// </summary>
            Sealed = 0x01,

            /// <summary>
            /// The action has executed.
            /// </summary>
            Executed = 0x02,

            /// <summary>
            /// The action has been undone.
            /// </summary>
            Undone = 0x04,
        }

        /// <summary>
        /// Children in merge order, null until the first Merge; Execute runs them front to back and
        /// Undo runs them back to front.
        /// </summary>
        private List<ISystemAction> mActions;
        /// <summary>
        /// Starts at None; bits combine, so after an Execute followed by Undo it holds Sealed,
        /// Executed and Undone (0x07).
        /// </summary>
        private States mState;
        private string mName;

        /// <summary>
        /// Initializes a new instance of the <see cref="MergableTransactionAction"/> class.
        /// </summary>
        /// <param name="name">The name of the action.</param>
        public MergableTransactionAction(string name)
        {
            // The name is stored unchecked and returned unchanged as Description, so a null name
            // yields a null Description.
            mName = name;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has any actions.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has actions; otherwise, <c>false</c>.
        /// </value>
        public bool HasActions
        {
            // A list that was never created and an empty list both count as having no actions.
            get { return mActions != null && mActions.Count > 0; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sealed and cannot be merged.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is sealed; otherwise, <c>false</c>.
        /// </value>
        private bool IsSealed
        {
            // Tests only the Sealed bit, so the Executed and Undone bits do not affect the result.
            get { return (mState & States.Sealed) == States.Sealed; }
            set
            {
                if (value)
                {
                    // Setting ORs in just this bit: from Executed (0x02) the state becomes 0x03.
                    mState |= States.Sealed;
                }
                else
                {
                    // Clearing ANDs with the complement, so 0x03 returns to 0x02 and the other
                    // flags survive.
                    mState &= ~States.Sealed;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is undone.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is undone; otherwise, <c>false</c>.
        /// </value>
        private bool IsUndone
        {
            // Like IsSealed, this reads one bit and ignores the rest of the state.
            get { return (mState & States.Undone) == States.Undone; }
            set
            {
                if (value)
                {
                    mState |= States.Undone;
                }
                else
                {
                    mState &= ~States.Undone;
                }
            }
        }

        /// <summary>
        /// Seals this instance.
        /// </summary>
        public void Seal()
        {
            // After this, CanMerge returns false and Merge throws InvalidOperationException.
            IsSealed = true;

            // The guard is needed because sealLastAction reads mActions without a null check;
            // earlier children were already sealed when a later one was appended after them.
            if (mActions != null)
            {
                sealLastAction();
            }
        }

        /// <summary>
        /// Determines whether the specified action can be merged into this instance.
        /// </summary>
        /// <param name="actionToMerge">The action to merge into this instance.</param>
        /// <returns>
        /// 	<c>true</c> if the specified action can be merged; otherwise, <c>false</c>.
        /// </returns>
        public bool CanMerge(ISystemAction actionToMerge)
        {
            // Gives the same answer as the checks in Merge, but returns false instead of throwing.
            return actionToMerge != null && !IsSealed && CanMergeCore(actionToMerge);
        }

        /// <summary>
        /// Determines whether the specified action can be merged into this instance.
        /// </summary>
        /// <param name="actionToMerge">The action to merge into this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified action can be merged; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool CanMergeCore(ISystemAction actionToMerge)
        {
            // The default accepts any action; an override can narrow what Merge and CanMerge
            // allow, and sealing and null are checked before it runs.
            return true;
        }

        /// <summary>
        /// Merges the specified action into this instance.
        /// </summary>
        /// <param name="actionToMerge">The action to merge.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="actionToMerge" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// The action is currently sealed and cannot be merged.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The action specified by <paramref name="actionToMerge" /> cannot be merged.
        /// </exception>
        public void Merge(ISystemAction actionToMerge)
        {
            if (actionToMerge == null)
            {
                throw new ArgumentNullException("actionToMerge");
            }

            if (IsSealed)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_ActionIsSealed);
            }

            // CanMergeCore is called directly, not through CanMerge, so each failed precondition
            // raises its own exception type.
            if (!CanMergeCore(actionToMerge))
            {
                throw new ArgumentException(Resources.ArgumentException_ActionCannotBeMerged, "actionToMerge");
            }

            // The list is created lazily, so an instance that never receives an action holds no
            // list.
            if (mActions == null)
            {
                mActions = new List<ISystemAction>();
            }

            // Only the current tail is offered the action; if the tail is itself a transaction, it
            // passes the action on to its own tail, so merging can go down through nested levels.
            if (!tryMergeAction(actionToMerge))
            {
                // The old tail will never be a merge target again once a new action follows it, so
                // it is sealed before the append.
                sealLastAction();
                mActions.Add(actionToMerge);   
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has executed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has executed; otherwise, <c>false</c>.
        /// </value>
        public bool HasExecuted
        {
            get { return (mState & States.Executed) == States.Executed; }

            // The setter is private: only Execute sets this flag, and Undo reads it.
            private set
            {
                if (value)
                {
                    mState |= States.Executed;
                }
                else
                {
                    mState &= ~States.Executed;
                }
            }
        }

        /// <summary>
        /// Gets a human-readable description of the action's effect.
        /// </summary>
        public string Description
        {
            // Returns the constructor's name without any change.
            get { return mName; }
        }

        /// <summary>
        /// Gets an enumeration representing the effects of this action.
        /// </summary>
        /// <param name="context">A context describing the environment upon which to apply the system action.</param>
        /// <returns>
        /// An enumeration of effects that will be applied to the environment when the <see cref="ISystemAction.Execute" />
        /// method is called.
        /// </returns>
        public IEnumerable<ActionEffect> GetEffects(ActionContext context)
        {
            if (mActions != null)
            {
                // Collects the effects of every child in merge order, so effects appear in the
                // same order Execute applies them.
                List<ActionEffect> effects = new List<ActionEffect>();

                foreach (ISystemAction action in mActions)
                {
                    effects.AddRange(action.GetEffects(context));
                }

                return effects;
            }
            else
            {
                // An empty array stands for no actions, so callers can enumerate the result
                // without checking for null.
                return new ActionEffect[0];
            }
        }

        /// <summary>
        /// Executes this action.
        /// </summary>
        /// <param name="context">A context describing the environment upon which to apply the system action.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="context" /> was <c>null</c>.</exception>
        /// <exception cref="RollbackFailedException">
        /// An exception was encountered while attempting to execute the action, and an exception
        /// was also generated while attempting to roll back.
        /// </exception>
        public void Execute(ActionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Child actions are run here only on a redo, after an Execute followed by an Undo; on
            // any other call this method only updates the flags below.
            if (HasExecuted && IsUndone)
            {
                if (mActions != null)
                {
                    int i = 0;

                    try
                    {
                        // i is declared outside the loop so that the catch block knows which child
                        // failed.
                        for (; i < mActions.Count; i++)
                        {
                            mActions[i].Execute(context);
                        }

                        // Keeps the last child closed to merging after a successful redo.
                        sealLastAction();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            // Steps back past the failed child, which is not undone: with three
                            // children, if index 2 throws, i becomes 1 and children 1 then 0 are
                            // undone.
                            i--;

                            for (; i >= 0; i--)
                            {
                                mActions[i].Undo(context);
                            }
                        }
                        catch (Exception rollBackEx)
                        {
                            // The undo error is passed first and the original execute error
                            // second; later children of the rollback are not attempted.
                            throw new RollbackFailedException(Resources.RollbackFailedException_Message, rollBackEx, ex);
                        }

                        // A bare throw keeps the original stack trace; the flags stay as undone,
                        // so a later Execute runs all children again from the first.
                        throw;
                    }
                }
            }

            // Runs only after every child succeeded or when there was nothing to rerun, so a
            // failed redo leaves the state unchanged.
            IsUndone = false;
            HasExecuted = true;
        }

        /// <summary>
        /// Undoes this action.
        /// </summary>
        /// <param name="context">A context describing the environment upon which to apply the system action.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="context" /> was <c>null</c>.</exception>
        /// <exception cref="InvalidOperationException">The action has not been executed.</exception>
        /// <exception cref="RollbackFailedException">
        /// An exception was encountered while attempting to undo the action, and an exception
        /// was also generated while attempting to roll back.
        /// </exception>
        public void Undo(ActionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Undo is rejected until Execute has set the Executed flag at least once.
            if (!HasExecuted)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_UndoBeforeExecute);
            }
            
            if (mActions != null)
            {
                // Sealing the tail first means no action can be merged into it after its effects
                // are undone.
                sealLastAction();

                // Counts down from the tail so that children are undone in the reverse of
                // execution order.
                int i = mActions.Count - 1;

                try
                {
                    for (; i >= 0; i--)
                    {
                        mActions[i].Undo(context);
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        // Steps forward past the child that failed, which is not re-executed: with
                        // four children, if index 1 throws, i becomes 2 and children 2 then 3 run
                        // again.
                        i++;

                        for (; i < mActions.Count; i++)
                        {
                            mActions[i].Execute(context);
                        }
                    }
                    catch (Exception rollBackEx)
                    {
                        // As in Execute, the rollback error comes first and the original undo
                        // error second.
                        throw new RollbackFailedException(Resources.RollbackFailedException_Message, rollBackEx, ex);
                    }

                    // After a successful re-execution the flags are untouched, so the instance
                    // still counts as executed and not undone.
                    throw;
                }
            }

            // An undone transaction stays sealed for good; Execute never clears this bit, so later
            // Merge calls throw.
            IsSealed = true;
            IsUndone = true;
        }

        /// <summary>
        /// Gets the collection of actions encapsulated by this instance.
        /// </summary>
        public IEnumerable<ISystemAction> Actions
        {
            // An iterator hands out the children one by one without exposing the list, so callers
            // cannot add or remove them; enumerating it while Merge appends makes the List
            // enumerator throw.
            get
            {
                if (mActions != null)
                {
                    foreach (ISystemAction action in mActions)
                    {
                        yield return action;
                    }
                }
            }
        }

        /// <summary>
        /// Seals the last action so that it cannot be merged
        /// </summary>
        private void sealLastAction()
        {
            // An empty list leaves nothing to seal; callers check mActions for null before
            // calling.
            if (mActions.Count > 0)
            {
                // A child that is not mergable cannot absorb later actions anyway, so it is left
                // alone.
                IMergableSystemAction mergableAction = mActions[mActions.Count - 1] as IMergableSystemAction;

                if (mergableAction != null)
                {
                    mergableAction.Seal();                    
                }
            }
        }

        /// <summary>
        /// Tries to merge the specified action into the last action of the sequence.
        /// </summary>
        /// <param name="actionToMerge">The action to merge into the last action of the sequence.</param>
        /// <returns><c>true</c> if the actions were merged; otherwise, false.</returns>
        private bool tryMergeAction(ISystemAction actionToMerge)
        {
            // With no children yet this returns false, so Merge appends the first action directly.
            if (mActions.Count > 0)
            {
                IMergableSystemAction mergableAction = mActions[mActions.Count - 1] as IMergableSystemAction;

                if (mergableAction != null && mergableAction.CanMerge(actionToMerge))
                {
                    // The merge is delegated to the child, which applies its own rules; the action
                    // is not added to mActions as well.
                    mergableAction.Merge(actionToMerge);
                    return true;
                }
            }

            return false;
        }
    }
}
