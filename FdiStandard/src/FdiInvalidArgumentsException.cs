/*
 * Reports invalid arguments as an FdiException subtype that carries only a message and an optional
 * inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Fdi
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765.2,CR0815.2,CR0817,CR0817.1
    /// </summary>
    [Serializable]
    public class FdiInvalidArgumentsException : FdiException
    {
        public FdiInvalidArgumentsException()
            : base()
        {
        }

        public FdiInvalidArgumentsException(string message)
            : base(message)
        {
        }

        public FdiInvalidArgumentsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Needed for formatter deserialization of this Serializable type. It only restores the
        /// state kept by Exception.
        /// </summary>
        protected FdiInvalidArgumentsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
