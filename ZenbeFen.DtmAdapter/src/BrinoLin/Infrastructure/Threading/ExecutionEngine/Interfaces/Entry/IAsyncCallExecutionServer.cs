/*
 * Entry-side async server. It takes a request tagged with a ManualDtmOperation and an async call
 * container, and returns nothing.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry
{
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

    internal interface IAsyncCallExecutionServer
    {
        void ExecuteRequest(
            ManualDtmOperation<object> requestId,
            IAsyncCallContainer requestCall);
    }
}
