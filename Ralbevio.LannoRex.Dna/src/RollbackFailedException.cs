/*
 * An exception for an operation that failed and whose rollback then failed as well. It keeps two
 * causes apart: InnerException for the first failure and RollbackCauseException for the error
 * raised during rollback. Under binary serialization, GetObjectData writes the rollback cause
 * under the key RollbackCauseException and the serialization constructor reads it back under the
 * same key, so both must use the same name for the value to survive.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// The exception that is thrown when an exception occurs during rollback.
	/// </summary>
	[Serializable]
	public class RollbackFailedException : Exception
	{
		/// <summary>
		/// Stays null for every constructor except the three-argument one and the serialization
		/// one.
		/// </summary>
		private Exception mRollbackCause = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="RollbackFailedException"/> class.
		/// </summary>
		public RollbackFailedException() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="RollbackFailedException"/> class with a
		/// specified error message.
		/// </summary>
		/// <param name="message">A string containing the message that describes the error. The content of <paramref name="message"/>
		///   is intended to be understood by humans. The calling object is responsible for ensuring that the message string
		///   is localized for the current system culture.</param>
		public RollbackFailedException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="RollbackFailedException"/> class with a specified error message and a 
		/// reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">A string that describes the error. The content of <paramref name="message"/> is intended to
		///   be understood by humans. The calling object is responsible for ensuring that the message string is localized for
		///   the current system culture.</param>
		/// <param name="inner">The exception that is the cause of the current exception. If the innerException parameter 
		///   is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public RollbackFailedException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RollbackFailedException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected RollbackFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The base constructor runs before this check, so a null info fails there rather than
            // here.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Reads back the value GetObjectData wrote; a name that does not match what was
            // written makes GetValue throw a SerializationException.
            mRollbackCause = (Exception)info.GetValue("RollbackCauseException", typeof(Exception));
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="RollbackFailedException"/> class with a specified error message, a 
		/// reference to the inner exception that is the cause of this exception, and a reference to the exception that
		/// is the cause of the rollback failure.
		/// </summary>
		/// <param name="message">A string that describes the error. The content of <paramref name="message"/> is intended to
		///   be understood by humans. The calling object is responsible for ensuring that the message string is localized for
		///   the current system culture.</param>
		/// <param name="inner">The exception that is the cause of the current exception. If the innerException parameter 
		///   is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		/// <param name="rollbackCause">The exception that is the cause of the rollback failure.</param>
		public RollbackFailedException(string message, Exception inner, Exception rollbackCause) 
			: base(message, inner)
		{
			// Stored apart from inner, so a handler can reach both the original failure and the
			// rollback failure.
			mRollbackCause = rollbackCause;
		}

		/// <summary>
		/// Gets the exception that was the cause of the rollback failure.
		/// </summary>
		public Exception RollbackCauseException
		{
			get { return mRollbackCause; }
		}

		/// <summary>
        /// When overridden in a derived class, sets the <see cref="System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="System.ArgumentNullException">info parameter is a null reference (Nothing in Visual Basic). </exception>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The base call writes the standard exception fields first; the rollback cause is then
            // added beside them under its own key.
            base.GetObjectData(info, context);

            // The declared type is Exception, so a null rollback cause is written too and read
            // back as null.
            info.AddValue("RollbackCauseException", mRollbackCause, typeof(Exception));
        }
	}
}
