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
        Zombie,
        /// <summary>
        /// The states the user interface shows besides: no state yet, data not read, data differing from the
        /// device or project (and where that was found), and data locked by another user.
        /// </summary>
        [EnumMember]
        IdleState,
        [EnumMember]
        NotRead,
        [EnumMember]
        NotEquals,
        [EnumMember]
        NotEqualsCached,
        [EnumMember]
        NotEqualsFindProject,
        [EnumMember]
        NotEqualsReadProject,
        [EnumMember]
        OPLock
    }
}
