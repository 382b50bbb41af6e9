namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Serialized as a data contract; member names form part of the contract.
    /// </summary>
    [DataContract]
    public enum DatasetState
    {
        [EnumMember]
        Default,
        [EnumMember]
        ValidModified,
        [EnumMember]
        InvalidModified,
        [EnumMember]
        AllDataLoaded,
        /// <summary>
        /// Zombie is the dataset state alongside DtmState.Zombie.
        /// </summary>
        [EnumMember]
        Zombie
    }
}
