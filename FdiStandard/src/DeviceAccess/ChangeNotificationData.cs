using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// when a change notification occurs (implied read, by
    /// subscribe callback) this class represents that value
    /// and the ststus associated with it.
    /// </summary>
    [Serializable, System.Runtime.Serialization.DataContract]
    public class ChangeNotificationData : FdiDataType<ChangeNotificationData>
    {
        #region Properties

        /// <summary>
        /// Stk: Action Point
        /// Holds the value of a variable.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public Fdi.DataTypes.DataValue Value { get; set; }

        /// <summary>
        /// Stk: Action Point
        /// Gets or sets the status code.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public StatusCode StatusCode{ get; set; }

        /// <summary>
        /// Stk: Action Point
        /// Holds the timestamp the value was acquired s the source.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public System.DateTime SourceTimestamp { get; set; }

        /// <summary>
        /// Stk: Action Point
        /// Holds the timestamp the value was acquired from the server.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public System.DateTime ServerTimestamp { get; set; }

        /// <summary>
        /// Stk: Action Point
        /// Gets or sets handle of a monitored item.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        [CLSCompliant(false)]
        public uint ClientHandle { get; set; }

        /// <summary>
        /// Stk: Action Point
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public InnerErrorInfo InnerErrorInfo { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The caller supplies both timestamps and the handle; nothing here compares or validates
        /// them.
        /// </summary>
        [CLSCompliant(false)]
        public ChangeNotificationData(Fdi.DataTypes.DataValue value, StatusCode statusCode, System.DateTime sourceTimestamp,
            System.DateTime serverTimestamp, uint clientHandle, InnerErrorInfo innerErrorInfo)
        {
            // Value and InnerErrorInfo are required, so passing null for either makes Verify
            // throw, even when the status alone is enough.
            this.Value = value;
            this.StatusCode = statusCode;
            this.SourceTimestamp = sourceTimestamp;
            this.ServerTimestamp = serverTimestamp;
            // The client handle lets the receiver match this notification to the monitored item it
            // asked for.
            this.ClientHandle = clientHandle;
            this.InnerErrorInfo = innerErrorInfo;
        }

        #endregion
    }
}
