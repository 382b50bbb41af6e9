/*
 * Defines the contract for a protocol-specific translator between FDT 2 objects and FDT 1.x XML
 * strings. Connect, transaction and disconnect each pair a Build method, which produces an XML
 * frame, with a ConvertToFdt2 method, which parses a fieldbus frame back. Further members create
 * and parse parameter XML, get and set channel parameters, map a protocol id to a bus category and
 * build abort messages.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Fdt;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace ZenbeFen.DtmAdapter.ProtocolSupport
{
    public interface IDtmAdapterCommunicationProtocolProvider
    {
        List<Guid> SupportedProtocolsIdList { get; }

        Guid DefaultProtocolId { get; }

        string BuildFdt1ConnectRequest(ConnectRequest request);

        ConnectResponse ConvertToFdt2ConnectResponse(string fieldbusFrame);

        string BuildFdt1TransactionRequest(FdtList<TransactionRequest> requestList,
            Guid communicationReference);

        FdtList<TransactionResponse> ConvertToFdt2TransactionResponse(string fieldbusFrame,
            FdtList<TransactionRequest> requestList, Guid communicationReference);

        string BuildFdt1DisconnectRequest(DisconnectRequest request);

        DisconnectResponse ConvertToFdt2DisconnectResponse(string fieldbusFrame);

        AbortMessage BuildAbortMessage(Guid fdt2CommunicationReference,
            string dtmSystemGuiLabel, string message);

        /// <summary>
        /// Besides the returned map of AddressInfo keyed by Guid, this reports the active protocol
        /// id, network data and parsing-error text through out parameters.
        /// </summary>
        Dictionary<Guid, AddressInfo> ParseParameterXml(XmlDocument xmlDocument,
            XmlNamespaceManager namespaceManager,
            out Guid activeProtocolId, out NetworkData networkData, out string parsingErrors);

        BusCategory ToBusCategory(Guid protocolId);

        string BuildFdt1DeviceIdentificiationInformation(DeviceIdentInfo deviceIdentInfo);

        string CreateParameterXml(DeviceTypeInfo deviceTypeInfo, ModificationInDtm modifiedInDtm, ModificationInDevice modifiedInDevice,
            INetworkData networkData, string systemGuiLabel, IProcessData processData);

        string GetChannelParameters(string channelId, string protocolId,
            IdentityInfo versionInfo, ProcessDataInfo processDataInfo);

        bool SetChannelParameters(string channelId, Guid protocolId, string parameters,
            IProcessData processData, string systemTag);
    }
}
