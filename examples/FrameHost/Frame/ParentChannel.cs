// Stand-in for the parent communication channel (FDT 2 Fdt.Communication ICommunicationChannel/ICommunication of
// the communication DTM above the device DTM: HART, PROFIBUS DP/V1 or PROFINET IO): connect, transactions and
// disconnect, answered by the stand-in HART device or the stand-in PROFIBUS/PROFINET device. Every call completes
// asynchronously, as a channel does.
using System;
using System.Collections.Generic;
using System.Threading;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Communication.Profibus;
using Fdt.Communication.Profinet;

namespace FrameHost.Frame
{
    /// <summary>
    /// Serves connect, transaction and disconnect calls from one in-memory device. Each Begin
    /// method wraps its work in a Call that runs on the thread pool, and the matching End method
    /// blocks for the result and rethrows any exception the work raised. A connect creates a new
    /// Guid reference, and transactions are answered only when they carry that exact reference.
    /// Answer routes each transaction by request type, sending HART to Device and PROFIBUS/PROFINET
    /// records to _FieldbusDevice. BeginDisconnect and Abort clear the reference, so a new connect
    /// is needed before further transactions. ConnectRequests, Disconnects and
    /// DeviceTypeCheckResults record what callers sent.
    /// </summary>
    public sealed class ParentChannel : ICommunicationChannel, ICommunication
    {
        /// <summary>
        /// Guards the reference and the abort callback, and the ConnectRequests and Disconnects
        /// updates made inside calls.
        /// </summary>
        private readonly object _Sync = new object();
        /// <summary>
        /// Guid.Empty means not connected. Each connect picks a new value, so a reference from an
        /// earlier connection is rejected.
        /// </summary>
        private Guid _CommunicationReference;
        /// <summary>
        /// Only the FieldbusDevice constructor sets this field, and only the HartDevice constructor
        /// sets Device. Answer does not check which one is present, so a transaction of the other
        /// kind hits a null device, and that exception is rethrown by EndCommunicationRequest.
        /// </summary>
        private readonly FieldbusDevice _FieldbusDevice;
        /// <summary>
        /// Held only while connected, so Abort reaches just the caller of the current connection.
        /// </summary>
        private AbortCallback _AbortCallback;

        public ParentChannel(HartDevice device)
        {
            Device = device;
        }

        public ParentChannel(FieldbusDevice device)
        {
            _FieldbusDevice = device;
        }

        public HartDevice Device { get; }

        /// <summary>When set, connect requests fail (no device at the address).</summary>
        public bool Unreachable { get; set; }

        /// <summary>
        /// True from a completed connect until the next disconnect or Abort.
        /// </summary>
        public bool IsConnected { get { lock (_Sync) return _CommunicationReference != Guid.Empty; } }

        /// <summary>The connect requests received, in order.</summary>
        public List<ConnectRequest> ConnectRequests { get; } = new List<ConnectRequest>();

        /// <summary>
        /// Incremented by every BeginDisconnect, even one made while not connected.
        /// </summary>
        public int Disconnects { get; private set; }

        /// <summary>
        /// SetDeviceTypeCheckResult locks on this list itself, not on _Sync.
        /// </summary>
        public List<DeviceTypeCheckResult> DeviceTypeCheckResults { get; } = new List<DeviceTypeCheckResult>();

        public ICommunication Communication => this;
        /// <summary>
        /// Neither subscription nor scanning is offered; callers get null.
        /// </summary>
        public ISubscription Subscription => null;
        public IScanning Scanning => null;
        /// <summary>
        /// Starts empty, and nothing here fills it.
        /// </summary>
        public FdtList<BusCategory> SupportedProtocols { get; } = new FdtList<BusCategory>();
        public bool UseSequentialCommunication { get; set; }

