/*
 * Carries the name for an add-item query, set once in the constructor.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	class QueryAddItemEventArgs : EventArgs
	{
		private string mName;

		public QueryAddItemEventArgs(string name)
		{
			mName = name;
		}

		public string Name
		{
			get { return mName; }
		}
	}
}
