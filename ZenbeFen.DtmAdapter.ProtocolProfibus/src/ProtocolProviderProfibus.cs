using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ZenbeFen.DtmAdapter.ProtocolSupport;
using ZenbeFen.FdiDtm.ProtocolSupport;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Profibus;
using Fdt.Datatypes.Profibus;
using Fdt.Datatypes.Profibus.DPV1;
using Fdt.Dtm;
using Fdt.Dtm.Channels;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.DataAccess.Profibus;
using Fdt.Dtm.IO;
using Fdt.Dtm.IO.Profibus;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Profibus;
using Fdt.ProfibusTransformers;
using Fdt.Transformers;
using Fdt.Transformers.Profibus;
using Fdt.Profibus;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using System.Collections;
using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.DtmAdapter.ProtocolProfibus
{
    /// <summary>
    /// This class provides methods to transform the Communication Protocol Frames between FDT2 and FDT1.2.1 core components.
    /// </summary>
    internal class ProtocolProviderProfibus : DtmAdapterCommunicationProtocolProviderBase, IDtmAdapterCommunicationProtocolProvider
    {
        #region Construction & Destruction

        private static readonly BusCategory BusCategoryProfibusDpv1Required = new BusCategory(ProfibusDpv1Info.ProtocolId, "Profibus DP/V1");

        /// <summary>
        /// Constructor
        /// </summary>
        public ProtocolProviderProfibus(IEnumerable<BusCategory> busCategories, IDtmLogger logger)
            : base(busCategories, logger)
        {
            // Both transformers are set to FDT 1.2.0 compatibility so that the frames and
            // documents they produce stay in the older format.
            FdtCommunicationSchemaTransformer = new ProfibusFdtCommunicationSchemaTransformer { Fdt120Compatibility = true };
            DtmParameterSchemaTransformer = new ProfibusDtmParameterSchemaTransformer { Fdt120Compatibility = true };
        }

        #endregion Construction & Destruction

        #region Parameters

        /// <summary>
        /// This property provides a list of Guids, each representing a specific communication protocol supported by this specific DTM.
        /// </summary>
        public List<Guid> SupportedProtocolsIdList { get { return _SupportedProtocolsIdList; } }

        /// <summary>
        /// Gets the default protocol identifier (Profibus DP/V1).
        /// </summary>
        public Guid DefaultProtocolId { get { return ProfibusDpv1Info.ProtocolId; } }

        #endregion Parameters

        #region Methods

        #region ISingleProtocolDtmAdapter members

        /// <summary>
        /// Provides the connect request communication frame for the FDT 1.2.1 DTM.
        /// </summary>
        /// <param name="request">Parent request for Dpv1ConnectRequest</param>
        /// <returns>Connect request frame for the Profibus protocol</returns>
        public string BuildFdt1ConnectRequest(ConnectRequest request)
        {
            // A request that is not DP-V1 turns into null here and is passed on unchanged to the
            // transformer.
            var dpv1ConnectRequest = request as Dpv1ConnectRequest;
            return this.FdtCommunicationSchemaTransformer.CreateConnectRequestXml(dpv1ConnectRequest);
        }

        /// <summary>
        /// Converts the response received from the Device FDT 1.2.1 DTM into the response expected by Framework FDT 2.0 DTM.
        /// </summary>
        /// <param name="fieldbusFrame">Response XML from the Device FDT 1.2.1 DTM received on ConnectDTM,</param>
        /// <returns>Connect response for the profibus protocol</returns>
        public ConnectResponse ConvertToFdt2ConnectResponse(string fieldbusFrame)
        {
            var connectResponse = this.FdtCommunicationSchemaTransformer.CreateConnectResponseFromXml(fieldbusFrame);
            // Records the response under its communication reference so that the later disconnect
            // frame can get its bus address and api back. Dictionary.Add throws on a duplicate
            // reference, so a second connect that reuses a reference fails here. Nothing in this
            // class removes entries once they are added. The cast throws if the transformer
            // returns anything other than a Dpv1ConnectResponse.
            ConnectResponses.Add(connectResponse.CommunicationReference, (Dpv1ConnectResponse)connectResponse);

            return connectResponse;
        }

        /// <summary>
        /// Provides the transaction request communication frame for the FDT 1.2.1 DTM.
        /// </summary>
        /// <param name="requestList">FdtList of one DPV1 transaction request (either read or write)</param>
        /// <param name="communicationReference">Communication channel reference</param>
        /// <returns>Transaction request frame for the Profibus protocol</returns>
        public string BuildFdt1TransactionRequest(FdtList<TransactionRequest> requestList, Guid communicationReference)
        {
            // Only the first request is translated, and any others in the list are ignored. An
            // empty list throws.
            var request = requestList[0];
            string dpv1TransactionRequest = null;

            var dpv1r = request as Dpv1ReadRequest;
            var dpv1w = request as Dpv1WriteRequest;
            if (dpv1r != null)
            {
                dpv1TransactionRequest = this.FdtCommunicationSchemaTransformer.CreateTransactionRequestXml(dpv1r, communicationReference);
            }
            else if (dpv1w != null)
            {
                dpv1TransactionRequest = this.FdtCommunicationSchemaTransformer.CreateTransactionRequestXml(dpv1w, communicationReference);
            }
            else
            {
                throw new ArgumentException("Expected Dpv1ReadRequest or Dpv1WriteRequest");
            }
            return dpv1TransactionRequest;
        }

        /// <summary>
        /// Converts the response received from the Device FDT 1.2.1 DTM into the response expected by Framework FDT 2.0 DTM.
        /// </summary>
        /// <param name="fieldbusFrame">Response XML from the Device FDT DTM received on SendData,</param>
        /// <param name="requestList">FdtList of one request sent by Framework DTM on SendData,</param>
        /// <param name="communicationReference">Communication channel reference</param>
        /// <returns>Transaction response for the profibus protocol enclosed in a list</returns>
        public FdtList<TransactionResponse> ConvertToFdt2TransactionResponse(string fieldbusFrame, FdtList<TransactionRequest> requestList, Guid communicationReference)
        {
            TransactionResponse response;
            try
            {
                response = this.FdtCommunicationSchemaTransformer.CreateTransactionResponseFromXml(fieldbusFrame);
            }
            catch (FdtXmlTransformationException ex)
            {
                //There may be an exception arising from lack of schema extension, for now if DPV1TransactionResponse fails to parse
                //we attempt CommunicationError, and finally raise original exception.
                try
                {
                    // Runs only when the frame does not parse as a transaction response. A frame
                    // that parses as a communication error is wrapped as an error response on the
                    // caller's reference.
                    CommunicationError error = this.FdtCommunicationSchemaTransformer.CreateCommunicationErrorFromXml(fieldbusFrame);
                    response = new DtmCommunicationErrorTransactionResponse(communicationReference, error);
                }
                catch
                {
                    // If the error parse also fails, its exception is dropped and the message and
                    // inner exception of the first parse failure are raised instead.
                    throw new FdtXmlTransformationException(ex.Message, ex);
                }
            }

            // The response takes the Id of the first request so that the caller can pair it with
            // what it sent. Only the first request is read, so an empty list throws here.
            response.Id = requestList[0].Id;
            return new FdtList<TransactionResponse>(response);
        }

        /// <summary>
        /// Provides the disconnect request communication frame for the FDT 1.2.1 DTM.
        /// </summary>
        /// <param name="request">disconnect request provided by the host (Framework DTM)</param>
        /// <returns>Disconnect request frame for the Profibus protocol</returns>
        public string BuildFdt1DisconnectRequest(DisconnectRequest request)
        {
            // The as-cast yields null for a request that is not DP-V1, and then the workaround
            // throws when it reads CommunicationReference.
            var dpv1DisconnectRequest = request as Dpv1DisconnectRequest;
            var fieldbusframe = this.FdtCommunicationSchemaTransformer.CreateDisconnectRequestXml(dpv1DisconnectRequest);
            return FdtTransformerDisconnectWorkaround(fieldbusframe, dpv1DisconnectRequest);
        }

        /// <summary>
        /// Keeps track of busaddress for active connections. Used by FdtTransformerDisconnectWorkaround to rewrite busaddress element from 0 to correct value.
        /// </summary>
        /// <remarks>
        /// This is a work-around for known Fdt 4.0 transformers apparent limitations
        /// </remarks>
        private Dictionary<Guid, Dpv1ConnectResponse> _ConnectResponses;
        private Dictionary<Guid, Dpv1ConnectResponse> ConnectResponses
        {
            // Created on first use, so every path that reads or writes the map shares one instance
            // per provider.
            get { return _ConnectResponses ?? (_ConnectResponses = new Dictionary<Guid, Dpv1ConnectResponse>()); }
        }

        private string FdtTransformerDisconnectWorkaround(string fieldbusframe, Dpv1DisconnectRequest dpv1DisconnectRequest)
        {
            string modifiedFieldbusFrame = fieldbusframe;

            Dpv1ConnectResponse response;
            // A disconnect for a reference that never passed through ConvertToFdt2ConnectResponse
            // has no stored response, and the frame is returned exactly as the transformer built
            // it.
            if (ConnectResponses.TryGetValue(dpv1DisconnectRequest.CommunicationReference, out response))
            {
                //Manually rewrite busAddress value, because it is not available duing disconnect
                var regex = new System.Text.RegularExpressions.Regex(@"busaddress *= *""0""", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // The transformer writes busaddress="0" in a disconnect frame because the
                // disconnect request carries no address, so the address recorded from the matching
                // connect response is substituted. The match ignores case and spaces around "=",
                // and the replacement always uses the spelling busAddress. A frame whose real
                // address is 0 comes out unchanged.
                modifiedFieldbusFrame = regex.Replace(modifiedFieldbusFrame, $@"busAddress=""{response.BusAddress.BusAddress}""");

                //Manually rewrite api value
                var regexApi = new System.Text.RegularExpressions.Regex(@"api *= *""0""", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // The api attribute is rewritten the same way with the value from the connect
                // response. The pattern matches any attribute name that ends in "api", so a
                // different attribute ending that way and holding "0" would also be replaced.
                modifiedFieldbusFrame = regexApi.Replace(modifiedFieldbusFrame, $@"api=""{response.Api}""");
            }
            return modifiedFieldbusFrame;
        }

        /// <summary>
        /// Converts the response received from the Device FDT 1.2.1 DTM into the response expected by Framework FDT 2.0 DTM.
        /// </summary>
        /// <param name="fieldbusFrame">Response XML from the Device FDT 1.2.1 DTM received on DisconnectDTM,</param>
        /// <returns>Disconnect response for the profibus protocol</returns>
        public DisconnectResponse ConvertToFdt2DisconnectResponse(string fieldbusFrame)
        {
            return this.FdtCommunicationSchemaTransformer.CreateDisconnectResponseFromXml(fieldbusFrame);
        }

        /// <summary>
        /// Creates instance of AbortMessage.
        /// </summary>
        /// <param name="fdt2CommunicationReference">The activeChannelReference.</param>
        /// <param name="dtmSystemGuiLabel">Display DTM label.</param>
        /// <param name="message">The message.</param>
        /// <returns>AbortMessage instance.</returns>
        public AbortMessage BuildAbortMessage(Guid fdt2CommunicationReference, string dtmSystemGuiLabel, string message)
        {
            return new ProfibusAbortMessage(fdt2CommunicationReference) { Details = new FdtList<AbortDetails> { new AbortDetails(message, dtmSystemGuiLabel) } };
        }

        #endregion ISingleProtocolDtmAdapter members

        #endregion Methods

        #region DtmAdapterDeviceTypeIdentProviderBase overrides

        public override String Fdt121ExampleXml
        {
            get { return @"<?xml version=""1.0"" encoding=""utf-8""?><FDT xmlns:fdt=""x-schema:FDTDataTypesSchema.xml"" xmlns:ident=""x-schema:DTMIdentSchema.xml"" xmlns:profibusident=""x-schema:FDTProfibusIdentSchema.xml"" xmlns:DevId=""x-schema:FDTProfibusDeviceTypeIdentSchema.xml"" xmlns=""x-schema:FDTProfibusDeviceTypeIdentSchema.xml""><DevId:DeviceIdentifications fdt:busCategory=""036D1497-387B-11D4-86E1-00E0987270B9""><DevId:DeviceIdentification_IM profibusident:idDTMSupportLevel=""genericSupport"" /></DevId:DeviceIdentifications></FDT>"; }
        }

        /// <summary>
        /// Gets the string representing the Fdt1 bus category GUID value ("036D1497-387B-11D4-86E1-00E0987270B9").
        /// </summary>
        protected override String BusCategory
        {
            get
            {
                // Must match the fdt:busCategory value in Fdt121ExampleXml.
                return "036D1497-387B-11D4-86E1-00E0987270B9";
            }
        }

        /// <summary>
        /// Gets the string representing the Fdt1 device ident schema ("FDTProfibusDeviceTypeIdentSchema.xml").
        /// </summary>
        protected override String DevIdSchema
        {
            get
            {
                return "FDTProfibusDeviceTypeIdentSchema.xml";
            }
        }

        /// <summary>
        /// Gets the protocol identifier string ("Profibus").
        /// </summary>
        protected override String Protocol
        {
            get
            {
                return "Profibus";
            }
        }

        /// <summary>
        /// Gets the identification schema prefix ("profibusident").
        /// </summary>
        protected override String IdentSchemaPrefix
        {
            get
            {
                return "profibusident";
            }
        }

        protected override void WriteDeviceIdentification(XmlWriter writer, DeviceIdentInfo deviceIdentInfo)
        {
            // Writes one identification element that always declares generic support, so none of
            // the deviceIdentInfo values are written.
            writer.WriteStartElement("DevId", "DeviceIdentification_IM", null);
            writer.WriteAttributeString("profibusident", "idDTMSupportLevel", null, "genericSupport");
            writer.WriteEndElement();
        }

        #endregion DtmAdapterDeviceTypeIdentProviderBase overrides

        #region IDtmAdapterCommunicationProtocolProvider

        private static AddressInfo CreateAddressInfo(byte address)
        {
            //Conversion to FDT 2.0.0 Beta DTMs
            var addressInfo = new AddressInfo(ProfibusDpv1Info.ProtocolId)
            {
                DeviceAddresses = new FdtList<DeviceAddress> { new DeviceAddress<ProfibusDeviceAddress>(id: 1, deviceAddress: new ProfibusDeviceAddress(address)) }
            };
            return addressInfo;
        }

        public BusCategory ToBusCategory(Guid protocolId)
        {
            // Only the DP-V1 protocol id maps to a bus category, and any other id throws.
            if (protocolId == ProfibusDpv1Info.ProtocolId)
            {
                return BusCategoryProfibusDpv1Required;
            }
            else
            {
                throw new ArgumentException($"Unrecognized bus category {protocolId}");
            }
        }

        public string CreateParameterXml(
            DeviceTypeInfo deviceTypeInfo,
            ModificationInDtm modifiedInDtm,
            ModificationInDevice modifiedInDevice,
            INetworkData networkData,
            string systemGuiLabel,
            IProcessData processData)
        {
            //Conversion from FDT 2.0.0 Beta DTMs - brutally taking first one only (FDT 1.2.1 has just one "THE" NetworkInformation)
            var protocolId = networkData.ActiveProtocols[0].ProtocolId;
            var networkDataInfo = networkData.GetNetworkDataInfo(protocolId);
            var addressInfo = networkData.GetAddressInfo(protocolId);
            // Passing no callback and then calling End straight away makes this asynchronous pair
            // block until the process data is available.
            var responseGetProcessData = processData.BeginGetProcessData(protocolId, null, null);
            var processDataInfo = processData.EndGetProcessData(responseGetProcessData);
            return DtmParameterSchemaTransformer.CreateParameterXml(deviceTypeInfo: deviceTypeInfo,
                                                                   modifiedInDtm: modifiedInDtm,
                                                                   modifiedInDevice: modifiedInDevice,
                                                                   processDataInfo: processDataInfo,
                                                                   channelInfo: null,
                                                                   networkDataInfo: networkDataInfo,
                                                                   addressInfo: addressInfo,
                                                                   systemGuiLabel: systemGuiLabel,
                                                                   supportedProtocolsIdList: this.SupportedProtocolsIdList);
        }

        public Dictionary<Guid, AddressInfo> ParseParameterXml(XmlDocument xmlDocument, XmlNamespaceManager namespaceManager, out Guid activeProtocolId, out NetworkData networkData, out string parsingErrors)
        {
            //Conversion to FDT 2.0.0 Beta DTMs
            byte address = FindBusAddress(xmlDocument, namespaceManager, out parsingErrors);
            activeProtocolId = this.DefaultProtocolId;
            // Returns an empty string when the node or attribute is missing, and that empty string
            // is still handed to FromBusMasterConfigurationPart.
            string configurationErrors;
            var busMasterConfigurationPart = this.FindBusMasterConfigurationPart(xmlDocument, namespaceManager, out configurationErrors);
            parsingErrors = parsingErrors ?? configurationErrors;
            var profibusNetworkData = busMasterConfigurationPart.FromBusMasterConfigurationPart();
            // Only the default DP-V1 protocol gets an entry, with a single device address whose id
            // is 1.
            var mapAddressInfo = new Dictionary<Guid, AddressInfo> { { this.DefaultProtocolId, CreateAddressInfo(address: address) } };
            // The network data is created with id 0.
            networkData = new NetworkData<ProfibusNetworkData>(0, protocolData: profibusNetworkData);
            return mapAddressInfo;
        }

        private byte FindBusAddress(XmlDocument xmlDocument, XmlNamespaceManager namespaceManager, out string parsingErrors)
        {
            byte busAddress = 0;
            parsingErrors = null;

            const string xPath = "/FDT/DtmDevice/BusInformation/MasterSlaveBus";
            var node = xmlDocument.SelectSingleNode(xPath, namespaceManager);

            if (node == null)
            {
                parsingErrors = "node '" + xPath + "' not found";
                return busAddress;
            }

            var nodeElement = node as XmlElement;
            if (nodeElement == null || !nodeElement.HasAttributes)
            {
                parsingErrors = "node '" + xPath + "' does not have attributes";
                return busAddress;
            }

            const string attributeName = "busAddress";
            string busAddressValue = nodeElement.GetAttribute(attributeName);
            // byte.TryParse accepts only 0 to 255. A missing attribute gives an empty string,
            // which fails and leaves the address at 0. For example, "300" fails with the address 0
            // and reports the range error.
            if (!byte.TryParse(busAddressValue, out busAddress))
            {
                parsingErrors = "Expected '" + attributeName + "' range [0, 255], was '" + busAddressValue + "'";
            }

            return busAddress;
        }

        private string FindBusMasterConfigurationPart(XmlDocument xmlDocument, XmlNamespaceManager namespaceManager, out string parsingErrors)
        {
            parsingErrors = null;

            try
            {
                const string xPath = "/FDT/DtmDevice/BusInformation/MasterSlaveBus";
                const string attributeName = "busMasterConfigurationPart";

                var node = xmlDocument.SelectSingleNode(xPath, namespaceManager);

                if (node == null)
                {
                    parsingErrors = "node '" + xPath + "' not found";
                    return string.Empty;
                }

                var nodeElement = node as XmlElement;
                if (nodeElement == null || !nodeElement.HasAttributes)
                {
                    parsingErrors = "node '" + xPath + "' does not have attributes";
                    return string.Empty;
                }

                // GetAttribute returns an empty string when the element has other attributes but
                // not this one, and no error is reported in that case.
                return nodeElement.GetAttribute(attributeName);
            }
            catch (Exception e)
            {
                // Every exception is turned into an error text with an empty result, so the caller
                // only sees the failure through parsingErrors.
                parsingErrors = e.GetBaseException().ToString();
                return string.Empty;
            }
        }

        public string GetChannelParameters(string channelId, string protocolId, IdentityInfo versionInfo, ProcessDataInfo processDataInfo)
        {
            // First throws if no DP-V1 I/O signal has this id. The protocolId argument is not used
            // for the lookup.
            var channel = processDataInfo.ProcessDataItems.OfType<IOSignalInfo<Dpv1IOSignalInfo>>().First(c => c.Id == channelId);
            return channel.CreateChannelParametersXml(versionInfo);
        }

        public bool SetChannelParameters(string channelId, Guid protocolId, string parameters, IProcessData processData, string systemTag)
        {
            var xDocument = XDocument.Parse(parameters);
            // The parameters must contain an FDTChannel element that has a
            // protectedByChannelAssignment attribute, or else First throws. Names are matched by
            // local name only, so any namespace prefix is accepted.
            var protectedByChannelAssignment = xDocument.Descendants().First(d => d.Name.LocalName == "FDTChannel").Attributes().First(a => a.Name.LocalName == "protectedByChannelAssignment");
            // Only the exact text "1" counts as assigned. Any other value, "true" included, means
            // not assigned.
            var assigned = (protectedByChannelAssignment.Value == "1");

            var channelSignalId = channelId;

            //Lets get protocol data info using current mechanism, even though it probably does the same thing we can do here
            var responseGetProcessData = processData.BeginGetProcessData(protocolId, null, null);
            ProcessDataInfo protocolDataInfo = processData.EndGetProcessData(responseGetProcessData);

            // The channel is checked against the current process data before the write, so an
            // unknown id throws and nothing is changed.
            var channelFound = protocolDataInfo.ProcessDataItems.OfType<IOSignalInfo<Dpv1IOSignalInfo>>().FirstOrDefault(c => c.Id == channelSignalId);
            if (channelFound == null)
            {
                throw new ArgumentException($"Channel {channelSignalId} not found!");
            }

            processData.SetIOSignalInfo(protocolId, channelId, systemTag, assigned);
            // The method always returns true when it completes, and a failure shows up only as an
            // exception.
            return true;
        }

        string IDtmAdapterCommunicationProtocolProvider.BuildFdt1DeviceIdentificiationInformation(DeviceIdentInfo deviceIdentInfo)
        {
            // The explicit interface implementation sends the call on to the base class
            // implementation.
            return base.BuildFdt1DeviceIdentificiationInformation(deviceIdentInfo);
        }

        #endregion
    }
}
