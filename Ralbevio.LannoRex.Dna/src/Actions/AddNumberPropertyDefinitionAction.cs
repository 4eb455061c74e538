/*
 * Adds a new number custom property definition to the project's definition list at a configurable
 * position. The inherited base class creates the definition only once, so redoing the action
 * inserts the same definition again. Undo removes that instance from the project.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Represents an action that inserts a new NumberPropertyDefinition
    /// item into a project.
    /// </summary>
    public class AddNumberPropertyDefinitionAction : AddItemAction<NumberPropertyDefinition>
    {
        private int mIndex;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="project">The project that will be changed by this action.</param>
        public AddNumberPropertyDefinitionAction(Project project)
            : base(project)
        {
            // -1 is the default position and is passed unchanged to AddCustomPropertyDefinition,
            // which decides what it means.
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
                // Frozen once the action has run, because every Execute, including each redo,
                // reads the index again.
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
            get { return Resources.NumberPropertyDefinition_AddNewAction; }
        }

        /// <summary>
        /// Creates the item to be added by this action.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The definition.</returns>
        protected override NumberPropertyDefinition CreateItem(Project project)
        {
            // Called only once per action by the base class; later Execute calls reuse this
            // definition.
            return new NumberPropertyDefinition(project, true);
        }

        /// <summary>
        /// Adds the definition to the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The definition.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void AddItemToProject(ActionContext context, NumberPropertyDefinition item)
        {
            // Goes into the same definition list as the text and whole-number definitions.
            context.Project.AddCustomPropertyDefinition(item, mIndex);
        }

        /// <summary>
        /// Removes the definition from the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The definition.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void RemoveItemFromProject(ActionContext context, NumberPropertyDefinition item)
        {
            // Removal is by instance, so Index plays no part in undo.
            context.Project.RemoveCustomPropertyDefinition(item);
        }
    }
}
