/*
 * Adds a new whole-number custom property definition to the project's definition list at a
 * configurable position. The definition is created once by the inherited base class and reused on
 * every redo. Undo removes that instance from the project.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Represents an action that inserts a new WholeNumberPropertyDefinition
    /// item into a project.
    /// </summary>
    public class AddWholeNumberPropertyDefinitionAction : AddItemAction<WholeNumberPropertyDefinition>
    {
        private int mIndex;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="project">The project that will be changed by this action.</param>
        public AddWholeNumberPropertyDefinitionAction(Project project)
            : base(project)
        {
            // The default position, forwarded unchanged to AddCustomPropertyDefinition, which
            // decides what it means.
            this.mIndex = -1;
        }

        /// <summary>
        /// Gets or sets the index where definition will be inserted into
        /// the project. The default value is -1.
        /// </summary>
        public int Index
        {
            get { return this.mIndex; }
            set
            {
                // Frozen once the action has run, so a redo inserts the definition at the same
                // position as the first run.
                if (this.HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
                this.mIndex = value;
            }
        }

        /// <summary>
        /// Gets the description of this action.
        /// </summary>
        public override string Description
        {
            get { return Resources.WholeNumberPropertyDefinition_AddNewAction; }
        }

        /// <summary>
        /// Creates the item to be added by this action.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The definition.</returns>
        protected override WholeNumberPropertyDefinition CreateItem(Project project)
        {
            // Called only once per action by the base class; later Execute calls reuse this
            // definition.
            return new WholeNumberPropertyDefinition(project, true);
        }

        /// <summary>
        /// Adds the definition to the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The definition.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void AddItemToProject(ActionContext context, WholeNumberPropertyDefinition item)
        {
            // Goes into the same definition list as the text and number definitions, using the
            // same add and remove calls.
            context.Project.AddCustomPropertyDefinition(item, mIndex);
        }

        /// <summary>
        /// Removes the definition from the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The definition.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void RemoveItemFromProject(ActionContext context, WholeNumberPropertyDefinition item)
        {
            // Removal is by instance, so Index plays no part in undo.
            context.Project.RemoveCustomPropertyDefinition(item);
        }
    }
}
