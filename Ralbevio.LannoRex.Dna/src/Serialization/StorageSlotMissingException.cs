/*
 * Exception for a storage slot that is absent, with a resource-backed default message and the
 * usual message, inner-exception and serialization constructors.
 */
using System;
using Ralbevio.LannoRex.Dna.Properties;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Dna.Serialization
{
    [Serializable]
    public class StorageSlotMissingException : Exception
    {
        public StorageSlotMissingException() : base(Resources.StorageSlotMissingException_Default)
        {
        }

        public StorageSlotMissingException(string message) : base(message)
        {
        }

        public StorageSlotMissingException(string message, Exception ex) : base(message, ex)
        {
        }

        /// <summary>
        /// Lets the [Serializable] exception be rebuilt from serialized data.
        /// </summary>
        protected StorageSlotMissingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
