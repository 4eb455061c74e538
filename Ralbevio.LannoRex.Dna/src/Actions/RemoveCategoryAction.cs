/*
 * Removes a category from a project as an undoable action, either deleting its whole subtree or
 * first lifting its direct children into its place. GetEffects lists the removals and moves the
 * action will cause without changing the project. Execute records the removed category and where
 * each lifted child came from. Undo uses that record to add the category back and return each
 * child to its old parent and position. Id and RemoveChildCategories must be set before Execute,
 * because both setters throw once the action has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralbevio.LannoRex.Dna.Properties;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Actions
{
	/// <summary>
	/// An implementation of the <see cref="ISystemAction"/> interface for removing <see cref="Category">categories</see>
	/// from a project.
	/// </summary>
	public class RemoveCategoryAction : ISystemAction
	{
		/// <summary>
		/// Holds the category taken out by Execute and doubles as the executed flag: HasExecuted is
		/// true once it is non-null, which locks the setters and lets a repeated Execute reuse the
		/// same object.
		/// </summary>
		private Category mSavedCategory;
		private long mId;

		/// <summary>
		/// Filled only when RemoveChildCategories is false; it stays null otherwise, which tells
		/// Undo there are no children to put back.
		/// </summary>
		private List<ItemLocationInfo<Category>> mRemovedDescendants;

		private bool mRemoveChildCategories;

		/// <summary>
		/// Gets or sets the identifier of the <see cref="Category"/> to be removed.
		/// </summary>
		/// <value>An system-defined <see cref="Category"/> object identifier.</value>
		/// <exception cref="InvalidOperationException">The <see cref="Id"/> property cannot be set after
		/// the <see cref="Execute"/> method has been called.</exception>
		public long Id
		{
			get { return mId; }

			set
			{
				if (HasExecuted)
				{
					throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
				}

				mId = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to remove all child categories of the specified category, as well as the specified
		/// category itself.
		/// </summary>
		/// <value>A <see cref="Boolean"/> value indicating if child categories should be deleted.</value>
		/// <exception cref="InvalidOperationException">The <see cref="RemoveChildCategories"/> property cannot
		/// be set after the <see cref="Execute"/> method has been called.</exception>
		public bool RemoveChildCategories
		{
			get { return mRemoveChildCategories; }

			set
			{
				if (HasExecuted)
				{
					throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
				}

				mRemoveChildCategories = value;
			}
		}

		/// <inheritdoc/>
		public bool HasExecuted
		{
			get { return (mSavedCategory != null); }
		}

		/// <inheritdoc/>
		public string Description
		{
			get { return Resources.Category_RemoveAction; }
		}

		/// <inheritdoc/>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is a null reference.</exception>
		public IEnumerable<ActionEffect> GetEffects(ActionContext context)
		{
			// Because this method uses yield return, this check and everything below run only when
			// the caller starts enumerating the result, not when the method is called.
			if(context == null)
			{
				throw new ArgumentNullException("context");
			}

			Category category;
			if(context.Project.Categories.TryGetById(mId, out category))
			{
				if(mRemoveChildCategories)
				{
					// Walks the subtree one level at a time: primaryList holds the current level
					// and secondaryList gathers the next, so every descendant at any depth gets a
					// Remove effect before the loop ends on a level with no children.
					List<Category> secondaryList = new List<Category>();
					List<Category> primaryList = new List<Category>(category.Subcategories);

					while(primaryList.Count > 0)
					{
						foreach(Category subCategory in primaryList)
						{
							yield return new ActionEffect(ActionEffectType.Remove, subCategory.IdPair);
							Category c = subCategory;

							if (c != null)
							{
								secondaryList.AddRange(c.Subcategories);
							}
						}

						primaryList = secondaryList;
						secondaryList = new List<Category>();
					}
				}
				else
				{
					IdPair deletedCategoryID = category.IdPair;
					IdPair parentCategoryID = category.ParentCategoryInternal.IdPair;

					foreach(Category subCategory in category.Subcategories)
					{
						// The children survive and only move up a level, so they are reported with
						// SetTreePosition instead of Remove.
						yield return new ActionEffect(ActionEffectType.SetTreePosition, subCategory.IdPair);
					}
				}
			}

			// The category itself is always reported as removed, even when no category with that
			// id is found.
			yield return new ActionEffect(ActionEffectType.Remove, new IdPair("CAT", mId));
		}

		/// <inheritdoc/>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is a null reference.</exception>
		public void Execute(ActionContext context)
		{
			if(context == null)
			{
				throw new ArgumentNullException("context");
			}

			if(!HasExecuted)
			{
				// Only the first run looks the category up; after that the saved object is used
				// again.
				mSavedCategory = context.Project.Categories.GetById(mId);
			}

			if (!RemoveChildCategories)
			{
				// A new list on each run, so a repeated Execute records only the moves that run
				// made.
				mRemovedDescendants = new List<ItemLocationInfo<Category>>();

				Category newParent = mSavedCategory.ParentCategoryInternal;
				// Example: with parent children [X, R, Y] and R removed, the index is 2, so R's
				// children A and B go to 2 and 3, giving [X, R, A, B, Y] before R itself is
				// removed, leaving [X, A, B, Y].
				int insertionIndex = newParent.Subcategories.IndexOf(mSavedCategory) + 1;

				removeCategoryDescendants(newParent, mSavedCategory, ref insertionIndex);
			}

			context.Project.RemoveCategory(mSavedCategory);
		}

		private void removeCategoryDescendants(Category newParent, Category category, ref int insertionIndex)
		{
			int removeCount = 0;

			// index is never advanced; the loop moves on only because each AddSubcategory call is
			// expected to take subItem out of category.Subcategories, so slot 0 always holds the
			// next child.
			for (int index = 0; index < category.Subcategories.Count; )
			{
				Category subItem = category.Subcategories[index];

				// index + removeCount records each child's original position: with index stuck at
				// 0 the values are 0, 1, 2 for children A, B, C.
				mRemovedDescendants.Add(
				  new ItemLocationInfo<Category>(category.Id, index + removeCount++, subItem)
				);

				newParent.AddSubcategory(subItem, insertionIndex++);
			}
		}

		/// <inheritdoc/>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is a null reference.</exception>
		/// <exception cref="InvalidOperationException">The <see cref="Execute(ActionContext)"/> method has
		/// not yet executed.</exception>
		public void Undo(ActionContext context)
		{
			if(context == null)
			{
				throw new ArgumentNullException("context");
			}

			if(!HasExecuted)
			{
				throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
			}

			// The category must be back in the project first, because the loop below looks it up
			// by id as the parent of each restored child.
			context.Project.AddCategory(mSavedCategory);

			if (mRemovedDescendants != null)
			{
				int count = mRemovedDescendants.Count;
				// Entries are replayed in the order they were recorded, in rising index order, so
				// each child lands at its original position: A at 0, then B at 1, then C at 2.
				for (int index = 0; index < count; index++)
				{
					ItemLocationInfo<Category> itemLocInfo = mRemovedDescendants[index];

					Category parent = context.Project.Categories.GetById(itemLocInfo.ParentId);

					parent.AddSubcategory(
						   itemLocInfo.Item,
						   itemLocInfo.Index
						);
				}
			}
		}
	}
}
