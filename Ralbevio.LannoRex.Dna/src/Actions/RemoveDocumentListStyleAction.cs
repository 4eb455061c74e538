/*
 * Removes one list style, chosen by Id, from a project and can put it back where it was. Execute
 * looks the style up once, keeps the object itself, and records its list position just before
 * removing it. Undo reinserts that same object at the recorded position. Keeping the object, and
 * not just the Id, is what lets Undo restore it, and it is also what marks the action as executed.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
	/// <summary>
	///   Removes an existing list style from a project.
	/// </summary>
	public class RemoveDocumentListStyleAction : ISystemAction
	{
		#region private data members -----------------------------------------------------------

		/// <summary>
		/// Stays null until a lookup succeeds, so a failed Execute leaves the action unexecuted and
		/// Id still settable.
		/// </summary>
		private DocumentListStyle mSavedStyle;
		/// <summary>
		/// Refreshed on every Execute, so a redo after undo records the position the style has at
		/// that moment.
		/// </summary>
		private int mSavedIndex;
		private long mId;

		#endregion

		#region public properties --------------------------------------------------------------

		/// <summary>
		///   Gets or sets the Id of the list style that will be removed.
		/// </summary>
		/// <value>
		///   A valid <see cref="DocumentListStyle.Id"/> value. Defaults to zero.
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
			get { return mSavedStyle != null; }
		}

		/// <summary>
		///   Gets the description of this action.
		/// </summary>
		/// <value>
		///   A short description of the action in the user's language.
		/// </value>
		public string Description
		{
			get { return Resources.DocumentListStyle_RemoveAction; }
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
			// Built from the Id alone, without reading context, so it also describes a removal
			// whose Id matches no style.
			yield return new ActionEffect(ActionEffectType.Remove, new IdPair("DLS", mId));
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

			if (!HasExecuted)
			{
				// Looked up only on the first run; a redo reuses the saved object, which is the
				// one Undo put back.
				mSavedStyle = context.Project.DocumentListStyles.GetById(mId);
				if (mSavedStyle == null)
					throw new InvalidOperationException(Resources.InvalidOperationException_InvalidListStyleId);
			}

			// Index taken before removal. Example: with styles [A, B, C], removing B saves 1, and
			// Undo inserts B at 1 to give [A, B, C] again.
			mSavedIndex = context.Project.DocumentListStyles.IndexOf(mSavedStyle);
			context.Project.RemoveDocumentListStyle(mSavedStyle);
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

			context.Project.AddDocumentListStyle(mSavedStyle, mSavedIndex);
		}

		#endregion
	}
}
