/*
 * Lets a host filter be chained to its neighbours. It hands out its own entry point, the async
 * server it provides and the async client it needs, and takes the matching counterparts in
 * Initialize.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base
{
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry;

    internal interface IHostFilterConfiguration
    {
        ISyncCallExecution GetEntryPoint();

        IAsyncCallExecutionServer GetProvidedServer();

        IAsyncCallExecutionClient GetRequiredClient();

        /// <summary>
        /// All three parameter types come from the Entry namespace, the same types the Get methods
        /// return.
        /// </summary>
        void Initialize(
            ISyncCallExecution exitPoint,
            IAsyncCallExecutionServer requiredServer,
            IAsyncCallExecutionClient providedClient);
    }
}
