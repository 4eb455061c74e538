/*
 * Takes a requirement out of one section's list of defined requirements and can restore it at the
 * same place. Execute looks up both items by Id, records the requirement's position in the
 * section's DefinedRequirements, and removes it only if it was present. Undo re-adds it at that
 * position. A requirement that was not in the list is recorded as -1, so both Execute and Undo
 * leave the section unchanged. SectionId and RequirementId are locked once the action has run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
	/// <summary>
	///   Removes a requirement from a section's defined list.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Undefine")]
	public class UndefineRequirementInSectionAction : ISystemAction
	{
		#region private data members -----------------------------------------------------------

		private long mSectionId;
		private long mRequirementId;
		private bool mHasExecuted;
		/// <summary>
		/// Position of the requirement in DefinedRequirements at the last Execute, or -1 when it
		/// was absent; Undo decides what to do from this alone.
		/// </summary>
		private int mIndex;

		#endregion

		#region singleton construction ---------------------------------------------------------

		/// <summary>
		///   Initializes a new instance of the <see cref="UndefineRequirementInSectionAction"/> class.
		/// </summary>
		public UndefineRequirementInSectionAction()
		{
		}

		#endregion

		#region public properties ----------------------------------------------------------

		/// <summary>
		///   Gets or sets the Id of the section in which to undefine the requirement.
		/// </summary>
		/// <value>
		///   The Id of the section, or zero by default.
		/// </value>
		public long SectionId
		{
			get { return mSectionId; }
			set
			{
				if (HasExecuted)
					throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);

				mSectionId = value;
			}
		}

		/// <summary>
		///   Gets or sets the Id of the requirement to undefine in the section.
		/// </summary>
		/// <value>
		///   The Id of the requirement, or zero by default.
		/// </value>
		public long RequirementId
		{
			get { return mRequirementId; }
			set
			{
				if (HasExecuted)
					throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);

				mRequirementId = value;
			}
		}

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
			get { return Resources.Section_DefineRequirementInSectionAction; }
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
			// Made from the two Ids only, without reading context, so the preview appears even if
			// neither Id exists in the project.
			yield return new ActionEffect(ActionEffectType.RemoveRelatedItem, new IdPair("SEC", mSectionId), new IdPair("REQ", mRequirementId));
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

			Requirement requirement = context.Project.Requirements.GetById(mRequirementId);
			Section section = context.Project.Sections.GetById(mSectionId);

			// Example: with defined requirements [R1, R2, R3] and RequirementId set to R2's Id,
			// the index is 1; R2 is removed, and Undo inserts it at 1 to give [R1, R2, R3].
			mIndex = section.DefinedRequirements.IndexOf(requirement);
			if (mIndex >= 0)
				section.RemoveDefinedRequirement(requirement);

			// Marked executed even when nothing was removed, so Undo is allowed and simply does
			// nothing.
			mHasExecuted = true;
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

			if (mIndex >= 0)
			{
				// Both items are looked up again by Id at undo time instead of being kept from
				// Execute.
				Requirement requirement = context.Project.Requirements.GetById(mRequirementId);
				Section section = context.Project.Sections.GetById(mSectionId);
				section.AddDefinedRequirement(requirement, mIndex);
			}
		}

		#endregion
	}
}
