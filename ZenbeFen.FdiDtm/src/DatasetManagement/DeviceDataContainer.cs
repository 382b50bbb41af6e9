/*
 * Provides the device-data container. It reports an empty DataInfo and rejects every Read and
 * Write with FdtInvalidDataObjectException, both running in the DeviceDataReadWriteSync group. It
 * also tracks a ModificationInDevice value set through IDtmDeviceData and raises
 * ModifiedInDeviceChanged when that value changes. The event's bool tells whether the new value is
 * ModifiedOnline.
 */
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.InfrastructureServices;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.Infrastructure;
using ZenbeFen.Infrastructure.LightInject;

using Fdt;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.DataAccess;

namespace ZenbeFen.FdiDtm.DatasetManagement
{
    internal sealed class DeviceDataContainer : DataContainer, IDtmDeviceData
    {
        #region Fields

        /// <summary>
        /// Starts as None and changes only through IDtmDeviceData.SetModifiedInDevice.
        /// </summary>
        private ModificationInDevice _ModifiedInDevice;

        #endregion

        #region Constructor

        public DeviceDataContainer([Inject] IDtmEnvironment environment)
            : base(environment)
        {
            _ModifiedInDevice = ModificationInDevice.None;
        }

        #endregion

        #region Properties

        protected override DtmOperationExecutionGroup ReadWriteSyncExG
        {
            get { return ExG.Dataset.DeviceDataReadWriteSync; }
        }

        #endregion

        #region Methods

        protected override void GetDataInfo(ManualDtmOperation<DataInfo> context, DtmOperationCancellationToken cancellationToken, IProgressConnector progressConnector)
        {
            // Completes the operation at once with an empty DataInfo.
            context.SetResult(new DataInfo());
        }

        protected override void Read(FdtList<ReadRequest> readRequests, ManualDtmOperation<FdtList<ResponseInfo>> context, DtmOperationCancellationToken cancellationToken, ProgressConnector<FdtList<ResponseInfo>> progressConnector)
        {
            // Every request list is rejected, an empty one included, because this container
            // exposes no readable items.
            throw new FdtInvalidDataObjectException("Specified data items not exists.");
        }

        protected override void Write(FdtList<WriteRequest> writeRequests, ManualDtmOperation<FdtList<ResponseInfo>> context, DtmOperationCancellationToken cancellationToken, ProgressConnector<FdtList<ResponseInfo>> progressConnector)
        {
            // Writes are rejected in the same way as reads.
            throw new FdtInvalidDataObjectException("Specified data items not exists.");
        }

        public override void Release()
        {
            // Clears the device-modification subscribers before the base Release, which also
            // clears the DataInfoChanged subscribers.
            ModifiedInDeviceChanged = null;

            base.Release();
        }

        #endregion

        #region Implementation of IDtmDeviceData

        /// <summary>
        /// Only a real change raises the event. Example: None to ModifiedOnline raises it with
        /// true, and ModifiedOnline back to None raises it with false.
        /// </summary>
        void IDtmDeviceData.SetModifiedInDevice(ModificationInDevice modificationInDevice)
        {
            if (_ModifiedInDevice != modificationInDevice)
            {
                _ModifiedInDevice = modificationInDevice;
                OnModifiedInDeviceChanged(modificationInDevice == ModificationInDevice.ModifiedOnline);
            }
        }

        #endregion

        #region Implementation of IDeviceData

        public ModificationInDevice ModifiedInDevice => _ModifiedInDevice;

        #endregion 

        #region Events

        public event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged;

        private void OnModifiedInDeviceChanged(bool modifiedOnline)
        {
            // The sender is the DTM system tag, the same one DataContainer uses for
            // DataInfoChanged.
            ModifiedInDeviceChanged?.Invoke(DtmComponent.RuntimeInformation.DtmSystemTag, modifiedOnline);
        }

        #endregion
    }
}
