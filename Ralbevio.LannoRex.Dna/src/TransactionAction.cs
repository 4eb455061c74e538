/*
 * Groups ISystemAction objects into one unit that runs and reverts as a whole. AddAction first
 * offers each new action to the last added one, if that one is an IMergableSystemAction that
 * accepts it. Otherwise it seals the last action and appends the new one. Execute runs the list
 * front to back and Undo runs it back to front. When a step throws, the steps already done are
 * reversed in the opposite direction, and a failure during that reversal becomes a
 * RollbackFailedException carrying both errors. Actions can only be added before a successful
 * Execute, and Undo is only allowed after one.
 */
using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Represents a collection of system actions that are combined into one.
	/// Methods on <see cref="ActionManager"/> are composed of one or more <see cref="ISystemAction"/> objects.
	/// However, until a <see cref="TransactionAction"/> object is used the object is combined with any others made before it.
	/// Some <see cref="ActionEffectType">ActionEffects</see> require that each object have its own transaction action, for instance:
	/// <see cref="ActionEffectType.Add"/>, <see cref="ActionEffectType.Remove"/>, <see cref="ActionEffectType.Move"/>,
	/// <see cref="ActionEffectType.ChangeDocument"/>, <see cref="ActionEffectType.ChangeData"/>.
	/// </summary>
	public sealed class TransactionAction : ISystemAction
	{
		/// <summary>
		/// Set only after every contained action has run without error. Undo refuses to run until
		/// it is set, and AddAction refuses to run once it is.
		/// </summary>
		private bool mHasExecuted;
		private string mName;
		/// <summary>
		/// Created on the first AddAction, so null means nothing was ever added. GetEffects,
		/// Execute, Undo and Actions all treat null as an empty list.
		/// </summary>
		private List<ISystemAction> mActions;

		/// <summary>
		/// Initializes a new instance of the TransactionAction class.
		/// </summary>
		/// <param name="name">The name of the transaction.</param>
		public TransactionAction(string name)
		{
			mName = name;
		}

		/// <summary>
		/// Gets a value indicating if the action has executed.
		/// </summary>
		/// <value>True if the action has executed, otherwise false.</value>
		public bool HasExecuted
		{
			get
			{
				return mHasExecuted;
			}
		}

		/// <summary>
		/// Gets the description of the action.
		/// </summary>
		/// <value>The description of the action.</value>
		public string Description
		{
			get
			{
				return mName;
			}
		}

		/// <summary>
		/// Adds an action to the <see cref="TransactionAction"/>.
		/// </summary>
		/// <param name="actionToAdd">The action to add.</param>
		public void AddAction(ISystemAction actionToAdd)
		{
			if (actionToAdd == null)
			{
				throw new ArgumentNullException("actionToAdd");
			}

			checkExecuted();

			if (mActions == null)
			{
				mActions = new List<ISystemAction>();
			}

			// A merged action leaves the list length unchanged. For example, if the last entry
			// accepts the new action, the list stays at one entry and the merged action executes
			// as part of it.
			if (!tryMergeAction(actionToAdd))
			{
				// Sealing the previous mergeable action before appending stops it from absorbing
				// actions added after the new one.
				sealLastAction();
				mActions.Add(actionToAdd);
			}
		}

		private void sealLastAction()
		{
			if (mActions.Count > 0)
			{
				IMergableSystemAction lastAction = mActions[mActions.Count - 1] as IMergableSystemAction;
				if (lastAction != null)
				{
					lastAction.Seal();
				}
			}
		}

		/// <summary>
		/// Only the last entry is ever a merge candidate, so merging never reorders actions.
		/// </summary>
		private bool tryMergeAction(ISystemAction actionToMerge)
		{
			if (mActions.Count > 0)
			{
				IMergableSystemAction lastAction = mActions[mActions.Count - 1] as IMergableSystemAction;
				if (lastAction != null && lastAction.CanMerge(actionToMerge))
				{
					lastAction.Merge(actionToMerge);
					return true;
				}
			}

			return false;
		}

		#region ISystemAction Members

		/// <summary>
		/// Gets the <see cref="ActionEffect">ActionEffects</see> that will be applied to the project
		/// when this action is executed or undone.
		/// </summary>
		/// <param name="context">The context in which the system action will be executed.</param>
		/// <returns>A list of <see cref="ActionEffect">ActionEffects</see></returns>
		public IEnumerable<ActionEffect> GetEffects(ActionContext context)
		{
			if (mActions != null)
			{
				List<ActionEffect> effects = new List<ActionEffect>();
				foreach (ISystemAction action in mActions)
				{
					// Effects are concatenated in the same order the actions run.
					effects.AddRange(action.GetEffects(context));
				}

				return effects;
			}
			else
			{
				return new ActionEffect[0];
			}
		}

		/// <summary>
		/// Executes all the contained <see cref="ISystemAction">ISystemActions</see> in order.
		/// </summary>
		/// <param name="context">The context under which the actions should be performed.</param>
		public void Execute(ActionContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			if (mActions != null)
			{
				int index = 0;
				try
				{
					//Execute all the actions, starting at the first, and ending at the last.
					for (; index < mActions.Count; index++)
					{
						mActions[index].Execute(context);
					}

					// Sealing after a full run keeps the last action from taking part in any later
					// merge.
					sealLastAction();
				}
				catch (Exception ex)
				{
					//If they fail, attempt to undo all those that have succeeded.
					//Do this from the failure point back to the first.
					try
					{
						// The action at index threw, so it is not undone; only those before it
						// are. With three actions and the one at index 1 failing, index drops to 0
						// and only action 0 is undone before the original exception is rethrown.
						index--;
						for (; index >= 0; index--)
						{
							mActions[index].Undo(context);
						}
					}
					catch (Exception ex2)
					{
						// The original failure goes in as the inner cause alongside the rollback
						// failure, so neither error is lost.
						throw new RollbackFailedException(Ralbevio.LannoRex.Dna.Properties.Resources.RollbackFailedException_Message, ex2, ex);
					}

					// Rethrowing keeps the original exception and its stack trace for the caller.
					throw;
				}
			}

			// Also reached with no actions, so an empty transaction counts as executed and can be
			// undone.
			mHasExecuted = true;
		}

		/// <summary>
		/// Reverts the effects that were made when Execute was called.
		/// </summary>
		/// <param name="context">The context under which the actions were performed.</param>
		public void Undo(ActionContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			if (!this.HasExecuted)
			{
				throw new InvalidOperationException(Ralbevio.LannoRex.Dna.Properties.Resources.InvalidOperationException_UndoBeforeExecute);
			}

			if (mActions != null)
			{
				int index = mActions.Count - 1;
				try
				{
					//Undo all the actions, starting at the last, and ending at the first.
					for (; index >= 0; index--)
					{
						mActions[index].Undo(context);
					}
				}
				catch (Exception ex)
				{
					//If they fail, attempt to re-execute all those that have succeeded.
					//Do this from the failure point back to the last.
					try
					{
						// The action at index failed to undo and is skipped. Those after it were
						// already undone and are executed again in forward order. With three
						// actions and the undo at index 1 failing, only action 2 is re-executed.
						index++;
						for (; index < mActions.Count; index++)
						{
							mActions[index].Execute(context);
						}
					}
					catch (Exception ex2)
					{
						throw new RollbackFailedException(Ralbevio.LannoRex.Dna.Properties.Resources.RollbackFailedException_Message, ex2, ex);
					}

					throw;
				}
			}
		}

		#endregion
		#region Internals

		private void checkExecuted()
		{
			if (HasExecuted)
			{
				throw new InvalidOperationException(Ralbevio.LannoRex.Dna.Properties.Resources.InvalidOperationException_ActionHasExecuted);
			}
		}

		/// <summary>
		/// Gets the actions that make up this transaction action.
		/// </summary>
		public IEnumerable<ISystemAction> Actions
		{
			get
			{
				if (mActions != null)
				{
					// Yields from the live list lazily, so actions added after the enumeration is
					// created but before it is read are included.
					foreach (ISystemAction action in mActions)
					{
						yield return action;
					}
				}
			}
		}

		#endregion
	}
}
