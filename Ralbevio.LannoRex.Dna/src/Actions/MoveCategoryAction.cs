/*
 * Moves a category to a new position among its siblings, either under its parent category or under
 * the project's root category, and can undo the move. Execute records the category's current index
 * before moving, and Undo moves the category back to that index under the same parent. The move
 * helper always looks up the category's current index first, so it starts from wherever the
 * category sits at that moment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.Actions {
    public class MoveCategoryAction : ISystemAction {
        private long mId;
        private int mNewIndex;
        private int mOldIndex;
        private bool mHasExecuted;

        public MoveCategoryAction() {
            // NewIndex stays -1 until a caller sets it.
            mNewIndex = -1;
        }

        public bool HasExecuted {
            get { return mHasExecuted; }
        }

        public long Id {
            get { return mId; }
            set {
                if (HasExecuted) {
                    throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);
                }
                mId = value;
            }
        }

        public int NewIndex {
            get { return mNewIndex; }
            set {
                if (HasExecuted) {
                    throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);
                }
                mNewIndex = value;
            }
        }

        #region ISystemAction Members

        public string Description {
            get { return Properties.Resources.Category_MoveAction; }
        }

        /// <summary>
        /// Yields one MoveRelatedItem effect naming the parent, or the root category for a
        /// top-level category, together with the moved category. If the Id is no longer found,
        /// nothing is yielded.
        /// </summary>
        public IEnumerable<ActionEffect> GetEffects(ActionContext context)  {
            if (context == null) {
                throw new ArgumentNullException("context");
            }
            Category category;
            if (context.Project.Categories.TryGetById(mId, out category)) {
                if (category.ParentCategory != null) {
                    yield return new ActionEffect(ActionEffectType.MoveRelatedItem, category.ParentCategory.IdPair, category.IdPair);
                } else {
                    yield return new ActionEffect(ActionEffectType.MoveRelatedItem, context.Project.RootCategory.IdPair, category.IdPair);
                }
            }
        }

        public void Execute(ActionContext context) {
            if (context == null) {
                throw new ArgumentNullException("context");
            }
            // The old index is recorded on every Execute, so a redo after Undo records the
            // position it starts from. For example, a category at index 2 moved to NewIndex 0
            // stores 2, and Undo moves it from 0 back to 2.
            Category category = context.Project.Categories.GetById(mId);
            if (category.ParentCategory != null) {
                mOldIndex = category.ParentCategory.Subcategories.IndexOf(category);
                move(category.ParentCategory, category, mNewIndex);
            } else {
                mOldIndex = context.Project.RootSubcategories.IndexOf(category);
                move(context.Project.RootCategory, category, mNewIndex);
            }
            mHasExecuted = true;
        }

        private static void move(Category parent, Category category, int newIndex) {
            parent.Subcategories.MoveReference(parent.Subcategories.IndexOf(category), newIndex);
        }

        public void Undo(ActionContext context) {
            if (context == null) {
                throw new ArgumentNullException("context");
            }
            if (!HasExecuted) {
                throw new InvalidOperationException(Properties.Resources.InvalidOperationException_UndoBeforeExecute);
            }
            Category category = context.Project.Categories.GetById(mId);
            if (category.ParentCategory != null) {
                move(category.ParentCategory, category, mOldIndex);
            } else {
                move(context.Project.RootCategory, category, mOldIndex);
            }
        }
        #endregion
    }
}
