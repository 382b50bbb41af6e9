// Stands in for: FDT 2 .NET standard, the HART protocol annex (Fdt.Hart, Fdt.Dtm.Network.Hart, Fdt.Communication.Hart,
// Fdt.Datatypes.Hart): protocol identifiers, addresses, network data, transactions, scan and identification data.
// The protocol identifiers are the ones the DTM parts name (028 ProtocolSupportExtensions).
namespace Fdt.Hart
{
    using System;
    using Fdt.Dtm.Network;

    public static class HartInfo
    {
        public static PhysicalLayer CreatePhysicalLayerFsk() => new PhysicalLayer(HartFskInfo.ProtocolId, "HART FSK");
    }

    public static class HartBasicInfo
    {
        public static readonly Guid ProtocolId = new Guid("036D1498-387B-11D4-86E1-00E0987270B9");

        public static BusCategory CreateBusCategory(BusCategory.CategoryType categoryType = BusCategory.CategoryType.Device) => new BusCategory(ProtocolId, "HART", categoryType);
    }
    public static class HartFskInfo
    {
        public static readonly Guid ProtocolId = new Guid("98503B8F-0FFB-4EB7-BB67-F4D6BD16DB8D");

        public static BusCategory CreateBusCategory(BusCategory.CategoryType categoryType = BusCategory.CategoryType.Device) => new BusCategory(ProtocolId, "HART FSK", categoryType);
    }
    public static class HartWirelessInfo
    {
        public static readonly Guid ProtocolId = new Guid("74D29D22-F752-40EF-A747-ACA72C791155");

        public static BusCategory CreateBusCategory(BusCategory.CategoryType categoryType = BusCategory.CategoryType.Device) => new BusCategory(ProtocolId, "HART Wireless", categoryType);
    }
    public static class HartRs485Info
    {
        public static readonly Guid ProtocolId = new Guid("58001A08-C178-4A59-A76B-9EF9111CB83D");

        public static BusCategory CreateBusCategory(BusCategory.CategoryType categoryType = BusCategory.CategoryType.Device) => new BusCategory(ProtocolId, "HART RS485", categoryType);
    }
    public static class HartInfraredInfo
    {
        public static readonly Guid ProtocolId = new Guid("EF708CB7-A2A1-42AF-890C-15CEB680CC12");

        public static BusCategory CreateBusCategory(BusCategory.CategoryType categoryType = BusCategory.CategoryType.Device) => new BusCategory(ProtocolId, "HART Infrared", categoryType);
    }
    public static class HartIpInfo
    {
        public static readonly Guid ProtocolId = new Guid("D122D172-F0C7-4B03-965B-512CD4C0871E");

        public static BusCategory CreateBusCategory(BusCategory.CategoryType categoryType = BusCategory.CategoryType.Device) => new BusCategory(ProtocolId, "HART IP", categoryType);
    }
}

namespace Fdt.Dtm.Network.Hart
{
    using System.Runtime.Serialization;

    /// <summary>The five bytes of a HART long (unique) address.</summary>
    [DataContract]
    public class HartLongAddress : FdtDatatype<HartLongAddress>
    {
        public HartLongAddress(byte byte1, byte byte2, byte byte3, byte byte4, byte byte5)
        {
            Bytes = new[] { byte1, byte2, byte3, byte4, byte5 };
        }

        [DataMember] public byte[] Bytes { get; set; }
    }

    [DataContract]
    [KnownType(typeof(HartDeviceWirelessAddress))]
    public class HartDeviceAddress : FdtDatatype<HartDeviceAddress>
    {
        /// <summary>How the device is addressed on the bus.</summary>
        public enum AddressingModeSelection
        {
            HartShortAddress,
            HartShortTag,
            HartLongTag,
            HartLongAddress,
        }

        public HartDeviceAddress(int pollingAddress, string shortTag, string longTag)
        {
            ShortAddress = (byte)pollingAddress;
            ShortTag = shortTag;
            LongTag = longTag;
        }

        /// <summary>The polling (short) address.</summary>
        [DataMember] public byte ShortAddress { get; set; }
        [DataMember] public string ShortTag { get; set; }
        [DataMember] public string LongTag { get; set; }
        [DataMember] public AddressingModeSelection AddressingMode { get; set; }
        [DataMember] public HartLongAddress LongAddress { get; set; }
    }

    [DataContract]
    public class HartDeviceWirelessAddress : HartDeviceAddress
    {
        public HartDeviceWirelessAddress(string shortTag, string longTag)
            : base(0, shortTag, longTag)
        {
        }

        public HartDeviceWirelessAddress(string shortTag, string longTag, byte shortAddress, AddressingModeSelection addressingMode, HartLongAddress longAddress)
            : base(shortAddress, shortTag, longTag)
        {
            AddressingMode = addressingMode;
            LongAddress = longAddress;
        }

        [DataMember] public ushort? NetworkID { get; set; }
    }

    [DataContract]
    public class HartNetworkData : FdtDatatype<HartNetworkData>
    {
        public enum PollingAddressRangeSelection
        {
            Unique,
            Range15,
            Range63,
        }

        public HartNetworkData(int retries, PollingAddressRangeSelection pollingAddressRange)
        {
            Retries = retries;
            PollingAddressRange = pollingAddressRange;
        }

        [DataMember] public int Retries { get; set; }
        [DataMember] public PollingAddressRangeSelection PollingAddressRange { get; set; }
        [DataMember] public int HartRevision { get; set; }
    }
}

namespace Fdt.Communication.Hart
{
    using System;
    using System.Runtime.Serialization;
    using Fdt.Dtm.Network.Hart;

