/*
 * Represents a device connection's state and, when offline, the reason, with value equality over
 * those two parts only. The exception travels alongside but is not serialized and does not affect
 * equality or hashing. The shared Offline and Online instances carry neither reason nor exception.
 */
namespace ZenbeFen.FdiDtm.CommunicationManagement
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    internal sealed class DeviceConnectionState : IDeviceConnectionState, IEquatable<IDeviceConnectionState>
    {
        public DeviceConnectionState(ConnectionState connectionState, Exception connectionException, OfflineReason reason)
        {
            this.ConnectionState = connectionState;
            this.ConnectionException = connectionException;
            this.OfflineReason = reason;
        }

        [DataMember]
        public ConnectionState ConnectionState { get; private set; }

        [DataMember]
        public OfflineReason OfflineReason { get; private set; }

        /// <summary>
        /// Has no DataMember attribute, so it is lost when the state is serialized.
        /// </summary>
        public Exception ConnectionException { get; private set; }

        public bool IsOnline => this.ConnectionState == ConnectionState.Online;

        public bool IsOffline => this.ConnectionState == ConnectionState.Offline;

        /// <summary>
        /// The state is non-final only when it is not online and its reason has type GoingOnline.
        /// Offline with a null reason counts as final.
        /// </summary>
        public bool IsFinal() => this.IsOnline || (this.OfflineReason == null) || (this.OfflineReason.ReasonType != OfflineReasonType.GoingOnline);

        public bool Equals(IDeviceConnectionState other)
        {
            if (other == null) return false;
            if (object.ReferenceEquals(this, other)) return true;
            if (this.ConnectionState != other.ConnectionState) return false;
            // Two null reasons compare equal; otherwise the reason's own Equals decides.
            return this.OfflineReason == null ? other.OfflineReason == null : this.OfflineReason.Equals(other.OfflineReason);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (object.ReferenceEquals(this, obj)) return true;
            return (obj is IDeviceConnectionState) && this.Equals((IDeviceConnectionState)obj);
        }

        public override int GetHashCode()
        {
            // A null reason adds 0, which keeps the hash consistent with Equals treating two null
            // reasons as equal.
            return ((int)this.ConnectionState) * 397 ^ ((this.OfflineReason != null) ? this.OfflineReason.GetHashCode() : 0);
        }

        /// <summary>
        /// object.Equals handles null operands and then uses the overridden Equals.
        /// </summary>
        public static bool operator ==(DeviceConnectionState left, DeviceConnectionState right) => object.Equals(left, right);

        public static bool operator !=(DeviceConnectionState left, DeviceConnectionState right) => !object.Equals(left, right);

        public static readonly DeviceConnectionState Offline = new DeviceConnectionState(ConnectionState.Offline, null, null);

        public static readonly DeviceConnectionState Online = new DeviceConnectionState(ConnectionState.Online, null, null);
    }
}
