/*
 * The contract every undoable step of the project follows. The ActionController runs an action
 * with Execute, reverts it with Undo, and asks GetEffects what it changes so that views and the
 * change monitors can react. IMergableSystemAction adds the merge protocol TransactionAction and
 * the controller use to fold a following action (for example a second keystroke in the same name)
 * into the one before it until that one is sealed.
 */
using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// An undoable operation on a project.
	/// </summary>
	public interface ISystemAction
	{
		/// <summary>
		/// Gets a description of the action, as shown in undo and redo lists.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Gets a value indicating whether the action has run and not been undone since.
		/// </summary>
		bool HasExecuted { get; }

		/// <summary>
		/// Runs the action.
		/// </summary>
		/// <param name="context">The context holding the project the action runs on.</param>
		void Execute(ActionContext context);

		/// <summary>
		/// Reverts the action.
		/// </summary>
		/// <param name="context">The context holding the project the action runs on.</param>
		void Undo(ActionContext context);

		/// <summary>
		/// Gets the effects the action has on the project when it runs.
		/// </summary>
		/// <param name="context">The context holding the project the action runs on.</param>
		/// <returns>The effects, in the order they apply.</returns>
		IEnumerable<ActionEffect> GetEffects(ActionContext context);
	}

	/// <summary>
	/// An <see cref="ISystemAction"/> that can absorb actions executed after it.
	/// </summary>
	public interface IMergableSystemAction : ISystemAction
	{
		/// <summary>
		/// Determines whether the specified action can be merged into this one.
		/// </summary>
		/// <param name="actionToMerge">The action that follows this one.</param>
		/// <returns><c>true</c> if it can be merged; otherwise, <c>false</c>.</returns>
		bool CanMerge(ISystemAction actionToMerge);

		/// <summary>
		/// Merges the specified action into this one.
		/// </summary>
		/// <param name="actionToMerge">The action that follows this one.</param>
		void Merge(ISystemAction actionToMerge);

		/// <summary>
		/// Seals the action, so that nothing more can be merged into it.
		/// </summary>
		void Seal();
	}
}
