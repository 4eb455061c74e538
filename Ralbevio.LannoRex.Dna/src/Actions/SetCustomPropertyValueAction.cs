/*
 * Sets one custom property value on one requirement as an undoable, mergeable action. The
 * requirement and the property definition are identified by Id and looked up from context.Project
 * on every Execute and Undo, and the Ids and new value are locked once the action has run. The
 * first Execute records whether a value existed, the old value and the old modification date, and
 * Undo later restores them. Merging with later actions for the same requirement and property
 * replaces only the new value, so the recorded old state still belongs to the first action. Seal
 * stops further merging.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.Actions {
    public class SetCustomPropertyValueAction : IMergableSystemAction {
        private long mRequirementId;
        private long mPropertyDefinitionId;
        private object mOldValue;
        private DateTimeOffset mOldModifiedDate;
        /// <summary>
        /// Holds the executed, sealed and has-old-value bit flags, which all start cleared.
        /// </summary>
        private States mState = States.None;
        private object mNewValue;

        public SetCustomPropertyValueAction() {}

        /// <summary>
        /// The setters throw once HasExecuted is true, so an executed action's Ids cannot drift
        /// away from the state it saved.
        /// </summary>
        public long RequirementId {
            get { return mRequirementId; }
            set {
                if (HasExecuted) {
                    throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);
                }
                mRequirementId = value;
            }
        }

        public long PropertyDefinitionId {
            get { return mPropertyDefinitionId; }
            set {
                if (HasExecuted) {
                    throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);
                }
                mPropertyDefinitionId = value;
            }
        }

        public object NewValue {
            get { return mNewValue; }
            set {
                if (HasExecuted) {
                    throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);
                }
                mNewValue = value;
            }
        }

        #region Private members
        /// <summary>
        /// The flags are stored in one byte. For example, an executed action that found an existing
        /// value holds HasExecuted | HasOldValue, which is 0x05.
        /// </summary>
        [Flags]
        private enum States : byte {
            None = 0,
            HasExecuted = 0x01,
            IsSealed = 0x02,
            HasOldValue = 0x04,
        }

        public bool HasExecuted {
            get { return ((States.HasExecuted & mState) == States.HasExecuted); }
            private set {
                if (value) { mState |= States.HasExecuted; }
                else { mState &= ~(States.HasExecuted); }
            }
        }
        private bool IsSealed {
            get { return ((States.IsSealed & mState) == States.IsSealed); }
            set {
                if (value) { mState |= States.IsSealed; }
                else { mState &= ~(States.IsSealed); }
            }
        }
        private bool HasOldValue {
            get { return ((States.HasOldValue & mState) == States.HasOldValue); }
            set {
                if (value) { mState |= States.HasOldValue; }
                else { mState &= ~(States.HasOldValue); }
            }
        }
        #endregion

        #region IMergableSystemAction Members

        public string Description {
            get { return Properties.Resources.Requirement_SetCustomPropertyAction; }
        }

        public IEnumerable<ActionEffect> GetEffects(ActionContext context) {
            // Reports a single data change keyed by the requirement Id under "REQ" and the
            // definition Id under "PRC". The context is not read.
            yield return new ActionEffect(ActionEffectType.ChangeData, new IdPair("REQ", mRequirementId), new IdPair("PRC", mPropertyDefinitionId));
        }

        public void Execute(ActionContext context) {
            if (context == null) {
                throw new ArgumentNullException("context");
            }
            var requirement = context.Project.Requirements.GetById(mRequirementId);
            var propertyDef = context.Project.CustomPropertyDefinitions.GetById(mPropertyDefinitionId);
            // On the first run, captures the state that Undo needs before anything is written.
            if (!HasExecuted) {
                HasOldValue = requirement.HasCustomProperty(propertyDef);
                if (HasOldValue) {
                    mOldValue = requirement.GetCustomProperty(propertyDef);
                }
                mOldModifiedDate = requirement.DateLastModified;
                // The value and a new modification date are written only when no value existed or
                // CompareValues reports a difference. For example, an existing value 5 with a new
                // value 5 leaves both the property and DateLastModified untouched, though
                // HasExecuted is still set.
                if (!HasOldValue || propertyDef.CompareValues(mOldValue, mNewValue) != 0) {
                    requirement.SetCustomProperty(propertyDef, mNewValue);
                    requirement.DateLastModified = DateTimeOffset.Now;
                }
                HasExecuted = true;
            } else {
                // On a repeat run after Undo, the old state from the first run is kept. The
                // HasCustomProperty check comes first, so when no value had existed, mOldValue is
                // never compared.
                if (!requirement.HasCustomProperty(propertyDef) || propertyDef.CompareValues(mOldValue, mNewValue) != 0) {
                    requirement.SetCustomProperty(propertyDef, mNewValue);
                    requirement.DateLastModified = DateTimeOffset.Now;
                }
            }
        }

        public void Undo(ActionContext context) {
            if (context == null) {
                throw new ArgumentNullException("context");
            }
            if (!HasExecuted) {
                throw new InvalidOperationException(Properties.Resources.InvalidOperationException_UndoBeforeExecute);
            }
            var requirement = context.Project.Requirements.GetById(mRequirementId);
            var propertyDef = context.Project.CustomPropertyDefinitions.GetById(mPropertyDefinitionId);
            // Restores the prior state: the saved value, or no value at all when none existed. The
            // saved modification date is always restored, even if Execute did not write.
            if (HasOldValue) {
                requirement.SetCustomProperty(propertyDef, mOldValue);
            } else {
                requirement.ClearCustomProperty(propertyDef);
            }
            requirement.DateLastModified = mOldModifiedDate;
        }

        public void Seal() {
            IsSealed = true;
        }

        /// <summary>
        /// Mergeable only while unsealed, and only with another SetCustomPropertyValueAction for
        /// the same requirement and definition. A null action returns false instead of throwing.
        /// </summary>
        public bool CanMerge(ISystemAction actionToMerge) {
            if (IsSealed || (actionToMerge == null)) {
                return false;
            }
            SetCustomPropertyValueAction action = actionToMerge as SetCustomPropertyValueAction;
            return ((action != null) && (action.mRequirementId == mRequirementId) && (action.mPropertyDefinitionId == mPropertyDefinitionId));
        }

        /// <summary>
        /// Applies the same rules as CanMerge but throws instead of returning false. Only the later
        /// new value is copied, so this action's recorded old value and old date stay in use for
        /// Undo.
        /// </summary>
        public void Merge(ISystemAction actionToMerge) {
            if (actionToMerge == null) {
                throw new ArgumentNullException("actionToMerge");
            }
            if (IsSealed) {
                throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionIsSealed);
            }
            SetCustomPropertyValueAction action = actionToMerge as SetCustomPropertyValueAction;
            if ((action == null) || (action.mRequirementId != mRequirementId) || (action.mPropertyDefinitionId != mPropertyDefinitionId)) {
                throw new ArgumentException(Properties.Resources.ArgumentException_ActionCannotBeMerged);
            }
            mNewValue = action.mNewValue;
        }
        #endregion
    }
}
