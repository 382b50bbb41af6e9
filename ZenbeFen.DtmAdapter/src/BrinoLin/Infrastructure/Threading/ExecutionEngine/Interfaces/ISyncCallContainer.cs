/*
 * A call container for synchronous calls. It carries an execution mode and decides which nested
 * calls may run inside it.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces
{
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;

    internal interface ISyncCallContainer : ICallContainer
    {
        ExecutionModes ExecutionMode
        {
            get;
        }

        /// <summary>
        /// Returns whether nestedCall may run nested within this synchronous call.
        /// </summary>
        bool IsNestedExecutionAllowed(
            ICallContainer nestedCall);

    }
}
