/*
 * Holds a native callback delegator pointer and a function pointer that turns a T into a native
 * pointer; explicit disposal calls Delete and then suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;

namespace Fdi.DeviceModelServices.Managed
{
	public partial class UnmanagedCallbackConverter<T> : ICallback<T>, IDisposable
	{
		private unsafe delegate*<T, void*> _converterFunction;

		private unsafe UnmanagedCallbackDelegatorBase* _callbackDelegator;

		public unsafe UnmanagedCallbackConverter(UnmanagedCallbackDelegatorBase* callbackDelegator, void* converterFunction)
		{
			// The cast is unchecked, so the caller must pass a function taking a T and returning a
			// pointer.
			_converterFunction = (delegate*<T, void*>)converterFunction;
			_callbackDelegator = callbackDelegator;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Delete runs only on explicit disposal, never from a finalizer path.
			if (disposing)
			{
				Delete();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
