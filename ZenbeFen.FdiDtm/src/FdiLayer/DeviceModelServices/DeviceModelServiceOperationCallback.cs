/*
 * Bridges managed device model service callbacks to manual DTM operations. Each class wraps an
 * operation and completes it when the service calls back. A failure is converted to an FDI
 * exception and set on the operation. A success sets the result, first converting it when a
 * converter is supplied, or completes the operation when there is no result. Each wrapped
 * operation is expected to be completed once, by whichever callback arrives.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices
{
  using Fdi.DeviceModelServices.Managed;
  using Fdi.DeviceModelServices.Managed.Errors;
  using FdiLayer.Extensions;
  using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
  using System;

  using ZenbeFen.FdiDtm.Core.Extensions;

  /// <summary>
  /// Passes the service's result straight through, so the callback type and the operation's result
  /// type are the same T.
  /// </summary>
  internal class DeviceModelServiceOperationCallback<T> : ICallback<T>
  {
    private readonly ManualDtmOperation<T> _Operation;

    public DeviceModelServiceOperationCallback( ManualDtmOperation<T> operation )
    {
      _Operation = operation;
    }

    public void OnFailed( CallIdentifier callIdentifier , Error error )
    {
      // The managed Error is converted with ToFdiException so that awaiting code sees an FDI
      // exception type rather than the service error object.
      _Operation.SetException(error.ToFdiException());
    }

    public void OnFinished( CallIdentifier callIdentifier , T result )
    {
      _Operation.SetResult(result);
    }
  }

  /// <summary>
  /// Used when the service returns TCallback but the operation must yield T. The supplied function
  /// converts the value at completion time.
  /// </summary>
  internal class DeviceModelServiceOperationCallback<T, TCallback> : ICallback<TCallback>
  {
    private readonly ManualDtmOperation<T> _Operation;
    private readonly Func<TCallback, T> _ConvertResult;

    public DeviceModelServiceOperationCallback( ManualDtmOperation<T> operation, Func<TCallback, T> convertResult )
    {
      _Operation = operation;
      _ConvertResult = convertResult;
    }

    public void OnFailed( CallIdentifier callIdentifier, Error error )
    {
      _Operation.SetException( error.ToFdiException() );
    }

    public void OnFinished( CallIdentifier callIdentifier, TCallback result )
    {
      try
      {
        // If the conversion throws, the exception is set on the operation instead of escaping into
        // the service's callback thread. This keeps the operation from staying pending.
        _Operation.SetResult( _ConvertResult.Invoke( result ) );
      }
#pragma warning disable CA1031 // Do not catch general exception types
      catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
      {
        _Operation.SetException( ex );
      }
    }
  }
 
  /// <summary>
  /// Variant for calls with no result value: a failure sets the exception, and success completes
  /// the operation without a result.
  /// </summary>
  internal class DeviceModelServiceOperationCallback : ICallback<VoidResult>
  {
    private readonly ManualDtmOperation _Operation;

    public DeviceModelServiceOperationCallback( ManualDtmOperation operation )
    {
      _Operation = operation;
    }

    public void OnFailed( CallIdentifier callIdentifier , Error error )
    {
      _Operation.SetException( error.ToFdiException() );
    }

    public void OnFinished( CallIdentifier callIdentifier , VoidResult result )
    {
      // There is a bug in the current host implementation that prevents the host from resuming the workflow 
      // transaction. As a workaround until that bug is fixed we need to supply an empty async completion callback
      // to the operation.
      _Operation.SetCompletedWithStateWorkaround();
    }
  }
}
