/*
 * Exit-side receiver for async replies, with the same signature as the Entry-side client interface
 * of the same name.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Exit
{
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

    internal interface IAsyncCallExecutionClient
    {
        /// <summary>
        /// requestId pairs this reply with the ManualDtmOperation given to the Exit-side
        /// ExecuteRequest.
        /// </summary>
        void ExecuteResponse(
            ManualDtmOperation<object> requestId,
            BrinoLinException result,
            IAsyncCallContainer responseCall);
    }
}
