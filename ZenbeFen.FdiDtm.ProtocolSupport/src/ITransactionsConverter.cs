namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System.Collections.Generic;
    using Fdi.DeviceModelServices.Managed;
    using Fdi.DeviceModelServices.Managed.Communication;
    using Fdt;
    using FdiTransactionRequest = Fdi.DeviceModelServices.Managed.Communication.TransactionRequest;
    using FdiTransactionResponse = Fdi.DeviceModelServices.Managed.Communication.TransactionResponse;
    using FdtTransactionRequest = Fdt.Communication.TransactionRequest;
    using FdtTransactionResponse = Fdt.Communication.TransactionResponse;

    public interface ITransactionsConverter
    {
        /// <summary>
        /// Requests are keyed by string so responses can be matched back to their requests. Results
        /// are delivered through callback, not returned.
        /// </summary>
        void ProcessCommunicationResponse(Dictionary<string, FdtTransactionRequest> transactionRequests, FdtList<FdtTransactionResponse> transactionResponses, ICallback<IEnumerable<FdiTransactionResponse>> callback, CallIdentifier callIdentifier);

        /// <summary>
        /// Converts FDI requests into the FDT list consumed by
        /// ICommunicationProvider.BeginTransaction.
        /// </summary>
        FdtList<FdtTransactionRequest> ConvertTransactionRequest(IEnumerable<FdiTransactionRequest> transactionRequest);

        /// <summary>
        /// Determines FDT transaction requests from XML frame data using FDT transaction requests factory.
        /// </summary>
        /// <param name="message">XML frame data</param>
        /// <returns>FDT transaction requests</returns>
        FdtList<FdtTransactionRequest> XmlToTransactionRequest(string message);

        /// <summary>
        /// Wraps transaction responses with transaction response holder in XML frame.
        /// </summary>
        /// <param name="responseList">List of transaction response</param>
        /// <returns>XML frame</returns>
        string TransactionResponseToXml(IEnumerable<FdiTransactionResponse> responseList);
    }
}
