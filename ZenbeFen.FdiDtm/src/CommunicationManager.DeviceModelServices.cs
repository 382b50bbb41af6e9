using System;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using Fdi.DeviceModelServices.Managed;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace ZenbeFen.FdiDtm
{
    /// <summary>
    /// The communication manager's side towards the device model services: enabling and disabling their device
    /// communication, their up/download, the health status read and the persistence after an upload.
    /// </summary>
    partial class CommunicationManager
    {
        /// <summary>Hands the DTM's device communication to the services; IsDmsStarted follows when they accept it.</summary>
        private DtmOperation BeginStartDmsCommunication()
        {
            var deviceCommunication = IoC.GetInstance<IDeviceCommunication>();
            var operation = DeviceModelManager.StartDmsCall(ExG.DeviceModelServices.StartStopCommunication, Dms.StartEnableCommunication, deviceCommunication);
            operation.ContinueWith(OnStartDmsCommunicationCompleted);
            return operation;
        }

        /// <summary>Takes the device communication from the services again.</summary>
        private void BeginStopDmsCommunication(DisableReason disableReason)
        {
            IsDmsStarted = false;
            DeviceModelManager.StartDmsCall(ExG.DeviceModelServices.StartStopCommunication, Dms.StartDisableCommunication).ContinueWith((operation, _) =>
            {
                if (!operation.TryGetResult(out Exception exception))
                {
                    Logger.LogError(this, exception, $"Dms.StartDisableCommunication failed ({disableReason})");
                }
            });
        }

        /// <summary>Runs the device's health-status method online and turns its result into the FDT device status.</summary>
        private DtmOperation<DeviceStatus> StartReadDeviceStatus()
        {
            return DeviceModelManager.StartDmsCall(ExG.DeviceModelServices.Comm, Dms.StartInvokeAction, DmsResult.Type<DeviceStatus, Value>(),
                EditContext.OnlineRoot, GetHealthStatusMethodNodePath, ToDeviceStatus);
        }

        /// <summary>
        /// The health-status byte: 0 is a good device; otherwise the lowest set bit tells the NE 107 state
        /// (bit 0 failure, bit 1 function check, bit 2 out of specification, bit 3 maintenance required).
        /// </summary>
        private static DeviceStatus ToDeviceStatus(Value value)
        {
            var health = Convert.ToByte(value.GetObject(), System.Globalization.CultureInfo.InvariantCulture);
            StatusFlag flag;
            if ((health & 0x01) != 0) flag = StatusFlag.Failure;
            else if ((health & 0x02) != 0) flag = StatusFlag.FunctionCheck;
            else if ((health & 0x04) != 0) flag = StatusFlag.OutOfSpecification;
            else if ((health & 0x08) != 0) flag = StatusFlag.MaintenanceRequired;
            else flag = StatusFlag.Good;
            return new DeviceStatus { StatusFlag = flag };
        }

        /// <summary>Step 5 of an upload or download: after a successful upload the new offline values are kept in the dataset.</summary>
        private void UpdatePersistence<TDmsOperationResult>(ManualDtmOperation context, TransferDeviceDataSequenceSettings<TDmsOperationResult> settings, DtmOperation<UploadDownloadResult> dmsTransferDataOperation)
        {
            try
            {
                if (settings.PersistenceEditContext == EditContext.OfflineRoot
                    && dmsTransferDataOperation.GetResultOrDefault(UploadDownloadResult.Failed) != UploadDownloadResult.Failed)
                {
                    DeviceModelManager.UpdateOfflinePersistence();
                }
                context.SetCompletedWithStateWorkaround();
            }
            catch (Exception exception)
            {
                Logger.LogError(this, exception, "Updating the persistence failed");
                context.SetException(exception);
            }
        }

        /// <summary>Starts an up- or download of the services as an operation of this instance.</summary>
        internal ManualDtmOperation<TResult> StartDmsTransfer<TResult>(Action<CallIdentifier, IUpDownloadDialog, ICallback<TResult>> startCall, IUpDownloadDialog dialog)
        {
            return DeviceModelManager.StartDmsCall(ExG.DeviceModelServices.Comm, startCall, DmsResult.Type<TResult>(), dialog);
        }

        /// <summary>Gives the operation back as it is (keeps code analysis from flagging the dropped result).</summary>
        private static ManualDtmOperation<TResult> JustForAnalyzerGetResult<TResult>(ManualDtmOperation<TResult> operation) => operation;
    }
}
