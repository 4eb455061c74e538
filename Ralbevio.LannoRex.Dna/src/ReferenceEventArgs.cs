/*
 * Immutable event data that carries a single project reference, set when constructed and read back
 * through Reference.
 */
using System;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
    internal class ReferenceEventArgs : EventArgs
    {
        private IProjectReference mReference;

        public ReferenceEventArgs(IProjectReference reference)
        {
            mReference = reference;
        }

        public IProjectReference Reference
        {
            get
            {
                return mReference;
            }
        }
    }
}
