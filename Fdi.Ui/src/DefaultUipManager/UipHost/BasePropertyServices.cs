using System;
using Fdi.DeviceAccess;
using Fdi.Ui.Web.Backend;

namespace Fdi.Ui.DefaultUipManager.UipHost
{
    /// <summary>
    /// Implementation of IBasePropertyServices.
    /// </summary>
    public class BasePropertyServices : IBasePropertyServices
    {
        #region IBasePropertyServices implementation

        /// <inheritdoc />
        public Version Version { get; }

        /// <inheritdoc />
        public bool OnlineAccessAvailable { get; }

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="BasePropertyServices"/> class.
        /// </summary>
        /// <param name="onlineAccessAvailable">If true, the UIP can access the device.</param>
        public BasePropertyServices(bool onlineAccessAvailable)
        {
            // The version is taken from the assembly that defines IDeviceAccess. It reports the
            // interface version this host was built against, not a value negotiated with the
            // device.
            Version = typeof(IDeviceAccess).Assembly.GetName().Version;
            OnlineAccessAvailable = onlineAccessAvailable;
        }

        #endregion
    }
}
