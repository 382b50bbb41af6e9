// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI): the communication
// error the engine gets with a transaction response, and the protocols the engine communicates with.
namespace Fdi.DeviceModelServices.Managed.Communication
{
    public enum CommunicationProtocol
    {
        Unknown,
        Hart,
        Profibus,
        Profinet,
    }

    public enum CommunicationErrors
    {
        NoError,
        NotSupported,
        Rejected,
        Incomplete,
        Canceled,
        Failed,
        BadFrameFormat,
        NoDevice,
        DeviceBusy,
        AccessLocked,
    }

    public class CommunicationError
    {
        private readonly CommunicationErrors _Error;
        private readonly string _ErrorCode;
        private readonly string _ErrorDescriptor;

        public CommunicationError(CommunicationErrors error, string errorCode, string errorDescriptor)
        {
            _Error = error;
            _ErrorCode = errorCode;
            _ErrorDescriptor = errorDescriptor;
        }

        public CommunicationErrors GetError() => _Error;

        public string GetErrorCode() => _ErrorCode;

        public string GetErrorDescriptor() => _ErrorDescriptor;
    }
}
