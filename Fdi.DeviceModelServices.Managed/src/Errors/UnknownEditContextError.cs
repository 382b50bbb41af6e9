/*
 * Error subtype that forwards its message and StatusCode unchanged to the base constructor.
 */
namespace Fdi.DeviceModelServices.Managed.Errors
{
    public class UnknownEditContextError : Error
    {
        public UnknownEditContextError(string message, StatusCode statusCode) : base(message, statusCode) { }
    }
}
