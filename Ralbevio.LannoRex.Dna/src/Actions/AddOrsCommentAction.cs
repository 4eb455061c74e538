/*
 * Wraps a callback as an action. Execute invokes the callback with the context every time it is
 * called, while Undo does nothing and GetEffects reports no effects. HasExecuted always reads
 * false and Description is empty, so the action keeps no state beyond the callback itself.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Provides an action implementation that runs a callback in its
    /// Execute method, but does nothing in its Undo method.
    /// </summary>
    internal class AddOrsCommentAction : ISystemAction
    {
        /// <summary>
        /// Supplied once by the constructor and called on every Execute.
        /// </summary>
        private Action<ActionContext> mCallback;

        #region Public Members

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="callback">The callback that will be executed.</param>
        public AddOrsCommentAction(Action<ActionContext> callback)
        {
            this.mCallback = callback;
        }

        /// <summary>
        /// Gets whether or not the action has been executed.
        /// </summary>
        public bool HasExecuted
        {
            // Always false, even after Execute has run the callback.
            get { return false; }
        }

        /// <summary>
        /// Gets the description of this action.
        /// </summary>
        public string Description
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Executes the action in the specified context.
        /// </summary>
        /// <param name="context">The context in which to execute the action.</param>
        public void Execute(ActionContext context)
        {
            // Runs on every call. A null callback passed to the constructor fails here rather than
            // when the action is constructed.
            this.mCallback(context);
        }

        /// <summary>
        /// Nop, undoes the action in the specified context.
        /// </summary>
        /// <param name="context">The context in which to undo the action.</param>
        public void Undo(ActionContext context)
        {
        }

        /// <summary>
        /// Gets a set of ActionEffects that describe what items
        /// have been changed by the action in the project, and will be
        /// changed by the action. Always returns an empty enumeration.
        /// </summary>
        /// <param name="context">
        /// Ignored.
        /// </param>
        /// <returns>
        /// An empty enumeration.
        /// </returns>
        public IEnumerable<ActionEffect> GetEffects(ActionContext context)
        {
            // No effects are reported, since nothing the callback does is tracked by this action.
            yield break;
        }

        #endregion
    }
}
