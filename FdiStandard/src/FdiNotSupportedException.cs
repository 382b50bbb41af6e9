using System;
using System.Runtime.Serialization;

namespace Fdi
{
    /// <summary>
    /// Stk: New requirement
    /// raised when a method can't execute because not included in this container
    /// </summary>
    [Serializable]
    public class FdiNotSupportedException : FdiException
    {
        /// <summary>
        /// Thrown when a method is not available in this container.
        /// </summary>
        public FdiNotSupportedException()
            : base()
        {
        }

        public FdiNotSupportedException(string message)
            : base(message)
        {
        }

        public FdiNotSupportedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FdiNotSupportedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
