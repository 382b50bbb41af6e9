namespace ZenbeFen.FdiDtm.CommunicationManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using ZenbeFen.FdiDtm.ProtocolSupport;

    /// <summary>
    /// Why the device is offline, with the text shown to the user; a failed device type check also carries the
    /// details of the identification.
    /// </summary>
    [DataContract]
    public sealed class OfflineReason : IEquatable<OfflineReason>
    {
        public OfflineReason(OfflineReasonType reasonType, string details)
        {
            ReasonType = reasonType;
            Details = details;
        }

        [DataMember]
        public OfflineReasonType ReasonType { get; private set; }

        [DataMember]
        public string Details { get; private set; }

        public IEnumerable<IdentCheckDetail> IdentCheckDetails { get; set; }

        public bool Equals(OfflineReason other)
        {
            return other != null && other.ReasonType == ReasonType && other.Details == Details;
        }

        public override bool Equals(object obj) => Equals(obj as OfflineReason);

        public override int GetHashCode() => (int)ReasonType * 397 ^ (Details?.GetHashCode() ?? 0);

        public override string ToString() => Details;
    }
}
