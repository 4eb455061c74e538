/*
 * Removes a requirement from the project as an undoable action. It keeps the removed Requirement
 * object so that Undo can add the same instance back.
 */
using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna.Actions {
    public class RemoveRequirementAction : ISystemAction {
        private Requirement mSavedRequirement;
        private long mId;

        #region ISystemAction Members

        public long Id {
            get { return mId; }
            set {
                if (HasExecuted) {
                    throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);
                }
                mId = value;
            }
        }

        /// <summary>
        /// Executed state is simply whether a requirement has been saved, so Id is frozen after the
        /// first Execute and no separate flag is needed.
        /// </summary>
        public bool HasExecuted {
            get { return (mSavedRequirement != null); }
        }

        public string Description {
            get { return Properties.Resources.Requirement_RemoveAction; }
        }

        public IEnumerable<ActionEffect> GetEffects(ActionContext context) {
            // The effect is built from the Id alone, without reading the context.
            yield return new ActionEffect(ActionEffectType.Remove, new IdPair("REQ", mId));
        }

        public void Execute(ActionContext context) {
            if (context == null) {
                throw new ArgumentNullException("context");
            }
            // Only the first run looks up the requirement. A redo removes the same saved object
            // again rather than searching by Id.
            if (!HasExecuted) {
                mSavedRequirement = context.Project.Requirements.GetById(mId);
            }
            context.Project.RemoveRequirement(mSavedRequirement);
        }

        public void Undo(ActionContext context) {
            if (context == null) {
                throw new ArgumentNullException("context");
            }
            if (!HasExecuted) {
                throw new InvalidOperationException(Properties.Resources.InvalidOperationException_UndoBeforeExecute);
            }
            context.Project.AddRequirement(mSavedRequirement);
        }
        #endregion
    }
}
