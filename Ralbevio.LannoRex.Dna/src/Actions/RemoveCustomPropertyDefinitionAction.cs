/*
 * Removes a custom property definition from the project and puts it back at its old position on
 * undo. Execute keeps the removed object; that saved reference also serves as the executed flag,
 * so Id locks after the first run and stays locked after Undo.
 */
using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna.Actions
{
    public class RemoveCustomPropertyDefinitionAction :
        ISystemAction
    {
        private CustomPropertyDefinition mSavedProperty;
        /// <summary>
        /// Position before removal, taken again on every Execute so that Undo puts the definition
        /// back where it last was.
        /// </summary>
        private Int32 mSavedIndex;
        private Int64 mId;

        public RemoveCustomPropertyDefinitionAction()
        {
        }

        public Int64 Id
        {
            get
            {
                return this.mId;
            }
            set
            {
                if (this.HasExecuted)
                {
                    throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);
                }
                this.mId = value;
            }
        }

        public Boolean HasExecuted
        {
            get
            {
                return (this.mSavedProperty != null);
            }
        }

        public String Description
        {
            get
            {
                return Properties.Resources.CustomPropertyDefinition_RemoveAction;
            }
        }

        public IEnumerable<ActionEffect> GetEffects(ActionContext context)
        {
            yield return new ActionEffect(ActionEffectType.Remove, new IdPair("PRC", this.mId));
        }

        public void Execute(ActionContext context)
        {
            if (context == null) throw new ArgumentNullException("context");

            // Only the first run looks the definition up by Id; a later run reuses the same saved
            // object.
            if (!this.HasExecuted)
            {
                this.mSavedProperty = context.Project.CustomPropertyDefinitions.GetById(this.mId);
            }
            // The index must be read before the removal below, while the definition is still in
            // the list.
            this.mSavedIndex = context.Project.CustomPropertyDefinitions.IndexOf(this.mSavedProperty);

            context.Project.RemoveCustomPropertyDefinition(this.mSavedProperty);
        }

        public void Undo(ActionContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (!this.HasExecuted) throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);

            // Puts back the very object that was removed, at its saved index.
            context.Project.AddCustomPropertyDefinition(this.mSavedProperty, this.mSavedIndex);
        }
    }
}
