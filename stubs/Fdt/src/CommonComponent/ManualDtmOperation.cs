// Stands in for: FDT Common Components, Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation(<T>):
// an operation whose begin action starts the work and which the DTM ends itself (SetResult/SetException/...).
namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
    using System;

    /// <summary>An operation that stays pending after its begin action returns, until one of the Set… methods ends it.</summary>
    public class ManualDtmOperation : DtmOperation
    {
        public ManualDtmOperation(string name, Action<ManualDtmOperation> beginAction, AsyncCallback callback = null, object asyncState = null)
            : base(name, beginAction, callback, asyncState)
        {
        }

        public ManualDtmOperation(string name, Action<ManualDtmOperation, DtmOperationCancellationToken> beginAction, AsyncCallback callback = null, object asyncState = null)
            : base(name, beginAction, callback, asyncState)
        {
        }

        /// <summary>Tells that the begin action has taken over the operation.</summary>
        public void SetExecuting() => MarkExecuting();

        public void SetCompleted() => Complete(null, null);

        public void SetException(Exception exception) => Complete(null, exception ?? new FdtOperationFailedException("The operation failed."));

        public void SetCancelled() => SetCancelled(null);

        public void SetCancelled(string message) => Complete(null, new FdtOperationCancelledException(message ?? $"The operation '{Name}' was cancelled."));

        protected override void Run() => Invoke();

        internal override object InvokeOther(Delegate action)
        {
            switch (action)
            {
                case Action<ManualDtmOperation> begin:
                    begin(this);
                    return null;
                case Action<ManualDtmOperation, DtmOperationCancellationToken> begin:
                    begin(this, CancellationToken);
                    return null;
                default:
                    return base.InvokeOther(action);
            }
        }
    }

    /// <summary>A manual operation that ends with a result.</summary>
    public class ManualDtmOperation<TResult> : DtmOperation<TResult>
    {
        public ManualDtmOperation(string name, Action<ManualDtmOperation<TResult>> beginAction, AsyncCallback callback = null, object asyncState = null)
            : base(name, beginAction, callback, asyncState)
        {
        }

        public ManualDtmOperation(string name, Action<ManualDtmOperation<TResult>, DtmOperationCancellationToken> beginAction, AsyncCallback callback = null, object asyncState = null)
            : base(name, beginAction, callback, asyncState)
        {
        }

        public void SetExecuting() => MarkExecuting();

        public void SetResult(TResult result) => Complete(result, null);

        public void SetException(Exception exception) => Complete(null, exception ?? new FdtOperationFailedException("The operation failed."));

        public void SetCancelled() => SetCancelled(null);

        public void SetCancelled(string message) => Complete(null, new FdtOperationCancelledException(message ?? $"The operation '{Name}' was cancelled."));

        protected override void Run() => Invoke();

        internal override object InvokeOther(Delegate action)
        {
            switch (action)
            {
                case Action<ManualDtmOperation<TResult>> begin:
                    begin(this);
                    return null;
                case Action<ManualDtmOperation<TResult>, DtmOperationCancellationToken> begin:
                    begin(this, CancellationToken);
                    return null;
                default:
                    return base.InvokeOther(action);
            }
        }
    }
}
