/*
 * Reports that the object stack holding sequence local variables no longer has the expected
 * contents. All constructors fix the classification to Error. The parameterless and
 * inner-exception forms use the default message, while the string forms let the caller describe
 * the corruption.
 */
using System;
using System.Runtime.Serialization;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{
    /// <summary>
    /// Represents exception that is raised when the internal objects stack is corrupted.
    /// </summary>
    [Serializable]
    internal sealed class CorruptedObjectsStackException : BrinoLinException
    {
        private const string ExceptionMessage = "The objects stack is corrupted.";
        private const ExceptionClassification ExceptionClass = ExceptionClassification.Error;

        //-------- constructors --------
        public CorruptedObjectsStackException() : base(ExceptionClass, ExceptionMessage) { }
        /// <summary>
        /// Keeps the default message and attaches the underlying cause.
        /// </summary>
        public CorruptedObjectsStackException(Exception innerException) : base(ExceptionClass, ExceptionMessage, innerException) { }
        public CorruptedObjectsStackException(string message) : base(ExceptionClass, message) { }
        public CorruptedObjectsStackException(string message, Exception innerException) : base(ExceptionClass, message, innerException) { }
        /// <summary>
        /// Called by the runtime on deserialization. It adds no state beyond the base class.
        /// </summary>
        private CorruptedObjectsStackException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
