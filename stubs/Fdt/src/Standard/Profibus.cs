// Stands in for: FDT 2 .NET standard, the PROFIBUS protocol annex (Fdt.Profibus, Fdt.Dtm.Network.Profibus,
// Fdt.Communication.Profibus, Fdt.Datatypes.Profibus, Fdt.Dtm.Profibus, Fdt.Dtm.IO.Profibus): protocol identifier, DP/V1
// transactions, addresses, network data, scan and identification data. The protocol identifier is the one the DTM parts name.
namespace Fdt.Profibus
{
    using System;

    public static class ProfibusDpv1Info
    {
        public static readonly Guid ProtocolId = new Guid("036D1499-387B-11D4-86E1-00E0987270B9");
    }
}

namespace Fdt.Dtm.Network.Profibus
{
    using System.Runtime.Serialization;

    [DataContract]
    public class ProfibusDeviceAddress : FdtDatatype<ProfibusDeviceAddress>
    {
        public ProfibusDeviceAddress()
        {
        }

        public ProfibusDeviceAddress(byte busAddress)
        {
            BusAddress = busAddress;
        }

        [DataMember] public byte BusAddress { get; set; }
    }

    /// <summary>PROFIBUS bus parameters of a device: slave flags, parameter data, configuration data and lengths.</summary>
    [DataContract]
    public class ProfibusNetworkData : FdtDatatype<ProfibusNetworkData>
    {
        [DataMember] public Document DeviceDescriptionReference { get; set; }
        [DataMember] public bool SlaveFlagExtraAlarmSap { get; set; }
        [DataMember] public bool SlaveFlagDpv1DataTypes { get; set; }
        [DataMember] public bool SlaveFlagDpv1Slave { get; set; }
        [DataMember] public bool SlaveFlagPublisherSupport { get; set; }
        [DataMember] public bool SlaveFlagFailSafe { get; set; }
        [DataMember] public bool SlaveFlagNaToAbort { get; set; }
        [DataMember] public bool SlaveFlagIgnoreAutoClear { get; set; }
        [DataMember] public byte MaxDiagDataLen { get; set; }
        [DataMember] public byte MaxAlarmLen { get; set; }
        [DataMember] public byte MaxChannelDataLen { get; set; }
        [DataMember] public byte DiagUpdateDelay { get; set; }
        [DataMember] public byte AlarmMode { get; set; }
        [DataMember] public ushort C1ResponseTimeout { get; set; }
        [DataMember] public bool PrmDataWdOn { get; set; }
        [DataMember] public bool PrmDataFreezeMode { get; set; }
        [DataMember] public bool PrmDataSyncMode { get; set; }
        [DataMember] public bool PrmDataLockReq { get; set; }
        [DataMember] public bool PrmDataUnlockReq { get; set; }
        [DataMember] public byte PrmDataWdFact1 { get; set; }
        [DataMember] public byte PrmDataWdFact2 { get; set; }
        [DataMember] public byte PrmDataMinTsdr { get; set; }
        [DataMember] public ushort PrmDataIdentNumber { get; set; }
        [DataMember] public byte PrmDataGroupIdent { get; set; }
        [DataMember] public bool PrmDataWdBase1ms { get; set; }
        [DataMember] public bool PrmDataFailSafe { get; set; }
        [DataMember] public bool PrmDataFailSafeRequired { get; set; }
        [DataMember] public bool PrmDataDpv1Enable { get; set; }
        [DataMember] public bool PrmDataCheckCfgMode { get; set; }
        [DataMember] public bool PrmDataUpdateAlarmRequired { get; set; }
        [DataMember] public bool PrmDataUpdateAlarm { get; set; }
        [DataMember] public bool PrmDataStatusAlarmRequired { get; set; }
        [DataMember] public bool PrmDataStatusAlarm { get; set; }
        [DataMember] public bool PrmDataManufacturerSpecificAlarmRequired { get; set; }
        [DataMember] public bool PrmDataManufacturerSpecificAlarm { get; set; }
        [DataMember] public bool PrmDataDiagnosticAlarmRequired { get; set; }
        [DataMember] public bool PrmDataDiagnosticAlarm { get; set; }
        [DataMember] public bool PrmDataProcessAlarmRequired { get; set; }
        [DataMember] public bool PrmDataProcessAlarm { get; set; }
        [DataMember] public bool PrmDataPullPlugAlarmRequired { get; set; }
        [DataMember] public bool PrmDataPullPlugAlarm { get; set; }
        [DataMember] public bool PrmDataBlockStructure { get; set; }
        [DataMember] public bool PrmDataBlockStructureRequired { get; set; }
        [DataMember] public bool PrmDataIsochronMode { get; set; }
        [DataMember] public bool PrmDataIsochronModeRequired { get; set; }
        [DataMember] public bool PrmDataPrmCmd { get; set; }
        [DataMember] public byte[] PrmDataUsrPrmData { get; set; }
        [DataMember] public byte[] AddTabData { get; set; }
        [DataMember] public byte[] SlaveUserData { get; set; }
        [DataMember] public byte[] ExtPrmData { get; set; }
        [DataMember] public ushort MaxModules { get; set; }
        [DataMember] public ushort MaxInputLen { get; set; }
        [DataMember] public ushort MaxOutputLen { get; set; }
        [DataMember] public ushort MaxDataLen { get; set; }
        [DataMember] public byte[] CfgData { get; set; }
        [DataMember] public ushort CurrentInputLen { get; set; }
        [DataMember] public ushort CurrentOutputLen { get; set; }
    }
}

