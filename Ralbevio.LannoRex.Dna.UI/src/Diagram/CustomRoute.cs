/*
 * The route of a diagram line. A route keeps the points a user dragged it into; when the line's
 * type changes those points no longer fit, so setting NeedsReset drops them and lays the route out
 * afresh from its ends.
 */
using Northwoods.GoXam;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class CustomRoute : Route
	{
		private bool mNeedsReset;

		/// <summary>
		/// Setting true discards the kept points and recomputes the route; the flag then clears.
		/// </summary>
		public bool NeedsReset
		{
			get { return mNeedsReset; }
			set
			{
				mNeedsReset = value;
				if (mNeedsReset)
				{
					Points = null;
					InvalidateRoute();
					mNeedsReset = false;
				}
			}
		}
	}
}
