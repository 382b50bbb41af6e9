namespace ZenbeFen.FdiDtm.DatasetManagement.Persistence
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Network;
    using ZenbeFen.FdiDtm.Common;
    using ZenbeFen.FdiDtm.ProtocolSupport;

    /// <summary>
    /// What the DTM keeps of the host side of an instance in the dataset (subset "iDTM.FDI.Host.Persistence"):
    /// the device tag, the addresses and active protocols of the network data, the bus master parameters and
    /// whether the data was modified in the DTM.
    /// </summary>
    [DataContract(Namespace = CurrentPersistence.Namespace)]
    internal sealed class PersistentHostData : IPersistenceObject
    {
        [DataMember]
        public int PersistenceVersion { get; set; } = 1;

        [DataMember]
        public string DeviceTag { get; set; }

        [DataMember]
        public List<AddressInfo> AddressInfoList { get; set; }

        [DataMember]
        public FdtList<BusCategory> ActiveProtocols { get; set; }

        [DataMember]
        public List<UiParameterData> BusMasterParameters { get; set; }

        [DataMember]
        public ModificationInDtm ModifiedInDTM { get; set; } = ModificationInDtm.NoModificationInDtm;
    }
}
