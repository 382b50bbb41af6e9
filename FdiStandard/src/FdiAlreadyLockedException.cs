using System;
using System.Runtime.Serialization;
using Fdi.Frame;
using Fdi.Dtm;
using Fdi.DeviceAccess;

namespace Fdi
{
    /// <summary>
    /// The exception that is thrown when the application tries to lock an already locked object.
    /// </summary>
    [Serializable]
    public class FdiAlreadyLockedException : FdiException
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiAlreadyLockedException"/> class.
        /// </summary>
        public FdiAlreadyLockedException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiAlreadyLockedException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public FdiAlreadyLockedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiAlreadyLockedException"/> class with a specified error message and 
        /// a reference to the inner exception that represents the root cause of the exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the root cause of the current exception.</param>
        public FdiAlreadyLockedException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiAlreadyLockedException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param> 
        /// <param name="context">The contextual information about the source or destination.</param>
        protected FdiAlreadyLockedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
