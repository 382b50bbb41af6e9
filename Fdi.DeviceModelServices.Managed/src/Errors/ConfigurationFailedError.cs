/*
 * Error subtype whose constructor passes its message and StatusCode straight to Error.
 */
namespace Fdi.DeviceModelServices.Managed.Errors
{
    public class ConfigurationFailedError : Error
    {
        public ConfigurationFailedError(string message, StatusCode status) : base (message, status) { }
    }
}
