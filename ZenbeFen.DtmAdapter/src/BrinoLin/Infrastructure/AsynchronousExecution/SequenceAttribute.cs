using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution {
  /// <summary>
  /// Defines all CoRoutine and threading related attributes for sequence function.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Method)]
  internal sealed class SequenceAttribute : System.Attribute {
    #region ====== Constructors ======

    /// <summary>
    /// Creates a new default instance of this class.
    /// </summary>
    public SequenceAttribute() {
      // The condition is always false, so constructing this attribute, for example when it is read
      // through reflection, always fails with NotSupportedException.
      DesignByContract.DbC.Assert(this, false, typeof(NotSupportedException), "Please use CoRoutine Compiler utility in Post Build Step to enable CoRoutines support.");
    }
    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    public SequenceAttribute(SequenceSynchronizationType sequenceSynchronizationType) {
      // Same failure. The synchronization type argument is not stored.
      DesignByContract.DbC.Assert(this, false, typeof(NotSupportedException), "Please use CoRoutine Compiler utility in Post Build Step to enable CoRoutines support.");
    }
    #endregion // construcotrs
  } // class SequenceAttribute
} // namespace
