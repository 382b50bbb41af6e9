using System;
using Fdi.DeviceAccess;
using Fdi.Ui.Common.Utilities;
using Fdi.Dtm.Ui;

namespace Fdi.Ui.DefaultUipManager.UipHost
{
    /// <summary>
    /// An implementation of IDeviceAccess and sub-interfaces that will forward all calls to the specified proxy.
    /// Any supported callbacks registered against this instance will be registered against the back-end (if not restricted) and called when those project back.
    /// I.e. the callbacks are "bridged" between front and back-end.
    /// </summary>
    /// <typeparam name="TUipService">The IUipServiceContract through which to proxy calls.</typeparam>
    public class DeviceAccessBridge<TUipService> : IDeviceAccess, IAccessControl, IDeviceModel, IDirectAccess where TUipService : IUipServiceContract
    {
        #region IDeviceAccess properties

        /// <inheritdoc />
        public IAccessControl AccessControl
            => this;

        /// <inheritdoc />
        public IDeviceModel DeviceModel
            => this;

        /// <inheritdoc />
        public IDirectAccess DirectAccess
            => this;

        #endregion

        #region IDeviceAccess methods

        /// <inheritdoc />
        public bool OnlineAccessAvailable => _onlineAccessAvailable;

        /// <inheritdoc />
        public Version Version { get; }

        /// <inheritdoc />
        public IAsyncResult BeginInitLock(NodeSpecifier node, string context, AsyncCallback callback, object asyncState)
        {
            return _uipServiceProxy.BeginInitLock(node, context, callback, asyncState);
        }

        /// <inheritdoc />
        public void EndInitLock(IAsyncResult asyncResult)
        {
            _uipServiceProxy.EndInitLock(asyncResult);
        }

        /// <inheritdoc />
        public IAsyncResult BeginExitLock(NodeSpecifier node, AsyncCallback callback, object asyncState)
        {
            return _uipServiceProxy.BeginExitLock(node, callback, asyncState);
        }

        /// <inheritdoc />
        public void EndExitLock(IAsyncResult asyncResult)
        {
            _uipServiceProxy.EndExitLock(asyncResult);
        }

        /// <inheritdoc />
        public IAsyncResult BeginBrowse(NodeSpecifier nodeToBrowse, AsyncCallback callback, object asyncState)
        {
            // Define and create a manual async result instance that represents our own async
            // method (will be returned to the caller and used to track completion).
            var transactionId = GetNextTransactionId();
            // Browse, read and write get a transaction id before the backend call, so that Cancel*
            // can name this operation while it is still running.
            var asyncOperation = new CancellableAsyncOperation<FdiList<BrowseResult>>(transactionId, callback, asyncState);

            try
            {
                // The backend's own async result is kept inside the callback only. The caller
                // receives the wrapper, which is the only thing Cancel* and End* accept.
                _uipServiceProxy.BeginBrowse(transactionId, nodeToBrowse, ar =>
                {
                    try
                    {
                        // Complete async method that we started.
                        var response = _uipServiceProxy.EndBrowse(ar);

                        // ReportCompletion and ReportFailure signal the wait handle that EndBrowse
                        // blocks on. Every path must call exactly one of them, or EndBrowse waits
                        // forever.
                        asyncOperation.ReportCompletion(response);
                    }
                    catch (Exception ex)
                    {
                        asyncOperation.ReportFailure(ex);
                    }
                },null);
            }
            // When starting the async method wrapper failed report a failure as the completion of the async method wrapper.
            catch (Exception ex)
            {
                // If starting the call throws synchronously, the failure is reported on the
                // wrapper, so the caller sees it through the callback or End* instead of an
                // exception from Begin*.
                asyncOperation.ReportFailure(ex);
            }

            return asyncOperation;
        }

        /// <inheritdoc />
        public void CancelBrowse(IAsyncResult asyncResult)
        {
            CancelTransaction<FdiList<BrowseResult>>(asyncResult, _uipServiceProxy.CancelBrowse);
        }

