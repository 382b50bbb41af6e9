using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Gives access to the services of a device.
    /// </summary>
    [CLSCompliant(false)]
    public interface IDeviceAccess
    {
        /// <summary>
        /// Gets the access control service.
        /// </summary>
        IAccessControl AccessControl { get; }

        /// <summary>
        /// Gets the device model service.
        /// </summary>
        IDeviceModel DeviceModel { get; }

        /// <summary>
        /// Gets the direct access service.
        /// </summary>
        IDirectAccess DirectAccess { get; }

        /// <summary>
        /// Gets the version of the interface.
        /// </summary>
        Version Version { get; }

        /// <summary>
        /// Gets a value indicating whether online access is available.
        /// </summary>
        bool OnlineAccessAvailable { get; }
    }
}
