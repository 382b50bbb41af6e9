using System;
using System.Runtime.Serialization;

namespace Fdi
{    
    /// <summary>
    /// Stk: New requirement
    /// raised when encounters error while loading configuration from a file.  
    /// </summary>
    [Serializable]
    public class FdiIOException : FdiException
    {
        /// <summary>
        /// Thrown when loading configuration from a file fails.
        /// </summary>
        public FdiIOException()
            : base()
        {
        }

        public FdiIOException(string message)
            : base(message)
        {
        }

        public FdiIOException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FdiIOException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
