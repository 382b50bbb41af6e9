/*
 * Forwards communication signals to a CommunicationManager in two groups. The request-style
 * methods (set, prepare and release, cancel, download, upload) take plain values from fixed array
 * positions and return whatever the manager returns. The incoming event handlers (abort, connect,
 * disconnect and transaction responses) receive a single request object in slot 0, pass its fields
 * on to the manager, and return null because they report nothing back to the caller.
 */
using Fdt100Data = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;

namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement.SignalProxy
{
    internal class CommunicationManagerTypeProxy
    {
        #region Private data
        private readonly CommunicationManager _CommunicationManager;
        #endregion Private data

        #region Public methods
        public CommunicationManagerTypeProxy(CommunicationManager communicationManager)
        {
            _CommunicationManager = communicationManager;
        }

        internal object SetCommunication(object[] parameters)
        {
            // Unboxing to bool throws NullReferenceException on null and InvalidCastException on
            // any non-bool element, so slot 0 must hold a boxed bool.
            var enable = (bool)parameters[0];
            return _CommunicationManager.SetCommunication(enable);
        }

        internal object PrepareToReleaseCommunication(object[] parameters)
        {
            return _CommunicationManager.PrepareToReleaseCommunication();
        }

        internal object ReleaseCommunication(object[] parameters)
        {
            return _CommunicationManager.ReleaseCommunication();
        }

        internal object CancelAction(object[] parameters)
        {
            // Slot 0 holds the invoke id handed on to the manager unchanged.
            var invokeId = (string)parameters[0];
            return _CommunicationManager.CancelAction(invokeId);
        }

        internal object DownloadRequest(object[] parameters)
        {
            // Download and upload share one layout: slot 0 is the invoke id, slot 1 the parameter
            // data as a string.
            var invokeId = (string)parameters[0];
            var parameterData = (string)parameters[1];
            return _CommunicationManager.DownloadRequest(invokeId, parameterData);
        }

        internal object UploadRequest(object[] parameters)
        {
            var invokeId = (string)parameters[0];
            var parameterData = (string)parameters[1];
            return _CommunicationManager.UploadRequest(invokeId, parameterData);
        }

        public object OnAbort(object[] parameters)
        {
            // Uses as rather than a cast, so an element of another type becomes null and the
            // property read below then throws NullReferenceException instead of
            // InvalidCastException.
            var parameter = parameters[0] as Fdt100Data.SignalParameter.FDTSignals.IFdtCommunicationEventsDataContainer.Incoming.OnAbort.Request;

            var communicationReference = parameter.CommunicationReference;

            _CommunicationManager.OnAbort(communicationReference);

            // Null is still returned because every handler in the dispatch table must produce an
            // object for the operation result.
            return null;
        }

        public object OnConnectResponse(object[] parameters)
        {
            var connectResponse = parameters[0] as Fdt100Data.SignalParameter.FDTSignals.IFdtCommunicationEventsDataContainer.Incoming.OnConnectResponse.Request;

            // Invoke id and fieldbus frame are read from the request and passed on as separate
            // arguments; the disconnect and transaction handlers below follow the same layout.
            var invokeId = connectResponse.InvokeId;
            var fieldbusFrame = connectResponse.FieldbusFrame;

            _CommunicationManager.OnConnectResponse(invokeId, fieldbusFrame);

            return null;
        }

        public object OnDisconnectResponse(object[] parameters)
        {
            var disconnectResponse = parameters[0] as Fdt100Data.SignalParameter.FDTSignals.IFdtCommunicationEventsDataContainer.Incoming.OnDisconnectResponse.Request;

            var invokeId = disconnectResponse.InvokeId;
            var fieldbusFrame = disconnectResponse.FieldbusFrame;

            _CommunicationManager.OnDisconnectResponse(invokeId, fieldbusFrame);

            return null;
        }

        public object OnTransactionResponse(object[] parameters)
        {
            var transactionResponse = parameters[0] as Fdt100Data.SignalParameter.FDTSignals.IFdtCommunicationEventsDataContainer.Incoming.OnTransactionResponse.Request;

            var invokeId = transactionResponse.InvokeId;
            var fieldbusFrameResponse = transactionResponse.FieldbusFrame;

            _CommunicationManager.OnTransactionResponse(invokeId, fieldbusFrameResponse);

            return null;
        }
        #endregion Public methods
    }
}
