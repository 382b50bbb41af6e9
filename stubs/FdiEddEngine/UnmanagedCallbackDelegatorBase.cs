// Stands in for the EDD engine's native C++ class UnmanagedCallbackDelegatorBase: the engine-side
// receiver of a call's outcome, which UnmanagedCallbackConverter<T> feeds. Here a block of
// unmanaged memory holding the receiver's two entry points.
namespace Fdi.DeviceModelServices.Managed
{
    public unsafe struct UnmanagedCallbackDelegatorBase
    {
        /// <summary>Takes the result already converted to its native form.</summary>
        public delegate*<UnmanagedCallbackDelegatorBase*, CallIdentifier, void*, void> Finished;

        public delegate*<UnmanagedCallbackDelegatorBase*, CallIdentifier, Errors.Error, void> Failed;
    }
}