    [DataContract]
    public class HartConnectRequest : ConnectRequest
    {
        public HartConnectRequest(Guid protocolId, Guid dtmSystemTag, HartDeviceAddress address)
        {
            ProtocolId = protocolId;
            DtmSystemTag = dtmSystemTag;
            Address = address;
        }

        [DataMember] public Guid BusProtocolId { get; set; }
        [DataMember] public HartDeviceAddress Address { get; set; }
    }

    [DataContract]
    public class HartDisconnectRequest : DisconnectRequest
    {
        public HartDisconnectRequest(Guid communicationReference)
        {
            CommunicationReference = communicationReference;
        }
    }

    [DataContract]
    public class HartTransactionRequest : TransactionRequest
    {
        public HartTransactionRequest()
        {
        }

        public HartTransactionRequest(byte commandNumber)
        {
            CommandNumber = commandNumber;
        }

        [DataMember] public byte CommandNumber { get; set; }
        [DataMember] public byte[] CommunicationData { get; set; }
    }

    /// <summary>Response code byte (command status) and field device status byte of a HART reply.</summary>
    [DataContract]
    public class HartStatus : FdtDatatype<HartStatus>
    {
        [DataMember] public int? CommandStatus { get; set; }
        [DataMember] public byte DeviceStatus { get; set; }
    }

    [DataContract]
    public class HartTransactionResponse : TransactionResponse
    {
        [DataMember] public int CommandNumber { get; set; }
        [DataMember] public HartStatus Status { get; set; } = new HartStatus();
        [DataMember] public byte[] CommunicationData { get; set; }
    }
}

namespace Fdt.Datatypes.Hart
{
    using System;
    using System.Runtime.Serialization;
    using Fdt.Dtm;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.Network.Hart;

    /// <summary>What a HART scan read from a device (command 0 data and the address it answered on).</summary>
    [DataContract]
    public class HartDeviceScanInfo : FdtDatatype<HartDeviceScanInfo>
    {
        [DataMember] public int ManufacturerIdentificationCode { get; set; }
        [DataMember] public int DeviceTypeCode { get; set; }
        [DataMember] public int DeviceRevisionLevel { get; set; }
        [DataMember] public int? DeviceProfile { get; set; }
        [DataMember] public Guid BusProtocolId { get; set; }
        [DataMember] public HartDeviceAddress Address { get; set; }
        [DataMember] public PhysicalLayer ScannedPhysicalLayer { get; set; }
    }

    /// <summary>HART identification of a device type: each value is compared with the scanned one.</summary>
    [DataContract]
    public class HartDeviceIdentInfo : ProtocolDeviceIdentInfo
    {
        public HartDeviceIdentInfo(Guid protocolId, DeviceIdentValue<int?> manufacturerId, DeviceIdentValue<int?> deviceTypeId, DeviceIdentValue<int?> identValue3,
            DeviceIdentValue<int?> identValue4, DeviceIdentValue<int?> identValue5, DeviceIdentValue<int?> deviceRevisionLevel, DeviceIdentValue<int?> identValue7,
            DeviceIdentValue<int?> identValue8, DeviceIdentValue<int?> deviceIdentTag)
        {
            ProtocolId = protocolId;
            ManufacturerId = manufacturerId;
            DeviceTypeId = deviceTypeId;
            IdentValue3 = identValue3;
            IdentValue4 = identValue4;
            IdentValue5 = identValue5;
            DeviceRevisionLevel = deviceRevisionLevel;
            IdentValue7 = identValue7;
            IdentValue8 = identValue8;
            DeviceIdentTag = deviceIdentTag;
        }

        [DataMember] public DeviceIdentValue<int?> ManufacturerId { get; set; }
        [DataMember] public DeviceIdentValue<int?> DeviceTypeId { get; set; }
        [DataMember] public DeviceIdentValue<int?> IdentValue3 { get; set; }
        [DataMember] public DeviceIdentValue<int?> IdentValue4 { get; set; }
        [DataMember] public DeviceIdentValue<int?> IdentValue5 { get; set; }
        [DataMember] public DeviceIdentValue<int?> DeviceRevisionLevel { get; set; }
        [DataMember] public DeviceIdentValue<int?> IdentValue7 { get; set; }
        [DataMember] public DeviceIdentValue<int?> IdentValue8 { get; set; }
        [DataMember] public DeviceIdentValue<int?> DeviceIdentTag { get; set; }

        public override DeviceIdentValue ManufacturerIdent => ManufacturerId;

        public override DeviceIdentValue DeviceTypeIdent => DeviceTypeId;

        /// <summary>Compares manufacturer, device type and device revision with a HART scan result.</summary>
        public override DeviceIdentMatchResult Match(DeviceScanInfo deviceScanInfo)
        {
            var scanned = (deviceScanInfo as DeviceScanInfo<HartDeviceScanInfo>)?.ProtocolSpecificScanInfo;
            if (scanned == null)
            {
                return DeviceIdentMatchResult.From(MatchErrorType.ValueMismatch, MatchErrorType.ValueMismatch, null);
            }
            var errors = new FdtList<string>();
            if (DeviceRevisionLevel != null && !DeviceRevisionLevel.Match(scanned.DeviceRevisionLevel, out _))
            {
                errors.Add(nameof(DeviceRevisionLevel));
            }
            MatchErrorType? manufacturerError = null, deviceTypeError = null;
            ManufacturerId?.Match(scanned.ManufacturerIdentificationCode, out manufacturerError);
            DeviceTypeId?.Match(scanned.DeviceTypeCode, out deviceTypeError);
            return DeviceIdentMatchResult.From(manufacturerError, deviceTypeError, errors);
        }
    }
}
