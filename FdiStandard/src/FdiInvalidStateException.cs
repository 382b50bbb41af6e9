using System;
using System.Runtime.Serialization;

namespace Fdi
{
    /// <summary>
    /// Indicates a motivation to force the Host to be in a state where further operation is not allowed.
    /// For example, the read operation expects that the DTM is connected to the device but the DTM
    /// is not in report online or online mode.
    /// </summary>
	[Serializable]
    public class FdiInvalidStateException : FdiException
	{
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiInvalidStateException"/> class.
        /// </summary>
        public FdiInvalidStateException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiInvalidStateException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public FdiInvalidStateException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiInvalidStateException"/> class with a specified error message and 
        /// a reference to the inner exception that represents the root cause of the exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the root cause of the current exception.</param>
        public FdiInvalidStateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiInvalidStateException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param> 
        /// <param name="context">The contextual information about the source or destination.</param>
        protected FdiInvalidStateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
