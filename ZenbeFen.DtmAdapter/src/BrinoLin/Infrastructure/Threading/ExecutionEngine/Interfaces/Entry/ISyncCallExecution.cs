/*
 * Entry-side synchronous execution: runs a sync call container and returns its result as an
 * object.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry
{
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

    internal interface ISyncCallExecution
    {
        object Execute(
            ISyncCallContainer syncCall);
    }
}
