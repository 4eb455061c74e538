/*
 * Acts as a factory for undoable changes to category properties. CategoryName returns a private
 * rename action built on PropertyAction. The action stores only the category's ID, and every
 * Execute, Undo and effects query looks the category up again in the given context. Consecutive
 * renames of the same category can merge into a single undo step.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Provides a set of actions that a client can create to change
    /// properties of categories in a project.
    /// </summary>
    public static class CategoryPropertyActions
    {
        #region Public Members

        /// <summary>
        /// Creates an action that changes the name of the specified
        /// category.
        /// </summary>
        /// <param name="category">The category to change.</param>
        /// <param name="value">The name of the category.</param>
        /// <returns>The action.</returns>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction CategoryName(Category category, string value)
        {
            // Only the category argument is checked; a null name is passed through as the new
            // value.
            if (category == null)
                throw new ArgumentNullException("category");

            // Only the ID is captured, not the category object; the current name is read later, at
            // the first Execute.
            return new NameAction { TargetItemId = category.Id, NewValue = value };
        }

        #endregion

        #region CategoryPropertyAction

        /// <summary>
        /// Supplies the ID-based category lookup shared by every category property action here.
        /// </summary>
        private abstract class CategoryPropertyAction<TValue> : PropertyAction<Category,TValue>
        {
            public CategoryPropertyAction()
            {
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override Category GetTarget(ActionContext context, bool failIfNotFound)
            {
                Category category;
                // A missing category throws only when failIfNotFound is true; otherwise the out
                // value left by TryGetById is returned as it is.
                if (!context.Project.Categories.TryGetById(this.TargetItemId, out category))
                {
                    if( failIfNotFound )
                        throw new InvalidOperationException(Resources.InvalidOperationException_ActionTargetNotFound);
                }

                return category;
            }
        }

        #endregion

        #region NameAction

        private class NameAction : CategoryPropertyAction<string>
        {
            public NameAction()
            {
            }

            public override string Description
            {
                get
                {
                    // Built from the new name, so after a merge it shows the latest name.
                    return string.Format(CultureInfo.CurrentCulture, Resources.Category_ChangeNameAction, this.NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override string GetValue(Category target)
            {
                return target.CategoryName;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValue(Category target, string value)
            {
                target.CategoryName = value;
            }

            /// <summary>
            /// Merges only with another NameAction that targets the same category ID.
            /// </summary>
            protected override bool CanMergeCore(ISystemAction actionToMerge)
            {
                return this.IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // Only the new name is taken over, and the old name recorded at this action's
                // first Execute stays the undo value. For example, renaming A to B and then B to C
                // merges into one action that renames to C and undoes to A.
                this.ReplaceNewValue(((NameAction)actionToMerge).NewValue);
            }
        }

        #endregion
    }
}
