namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
    using DTMStateMachine = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
    using static ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtCommunicationDataContainer.Outgoing;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
    using global::Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

    #region Definition
	/// <summary>
    /// Filter for connection.
    /// If the DTM receives a second ConnectRequest while it's still online, it disconnects and reconnects.
    /// This filter stops this kind of reconnect, when ConnectRequest are sent unexpectedly (e.g. while the frame application is loading).
	/// </summary>
    internal sealed class DisableReconnect : SimpleFilterBase
    {
        #region Fields
        /// <summary>
        /// Rule for allowing a ConnectRequest call.
        /// It is set to true after a SetCommunicationRequest call, only after this signal a ConnectRequest is valid.
        /// </summary>
        private bool _connectRequestAllowed;
        #endregion

        #region Constructor
        /// <summary>
        /// DisableReconnect constructor.
        /// </summary>
        /// <param name="env">Environment.</param>
        /// <param name="invariantFrameName">Invariant frame name.</param>
        /// <param name="frameVersion">Frame version.</param>
        public DisableReconnect(IDtmAdapterEnvironment env, string invariantFrameName, System.Version frameVersion)
            : base(env, invariantFrameName, frameVersion, "FDTSignals.IFdtCommunication.Outgoing.ConnectRequest.Request")
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Incoming SetCommunication allows exactly one later ConnectRequest.
        /// </summary>
        protected override object ExecuteInternal(CallRuntimeInformation syncCall)
        {
            // A new SetCommunication resets the permission, even if an earlier one was never used.
            if (syncCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IDtm.SetCommunication.Request)
            {
                Log.Notice(this, "Communication is reset; the next ConnectRequest call won't be blocked.");
                _connectRequestAllowed = true;
            }
            return base.ExecuteInternal(syncCall);
        }

        /// <summary>
        /// The flag starts false, so any ConnectRequest before the first SetCommunication is
        /// rejected.
        /// </summary>
        protected override CallRuntimeInformation ExecuteRequest(ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
        {
            if (requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IFdtCommunication.Outgoing.ConnectRequest.Request)
            {
                if (_connectRequestAllowed)
                {
                    Log.Warn(this, "Only the first ConnectRequest call after a communication reset is performed.");
                    // The first request uses up the permission, so a second ConnectRequest while
                    // online is rejected.
                    _connectRequestAllowed = false;
                }
                else
                {
                    Log.Notice(this, "Rejecting FDTSignals.IFdtCommunication.Outgoing.ConnectRequest.Request");

                    // The caller gets a normal success response with a false result rather than an
                    // error.
                    var response = new ConnectRequest.Response(false);
                    // The response is sent here because the call will not reach the DTM.
                    ProvidedClient.ExecuteResponse(requestId, BrinoLinException.Success, requestCall.CreateResponse(new object[] { response }));
                    // A null return stops the call from being passed on.
                    requestCall = null;
                }
            }
            return requestCall;
        }
        #endregion
    }
    #endregion
}
