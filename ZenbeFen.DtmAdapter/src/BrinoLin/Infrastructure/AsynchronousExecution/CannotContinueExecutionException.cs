/*
 * Signals an attempt to resume a sequence that was not suspended first. Every constructor passes
 * the fixed Error classification to BrinoLinException. The parameterless and inner-exception forms
 * supply the default message that tells the caller to use Yield() inside the sequence function.
 */
using System;
using System.Runtime.Serialization;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{
    /// <summary>
    /// Represents exception that is raised when caller performs sequence continuation
    /// in wrong state (when it is not suspended).
    /// </summary>
    [Serializable]
    internal sealed class CannotContinueExecutionException : BrinoLinException
    {
        private const string ExceptionMessage = "The execution of sequence cannot be continued because it was not suspended first. Please use Yield() call inside sequence execution function.";
        private const ExceptionClassification ExceptionClass = ExceptionClassification.Error;

        //-------- constructors --------
        public CannotContinueExecutionException() : base(ExceptionClass, ExceptionMessage) { }
        public CannotContinueExecutionException(Exception innerException) : base(ExceptionClass, ExceptionMessage, innerException) { }
        /// <summary>
        /// A caller-supplied message replaces the default text, but the classification stays Error.
        /// </summary>
        public CannotContinueExecutionException(string message) : base(ExceptionClass, message) { }
        public CannotContinueExecutionException(string message, Exception innerException) : base(ExceptionClass, message, innerException) { }
        /// <summary>
        /// The runtime uses this constructor when deserializing. It forwards to the base and adds
        /// no state of its own.
        /// </summary>
        private CannotContinueExecutionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