        /// <inheritdoc />
        public FdiList<BrowseResult> EndBrowse(IAsyncResult asyncResult)
        {
            // Only wrappers returned by BeginBrowse can be passed here. Any other IAsyncResult
            // makes the cast throw.
            var typedResult = (CancellableAsyncOperation<FdiList<BrowseResult>>)asyncResult;

            // This blocks the calling thread until the backend callback has reported an outcome.
            typedResult.AsyncWaitHandle.WaitOne();

            return typedResult.Result;
        }

        /// <inheritdoc />
        public IAsyncResult BeginCreateSubscription(uint requestedUpdateRate, DataChangeCallback dataChangeCallback, AsyncCallback callback, object asyncState)
        {
            var asyncResult = new ManualAsyncResult<SubscriptionId>(callback, asyncState);

            try
            {
                // The caller's asyncState is passed on, but the caller's callback is not. Only the
                // wrapper invokes it, after the data change callback has been registered.
                _uipServiceProxy.BeginCreateSubscription(requestedUpdateRate, result =>
                {
                    try
                    {
                        var subscriptionResponse = _uipServiceProxy.EndCreateSubscription(result);

                        // The data change callback is registered under the new subscription id
                        // before completion is reported. Data changes that arrive after the caller
                        // sees the id can therefore already be delivered.
                        _uipHost.AddDataChangeCallback(subscriptionResponse, dataChangeCallback);

                        asyncResult.ReportCompletion(subscriptionResponse);
                    }
                    catch (Exception ex)
                    {
                        asyncResult.ReportFailure(ex);
                    }
                }, asyncState);
            }
            // When starting the async method wrapper failed report a failure as the completion of the async method wrapper.
            catch (Exception ex)
            {
                asyncResult.ReportFailure(ex);
            }

            return asyncResult;
        }

        /// <inheritdoc />
        public SubscriptionId EndCreateSubscription(IAsyncResult asyncResult)
        {
            var typedResult = (ManualAsyncResult<SubscriptionId>)asyncResult;

            typedResult.AsyncWaitHandle.WaitOne();

            return typedResult.Result;
        }

        /// <inheritdoc />
        public IAsyncResult BeginDeleteSubscription(SubscriptionId subscriptionId, AsyncCallback callback, object asyncState)
        {
            // The local callback is removed before the backend is asked to delete. Data changes
            // arriving during the deletion are not passed to the caller, even if the backend
            // deletion later fails.
            _uipHost.RemoveDataChangeCallback(subscriptionId);

            return _uipServiceProxy.BeginDeleteSubscription(subscriptionId, callback, asyncState);
        }

        /// <inheritdoc />
        public void EndDeleteSubscription(IAsyncResult asyncResult)
        {
            _uipServiceProxy.EndDeleteSubscription(asyncResult);
        }

        /// <inheritdoc />
        public IAsyncResult BeginRead(FdiList<ReadSpecifier> attributesToRead, bool returnInnerErrorInfo, uint maxAge, AsyncCallback callback, object asyncState)
        {
            // Define and create a manual async result instance that represents our own async
            // method (will be returned to the caller and used to track completion).
            var transactionId = GetNextTransactionId();
            var asyncOperation = new CancellableAsyncOperation<FdiList<ReadResult>>(transactionId, callback, asyncState);

            try
            {
                // This works like browse: the id travels with the request so that CancelRead can
                // refer to it.
                _uipServiceProxy.BeginRead(transactionId, attributesToRead, returnInnerErrorInfo, maxAge, ar =>
                {
                    try
                    {
                        // Complete async method that we started.
                        var response = _uipServiceProxy.EndRead(ar);

                        asyncOperation.ReportCompletion(response);
                    }
                    catch (Exception ex)
                    {
                        asyncOperation.ReportFailure(ex);
                    }
                }, null);
            }
            // When starting the async method wrapper failed report a failure as the completion of the async method wrapper.
            catch (Exception ex)
            {
                asyncOperation.ReportFailure(ex);
            }

            return asyncOperation;
        }

