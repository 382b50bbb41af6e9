// Stand-in for the parent communication channel (FDT 2 Fdt.Communication ICommunicationChannel/ICommunication of
// the HART communication DTM above the device DTM): connect, transactions and disconnect, answered by the stand-in
// HART device. Every call completes asynchronously, as a channel does.
using System;
using System.Collections.Generic;
using System.Threading;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;

namespace FrameHost.Frame
{
    public sealed class ParentChannel : ICommunicationChannel, ICommunication
    {
        private readonly object _Sync = new object();
        private Guid _CommunicationReference;
        private AbortCallback _AbortCallback;

        public ParentChannel(HartDevice device)
        {
            Device = device;
        }

        public HartDevice Device { get; }

        /// <summary>When set, connect requests fail (no device at the address).</summary>
        public bool Unreachable { get; set; }

        public bool IsConnected { get { lock (_Sync) return _CommunicationReference != Guid.Empty; } }

        public int Connects { get; private set; }

        public int Disconnects { get; private set; }

        public List<DeviceTypeCheckResult> DeviceTypeCheckResults { get; } = new List<DeviceTypeCheckResult>();

        public ICommunication Communication => this;
        public ISubscription Subscription => null;
        public IScanning Scanning => null;
        public FdtList<BusCategory> SupportedProtocols { get; } = new FdtList<BusCategory>();
        public bool UseSequentialCommunication { get; set; }

        public IAsyncResult BeginConnect(ConnectRequest request, AbortCallback abortCallback, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return Call.Start<ConnectResponse>(() =>
            {
                if (Unreachable)
                {
                    throw new FdtCommunicationErrorException("No device answers at the configured address.");
                }
                lock (_Sync)
                {
                    _CommunicationReference = Guid.NewGuid();
                    _AbortCallback = abortCallback;
                    Connects++;
                    return new ConnectResponse { CommunicationReference = _CommunicationReference };
                }
            }, callback, asyncState);
        }

        public void CancelConnect(IAsyncResult asyncResult)
        {
        }

        public ConnectResponse EndConnect(IAsyncResult asyncResult) => Call.End<ConnectResponse>(asyncResult);

        public IAsyncResult BeginCommunicationRequest(FdtList<TransactionRequest> request, Guid communicationReference, ProgressCallback<FdtList<TransactionResponse>> progress, AsyncCallback callback, object asyncState)
        {
            return Call.Start(() =>
            {
                lock (_Sync)
                {
                    if (communicationReference == Guid.Empty || communicationReference != _CommunicationReference)
                    {
                        throw new FdtCommunicationErrorException("Unknown communication reference.");
                    }
                }
                var responses = new FdtList<TransactionResponse>();
                foreach (var transaction in request)
                {
                    var hartRequest = (HartTransactionRequest)transaction;
                    var (responseCode, data) = Device.Process(hartRequest.CommandNumber, hartRequest.CommunicationData);
                    responses.Add(new HartTransactionResponse
                    {
                        Id = hartRequest.Id,
                        CommunicationReference = communicationReference,
                        CommandNumber = hartRequest.CommandNumber,
                        Status = new HartStatus { CommandStatus = responseCode, DeviceStatus = 0 },
                        CommunicationData = data,
                    });
                }
                return responses;
            }, callback, asyncState);
        }

        public void CancelCommunicationRequest(IAsyncResult asyncResult)
        {
        }

        public FdtList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult) => Call.End<FdtList<TransactionResponse>>(asyncResult);

        public IAsyncResult BeginDisconnect(DisconnectRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return Call.Start(() =>
            {
                lock (_Sync)
                {
                    _CommunicationReference = Guid.Empty;
                    _AbortCallback = null;
                    Disconnects++;
                    return new DisconnectResponse { CommunicationReference = request.CommunicationReference };
                }
            }, callback, asyncState);
        }

        public DisconnectResponse EndDisconnect(IAsyncResult asyncResult) => Call.End<DisconnectResponse>(asyncResult);

        public void SetDeviceTypeCheckResult(DeviceTypeCheckResult deviceTypeCheckResult)
        {
            lock (DeviceTypeCheckResults)
            {
                DeviceTypeCheckResults.Add(deviceTypeCheckResult);
            }
        }

        /// <summary>Drops the connection as a broken cable would: the DTM's abort callback is called.</summary>
        public void Abort(string cause)
        {
            AbortCallback abortCallback;
            Guid reference;
            lock (_Sync)
            {
                abortCallback = _AbortCallback;
                reference = _CommunicationReference;
                _CommunicationReference = Guid.Empty;
                _AbortCallback = null;
            }
            abortCallback?.Invoke(new AbortMessage { CommunicationReference = reference, Details = new FdtList<AbortDetails> { new AbortDetails(cause, "HART channel") } });
        }

        /// <summary>An asynchronous call of the channel: runs on the thread pool, then calls the callback.</summary>
        private sealed class Call : IAsyncResult
        {
            private readonly ManualResetEvent _Done = new ManualResetEvent(false);
            private object _Result;
            private Exception _Exception;

            private Call(object asyncState)
            {
                AsyncState = asyncState;
            }

            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle => _Done;
            public bool CompletedSynchronously => false;
            public bool IsCompleted => _Done.WaitOne(0);

            public static IAsyncResult Start<T>(Func<T> work, AsyncCallback callback, object asyncState)
            {
                var call = new Call(asyncState);
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        call._Result = work();
                    }
                    catch (Exception exception)
                    {
                        call._Exception = exception;
                    }
                    call._Done.Set();
                    callback?.Invoke(call);
                });
                return call;
            }

            public static T End<T>(IAsyncResult asyncResult)
            {
                var call = (Call)asyncResult;
                call._Done.WaitOne();
                if (call._Exception != null)
                {
                    throw call._Exception;
                }
                return (T)call._Result;
            }
        }
    }
}
