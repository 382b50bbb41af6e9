/*
 * Converts PROFINET IO communication, device identification and parameter data between FDT 2
 * objects and FDT 1.2.x XML strings for the DTM adapter. Connect, transaction and disconnect
 * requests become XML through the communication transformer set up in the constructor, and XML
 * frames coming back become response objects through the same transformer. Device identification
 * is written as a DeviceIdentification_IM element by the protected overrides, and parameter XML is
 * built by the parameter transformer. Parsing parameter XML walks from the UserDefinedBus node to
 * a pnio:Network element and reads station name, IP, subnet, gateway and MAC attributes into one
 * PROFINET device address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Profinet;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Profinet;
using Fdt.Transformers;
using Fdt.Transformers.Profinet;
using System.Linq;
using ZenbeFen.DtmAdapter.ProtocolSupport;
using ZenbeFen.FdiDtm.ProtocolProfinet;
using ZenbeFen.FdiDtm.ProtocolSupport;

namespace ZenbeFen.DtmAdapter.ProtocolProfinet
{
  internal class ProtocolProviderProfinet : DtmAdapterCommunicationProtocolProviderBase, IDtmAdapterCommunicationProtocolProvider
  {
    /// <summary>
    /// Shared by all instances and handed out by ToBusCategory; it pairs ProfinetInfo.ProtocolId
    /// with the label "PROFINET IO".
    /// </summary>
    private static readonly BusCategory BusCategoryProfinetPnRequired = new BusCategory(ProfinetInfo.ProtocolId, "PROFINET IO");

    // well known identification props of a PROFINET DTM
    private const string ProfinetIdentNameDTMSupportLevelId = "DTM Support Level ID";
    /// <summary>
    /// Matched against ProtocolSpecificName with an exact, case-sensitive string comparison in
    /// WriteDeviceIdentification, so a property spelled differently is treated as absent.
    /// </summary>
    private const string ProfinetIdentNameOrderId = "Order ID";
    private const string ProfinetIdentNameProfileId = "Profile ID";
    private const string ProfinetIdentNameProfileSpecificType = "Profile Specific Type";

    /// <summary>
    /// Returns the inherited list, which CreateParameterXml passes on to the parameter transformer.
    /// </summary>
    public List<Guid> SupportedProtocolsIdList { get { return _SupportedProtocolsIdList; } }
    /// <summary>
    /// Same id as ProfinetInfo.ProtocolId; ParseParameterXml uses it as the active protocol and as
    /// the only dictionary key.
    /// </summary>
    public Guid DefaultProtocolId { get { return FdiDtm.ProtocolProfinet.ProfinetInfo.ProtocolId; } }

    public ProtocolProviderProfinet(IEnumerable<BusCategory> busCategories, IDtmLogger logger)
      : base(busCategories, logger)
    {
      // Both transformers are created once here with Fdt120Compatibility enabled and then reused
      // by every build and convert method below.
      FdtCommunicationSchemaTransformer = new PnFdtCommunicationSchemaTransformer { Fdt120Compatibility = true };
      DtmParameterSchemaTransformer = new PnDtmParameterSchemaTransformer { Fdt120Compatibility = true };
    }


    // communication

    public string BuildFdt1ConnectRequest(ConnectRequest request)
    {
      // The as-cast gives null for any request that is not a PnConnectRequest, and that null is
      // still passed to the transformer.
      var castedRequest = request as PnConnectRequest;
      return FdtCommunicationSchemaTransformer.CreateConnectRequestXml(castedRequest);
    }

    public ConnectResponse ConvertToFdt2ConnectResponse(string fieldbusFrame)
    {
      // Connect responses go through the inherited fallback conversion rather than straight
      // through the transformer, unlike disconnect responses.
      return FallbackConvertToFdt2ConnectResponseInternal(fieldbusFrame);
    }


    public string BuildFdt1TransactionRequest(FdtList<TransactionRequest> requestList, Guid communicationReference)
    {
      // Only the first request is converted and any further entries are ignored, so the list must
      // hold at least one request.
      var request = requestList[0];
      string result;
      // The runtime type picks the CreateTransactionRequestXml overload; any request that is
      // neither read nor write ends in ArgumentException.
      if (request is PnReadRequest readRequest)
      {
        result = FdtCommunicationSchemaTransformer.CreateTransactionRequestXml(readRequest, communicationReference);
      }
      else if (request is PnWriteRequest writeRequest)
      {
        result = FdtCommunicationSchemaTransformer.CreateTransactionRequestXml(writeRequest, communicationReference);
      }
      else
      {
        throw new ArgumentException("Expected PnReadRequest or PnWriteRequest");
      }
      return result;
    }

    public FdtList<TransactionResponse> ConvertToFdt2TransactionResponse(string fieldbusFrame, FdtList<TransactionRequest> requestList, Guid communicationReference)
    {
      TransactionResponse transactionResponse;
      try
      {
        // First attempt: read the frame as an ordinary transaction response.
        transactionResponse = FdtCommunicationSchemaTransformer.CreateTransactionResponseFromXml(fieldbusFrame);
      }
      catch (FdtXmlTransformationException ex)
      {
        try
        {
          // A frame that is not a normal response may carry a communication error; it is wrapped
          // together with the communication reference so callers still receive a
          // TransactionResponse.
          var commError = FdtCommunicationSchemaTransformer.CreateCommunicationErrorFromXml(fieldbusFrame);
          transactionResponse = new DtmCommunicationErrorTransactionResponse(communicationReference, commError);
        }
        catch
        {
          // If the error reading fails as well, the exception thrown carries the message of the
          // first failure and that failure as inner exception, so the second failure is not what
          // gets reported.
          throw new FdtXmlTransformationException(ex.Message, ex);
        }
      }

      // The first request's Id is copied onto the response, on both the normal and the error path,
      // so the caller can pair it with its request.
      transactionResponse.Id = requestList[0].Id;

      return new FdtList<TransactionResponse>(transactionResponse);
    }


    public string BuildFdt1DisconnectRequest(DisconnectRequest request)
    {
      // As with connect, a request of another type becomes null here before reaching the
      // transformer.
      var castedRequest = request as PnDisconnectRequest;
      return FdtCommunicationSchemaTransformer.CreateDisconnectRequestXml(castedRequest);
    }

    public DisconnectResponse ConvertToFdt2DisconnectResponse(string fieldbusFrame)
    {
      return FdtCommunicationSchemaTransformer.CreateDisconnectResponseFromXml(fieldbusFrame);
    }

    public AbortMessage BuildAbortMessage(Guid fdt2CommunicationReference, string dtmSystemGuiLabel, string message)
    {
      // One AbortDetails entry combines the message with the DTM's GUI label.
      var details = new FdtList<AbortDetails>
          {
            new AbortDetails(message, dtmSystemGuiLabel)
          };

      return new PnAbortMessage(fdt2CommunicationReference, details) { Details = details };
    }

    /// <summary>
    /// Sample FDT 1.2.1 identification document with the same element layout that
    /// WriteDeviceIdentification produces.
    /// </summary>
    public override string Fdt121ExampleXml => "<?xml version=\"1.0\" encoding=\"utf-8\"?><FDT xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" xmlns:ident=\"x-schema:DTMIdentSchema.xml\" xmlns:pnioident=\"x-schema:FDTProfinetIOIdentSchema.xml\" xmlns:DevId=\"x-schema:FDTProfinetIODeviceTypeIdentSchema.xml\" xmlns=\"x-schema:FDTProfinetIODeviceTypeIdentSchema.xml\"><DevId:DeviceIdentifications fdt:busCategory=\"DFC98364-DAB8-493b-BB92-23B3F92FEBCD\"><DevId:DeviceIdentification_IM pnioident:idDTMSupportLevel=\"genericSupport\"><DevId:IdBusProtocol pnioident:busProtocol=\"protocol_IM\" /><DevId:IdManufacturer fdt:manufacturerId=\"123456\" /><DevId:IdTypeID fdt:deviceTypeId=\"123456\" /><DevId:IdDeviceRole pnioident:deviceRole=\"ProfinetIO_Device\" /><DevId:IdOrder pnioident:orderId=\"\"><pnioident:RegExpr match=\".*\" /></DevId:IdOrder><DevId:IdSoftwareRevision pnioident:softwareRevision=\"AFFEAFFE\" /><DevId:IdHardwareRevision pnioident:hardwareRevision=\"AFFEAFFE\" /><DevId:ProfileID /><DevId:ProfileSpecificType /></DevId:DeviceIdentification_IM></DevId:DeviceIdentifications></FDT>";

    /// <summary>
    /// Same string as the fdt:busCategory attribute in the example XML above.
    /// </summary>
    protected override string BusCategory => "DFC98364-DAB8-493b-BB92-23B3F92FEBCD";
    protected override string DevIdSchema => "FDTProfinetIODeviceTypeIdentSchema.xml";
    protected override string Protocol => "ProfinetIO";
    /// <summary>
    /// Prefix for the PROFINET-specific attributes written in WriteDeviceIdentification; it must
    /// equal the prefix bound to the ident schema in the document being written.
    /// </summary>
    protected override string IdentSchemaPrefix => "pnioident";


    /// <summary>
    /// Because null is passed as the namespace, the prefixes DevId, fdt and the ident prefix must
    /// already be bound on the writer when this runs, or the writer cannot resolve them.
    /// </summary>
    protected override void WriteDeviceIdentification(XmlWriter writer, DeviceIdentInfo deviceIdentInfo)
    {
      writer.WriteStartElement("DevId", "DeviceIdentification_IM", null);
      // The support level is the only identification value here that is converted through
      // XmlConverter before being written.
      writer.WriteAttributeString(IdentSchemaPrefix, "idDTMSupportLevel", null, XmlConverter.ToXml(deviceIdentInfo.SupportLevel));
      writer.WriteStartElement("DevId", "IdBusProtocol", null);
      // The bus protocol value is fixed and does not depend on the input.
      writer.WriteAttributeString(IdentSchemaPrefix, "busProtocol", null, "protocol_IM");
      writer.WriteEndElement();
      writer.WriteStartElement("DevId", "IdManufacturer", null);
      writer.WriteAttributeString("fdt", "manufacturerId", null, deviceIdentInfo.ManufacturerId.Value);
      writer.WriteEndElement();
      writer.WriteStartElement("DevId", "IdTypeID", null);
      writer.WriteAttributeString("fdt", "deviceTypeId", null, deviceIdentInfo.DeviceTypeId.Value);
      writer.WriteEndElement();
      writer.WriteStartElement("DevId", "IdDeviceRole", null);
      // The device role is fixed as well, for every device.
      writer.WriteAttributeString(IdentSchemaPrefix, "deviceRole", null, "ProfinetIO_Device");
      writer.WriteEndElement();
      writer.WriteStartElement("DevId", "IdOrder", null);
      // this is a required element
      var orderId = deviceIdentInfo.ProtocolSpecificProperties.FirstOrDefault(info => info.ProtocolSpecificName == ProfinetIdentNameOrderId);
      // Three cases: a missing property writes an empty orderId plus a RegExpr that matches
      // anything, as in the example XML; a property whose Value is null writes only the empty
      // orderId; a property with a value writes nothing here.
      if (orderId == null || orderId.Value == null)
      {
        writer.WriteAttributeString(IdentSchemaPrefix, "orderId", null, "");
        if (orderId == null)
        {
          writer.WriteStartElement(IdentSchemaPrefix, "RegExpr", null);
          writer.WriteAttributeString("match", ".*");
          writer.WriteEndElement();
        }
      }
      // Called in all three cases, after any attribute written above.
      WriteDeviceIdentValue(writer, "orderId", orderId);
      writer.WriteEndElement();
      writer.WriteStartElement("DevId", "IdSoftwareRevision", null);
      WriteDeviceIdentValue(writer, "softwareRevision", deviceIdentInfo.SoftwareRevision);
      writer.WriteEndElement();
      writer.WriteStartElement("DevId", "IdHardwareRevision", null);
      WriteDeviceIdentValue(writer, "hardwareRevision", deviceIdentInfo.HardwareRevision);
      writer.WriteEndElement();
      writer.WriteStartElement("DevId", "ProfileID", null);
      // Profile ID and Profile Specific Type are looked up the same way as the order id but get no
      // fallback attribute when missing.
      var profileId = deviceIdentInfo.ProtocolSpecificProperties.FirstOrDefault(info => info.ProtocolSpecificName == ProfinetIdentNameProfileId);
      WriteDeviceIdentValue(writer, "profileID", profileId);
      writer.WriteEndElement();
      writer.WriteStartElement("DevId", "ProfileSpecificType", null);
      var profileSpecificType = deviceIdentInfo.ProtocolSpecificProperties.FirstOrDefault(info => info.ProtocolSpecificName == ProfinetIdentNameProfileSpecificType);
      WriteDeviceIdentValue(writer, "profileSpecificType", profileSpecificType);

      // The first call closes ProfileSpecificType and the second closes DeviceIdentification_IM;
      // the end calls must mirror the start calls.
      writer.WriteEndElement();
      writer.WriteEndElement();
    }

    /// <summary>
    /// Wraps one PROFINET address in an AddressInfo for the PROFINET protocol id, with exactly one
    /// DeviceAddress entry created with 1 as its first argument.
    /// </summary>
    private static AddressInfo CreateAddressInfo(PnDeviceAddress pnDeviceAddress)
    {
      var deviceAddresses = new FdtList<DeviceAddress>();
      deviceAddresses.Add(new DeviceAddress<PnDeviceAddress>(1, pnDeviceAddress));
      return new AddressInfo(ProfinetInfo.ProtocolId) { DeviceAddresses = deviceAddresses };
    }

    public BusCategory ToBusCategory(Guid protocolId)
    {
      BusCategory result;
      // Only the PROFINET protocol id is accepted; any other Guid throws ArgumentException that
      // names it.
      if (protocolId == ProfinetInfo.ProtocolId)
      {
        result = BusCategoryProfinetPnRequired;
      }
      else
      {
        throw new ArgumentException("Unrecognized bus category " + protocolId);
      }
      return result;
    }


    public string CreateParameterXml(DeviceTypeInfo deviceTypeInfo, Fdt.Dtm.DataAccess.ModificationInDtm modifiedInDtm, Fdt.Dtm.DataAccess.ModificationInDevice modifiedInDevice, Fdt.Dtm.Network.INetworkData networkData, string systemGuiLabel, Fdt.Dtm.IO.IProcessData processData)
    {
      // Only the first active protocol is used, so ActiveProtocols must be non-empty; its network
      // data and address are read for that id.
      var protocolId = networkData.ActiveProtocols[0].ProtocolId;
      var networkDataInfo = networkData.GetNetworkDataInfo(protocolId);
      var addressInfo = networkData.GetAddressInfo(protocolId);
      // The typed null casts select the transformer overload; no process data or channel info is
      // written.
      return DtmParameterSchemaTransformer.CreateParameterXml(deviceTypeInfo, modifiedInDtm, modifiedInDevice, (Fdt.Dtm.IO.ProcessDataInfo)null, (Fdt.Dtm.Channels.CommunicationChannelInfo)null, networkDataInfo, addressInfo, systemGuiLabel, SupportedProtocolsIdList);
    }

    // networkData is only for compatibility and does not contain valid info - this must be computed from the xml.
    public Dictionary<Guid, AddressInfo> ParseParameterXml(XmlDocument xmlDocument, XmlNamespaceManager namespaceManager, out Guid activeProtocolId, out NetworkData networkData, out string parsingErrors)
    {
      // Always null on return; callers get addresses only through the returned dictionary.
      networkData = null;

      // extract the user defined bus PROFINET address info
      var address = FindAddress(xmlDocument, namespaceManager, out parsingErrors);

      // The result always has a single entry, keyed by the default PROFINET id, which is also
      // reported as active.
      activeProtocolId = DefaultProtocolId;
      return new Dictionary<Guid, AddressInfo> { { DefaultProtocolId, CreateAddressInfo(address) } };
    }

    /// <summary>
    /// Each check runs only if the previous one passed. The first failure sets parsingErrors and
    /// leaves the result null; on success parsingErrors stays null. XmlElement.GetAttribute returns
    /// an empty string for a missing attribute, so for example a missing ipSubnetMask yields
    /// "Expected 'ipSubnetMask' was ''".
    /// </summary>
    private PnDeviceAddress FindAddress(XmlDocument xmlDocument, XmlNamespaceManager namespaceManager, out string parsingErrors)
    {
      PnDeviceAddress result = null;
      parsingErrors = null;

      const string nodeName = "/FDT/DtmDevice/BusInformation/UserDefinedBus";
      // The path has no prefixes, so it only matches these elements when they are in no namespace.
      var userDefinedBusNode = xmlDocument.SelectSingleNode(nodeName, namespaceManager);
      if (userDefinedBusNode == null)
      {
        parsingErrors = "node '" + nodeName + "' not found";
      }
      else
      {
        var elementNetwork = GetElementNetwork(userDefinedBusNode);
        if (elementNetwork == null)
        {
          parsingErrors = "node '" + nodeName + "' not found";
        }
        else if (!elementNetwork.HasAttributes)
        {
          parsingErrors = "node '" + nodeName + "' does not have attributes";
        }
        else
        {
          const string nameOfStation = "nameOfStation";
          // The station name is taken as is; an empty or missing name is not reported as an error.
          var nos = elementNetwork.GetAttribute(nameOfStation);

          const string ipAddress = "ipAddress";
          var ips = elementNetwork.GetAttribute(ipAddress);
          // IPAddress.TryParse rejects the empty string, so each of the three IP attributes is
          // required.
          if (!IPAddress.TryParse(ips, out var ipAddr))
          {
            parsingErrors = "Expected '" + ipAddress + "' was '" + ips + "'";
          }
          else
          {
            const string ipSubnetMask = "ipSubnetMask";
            var subnetString = elementNetwork.GetAttribute(ipSubnetMask);
            if (!IPAddress.TryParse(subnetString, out var subnet))
            {
              parsingErrors = "Expected '" + ipSubnetMask + "' was '" + subnetString + "'";
            }
            else
            {
              const string ipDefaultGate = "ipDefaultGateway";
              var gatewayString = elementNetwork.GetAttribute(ipDefaultGate);
              if (!IPAddress.TryParse(gatewayString, out var gw))
              {
                parsingErrors = "Expected '" + ipDefaultGate + "' was '" + gatewayString + "'";
              }
              else
              {
                const string macAddress = "macAddress";
                var mas = elementNetwork.GetAttribute(macAddress);
                // Unlike the IP fields, an empty MAC string is accepted; see TryParseMacAddress.
                if (!TryParseMacAddress(mas, out var mac))
                {
                  parsingErrors = "Expected '" + macAddress + "' was '" + mas + "'";
                }
                else
                {
                  // Reached only when the IP, subnet, gateway and MAC all parsed.
                  result = new PnDeviceAddress { NameOfStation = nos, IPAddress = ipAddr, IPSubnetMask = subnet, IPDefaultGateway = gw, MacAddress = mac};
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// An empty string gives six zero bytes and counts as success. Any other text is upper-cased
    /// and has its colons turned into hyphens before PhysicalAddress.Parse, so "00:1a:2b:3c:4d:5e"
    /// is parsed as "00-1A-2B-3C-4D-5E"; any exception, including one from null input, returns
    /// false.
    /// </summary>
    private static bool TryParseMacAddress(string macAddressString, out byte[] macAddress)
    {
      macAddress = null;
      if (string.Empty == macAddressString)
      {
        macAddress = new byte[6];
      }
      else
      {
        try
        {
          macAddress = PhysicalAddress.Parse(macAddressString.ToUpper().Replace(":", "-")).GetAddressBytes();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Scans the children of UserDefinedBus for elements whose qualified name is literally
    /// "pnio:DeviceList", so the same element under another prefix is skipped; the scan stops at
    /// the first non-null result.
    /// </summary>
    private static XmlElement GetElementNetwork(XmlNode userDefinedBusNode)
    {
      XmlElement result = null;
      foreach (var node in userDefinedBusNode.ChildNodes)
      {
        if (node is XmlElement element)
        {
          if (element.Name == "pnio:DeviceList")
          {
            result = ElementNetwork(element, result);
          }
          if (result != null)
          {
            break;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Walks the children of a DeviceList and stops at the first element named "pnio:Network".
    /// </summary>
    private static XmlElement ElementNetwork(XmlNode element, XmlElement elementNetwork)
    {
      foreach (var node in element.ChildNodes)
      {
        elementNetwork = node as XmlElement;
        if (elementNetwork != null && elementNetwork.Name == "pnio:Network")
        {
          break;
        }
      }

      return elementNetwork;
    }

    // so far only communications for profinet type dtms are implemented
    public string GetChannelParameters(string channelId, string protocolId, Fdt.Dtm.CommonComponent.Contract.Configuration.IdentityInfo versionInfo, Fdt.Dtm.IO.ProcessDataInfo processDataInfo)
    {
      throw new NotImplementedException();
    }

    public bool SetChannelParameters(string channelId, Guid protocolId, string parameters, Fdt.Dtm.IO.IProcessData processData, string systemTag)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// The explicit interface member forwards to the inherited method of the same spelling.
    /// </summary>
    string IDtmAdapterCommunicationProtocolProvider.BuildFdt1DeviceIdentificiationInformation(DeviceIdentInfo deviceIdentInfo)
    {
      return BuildFdt1DeviceIdentificiationInformation(deviceIdentInfo);
    }

  }
}
