/*
 * Exception type whose three constructors only pass an optional message and inner exception to the
 * base class, adding no data or behaviour of its own.
 */
using System;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    /// <summary>
    /// This class provides a unhandling exception object to use when Application_UnhandledException
    /// is called.
    /// </summary>
    public class OrsUnhandledException : Exception
    {
        public OrsUnhandledException()
        {

        }

        public OrsUnhandledException(string message) : base(message)
        {

        }

        public OrsUnhandledException(string message, Exception inner) : base(message, inner)
        {

        }
    }
}
