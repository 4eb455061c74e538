/*
 * Serializable exception type with the standard four constructors for reporting a mismatch between
 * source and mapping columns.
 */
using System;
using System.Runtime.Serialization;
using Ralbevio.LannoRex.Dna.UI.Properties;


namespace Ralbevio.LannoRex.Dna.UI.Importing
{
#pragma warning disable 1591

    [Serializable()]
    public class SourceToMappingColumnMismatchException : Exception
    {
        /// <summary>
        /// Without arguments, the message comes from a localized default resource.
        /// </summary>
        public SourceToMappingColumnMismatchException() : base(Resources.SourceToMappingColumnMismatchException_Default)
        {
        }

        public SourceToMappingColumnMismatchException(String message) : base(message)
        {
        }

        public SourceToMappingColumnMismatchException(String message, Exception ex) : base(message, ex)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data.
        /// </summary>
        protected SourceToMappingColumnMismatchException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
#pragma warning restore 1591
}
