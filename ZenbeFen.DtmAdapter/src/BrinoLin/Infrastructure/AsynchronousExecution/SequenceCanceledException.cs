/*
 * Raised after a sequence's execution has been aborted. Every constructor fixes the classification
 * to Error. The default message states that execution was cancelled, and the other forms add a
 * cause or replace the text.
 */
using System;
using System.Runtime.Serialization;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution {
  /// <summary>
  /// Represents a type of exception that is raised after aborting sequence execution.
  /// </summary>
  [Serializable]
  internal sealed class SequenceCanceledException : BrinoLinException {

    #region ########## class constants ##########

    private const string ExceptionMessage = "Sequence execution was cancelled.";
    private const ExceptionClassification ExceptionClass = ExceptionClassification.Error;

    #endregion

    #region ########## constructors ##########

    public SequenceCanceledException() : base(ExceptionClass, ExceptionMessage) { }
    /// <summary>
    /// Keeps the cancellation message and attaches the exception that led to the abort.
    /// </summary>
    public SequenceCanceledException(Exception innerException) : base(ExceptionClass, ExceptionMessage, innerException) { }
    public SequenceCanceledException(string message) : base(ExceptionClass, message) { }
    public SequenceCanceledException(string message, Exception innerException) 
      : base(ExceptionClass, message, innerException) { }
    /// <summary>
    /// Deserialization constructor. It forwards to the base and has no state of its own.
    /// </summary>
    private SequenceCanceledException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    #endregion
  }
}
