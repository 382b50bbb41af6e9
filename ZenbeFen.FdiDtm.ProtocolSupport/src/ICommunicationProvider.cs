/*
 * Declares an asynchronous transaction exchange: BeginTransaction returns a handle, which
 * EndTransaction or CancelTransaction then takes.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System;
    using Fdt;
    using Fdt.Communication;

    public interface ICommunicationProvider
    {
        IAsyncResult BeginTransaction(string identifier, FdtList<TransactionRequest> transactionRequests, AsyncCallback callback, object asyncState = null);

        void CancelTransaction(IAsyncResult handle);

        FdtList<TransactionResponse> EndTransaction(IAsyncResult handle);
    }
}
