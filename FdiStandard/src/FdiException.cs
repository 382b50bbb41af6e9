using System;
using System.Runtime.Serialization;

namespace Fdi
{
    /// <summary>
    /// Stk: New requirement
    /// base class for exceptions that can occur when invoking FDI methods.
    /// Exceptions thrown within the methods defined in FDI are these or 
    /// a class derived from these.
    /// </summary>
    [Serializable]
    public class FdiException : Exception
    {
        /// <summary>
        /// Base of the exception family; every derived type repeats these four constructors so each
        /// can be created with a message, wrapped around a cause, or deserialized.
        /// </summary>
        public FdiException() 
            : base() 
        {
        }

        public FdiException(string message) 
            : base(message) 
        {
        }

        public FdiException(string message, Exception innerException) 
            : base(message, innerException) 
        {
        }

        /// <summary>
        /// This constructor is needed so the exception can be rebuilt when it is serialized, for
        /// example when crossing an application domain.
        /// </summary>
        protected FdiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Stk: New requirement
    /// raised when an error occurs in FDI
    /// </summary>
    [Serializable]
    public class FdiUnexpectedErrorException : FdiException
    {
        /// <summary>
        /// Carries no state beyond the message and inner exception, so the base serialization
        /// constructor is enough.
        /// </summary>
        public FdiUnexpectedErrorException()
            : base()
        {
        }

        public FdiUnexpectedErrorException(string message)
            : base(message)
        {
        }

        public FdiUnexpectedErrorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FdiUnexpectedErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Stk: New requirement
    /// raised when maximum number of subscriptions is exceeded
    /// </summary>
    [Serializable]
    public class FdiTooManySubscriptionsException : FdiException
    {
        /// <summary>
        /// Signals that the maximum number of subscriptions is exceeded; it carries only a message
        /// and an optional cause.
        /// </summary>
        public FdiTooManySubscriptionsException()
            : base()
        {
        }

        public FdiTooManySubscriptionsException(string message)
            : base(message)
        {
        }

        public FdiTooManySubscriptionsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FdiTooManySubscriptionsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Stk: New requirement
    /// raises when verification of a datatype fails.
    /// </summary>
    [Serializable]
    public class VerifyException : Exception
    {
        /// <summary>
        /// Derives from Exception rather than FdiException, so handlers that catch FdiException do
        /// not catch verification failures.
        /// </summary>
        public VerifyException()
            : base()
        {
        }

        public VerifyException(string message)
            : base(message)
        {
        }

        public VerifyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected VerifyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
