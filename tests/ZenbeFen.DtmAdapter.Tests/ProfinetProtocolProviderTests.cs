/*
 * Checks the PROFINET provider's parameter document: a device's station name, IP settings and MAC
 * address are written with CreateParameterXml and read back with ParseParameterXml, and a
 * malformed IP address is reported. Parse loads the text, registers the fdt prefix, and returns
 * the first device address stored under the PROFINET protocol id. OneAddressNetworkData feeds the
 * writer one active protocol and one address.
 */
using System;
using System.Net;
using System.Xml;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Profinet;
using Xunit;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.ProtocolProfinet;
using ZenbeFen.FdiDtm.Core;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>The PROFINET provider's parameter document: the device's network settings out to the frame and back.</summary>
public class ProfinetProtocolProviderTests
{
    /// <summary>
    /// The protocol id used both for the bus category and as the key into the parsed addresses.
    /// </summary>
    private static readonly Guid ProfinetId = ZenbeFen.FdiDtm.ProtocolProfinet.ProfinetInfo.ProtocolId;

    [Fact]
    public void StationNameAndAddressesComeBackFromTheParameterDocument()
    {
        var provider = new ProtocolProviderProfinet(new[] { new BusCategory(ProfinetId, "PROFINET IO") }, new NullLogger());
        // Every field set here is compared after the round trip, the MAC address as its six bytes.
        var address = new PnDeviceAddress
        {
            NameOfStation = "pn-station-1",
            IPAddress = IPAddress.Parse("192.0.2.10"),
            IPSubnetMask = IPAddress.Parse("255.255.255.0"),
            IPDefaultGateway = IPAddress.Parse("192.0.2.1"),
            MacAddress = new byte[] { 0x00, 0x0E, 0x8C, 0x01, 0x02, 0x03 },
        };

        // AllDataLoaded and system tag "PN1" are passed through; only the address taken from the
        // network data is checked afterwards.
        var xml = provider.CreateParameterXml(new DeviceTypeInfo(), ModificationInDtm.AllDataLoaded, ModificationInDevice.NoModificationInDevice,
            new OneAddressNetworkData(ProfinetId, address), "PN1", null);
        // The written document must lose the parameter schema namespace before Parse loads it, as
        // in the HART round trip.
        var parsed = Parse(provider, xml.RemoveDTMParameterSchemaNamespace(), out var errors);

        Assert.Null(errors);
        Assert.Equal("pn-station-1", parsed.NameOfStation);
        Assert.Equal(address.IPAddress, parsed.IPAddress);
        Assert.Equal(address.IPSubnetMask, parsed.IPSubnetMask);
        Assert.Equal(address.IPDefaultGateway, parsed.IPDefaultGateway);
        Assert.Equal(address.MacAddress, parsed.MacAddress);
    }

    [Fact]
    public void AnAddressThatIsNoIpAddressIsReported()
    {
        var provider = new ProtocolProviderProfinet(new[] { new BusCategory(ProfinetId, "PROFINET IO") }, new NullLogger());
        // The hand-written document declares a pnio prefix and puts the device list under
        // UserDefinedBus; only ipAddress holds a bad value.
        var xml = "<FDT xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" xmlns:pnio=\"x-schema:PnioSchema.xml\"><DtmDevice><BusInformation><UserDefinedBus>" +
                  "<pnio:DeviceList><pnio:Network nameOfStation=\"s\" ipAddress=\"not-an-address\"/></pnio:DeviceList>" +
                  "</UserDefinedBus></BusInformation></DtmDevice></FDT>";

        var parsed = Parse(provider, xml, out var errors);

        // Parse returns null here, so the provider must store a null protocol-specific address
        // under the PROFINET key rather than drop the entry, or the index and cast inside Parse
        // would throw.
        Assert.Null(parsed);
        Assert.Contains("ipAddress", errors);
    }

    /// <summary>
    /// Indexes the result by the PROFINET id and takes the first device address, so any document it
    /// is given must yield at least that one entry.
    /// </summary>
    private static PnDeviceAddress Parse(ProtocolProviderProfinet provider, string xml, out string errors)
    {
        var document = new XmlDocument();
        document.LoadXml(xml);
        var namespaces = new XmlNamespaceManager(document.NameTable);
        namespaces.AddNamespace("fdt", "x-schema:FDTDataTypesSchema.xml");
        var addresses = provider.ParseParameterXml(document, namespaces, out _, out _, out errors);
        return ((DeviceAddress<PnDeviceAddress>)addresses[ProfinetId].DeviceAddresses[0]).ProtocolSpecificDeviceAddress;
    }

    private sealed class OneAddressNetworkData : INetworkData
    {
        /// <summary>
        /// The one address returned for any protocol id asked.
        /// </summary>
        private readonly AddressInfo _Address;

        public OneAddressNetworkData(Guid protocolId, PnDeviceAddress address)
        {
            ActiveProtocols = new FdtList<BusCategory>(new BusCategory(protocolId, "PROFINET IO"));
            _Address = new AddressInfo(protocolId) { DeviceAddresses = new FdtList<DeviceAddress>(new DeviceAddress<PnDeviceAddress>(1, address)) };
        }

        public FdtList<BusCategory> ActiveProtocols { get; set; }
        public event AddressInfoChangedEventHandler AddressInfoChanged;
        public event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged;
        public AddressInfo GetAddressInfo(Guid protocolId) => _Address;
        public NetworkDataInfo GetNetworkDataInfo(Guid protocolId) => new NetworkDataInfo { ProtocolId = protocolId, NetworkDataItems = new FdtList<NetworkDataItem>() };
        /// <summary>
        /// Both setters do nothing, and the events are never raised.
        /// </summary>
        public void SetAddressInfo(AddressInfo deviceAddresses) { }
        public void SetNetworkData(NetworkData networkData) { }
    }
}
