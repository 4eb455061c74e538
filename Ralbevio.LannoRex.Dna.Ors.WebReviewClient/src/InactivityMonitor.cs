/*
 * Watches mouse movement over a DocumentViewer and raises InActivity after 20 minutes without
 * movement, then Logout one minute after that. Moving the mouse stops both timers and restarts the
 * 20-minute one. InActivity starts the one-minute timer only when it has a subscriber, and Logout
 * stops both timers before firing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using FirstFloor.Documents.Controls;
using System.Windows.Threading;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public class InactivityMonitor
    {
        DispatcherTimer mLongTimer;
        DispatcherTimer mShortTimer;

        public InactivityMonitor(DocumentViewer viewer)
        {
            viewer.MouseMove += viewer_MouseMove;

            mLongTimer = new DispatcherTimer();
            mShortTimer = new DispatcherTimer();

            mLongTimer.Tick += mLongTimer_Tick;
            mLongTimer.Interval = new TimeSpan(0, 20, 0);
            mLongTimer.Start();

            mShortTimer.Tick += mShortTimer_Tick;
            mShortTimer.Interval = new TimeSpan(0, 1, 0);
        }

        void viewer_MouseMove(object sender, MouseEventArgs e)
        {
            Stop();
            mLongTimer.Start();
        }

        public event EventHandler InActivity;

        public event EventHandler Logout;

        void mShortTimer_Tick(object sender, EventArgs e)
        {
            if (Logout != null)
            {
                Stop();
                Logout(this, EventArgs.Empty);
            }
        }

        void mLongTimer_Tick(object sender, EventArgs e)
        {
            if (InActivity != null)
            {
                InActivity(this, EventArgs.Empty);
                // The 20-minute timer keeps running, so InActivity can fire again every 20 minutes
                // until mouse movement or Logout stops it.
                mShortTimer.Start();
            }
        }

        /// <summary>
        /// Cancels a pending logout countdown and leaves the 20-minute timer running.
        /// </summary>
        public void Reset()
        {
            mShortTimer.Stop();
            mLongTimer.Start();
        }

        public void Stop()
        {
            mShortTimer.Stop();
            mLongTimer.Stop();
        }
    }
}
