/*
 * Adds a newly created section under a parent section at a configurable position. The parent is
 * chosen by ID or defaults to the project's root section. It follows the same pattern as
 * AddCategoryAction, except that the project-level add also receives an explicit position of -1.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Represents an action that adds a Section to a project.
    /// </summary>
    public class AddSectionAction : AddItemAction<Section>
    {
        /// <summary>
        /// Null places the section under the project's root section.
        /// </summary>
        private long? mParentId;
        private int mIndex;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="project">
        /// The project that will be changed by this action.
        /// </param>
        public AddSectionAction(Project project)
            : base(project)
        {
            // The default position, which is passed to AddSubsection unchanged.
            this.mIndex = -1;
        }

        /// <summary>
        /// Gets the description of this action.
        /// </summary>
        public override string Description
        {
            get { return Resources.Section_AddNewAction; }
        }

        /// <summary>
        /// Gets or sets the ID of the parent section to which
        /// the item will be added.
        /// </summary>
        public long? ParentId
        {
            get { return this.mParentId; }
            set 
            {
                // Frozen once the action has run, because every Execute, including each redo,
                // reads it again.
                if (this.HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
                this.mParentId = value;
            }
        }

        /// <summary>
        /// Gets or sets the index where the section will be inserted
        /// in its parent's subsection list. The default value is -1.
        /// </summary>
        public int Index
        {
            get { return this.mIndex; }
            set
            {
                if (this.HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
                this.mIndex = value;
            }
        }

        /// <summary>
        /// Creates the section to be added by this action.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The section.</returns>
        protected override Section CreateItem(Project project)
        {
            return new Section(project, true);
        }

        /// <summary>
        /// Adds the section to the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The section.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void AddItemToProject(ActionContext context, Section item)
        {
            Section parent;
            // Resolved by ID in the given context on each Execute rather than kept from an earlier
            // run.
            if (this.mParentId.HasValue)
                parent = context.Project.Sections.GetById(this.mParentId.Value);
            else
                parent = context.Project.RootSection;

            // The project-level position is always -1; only the position among the parent's
            // subsections comes from Index.
            context.Project.AddSection(item, -1);
            parent.AddSubsection(item, this.mIndex);
        }

        /// <summary>
        /// Removes the section from the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The section.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void RemoveItemFromProject(ActionContext context, Section item)
        {
            // Undo calls only RemoveSection, with no separate detach from the parent.
            context.Project.RemoveSection(item);
        }
    }
}
