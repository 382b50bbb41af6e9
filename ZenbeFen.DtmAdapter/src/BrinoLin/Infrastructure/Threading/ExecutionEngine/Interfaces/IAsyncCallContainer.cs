/*
 * A call container for async calls, which adds a thread mode, the call's parameters and a way to
 * build a reply.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces
{
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;

    internal interface IAsyncCallContainer : ICallContainer
    {
        ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ThreadModes ThreadMode
        {
            get;
        }

        object[] AsyncCallParameter
        {
            get;
        }

        /// <summary>
        /// Builds a new async container that holds responseParameters as the reply to this call.
        /// </summary>
        IAsyncCallContainer CreateResponse(params object[] responseParameters);
        
    }
}
