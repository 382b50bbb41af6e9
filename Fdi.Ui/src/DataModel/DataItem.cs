/*
 * Caches the latest value and status the server reported for one node path and passes each update
 * on to event handlers. A handler added after the first update is called at once with the cached
 * value, so it does not wait for the next change. RefCount starts at 1 and is left to callers to
 * adjust.
 */
namespace Fdi.Ui.DataModel
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;
    using System;
    using DeviceAccess;
    using DataTypes;

    internal sealed class DataItem
    {
        internal DataItem(string nodePath)
        {
            NodePath = nodePath;
            // Stays at this status until the first ValueUpdatedByServer call replaces it.
            StatusCode = StatusCode.Bad_WaitingForInitialData;
            RefCount = 1;
        }

        internal string NodePath { get; private set; }
        internal int RefCount { get; set; }
        internal StatusCode StatusCode { get; set; }

        internal event EventHandler<DataUpdateEventArgs> DataUpdated
        {
            add
            {
                _dataUpdatedEventHandler += value;
                // Before any server update nothing is replayed; afterwards only the newly added
                // handler receives the cached update, not the existing ones.
                if(_dataUpdateRecevied)
                {
                    value(this, new DataUpdateEventArgs(NodePath, _serverValue, StatusCode));
                }
            }

            remove
            {
                if (_dataUpdatedEventHandler != null)
                {
                    _dataUpdatedEventHandler -= value;
                }
            }
        }

        //called for WPF bindings...
        internal void ValueUpdatedByServer(DataValue value, StatusCode statusCode)
        {
            _dataUpdateRecevied = true;
            // Status and value are stored before the event is raised, so handlers that read the
            // properties see the new state.
            StatusCode = statusCode;
            _serverValue = value;

            if (_dataUpdatedEventHandler != null)
                _dataUpdatedEventHandler(this, new DataUpdateEventArgs(NodePath, _serverValue, statusCode));
        }

        // https://msdn.microsoft.com/en-us/library/w369ty8x.aspx
        private EventHandler<DataUpdateEventArgs> _dataUpdatedEventHandler;
        private DataValue _serverValue;
        private bool _dataUpdateRecevied;
    }
}
