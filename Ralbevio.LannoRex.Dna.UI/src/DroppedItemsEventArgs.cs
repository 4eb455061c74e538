/*
 * Event data for a drop. The IdPairs are copied into a read-only list, so later changes to the
 * source do not show, and Handled lets a handler mark the drop as dealt with.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ralbevio.LannoRex.Dna.UI
{
	class DroppedItemsEventArgs : EventArgs
	{
		private ReadOnlyCollection<IdPair> mIdPairs;
		private bool mHandled;
		
		public DroppedItemsEventArgs(IEnumerable<IdPair> idPairs)
		{
			mIdPairs = new ReadOnlyCollection<IdPair>(new List<IdPair>(idPairs));
		}
		
		public ReadOnlyCollection<IdPair> IdPairs
		{
			get { return mIdPairs; }
		}
		
		public bool Handled
		{
			get { return mHandled; }
			set { mHandled = value; }
		}
	}
}
