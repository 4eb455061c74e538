/*
 * Changes a section's position among its siblings without changing its parent. Execute finds the
 * section's current parent, or the project's RootSection for a top-level section, and records the
 * current index. It then reorders the section to NewIndex through MoveReference on the parent's
 * Subsections. Undo reorders it back to the recorded index the same way. Id and NewIndex are
 * locked after the first run, but Execute can be called again and records the old index each time.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
	/// <summary>
	///   Moves a section within its document.
	/// </summary>
	public class MoveSectionAction : ISystemAction
	{
		#region private data members -----------------------------------------------------------

		private long mId;
		private int mNewIndex;
		/// <summary>
		/// Set by every Execute before the move, so Undo always returns the section to the position
		/// it had just before the latest run.
		/// </summary>
		private int mOldIndex;
		private bool mHasExecuted;

		#endregion

		#region singleton construction ---------------------------------------------------------

		/// <summary>
		///   Initializes a new instance of the <see cref="MoveSectionAction"/> class.
		/// </summary>
		public MoveSectionAction()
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
			get { return Resources.Section_MoveAction; }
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
			// A top-level section has no ParentSection; its siblings are in RootSubsections and
			// are reordered through RootSection.
			if (section.ParentSection != null)
			{
				// Example: with siblings [A, B, C, D], moving B with NewIndex 3 records 1 here and
				// then calls MoveReference(1, 3).
				mOldIndex = section.ParentSection.Subsections.IndexOf(section);
				move(section.ParentSection, section, mNewIndex);
			}
			else
			{
				mOldIndex = context.Project.RootSubsections.IndexOf(section);
				move(context.Project.RootSection, section, mNewIndex);
			}

			mHasExecuted = true;
		}

		/// <summary>
		/// The source index is computed afresh from the current list, so callers pass only the
		/// destination.
		/// </summary>
		private static void move(Section parent, Section section, int newIndex)
		{
			parent.Subsections.MoveReference(parent.Subsections.IndexOf(section), newIndex);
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

			// The parent is found again at undo time, which matches Execute's choice because this
			// action never changes the parent. Continuing the example, B is now at 3, so Undo
			// calls MoveReference(3, 1).
			Section section = context.Project.Sections.GetById(mId);
			if (section.ParentSection != null)
				move(section.ParentSection, section, mOldIndex);
			else
				move(context.Project.RootSection, section, mOldIndex);
		}
		#endregion
	}
}
