/*
 * Removes a section from a project and can restore it. The section is removed either together with
 * all its descendant sections or after its direct children have been handed to its parent. When
 * RemoveChildSections is false, Execute first moves each direct child into the parent just after
 * the section, recording where each child sat, and only then removes the section. Undo adds the
 * section back and returns each recorded child to its old slot. GetEffects previews either case
 * without changing anything. The saved section object marks the action as executed and is reused
 * by any later Execute.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
	/// <summary>
	///   Removes a section from a project.
	/// </summary>
	public class RemoveSectionAction : ISystemAction
	{
		#region private data members -----------------------------------------------------------

		private Section mSavedSection;
		private long mId;
		/// <summary>
		/// One entry per direct child moved out by Execute, holding the removed section's Id, the
		/// child's original index and the child itself. Null when the child sections were removed
		/// along with the section.
		/// </summary>
		private List<ItemLocationInfo<Section>> mRemovedDescendants;
		private bool mRemoveChildSections;

		#endregion

		#region public properties --------------------------------------------------------------

		/// <summary>
		///   Gets or sets the Id of the section to remove.
		/// </summary>
		/// <value>
		///   A <see cref="Section.Id"/> value. Defaults to zero.
		/// </value>
		public long Id
		{
			get { return mId; }
			set
			{
				if (HasExecuted)
					throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);

				mId = value;
			}
		}

		/// <summary>
		///   Gets or sets a value indicating whether the action should also remove all child
		///   sections of the section.
		/// </summary>
		/// <value>
		///   <c>true</c> if the action should remove all child sections; otherwise,
		///   <c>false</c>, indicating that all child sections should be moved into the
		///   section's parent. Defaults to <c>false</c>.
		/// </value>
		public bool RemoveChildSections
		{
			get { return mRemoveChildSections; }
			set
			{
				if (HasExecuted)
					throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
				mRemoveChildSections = value;
			}
		}

		#endregion

		#region ISystemAction Members ----------------------------------------------------------

		/// <summary>
		///   Gets a value indicating whether this action has been executed on a project.
		/// </summary>
		/// <value>
		///   <c>true</c> if the action has been executed; otherwise, <c>false</c>.
		/// </value>
		public bool HasExecuted
		{
			get { return mSavedSection != null; }
		}

		/// <summary>
		///   Gets the description of this action.
		/// </summary>
		/// <value>
		///   A short description of the action in the user's language.
		/// </value>
		public string Description
		{
			get { return Resources.Section_RemoveAction; }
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

			Section section;
			if (context.Project.Sections.TryGetById(mId, out section))
			{
				if (mRemoveChildSections)
				{
					// We have to look at all the descendants and their descendants. There's a
					// little ping-pong involved here.
					List<Section> secondaryList = new List<Section>();
					var primaryList = new List<Section>(section.Subsections);
					// Level-by-level walk: primaryList holds one generation and secondaryList
					// collects the next. Example: for children A and B, where A has child C, this
					// yields Remove for A, then B, then C.
					while (primaryList.Count > 0)
					{
						foreach (Section subsection in primaryList)
						{
							yield return new ActionEffect(ActionEffectType.Remove, subsection.IdPair);
							secondaryList.AddRange(subsection.Subsections);
						}
						primaryList = secondaryList;
						secondaryList = new List<Section>();
					}
				}
				else
				{
					// The item and its immediate subsections will all be repositioned.
					IdPair itemIdPair = section.IdPair;
					IdPair newParentPair = section.ParentSectionInternal.IdPair;

					// Only the direct children change position; deeper sections move with their
					// parents and get no effect of their own.
					foreach (Section subsection in section.Subsections)
						yield return new ActionEffect(ActionEffectType.SetTreePosition, subsection.IdPair);
				}
			}

			// Always yielded, even when the Id matches no section.
			yield return new ActionEffect(ActionEffectType.Remove, new IdPair("SEC", mId));
		}

		/// <summary>
		///     Executes the action.
		/// </summary>
		/// <param name="context">
		///     An <see cref="ActionContext"/> in which the action may be executed.
		/// </param>
		public void Execute(ActionContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			// The first run looks the section up; a redo reuses the saved object, which Undo put
			// back.
			if (!HasExecuted)
				mSavedSection = context.Project.Sections.GetById(mId);

			// If the section is being deleted, subsections need to be preserved because
			// RemoveSection would delete them all in any case. (We can't restore them exactly in
			// Undo because their Ids are not preserved.)
			if (RemoveChildSections == false)
			{
				// Rebuilt on each run so that a redo records the positions the children have at
				// that time.
				mRemovedDescendants = new List<ItemLocationInfo<Section>>();

				// Save the order in the parent and the index in the descendants list.
				Section parent = mSavedSection.ParentSectionInternal;
				// Children go in right after the removed section. Example: if the section sits at
				// index 2 in its parent, the first child is inserted at 3.
				int nextIndex = parent.Subsections.IndexOf(mSavedSection) + 1;

				// Move the descendants over.
				removeSectionDescendants(parent, mSavedSection, ref nextIndex);
			}

			context.Project.RemoveSection(mSavedSection);
		}

		/// <summary>
		/// Moves every direct child of section into newParent, starting at insertionIndex and
		/// keeping their order. The loop has no increment, so it ends only because AddSubsection
		/// takes each child out of section.Subsections. Example: for children A, B, C with
		/// insertionIndex 3, A is recorded at index 0 and inserted at 3, B is recorded at 1 and
		/// inserted at 4, and C is recorded at 2 and inserted at 5.
		/// </summary>
		private void removeSectionDescendants(Section newParent, Section section, ref int insertionIndex)
		{
			// Because the descendant removal occurs in a loop, all the indexes will be off.
			int removedCount = 0;

			// Each pass moves the first child away, so the index stays at zero.
			for (int i = 0; i < section.Subsections.Count; )
			{
				// Remember where to put it.
				Section child = section.Subsections[i];
				// i is always zero, so i + removedCount++ gives each child's original index: 0, 1,
				// 2 and so on.
				mRemovedDescendants.Add(new ItemLocationInfo<Section>(section.Id, i + removedCount++, child));

				// "Move" the item to its new parent and index.
				newParent.AddSubsection(child, insertionIndex++);
			}
		}

		/// <summary>
		///     Undoes the action.
		/// </summary>
		/// <param name="context">
		///     The context in which the action will be undone.
		/// </param>
		public void Undo(ActionContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			if (!HasExecuted)
				throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);

			// The descendant section handling has to be done in the opposite order because
			// the descendants need to be pre-inserted to their positions in AddSection.
			context.Project.AddSection(mSavedSection, -1);

			// Entries are replayed in recorded order with rising indexes, so each child lands back
			// at its original slot under the restored section.
			if (mRemovedDescendants != null)
			{
				for (int i = mRemovedDescendants.Count, j = 0; j < i; j++)
				{
					ItemLocationInfo<Section> item = mRemovedDescendants[j];
					// ParentId is the restored section's Id, so the section must be added back
					// before this loop runs.
					Section parent = context.Project.Sections.GetById(item.ParentId);
					parent.AddSubsection(item.Item, item.Index);
				}
			}
		}

		#endregion
	}
}
