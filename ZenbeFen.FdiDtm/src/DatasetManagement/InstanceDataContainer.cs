/*
 * Reports to the frame whether the DTM has modified the instance data, and answers every request
 * for single data items with an empty info or an exception. The DTM sets the state through the
 * explicit IDtmInstanceData.SetModifiedInDtm, the frame reads it through ModifiedInDtm, and
 * ModifiedInDtmChanged fires only when the value really changes. Release drops all subscribers
 * before the base class releases.
 */
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.Infrastructure.LightInject;

using Fdt;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.DataAccess;

namespace ZenbeFen.FdiDtm.DatasetManagement
{
    /// <summary>
    /// The instance data of the DTM as the frame sees it (FDT IInstanceData): whether the data set was modified
    /// in the DTM. Like the device data it offers no single data items; parameters are reached through the
    /// device model.
    /// </summary>
    internal sealed class InstanceDataContainer : DataContainer, IDtmInstanceData
    {
        /// <summary>
        /// Starts at ModificationInDtm.Default and is changed in this class only by
        /// SetModifiedInDtm.
        /// </summary>
        private ModificationInDtm _ModifiedInDtm;

        public InstanceDataContainer([Inject] IDtmEnvironment environment)
            : base(environment)
        {
            _ModifiedInDtm = ModificationInDtm.Default;
        }

        protected override DtmOperationExecutionGroup ReadWriteSyncExG => ExG.Dataset.InstanceDataReadWriteSync;

        protected override void GetDataInfo(ManualDtmOperation<DataInfo> context, DtmOperationCancellationToken cancellationToken, IProgressConnector progressConnector)
        {
            // An empty DataInfo tells the frame that there are no data items to ask for.
            context.SetResult(new DataInfo());
        }

        protected override void Read(FdtList<ReadRequest> readRequests, ManualDtmOperation<FdtList<ResponseInfo>> context, DtmOperationCancellationToken cancellationToken, ProgressConnector<FdtList<ResponseInfo>> progressConnector)
        {
            // Every read fails, whatever is requested, because the container exposes no data
            // items.
            throw new FdtInvalidDataObjectException("Specified data items not exists.");
        }

        protected override void Write(FdtList<WriteRequest> writeRequests, ManualDtmOperation<FdtList<ResponseInfo>> context, DtmOperationCancellationToken cancellationToken, ProgressConnector<FdtList<ResponseInfo>> progressConnector)
        {
            // Every write fails for the same reason as Read.
            throw new FdtInvalidDataObjectException("Specified data items not exists.");
        }

        public override void Release()
        {
            // Clearing the events before base.Release means the released container no longer
            // references the frame's handlers.
            ModifiedInDtmChanged = null;
            DataValueChanged = null;
            base.Release();
        }

        void IDtmInstanceData.SetModifiedInDtm(ModificationInDtm modificationInDtm)
        {
            // Setting the current value again is a no-op, so no event fires for it; for example,
            // setting Default twice after construction raises nothing.
            if (_ModifiedInDtm != modificationInDtm)
            {
                _ModifiedInDtm = modificationInDtm;
                // Subscribers receive the DTM system tag, so they can tell which instance changed.
                ModifiedInDtmChanged?.Invoke(DtmComponent.RuntimeInformation.DtmSystemTag, modificationInDtm);
            }
        }

        public ModificationInDtm ModifiedInDtm => _ModifiedInDtm;

        public event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged;

        public event DataInfoChangedEventHandler DataValueChanged;
    }
}
