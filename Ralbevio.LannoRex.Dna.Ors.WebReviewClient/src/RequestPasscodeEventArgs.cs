/*
 * Carries a passcode value for the passcode request raised by the review model.
 */
using System;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
	public class RequestPasscodeEventArgs : EventArgs
	{
		private string mPasscode;

		public string Passcode
		{
			get
			{
				return mPasscode;
			}
			set
			{
				mPasscode = value;
			}
		}
	}
}
