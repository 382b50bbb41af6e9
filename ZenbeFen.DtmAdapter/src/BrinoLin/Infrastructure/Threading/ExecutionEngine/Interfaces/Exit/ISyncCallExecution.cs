/*
 * Exit-side synchronous execution, which accepts a plain ICallContainer.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Exit
{
    internal interface ISyncCallExecution
    {
        object Execute(
            ICallContainer syncCall);
    }
}
