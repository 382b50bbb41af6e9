/*
 * Translates between the FDI managed communication types and FDT PROFIBUS DPV1 transactions in
 * both directions, and between XML direct-access messages and DPV1 requests. Outgoing FDI read and
 * write requests become Dpv1ReadRequest or Dpv1WriteRequest objects carrying the same id, slot and
 * index. FDT responses come back through ProcessCommunicationResponse, which reports them to an
 * FDI callback. The XML path builds one request from a send message and serializes the first
 * response into a result message, using serializers created on first use and then kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.ProtocolSupport.Extensions;
using Fdi.DeviceModelServices.Managed.Communication;
using Fdi.DeviceModelServices.Managed.Errors;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Profibus;
using Fdt.Dtm.CommonComponent.Contract;
using ZenbeFen.Infrastructure.LightInject;
using Error = Fdi.DeviceModelServices.Managed.Errors.Error;
using ICallback = Fdi.DeviceModelServices.Managed.ICallback<System.Collections.Generic.IEnumerable<Fdi.DeviceModelServices.Managed.Communication.TransactionResponse>>;
using StatusCode = Fdi.DeviceModelServices.Managed.StatusCode;
using TransactionRequest = Fdt.Communication.TransactionRequest;
using TransactionResponse = Fdi.DeviceModelServices.Managed.Communication.TransactionResponse;

namespace ZenbeFen.FdiDtm.ProtocolProfibus
{
	internal sealed class TransactionsConverterProfibus : ITransactionsConverter
		{
			private readonly IDtmLogger _Logger;
			/// <summary>
			/// Created lazily by the properties at the end of the class and reused after that.
			/// </summary>
			private XmlSerializer _DirectAccessSerializer;
			private XmlSerializer _DirectAccessDeSerializer;

			public TransactionsConverterProfibus([Inject] IDtmLogger logger)
			{
				_Logger = logger;
				_DirectAccessDeSerializer = null;
				_DirectAccessSerializer = null;
			}

			/// <summary>
			/// Each FDT response maps to one FDI response in the same order. If any step throws,
			/// the callback receives only OnFailed and none of the converted responses, and a null
			/// callback is tolerated in both outcomes.
			/// </summary>
			public void ProcessCommunicationResponse(
				Dictionary<string, TransactionRequest> transactionRequests,
				FdtList<Fdt.Communication.TransactionResponse> transactionResponses,
				ICallback callback,
				Fdi.DeviceModelServices.Managed.CallIdentifier callIdentifier)
			{
				List<TransactionResponse> fdiTransactionResponses = new List<TransactionResponse>(transactionResponses.Count);
				try
				{
					foreach (Fdt.Communication.TransactionResponse response in transactionResponses)
					{
						byte slot;
						byte index;
						TransactionResponse fdiResponse;

						// Is it some type of response?
						if (response is Dpv1ReadResponse readResponse)
						{
							slot = readResponse.Slot;
							index = readResponse.Index;
							fdiResponse = new ProfibusReadResponse(
								readResponse.Id,
								slot,
								index,
								readResponse.CommunicationData,
								readResponse.ErrorCode,
								readResponse.ToServiceError<Dpv1ReadResponse>(),
								readResponse.ToFdiCommunicationError()
							);
						}
						else if (response is Dpv1WriteResponse writeResponse)
						{
							slot = writeResponse.Slot;
							index = writeResponse.Index;
							fdiResponse = new ProfibusWriteResponse(
								writeResponse.Id,
								slot,
								index,
								writeResponse.ErrorCode,
								writeResponse.ToServiceError<Dpv1WriteResponse>(),
								writeResponse.ToFdiCommunicationError()
							);
						}
						else
						{
							//// Maybe it is an ERROR?
							string id = response.Id ?? "Unknown";
							// Responses of other types carry no slot or index, so the original
							// request is looked up by id. A missing id uses the key Unknown, and a
							// failed lookup leaves request null.
							transactionRequests.TryGetValue(id, out TransactionRequest request);
							if (request is Dpv1WriteRequest reqWrite)
							{
								slot = reqWrite.Slot;
								index = reqWrite.Index;
								fdiResponse = new Fdi.DeviceModelServices.Managed.Communication.ProfibusWriteResponse(
									id,
									slot,
									index,
									Array.Empty<byte>(),
									response.ToServiceError<Dpv1WriteResponse>(),
									response.ToFdiCommunicationError<Dpv1WriteResponse>());
							}
							else
							{
								// When the request is missing or is not a read request, a read
								// response with slot 0 and index 0 is reported.
								Dpv1ReadRequest reqRead = request as Dpv1ReadRequest;

								slot = reqRead?.Slot ?? 0;
								index = reqRead?.Index ?? 0;
								fdiResponse = new Fdi.DeviceModelServices.Managed.Communication.ProfibusReadResponse(
									id,
									slot,
									index,
									Array.Empty<byte>(),
									Array.Empty<byte>(),
									response.ToServiceError<Dpv1ReadResponse>(),
									response.ToFdiCommunicationError<Dpv1ReadResponse>());
							}
						}

						fdiTransactionResponses.Add(fdiResponse);

						// Log the error, if any
						Fdi.DeviceModelServices.Managed.Communication.CommunicationError error = fdiResponse.GetErrorInfo();
						// An error carried by the response is logged, and the response is still
						// passed on to the callback.
						if (error != null)
						{
							_Logger.LogError(
								this,
								"Communication error '{0} - {1}' received for PROFIBUS '{2}', Slot '{3}', Index '{4}'",
								error.GetError(), error.GetErrorDescriptor(), fdiResponse, slot, index);
						}
					}

					callback?.OnFinished(callIdentifier, fdiTransactionResponses);
				}
				catch (Exception ex)
				{
					// The exception's full text, including its stack trace, becomes the error
					// message.
					Error error = new Error(ex.ToString(), StatusCode.UnspecificError);
					callback?.OnFailed(callIdentifier, error);
				}
			}

			/// <summary>
			/// Keeps the input order; any request that is neither a PROFIBUS read nor a write
			/// aborts the whole conversion with an ArgumentException.
			/// </summary>
			public FdtList<TransactionRequest> ConvertTransactionRequest(
				IEnumerable<Fdi.DeviceModelServices.Managed.Communication.TransactionRequest> transactionRequest)
			{
				FdtList<TransactionRequest> transactionRequests = new FdtList<TransactionRequest>();

				foreach (Fdi.DeviceModelServices.Managed.Communication.TransactionRequest req in transactionRequest)
				{
					// Is it read request ?
					if (req is Fdi.DeviceModelServices.Managed.Communication.ProfibusReadRequest pReadReq)
					{
						Dpv1ReadRequest readRequest = new Dpv1ReadRequest
						{
							Id = ((Fdi.DeviceModelServices.Managed.Communication.TransactionBase)req).GetTransactionId(),
							Slot = pReadReq.GetSlot(),
							Index = pReadReq.GetIndex()
						};

						transactionRequests.Add(readRequest);
					}
					// Is is write request ?
					else if (req is Fdi.DeviceModelServices.Managed.Communication.ProfibusWriteRequest pWriteReq)
					{
						Dpv1WriteRequest writeRequest = new Dpv1WriteRequest
						{
							Id = ((Fdi.DeviceModelServices.Managed.Communication.TransactionBase)req).GetTransactionId(),
							Slot = pWriteReq.GetSlot(),
							Index = pWriteReq.GetIndex(),
							CommunicationData = pWriteReq.GetRequestData(),
						};

						transactionRequests.Add(writeRequest);
					}
					else
					{
						throw new ArgumentException("Expected either ProfibusReadRequest or ProfibusWriteRequest");
					}
				}

				return transactionRequests;
			}

			public FdtList<TransactionRequest> XmlToTransactionRequest(string message)
			{
				FdtList<TransactionRequest> transactionRequests = new FdtList<TransactionRequest>();

				// Deserialize the xml of the parameter
				XmlReader reader = new XmlTextReader(message, XmlNodeType.Element, null) { XmlResolver = null };
				if (!(DirectAccessDeSerializer.Deserialize(reader) is ProfibusTransferSendData directAccessMessage))
				{
					throw new ArgumentException("The message is not of type ProfibusTransferSendDataT", message);
				}

				TransactionRequest directAccessRequest = null;
				// Each request gets a fresh GUID id, and a slot or index above 255 throws an
				// OverflowException from ConvertToByte.
				switch (directAccessMessage.Operation)
				{
					case Operation.READ:
						directAccessRequest = new Dpv1ReadRequest(
							ConvertToByte(directAccessMessage.Slot),
							ConvertToByte(directAccessMessage.Index))
						{
							Id = Guid.NewGuid().ToString()
						};
						break;
					case Operation.WRITE:
						directAccessRequest = new Dpv1WriteRequest(
							ConvertToByte(directAccessMessage.Slot),
							ConvertToByte(directAccessMessage.Index),
							directAccessMessage.Request)
						{
							Id = Guid.NewGuid().ToString()
						};
						break;
					default:
						throw new NotImplementedException(@"Unimplemented TransactionRequest ""OPERATION""");
				}

				// Currently only one transaction request is required
				transactionRequests.Add(directAccessRequest);

				// The returned list holds exactly one request.
				return transactionRequests;
			}

			public string TransactionResponseToXml(IEnumerable<TransactionResponse> responseList)
			{
				ProfibusTransferResultData resultMessage = new ProfibusTransferResultData();

				// Only the first response is used; an empty list yields null, which fails both
				// type checks and throws.
				TransactionResponse reply = responseList.FirstOrDefault();
				if (reply is ProfibusReadResponse readResponse)
				{
					resultMessage.Reply = readResponse.GetReplyData();
					resultMessage.ResponseCodes = readResponse.GetResponseCodes();
				}
				else if (reply is ProfibusWriteResponse writeResponse)
				{
					// A write response has no reply data, so only its response codes are set.
					resultMessage.ResponseCodes = writeResponse.GetResponseCodes();
				}
				else
				{
					throw new ArgumentException("Invalid input argument - neither type of ProfibusReadResponse nor ProfibusWriteResponse");
				}

				// serialize
				System.IO.StringWriter res = new System.IO.StringWriter();
				// The result is written into an in-memory string, which is returned as the XML
				// text.
				DirectAccessSerializer.Serialize(res, resultMessage);

				return res.ToString();
			}

			/// <summary>
			/// Built on first access and kept for later calls.
			/// </summary>
			private XmlSerializer DirectAccessDeSerializer => _DirectAccessDeSerializer ?? (_DirectAccessDeSerializer = new XmlSerializer(typeof(ProfibusTransferSendData)));

			private XmlSerializer DirectAccessSerializer => _DirectAccessSerializer ?? (_DirectAccessSerializer = new XmlSerializer(typeof(ProfibusTransferResultData)));

			/// <summary>
			/// Converts a specified ushort value to a byte
			/// </summary>
			/// <param name="addressInfo">Slot or Index value</param>
			/// <exception cref="OverflowException">
			///		<paramref name="addressInfo"/> does not represent a byte.
			/// </exception>
			private byte ConvertToByte(ushort addressInfo)
			{
				// Convert.ToByte throws OverflowException for values above 255, so 300 fails while
				// 255 passes through unchanged.
				return Convert.ToByte(addressInfo);
			}
		}
}
