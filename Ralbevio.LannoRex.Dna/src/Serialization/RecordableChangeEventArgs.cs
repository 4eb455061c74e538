/*
 * Records which object changed and which recordable action applied to it; both are fixed at
 * construction and cannot change afterwards.
 */
using System;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.Serialization
{
    internal class RecordableChangeEventArgs : EventArgs
    {
        private object mChangedObject; 
        private RecordableChangeAction mAction;

        public RecordableChangeEventArgs(object changedObject, RecordableChangeAction action)
        {
            if (changedObject == null) { throw new ArgumentNullException("changedObject"); }
            // Only the bounds are checked: the action must lie between None and Removed inclusive,
            // so any value cast from an integer outside that range throws
            // InvalidEnumArgumentException.
            if (action < RecordableChangeAction.None || action > RecordableChangeAction.Removed)
            {
                throw new InvalidEnumArgumentException("action", (int)action, typeof(RecordableChangeAction));
            }

            mChangedObject = changedObject;
            mAction = action;
        }

        public object ChangedObject 
        {
            get { return mChangedObject; }        
        }

        public RecordableChangeAction Action
        {
            get { return mAction; }
        }
    }
}
