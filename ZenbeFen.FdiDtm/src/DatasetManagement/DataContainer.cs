/*
 * Provides a base for data containers that serve the asynchronous Begin/Cancel/End data-access
 * interface. Each Begin call starts a manual DTM operation in an execution group. That operation
 * calls one of the abstract GetDataInfo, Read or Write hooks, passing the operation context, a
 * cancellation token and a progress connector built from the caller's callback and state. A
 * subclass finishes the operation through the context, as DeviceDataContainer does with SetResult.
 * The End calls fetch the typed result from the IAsyncResult, and every Cancel call passes it to
 * DtmOperation.Cancel. GetDataInfo runs in ExG.Exec, while Read and Write share the group that the
 * subclass returns from ReadWriteSyncExG.
 */
using System;

using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.InfrastructureServices;
using ZenbeFen.FdiDtm.DeviceModelManagement;

using Fdt;
using Fdt.Datatypes;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.DataAccess;

namespace ZenbeFen.FdiDtm.DatasetManagement
{
    internal abstract class DataContainer : DtmServiceComponent, IData
    {
        /// <summary>
        /// Backing delegate for the explicitly implemented IData.DataInfoChanged event; its add and
        /// remove accessors further down route here, and Release sets it to null to drop every
        /// subscriber.
        /// </summary>
        private event DataInfoChangedEventHandler DataInfoChangedEventHandler;

        #region Constructor

        protected DataContainer(IDtmEnvironment environment)
            : base(environment)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Both Read and Write run in this one group, so a subclass picks which work its reads and
        /// writes are grouped with; GetDataInfo uses ExG.Exec instead.
        /// </summary>
        protected abstract DtmOperationExecutionGroup ReadWriteSyncExG { get; }

        #endregion

        #region Methods

        System.IAsyncResult IData.BeginGetDataInfo(ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            // The first argument names the operation, and the lambda builds a new
            // ProgressConnector that pairs the caller's progress callback with asyncState each
            // time it is invoked.
            return StartManual<DataInfo>("BeginGetDataInfo",
                ExG.Exec,
                (context, cancellationToken) => GetDataInfo(context, cancellationToken, new ProgressConnector(progress, asyncState)),
                callback,
                asyncState);
        }

        /// <summary>
        /// Cancel takes only the IAsyncResult, so the same static DtmOperation.Cancel serves all
        /// three operation kinds.
        /// </summary>
        void IData.CancelGetDataInfo(System.IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        /// <exception cref="System.Exception">A delegate callback throws an exception.</exception>
        DataInfo IData.EndGetDataInfo(System.IAsyncResult asyncResult)
        {
            // The type argument DataInfo matches the one given to StartManual in BeginGetDataInfo;
            // End must be typed the same way as the operation that was started.
            return DtmOperation<DataInfo>.End(asyncResult);
        }

        System.IAsyncResult IData.BeginRead(FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, System.AsyncCallback callback, object asyncState)
        {
            // Read uses a typed ProgressConnector so that progress can carry partial
            // FdtList<ResponseInfo> results back to the caller.
            return StartManual<FdtList<ResponseInfo>>("BeginRead",
                ReadWriteSyncExG,
                (context, cancellationToken) => Read(readRequests, context, cancellationToken, new ProgressConnector<FdtList<ResponseInfo>>(progress, asyncState)),
                callback,
                asyncState);
        }

        void IData.CancelRead(System.IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        /// <exception cref="System.Exception">A delegate callback throws an exception.</exception>
        FdtList<ResponseInfo> IData.EndRead(System.IAsyncResult asyncResult)
        {
            return DtmOperation<FdtList<ResponseInfo>>.End(asyncResult);
        }

        System.IAsyncResult IData.BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, System.AsyncCallback callback, object asyncState)
        {
            // Write runs in the same ReadWriteSyncExG group as Read and reports progress with the
            // same result type.
            return StartManual<FdtList<ResponseInfo>>("BeginWrite",
                ReadWriteSyncExG,
                (context, cancellationToken) => Write(writeRequests, context, cancellationToken, new ProgressConnector<FdtList<ResponseInfo>>(progress, asyncState)),
                callback,
                asyncState);
        }

        void IData.CancelWrite(System.IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        /// <exception cref="System.Exception">A delegate callback throws an exception.</exception>
        FdtList<ResponseInfo> IData.EndWrite(System.IAsyncResult asyncResult)
        {
            return DtmOperation<FdtList<ResponseInfo>>.End(asyncResult);
        }

        /// <summary>
        /// Raises DataInfoChanged with the DTM system tag as the sender and the ids whose
        /// accessible data changed.
        /// </summary>
        protected void OnDataInfoChanged(FdtList<IdReference> changedAccessbileData)
        {
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot cause a call on null.
            DataInfoChangedEventHandler dataInfoChanged = DataInfoChangedEventHandler;
            dataInfoChanged?.Invoke(DtmComponent.RuntimeInformation.DtmSystemTag, changedAccessbileData);
        }

        protected abstract void GetDataInfo(ManualDtmOperation<DataInfo> context, DtmOperationCancellationToken cancellationToken, IProgressConnector progressConnector);
        protected abstract void Read(FdtList<ReadRequest> readRequests, ManualDtmOperation<FdtList<ResponseInfo>> context, DtmOperationCancellationToken cancellationToken, ProgressConnector<FdtList<ResponseInfo>> progressConnector);
        protected abstract void Write(FdtList<WriteRequest> writeRequests, ManualDtmOperation<FdtList<ResponseInfo>> context, DtmOperationCancellationToken cancellationToken, ProgressConnector<FdtList<ResponseInfo>> progressConnector);

        /// <summary>
        /// Builds a ResponseInfo for one data id from a QualityInfo made of the indicator and limit
        /// state. ErrorInfo stays null only when both errorType and errorText are absent. Example:
        /// errorType null and errorText "x" give a DataAccessErrorInfo of type Unspecific with
        /// Descriptor "x".
        /// </summary>
        protected ResponseInfo NewResponseInfo(string dataId,
            DateTime timeStamp,
            QualityIndicator qualityIndicator,
            DataValue dataValue = null,
            LimitState limitState = LimitState.NotLimited,
            DataAccessError? errorType = null,
            string errorText = null)
        {
            var qualityInfo = new QualityInfo(qualityIndicator) { LimitState = limitState };
            var responseInfo = new ResponseInfo(dataId, DateTime.Now, qualityInfo)
                                    {
                                        DataValue = dataValue,
                                        ErrorInfo = (errorType == null && string.IsNullOrEmpty(errorText)) ? null : new DataAccessErrorInfo(errorType ?? DataAccessError.Unspecific) { Descriptor = errorText }
                                    };
            return responseInfo;
        }

        /// <summary>
        /// Clears the subscribers before the base release, so OnDataInfoChanged afterwards reaches
        /// no handler.
        /// </summary>
        public override void Release()
        {
            DataInfoChangedEventHandler = null;

            base.Release();
        }

        #endregion

        #region Events

        event DataInfoChangedEventHandler IData.DataInfoChanged
        {
            add { DataInfoChangedEventHandler += value; }

            remove { DataInfoChangedEventHandler -= value; }
        }

        #endregion
    }
}
