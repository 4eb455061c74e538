/*
 * Moves a section to a new parent and position in the section tree, and can move it back. Execute
 * records the section's current parent Id and index before moving it, then calls reparent with the
 * target parent and index. Undo calls the same helper with the roles swapped: the saved parent and
 * index become the target, and the applied new parent becomes the previous one. A null parent Id
 * stands for the top level, which is reached through the project's RootSection. Id, NewParentId
 * and NewIndex are locked once the action has run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
	/// <summary>
	///   Moves a section to a new position in document structure.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Reparent")]
	public class ReparentSectionAction : ISystemAction
	{
		#region private data members -----------------------------------------------------------

		/// <summary>
		/// Filled by Execute; null when the section was at the top level.
		/// </summary>
		private long? mOldParentId;
		private long mId;
		private long? mNewParentId;
		private int mNewIndex;
		/// <summary>
		/// Position under the old parent, captured before the move so that Undo can return the
		/// section there.
		/// </summary>
		private int mOldIndex;
		private bool mHasExecuted;

		#endregion

		#region singleton construction ---------------------------------------------------------

		/// <summary>
		///   Initializes a new instance of the <see cref="ReparentSectionAction"/> class.
		/// </summary>
		public ReparentSectionAction()
		{
			mNewIndex = -1;
		}

		#endregion

		#region public properties ----------------------------------------------------------

		/// <summary>
		///   Gets a value indicating whether this action has been executed in a project.
		/// </summary>
		/// <value>
		///   <c>true</c> if this action has been executed; otherwise, <c>false</c>.
		/// </value>
		public bool HasExecuted
		{
			get { return mHasExecuted; }
		}

		/// <summary>
		///   Gets or sets the Id of the item to move.
		/// </summary>
		/// <value>
		///   A section Id. Defaults to zero.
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
		///   Gets or sets the Id of the new parent.
		/// </summary>
		/// <value>
		///   A section Id, or <c>null</c> to signify that there is no parent (i.e. this is a
		///   top-level section). Defaults to <c>null</c>.
		/// </value>
		public long? NewParentId
		{
			get { return mNewParentId; }
			set
			{
				if (HasExecuted)
					throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);

				mNewParentId = value;
			}
		}

		/// <summary>
		///   Gets or sets the new index.
		/// </summary>
		/// <value>
		///   -1 to insert at the end, or an integer greater than or equal to zero to insert
		///   at that specific position. Defaults to -1.
		/// </value>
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

		#endregion

		#region ISystemAction Members ----------------------------------------------------------

		/// <summary>
		///   Gets the action description.
		/// </summary>
		/// <value>
		///   A short phrase describing the action.
		/// </value>
		public string Description
		{
			get { return Resources.Section_RecategorizeAction; }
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
			// Yields nothing when the Id matches no section.
			if (context.Project.Sections.TryGetById(mId, out section))
				yield return new ActionEffect(ActionEffectType.SetTreePosition, section.IdPair);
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

			Section section = context.Project.Sections.GetById(mId);
			// Top-level sections report no ParentSection, so their index is read from
			// RootSubsections instead.
			if (section.ParentSection != null)
			{
				mOldParentId = section.ParentSection.Id;
				mOldIndex = section.ParentSection.Subsections.IndexOf(section);
			}
			else
			{
				mOldParentId = null;
				mOldIndex = context.Project.RootSubsections.IndexOf(section);
			}

			reparent(context, section, mNewParentId, mOldParentId, mNewIndex);
			mHasExecuted = true;
		}

		/// <summary>
		/// Three cases: a non-null new parent receives the section at newIndex; a null new parent
		/// with a non-null old parent sends it to RootSection at newIndex; when both are null the
		/// section is already top-level and stays where it is. Undo example: a top-level section at
		/// index 4 moved under section 7 leaves mOldParentId null and mOldIndex 4; Undo calls
		/// reparent with null, 7 and 4, which takes the second case and re-adds the section to
		/// RootSection at 4.
		/// </summary>
		private static void reparent(ActionContext context, Section section, long? newParentId, long? oldParentId, int newIndex)
		{
			if (newParentId != null)
			{
				Section newParent = context.Project.Sections.GetById(newParentId.Value);
				// The section is never removed from its old parent here; AddSubsection alone moves
				// it.
				newParent.AddSubsection(section, newIndex);
			}
			else if (oldParentId != null)
			{
				// Move to the root.
				context.Project.RootSection.AddSubsection(section, newIndex);
			}
		}

		/// <summary>
		///     Undoes the action.
		/// </summary>
		/// <param name="context">
		///   The <see cref="ActionContext"/> in which the action should be undone.
		/// </param>
		public void Undo(ActionContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			if (!HasExecuted)
				throw new InvalidOperationException(Resources.InvalidOperationException_UndoBeforeExecute);

			Section section = context.Project.Sections.GetById(mId);
			// Looks the section up again by Id rather than holding it, and swaps the parent
			// arguments so that reparent picks the case that reverses the Execute move.
			reparent(context, section, mOldParentId, mNewParentId, mOldIndex);
		}
		#endregion
	}
}
