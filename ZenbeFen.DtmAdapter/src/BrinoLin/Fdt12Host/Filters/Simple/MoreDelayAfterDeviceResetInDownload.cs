namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
    using DTMStateMachine = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
    using static ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtCommunicationDataContainer.Outgoing;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Text;
    using global::Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using System;
    using System.Threading;

    #region Definition
    /// <summary>
    /// Filter for connection.
    /// 
    /// Filter performs additional 60 sec delay during online Download.
    /// </summary>
    internal sealed class MoreDelayAfterDeviceResetInDownload : SimpleFilterBase
    {
        /// <summary>
        /// A gap of more than 10 sec between two download transactions counts as a device reset.
        /// </summary>
        private const int _DetectDeviceResetTimeoutSec = 10;
        private const int _AdditionalDelayAfterDeviceResetSec = 60;
        private bool _DownloadActive;
        private bool _IsProfibus;
        /// <summary>
        /// Restarted on DownloadRequest, on OnOnlineStateChanged and after every counted
        /// transaction.
        /// </summary>
        private DateTime _TimestampLastTransactionRequest;

        // Cound number of device responses to verify, that a device has performed a reset:
        // Connection has no bad quality, no BAD-Quality signals are received
        // but answers due to a pending DLL-reply timeout are received very late.
        private int _numDownloadTransactions;

        /// <summary>
        /// MoreDelayAfterDeviceResetInDownload constructor.
        /// </summary>
        public MoreDelayAfterDeviceResetInDownload(IDtmAdapterEnvironment env, string invariantFrameName, System.Version frameVersion)
            : base(env, invariantFrameName, frameVersion, "not used")
        {
            // Only Profibus connections are affected, because _IsProfibus is set from the last
            // ConnectRequest.
            Log.Warn(this, "Filter active for protocol Profibus. Additional Delay after device reset during download.");
            _DownloadActive = false;
            _IsProfibus = false;
        }

        protected override object ExecuteInternal(CallRuntimeInformation syncCall)
        {
            // An incoming DownloadRequest starts watching and resets the count and the timestamp.
            if (syncCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IDtmOnlineParameter.DownloadRequest.Request)
            {
                _DownloadActive = true;
                _TimestampLastTransactionRequest = DateTime.Now;
                _numDownloadTransactions = 0;
            }

            return base.ExecuteInternal(syncCall);
        }

        protected override CallRuntimeInformation ExecuteRequest(ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
        {
            // OUTGOING ConnectRequest
            if (requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IFdtCommunication.Outgoing.ConnectRequest.Request)
            {
                var param = requestCall.DestinationMethodParameters[0] as ConnectRequest.Request;
                // The protocol is taken from every ConnectRequest, so a later connect with another
                // protocol turns detection off.
                _IsProfibus = (param.ProtocolId.ToUpper() == "036D1499-387B-11D4-86E1-00E0987270B9");
            }

            // OUTGOING OnState changed
            if (requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IDtmEvents.OnOnlineStateChanged.Request)
            {
                // A change of online state restarts the count, so reconnect gaps are not taken as
                // resets.
                _TimestampLastTransactionRequest = DateTime.Now;
                _numDownloadTransactions = 0;
            }

            // OUTGOING OnDownloadFinished
            if (requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IDtmEvents.OnDownloadFinished.Request)
            {
                _DownloadActive = false;
            }

            // Only outgoing Profibus TransactionRequests during a download are counted and timed.
            if (_DownloadActive && _IsProfibus && requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IFdtCommunication.Outgoing.TransactionRequest.Request)
            {
                _numDownloadTransactions++;
                // The gap is only checked after more than 100 transactions, so slow early
                // transactions never cause a delay.
                if (_numDownloadTransactions > 100)
                {
                    // For example, a 12 sec gap after transaction 101 is more than 10 sec, which
                    // causes a 60 sec wait.
                    if ((DateTime.Now - _TimestampLastTransactionRequest).TotalSeconds > _DetectDeviceResetTimeoutSec)
                    {
                        // Filter works on the outgoing signal path.
                        // So only access to the not editable, not restricted Outgoing "queue".
                        Log.Warn(this, "Detect device reset -- delay next transaction for further " + _AdditionalDelayAfterDeviceResetSec + "sec");
                        Thread.Sleep(_AdditionalDelayAfterDeviceResetSec * 1000);
                        // After the wait, another 100 transactions are needed before the next
                        // delay can happen.
                        _numDownloadTransactions = 0;
                    }
                }
                // Updated after any wait, so the sleep itself is not counted as the next gap.
                _TimestampLastTransactionRequest = DateTime.Now;
            }
            return requestCall;
        }
    }
    #endregion
}
