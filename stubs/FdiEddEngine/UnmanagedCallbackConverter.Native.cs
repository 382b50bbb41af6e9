// Stands in for the native (C++/CLI) half of the EDD engine's UnmanagedCallbackConverter<T>: passes
// a call's outcome on to the native receiver and frees that receiver.
using System;
using System.Runtime.InteropServices;

namespace Fdi.DeviceModelServices.Managed
{
    public partial class UnmanagedCallbackConverter<T>
    {
        public unsafe void OnFinished(CallIdentifier callIdentifier, T result)
        {
            _callbackDelegator->Finished(_callbackDelegator, callIdentifier, _converterFunction(result));
        }

        public unsafe void OnFailed(CallIdentifier callIdentifier, Errors.Error error)
        {
            _callbackDelegator->Failed(_callbackDelegator, callIdentifier, error);
        }

        /// <summary>
        /// Frees the native receiver (allocated with Marshal.AllocHGlobal); a second call does nothing.
        /// </summary>
        private unsafe void Delete()
        {
            Marshal.FreeHGlobal((IntPtr)_callbackDelegator);
            _callbackDelegator = null;
        }
    }
}
