using System;
using System.Diagnostics.CodeAnalysis;
using ZenbeFen.FdiDtm.DatasetManagement;

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
  /// <summary>
  /// Pairs the context a device lock was taken for with the transaction monitor that belongs to it.
  /// Both are fixed at construction.
  /// </summary>
  internal sealed class DeviceLock
  {
    public DeviceLock(DeviceLockContext context, IDatasetTransactionMonitor transactionMonitor)
    {
      DeviceLockContext = context;
      TransactionMonitor = transactionMonitor;
    }

    /// <summary>
    /// True only for the DirectAccess context. Every other context counts as a non-direct lock.
    /// </summary>
    public bool IsDirectAccessLock => DeviceLockContext == DeviceLockContext.DirectAccess;

    public DeviceLockContext DeviceLockContext { get; }

    public IDatasetTransactionMonitor TransactionMonitor { get; }
  }

  /// <summary>
  /// Marker type that is never instantiated. Its private constructor only ties a call's result type
  /// to TResult at compile time.
  /// </summary>
  internal sealed class DmsResult<TResult>
  {
    [SuppressMessage("Style", "IDE0060", Justification = "This is designed for overstrict compiler safety.")]
    private DmsResult(TResult dmsCallResultType){ } // parameter unused for compile safety; used for compile checking that all DMS methods return a result here
  }

  /// <summary>
  /// Two-type form of the marker, for calls that have both a direct result and a callback result.
  /// </summary>
  internal sealed class DmsResult<TResult, TCallbackResult>
  {
    [SuppressMessage("Style", "IDE0060", Justification = "This is designed for overstrict compiler safety.")]
    private DmsResult(TResult dmsCallResultType, TCallbackResult dmsCallbackResultType){ } // parameter unused for compile safety; used for compile checking that all DMS methods return a result here
  }

  internal static class DmsResult
  {
    /// <summary>
    /// Always returns null. Only the type argument carries meaning.
    /// </summary>
    public static DmsResult<TResult> Type<TResult>() => null;

    public static DmsResult<TResult, TCallbackResult> Type<TResult, TCallbackResult>() => null;
  }

}
