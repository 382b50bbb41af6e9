// Stands in for: FDT 2 .NET standard, Fdt.Dtm.Network(.Hart/.Profibus/.Profinet): network data, addresses and ports.
// Plain declarations: only the types and members the DTM parts use.
namespace Fdt.Dtm.Network
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
    using Fdt.Dtm;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.Reporting;
    using Fdt.Dtm.Ui;
    using Fdt.Frame;
    using Fdt.Frame.Ui;
    using Fdt.Frame.Storage;
    using Fdt.Frame.AuditTrail;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.UserInterface;
    using Fdt.Dtm.CommonComponent.Contract.Topology;

    [DataContract]
    public class AddressInfo : FdtDatatype<AddressInfo>
    {
        public AddressInfo()
        {
        }

        public AddressInfo(Guid protocolId)
        {
            ProtocolId = protocolId;
        }

        [DataMember] public Guid ProtocolId { get; set; }
        [DataMember] public FdtList<DeviceAddress> DeviceAddresses { get; set; }
    }

    public delegate void AddressInfoChangedEventHandler(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedAddresses);

    [DataContract]
    [KnownType(typeof(DeviceAddress<Hart.HartDeviceAddress>))]
    [KnownType(typeof(DeviceAddress<Profibus.ProfibusDeviceAddress>))]
    [KnownType(typeof(DeviceAddress<Profinet.PnDeviceAddress>))]
    public class DeviceAddress : FdtDatatype<DeviceAddress>
    {
        [DataMember] public string Address { get; set; }
        [DataMember] public int Id { get; set; }
    }

    [DataContract]
    public class DeviceAddress<T> : DeviceAddress
    {
        public DeviceAddress(int id, T deviceAddress) { Id = id; ProtocolSpecificDeviceAddress = deviceAddress; }
        [DataMember] public T ProtocolSpecificDeviceAddress { get; set; }
    }

    public interface INetworkData
    {
        FdtList<BusCategory> ActiveProtocols { get; set; }
        event AddressInfoChangedEventHandler AddressInfoChanged;
        event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged;
        AddressInfo GetAddressInfo(Guid protocolId);
        NetworkDataInfo GetNetworkDataInfo(Guid protocolId);
        void SetAddressInfo(AddressInfo deviceAddresses);
        void SetNetworkData(NetworkData networkData);
    }

    public interface IPorts
    {
        IAsyncResult BeginGetPortInfo(AsyncCallback callback, object asyncState);
        PortInfo EndGetPortInfo(IAsyncResult asyncResult);
    }

    /// <summary>
    /// Declares no members in this stub, whereas the interface of the FDT 2 .NET standard declares
    /// the calls a frame uses to have a DTM validate network information, so a class here can
    /// implement it without providing any of them.
    /// </summary>
    public interface INetworkInfoValidation
    {
    }

    [DataContract]
    public class NetworkData : NetworkDataItem
    {
        [DataMember] public int Id { get; set; }
    }

    [DataContract]
    public class NetworkData<T> : NetworkData
    {
        public NetworkData()
        {
        }

        public NetworkData(int id, T protocolData)
        {
            Id = id;
            ProtocolSpecificNetworkData = protocolData;
        }

        [DataMember] public T ProtocolSpecificNetworkData { get; set; }
    }

    [DataContract]
    public class NetworkDataInfo : FdtDatatype<NetworkDataInfo>
    {
        [DataMember] public Guid ProtocolId { get; set; }
        [DataMember] public bool SupportsNetworkInfoValidation { get; set; }
        [DataMember] public FdtList<NetworkDataItem> NetworkDataItems { get; set; }
        [DataMember] public string Label { get; set; }
    }

    public delegate void NetworkDataInfoChangedEventHandler(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedNetworkDataItems);

    [DataContract]
    public class NetworkDataItem : FdtDatatype<NetworkDataItem>
    {
    }

    /// <summary>A group of network data items (for example the modules of a device).</summary>
    [DataContract]
    public class NetworkDataGroup : NetworkDataItem
    {
        [DataMember] public FdtList<NetworkDataItem> NetworkDataItems { get; set; }
    }

    /// <summary>A port of a device: its physical and data link layers.</summary>
    [DataContract]
    public class Port : FdtDatatype<Port>
    {
        public Port(string id, string name, string description, string label, bool isRedundant, int count, FdtList<PhysicalLayer> physicalLayers, FdtList<DataLinkLayer> dataLinkLayers)
        {
            Id = id;
            Name = name;
            Description = description;
            Label = label;
            IsRedundant = isRedundant;
            Count = count;
            PhysicalLayers = physicalLayers;
            DataLinkLayers = dataLinkLayers;
        }

        [DataMember] public string Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Label { get; set; }
        [DataMember] public bool IsRedundant { get; set; }
        [DataMember] public int Count { get; set; }
        [DataMember] public FdtList<PhysicalLayer> PhysicalLayers { get; set; }
        [DataMember] public FdtList<DataLinkLayer> DataLinkLayers { get; set; }
    }

    [DataContract]
    public class PhysicalLayer : FdtDatatype<PhysicalLayer>
    {
        public PhysicalLayer(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        [DataMember] public Guid Id { get; set; }
        [DataMember] public string Name { get; set; }

        /// <summary>The layer of a device whose physical layer a scan could not tell.</summary>
        public static PhysicalLayer CreateUnknownPhysicalLayer() => new PhysicalLayer(Guid.Empty, "Unknown");
    }

    [DataContract]
    public class DataLinkLayer : FdtDatatype<DataLinkLayer>
    {
        public DataLinkLayer(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        [DataMember] public Guid Id { get; set; }
        [DataMember] public string Name { get; set; }
    }

    [DataContract]
    public class PortInfo : FdtDatatype<PortInfo>
    {
        public PortInfo(FdtList<Port> ports) { Ports = ports; }
        [DataMember] public FdtList<Port> Ports { get; set; }
    }
}



