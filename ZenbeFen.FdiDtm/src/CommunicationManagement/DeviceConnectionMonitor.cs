namespace ZenbeFen.FdiDtm.CommunicationManagement
{
    using System;

    /// <summary>
    /// A client's view of the device connection, opened and closed through the CommunicationManager; while one
    /// is open the DTM keeps (or starts) the connection. A changed state is passed to StateChangedAction.
    /// </summary>
    internal sealed class DeviceConnectionMonitor : IDeviceConnectionMonitor
    {
        private readonly object _Owner;
        private DeviceConnectionState _State;

        public DeviceConnectionMonitor(Action<IDeviceConnectionState> stateChangedAction, object owner)
        {
            StateChangedAction = stateChangedAction;
            _Owner = owner;
        }

        public DeviceConnectionState State => _State;

        IDeviceConnectionState IDeviceConnectionMonitor.State => _State;

        public Action<IDeviceConnectionState> StateChangedAction { get; set; }

        /// <summary>Takes the new state; the action is called for the first state and then only when it differs from the last one.</summary>
        public void ChangeState(DeviceConnectionState state)
        {
            var previous = _State;
            _State = state;
            if (previous == null || !state.Equals(previous))
            {
                StateChangedAction?.Invoke(state);
            }
        }
    }
}
