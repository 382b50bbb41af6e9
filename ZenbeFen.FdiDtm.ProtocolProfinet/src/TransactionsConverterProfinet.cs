/*
 * Translates PROFINET read and write transactions between the FDI device-model service types and
 * the FDT communication types, in both directions. ConvertTransactionRequest turns FDI requests
 * into FDT requests. ProcessCommunicationResponse pairs each FDT response with its request by
 * transaction id to rebuild FDI responses and reports them through a callback.
 * XmlToTransactionRequest and TransactionResponseToXml handle a single direct-access transaction
 * as XML, using serializers created on first use and kept for later calls.
 */
using Fdi.DeviceModelServices.Managed;
using Fdi.DeviceModelServices.Managed.Communication;
using Fdi.DeviceModelServices.Managed.Errors;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Profinet;
using Fdt.Dtm.CommonComponent.Contract;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections;
using System.Linq;
using System.IO;
using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.ProtocolSupport.Extensions;
using TransactionRequest = Fdt.Communication.TransactionRequest;
using TransactionResponse = Fdt.Communication.TransactionResponse;

namespace ZenbeFen.FdiDtm.ProtocolProfinet
{
    internal sealed class TransactionsConverterProfinet : ITransactionsConverter
    {
        /// <summary>
        /// Used only to log a communication error for each converted response that carries one.
        /// </summary>
        private readonly IDtmLogger _Logger;
        private XmlSerializer _DirectAccessSerializer;
        private XmlSerializer _DirectAccessDeSerializer;
        /// <summary>
        /// Maximum byte count asked for by every read request, both in ConvertTransactionRequest
        /// and in XmlToTransactionRequest.
        /// </summary>
        private const uint Length = 4096;

        private static byte[] ConvertToResponseCode(PnResponseError pnResponseError)
        {
            // Three bytes in the order ErrorCode1, ErrorCode2, ErrorDecode; an empty array when
            // the response has no error.
            return pnResponseError == null ? new byte[0] : new[] { pnResponseError.ErrorCode1, pnResponseError.ErrorCode2, pnResponseError.ErrorDecode };
        }

        public TransactionsConverterProfinet([Inject] IDtmLogger logger)
        {
            _Logger = logger;
        }

