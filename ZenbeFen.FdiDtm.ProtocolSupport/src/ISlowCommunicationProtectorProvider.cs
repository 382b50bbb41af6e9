/*
 * Begin takes the arguments, a callback and optional state, and returns a handle. End exchanges
 * that handle for the result, and Cancel takes the same handle.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System;

    /// <summary>
    /// A proxy interface that implements ISlowCommunicationprotector asynchronously.
    /// </summary>
    public interface ISlowCommunicationProtectorProvider
    {
        IAsyncResult BeginSlowCommunicationProtector(SlowCommunicationProtectorArguments slowCommunicationProtectorArguments, AsyncCallback callback, object asyncState = null);

        void CancelSlowCommunicationProtector(IAsyncResult handle);

        SlowCommunicationProtectorResult EndSlowCommunicationProtector(IAsyncResult handle);
    }
}
