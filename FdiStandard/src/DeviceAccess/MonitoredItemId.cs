using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// 03/23/15
    /// Not covered by STK but required for interface support.
    /// Serves as a unique id number for a memonitoredItem.
    /// </summary>
    [Serializable, System.Runtime.Serialization.DataContract]
    public sealed class MonitoredItemId : BaseId<MonitoredItemId>
    {
        #region Constructor

        /// <summary>
        /// The base constructor assigns a new Guid, so every instance is a distinct id.
        /// </summary>
        public MonitoredItemId() {}

        #endregion
    }
}
