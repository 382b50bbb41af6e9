// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI):
// the receiver of an asynchronous engine call's outcome.
namespace Fdi.DeviceModelServices.Managed
{
    public interface ICallback<T>
    {
        void OnFinished(CallIdentifier callIdentifier, T result);

        void OnFailed(CallIdentifier callIdentifier, Errors.Error error);
    }
}