namespace Fdt.Communication.Profibus
{
    using System;
    using System.Runtime.Serialization;
    using Fdt.Dtm.Network.Profibus;

    [DataContract]
    public class Dpv1ConnectRequest : ConnectRequest
    {
        public Dpv1ConnectRequest(Guid dtmSystemTag, int timeout, ProfibusDeviceAddress address)
        {
            DtmSystemTag = dtmSystemTag;
            Timeout = timeout;
            Address = address;
        }

        [DataMember] public int Timeout { get; set; }
        [DataMember] public ProfibusDeviceAddress Address { get; set; }
    }

    [DataContract]
    public class Dpv1ConnectResponse : ConnectResponse
    {
        [DataMember] public ProfibusDeviceAddress BusAddress { get; set; }
        [DataMember] public int Api { get; set; }
    }

    [DataContract]
    public class Dpv1DisconnectRequest : DisconnectRequest
    {
        public Dpv1DisconnectRequest(Guid communicationReference, bool abort)
        {
            CommunicationReference = communicationReference;
            Abort = abort;
        }

        [DataMember] public bool Abort { get; set; }
    }

    [DataContract]
    public class Dpv1ReadRequest : TransactionRequest
    {
        public Dpv1ReadRequest()
        {
        }

        public Dpv1ReadRequest(byte slot, byte index)
        {
            Slot = slot;
            Index = index;
        }

        [DataMember] public byte Slot { get; set; }
        [DataMember] public byte Index { get; set; }
    }

    [DataContract]
    public class Dpv1WriteRequest : TransactionRequest
    {
        public Dpv1WriteRequest()
        {
        }

        public Dpv1WriteRequest(byte slot, byte index, byte[] data)
        {
            Slot = slot;
            Index = index;
            CommunicationData = data;
        }

        [DataMember] public byte Slot { get; set; }
        [DataMember] public byte Index { get; set; }
        [DataMember] public byte[] CommunicationData { get; set; }
    }

    [DataContract]
    public class Dpv1ReadResponse : TransactionResponse
    {
        [DataMember] public byte Slot { get; set; }
        [DataMember] public byte Index { get; set; }
        [DataMember] public byte[] CommunicationData { get; set; }
        /// <summary>The DP/V1 error bytes (error decode, error code 1, error code 2); all zero when the read succeeded.</summary>
        [DataMember] public byte[] ErrorCode { get; set; }
    }