        /// <inheritdoc />
        public void CancelRead(IAsyncResult asyncResult)
        {
            CancelTransaction<FdiList<ReadResult>>(asyncResult, _uipServiceProxy.CancelRead);
        }

        /// <inheritdoc />
        public FdiList<ReadResult> EndRead(IAsyncResult asyncResult)
        {
            var typedResult = (CancellableAsyncOperation<FdiList<ReadResult>>)asyncResult;

            typedResult.AsyncWaitHandle.WaitOne();

            return typedResult.Result;
        }

        /// <inheritdoc />
        public IAsyncResult BeginSubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemSpecifier> monitoredItemsToAdd, bool returnInnerErrorInfo,
            AsyncCallback callback, object asyncState)
        {
            return _uipServiceProxy.BeginSubscribe(subscriptionId, monitoredItemsToAdd, returnInnerErrorInfo, callback, asyncState);
        }

        /// <inheritdoc />
        public FdiList<SubscribeResult> EndSubscribe(IAsyncResult asyncResult)
        {
            return _uipServiceProxy.EndSubscribe(asyncResult);
        }

        /// <inheritdoc />
        public IAsyncResult BeginUnsubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemId> monitoredItemIds, AsyncCallback callback, object asyncState)
        {
            return _uipServiceProxy.BeginUnsubscribe(subscriptionId, monitoredItemIds, callback, asyncState);
        }

        /// <inheritdoc />
        public FdiList<UnsubscribeResult> EndUnsubscribe(IAsyncResult asyncResult)
        {
            return _uipServiceProxy.EndUnsubscribe(asyncResult);
        }

        /// <inheritdoc />
        public IAsyncResult BeginWrite(FdiList<WriteSpecifier> variablesToWrite, bool returnInnerErrorInfo, AsyncCallback callback, object asyncState)
        {
            // Define and create a manual async result instance that represents our own async
            // method (will be returned to the caller and used to track completion).
            var transactionId = GetNextTransactionId();
            var asyncOperation = new CancellableAsyncOperation<FdiList<WriteResult>>(transactionId, callback, asyncState);

            try
            {
                // This works like browse and read: the transaction id is what CancelWrite sends to
                // the backend.
                _uipServiceProxy.BeginWrite(transactionId, variablesToWrite, returnInnerErrorInfo, ar =>
                {
                    try
                    {
                        // Complete async method that we started.
                        var response = _uipServiceProxy.EndWrite(ar);

                        asyncOperation.ReportCompletion(response);
                    }
                    catch (Exception ex)
                    {
                        asyncOperation.ReportFailure(ex);
                    }
                }, null);
            }
            // When starting the async method wrapper failed report a failure as the completion of the async method wrapper.
            catch (Exception ex)
            {
                asyncOperation.ReportFailure(ex);
            }

            return asyncOperation;
        }

        /// <inheritdoc />
        public void CancelWrite(IAsyncResult asyncResult)
        {
            CancelTransaction<FdiList<WriteResult>>(asyncResult, _uipServiceProxy.CancelWrite);
        }

        /// <inheritdoc />
        public FdiList<WriteResult> EndWrite(IAsyncResult asyncResult)
        {
            var typedResult = (CancellableAsyncOperation<FdiList<WriteResult>>)asyncResult;

            typedResult.AsyncWaitHandle.WaitOne();

            return typedResult.Result;
        }

        /// <inheritdoc />
        public IAsyncResult BeginExitDirectAccess(bool invalidateCache, AsyncCallback callback, object asyncState)
        {
            return _uipServiceProxy.BeginExitDirectAccess(invalidateCache, callback, asyncState);
        }

        /// <inheritdoc />
        public IAsyncResult BeginInitDirectAccess(string context, AsyncCallback callback, object asyncState)
        {
            return _uipServiceProxy.BeginInitDirectAccess(context, callback, asyncState);
        }

        /// <inheritdoc />
        public IAsyncResult BeginTransfer(string sendData, AsyncCallback callback, object asyncState)
        {
            return _uipServiceProxy.BeginTransfer(sendData, callback, asyncState);
        }

        /// <inheritdoc />
        public void EndExitDirectAccess(IAsyncResult asyncResult)
        {
            _uipServiceProxy.EndExitDirectAccess(asyncResult);
        }

        /// <inheritdoc />
        public void EndInitDirectAccess(IAsyncResult asyncResult)
        {
            _uipServiceProxy.EndInitDirectAccess(asyncResult);
        }

        /// <inheritdoc />
        public string EndTransfer(IAsyncResult asyncResult)
        {
            return _uipServiceProxy.EndTransfer(asyncResult);
        }
        #endregion

        #region CancellableAsyncOperation

        /// <summary>
        /// This is shared by browse, read and write. It maps the caller's async result to the
        /// transaction id that the backend knows.
        /// </summary>
        private void CancelTransaction<TResult>(IAsyncResult asyncResult, Action<ulong> cancelAction)
        {
            var typedResult = asyncResult as CancellableAsyncOperation<TResult>;

            // Only results created by this bridge with the same result type carry a transaction
            // id. Any other IAsyncResult is rejected.
            if (typedResult == null)
            {
                throw new FdiUnexpectedErrorException("AsyncResult is unknown");
            }

            // If we are already completed then no need to cancel.
            if (typedResult.IsCompleted)
            {
                return;
            }

            // Cancelling only asks the backend to stop. The operation still ends through its
            // normal completion or failure report, and End* still waits for that.
            cancelAction.Invoke(typedResult.TransactionId);
        }

        private class CancellableAsyncOperation<T> : ManualAsyncResult<T>
        {
            public CancellableAsyncOperation(ulong transactionId, AsyncCallback asyncCallback, object asyncState) : base(asyncCallback, asyncState)
            {
                TransactionId = transactionId;
            }

            public ulong TransactionId { get; }
        }
        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceAccessBridge{TUipService}"/> class.
        /// </summary>
        /// <param name="uipServiceProxy">The UIP service through which to invoke method calls on the back-end.</param>
        /// <param name="onlineAccessAvailable">If true, the UIP can access the device.</param>
        /// <param name="uipHost">A reference to the UIP host to perform callbacks.</param>
        /// <exception cref="ArgumentNullException"><paramref name="uipServiceProxy"/> is <c>null</c>.</exception>
        public DeviceAccessBridge(IUipServiceContract uipServiceProxy, bool onlineAccessAvailable, UipHostBase<TUipService> uipHost)
        {
            // Only the proxy is checked. A null uipHost is accepted here and fails later, when a
            // subscription is created or deleted.
            if (uipServiceProxy == null)
            {
                throw new ArgumentNullException(nameof(uipServiceProxy));
            }

            _uipServiceProxy = uipServiceProxy;
            _onlineAccessAvailable = onlineAccessAvailable;
            _uipHost = uipHost;

            // We shall use the same Version as the IDtmUiFunction interface we back, so as to ensure compatibility
            // of the version checks done by the UIP Manager.
            var uipVersion = typeof(IDtmUiFunction).Assembly.GetName().Version;
            Version = new Version(uipVersion.Major, uipVersion.Minor, uipVersion.Build);
        }

        #endregion

        #region Private fields

        private readonly IUipServiceContract _uipServiceProxy;
        private readonly bool _onlineAccessAvailable;

        /// <summary>
        /// A reference to the UIP host to perform callbacks.
        /// </summary>
        private readonly UipHostBase<TUipService> _uipHost;

        #endregion

        #region Private methods
        /// <summary>
        /// Browse, read and write share one counter, so ids are unique across all three operation
        /// kinds for each bridge instance. The first id is 0.
        /// </summary>
        private ulong GetNextTransactionId()
        {
            ulong transactionId;
            // The lock makes the read and increment atomic, because Begin* methods can be called
            // from several threads at once.
            lock (_sync)
            {
                transactionId = _nextTransactionId++;
            }

            return transactionId;
        }
        #endregion
        private readonly object _sync = new object();

        private ulong _nextTransactionId;

    }
}
