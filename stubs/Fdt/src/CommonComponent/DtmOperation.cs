// Stands in for: FDT Common Components, Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation(<T>),
// DtmOperationContext and DtmOperationCancellationToken: the unit of work all DTM code runs through.
namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Threading;

    /// <summary>What an operation's action (or a continuation) receives while it runs: the running operation.</summary>
    public abstract class DtmOperationContext
    {
        internal DtmOperationContext(string name)
        {
            Name = name;
        }

        /// <summary>Name of the operation.</summary>
        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>Cancellation request of one operation.</summary>
    public sealed class DtmOperationCancellationToken
    {
        private readonly object _Sync = new object();
        private Action _CancelNotificationAction;
        private volatile bool _IsCancellationRequested;

        public bool IsCancellationRequested => _IsCancellationRequested;

        /// <summary>Action run once when cancellation is requested; run at once if it already was.</summary>
        public void SetCancelNotificationAction(Action cancelNotificationAction)
        {
            bool runNow;
            lock (_Sync)
            {
                _CancelNotificationAction = cancelNotificationAction;
                runNow = _IsCancellationRequested;
            }
            if (runNow)
            {
                cancelNotificationAction?.Invoke();
            }
        }

        public void ThrowIfCancellationRequested()
        {
            if (_IsCancellationRequested)
            {
                throw new FdtOperationCancelledException("The operation was cancelled.");
            }
        }

        internal void Cancel()
        {
            Action action;
            lock (_Sync)
            {
                if (_IsCancellationRequested)
                {
                    return;
                }
                _IsCancellationRequested = true;
                action = _CancelNotificationAction;
            }
            action?.Invoke();
        }
    }

    /// <summary>
    /// An operation started in an execution group by an <see cref="Contract.IDtmOperationController"/>. It completes when
    /// its action returns (or throws); its callback and continuations then run.
    /// </summary>
    public partial class DtmOperation : DtmOperationContext, IAsyncResult
    {
        [ThreadStatic] private static DtmOperation _Current;

        private readonly Delegate _Action;
        private readonly AsyncCallback _Callback;
        private readonly ManualResetEvent _Done = new ManualResetEvent(false);
        private readonly object _Sync = new object();
        private List<KeyValuePair<Action<DtmOperation, DtmOperationContext>, DtmOperationThreadType>> _Continuations = new List<KeyValuePair<Action<DtmOperation, DtmOperationContext>, DtmOperationThreadType>>();
        private object _Result;
        private Exception _Exception;
        private volatile DtmOperationStatus _Status;

        public DtmOperation(string name, Action<DtmOperationContext> action, AsyncCallback callback = null, object asyncState = null)
            : this(name, (Delegate)action, callback, asyncState)
        {
        }

        public DtmOperation(string name, Action<DtmOperationContext, DtmOperationCancellationToken> action, AsyncCallback callback = null, object asyncState = null)
            : this(name, (Delegate)action, callback, asyncState)
        {
        }

        internal DtmOperation(string name, Delegate action, AsyncCallback callback, object asyncState)
            : base(name)
        {
            _Action = action;
            _Callback = callback;
            AsyncState = asyncState;
            CancellationToken = new DtmOperationCancellationToken();
        }

        /// <summary>The operation whose action runs on the calling thread, if any.</summary>
        internal static DtmOperation Current => _Current;

        /// <summary>Raised once, after completion and before the callback (the controller's bookkeeping).</summary>
        internal event Action<DtmOperation> Finished;

        internal string GroupName { get; set; }

        public DtmOperationStatus Status => _Status;
        public DtmOperationCancellationToken CancellationToken { get; }
        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle => _Done;
        public bool CompletedSynchronously => false;
        public bool IsCompleted => _Done.WaitOne(0);
        public bool IsCancellationRequested => CancellationToken.IsCancellationRequested;

        /// <summary>Requests cancellation. An operation that has not started yet ends as cancelled at once.</summary>
        public void Cancel()
        {
            CancellationToken.Cancel();
            if (_Status == DtmOperationStatus.Created || _Status == DtmOperationStatus.Scheduled)
            {
                Complete(null, new FdtOperationCancelledException($"The operation '{Name}' was cancelled."));
            }
        }

        /// <summary>Runs <paramref name="continuation"/> once this operation has completed (at once if it already has).</summary>
        public DtmOperation ContinueWith(Action<DtmOperation, DtmOperationContext> continuation, DtmOperationThreadType threadType = DtmOperationThreadType.Default)
        {
            if (continuation == null)
            {
                throw new ArgumentNullException(nameof(continuation));
            }
            lock (_Sync)
            {
                if (_Continuations != null)
                {
                    _Continuations.Add(new KeyValuePair<Action<DtmOperation, DtmOperationContext>, DtmOperationThreadType>(continuation, threadType));
                    return this;
                }
            }
            ThreadPool.QueueUserWorkItem(_ => RunContinuation(continuation));
            return this;
        }

        /// <summary>Waits for completion; false when <paramref name="millisecondsTimeout"/> passed first. Throws the operation's exception.</summary>
        public bool Wait(int millisecondsTimeout)
        {
            if (!_Done.WaitOne(millisecondsTimeout))
            {
                return false;
            }
            ThrowIfFailed();
            return true;
        }

        public void Wait()
        {
            Wait(Timeout.Infinite);
        }

        /// <summary>Waits for completion and returns the result, or throws the exception the operation ended with.</summary>
        public object GetResult()
        {
            Wait();
            return _Result;
        }

        public TResult GetResult<TResult>()
        {
            var result = GetResult();
            return result == null ? default(TResult) : (TResult)result;
        }

        /// <summary>Waits for completion; true when it succeeded, else false with the exception.</summary>
        public bool TryGetResult(out Exception exception)
        {
            _Done.WaitOne();
            exception = _Exception;
            return exception == null;
        }

        public bool TryGetResult<TResult>(out TResult result, out Exception exception)
        {
            if (TryGetResult(out exception))
            {
                result = _Result == null ? default(TResult) : (TResult)_Result;
                return true;
            }
            result = default(TResult);
            return false;
        }

        /// <summary>Ends an asynchronous call begun by a Begin… method that returned a <see cref="DtmOperation"/>.</summary>
        public static void End(IAsyncResult asyncResult)
        {
            AsOperation(asyncResult).Wait();
        }

        public override string ToString()
        {
            return Name;
        }

        internal static DtmOperation AsOperation(IAsyncResult asyncResult)
        {
            if (asyncResult is DtmOperation operation)
            {
                return operation;
            }
            throw new FdtInvalidValueException("The IAsyncResult is not a DTM operation.");
        }

        internal void MarkScheduled()
        {
            if (_Status == DtmOperationStatus.Created)
            {
                _Status = DtmOperationStatus.Scheduled;
            }
        }

        /// <summary>Runs the action on the calling thread (the controller's worker).</summary>
        internal void Execute()
        {
            if (IsCompleted)
            {
                return;
            }
            var previous = _Current;
            _Current = this;
            try
            {
                MarkExecuting();
                Run();
            }
            catch (Exception exception)
            {
                Complete(null, exception);
            }
            finally
            {
                _Current = previous;
            }
        }

        internal void MarkExecuting()
        {
            if (_Status == DtmOperationStatus.Created || _Status == DtmOperationStatus.Scheduled)
            {
                _Status = DtmOperationStatus.Executing;
            }
        }

        /// <summary>Invokes the action; the base form completes when it returns.</summary>
        protected virtual void Run()
        {
            Complete(Invoke(), null);
        }

        internal object Invoke()
        {
            switch (_Action)
            {
                case Action<DtmOperationContext> action:
                    action(this);
                    return null;
                case Action<DtmOperationContext, DtmOperationCancellationToken> action:
                    action(this, CancellationToken);
                    return null;
                default:
                    return InvokeOther(_Action);
            }
        }

        internal virtual object InvokeOther(Delegate action)
        {
            throw new InvalidOperationException("Unknown operation action.");
        }

        /// <summary>Ends the operation once; later calls return false and change nothing.</summary>
        internal bool Complete(object result, Exception exception)
        {
            List<KeyValuePair<Action<DtmOperation, DtmOperationContext>, DtmOperationThreadType>> continuations;
            lock (_Sync)
            {
                if (_Continuations == null)
                {
                    return false;
                }
                _Result = result;
                _Exception = exception is OperationCanceledException ? new FdtOperationCancelledException(exception.Message, exception) : exception;
                _Status = _Exception == null ? DtmOperationStatus.Completed
                    : _Exception is FdtOperationCancelledException ? DtmOperationStatus.Cancelled : DtmOperationStatus.Failed;
                continuations = _Continuations;
                _Continuations = null;
                _Done.Set();
            }
            Finished?.Invoke(this);
            try
            {
                _Callback?.Invoke(this);
            }
            catch (Exception)
            {
                // A failing callback does not undo the completion.
            }
            foreach (var continuation in continuations)
            {
                var action = continuation.Key;
                ThreadPool.QueueUserWorkItem(_ => RunContinuation(action));
            }
            return true;
        }

        private void RunContinuation(Action<DtmOperation, DtmOperationContext> continuation)
        {
            var context = new DtmOperation(Name + "-continuation", (Action<DtmOperationContext>)(c => continuation(this, c)));
            context.Execute();
        }

        private void ThrowIfFailed()
        {
            if (_Exception != null)
            {
                ExceptionDispatchInfo.Capture(_Exception).Throw();
            }
        }
    }

    /// <summary>An operation whose function returns a result.</summary>
    public class DtmOperation<TResult> : DtmOperation
    {
        public DtmOperation(string name, Func<DtmOperationContext, TResult> function, AsyncCallback callback = null, object asyncState = null)
            : base(name, function, callback, asyncState)
        {
        }

        public DtmOperation(string name, Func<DtmOperationContext, DtmOperationCancellationToken, TResult> function, AsyncCallback callback = null, object asyncState = null)
            : base(name, function, callback, asyncState)
        {
        }

        internal DtmOperation(string name, Delegate action, AsyncCallback callback, object asyncState)
            : base(name, action, callback, asyncState)
        {
        }

        public new TResult GetResult()
        {
            return base.GetResult<TResult>();
        }

        public bool TryGetResult(out TResult result, out Exception exception)
        {
            return TryGetResult<TResult>(out result, out exception);
        }

        public new static TResult End(IAsyncResult asyncResult)
        {
            return AsOperation(asyncResult).GetResult<TResult>();
        }

        internal override object InvokeOther(Delegate action)
        {
            switch (action)
            {
                case Func<DtmOperationContext, TResult> function:
                    return function(this);
                case Func<DtmOperationContext, DtmOperationCancellationToken, TResult> function:
                    return function(this, CancellationToken);
                default:
                    return base.InvokeOther(action);
            }
        }
    }
}