        /// <summary>
        /// Unreachable is read on the pool thread when the work runs, not when BeginConnect is
        /// called. A refused connect records nothing, and EndConnect rethrows its exception.
        /// </summary>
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
                    // A second connect without a disconnect replaces both the reference and the
                    // callback, which invalidates the old reference.
                    _CommunicationReference = Guid.NewGuid();
                    _AbortCallback = abortCallback;
                    ConnectRequests.Add(request);
                    return new ConnectResponse { CommunicationReference = _CommunicationReference };
                }
            }, callback, asyncState);
        }

        public void CancelConnect(IAsyncResult asyncResult)
        {
        }

        public ConnectResponse EndConnect(IAsyncResult asyncResult) => Call.End<ConnectResponse>(asyncResult);

        /// <summary>
        /// The reference is checked under the lock, then the transactions are answered in list
        /// order outside it. If one transaction throws, the whole call fails and no partial list is
        /// returned.
        /// </summary>
        public IAsyncResult BeginCommunicationRequest(FdtList<TransactionRequest> request, Guid communicationReference, ProgressCallback<FdtList<TransactionResponse>> progress, AsyncCallback callback, object asyncState)
        {
            return Call.Start(() =>
            {
                lock (_Sync)
                {
                    // The explicit Empty test matters: with no connection, _CommunicationReference
                    // is also Empty, so the inequality alone would let an Empty reference through.
                    if (communicationReference == Guid.Empty || communicationReference != _CommunicationReference)
                    {
                        throw new FdtCommunicationErrorException("Unknown communication reference.");
                    }
                }
                var responses = new FdtList<TransactionResponse>();
                foreach (var transaction in request)
                {
                    var response = Answer(transaction);
                    // Copying Id and the reference lets the caller match each response to its
                    // transaction.
                    response.Id = transaction.Id;
                    response.CommunicationReference = communicationReference;
                    responses.Add(response);
                }
                return responses;
            }, callback, asyncState);
        }

        /// <summary>A HART command, or a DP/V1 or PROFINET record read or write (a record the device does not have is refused: invalid index).</summary>
        private TransactionResponse Answer(TransactionRequest request)
        {
            switch (request)
            {
                case HartTransactionRequest hartRequest:
                    // The device's response code becomes CommandStatus, while DeviceStatus is
                    // always 0.
                    var (responseCode, reply) = Device.Process(hartRequest.CommandNumber, hartRequest.CommunicationData);
                    return new HartTransactionResponse
                    {
                        CommandNumber = hartRequest.CommandNumber,
                        Status = new HartStatus { CommandStatus = responseCode, DeviceStatus = 0 },
                        CommunicationData = reply,
                    };
                case Dpv1ReadRequest read:
                    // DP/V1 has no subslot, so 0 is passed. A null result means no such record and
                    // yields empty data plus the refusal bytes.
                    var data = _FieldbusDevice.Read(read.Slot, 0, read.Index);
                    return new Dpv1ReadResponse { Slot = read.Slot, Index = read.Index, CommunicationData = data ?? Array.Empty<byte>(), ErrorCode = Dpv1Error(data != null) };
                case Dpv1WriteRequest write:
                    return new Dpv1WriteResponse { Slot = write.Slot, Index = write.Index, ErrorCode = Dpv1Error(_FieldbusDevice.Write(write.Slot, 0, write.Index, write.CommunicationData)) };
                case PnReadRequest read:
                    var record = _FieldbusDevice.Read(read.Slot, read.Subslot, read.Index);
                    // Unlike DP/V1, the request's own subslot is used.
                    return new PnReadResponse { CommunicationData = record ?? Array.Empty<byte>(), ResponseError = PnError(record != null) };
                case PnWriteRequest write:
                    return new PnWriteResponse { ResponseError = PnError(_FieldbusDevice.Write(write.Slot, write.Subslot, write.Index, write.CommunicationData)) };
                default:
                    // This fails the whole communication request, not just this transaction.
                    throw new FdtCommunicationErrorException($"The channel does not carry {request.GetType().Name}.");
            }
        }

        /// <summary>
        /// Success is three zero bytes. Refusal uses the same three values that PnError puts in its
        /// fields.
        /// </summary>
        private static byte[] Dpv1Error(bool done) => done ? new byte[3] : new byte[] { 0x80, 0xB0, 0 };

        /// <summary>
        /// Null on success, so a successful response carries no error object.
        /// </summary>
        private static PnResponseError PnError(bool done) => done ? null : new PnResponseError { ErrorDecode = 0x80, ErrorCode1 = 0xB0, ErrorCode2 = 0 };

        public void CancelCommunicationRequest(IAsyncResult asyncResult)
        {
        }

        public FdtList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult) => Call.End<FdtList<TransactionResponse>>(asyncResult);

        /// <summary>
        /// Clears the connection whatever reference the request names. The response echoes the
        /// request's reference, not the stored one.
        /// </summary>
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
            // Can be called from any thread; the list lock serializes additions.
            lock (DeviceTypeCheckResults)
            {
                DeviceTypeCheckResults.Add(deviceTypeCheckResult);
            }
        }

        /// <summary>Drops the connection as a broken cable would: the DTM's abort callback is called.</summary>
        public void Abort(string cause)
        {
            // The callback and reference are copied and cleared under the lock, then the callback
            // is invoked after releasing it. That way, work the callback starts on pool threads,
            // such as a reconnect, is not held up by _Sync.
            AbortCallback abortCallback;
            Guid reference;
            lock (_Sync)
            {
                abortCallback = _AbortCallback;
                reference = _CommunicationReference;
                _CommunicationReference = Guid.Empty;
                _AbortCallback = null;
            }
            // With no connection the copied callback is null and nothing is invoked. For the same
            // reason, a second Abort does nothing.
            abortCallback?.Invoke(new AbortMessage { CommunicationReference = reference, Details = new FdtList<AbortDetails> { new AbortDetails(cause, "HART channel") } });
        }

        /// <summary>An asynchronous call of the channel: runs on the thread pool, then calls the callback.</summary>
        private sealed class Call : IAsyncResult
        {
            /// <summary>
            /// Stays set once the work finishes; IsCompleted polls it with a zero timeout.
            /// </summary>
            private readonly ManualResetEvent _Done = new ManualResetEvent(false);
            private object _Result;
            private Exception _Exception;

            private Call(object asyncState)
            {
                AsyncState = asyncState;
            }

            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle => _Done;
            /// <summary>
            /// Always false, because the work is always queued to the pool.
            /// </summary>
            public bool CompletedSynchronously => false;
            public bool IsCompleted => _Done.WaitOne(0);

            /// <summary>
            /// The result or exception is stored before Set, and Set happens before the callback
            /// runs. So an End call made inside the callback does not block and sees the outcome.
            /// </summary>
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
                        // Caught here so the failure reaches the caller through End rather than
                        // crashing the pool thread.
                        call._Exception = exception;
                    }
                    call._Done.Set();
                    callback?.Invoke(call);
                });
                return call;
            }

            /// <summary>
            /// Blocks until the work finishes. An IAsyncResult not created by Start fails the cast
            /// with InvalidCastException, and a T that does not match the work's type fails when
            /// the result is cast.
            /// </summary>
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
