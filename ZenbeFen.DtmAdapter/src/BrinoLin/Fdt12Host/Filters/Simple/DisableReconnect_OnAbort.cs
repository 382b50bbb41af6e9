/*
 * Rejects outgoing connect requests with one fixed protocol id between an abort event and the next
 * communication reset. ExecuteInternal sets _ConnectionAborted on OnAbort and clears it on
 * SetCommunication before deferring to the base filter. ExecuteRequest checks each ConnectRequest.
 * While the flag is set and the id matches, the filter answers the request itself with a negative
 * connect response and returns null. Rejecting a request does not clear the flag, so each matching
 * connect is refused until SetCommunication arrives.
 */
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
    /// After a hardware break (OnAbort) HART ConnectRequest calls are rejected
    /// until communication is reset by SetCommunication.
	/// </summary>
    internal sealed class DisableReconnect_OnAbort : SimpleFilterBase
    {
        #region Fields
        /// <summary>
        /// Shared between the two overrides: ExecuteInternal writes it, and ExecuteRequest reads
        /// it.
        /// </summary>
        private bool _ConnectionAborted;
        #endregion

        #region Constructor
        /// <summary>
        /// DisableReconnect_OnAbort constructor.
        /// </summary>
        /// <param name="env">Environment.</param>
        /// <param name="invariantFrameName">Invariant frame name.</param>
        /// <param name="frameVersion">Frame version.</param>
        public DisableReconnect_OnAbort(IDtmAdapterEnvironment env, string invariantFrameName, System.Version frameVersion)
            : base(env, invariantFrameName, frameVersion, "FDTSignals.IFdtCommunication.Outgoing.ConnectRequest.Request")
        {
            _ConnectionAborted = false;
        }
        #endregion

        #region Overrides
        protected override object ExecuteInternal(CallRuntimeInformation syncCall)
        {
            if (syncCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IFdtCommunicationEvents.Incoming.OnAbort.Request)
            {
                Log.Notice(this, "Communication is aborted (hardware break); HART-ConnectRequest calls will be blocked.");
                // Stays true across any number of rejected connects; only SetCommunication clears
                // it.
                _ConnectionAborted = true;
            }
            else if (syncCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IDtm.SetCommunication.Request)
            {
                Log.Notice(this, "Communication is reset; the next HART-ConnectRequest call won't be blocked.");
                // A reset before any abort leaves the flag false, so it has no effect.
                _ConnectionAborted = false;
            }
            return base.ExecuteInternal(syncCall);
        }

        protected override CallRuntimeInformation ExecuteRequest(ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
        {
            if (requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IFdtCommunication.Outgoing.ConnectRequest.Request)
            {
                // The protocol id comes from the first destination parameter read as the connect
                // request's parameters.
                var param = requestCall.DestinationMethodParameters[0] as ConnectRequest.Request;

                // Upper-casing the id makes the comparison ignore the letter case of the incoming
                // id.
                bool isHartConnection = (param.ProtocolId.ToUpper() == "036D1498-387B-11D4-86E1-00E0987270B9");

                // Both conditions are needed: a matching id passes before any abort, and other ids
                // pass even after one.
                if (_ConnectionAborted && isHartConnection)
				{
					Log.Warn(this, "Rejecting FDTSignals.IFdtCommunication.Outgoing.ConnectRequest.Request");

					// Response(false) is the negative result that the rejected connect reports
					// back.
					var response = new ConnectRequest.Response(false);
					// Answers the request here with Success status and a response built from the
					// call, so the caller gets a completed call that reports no connection rather
					// than an error.
					ProvidedClient.ExecuteResponse(requestId, BrinoLinException.Success, requestCall.CreateResponse(new object[] { response }));
					// The call has already been answered, so this method returns null instead of
					// it.
					requestCall = null;
                }
            }
            // Non-connect calls and connects that are not blocked are returned as they came in.
            return requestCall;
        }
        #endregion
    }
    #endregion
}