    [DataContract]
    public class Dpv1WriteResponse : TransactionResponse
    {
        [DataMember] public byte Slot { get; set; }
        [DataMember] public byte Index { get; set; }
        /// <summary>The DP/V1 error bytes (error decode, error code 1, error code 2); all zero when the write succeeded.</summary>
        [DataMember] public byte[] ErrorCode { get; set; }
    }
}

namespace Fdt.Datatypes.Profibus
{
    using System.Runtime.Serialization;

    public enum ProfibusDatatype
    {
        Byte,
        Int,
        Unsigned,
        Float,
        Double,
        Ascii,
        Binary,
        Date,
        Time,
        DateAndTime,
        Duration,
        BitString,
        Integer,
        Integer64,
        Long,
        Short,
        OctetString,
        UnsignedInteger8,
        UnsignedInteger16,
        UnsignedInteger32,
        VisibleString,
    }

    /// <summary>The data type and length of one PROFIBUS IO signal.</summary>
    [DataContract]
    public class ProfibusDatatypeInfo : FdtDatatype<ProfibusDatatypeInfo>
    {
        [DataMember] public ProfibusDatatype Datatype { get; set; }
        [DataMember] public uint ByteLength { get; set; }
    }
}

namespace Fdt.Dtm.Profibus
{
    using System;
    using System.Runtime.Serialization;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.Network.Profibus;

    /// <summary>Profile-specific (DP or PA) part of a PROFIBUS identification.</summary>
    [DataContract]
    [KnownType(typeof(ProfibusIdentInfoDp))]
    [KnownType(typeof(ProfibusIdentInfoPa))]
    public abstract class ProfibusBaseIdentInfo : FdtDatatype<ProfibusBaseIdentInfo>
    {
    }

    [DataContract]
    public class ProfibusIdentInfoDp : ProfibusBaseIdentInfo
    {
    }

    /// <summary>PA profile identification (directory and identification objects of a PA device).</summary>
    [DataContract]
    public class ProfibusIdentInfoPa : ProfibusBaseIdentInfo
    {
        public ProfibusIdentInfoPa(DeviceIdentValue<string> value1, DeviceIdentValue<string> value2, DeviceIdentValue<string> value3,
            DeviceIdentValue<ushort> value4, DeviceIdentValue<ushort> value5, DeviceIdentValue<ushort> value6,
            DeviceIdentValue<ushort> deviceRevision, DeviceIdentValue<ushort> value8)
        {
            Values = new object[] { value1, value2, value3, value4, value5, value6, deviceRevision, value8 };
            DeviceRevision = deviceRevision;
        }

        [DataMember] public object[] Values { get; set; }
        [DataMember] public DeviceIdentValue<ushort> DeviceRevision { get; set; }
    }

    /// <summary>PROFIBUS identification of a device type.</summary>
    [DataContract]
    public class ProfibusDeviceIdentInfo : ProtocolDeviceIdentInfo
    {
        public ProfibusDeviceIdentInfo()
        {
        }

        public ProfibusDeviceIdentInfo(DeviceIdentValue<ushort?> manufacturerId, DeviceIdentValue<ushort?> deviceTypeCode, DeviceIdentValue<string> softwareRevision,
            DeviceIdentValue<string> hardwareRevision, DeviceIdentValue<string> manufacturerSpecificExtension, ProfibusBaseIdentInfo protocolSpecificIdentInfo)
        {
            ManufacturerId = manufacturerId;
            DeviceTypeCode = deviceTypeCode;
            SoftwareRevision = softwareRevision;
            HardwareRevision = hardwareRevision;
            ManufacturerSpecificExtension = manufacturerSpecificExtension;
            ProtocolSpecificIdentInfo = protocolSpecificIdentInfo;
        }

