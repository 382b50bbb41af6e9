/*
 * Adapts two delegates to the ICallback interface. Each outcome is forwarded to its matching
 * delegate together with the call identifier.
 */
namespace ZenbeFen.FdiDtm.FdiLayer
{
    using System;
    using Fdi.DeviceModelServices.Managed;
    using Fdi.DeviceModelServices.Managed.Errors;

    public class FdiDeviceModelServiceCallback<T> : ICallback<T>
    {
        public FdiDeviceModelServiceCallback(Action<CallIdentifier, T> onFinished, Action<CallIdentifier, Error> onFailed)
        {
            this.onFinished = onFinished;
            this.onFailed = onFailed;
        }

        private readonly Action<CallIdentifier, T> onFinished;
        private readonly Action<CallIdentifier, Error> onFailed;

        public void OnFailed(CallIdentifier callIdentifier, Error error)
        {
            // A null delegate is allowed: the failure is then silently dropped instead of throwing
            // a NullReferenceException.
            if (this.onFailed != null)
            {
                this.onFailed(callIdentifier, error);
            }
        }

        public void OnFinished(CallIdentifier callIdentifier, T result)
        {
            // The same null tolerance applies to success, so callers may pass only the handler
            // they care about.
            if (this.onFinished != null)
            {
                this.onFinished(callIdentifier, result);
            }
        }
    }
}
