/*
 * Entry-side receiver for async replies.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry
{
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

    internal interface IAsyncCallExecutionClient
    {
        /// <summary>
        /// requestId has the same ManualDtmOperation type as ExecuteRequest's requestId, so a reply
        /// can be matched to its request; result carries a BrinoLinException and responseCall
        /// carries the reply container.
        /// </summary>
        void ExecuteResponse(
            ManualDtmOperation<object> requestId,
            BrinoLinException result,
            IAsyncCallContainer responseCall);
    }
}
