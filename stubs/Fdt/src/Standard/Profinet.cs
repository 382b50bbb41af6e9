// Stands in for: FDT 2 .NET standard, the PROFINET protocol annex (Fdt.Profinet, Fdt.Dtm.Network.Profinet,
// Fdt.Communication.Profinet, Fdt.Dtm.Profinet, Fdt.Datatypes.Profinet): protocol identifier, record transactions,
// addresses, network data, scan and identification data. The protocol identifier is the one the DTM parts name.
namespace Fdt.Profinet
{
    using System;

    public static class ProfinetInfo
    {
        public static readonly Guid ProtocolId = new Guid("DFC98364-DAB8-493B-BB92-23B3F92FEBCD");
        public const string ProtocolName = "PROFINET IO";
    }
}

namespace Fdt.Dtm.Network.Profinet
{
    using System.Runtime.Serialization;
    using Fdt.Dtm.Network;

    [DataContract]
    public class PnDeviceAddress : FdtDatatype<PnDeviceAddress>
    {
        [DataMember] public string NameOfStation { get; set; }
        [DataMember] public System.Net.IPAddress IPAddress { get; set; }
        [DataMember] public System.Net.IPAddress IPDefaultGateway { get; set; }
        [DataMember] public System.Net.IPAddress IPSubnetMask { get; set; }
        [DataMember] public byte[] MacAddress { get; set; }
    }

    [DataContract]
    public class PnDeviceNetworkData : FdtDatatype<PnDeviceNetworkData>
    {
        [DataMember] public NetworkDataGroup PnModules { get; set; }
        [DataMember] public Document DeviceDescriptionReference { get; set; }
        [DataMember] public ushort VendorID { get; set; }
        [DataMember] public string VendorName { get; set; }
        [DataMember] public ushort DeviceID { get; set; }
        [DataMember] public string DeviceName { get; set; }
    }

    [DataContract]
    public class PnModuleNetworkData : FdtDatatype<PnModuleNetworkData>
    {
    }

    /// <summary>The device access point module.</summary>
    [DataContract]
    public class PnDapNetworkData : PnModuleNetworkData
    {
        [DataMember] public PnDeviceAddress PnDeviceAddress { get; set; }
        [DataMember] public string PN_Version { get; set; }
        [DataMember] public FdtList<Fdt.Datatypes.Profinet.StringCollectionType> AddressAssignment { get; set; }
        [DataMember] public NetworkDataGroup PnSubmodules { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public uint ModuleIdentNumber { get; set; }
        [DataMember] public uint ModuleProperties { get; set; }
    }

    [DataContract]
    public class PnIoSubmoduleNetworkData : FdtDatatype<PnIoSubmoduleNetworkData>
    {
        public PnIoSubmoduleNetworkData(int slot, int subslot, string name)
        {
            Slot = slot;
            Subslot = subslot;
            Name = name;
        }

        [DataMember] public int Slot { get; set; }
        [DataMember] public int Subslot { get; set; }
        [DataMember] public string Name { get; set; }
    }
}

namespace Fdt.Communication.Profinet
{
    using System;
    using System.Runtime.Serialization;
    using Fdt.Dtm.Network.Profinet;

    [DataContract]
    public class PnConnectRequest : ConnectRequest
    {
        [DataMember] public PnDeviceAddress Address { get; set; }
        [DataMember] public ushort ManufacturerId { get; set; }
        [DataMember] public ushort DeviceTypeId { get; set; }
        [DataMember] public int LocalIndex { get; set; }
    }

    [DataContract]
    public class PnDisconnectRequest : DisconnectRequest
    {
        public PnDisconnectRequest(Guid communicationReference, bool abort)
        {
            CommunicationReference = communicationReference;
            Abort = abort;
        }

        [DataMember] public bool Abort { get; set; }
    }

    [DataContract]
    public class PnResponseError : FdtDatatype<PnResponseError>
    {
        [DataMember] public byte ErrorCode1 { get; set; }
        [DataMember] public byte ErrorCode2 { get; set; }
        [DataMember] public byte ErrorDecode { get; set; }
    }

    /// <summary>Reads a record (API, slot, subslot, index) of a PROFINET device.</summary>
    [DataContract]
    public class PnReadRequest : TransactionRequest
    {
        [DataMember] public uint Api { get; set; }
        [DataMember] public ushort Slot { get; set; }
        [DataMember] public ushort Subslot { get; set; }
        [DataMember] public ushort Index { get; set; }
        [DataMember] public uint Length { get; set; }
    }

