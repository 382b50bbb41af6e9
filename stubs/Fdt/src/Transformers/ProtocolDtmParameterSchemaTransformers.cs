// Stands in for: FDT 2 .NET standard, Fdt.Transformers.Hart/.Profibus/.Profinet parameter transformers: the
// protocol-specific bus information and exported variables of the FDT 1.2.1 DTM parameter document, in the form the
// DTM adapter's protocol providers read them back (032 ParseParameterXml: SlaveAddress and the FdtHartExtension
// variables; 022: MasterSlaveBus; 031: UserDefinedBus/pnio:DeviceList/pnio:Network).
namespace Fdt.Transformers.Hart
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.Network.Hart;

    public class HartDtmParameterSchemaTransformer : DtmParameterSchemaTransformer
    {
        protected override void AddBusInformation(XElement busInformation, object protocolSpecificAddress, NetworkDataInfo networkDataInfo)
        {
            var address = protocolSpecificAddress as HartDeviceAddress;
            busInformation.Add(new XElement(Ns + "SlaveAddress", new XAttribute("slaveAddress", address?.ShortAddress ?? 0)));
        }

        /// <summary>
        /// FdtHartExtension: the active protocol (the first supported one, as an enumerator entry named by its id), the
        /// HART address (addressing mode, tags, the five long address bytes, the wireless network id) and the HART network
        /// data (HART version, polling address range).
        /// </summary>
        protected override void AddExportedVariables(XElement exported, AddressInfo addressInfo, NetworkDataInfo networkDataInfo, List<Guid> supportedProtocolsIdList)
        {
            var address = addressInfo?.DeviceAddresses?.Count > 0 ? (addressInfo.DeviceAddresses[0] as DeviceAddress<HartDeviceAddress>)?.ProtocolSpecificDeviceAddress : null;
            var networkData = FindNetworkData<HartNetworkData>(networkDataInfo);
            var extension = Variables("FdtHartExtension");
            if (supportedProtocolsIdList.Count > 0)
            {
                extension.Add(EnumeratorVariable("activeProtocolId", 0, supportedProtocolsIdList[0].ToString()));
            }

            var deviceAddress = Variables("HartDeviceAddress",
                EnumeratorVariable("addressingMode", (int)(address?.AddressingMode ?? HartDeviceAddress.AddressingModeSelection.HartShortAddress), AddressingMode(address?.AddressingMode)),
                StringVariable("shortTag", address?.ShortTag),
                StringVariable("longTag", address?.LongTag));
            var longAddress = address?.LongAddress?.Bytes ?? new byte[5];
            for (int i = 1; i <= 5; i++)
            {
                deviceAddress.Add(NumberVariable("longAddressByte" + i, "byte", longAddress[i - 1]));
            }

            if (address is HartDeviceWirelessAddress wireless && wireless.NetworkID.HasValue)
            {
                deviceAddress.Add(NumberVariable("networkID", "unsigned", wireless.NetworkID.Value));
            }

            extension.Add(deviceAddress);
            extension.Add(Variables("HartNetworkData",
                NumberVariable("hartVersion", "int", networkData?.HartRevision ?? 0),
                EnumeratorVariable("pollingAddressRange", networkData?.PollingAddressRange == HartNetworkData.PollingAddressRangeSelection.Range63 ? 1 : 0,
                    networkData?.PollingAddressRange == HartNetworkData.PollingAddressRangeSelection.Range63 ? "0 to 63" : "0 to 15")));
            exported.Add(extension);
        }

        private static string AddressingMode(HartDeviceAddress.AddressingModeSelection? mode)
        {
            switch (mode)
            {
                case HartDeviceAddress.AddressingModeSelection.HartShortTag: return "shortTag";
                case HartDeviceAddress.AddressingModeSelection.HartLongTag: return "longTag";
                case HartDeviceAddress.AddressingModeSelection.HartLongAddress: return "longAddress";
                default: return "shortAddress";
            }
        }
    }
}

namespace Fdt.Transformers.Profibus
{
    using System.Xml.Linq;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.Network.Profibus;

    public class ProfibusDtmParameterSchemaTransformer : DtmParameterSchemaTransformer
    {
        protected override void AddBusInformation(XElement busInformation, object protocolSpecificAddress, NetworkDataInfo networkDataInfo)
        {
            var address = protocolSpecificAddress as ProfibusDeviceAddress;
            busInformation.Add(new XElement(Ns + "MasterSlaveBus", new XAttribute("busAddress", address?.BusAddress ?? 0)));
        }
    }
}

namespace Fdt.Transformers.Profinet
{
    using System.Xml.Linq;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.Network.Profinet;

    public class PnDtmParameterSchemaTransformer : DtmParameterSchemaTransformer
    {
        private static readonly XNamespace NsPnio = "x-schema:FDTProfinetIODeviceListSchema.xml";

        protected override void AddNamespaces(XElement root)
        {
            root.Add(new XAttribute(XNamespace.Xmlns + "pnio", NsPnio.NamespaceName));
        }

        /// <summary>UserDefinedBus with the device's PROFINET network settings (station name, IP, mask, gateway, MAC).</summary>
        protected override void AddBusInformation(XElement busInformation, object protocolSpecificAddress, NetworkDataInfo networkDataInfo)
        {
            var address = protocolSpecificAddress as PnDeviceAddress;
            var network = new XElement(NsPnio + "Network",
                new XAttribute("nameOfStation", address?.NameOfStation ?? string.Empty),
                new XAttribute("ipAddress", address?.IPAddress?.ToString() ?? "0.0.0.0"),
                new XAttribute("ipSubnetMask", address?.IPSubnetMask?.ToString() ?? "0.0.0.0"),
                new XAttribute("ipDefaultGateway", address?.IPDefaultGateway?.ToString() ?? "0.0.0.0"),
                new XAttribute("macAddress", address?.MacAddress == null ? string.Empty : System.BitConverter.ToString(address.MacAddress)));
            busInformation.Add(new XElement(Ns + "UserDefinedBus", new XElement(NsPnio + "DeviceList", network)));
        }
    }
}
