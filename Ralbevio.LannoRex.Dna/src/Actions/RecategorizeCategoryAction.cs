/*
 * Moves a category to a new parent and position in the category tree, and can move it back.
 * Execute records the category's current parent id and index before moving it, and Undo passes
 * those recorded values back through the same reparent helper. The setters refuse changes once the
 * action has executed, so the recorded old position always matches the move that was done. Adding
 * the category to its new parent is relied on to also take it out of its old place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Action that recategorizes a specified category.
    /// </summary>
    public class RecategorizeCategoryAction : ISystemAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecategorizeCategoryAction"/> class.
        /// </summary>
        public RecategorizeCategoryAction()
        {
            // -1 means the position under the new parent is left open.
            mNewIndex = -1;
        }

        public bool HasExecuted
        {
            get
            {
                return mHasExecuted;
            }
        }

        /// <summary>
        /// Gets or sets the Id of the category to be recategorized.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// HasExecute is true in <i>set</i>.
        /// </exception>
        public long Id
        {
            get 
            { 
                return mId; 
            }
            set
            {
                // After execution, a different id would make Undo move a different category from
                // the one that was moved.
                if (HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
                mId = value;
            }
        }

        /// <summary>
        /// Gets or sets the Id of the category under which the specified
        /// category will be placed after the action is executed.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// HasExecute is true in <i>set</i>.
        /// </exception>
        public long? NewParentId
        {
            get 
            { 
                return mNewParentId; 
            }
            set
            {
                if (HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
                mNewParentId = value; 
            }
        }

        /// <summary>
        /// Gets or sets the index in the new parent's collection of child categories
        /// where the specified category will be placed. The default value is -1, which
        /// indicates the specified category will be moved to its new parent category, but
        /// it's place in the new parent's collection is not specified.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// HasExecute is true in <i>set</i>.
        /// </exception>
        public int NewIndex
        {
            get { return mNewIndex; }
            set
            {
                if (HasExecuted)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
                mNewIndex = value;
            }
        }

        #region ISystemAction Members

        public string Description
        {
            get
            {
                return Resources.Category_RecategorizeAction;
            }
        }

        /// <summary>
        /// Gets a list of actions describing the project effects of this action.
        /// </summary>
        /// <param name="context">
        /// Constext containing the objects to be affected by the execution of 
        /// the action.
        /// </param>
        /// <returns>Collection of action effects.</returns>
        public System.Collections.Generic.IEnumerable<ActionEffect> GetEffects(ActionContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            Category category;
            // A category that is no longer in the project yields no effects instead of throwing.
            if (context.Project.Categories.TryGetById(mId, out category))
                yield return new ActionEffect(ActionEffectType.SetTreePosition, category.IdPair);
        }

        public void Execute(ActionContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            Category category = context.Project.Categories.GetById(mId);
            // Save off the source information for undo and reuse.
            if (category.ParentCategory == null)
            {
                // Subcategory of root.
                mOldParentId = null;
                // A category without a parent is a direct child of the root, so its index comes
                // from RootSubcategories and its old parent id is recorded as null.
                mOldIndex = context.Project.RootSubcategories.IndexOf(category);
            }
            else
            {
                // Potentially not first-level subcategory.
                mOldParentId = category.ParentCategory.Id;
                mOldIndex = category.ParentCategory.Subcategories.IndexOf(category);
            }
            

            // The old parent id is passed so that reparent can tell whether a move to the root is
            // actually needed.
            reparent(context, category, mNewParentId, mOldParentId, mNewIndex);

            // This is set only after the move succeeds, so a failed Execute leaves the properties
            // writable and Undo still refused.
            mHasExecuted = true;
        }

        /// <summary>
        /// Example: moving from parent 7 to the root (newParentId null, oldParentId 7) adds the
        /// category under RootCategory at newIndex. Moving from the root to the root (both ids
        /// null) does nothing, and the index is ignored in that case.
        /// </summary>
        private static void reparent(ActionContext context, Category category, 
            long? newParentId, long? oldParentId, int newIndex)
        {
            // This places the category in the new location only. The old one is removed by the
            // container.
            if (newParentId != null)
                context.Project.Categories.GetById(newParentId.Value).AddSubcategory(category, newIndex);

            // Without a new parent the category goes to the root category, unless it
            // was already there.
            else if (oldParentId != null)
                context.Project.RootCategory.AddSubcategory(category, newIndex);
        }

        public void Undo(ActionContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            if (!HasExecuted)
                throw new InvalidOperationException(Resources.InvalidOperationException_UndoBeforeExecute);

            Category category = context.Project.Categories.GetById(mId);
            // The roles are swapped: the recorded old parent becomes the destination and the
            // recorded old index becomes the position. Passing mNewParentId as the "old" parent
            // means that a category moved from the root to parent 5 is really added back under the
            // root, instead of being skipped as already there.
            reparent(context, category, mOldParentId, mNewParentId, mOldIndex);
        }

        #endregion

        /// <summary>
        /// Recorded by Execute. Null means the category was a direct child of the root.
        /// </summary>
        private long? mOldParentId;
        private long mId;
        private long? mNewParentId;
        private int mNewIndex;
        private int mOldIndex;
        private bool mHasExecuted;
    }
}
