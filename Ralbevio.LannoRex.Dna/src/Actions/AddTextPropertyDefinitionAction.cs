/*
 * Adds a new text custom property definition to the project's definition list at a configurable
 * position. The inherited base class creates the definition only once, so a redo inserts the same
 * definition again at the same Index. Undo removes it by instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Represents an action that inserts a new TextPropertyDefinition
    /// item into a project.
    /// </summary>
    public class AddTextPropertyDefinitionAction : AddItemAction<TextPropertyDefinition>
    {
        private int mIndex;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="project">The project that will be changed by this action.</param>
        public AddTextPropertyDefinitionAction(Project project)
            : base(project)
        {
            // -1 is forwarded unchanged to AddCustomPropertyDefinition, which decides what it
            // means.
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
                // Frozen once the action has run, so every redo uses the same position as the
                // first run.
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
            get { return Resources.TextPropertyDefinition_AddNewAction; }
        }

        /// <summary>
        /// Creates the item to be added by this action.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The definition.</returns>
        protected override TextPropertyDefinition CreateItem(Project project)
        {
            // Called only once per action by the base class; later Execute calls reuse this
            // definition.
            return new TextPropertyDefinition(project, true);
        }

        /// <summary>
        /// Adds the definition to the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The definition.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void AddItemToProject(ActionContext context, TextPropertyDefinition item)
        {
            // Uses the same call and position handling as the number and whole-number definition
            // actions; only the type of definition created differs.
            context.Project.AddCustomPropertyDefinition(item, mIndex);
        }

        /// <summary>
        /// Removes the definition from the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The definition.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void RemoveItemFromProject(ActionContext context, TextPropertyDefinition item)
        {
            // Removal is by instance, so Index plays no part in undo.
            context.Project.RemoveCustomPropertyDefinition(item);
        }
    }
}
