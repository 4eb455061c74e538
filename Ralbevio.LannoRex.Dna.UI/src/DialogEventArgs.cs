/*
 * Event data carrying a dialog instance, typed only as object.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
    public class DialogEventArgs : EventArgs
    {
        private object mDialog;
        public DialogEventArgs(object dialog) { mDialog = dialog; }

        public object Dialog { get { return mDialog; } }
    }
}
