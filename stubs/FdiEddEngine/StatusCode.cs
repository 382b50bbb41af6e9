// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI):
// the status of an engine error. Members are added as callers need them.
namespace Fdi.DeviceModelServices.Managed
{
    public enum StatusCode
    {
        Good = 0,
        Failed,
        ErrorGeneral,
        UnspecificError,
        Dms_ERR_Exception,
        FdiAlreadyLocked,
        FdiInvalidNode,
        FdiInvalidState,
        FdiInvalidSubscriptionId,
        FdiTimeout,
        FdiTooManySubscriptions,
        FdiTooManyOperations,
        FdiNotSupported,
        FdiFileTransferInProgress,
        FdiUserCancel,
        FdiNotReadable,
        FdiNotWritable,
        FdiTypeMismatch,
        FdiUnexpectedError,
        FdiMaxAgeInvalid,
        FdiNothingToDo,
    }
}
