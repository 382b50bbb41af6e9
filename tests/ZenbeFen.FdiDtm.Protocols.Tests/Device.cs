using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fdt;
using Fdt.Communication;
using ZenbeFen.FdiDtm.ProtocolSupport;

namespace ZenbeFen.FdiDtm.Protocols.Tests
{
    /// <summary>
    /// A device behind the DTM's communication (the part the DTM's communication manager reaches through the parent
    /// channel): answers each FDT 2 transaction request with <see cref="Answer"/> and keeps the requests it got.
    /// </summary>
    internal sealed class Device : ICommunicationProvider
    {
        public Func<TransactionRequest, TransactionResponse> Answer { get; set; }

        public List<TransactionRequest> Requests { get; } = new List<TransactionRequest>();

        public IAsyncResult BeginTransaction(string identifier, FdtList<TransactionRequest> transactionRequests, AsyncCallback callback, object asyncState = null)
        {
            Requests.AddRange(transactionRequests);
            var result = new Result(asyncState, new FdtList<TransactionResponse>(transactionRequests.Select(Answer)));
            callback?.Invoke(result);
            return result;
        }

        public void CancelTransaction(IAsyncResult handle)
        {
        }

        public FdtList<TransactionResponse> EndTransaction(IAsyncResult handle) => ((Result)handle).Responses;

        internal sealed class Result : IAsyncResult
        {
            public Result(object asyncState, FdtList<TransactionResponse> responses)
            {
                AsyncState = asyncState;
                Responses = responses;
            }

            public FdtList<TransactionResponse> Responses { get; }

            public object AsyncState { get; }

            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);

            public bool CompletedSynchronously => true;

            public bool IsCompleted => true;
        }
    }

    /// <summary>
    /// The user in front of the DTM's slow-communication prompt (the DTM's user interface shows it): answers each
    /// prompt at once with <see cref="Choice"/> and keeps the prompts' texts.
    /// </summary>
    internal sealed class User : ISlowCommunicationProtectorProvider
    {
        public uint Choice { get; set; }

        public List<SlowCommunicationProtectorArguments> Prompts { get; } = new List<SlowCommunicationProtectorArguments>();

        public IAsyncResult BeginSlowCommunicationProtector(SlowCommunicationProtectorArguments slowCommunicationProtectorArguments, AsyncCallback callback, object asyncState = null)
        {
            lock (Prompts)
            {
                Prompts.Add(slowCommunicationProtectorArguments);
            }
            var result = new Device.Result(asyncState, null);
            callback?.Invoke(result);
            return result;
        }

        public void CancelSlowCommunicationProtector(IAsyncResult handle)
        {
        }

        public SlowCommunicationProtectorResult EndSlowCommunicationProtector(IAsyncResult handle) => new SlowCommunicationProtectorResult(Choice);
    }
}