    [DataContract]
    public class PnWriteRequest : TransactionRequest
    {
        [DataMember] public uint Api { get; set; }
        [DataMember] public ushort Slot { get; set; }
        [DataMember] public ushort Subslot { get; set; }
        [DataMember] public ushort Index { get; set; }
        [DataMember] public byte[] CommunicationData { get; set; }
    }

    [DataContract]
    public class PnReadResponse : TransactionResponse
    {
        [DataMember] public byte[] CommunicationData { get; set; }
        [DataMember] public PnResponseError ResponseError { get; set; }
    }

    [DataContract]
    public class PnWriteResponse : TransactionResponse
    {
        [DataMember] public PnResponseError ResponseError { get; set; }
    }
}

namespace Fdt.Dtm.Profinet
{
    using System;
    using System.Runtime.Serialization;
    using Fdt.Dtm.Network.Profinet;

    public enum PnDTMSupportLevel
    {
        NotSupported,
        Supported,
    }

    public enum PnDeviceRole
    {
        PnIODevice,
        PnIOController,
    }

    public enum PnBusProtocol
    {
        Pn,
    }

    /// <summary>PROFINET identification of a device type.</summary>
    [DataContract]
    public class PnDeviceIdentInfo : ProtocolDeviceIdentInfo
    {
        public PnDeviceIdentInfo(Guid protocolId, DeviceIdentValue<PnDTMSupportLevel> dtmSupportLevel, DeviceIdentValue<uint> vendorId, DeviceIdentValue<uint> deviceId,
            DeviceIdentValue<PnDeviceRole> deviceRole, DeviceIdentValue<string> networkComponent, DeviceIdentValue<string> orderNumber, DeviceIdentValue<string> softwareRevision,
            DeviceIdentValue<string> hardwareRevision, DeviceIdentValue<int?> instanceIdentifier, DeviceIdentValue<int?> portCount)
        {
            ProtocolId = protocolId;
            DtmSupportLevel = dtmSupportLevel;
            VendorId = vendorId;
            DeviceId = deviceId;
            DeviceRole = deviceRole;
            NetworkComponent = networkComponent;
            OrderNumber = orderNumber;
            SoftwareRevision = softwareRevision;
            HardwareRevision = hardwareRevision;
            InstanceIdentifier = instanceIdentifier;
            PortCount = portCount;
        }

        [DataMember] public DeviceIdentValue<PnDTMSupportLevel> DtmSupportLevel { get; set; }
        [DataMember] public DeviceIdentValue<uint> VendorId { get; set; }
        [DataMember] public DeviceIdentValue<uint> DeviceId { get; set; }
        [DataMember] public DeviceIdentValue<PnDeviceRole> DeviceRole { get; set; }
        [DataMember] public DeviceIdentValue<string> NetworkComponent { get; set; }
        [DataMember] public DeviceIdentValue<string> OrderNumber { get; set; }
        [DataMember] public DeviceIdentValue<string> SoftwareRevision { get; set; }
        [DataMember] public DeviceIdentValue<string> HardwareRevision { get; set; }
        [DataMember] public DeviceIdentValue<int?> InstanceIdentifier { get; set; }
        [DataMember] public DeviceIdentValue<int?> PortCount { get; set; }

        public override DeviceIdentValue ManufacturerIdent => VendorId;

        /// <summary>A PROFINET scan names the station only, so the identification matches every PROFINET device found.</summary>
        public override DeviceIdentMatchResult Match(DeviceScanInfo deviceScanInfo)
        {
            var isProfinet = deviceScanInfo is DeviceScanInfo<PnDeviceScanInfo>;
            return DeviceIdentMatchResult.From(isProfinet ? (MatchErrorType?)null : MatchErrorType.ValueMismatch, isProfinet ? (MatchErrorType?)null : MatchErrorType.ValueMismatch, null);
        }
    }

    [DataContract]
    public class PnDeviceScanInfo : FdtDatatype<PnDeviceScanInfo>
    {
        [DataMember] public PnDeviceAddress Address { get; set; }
        [DataMember] public PnBusProtocol BusProtocol { get; set; }
        [DataMember] public Guid BusProtocolId { get; set; }
    }
}
