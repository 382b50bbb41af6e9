/*
 * Raised when a caller tries to continue a sequence whose execution has already ended. All
 * constructors fix the classification to Error. The default message tells the caller to start the
 * sequence again with CoRoutine.ExecuteSequence instead of resuming it.
 */
using System;
using System.Runtime.Serialization;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{
    /// <summary>
    /// Represents exception that is raised when execution was already finished.
    /// </summary>
    [Serializable]
    internal sealed class ExecutionFinishedException : BrinoLinException
    {
        private const string ExceptionMessage = "The execution of sequence was already finished. Please restart sequence with CoRoutine.ExecuteSequence function.";
        private const ExceptionClassification ExceptionClass = ExceptionClassification.Error;

        //-------- constructors --------
        public ExecutionFinishedException() : base(ExceptionClass, ExceptionMessage) { }
        /// <summary>
        /// Attaches a cause and keeps the default restart hint as the message.
        /// </summary>
        public ExecutionFinishedException(Exception innerException) : base(ExceptionClass, ExceptionMessage, innerException) { }
        public ExecutionFinishedException(string message) : base(ExceptionClass, message) { }
        public ExecutionFinishedException(string message, Exception innerException) : base(ExceptionClass, message, innerException) { }
        /// <summary>
        /// Deserialization constructor. It only forwards to the base.
        /// </summary>
        private ExecutionFinishedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
