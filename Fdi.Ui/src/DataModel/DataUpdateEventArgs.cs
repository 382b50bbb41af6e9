/*
 * Carries one node path's new value and status as event data. The constructor sets all three
 * properties, and their private setters stop outside code from changing them.
 */
using System;
using Fdi.DataTypes;
using Fdi.DeviceAccess;

namespace Fdi.Ui.DataModel
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;

    internal class DataUpdateEventArgs : EventArgs
    {
        internal DataUpdateEventArgs(string nodepath, DataValue value, StatusCode statusCode)
        {
            Nodepath = nodepath;
            Value = value;
            StatusCode = statusCode;
        }

        internal DataValue Value { get; private set; }
        internal StatusCode StatusCode { get; private set; }
        internal string Nodepath { get; private set; }
    }

}
