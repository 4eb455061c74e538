/*
 * Adds a new character style to the project's document styles at a configurable position. The
 * inherited base class creates the style only once, so a redo inserts the same style again at the
 * same Index. Undo removes it by instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Represents an action that inserts a new CharacterStyle into a project.
    /// </summary>
    public class AddCharacterStyleAction : AddItemAction<CharacterStyle>
    {
        private int mIndex;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="project">The project that will be changed by this action.</param>
        public AddCharacterStyleAction(Project project)
            : base(project)
        {
            // -1 is the default position, passed unchanged to AddDocumentStyle, which decides what
            // it means.
            this.mIndex = -1;
        }

        /// <summary>
        /// Gets or sets the index where the item will be inserted. The
        /// default value is -1.
        /// </summary>
        public int Index
        {
            get { return this.mIndex; }
            set
            {
                // Frozen once the action has run, so every redo uses the position of the first
                // run.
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
            get { return Resources.CharacterStyle_AddNewAction; }
        }

        /// <summary>
        /// Creates the item to be added by this action.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The item.</returns>
        protected override CharacterStyle CreateItem(Project project)
        {
            // Called only once per action by the base class; later Execute calls reuse this style.
            return new CharacterStyle(project, true);
        }

        /// <summary>
        /// Adds the item to the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The item.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void AddItemToProject(ActionContext context, CharacterStyle item)
        {
            // Shares the document style list and the add call with paragraph styles; only the
            // created style type differs.
            context.Project.AddDocumentStyle(item, mIndex);
        }

        /// <summary>
        /// Removes the item from the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The item.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void RemoveItemFromProject(ActionContext context, CharacterStyle item)
        {
            // Removal is by instance, so Index plays no part in undo.
            context.Project.RemoveDocumentStyle(item);
        }
    }
}
