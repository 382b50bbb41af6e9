namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System;
    using System.Collections.Generic;
    using ZenbeFen.FdiDtm.Common;
    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.FdiDtm.Data.Queries;
    using Fdt;
    using Fdt.Communication;
    using Fdt.Dtm;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.Network;
    using DtmOnlineState = Fdt.Dtm.OnlineState;

    /// <summary>
    /// One implementation per protocol kind, handed out by ICommunicationProtocolProviderFactory.
    /// </summary>
    internal interface ICommunicationProtocolProvider
    {
        BusCategoryList CreateBusCategories(IEnumerable<DbCommunicationInterface> communicationInterfaces);

        IEnumerable<int> GetDeviceRevisions(IDbDeviceType dbDeviceType);

        string GetDeviceIdentNumber(IDbDeviceType dbDeviceType);

        void PopulateDeviceIdentInfos(DeviceTypeConfiguration typeConfiguration, IDbDeviceType dbDeviceType);

        DtmNetworkData NetworkData { get; }

        ITransactionsConverter TransactionsConverter { get; }

        IProcessDataManager ProcessDataManager { get; }

        ConnectRequest NewConnectRequest(Guid dtmSystemTag);

        DisconnectRequest NewDisconnectRequest(Guid communicationReference);

        /// <summary>
        /// Results and completion are reported through dtmOperation. Progress goes to
        /// progressConnector.
        /// </summary>
        void HardwareScan(ManualDtmOperation<DeviceScanInfo> dtmOperation, DtmOperationCancellationToken cancellationToken, Guid protocolId, IProgressConnector progressConnector);

        DeviceTypeCheckResult GetDeviceTypeCheckResult(DeviceScanInfo deviceScanInfo);

        void GetPortInfo(ManualDtmOperation<PortInfo> dtmOperation);

        void SetOnlineState(bool isOnline);

        event ProcessDataChangedEventHandler ProcessDataChanged;

        ProcessDataInfo GetProcessDataInfo(Guid protocolId);

        void SetIoSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked);

        /// <summary>
        /// Allows to set the provider in switched and unused state. The preconditions are:
        /// - the provider was deactivated and closed
        /// - its activation and opening will be performed by following calls of the IHost interface 
        /// </summary>
        void Release();

        /// <summary>
        /// Returns the protocol category provided by the protocol provider.
        /// </summary>
        BusCategory ToBusCategory(Guid protocolId);

        /// <summary>
        /// Called when communication is unsuccessful and Retry is necessary.
        /// </summary>
        /// <param name="transactionResponse"></param>
        /// <param name="currentRetryIndex"></param>
        /// <param name="onFinished"></param>
        /// <param name="onRetry"></param>
        void RetryRequired(FdtList<TransactionResponse> transactionResponse, int currentRetryIndex, Action onFinished, RetryDelegate onRetry);

        /// <summary>
        /// Called when communication protocol or serial communication exception is occurred.
        /// </summary>
        /// <param name="ex">Exception</param>
        void CommunicationExceptionOccurred(Exception ex);

        /// <summary>
        /// Retrieve ui parameters from target bus master dtm
        /// </summary>
        List<UiParameterData> GetBusMasterParameters();

        /// <summary>
        /// Set target bus master dtm with parameter list
        /// </summary>
        void SetBusMasterParameters(List<UiParameterData> configuration);

        /// <summary>
        /// Get Device Type information
        /// </summary>
        /// <param name="deviceType">device identification</param>
        /// <returns>
        /// json string containing device type information.
        /// </returns>
        string GetDeviceTypeInfo(Guid deviceType);
    }
}
