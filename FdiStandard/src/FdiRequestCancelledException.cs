using System;
using System.Runtime.Serialization;
using Fdi.Frame;
using Fdi.Dtm;

namespace Fdi
{
    /// <summary>
    /// The exception that is thrown when an operation invoked by FDI Host is cancelled by DTM.
    /// </summary>
    [Serializable]
    public class FdiRequestCancelledException : FdiException
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiRequestCancelledException"/> class.
        /// </summary>
        public FdiRequestCancelledException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiRequestCancelledException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public FdiRequestCancelledException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiRequestCancelledException"/> class with a specified error message and 
        /// a reference to the inner exception that represents the root cause of the exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the root cause of the current exception.</param>
        public FdiRequestCancelledException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiRequestCancelledException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param> 
        /// <param name="context">The contextual information about the source or destination.</param>
        protected FdiRequestCancelledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
