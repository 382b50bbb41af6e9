using System;
using System.Runtime.Serialization;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Dtm;
using Fdi.Dtm.Ui;

namespace Fdi
{
    /// <summary>
    /// The exception that is thrown when the delegate for UI extensibility interface returns 
    /// a Bad status code.
    /// </summary>
    [Serializable]
    public class FdiCannotCloseUiException : FdiException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FdiCannotCloseUiException"/> class.
        /// </summary>
        public FdiCannotCloseUiException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiCannotCloseUiException"/> class with a 
        /// specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public FdiCannotCloseUiException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiCannotCloseUiException"/> class with a specified error message and 
        /// a reference to the inner exception that represents the root cause of the exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the root cause of the current exception.</param>
        public FdiCannotCloseUiException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FdiCannotCloseUiException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param> 
        /// <param name="context">The contextual information about the source or destination.</param>
        protected FdiCannotCloseUiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
