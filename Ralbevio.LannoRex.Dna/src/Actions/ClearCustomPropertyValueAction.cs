/*
 * Performs an undoable reset of one custom property value on one requirement, with both identified
 * by ID and looked up again in the context on each Execute and Undo. The first Execute records
 * whether a value was present, the value itself and the requirement's last-modified date. It then
 * clears the value only if one was present and stamps the current time. Later Executes clear again
 * only if a value has reappeared. Undo puts back the recorded value when there was one and always
 * restores the recorded date. Merging accepts only another clear of the same pair and changes
 * nothing, because this action already holds the state to undo to.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Represents an action the resets a custom property value to
    /// its default value.
    /// </summary>
    public class ClearCustomPropertyValueAction : IMergableSystemAction
    {
        /// <summary>
        /// HasExecuted and IsSealed are only ever set. HasOldValue is written at the first Execute
        /// and tells Undo whether there is a value to restore.
        /// </summary>
        [Flags]
        private enum States : byte
        {
            None = 0,
            HasExecuted = (1 << 0),
            IsSealed = (1 << 1),
            HasOldValue = (1 << 2),
        }

        private long mRequirementId;
        private long mPropertyDefinitionId;
        /// <summary>
        /// Meaningful only when HasOldValue is set, which is why presence is tracked by a separate
        /// flag rather than by null.
        /// </summary>
        private object mOldValue;
        /// <summary>
        /// Recorded even when nothing is cleared, and Undo always writes it back.
        /// </summary>
        private DateTimeOffset mOldModifiedDate;
        private States mState;

        #region Properties

        /// <summary>
        /// Gets or sets the requirement ID.
        /// </summary>
        public long RequirementId
        {
            get { return this.mRequirementId; }
            set
            {
                // Frozen once the action has run, since Undo must look up the same requirement
                // that the first Execute changed.
                if (this.HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);

                this.mRequirementId = value;
            }
        }

        /// <summary>
        /// Gets or sets the custom property definition ID.
        /// </summary>
        public long PropertyDefinitionId
        {
            get { return this.mPropertyDefinitionId; }
            set
            {
                if (this.HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);

                this.mPropertyDefinitionId = value;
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

        private bool IsSealed
        {
            get { return (this.mState & States.IsSealed) == States.IsSealed; }
            set
            {
                if (value)
                    this.mState |= States.IsSealed;
                else
                    this.mState &= ~States.IsSealed;
            }
        }

        private bool HasOldValue
        {
            get { return (this.mState & States.HasOldValue) == States.HasOldValue; }
            set
            {
                if (value)
                    this.mState |= States.HasOldValue;
                else
                    this.mState &= ~States.HasOldValue;
            }
        }
        #endregion

        #region ISystemAction Members

        /// <summary>
        /// Gets a short description of the action (e.g. "Delete Chapter").
        /// </summary>
        public string Description
        {
            get { return Resources.Requirement_ClearCustomPropertyAction; }
        }

        /// <summary>
        /// Gets a set of ActionEffects that describe what items
        /// have been changed by the action in the project, and will be
        /// changed by the action.
        /// </summary>
        /// <param name="context">
        /// Ignored.
        /// </param>
        /// <returns>
        /// A single effect describing the change of the requirement's
        /// custom property data.
        /// </returns>
        public IEnumerable<ActionEffect> GetEffects(ActionContext context)
        {
            // Built from the stored IDs alone, paired with fixed tags, so context is not read and
            // no lookup takes place.
            yield return new ActionEffect(ActionEffectType.ChangeData, new IdPair("REQ", this.mRequirementId),
                new IdPair("PRC", this.mPropertyDefinitionId ));
        }

        /// <summary>
        /// Executes the action in the specified context.
        /// </summary>
        /// <param name="context">The context in which to execute the action.</param>
        public void Execute(ActionContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Both lookups come before any change or any recorded state.
            Requirement item = context.Project.Requirements.GetById(this.mRequirementId);
            CustomPropertyDefinition definition = context.Project.CustomPropertyDefinitions.GetById(this.mPropertyDefinitionId);

            if (!this.HasExecuted)
            {
                // Presence is tested first, so a requirement with no value for this definition is
                // left untouched and its date is not changed.
                this.HasOldValue = item.HasCustomProperty(definition);
                if (this.HasOldValue)
                    this.mOldValue = item.GetCustomProperty(definition);

                // Saved unconditionally, and Undo restores it even when the first Execute changed
                // nothing.
                this.mOldModifiedDate = item.DateLastModified;
                if (this.HasOldValue)
                {
                    item.ClearCustomProperty(definition);
                    item.DateLastModified = DateTimeOffset.Now;
                }
                // Set after the old state is recorded, so only the first run ever records it.
                this.HasExecuted = true;
            }
            else
            {
                // On the redo path nothing is recorded again; the value is cleared and the date
                // stamped only if a value exists now.
                if (item.HasCustomProperty(definition))
                {
                    item.ClearCustomProperty(definition);
                    item.DateLastModified = DateTimeOffset.Now;
                }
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
            // Without a first Execute there is no recorded state to restore.
            if (!this.HasExecuted)
                throw new InvalidOperationException(Resources.InvalidOperationException_UndoBeforeExecute);

            Requirement item = context.Project.Requirements.GetById(this.mRequirementId);
            // When no value existed at the first Execute, nothing is set back.
            if (this.HasOldValue)
            {
                CustomPropertyDefinition definition = context.Project.CustomPropertyDefinitions.GetById(this.mPropertyDefinitionId);
                item.SetCustomProperty(definition, this.mOldValue);
            }
            // Restores the date saved at the first Execute, undoing the stamp from whichever
            // Execute ran last.
            item.DateLastModified = this.mOldModifiedDate;
        }

        #endregion

        #region Merge Members

        /// <summary>
        /// Prevents the action from being merged any longer.
        /// </summary>
        public void Seal()
        {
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
            // A sealed action refuses all merges, and a null action is never mergeable.
            if (this.IsSealed || actionToMerge == null)
                return false;

            ClearCustomPropertyValueAction a = actionToMerge as ClearCustomPropertyValueAction;
            // Requires the same requirement and definition IDs; because of the as cast, any other
            // action type gives false.
            return a != null && a.mRequirementId == this.mRequirementId && a.mPropertyDefinitionId == this.mPropertyDefinitionId;
        }

        /// <summary>
        /// Merges the supplied action into this action.
        /// </summary>
        /// <param name="actionToMerge">The action to merge.</param>
        public void Merge(ISystemAction actionToMerge)
        {
            if (actionToMerge == null)
                throw new ArgumentNullException("actionToMerge");
            if (this.IsSealed) 
                throw new InvalidOperationException(Resources.InvalidOperationException_ActionIsSealed);

            ClearCustomPropertyValueAction a = actionToMerge as ClearCustomPropertyValueAction;
            // Uses the same test as CanMerge, but a mismatch throws instead of returning false.
            if ( a == null || a.mRequirementId != this.mRequirementId || a.mPropertyDefinitionId != this.mPropertyDefinitionId )
                throw new ArgumentException(Resources.ArgumentException_ActionCannotBeMerged);

            // nothing to do here other than check, since both will clear
            // any value that exists.
        }
        #endregion
    }
}
