/*
 * Signals an already-opened non-modal condition. It derives from FdiException and adds nothing
 * beyond the standard constructors.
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
    public class FdiAlreadyOpenedNonModalException : FdiException
    {
        public FdiAlreadyOpenedNonModalException()
            : base()
        {
        }

        public FdiAlreadyOpenedNonModalException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException so the original failure stays available to
        /// handlers.
        /// </summary>
        public FdiAlreadyOpenedNonModalException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FdiAlreadyOpenedNonModalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
