namespace ZenbeFen.DtmAdapter.Managers.CommunicationManagement
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Serialized as a data contract, so renaming members changes the wire values.
    /// </summary>
    [DataContract]
    public enum DtmConnectionState
    {
        [EnumMember]
        Standby,
        [EnumMember]
        Connecting,
        [EnumMember]
        Connected,
        [EnumMember]
        Disconnecting,
        [EnumMember]
        Disconnected,
        /// <summary>
        /// Disturbed is a separate state from Disconnected.
        /// </summary>
        [EnumMember]
        Disturbed,
        /// <summary>
        /// Another name of Standby, as 002's status bar converters read it (not a member of the data contract).
        /// </summary>
        Passive = Standby

    }
}
