/*
 * Immutable event data holding the scroll position before and after a document scroll.
 * CurrentPosition minus PreviousPosition gives the distance moved: 120 minus 80 is 40.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class DocumentScrollEventArgs : EventArgs
    {
        private double mPreviousPosition;
        private double mCurrentPosition;

        public DocumentScrollEventArgs(double previousPosition, double currentPosition)
        {
            mPreviousPosition = previousPosition;
            mCurrentPosition = currentPosition;
        }

        public double PreviousPosition
        {
            get { return mPreviousPosition; }
        }

        public double CurrentPosition
        {
            get { return mCurrentPosition; }
        }
    }
}
