/*
 * Adds a requirement to a section's defined requirements and removes it again on undo, addressing
 * both items only by Id. The Ids are set through the properties first and lock once Execute has
 * run. Execute looks both items up in ActionContext.Project and adds the link unless it is already
 * there. Undo looks them up again and removes the link if Execute added it. GetEffects reports the
 * new relation for the section and requirement pair.
 */
using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna.Actions
{
    public class DefineRequirementInSectionAction :
        ISystemAction
    {
        private Int64 mSectionId;
        private Int64 mRequirementId;
        /// <summary>
        /// Set by Execute and never cleared, so after an Undo the Ids stay locked and the action
        /// can be executed again.
        /// </summary>
        private Boolean mHasExecuted;
        private Boolean mAddedRequirement;

        public DefineRequirementInSectionAction()
        {
        }

        public Int64 SectionId
        {
            get
            {
                return this.mSectionId;
            }

            set
            {
                // Once executed, the Ids cannot change, so Undo always works on the same pair that
                // Execute used.
                if (this.HasExecuted)
                {
                    throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);
                }
                this.mSectionId = value;
            }
        }

        public Int64 RequirementId
        {
            get
            {
                return this.mRequirementId;
            }
                
            set 
            {
                if (this.HasExecuted)
                {
                    throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);
                }
                this.mRequirementId = value;
            }
        }

        public Boolean HasExecuted
        {
            get
            {
                return this.mHasExecuted;
            }
        }

        public String Description
        {
            get
            {
                return Properties.Resources.Section_DefineRequirementInSectionAction;
            }
        }

        public IEnumerable<ActionEffect> GetEffects(ActionContext context)
        {
            // Needs no context; it reports the pair from the stored Ids even before Execute runs.
            yield return new ActionEffect(ActionEffectType.AddRelatedItem, new IdPair("SEC", this.mSectionId), new IdPair("REQ", this.mRequirementId));
        }

        public void Execute(ActionContext context)
        {
            if (context == null) throw new ArgumentNullException("context");

            Requirement requirement = context.Project.Requirements.GetById(this.mRequirementId);
            Section section = context.Project.Sections.GetById(this.mSectionId);

            // The check keeps a second Execute from adding the same requirement twice.
            this.mAddedRequirement = !section.DefinedRequirements.Contains(requirement);
            if (this.mAddedRequirement)
            {
                section.AddDefinedRequirement(requirement, -1);
            }

            this.mHasExecuted = true;
        }

        public void Undo(ActionContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            // Undo is refused until Execute has run at least once.
            if (!this.HasExecuted) throw new InvalidOperationException(Properties.Resources.InvalidOperationException_UndoBeforeExecute);

            Requirement requirement = context.Project.Requirements.GetById(this.mRequirementId);
            Section section = context.Project.Sections.GetById(this.mSectionId);

            // Removes the link only if Execute added it.
            if (this.mAddedRequirement)
            {
                section.RemoveDefinedRequirement(requirement);
            }
        }
    }
}
