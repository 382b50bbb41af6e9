/*
 * Serves as the general Error-classified exception for failures while a sequence function runs.
 * Each public constructor forwards the fixed classification, and either the default message or the
 * caller's message, to BrinoLinException.
 */
using System;
using System.Runtime.Serialization;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution {
  /// <summary>
  /// Represents base exception for co-routines.
  /// </summary>
  [Serializable]
  internal sealed class CoRoutineException : BrinoLinException {

    private const string ExceptionMessage = "An error during execution of sequence function occurred.";
    private const ExceptionClassification ExceptionClass = ExceptionClassification.Error;

    //-------- constructors --------
    public CoRoutineException() : base(ExceptionClass, ExceptionMessage) { }
    /// <summary>
    /// Wraps the failure thrown inside the sequence function as the inner exception and keeps the
    /// default message.
    /// </summary>
    public CoRoutineException(Exception innerException) : base(ExceptionClass, ExceptionMessage, innerException) { }
    public CoRoutineException(string message) : base(ExceptionClass, message) { }
    public CoRoutineException(string message, Exception innerException) : base(ExceptionClass, message, innerException) { }
    /// <summary>
    /// Deserialization constructor. It adds no fields, so the base restores everything.
    /// </summary>
    private CoRoutineException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