        public void ProcessCommunicationResponse(Dictionary<string, TransactionRequest> transactionRequests, FdtList<TransactionResponse> transactionResponses, ICallback<IEnumerable<Fdi.DeviceModelServices.Managed.Communication.TransactionResponse>> callback, CallIdentifier callIdentifier)
        {
            // Output keeps the order of the incoming responses, one FDI response per FDT response.
            var serviceResponses = new List<Fdi.DeviceModelServices.Managed.Communication.TransactionResponse>(transactionResponses.Count);
            try
            {
                foreach (TransactionResponse transactionResponse in transactionResponses)
                {
                    // The null fallback matters because Dictionary.TryGetValue throws on a null
                    // key. An id with no matching request leaves transactionRequest null.
                    var transactionId = transactionResponse.Id ?? "Unknown";

                    transactionRequests.TryGetValue(transactionId, out var transactionRequest);
                    ushort slot;
                    ushort subslot;
                    ushort index;
                    // A read response paired with a missing or non-read request gets 0 for slot,
                    // subslot, index and API through the null-conditional defaults.
                    if (transactionResponse is PnReadResponse pnReadResponse)
                    {
                        var pnReadRequest = transactionRequest as PnReadRequest;
                        slot = pnReadRequest?.Slot ?? 0;
                        subslot = pnReadRequest?.Subslot ?? 0;
                        index = pnReadRequest?.Index ?? 0;
                        byte[] responseCode = ConvertToResponseCode(pnReadResponse.ResponseError);
                        var response = new ProfinetReadResponse(transactionId, slot, subslot, index, 
                            pnReadRequest?.Api ?? 0, pnReadResponse.CommunicationData, responseCode,
                            pnReadResponse.ToServiceError<PnReadResponse, PnReadRequest>(transactionRequest), pnReadResponse.ToFdiCommunicationError());
                        serviceResponses.Add(response);
                    }
                    else if (transactionResponse is PnWriteResponse write)
                    {
                        var writeRequest = transactionRequest as PnWriteRequest;
                        slot = writeRequest?.Slot ?? 0;
                        subslot = writeRequest?.Subslot ?? 0;
                        index = writeRequest?.Index ?? 0;
                        byte[] responseCode = ConvertToResponseCode(write.ResponseError);
                        var response = new ProfinetWriteResponse(transactionId, slot, subslot, index, writeRequest?.Api ?? 0, 
                                responseCode, write.ToServiceError<PnWriteResponse, PnWriteRequest>(transactionRequest), write.ToFdiCommunicationError());
                        serviceResponses.Add(response);
                    }
                    else
                    {
                        // Exception Response
                        if (transactionRequest is PnWriteRequest serviceRequest)
                        {
                            slot = serviceRequest.Slot;
                            subslot = serviceRequest.Subslot;
                            index = serviceRequest.Index;
                            var response = new ProfinetWriteResponse(transactionId, slot, subslot, index, serviceRequest.Api, Array.Empty<byte>(), transactionResponse.ToServiceError<PnWriteResponse, PnWriteRequest>(transactionRequest), transactionResponse.ToFdiCommunicationError<PnWriteResponse>());
                            serviceResponses.Add(response);
                        }
                        else
                        {
                            var serviceRequest1 = transactionRequest as PnReadRequest;
                            slot = serviceRequest1?.Slot ?? 0;
                            subslot = serviceRequest1?.Subslot ?? 0;
                            index = serviceRequest1?.Index ?? 0;
                            var response = new ProfinetReadResponse(transactionId, slot, subslot, index, serviceRequest1?.Api ?? 0, Array.Empty<byte>(), Array.Empty<byte>(), transactionResponse.ToServiceError<PnReadResponse, PnReadRequest>(transactionRequest), transactionResponse.ToFdiCommunicationError<PnReadResponse>());
                            serviceResponses.Add(response);
                        }
                    }

                    // The last entry is the one added in this iteration. Its slot, subslot and
                    // index are the values just set, so the log line matches that response.
                    var serviceResponse = serviceResponses.Last();
                    var communicationError = serviceResponse.GetErrorInfo();
                    if (communicationError != null)
                    {
                        _Logger.LogError(this, "Communication error '{0} - {1}' received for Profinet '{2}', Slot '{3}', Subslot '{4}', Index '{5}'", communicationError.GetError(), communicationError.GetErrorDescriptor(), serviceResponse, slot, subslot, index);
                    }
                }

                // Responses are delivered together only after all have been converted. An
                // exception at any point drops those collected and reports one general error
                // through OnFailed instead.
                callback?.OnFinished(callIdentifier, serviceResponses);
            }
            catch (Exception ex)
            {
                // The error text is the full exception string, including the stack trace.
                var error = new Error(ex.ToString(), StatusCode.ErrorGeneral);
                callback?.OnFailed(callIdentifier, error);
            }
        }

        public FdtList<TransactionRequest> ConvertTransactionRequest(IEnumerable<Fdi.DeviceModelServices.Managed.Communication.TransactionRequest> transactionRequest)
        {
            var result = new FdtList<TransactionRequest>();
            // Each FDI request maps to one FDT request in the same order. An unsupported request
            // type throws and aborts the whole conversion, so no partial list is returned.
            foreach (Fdi.DeviceModelServices.Managed.Communication.TransactionRequest fdiTransactionRequest in transactionRequest)
            {
                if (fdiTransactionRequest is ProfinetReadRequest fdiReadRequest)
                {
                    var pnReadRequest = new PnReadRequest
                    {
                        Api = fdiReadRequest.GetApi(),
                        Id = fdiReadRequest.GetTransactionId(),
                        Slot = (ushort)fdiReadRequest.GetSlot(),
                        Subslot = (ushort)fdiReadRequest.GetSubSlot(),
                        Index = (ushort)fdiReadRequest.GetIndex(),
                        Length = Length
                    };

                    result.Add(pnReadRequest);
                }
                else if (fdiTransactionRequest is ProfinetWriteRequest fdiWriteRequest)
                {
                    // Write requests carry the caller's data and set no Length, unlike reads.
                    var pnWriteRequest = new PnWriteRequest
                    {
                        Api = fdiWriteRequest.GetApi(),
                        Id = fdiWriteRequest.GetTransactionId(),
                        Slot = (ushort)fdiWriteRequest.GetSlot(),
                        Subslot = (ushort)fdiWriteRequest.GetSubSlot(),
                        Index = (ushort)fdiWriteRequest.GetIndex(),
                        CommunicationData = fdiWriteRequest.GetRequestData()
                    };

                    result.Add(pnWriteRequest);
                }
                else
                {
                    throw new ArgumentException("Expected either ProfinetReadRequest or ProfinetWriteRequest");
                }
            }
            return result;
        }

