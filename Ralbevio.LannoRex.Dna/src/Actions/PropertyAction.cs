/*
 * Serves as the base for undoable actions that set one property on one project item, which the
 * subclass finds by ID through GetTarget on every call. The first Execute records the current
 * value through GetValue and then writes NewValue through SetValue. Later Executes only write
 * NewValue again, and Undo writes back the recorded value. TargetItemId and NewValue are frozen
 * once executed, but a subclass can still replace the new value through ReplaceNewValue while
 * merging. Merging is opt-in: CanMerge and Merge check the sealed flag and leave the decision to
 * CanMergeCore and the work to MergeCore, which by default refuse and do nothing.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Provides the base class for a system action that can be
    /// used to implement actions that change single properties of items.
    /// </summary>
    /// <typeparam name="TItem">
    /// The target of the action.
    /// </typeparam>
    /// <typeparam name="TValue">
    /// The type of the property.
    /// </typeparam>
    public abstract class PropertyAction<TItem,TValue> : IMergableSystemAction
        where TItem : ProjectItem
    {
        #region Private Fields

        /// <summary>
        /// HasExecuted is set by the first Execute and IsSealed by Seal. Neither is cleared
        /// anywhere in this class, and both share one byte.
        /// </summary>
        [Flags]
        private enum States : byte
        {
            None = 0,
            HasExecuted = (1 << 0),
            IsSealed = (1 << 1),
        }

        /// <summary>
        /// Only the ID is kept, so the target is looked up again in whatever context each call
        /// receives.
        /// </summary>
        private long mTargetItemId;
        private TValue mNewValue;
        /// <summary>
        /// Captured once, at the first Execute, and kept across any number of undo and redo cycles
        /// or merges.
        /// </summary>
        private TValue mOldValue;
        private States mState;

        #endregion

        #region Public Members

        /// <summary>
        /// Gets a short description of the action (e.g. "Delete Chapter").
        /// </summary>
        public abstract string Description
        {
            get;
        }  

        /// <summary>
        /// Gets the ID of the item that is targeted by this action.
        /// </summary>
        public long TargetItemId
        {
            get { return this.mTargetItemId; }
            set
            {
                // Changing the target after the old value was captured would make Undo write that
                // value to a different item.
                if (this.HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
                this.mTargetItemId = value; 
            }
        }

        /// <summary>
        /// Gets the new value of the property, once the action has been
        /// executed.
        /// </summary>
        public TValue NewValue
        {
            get { return this.mNewValue; }
            set
            {
                // Frozen once the action has run; merging goes through ReplaceNewValue instead,
                // which skips this check.
                if (this.HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
                this.mNewValue = value; 
            }
        }

        /// <summary>
        /// Gets whether or not the action has been executed.
        /// </summary>
        public bool HasExecuted
        {
            get { return (this.mState & States.HasExecuted) == States.HasExecuted; }
            private set
            {
                if (value)
                    this.mState |= States.HasExecuted;
                else
                    this.mState &= ~States.HasExecuted;
            }
        }
        #endregion

        #region Protected Members

        /// <summary>
        /// Gets the item identified by the action, or null they
        /// item was not found.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="failIfNotFound">
        /// Pass true if the method should throw an exception if an
        /// item is not found.
        /// </param>
        /// <returns>The item, or null if the item is not found.</returns>
        /// <exception cref="InvalidOperationException">
        /// The item was not found and failIfNotFound was true.
        /// </exception>
        protected abstract TItem GetTarget(ActionContext context, bool failIfNotFound);

        /// <summary>
        /// Gets the current value of the item.
        /// </summary>
        /// <param name="target">The target item.</param>
        /// <returns>The property value.</returns>
        protected abstract TValue GetValue(TItem target);

        /// <summary>
        /// Sets the current value of the item.
        /// </summary>
        /// <param name="target">The target item.</param>
        /// <param name="value">The value to set.</param>
        protected abstract void SetValue(TItem target, TValue value);

        /// <summary>
        /// Gets or sets whether or not the action is sealed.
        /// </summary>
        protected bool IsSealed
        {
            // Protected so subclasses can read it; only Seal sets it.
            get { return (this.mState & States.IsSealed) == States.IsSealed; }
            private set
            {
                if (value)
                    this.mState |= States.IsSealed;
                else
                    this.mState &= ~States.IsSealed;
            }
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        protected PropertyAction()
        {
        }

        #endregion

        #region ISystemAction Members

        /// <summary>
        /// Gets a set of ActionEffects that describe what items
        /// have been changed by the action in the project, and will be
        /// changed by the action.
        /// </summary>
        /// <param name="context">
        /// The context in which the action would be executed.
        /// </param>
        /// <returns>
        /// A set of ActionEffects that describe what items have been changed
        /// by the action in the project, and will be changed by the action.
        /// Cannot be null, an empty list is returned if the action has no
        /// effect.
        /// </returns>
        public virtual IEnumerable<ActionEffect> GetEffects(ActionContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Passes false, so a missing target does not raise the not-found exception from
            // GetTarget.
            ProjectItem target = this.GetTarget(context, false);
            if (target == null)
                yield break;
            yield return new ActionEffect(ActionEffectType.ChangeProperties, target.IdPair);
        }

        #endregion

        #region Merge Members

        /// <summary>
        /// Alows a derived class to update the new value to one that
        /// only the derived class can validate.
        /// </summary>
        protected void ReplaceNewValue(TValue value)
        {
            // Unlike the NewValue setter, this has no HasExecuted check. The next Execute writes
            // this value, while Undo still restores the value recorded at the first run.
            this.mNewValue = value;
        }

        /// <summary>
        /// Executes the action in the specified context.
        /// </summary>
        /// <param name="context">The context in which to execute the action.</param>
        public void Execute(ActionContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // The target is resolved in the given context on every call, and a missing target
            // throws before any state changes.
            TItem target = this.GetTarget(context, true);
            if (!this.HasExecuted)
            {
                // Read before the write and only on the first run, so later runs never replace the
                // value that Undo restores.
                this.mOldValue = this.GetValue(target);
                this.SetValue(target, this.mNewValue);
                this.HasExecuted = true;
            }
            else
            {
                // On the redo path only the new value is written, and the recorded old value is
                // left as it is.
                this.SetValue(target, this.mNewValue);
            }
        }

        /// <summary>
        /// Undoes the action in the specified context.
        /// </summary>
        /// <param name="context">The context in which to undo the action.</param>
        public void Undo(ActionContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            // Without a first Execute there is no recorded old value to restore.
            if (!this.HasExecuted)
                throw new InvalidOperationException(Resources.InvalidOperationException_UndoBeforeExecute);

            TItem target = this.GetTarget(context, true);
            // Writes the value recorded at the first Execute, whatever merges have happened since
            // then.
            this.SetValue(target, this.mOldValue);
        }

        /// <summary>
        /// Determines whether or not this action can merge with the
        /// supplied action.
        /// </summary>
        /// <param name="actionToMerge">The action to merge.</param>
        /// <returns>True if the actions can be merged, otherwise false.</returns>
        protected virtual bool CanMergeCore(ISystemAction actionToMerge)
        {
            // By default every merge is refused; subclasses opt in by overriding this method and
            // MergeCore together.
            return false;
        }

        /// <summary>
        /// Merges the supplied action into this action.
        /// </summary>
        /// <param name="actionToMerge">The action to merge.</param>
        protected virtual void MergeCore(ISystemAction actionToMerge)
        {
        }

        /// <summary>
        /// Prevents an action from being merged.
        /// </summary>
        public void Seal()
        {
            // One-way, because nothing in this class unseals. From this point CanMerge always
            // returns false and Merge always throws.
            this.IsSealed = true;
        }

        /// <summary>
        /// Determines whether or not this action can merge with the
        /// supplied action.
        /// </summary>
        /// <param name="actionToMerge">The action to merge.</param>
        /// <returns>True if the actions can be merged, otherwise false.</returns>
        public bool CanMerge(ISystemAction actionToMerge)
        {
            // Sealed or null input is refused before the subclass is asked.
            if (this.IsSealed)
                return false;
            if (actionToMerge == null)
                return false;

            return this.CanMergeCore(actionToMerge);
        }

        /// <summary>
        /// Merges the supplied action into this action.
        /// </summary>
        /// <param name="actionToMerge">The action to merge.</param>
        public void Merge(ISystemAction actionToMerge)
        {
            if (actionToMerge == null)
                throw new ArgumentNullException("actionToMerge");
            // A sealed action fails here with an exception, whereas CanMerge returns false for the
            // same case.
            if (this.IsSealed)
                throw new InvalidOperationException(Resources.InvalidOperationException_ActionIsSealed);
            // Checked again here so that a caller who skipped CanMerge still cannot merge an
            // incompatible action; a mismatch throws instead of returning false.
            if (!this.CanMergeCore(actionToMerge))
                throw new ArgumentException(Resources.ArgumentException_ActionCannotBeMerged);

            // Runs only after all three checks have passed, so MergeCore can assume a compatible,
            // non-null action.
            this.MergeCore(actionToMerge);
        }

        /// <summary>
        /// Returns true if the action to test is the same type as this action,
        /// and its TargetItemId is the same as this action.
        /// </summary>
        /// <param name="actionToTest">The action to test.</param>
        /// <returns>True if the actions can be merged, false otherwise.</returns>
        protected bool IsSamePropertyAction(ISystemAction actionToTest)
        {
            if (actionToTest == null)
                return false;

            // The exact runtime type must match, so two different subclasses with the same TItem
            // and TValue never count as the same property.
            if (actionToTest.GetType() != this.GetType())
                return false;

            // The runtime types were just found equal, so this cast matches the current instance's
            // own base type.
            PropertyAction<TItem,TValue> pa = (PropertyAction<TItem, TValue>)actionToTest;
            // The same action type on a different item ID is not mergeable.
            if (pa.TargetItemId != this.TargetItemId)
                return false;

            return true;
        }

        #endregion

    }
}
