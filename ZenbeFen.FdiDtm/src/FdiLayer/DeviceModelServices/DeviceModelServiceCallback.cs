/*
 * Adapts a pair of delegates to the managed ICallback interface, so a finished call invokes
 * onFinished and a failed call invokes onFailed with the call identifier. Either delegate may be
 * null, in which case that outcome is silently ignored.
 */
#nullable enable

namespace ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices;

using Fdi.DeviceModelServices.Managed;
using Fdi.DeviceModelServices.Managed.Errors;
using System;

public class DeviceModelServiceCallback<T> : ICallback<T>
{
  private readonly Action<CallIdentifier, T>? onFinished;
  private readonly Action<CallIdentifier, Error>? onFailed;

  public DeviceModelServiceCallback( Action<CallIdentifier, T>? onFinished, Action<CallIdentifier, Error>? onFailed )
  {
    this.onFinished = onFinished;
    this.onFailed = onFailed;
  }
  public void OnFailed( CallIdentifier callIdentifier, Error error )
  {
    this.onFailed?.Invoke( callIdentifier, error );
  }
  public void OnFinished( CallIdentifier callIdentifier, T result )
  {
    this.onFinished?.Invoke( callIdentifier, result );
  }
}
