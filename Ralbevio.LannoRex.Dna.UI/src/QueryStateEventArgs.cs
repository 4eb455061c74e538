/*
 * Event data with one boolean that handlers can read and overwrite; it starts false unless given.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	class QueryStateEventArgs : EventArgs
	{
        public QueryStateEventArgs()
            : this(false)
        {
        }

        public QueryStateEventArgs(bool initialState)
        {
            this.State = initialState;
        }

        public bool State {get;set;}
    }
}
