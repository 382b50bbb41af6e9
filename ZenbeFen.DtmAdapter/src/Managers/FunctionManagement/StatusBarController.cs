/*
 * Keeps the connection state, dataset state and device health shown in a status bar. Each setter
 * reports whether the value actually changed, and Update pushes all three values as integers to
 * one client or to many.
 */
using System.Collections.Generic;
using ZenbeFen.DtmAdapter.Managers.CommunicationManagement;
using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement
{
    internal class StatusBarController
    {
        /// <summary>
        /// The status starts as Disconnected, the given dataset state and Passive health.
        /// </summary>
        public StatusBarController(DatasetState datasetState)
        {
            SetDtmConnectionState(DtmConnectionState.Disconnected);
            SetDatasetState(datasetState);
            SetDeviceHealth(DeviceHealth.Passive);
        }

        public bool SetDtmConnectionState(DtmConnectionState dtmConnectionState)
        {
            // Returns true only on a real change, so callers can skip calling Update when nothing
            // moved.
            bool flag = this._DtmConnectionState != dtmConnectionState;
            if (flag)
                this._DtmConnectionState = dtmConnectionState;
            return flag;
        }

        public bool SetDatasetState(DatasetState datasetState)
        {
            bool flag = this._DatasetState != datasetState;
            if (flag)
                this._DatasetState = datasetState;
            return flag;
        }

        public bool SetDeviceHealth(DeviceHealth deviceHealth)
        {
            bool flag = this._DeviceHealth != deviceHealth;
            if (flag)
                this._DeviceHealth = deviceHealth;
            return flag;
        }

        public void Update(IEnumerable<IGuiMessageClient> clients)
        {
            foreach(IGuiMessageClient c in clients)
            {
                Update(c);
            }
        }

        public void Update(IGuiMessageClient client)
        {
            // The enum values are sent as plain integers, so the client must read them in this
            // order: connection state, dataset state, then health.
            client.UpdateStatusBar((int)_DtmConnectionState, (int)_DatasetState, (int)_DeviceHealth);
        }

        private DatasetState _DatasetState;
        private DtmConnectionState _DtmConnectionState;
        private DeviceHealth _DeviceHealth;
    }
}
