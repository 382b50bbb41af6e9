/*
 * Reports that the maximum number of operations has been exceeded, as an FdiException with no
 * extra fields.
 */
using System;
using System.Runtime.Serialization;

namespace Fdi
{
    /// <summary>
    /// Stk: New requirement
    /// raised when maximum number of operations is exceeded.
    /// </summary>
    [Serializable]
    public class FdiTooManyOperationsException : FdiException
    {
        public FdiTooManyOperationsException()
            : base()
        {
        }

        public FdiTooManyOperationsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Wraps the underlying failure as InnerException while keeping the FdiException type for
        /// catch blocks.
        /// </summary>
        public FdiTooManyOperationsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FdiTooManyOperationsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
