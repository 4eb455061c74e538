/*
 * Carries the Requirement picked in a selection event, and that reference is set once and only
 * read after that.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	class RequirementSelectedEventArgs : EventArgs
	{
		private Requirement mRequirement;

		public RequirementSelectedEventArgs(Requirement requirement)
		{
			mRequirement = requirement;
		}

		public Requirement Requirement
		{
			get { return mRequirement; }
		}
	}
}
