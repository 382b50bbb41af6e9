using System;
using System.Runtime.Serialization;

namespace Fdi
{
    /// <summary>
    /// Represents the error returned from Frame when the
    /// subscribe called includes a subscription id that was not
    /// in the list returned by prior call to subscribe
    /// </summary>
    [Serializable]
    public class FdiInvalidSubscriptionIdException : FdiException
    {
        /// <summary>
        /// Thrown when a subscription id was not among those a prior subscribe call returned.
        /// </summary>
        public FdiInvalidSubscriptionIdException()
            : base()
        {
        }

        public FdiInvalidSubscriptionIdException(string message)
            : base(message)
        {
        }

        public FdiInvalidSubscriptionIdException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FdiInvalidSubscriptionIdException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
