/*
 * Carries a WizardPage through an event; a handler may read the page or assign a different one.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	class GetPageEventArgs : EventArgs
	{
		public GetPageEventArgs(WizardPage page)
		{
			mPage = page;
		}

		private WizardPage mPage;
		public WizardPage Page
		{
			get
			{
				return mPage;
			}
			set
			{
				if (value == mPage)
				{
					return;
				}

				mPage = value;
			}
		}

	}
}
