// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI):
// the error an engine call fails with; subclasses mark the kind of failure.
namespace Fdi.DeviceModelServices.Managed.Errors
{
    public class Error
    {
        public Error(string message, StatusCode statusCode)
        {
            Message = message;
            StatusCode = statusCode;
        }

        public Error(string message) : this(message, StatusCode.ErrorGeneral)
        {
        }

        public string Message { get; }

        public StatusCode StatusCode { get; }
    }
}
