namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces
{
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;

    /// <summary>
    /// A call with everything the host needs to run it, synchronously or asynchronously, through the execution engine.
    /// </summary>
    internal interface ICallRuntimeInformation : ISyncCallContainer, IAsyncCallContainer
    {
    }
}
