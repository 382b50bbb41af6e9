/*
 * Checks how ProtocolProviderHart turns a channel's FDT 1 XML answer into FDT 2 transaction
 * responses, and how it writes a parameter document from the DTM's network data and reads it back.
 * Provider builds the provider under test, and Frame wraps an answer body in the root element the
 * channel sends. The round trip writes the document with CreateParameterXml, strips the parameter
 * schema namespace and registers the fdt prefix, then calls ParseParameterXml. Two further
 * documents, one without a slave address and one without any HART element, pin down the error text
 * and the active protocol the parser falls back to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Datatypes.Hart;
using Fdt.Dtm;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;
using Fdt.Hart;
using Xunit;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.ProtocolHart;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.ProtocolSupport;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>
/// The HART protocol provider's rules under the adapter's transaction and Get/SetParameters jobs: the channel's error
/// answers, the address forms and active protocol of the parameter document, and its missing slave address.
/// </summary>
public class HartProtocolProviderTests
{
    /// <summary>
    /// With no categories given, the provider gets one HART basic bus category of type Device, so
    /// Provider() supports the basic protocol only. Passing categories replaces that default rather
    /// than adding to it.
    /// </summary>
    private static ProtocolProviderHart Provider(params BusCategory[] categories) =>
        new ProtocolProviderHart(categories.Length == 0 ? new[] { HartBasicInfo.CreateBusCategory(BusCategory.CategoryType.Device) } : categories, new NullLogger());

    [Fact]
    public void ChannelsCommunicationErrorComesBackAsErrorResponseAndAnUnknownAnswerFails()
    {
        var provider = Provider();
        // Neither frame body below names this reference, so the conversion can only take its
        // identity from the request list passed with it.
        var reference = Guid.NewGuid();
        // The frame body carries no id, so the Id assertion shows the error response takes "req-1"
        // from this request.
        var request = new HartTransactionRequest(3) { Id = "req-1", CommunicationData = new byte[] { 0x01, 0xAB } };

        // Single() throws unless exactly one response comes back for the one request. The
        // errorCode text "Timeout" is expected to map onto CommunicationErrors.Timeout.
        var failed = provider.ConvertToFdt2TransactionResponse(
            Frame("<CommunicationError errorCode=\"Timeout\" errorDescriptor=\"no answer\"/>"),
            new FdtList<TransactionRequest>(request), reference).Single();
        Assert.IsType<DtmCommunicationErrorTransactionResponse>(failed);
        Assert.Equal(CommunicationErrors.Timeout, failed.ErrorInformation.Error);
        Assert.Equal("req-1", failed.Id);

        // An element the provider does not recognise must throw FdtXmlTransformationException
        // rather than yield an empty list.
        Assert.Throws<FdtXmlTransformationException>(() => provider.ConvertToFdt2TransactionResponse(
            Frame("<Unexpected/>"), new FdtList<TransactionRequest>(request), reference));
    }

    [Fact]
    public void ParameterDocumentCarriesAddressAndActiveProtocolBackIntoFdt2()
    {
        // FSK is added next to the basic category so that the active protocol read back can differ
        // from the basic protocol.
        var provider = Provider(HartBasicInfo.CreateBusCategory(BusCategory.CategoryType.Device), HartFskInfo.CreateBusCategory(BusCategory.CategoryType.Device));
        // Each field set here is checked after the round trip: short address 5, short tag "PT200",
        // the short-tag addressing mode and the five long-address bytes 1 to 5.
        var address = new HartDeviceAddress(5, "PT200", "pressure 200")
        {
            AddressingMode = HartDeviceAddress.AddressingModeSelection.HartShortTag,
            LongAddress = new HartLongAddress(1, 2, 3, 4, 5),
        };
        // NetworkDataStandIn reports FSK as the only active protocol and this address as its one
        // device address.
        var network = new NetworkDataStandIn(HartFskInfo.ProtocolId, address);

        // The provider reads its address from the network data passed here, so the values above
        // are the only source of what is written.
        var xml = provider.CreateParameterXml(new DeviceTypeInfo(), ModificationInDtm.DataModifiedInDtm, ModificationInDevice.NoModificationInDevice, network, "PT200", null);

        // The adapter strips the parameter schema's default namespace before it parses a frame's document.
        var document = new XmlDocument();
        document.LoadXml(xml.RemoveDTMParameterSchemaNamespace());
        var namespaces = new XmlNamespaceManager(document.NameTable);
        // The fdt prefix maps to the same data types schema that Frame declares.
        namespaces.AddNamespace("fdt", "x-schema:FDTDataTypesSchema.xml");
        // The result is keyed by protocol id, and the active protocol and the error text come back
        // through out parameters; the second out value is not checked.
        var addresses = provider.ParseParameterXml(document, namespaces, out var activeProtocol, out _, out var errors);

        // A null error text means the document parsed without complaint.
        Assert.Null(errors);
        Assert.Equal(HartFskInfo.ProtocolId, activeProtocol);
        // The cast fails if the parser builds any address type other than
        // DeviceAddress<HartDeviceAddress> under the FSK key.
        var parsed = ((DeviceAddress<HartDeviceAddress>)addresses[HartFskInfo.ProtocolId].DeviceAddresses[0]).ProtocolSpecificDeviceAddress;
        Assert.Equal(5, parsed.ShortAddress);
        Assert.Equal("PT200", parsed.ShortTag);
        Assert.Equal(HartDeviceAddress.AddressingModeSelection.HartShortTag, parsed.AddressingMode);
        // The long address is compared by its Bytes, so all five bytes must survive in order.
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, parsed.LongAddress.Bytes);
    }

    [Fact]
    public void ParameterDocumentWithoutSlaveAddressIsReportedNotGuessed()
    {
        var document = new XmlDocument();
        document.LoadXml("<FDT><DtmDevice><BusInformation/></DtmDevice></FDT>");
        // This document has a BusInformation element but no SlaveAddress, and its namespace
        // manager has no fdt prefix registered.
        var addresses = Provider().ParseParameterXml(document, new XmlNamespaceManager(document.NameTable), out var activeProtocol, out _, out var errors);

        // The missing element is reported by name in the error text, and no address is returned in
        // its place.
        Assert.Contains("SlaveAddress", errors);
        Assert.Empty(addresses);
        // With no protocol found in the document, the active protocol stays HART basic.
        Assert.Equal(HartBasicInfo.ProtocolId, activeProtocol);
    }

    [Fact]
    public void ParameterDocumentWithoutHartExtensionKeepsTheDefaultActiveProtocol()
    {
        var document = new XmlDocument();
        // A slave address 3 with no HART-specific element must parse without errors and still
        // leave HART basic as the active protocol.
        document.LoadXml("<FDT><DtmDevice><BusInformation><SlaveAddress slaveAddress=\"3\"/></BusInformation></DtmDevice></FDT>");
        var namespaces = new XmlNamespaceManager(document.NameTable);
        namespaces.AddNamespace("fdt", "x-schema:FDTDataTypesSchema.xml");
        Provider().ParseParameterXml(document, namespaces, out var activeProtocol, out _, out var errors);

        Assert.Null(errors);
        Assert.Equal(HartBasicInfo.ProtocolId, activeProtocol);
    }

    /// <summary>
    /// The body's elements fall under the HART communication schema as the default namespace, with
    /// fdt declared for attributes such as error descriptors.
    /// </summary>
    private static string Frame(string body) =>
        "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" + body + "</FDT>";

    /// <summary>The network data of a DTM as the FDT 2 DTM reports them: one active protocol and its address.</summary>
    private sealed class NetworkDataStandIn : INetworkData
    {
        /// <summary>
        /// Built once in the constructor and returned for whatever protocol id is asked.
        /// </summary>
        private readonly AddressInfo _Address;

        public NetworkDataStandIn(Guid protocolId, HartDeviceAddress address)
        {
            // One active protocol, labelled "HART" whatever id is passed in.
            ActiveProtocols = new FdtList<BusCategory>(new BusCategory(protocolId, "HART"));
            _Address = new AddressInfo(protocolId) { DeviceAddresses = new FdtList<DeviceAddress>(new DeviceAddress<HartDeviceAddress>(1, address)) };
        }

        public FdtList<BusCategory> ActiveProtocols { get; set; }
        public event AddressInfoChangedEventHandler AddressInfoChanged;
        public event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged;
        /// <summary>
        /// The protocolId argument is ignored, so any lookup gets the single address.
        /// </summary>
        public AddressInfo GetAddressInfo(Guid protocolId) => _Address;
        public NetworkDataInfo GetNetworkDataInfo(Guid protocolId) => new NetworkDataInfo { ProtocolId = protocolId, NetworkDataItems = new FdtList<NetworkDataItem>() };
        /// <summary>
        /// The setters do nothing, and neither event is ever raised.
        /// </summary>
        public void SetAddressInfo(AddressInfo deviceAddresses) { }
        public void SetNetworkData(NetworkData networkData) { }
    }
}