        public FdtList<TransactionRequest> XmlToTransactionRequest(string message)
        {
            var requests = new FdtList<TransactionRequest>();
            // The message string is parsed as an element fragment. With XmlResolver set to null,
            // external resources referenced by the XML are not resolved.
            var reader = new XmlTextReader(message, XmlNodeType.Element, null);
            reader.XmlResolver = null;

            // The deserializer returns object; anything other than TransferSendDataT is rejected.
            if (!(DirectAccessDeSerializer.Deserialize(reader) is TransferSendDataT deserialized))
            {
                throw new ArgumentException("The message is not of type TransferSendDataT", message);
            }

            TransactionRequest pnr = null;

            // Each message yields exactly one request. Its id is a new GUID and is not taken from
            // the message. Any OPERATION value other than READ or WRITE throws.
            switch (deserialized.OPERATION)
            {
                case OperationT.READ:
                    pnr = new PnReadRequest
                    {
                        Id = Guid.NewGuid().ToString(),
                        Api = deserialized.API,
                        Slot = deserialized.SLOT,
                        Index = deserialized.INDEX,
                        Subslot = deserialized.SUBSLOT,
                        Length = Length
                    };
                    break;

                case OperationT.WRITE:
                    pnr = new PnWriteRequest
                    {
                        Id = Guid.NewGuid().ToString(),
                        Api = deserialized.API,
                        Slot = deserialized.SLOT,
                        Index = deserialized.INDEX,
                        Subslot = deserialized.SUBSLOT,
                        CommunicationData = deserialized.REQUEST
                    };
                    break;

                default:
                    throw new NotImplementedException("Unimplemented TransactionRequest \"OPERATION\"");
            }

            requests.Add(pnr);
            return requests;
        }

        public string TransactionResponseToXml(IEnumerable<Fdi.DeviceModelServices.Managed.Communication.TransactionResponse> responseList)
        {
            var result = new TransferResultDataT();
            // Only the first response is serialized. An empty list gives null, which falls through
            // to the exception branch.
            Fdi.DeviceModelServices.Managed.Communication.TransactionResponse transactionResponse = responseList.FirstOrDefault();
            if (transactionResponse is ProfinetReadResponse profinetReadResponse)
            {
                result.REPLY = profinetReadResponse.GetReplyData();
                result.RESPONSE_CODES = profinetReadResponse.GetResponseCodes();
            }
            else if (transactionResponse is ProfinetWriteResponse pnWriteResponse)
            {
                // A write response carries only response codes, so REPLY stays unset in the XML.
                result.RESPONSE_CODES = pnWriteResponse.GetResponseCodes();
            }
            else
            {
                throw new ArgumentException("Invalid input argument - neither type of ProfinetReadResponse nor ProfinetWriteResponse");
            }

            var stringWriter = new StringWriter();
            DirectAccessSerializer.Serialize(stringWriter, result);
            return stringWriter.ToString();
        }

        /// <summary>
        /// Each serializer is built once per converter instance on first use and reused for every
        /// later message.
        /// </summary>
        private XmlSerializer DirectAccessDeSerializer => _DirectAccessDeSerializer ?? (_DirectAccessDeSerializer = new XmlSerializer(typeof(TransferSendDataT)));

        private XmlSerializer DirectAccessSerializer => _DirectAccessSerializer ?? (_DirectAccessSerializer = new XmlSerializer(typeof(TransferResultDataT)));
    }
}
