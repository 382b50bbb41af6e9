/*
 * Exit-side async server. Unlike the Entry one, it accepts any ICallContainer, not only async
 * containers.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Exit
{
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

    internal interface IAsyncCallExecutionServer
    {
        void ExecuteRequest(
            ManualDtmOperation<object> requestId,
            ICallContainer requestCall);
    }
}
