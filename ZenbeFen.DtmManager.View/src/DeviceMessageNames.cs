/*
 * Keys to show and close device details; each value matches its field name.
 */
using System;

namespace ZenbeFen.DtmManager.View
{
    internal static class DeviceMessageNames
    {
        public const String ShowDeviceDetailsView = "ShowDeviceDetailsView";
        public const String CloseDeviceDetailsView = "CloseDeviceDetailsView";
    }
}
