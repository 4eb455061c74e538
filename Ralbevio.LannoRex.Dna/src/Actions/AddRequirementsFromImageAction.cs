/*
 * Adds the requirements stored in a MemoryDataImage to a project as one undoable step that can run
 * only once. The requirements are loaded from the image lazily by ensureItems, either when effects
 * are previewed or on first execution, and the same loaded objects are reused after that. A
 * preview, an execution and a redo after undo therefore all deal with the same instances. Execute
 * adds each requirement, assigns the category chosen through CategoryId, then drops the image
 * reference; a null image is what marks the action as executed. Undo removes the same requirement
 * objects again but keeps the image dropped, so the action stays executed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralbevio.LannoRex.Dna.Properties;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Actions
{
	/// <summary>
	///   This action adds requirements from a memory data image to a project.
	/// </summary>
	/// <remarks>
	///   The action is one-off. After the first time the action is executed, it cannot
	///   be re-executed on another project. This is so that generated requirements are
	///   re-created if the action is executed again.
	/// </remarks>
	public class AddRequirementsFromImageAction : ISystemAction
	{
		#region private data members -----------------------------------------------------------
		// These fields are nulled out when execution succeeds.
		private MemoryDataImage mImage;
		/// <summary>
		/// Filled once by ensureItems and kept through Undo, so executing again re-adds these exact
		/// objects instead of reloading fresh ones from the image.
		/// </summary>
		private Requirement[] mItems;

		// This field is always set, practically to indicate to which category to move the requirements.
		private long? mCategoryId;

		#endregion

		#region singleton construction ---------------------------------------------------------

		/// <summary>
		///   Initializes a new instance of the <see cref="AddRequirementsFromImageAction"/>
		///   class.
		/// </summary>
		/// <param name="image">
		///   A <see cref="MemoryDataImage"/> from which the requirements will be added.
		/// </param>
		public AddRequirementsFromImageAction(MemoryDataImage image)
		{
			// The image is the only source of requirements and also serves as the not-yet-executed
			// marker, so a null image would make the action count as executed from the start.
			if (image == null)
				throw new ArgumentNullException("image");

			mImage = image;
		}

		#endregion

		#region public properties --------------------------------------------------------------

		/// <summary>
		///   Gets or sets the Id of the category into which to move the added requirements.
		/// </summary>
		/// <value>
		///   The category Id, or <c>null</c> to indicate no category.
		/// </value>
		public long? CategoryId
		{
			get { return mCategoryId; }
			set
			{
				// Frozen once executed so that every later Execute applies the same category the
				// first one did.
				if (HasExecuted)
					throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);

				mCategoryId = value;
			}
		}

		#endregion

		#region ISystemAction Members ----------------------------------------------------------

		/// <summary>
		///   Gets a value indicating whether this action has been executed in a project.
		/// </summary>
		/// <value>
		///   <c>true</c> if this action has been executed; otherwise, <c>false</c>.
		/// </value>
		public bool HasExecuted
		{
			get { return mImage == null; }
		}

		/// <summary>
		///   Gets the description of the action.
		/// </summary>
		/// <value>
		///   A short localized description of what the action changes.
		/// </value>
		public string Description
		{
			get { return Resources.AddFromImageAction_CategorizedItems; }
		}

		/// <summary>
		///   Executes the action.
		/// </summary>
		/// <param name="context">
		///   The <see cref="ActionContext"/> in which the action should be executed.
		/// </param>
		public void Execute(ActionContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			// Loads the requirements on the first call only; if GetEffects ran earlier, the items
			// it loaded are reused here.
			ensureItems(context.Project);

			// Default category to null if there is no category Id.
			Category category = (mCategoryId != null) ? context.Project.Categories.GetById(mCategoryId.Value) : null;

			// Each requirement is added to the project before its category is assigned; when
			// CategoryId is null, each requirement's Category is set to null.
			foreach (Requirement item in mItems)
			{
				// AddRequirement just fixes the requirement up with a new Id.
				context.Project.AddRequirement(item);
				item.Category = category;
			}

			// Null this out to indicate that the action has been executed. 
			mImage = null;
		}

		/// <summary>
		///   Undoes the action.
		/// </summary>
		/// <param name="context">
		///   The <see cref="ActionContext"/> in which the action should be undone.
		/// </param>
		public void Undo(ActionContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			if (!HasExecuted)
				throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);

			// Removes the same instances that Execute added; a following Execute skips loading
			// because mItems is still set.
			foreach (Requirement item in mItems)
				context.Project.RemoveRequirement(item);

			// Don't null out mImage here; the action can only be executed once.
		}

		/// <summary>
		/// Loads against whichever project is passed first; later calls, even with another project,
		/// return without touching mItems.
		/// </summary>
		private void ensureItems(Project project)
		{
			if (mItems == null)
				mItems = mImage.LoadRequirements(project).ToArray();
		}

		/// <summary>
		///   Gets a collection of action effects that describe the effect of the action
		///   without applying it to the project.
		/// </summary>
		/// <param name="context">
		///   An <see cref="ActionContext"/>.
		/// </param>
		/// <returns>
		///   A collection of <see cref="ActionEffect"/> values that describe the action. If
		///   there are no effects, the method returns an empty collection; it never returns
		///   <c>null</c>.
		/// </returns>
		public IEnumerable<ActionEffect> GetEffects(ActionContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			// Previewing loads and caches the items, so the effects describe the very requirement
			// objects that Execute will later add.
			ensureItems(context.Project);
			foreach (Requirement item in mItems)
				yield return new ActionEffect(ActionEffectType.Add, item.IdPair);
		}

		#endregion
	}
}
