using System;
using System.Runtime.Serialization;

namespace Fdi
{
    /// <summary>
    /// Stk: Use cases
    /// Part of Stk: CR0843
    /// Represents the exception that is thrown when a node (e.g. Node Path) cannot be found in the node tree.
    /// </summary>
    [Serializable]
    public class FdiInvalidNodeException : FdiException
    {
        /// <summary>
        /// Thrown when a node, such as a node path, cannot be found; it carries no extra state.
        /// </summary>
        public FdiInvalidNodeException() 
            : base() 
        {
        }

        public FdiInvalidNodeException(string message) 
            : base(message) 
        {
        }

        public FdiInvalidNodeException(string message, Exception innerException) 
            : base(message, innerException) 
        {
        }

        protected FdiInvalidNodeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
