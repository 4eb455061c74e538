/*
 * Carries one original identifier to MappingId handlers; a handler that sets Handled supplies
 * NewId, which the deserializer uses instead of asking the identifier provider for a fresh
 * identifier.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.Serialization
{
    internal class MappingIdEventArgs : EventArgs
    {
        private IdPair mOriginalIdPair;
        private long mNewId;
        private bool mHandled;

        public MappingIdEventArgs(IdPair originalIdPair)
        {
            mOriginalIdPair = originalIdPair;
        }

        public IdPair OriginalIdPair
        {
            get { return mOriginalIdPair; }
        }

        public long NewId
        {
            get { return mNewId; }
            set { mNewId = value; }
        }

        public bool Handled
        {
            get { return mHandled; }
            set { mHandled = value; }
        }
    }
}
