/*
 * Wraps a GridSetup for the dialog's list and keeps the original reference, so listed items can be
 * matched back to project setups.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class GridSetupStandin
	{
		private GridSetup mGridSetup;

		public GridSetupStandin(GridSetup gridSetup)
		{
			if (gridSetup == null)
			{
				throw new ArgumentNullException("gridSetup");
			}
			mGridSetup = gridSetup;
		}

		public GridSetup GridSetup
		{
			get
			{
				return mGridSetup;
			}
		}

		/// <summary>
		/// The setup's name, which the dialog's list shows and sorts by.
		/// </summary>
		public string Name
		{
			get
			{
				return mGridSetup.Name;
			}
		}
	}
}
