/*
 * Signals an already-opened modal condition as an FdiException, so handlers that catch
 * FdiException also catch it.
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
    public class FdiAlreadyOpenedModalException : FdiException
    {
        public FdiAlreadyOpenedModalException()
            : base()
        {
        }

        public FdiAlreadyOpenedModalException(string message)
            : base(message)
        {
        }

        public FdiAlreadyOpenedModalException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used when deserializing. The class adds no fields, so only the base Exception state is
        /// restored.
        /// </summary>
        protected FdiAlreadyOpenedModalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
