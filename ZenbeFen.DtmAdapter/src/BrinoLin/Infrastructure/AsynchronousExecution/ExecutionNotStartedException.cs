/*
 * Raised when a sequence is driven without being started through CoRoutine.ExecuteSequence. All
 * constructors pass the fixed Error classification to BrinoLinException. The parameterless and
 * inner-exception forms use the default message naming the required start function.
 */
using System;
using System.Runtime.Serialization;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{
    /// <summary>
    /// Represents exception that is raised when execution has not been started yet.
    /// </summary>
    [Serializable]
    internal sealed class ExecutionNotStartedException: BrinoLinException
    {
        private const string ExceptionMessage = "The execution of sequence cannot be started in this way. Please start the execution with CoRoutine.ExecuteSequence function.";
        private const ExceptionClassification ExceptionClass = ExceptionClassification.Error;

        //-------- constructors --------
        public ExecutionNotStartedException() : base(ExceptionClass, ExceptionMessage) { }
        public ExecutionNotStartedException(Exception innerException) : base(ExceptionClass, ExceptionMessage, innerException) { }
        /// <summary>
        /// A custom message drops the default hint but keeps the Error classification.
        /// </summary>
        public ExecutionNotStartedException(string message) : base(ExceptionClass, message) { }
        public ExecutionNotStartedException(string message, Exception innerException) : base(ExceptionClass, message, innerException) { }
        /// <summary>
        /// Used only by the runtime to rebuild the exception during deserialization.
        /// </summary>
        private ExecutionNotStartedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
