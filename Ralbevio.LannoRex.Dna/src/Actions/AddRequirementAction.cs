/*
 * Adds a newly created requirement to the project and, when CategoryId is set, assigns the
 * requirement to that category after the add. AddRequirementWithCustomPropertiesAction derives
 * from this class and extends the add step.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Represents an action that inserts a new requirement into a
    /// project.
    /// </summary>
    public class AddRequirementAction : AddItemAction< Requirement>
    {
        /// <summary>
        /// When this is null, the requirement keeps whatever category it had after construction.
        /// </summary>
        private long? mCategoryId;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="project">The project that will be changed by this action.</param>
        public AddRequirementAction(Project project)
            : base(project)
        {
        }

        /// <summary>
        /// Gets or sets the ID of the category that the object will
        /// be placed in.
        /// </summary>
        public long? CategoryId
        {
            get { return this.mCategoryId; }
            set
            {
                // Frozen once the action has run, because every Execute, including each redo,
                // reads the category ID again.
                if (this.HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
                this.mCategoryId = value;
            }
        }

        /// <summary>
        /// Gets the description of this action.
        /// </summary>
        public override string Description
        {
            get { return Resources.Requirement_AddNewAction; }
        }

        /// <summary>
        /// Creates the requirement to be added by this action.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The requirement.</returns>
        protected override Requirement CreateItem(Project project)
        {
            // Called only once per action by the base class, so repeated Execute calls reuse this
            // instance.
            return new Requirement(project, true);
        }

        /// <summary>
        /// Adds the requirement to the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The requirement.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        protected override void AddItemToProject(ActionContext context, Requirement item)
        {
            // The requirement joins the project before its category is set.
            context.Project.AddRequirement(item);

            // The category is resolved by ID in the given context on each Execute, including
            // redos.
            if (this.mCategoryId.HasValue)
                item.Category = context.Project.Categories.GetById(this.mCategoryId.Value);
        }

        /// <summary>
        /// Removes the requirement from the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The requirement.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void RemoveItemFromProject(ActionContext context, Requirement item)
        {
            // Only removes the requirement; the category assignment is not reverted separately.
            context.Project.RemoveRequirement(item);
        }
    }
}
