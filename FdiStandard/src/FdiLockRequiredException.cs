/*
 * Reports that a lock is required, using the plain FdiException constructors with no extra state.
 */
using System;
using System.Runtime.Serialization;

namespace Fdi
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816
    /// </summary>
    [Serializable]
    public class FdiLockRequiredException : FdiException
    {
        /// <summary>
        /// Leaves the message to the default Exception text.
        /// </summary>
        public FdiLockRequiredException()
            : base()
        {
        }

        public FdiLockRequiredException(string message)
            : base(message)
        {
        }

        public FdiLockRequiredException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor that passes info and context straight to FdiException.
        /// </summary>
        protected FdiLockRequiredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
