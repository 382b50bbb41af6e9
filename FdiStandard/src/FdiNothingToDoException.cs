/*
 * Defines two FdiException subtypes, one for a nothing-to-do outcome and one for an invalid max
 * age. Each only forwards the standard constructors to FdiException and holds no state of its own.
 */
using System;
using System.Runtime.Serialization;

namespace Fdi
{
    /// <summary>
    /// Stk: New requirement
    /// </summary>
    [Serializable]
    public class FdiNothingToDoException : FdiException
    {
        public FdiNothingToDoException() 
            : base() 
        {
        }

        public FdiNothingToDoException(string message) 
            : base(message) 
        {
        }

        public FdiNothingToDoException(string message, Exception innerException) 
            : base(message, innerException) 
        {
        }

        /// <summary>
        /// Restores the base exception state when a serialized instance is read back.
        /// </summary>
        protected FdiNothingToDoException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0839
    /// </summary>
    [Serializable]
    public class FdiMaxAgeInvalidException : FdiException
    {
        /// <summary>
        /// Catching FdiException also catches this type, since it derives from FdiException rather
        /// than directly from Exception.
        /// </summary>
        public FdiMaxAgeInvalidException() 
            : base() 
        {
        }

        public FdiMaxAgeInvalidException(string message) 
            : base(message) 
        {
        }

        public FdiMaxAgeInvalidException(string message, Exception innerException) 
            : base(message, innerException) 
        {
        }

        protected FdiMaxAgeInvalidException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
