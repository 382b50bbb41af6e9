namespace ZenbeFen.FdiDtm.FdiLayer
{
    using System;
    using System.Collections.Generic;
    using Fdi.DeviceModelServices.Managed;
    using Fdi.DeviceModelServices.Managed.Errors;
    using Fdt;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using ZenbeFen.FdiDtm.ProtocolSupport;
    using FdiTransactionResponse = Fdi.DeviceModelServices.Managed.Communication.TransactionResponse;
    using FdtTransactionRequest = Fdt.Communication.TransactionRequest;
    using FdtTransactionResponse = Fdt.Communication.TransactionResponse;

    /// <summary>
    /// Ends a transaction the DTM sent for the device model services: the FDT responses of the host's channel
    /// are converted back (by the protocol's converter, matched to the requests by id) and handed to the
    /// services' callback; a failed transaction fails that callback. Given to BeginTransaction as its
    /// AsyncCallback.
    /// </summary>
    internal sealed class FdiCommunicationCallback
    {
        private readonly ICallback<IEnumerable<FdiTransactionResponse>> _Callback;
        private readonly Dictionary<string, FdtTransactionRequest> _TransactionRequests;
        private readonly ITransactionsConverter _TransactionsConverter;
        private readonly IDtmLogger _Logger;
        private readonly CallIdentifier _CallIdentifier;

        public FdiCommunicationCallback(
            ICallback<IEnumerable<FdiTransactionResponse>> callback,
            Dictionary<string, FdtTransactionRequest> transactionRequests,
            ITransactionsConverter transactionsConverter,
            IDtmLogger logger,
            CallIdentifier callIdentifier)
        {
            _Callback = callback;
            _TransactionRequests = transactionRequests;
            _TransactionsConverter = transactionsConverter;
            _Logger = logger;
            _CallIdentifier = callIdentifier;
        }

        public static implicit operator AsyncCallback(FdiCommunicationCallback callback) => callback.OnTransactionCompleted;

        private void OnTransactionCompleted(IAsyncResult asyncResult)
        {
            FdtList<FdtTransactionResponse> responses;
            try
            {
                responses = DtmOperation<FdtList<FdtTransactionResponse>>.End(asyncResult);
            }
            catch (Exception exception)
            {
                _Logger?.LogWarning(this, "Transaction {0} failed: {1}", _CallIdentifier, exception.Message);
                _Callback.OnFailed(_CallIdentifier, new Error(exception.Message, StatusCode.Failed));
                return;
            }
            _TransactionsConverter.ProcessCommunicationResponse(_TransactionRequests, responses, _Callback, _CallIdentifier);
        }
    }
}
