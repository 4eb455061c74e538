/*
 * Adds a newly created category under a parent category at a configurable position. The parent is
 * chosen by ID or defaults to the project's root category. ParentId and Index can only be changed
 * before the first Execute. After that, the inherited base class reuses the same category for
 * every redo.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Represents an action that adds a Category to a project.
    /// </summary>
    public class AddCategoryAction : AddItemAction<Category>
    {
        /// <summary>
        /// Null means the new category goes under the project's root category.
        /// </summary>
        private long? mParentId;
        private int mIndex;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="project">
        /// The project that will be changed by this action.
        /// </param>
        public AddCategoryAction(Project project)
            : base(project)
        {
            // -1 is the default position and is passed unchanged to AddSubcategory, which decides
            // what it means.
            this.mIndex = -1;
        }

        /// <summary>
        /// Gets or sets the ID of the parent category to which the item
        /// will be added.
        /// </summary>
        public long? ParentId
        {
            get { return this.mParentId; }
            set 
            {
                // Frozen once the action has run, because every Execute, including each redo,
                // reads this field again.
                if (this.HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
                this.mParentId = value;
            }
        }

        /// <summary>
        /// Gets or sets the index where the category will be inserted
        /// in its parent's subcategory list. The default value is -1.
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
        /// Gets the description of this action.
        /// </summary>
        public override string Description
        {
            get { return Resources.Category_AddNewAction; }
        }

        /// <summary>
        /// Creates the category to be added by this action.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The category.</returns>
        protected override Category CreateItem(Project project)
        {
            return new Category(project, true);
        }

        /// <summary>
        /// Adds the category to the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The category.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void AddItemToProject(ActionContext context, Category item)
        {
            Category parent;
            // The parent is resolved by ID in the current context on every Execute rather than
            // kept from an earlier run.
            if (this.mParentId.HasValue)
                parent = context.Project.Categories.GetById(this.mParentId.Value);
            else
                parent = context.Project.RootCategory;

            // The category is registered with the project first and then attached to its parent.
            context.Project.AddCategory(item);
            parent.AddSubcategory(item, this.mIndex);
        }

        /// <summary>
        /// Removes the category from the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The category.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void RemoveItemFromProject(ActionContext context, Category item)
        {
            // Undo calls only RemoveCategory, with no separate detach from the parent that Execute
            // attached it to.
            context.Project.RemoveCategory(item);
        }
    }
}
