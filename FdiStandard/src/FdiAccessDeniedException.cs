using System;
using System.Runtime.Serialization;

namespace Fdi
{    
    /// <summary>
    /// Stk: New requirement
    /// Raised when a read or write call is denied to occur.
    /// Write is most commonly the cause
    /// </summary>
    [Serializable]
    public class FdiAccessDeniedException : FdiException
    {
        /// <summary>
        /// Thrown when a read or write is denied; it adds no state.
        /// </summary>
        public FdiAccessDeniedException()
            : base()
        {
        }

        public FdiAccessDeniedException(string message)
            : base(message)
        {
        }

        public FdiAccessDeniedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FdiAccessDeniedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
