namespace ZenbeFen.FdiDtm.CommunicationManagement
{
    using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;

    /// <summary>
    /// The communication states of the DTM instance. The frame's StartCommunication enables communication; a
    /// connect (online or for a hardware scan) leads to ConnectedOffline, a passed device type check to
    /// ConnectedOnline; a disconnect or an abort falls back to CommunicationEnabled, and the disconnect of a stop
    /// ends in CommunicationDisabled. Transactions and scans run beside the state (parallel signals).
    /// </summary>
    internal sealed class CommunicationStateMachine : StateMachine<CommunicationState, CommunicationSignal>
    {
        public CommunicationStateMachine()
        {
            Name = "CommunicationStateMachine";

            Configure(CommunicationState.CommunicationDisabled)
                .Allow(CommunicationSignal.StartCommunication, CommunicationState.CommunicationEnabled)
                .AllowParallel(CommunicationSignal.AbortConnection);

            Configure(CommunicationState.CommunicationEnabled)
                .Allow(CommunicationSignal.StopCommunication, CommunicationState.StopCommunicationRequested)
                .Allow(CommunicationSignal.Connect, CommunicationState.ConnectedOffline)
                .AllowParallel(CommunicationSignal.Disconnect)
                .AllowParallel(CommunicationSignal.AbortConnection)
                .AllowParallel(CommunicationSignal.HardwareScan);

            Configure(CommunicationState.ConnectedOffline)
                .Allow(CommunicationSignal.IdentCheckPass, CommunicationState.ConnectedOnline)
                .Allow(CommunicationSignal.Disconnect, CommunicationState.CommunicationEnabled)
                .Allow(CommunicationSignal.AbortConnection, CommunicationState.CommunicationEnabled)
                .Allow(CommunicationSignal.StopCommunication, CommunicationState.StopCommunicationRequested)
                .AllowParallel(CommunicationSignal.Transaction)
                .AllowParallel(CommunicationSignal.HardwareScan);

            Configure(CommunicationState.ConnectedOnline)
                .Allow(CommunicationSignal.Disconnect, CommunicationState.CommunicationEnabled)
                .Allow(CommunicationSignal.AbortConnection, CommunicationState.CommunicationEnabled)
                .Allow(CommunicationSignal.StopCommunication, CommunicationState.StopCommunicationRequested)
                .AllowParallel(CommunicationSignal.Transaction)
                .AllowParallel(CommunicationSignal.HardwareScan);

            Configure(CommunicationState.StopCommunicationRequested)
                .Allow(CommunicationSignal.Disconnect, CommunicationState.CommunicationDisabled)
                .Allow(CommunicationSignal.StartCommunication, CommunicationState.CommunicationEnabled)
                .AllowParallel(CommunicationSignal.AbortConnection)
                .AllowParallel(CommunicationSignal.Transaction);

            Start(CommunicationState.CommunicationDisabled);
        }
    }
}