        [DataMember] public DeviceIdentValue<ushort?> ManufacturerId { get; set; }
        [DataMember] public DeviceIdentValue<ushort?> DeviceTypeCode { get; set; }
        [DataMember] public DeviceIdentValue<string> SoftwareRevision { get; set; }
        [DataMember] public DeviceIdentValue<string> HardwareRevision { get; set; }
        [DataMember] public DeviceIdentValue<string> ManufacturerSpecificExtension { get; set; }
        [DataMember] public DeviceIdentValue<Guid?> BusProtocol { get; set; }
        [DataMember] public ProfibusBaseIdentInfo ProtocolSpecificIdentInfo { get; set; }

        public override DeviceIdentValue ManufacturerIdent => ManufacturerId;

        /// <summary>Compares manufacturer and device type (ident number) with a PROFIBUS scan result.</summary>
        public override DeviceIdentMatchResult Match(DeviceScanInfo deviceScanInfo)
        {
            var scanned = (deviceScanInfo as DeviceScanInfo<ProfibusDeviceScanInfo>)?.ProtocolSpecificScanInfo;
            if (scanned == null)
            {
                return DeviceIdentMatchResult.From(MatchErrorType.ValueMismatch, MatchErrorType.ValueMismatch, null);
            }
            ManufacturerId.Match(scanned.ManufacturerId, out var manufacturerError);
            DeviceTypeCode.Match(scanned.DeviceTypeId, out var deviceTypeError);
            return DeviceIdentMatchResult.From(manufacturerError, deviceTypeError, null);
        }
    }

    [DataContract]
    public abstract class ProfibusBaseScanInfo : FdtDatatype<ProfibusBaseScanInfo>
    {
    }

    /// <summary>What a PROFIBUS scan found for one device.</summary>
    [DataContract]
    public class ProfibusDeviceScanInfo : FdtDatatype<ProfibusDeviceScanInfo>
    {
        public ProfibusDeviceScanInfo(ProfibusDeviceAddress address, Guid protocolId, PhysicalLayer physicalLayer, ushort manufacturerId, ushort deviceTypeId,
            string deviceRevision, string softwareRevision, string hardwareRevision, string manufacturerSpecificExtension, ProfibusBaseScanInfo protocolSpecificScanInfo)
        {
            Address = address;
            ProtocolId = protocolId;
            PhysicalLayer = physicalLayer;
            ManufacturerId = manufacturerId;
            DeviceTypeId = deviceTypeId;
            DeviceRevision = deviceRevision;
            SoftwareRevision = softwareRevision;
            HardwareRevision = hardwareRevision;
            ManufacturerSpecificExtension = manufacturerSpecificExtension;
            ProtocolSpecificScanInfo = protocolSpecificScanInfo;
        }

        [DataMember] public ProfibusDeviceAddress Address { get; set; }
        [DataMember] public Guid ProtocolId { get; set; }
        [DataMember] public PhysicalLayer PhysicalLayer { get; set; }
        [DataMember] public ushort ManufacturerId { get; set; }
        [DataMember] public ushort DeviceTypeId { get; set; }
        [DataMember] public string DeviceRevision { get; set; }
        [DataMember] public string SoftwareRevision { get; set; }
        [DataMember] public string HardwareRevision { get; set; }
        [DataMember] public string ManufacturerSpecificExtension { get; set; }
        [DataMember] public ProfibusBaseScanInfo ProtocolSpecificScanInfo { get; set; }
    }
}

namespace Fdt.Dtm.IO.Profibus
{
    using System.Runtime.Serialization;

    using Fdt.Datatypes.Profibus;

    /// <summary>Where a PROFIBUS IO signal lies: slot, index, bit position and length, data type.</summary>
    [DataContract]
    public class Dpv1IOSignalInfo : FdtDatatype<Dpv1IOSignalInfo>
    {
        [DataMember] public byte Slot { get; set; }
        [DataMember] public byte Index { get; set; }
        [DataMember] public int Api { get; set; }
        [DataMember] public ProfibusDatatypeInfo DatatypeInfo { get; set; }
        [DataMember] public uint BitPosition { get; set; }
        [DataMember] public uint BitLength { get; set; }
    }
}
