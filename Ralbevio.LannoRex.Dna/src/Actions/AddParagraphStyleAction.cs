/*
 * Adds a new paragraph style to the project's document styles at a configurable position. The
 * inherited base class creates the style once and reuses it on every redo. Undo removes that
 * instance from the project.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Represents an action that inserts a new ParagraphStyle into a project.
    /// </summary>
    public class AddParagraphStyleAction : AddItemAction<ParagraphStyle>
    {
        private int mIndex;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="project">The project that will be changed by this action.</param>
        public AddParagraphStyleAction(Project project)
            : base(project)
        {
            // The default position, forwarded unchanged to AddDocumentStyle, which decides what it
            // means.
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
            get { return Resources.ParagraphStyle_AddNewAction; }
        }

        /// <summary>
        /// Creates the item to be added by this action.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The item.</returns>
        protected override ParagraphStyle CreateItem(Project project)
        {
            // Called only once per action by the base class; later Execute calls reuse this style.
            return new ParagraphStyle(project, true);
        }

        /// <summary>
        /// Adds the item to the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The item.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void AddItemToProject(ActionContext context, ParagraphStyle item)
        {
            // Goes into the same document style list as character styles, through the same call.
            context.Project.AddDocumentStyle(item, mIndex);
        }

        /// <summary>
        /// Removes the item from the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The item.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void RemoveItemFromProject(ActionContext context, ParagraphStyle item)
        {
            // Removal is by instance, so Index plays no part in undo.
            context.Project.RemoveDocumentStyle(item);
        }
    }
}
