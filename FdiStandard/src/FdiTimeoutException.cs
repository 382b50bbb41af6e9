using System;
using System.Runtime.Serialization;

namespace Fdi
{
    /// <summary>
    /// Stk: New requirement
    /// raised when a time out happened during method call.
    /// </summary>
    [Serializable]
    public class FdiTimeoutException : FdiException
    {
        /// <summary>
        /// Thrown on a timeout during a method call; it carries no state beyond the message and
        /// cause.
        /// </summary>
        public FdiTimeoutException()
            : base()
        {
        }

        public FdiTimeoutException(string message)
            : base(message)
        {
        }

        public FdiTimeoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FdiTimeoutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
