/*
 * Immutable event data pairing an ISystemAction with its ActionContext and an optional exception,
 * all set once in a constructor and exposed read-only.
 */
using System;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{
	internal class SystemActionEventArgs : EventArgs
	{
		private ISystemAction mAction;
		private ActionContext mContext;
		private Exception mError;

		/// <summary>
		/// Chains with a null error, so Error is null when this form is used.
		/// </summary>
		public SystemActionEventArgs(ISystemAction action, ActionContext context)
			: this(action, context, null)
		{
		}

		public SystemActionEventArgs(ISystemAction action, ActionContext context, Exception error)
		{
			mAction = action;
			mContext = context;
			mError = error;
		}

		public ISystemAction Action
		{
			get { return mAction; }
		}

		public ActionContext Context
		{
			get { return mContext; }
		}

		public Exception Error
		{
			get { return mError; }
		}
	}
}
