/*
 * Keeps one server subscription for a UI and maps node paths to shared, reference-counted DataItem
 * objects that the server updates through that subscription. The constructor starts creating the
 * subscription and reports the outcome through its completion callback. AddDataItem and
 * RemoveDataItem then gather the requests made in one dispatcher turn into a single subscribe or
 * unsubscribe batch. Every device-model callback is posted to the owner dispatcher, and the
 * dictionaries and pending lists have no locks, so all calls are expected on that thread.
 * Uninitialize deletes the subscription once no items remain, waiting for outstanding unsubscribes
 * when needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Ui.Common;
using Fdi.Ui.Common.Utilities;

namespace Fdi.Ui.DataModel
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;
    internal sealed class DataItemStore : IAsyncUninitialization
    {
        private readonly IDeviceModel _deviceModel;
        private readonly ITrace _trace;
        /// <summary>
        /// Every asynchronous completion and data change is posted to this dispatcher before it
        /// touches the store's state.
        /// </summary>
        private readonly Dispatcher _ownerThread;
        private readonly bool _useOnlineDeviceModel;
        private readonly Action<Exception> _initializationCompletionCallback;
        /// <summary>
        /// Null until subscription creation succeeds, and null again after DeleteSubscription
        /// completes; Uninitialize treats null as nothing to delete.
        /// </summary>
        private SubscriptionId _subscriptionId;
        /// <summary>
        /// Holds the update rate granted by the server, which every monitored item uses. The
        /// requested rate passed to the constructor is not used after BeginCreateSubscription.
        /// </summary>
        private uint _revisedUpdateRate;

        /// <summary>
        /// The two dictionaries are kept holding the same entries, one keyed by client handle and
        /// one by node path. AddDataItemInfo, RemoveDataItemInfo and RemoveDataItem change both
        /// together.
        /// </summary>
        private readonly Dictionary<uint, DataItemInfo> _clientHadleDataItemBuffer;
        private readonly Dictionary<string, DataItemInfo> _nodePathDataItemBuffer;
        /// <summary>
        /// Holds the batch collected during the current dispatcher turn. Null means no batch is
        /// open and no handler is posted, so the next request opens a new batch.
        /// </summary>
        private List<DataItemInfo> _pendingAddDataItemRequests;
        private List<DataItemInfo> _pendingRemoveDataItemRequests;
        /// <summary>
        /// Handles start at 1 and only grow, so a path that is released and then added again gets a
        /// new handle.
        /// </summary>
        private uint _nextClientHandle;
        private readonly bool _returnInnerErrorInfo;

        /// <summary>
        /// Set by Uninitialize; from then on DataChangeCallback drops incoming values.
        /// </summary>
        private bool _uninitializationRequested;
        /// <summary>
        /// Stored when Uninitialize has to wait for items to be unsubscribed. It is cleared before
        /// being handed to DeleteSubscription, so it runs once.
        /// </summary>
        private Action<Exception> _uninitializationCallback;

        /// <summary>
        /// Per-path bookkeeping for one subscription: the shared DataItem, its client handle, the
        /// server's monitored item id, and the state of outstanding add and remove requests.
        /// </summary>
        private class DataItemInfo
        {
            private readonly string _nodePath;
            private readonly uint _clientHandle;
            private readonly DataItem _dataItem;

            public DataItemInfo(string nodePath, uint clientHandle, Action<StatusCode> addDataItemCompletionCallback)
            {
                _nodePath = nodePath;
                _clientHandle = clientHandle;
                _dataItem = new DataItem(_nodePath);

                AddDataItemCompletionCallback = addDataItemCompletionCallback;
                RemoveDataItemCompletionCallback = null;

                MonitoredItemId = null;
                SubscribeComplete = false;
                UnsubscribeRequested = false;
            }

            internal string NodePath
            {
                get { return _nodePath; }
            }

            internal uint ClientHandle
            {
                get { return _clientHandle; }
            }

            internal DataItem DataItem
            {
                get { return _dataItem; }
            }

            internal MonitoredItemId MonitoredItemId { get; set; }
            /// <summary>
            /// True once the subscribe batch holding the item has returned results. Until then a
            /// removal can only be marked, not sent.
            /// </summary>
            internal bool SubscribeComplete { get; set; }
            /// <summary>
            /// Marks a removal made while the item's subscribe was still outstanding.
            /// </summary>
            internal bool UnsubscribeRequested { get; set; }
            /// <summary>
            /// Non-null while the subscribe is outstanding. Later AddDataItem calls for the same
            /// path are chained onto it as a multicast delegate. It is nulled before being invoked,
            /// so each caller is answered once.
            /// </summary>
            internal Action<StatusCode> AddDataItemCompletionCallback { get; set; }
            internal Action<StatusCode> RemoveDataItemCompletionCallback { get; set; }
        }

        internal DataItemStore(IDeviceModel deviceModel, ITrace trace, Dispatcher ownerThread, bool useOnlineDeviceModel, Action<Exception> completionCallback)
            : this(deviceModel, trace, ownerThread, useOnlineDeviceModel, 0, completionCallback)
        { }

        internal DataItemStore(IDeviceModel deviceModel, ITrace trace, Dispatcher ownerThread, bool useOnlineDeviceModel, uint requestedUpdateRate, Action<Exception> completionCallback)
        {
            _ownerThread = ownerThread;

            _deviceModel = deviceModel;
            _trace = trace;
            _initializationCompletionCallback = completionCallback;
            _useOnlineDeviceModel = useOnlineDeviceModel;

            _returnInnerErrorInfo = true;

            _uninitializationRequested = false;
            _uninitializationCallback = null;

            _nextClientHandle = 1;
            _clientHadleDataItemBuffer = new Dictionary<uint, DataItemInfo>();
            _nodePathDataItemBuffer = new Dictionary<string, DataItemInfo>();
            _pendingAddDataItemRequests = null;

            // A synchronous failure is reported through the completion callback straight from the
            // constructor, not from the dispatcher.
            try
            {
                _deviceModel.BeginCreateSubscription(requestedUpdateRate, DataChangeCallback, OnSubscriptionChannelCreation, null);
            }
            catch (Exception ex)
            {
                TraceWarning(string.Format("Failed to create subscription for data updates. Exception: {0}", ex));
                _initializationCompletionCallback(new UiEngineException(UiEngineErrorCode.FailedToCreateSubscription, ex));
                return;
            }
        }

        /// <summary>
        /// If EndCreateSubscription throws, _subscriptionId keeps its null value. The null check
        /// below then fires too, and its error is the one passed to the callback.
        /// </summary>
        private void OnSubscriptionChannelCreation(IAsyncResult result)
        {
            _ownerThread.BeginInvoke((Action)(() =>
            {
                Exception initializationException = null;
                try
                {
                    _subscriptionId = _deviceModel.EndCreateSubscription(result);
                }
                catch (Exception ex)
                {
                    TraceWarning(string.Format("Failed to create subscription for data updates. Exception: {0}", ex));
                    initializationException = new UiEngineException(UiEngineErrorCode.FailedToCreateSubscription, ex);
                }

                if (_subscriptionId == null)
                {
                    TraceWarning("Invalid subscriptionId received from server for data updates");
                    initializationException = new UiEngineException(UiEngineErrorCode.NullSubscriptionIdReceivedFromSessionManager);
                }

                if (initializationException != null)
                {
                    _initializationCompletionCallback(initializationException);
                    return;
                }

                // Only a valid subscription reaches this point; its revised rate is kept for later
                // monitored items before success is reported.
                _revisedUpdateRate = _subscriptionId.RevisedUpdateRate;
                _initializationCompletionCallback(null);
                return;

            }));
        }

        /// <summary>
        /// There are three cases. With no subscription there is nothing to delete, so the
        /// continuation runs at once. With no items the subscription is deleted now. Otherwise the
        /// continuation waits until releases through RemoveDataItem bring the store to empty.
        /// </summary>
        public void Uninitialize(Action<Exception> continuation)
        {
            _uninitializationRequested = true;

            if (_subscriptionId == null)
            {
                continuation(null);
                return;
            }

            if (_nodePathDataItemBuffer.Count == 0)
            {
                DeleteSubscription(continuation);
                return;
            }

            _uninitializationCallback = continuation;
        }

        /// <summary>
        /// The continuation receives null or the exception from EndDeleteSubscription. Either way,
        /// the dictionaries are then cleared and the id reset on the owner thread. If
        /// BeginDeleteSubscription itself throws, the exception is reported but the state is left
        /// as it was.
        /// </summary>
        private void DeleteSubscription(Action<Exception> continuation)
        {
            try
            {
                _deviceModel.BeginDeleteSubscription(_subscriptionId, (ar) =>
                {
                    _ownerThread.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            _deviceModel.EndDeleteSubscription(ar);

                            continuation(null);
                        }
                        catch (Exception ex)
                        {
                            TraceWarning(string.Format("Failed to delete subscription for parameter updates. Exception: {0}", ex));
                            continuation(ex);
                        }

                        _nodePathDataItemBuffer.Clear();
                        _clientHadleDataItemBuffer.Clear();
                        _subscriptionId = null;
                    }));
                }, null);
            }
            catch (Exception ex)
            {
                TraceWarning(string.Format("Failed to delete subscription for parameter updates. Exception: {0}", ex));
                continuation(ex);
            }
        }

        /// <summary>
        /// Returns a client handle at once. The completion callback comes later on the owner
        /// thread; for a new path it carries the subscribe result.
        /// </summary>
        internal uint AddDataItem(string nodePath, Action<StatusCode> completionCallback)
        {
            // A path already in the store shares its DataItem and raises its count. The caller
            // joins the outstanding subscribe's callback, or gets Good posted if the subscribe has
            // finished. Example: two calls for one path in the same turn both get handle N, and
            // both callbacks see the single subscribe result.
            if (_nodePathDataItemBuffer.ContainsKey(nodePath))
            {
                var existingDataItemInfo = _nodePathDataItemBuffer[nodePath];
                existingDataItemInfo.DataItem.RefCount++;

                if (existingDataItemInfo.AddDataItemCompletionCallback != null)
                {
                    existingDataItemInfo.AddDataItemCompletionCallback += completionCallback;
                }
                else
                {
                    _ownerThread.BeginInvoke((Action)(() => { completionCallback(StatusCode.Good); }));
                }
                return existingDataItemInfo.ClientHandle;
            }

            // The new path is registered in both dictionaries before it is sent, so RemoveDataItem
            // with this handle works even while the subscribe is in flight.
            var clientHandle = _nextClientHandle++;
            var dataItemInfo = new DataItemInfo(nodePath, clientHandle, completionCallback);
            AddDataItemInfo(dataItemInfo);

            // The first request in a dispatcher turn opens the batch and posts the handler once;
            // later requests join it. So three AddDataItem calls in one turn give one
            // BeginSubscribe with three specifiers.
            if (_pendingAddDataItemRequests == null)
            {
                _pendingAddDataItemRequests = new List<DataItemInfo>();
                _ownerThread.BeginInvoke((Action)HandlePendingAddDataItemRequests);
            }

            _pendingAddDataItemRequests.Add(dataItemInfo);
            return clientHandle;
        }

        /// <summary>
        /// Taking the list and nulling the field closes this batch, so any request added from the
        /// callbacks below starts a new one.
        /// </summary>
        private void HandlePendingAddDataItemRequests()
        {
            var pendingDataItemRequests = _pendingAddDataItemRequests;
            if (pendingDataItemRequests == null)
            {
                return;
            }
            _pendingAddDataItemRequests = null;

            var monitoredItemSpecifiers = new FdiList<MonitoredItemSpecifier>();
            var sentDataItemRequests = new List<DataItemInfo>();
            foreach (var requestInfo in pendingDataItemRequests)
            {
                // The item was released before the batch was sent, so it is not subscribed; it
                // is left out of the batch and its callbacks complete here.
                if (requestInfo.UnsubscribeRequested)
                {
                    var addCompletionCallback = requestInfo.AddDataItemCompletionCallback;
                    requestInfo.AddDataItemCompletionCallback = null;
                    addCompletionCallback(StatusCode.Bad);
                    var removeCompletionCallback = requestInfo.RemoveDataItemCompletionCallback;
                    requestInfo.RemoveDataItemCompletionCallback = null;
                    removeCompletionCallback(StatusCode.Good);
                    continue;
                }

                // Each item monitors the Value attribute under its client handle, which
                // DataChangeCallback uses to map notifications back to items.
                var monitoredItemSpecifier = new MonitoredItemSpecifier(new NodeSpecifier(requestInfo.NodePath, _useOnlineDeviceModel), AttributeType.Value, requestInfo.ClientHandle, _revisedUpdateRate);
                monitoredItemSpecifiers.Add(monitoredItemSpecifier);
                sentDataItemRequests.Add(requestInfo);
            }

            // A batch whose items were all released is not sent; a deferred uninitialization that
            // waited for them goes on now.
            if (sentDataItemRequests.Count == 0)
            {
                ContinueDeferredUninitialization();
                return;
            }

            try
            {
                TraceInfo($"Subscribing for {monitoredItemSpecifiers.Count} data items.");
                _deviceModel.BeginSubscribe(_subscriptionId, monitoredItemSpecifiers, _returnInnerErrorInfo, (result) =>
                {
                    OnSubscribeComplete(result, sentDataItemRequests);
                }, null);
            }
            catch (Exception)
            {
                // If the subscribe cannot be started, the sent items are dropped from the store
                // and their callers get Bad.
                foreach (var requestInfo in sentDataItemRequests)
                {
                    RemoveDataItemInfo(requestInfo);
                    var completionCallback = requestInfo.AddDataItemCompletionCallback;
                    requestInfo.AddDataItemCompletionCallback = null;
                    completionCallback(StatusCode.Bad);
                }
            }
        }

        /// <summary>
        /// Device-model completions are posted to the owner thread before any state is touched,
        /// since the store has no locking.
        /// </summary>
        private void OnSubscribeComplete(IAsyncResult asyncResult, List<DataItemInfo> pendingDataItemRequests)
        {
            _ownerThread.BeginInvoke((Action)(() =>
            {
                OnSubscribeCompleteOnDedicatedThread(asyncResult, pendingDataItemRequests);
            }));
        }

        /// <summary>
        /// Both failure paths below drop every sent item from the store and answer its add callback
        /// with Bad.
        /// </summary>
        private void OnSubscribeCompleteOnDedicatedThread(IAsyncResult asyncResult, List<DataItemInfo> pendingDataItemRequests)
        {
            FdiList<SubscribeResult> subscribeResultList;

            try
            {
                subscribeResultList = _deviceModel.EndSubscribe(asyncResult);
            }
            catch (Exception)
            {
                foreach (var requestInfo in pendingDataItemRequests)
                {
                    RemoveDataItemInfo(requestInfo);
                    var completionCallback = requestInfo.AddDataItemCompletionCallback;
                    requestInfo.AddDataItemCompletionCallback = null;
                    completionCallback(StatusCode.Bad);
                }
                return;
            }

            // Results are matched to requests by index, so a missing list or a different count
            // cannot be paired, and the whole batch fails.
            if ((subscribeResultList == null) || (subscribeResultList.Count != pendingDataItemRequests.Count))
            {
                foreach (var requestInfo in pendingDataItemRequests)
                {
                    RemoveDataItemInfo(requestInfo);
                    var completionCallback = requestInfo.AddDataItemCompletionCallback;
                    requestInfo.AddDataItemCompletionCallback = null;
                    completionCallback(StatusCode.Bad);
                }
                return;
            }

            var pendingRemovalDataItemInfos = new List<DataItemInfo>();

            for (var i = 0; i < pendingDataItemRequests.Count; i++)
            {
                var requestInfo = pendingDataItemRequests[i];
                var result = subscribeResultList[i];

                // A failed item stays in the store with the error in its DataItem.StatusCode, and
                // its caller receives the same code.
                if (!result.ResultCode.IsGood())
                {
                    requestInfo.DataItem.StatusCode = result.ResultCode;
                }

                requestInfo.MonitoredItemId = result.MonitoredItemId;
                requestInfo.SubscribeComplete = true;

                // Items released while the subscribe was in flight are queued after the loop, so
                // every add callback has run before their unsubscribe is sent.
                if (requestInfo.UnsubscribeRequested)
                {
                    pendingRemovalDataItemInfos.Add(requestInfo);
                }

                var completionCallback = requestInfo.AddDataItemCompletionCallback;
                requestInfo.AddDataItemCompletionCallback = null;
                completionCallback(result.ResultCode);
            }

            foreach (var pendingRemovalDataItemInfo in pendingRemovalDataItemInfos)
            {
                QueueDataItemToUnsusbcribe(pendingRemovalDataItemInfo);
            }
        }

        /// <summary>
        /// Looks the item up by handle, so an unknown handle throws KeyNotFoundException. While
        /// other users remain, it only lowers the count and answers Good at once, on the calling
        /// thread.
        /// </summary>
        internal void RemoveDataItem(uint clientHandle, Action<StatusCode> completionCallback)
        {
            var dataItemInfo = _clientHadleDataItemBuffer[clientHandle];
            var dataItem = dataItemInfo.DataItem;
            dataItem.RefCount--;

            if (dataItem.RefCount != 0)
            {
                completionCallback(StatusCode.Good);
                return;
            }

            // At zero the entry leaves both dictionaries now. A later AddDataItem for this path
            // then creates a fresh item with a new handle, and lookups by path return null.
            _nodePathDataItemBuffer.Remove(dataItemInfo.NodePath);
            _clientHadleDataItemBuffer.Remove(dataItemInfo.ClientHandle);

            dataItemInfo.RemoveDataItemCompletionCallback = completionCallback;

            // With no monitored item id, nothing can be unsubscribed yet.
            // HandlePendingAddDataItemRequests reads the flag before sending, and
            // OnSubscribeCompleteOnDedicatedThread reads it after a successful reply.
            if (!dataItemInfo.SubscribeComplete)
            {
                dataItemInfo.UnsubscribeRequested = true;
                return;
            }

            QueueDataItemToUnsusbcribe(dataItemInfo);
        }

        private void QueueDataItemToUnsusbcribe(DataItemInfo dataItemInfoToUnsubscribe)
        {
            if (_pendingRemoveDataItemRequests == null)
            {
                _pendingRemoveDataItemRequests = new List<DataItemInfo>();
                _ownerThread.BeginInvoke((Action)HandlePendingRemoveDataItemRequests);
            }

            _pendingRemoveDataItemRequests.Add(dataItemInfoToUnsubscribe);
        }

        private void HandlePendingRemoveDataItemRequests()
        {
            var pendingRemoveDataItemRequests = _pendingRemoveDataItemRequests;
            if (pendingRemoveDataItemRequests == null)
            {
                return;
            }
            _pendingRemoveDataItemRequests = null;

            var monitoredItemIds = new FdiList<MonitoredItemId>();
            // The id list follows the order of the request list, so results can be matched by
            // position.
            foreach (var requestInfo in pendingRemoveDataItemRequests)
            {
                monitoredItemIds.Add(requestInfo.MonitoredItemId);
            }

            try
            {
                TraceInfo($"Unsubscribing for {monitoredItemIds.Count} data items.");
                _deviceModel.BeginUnsubscribe(_subscriptionId, monitoredItemIds, (ar) =>
                {
                    OnUnsubscribeComplete(ar, pendingRemoveDataItemRequests);

                }, null);
            }
            catch (Exception)
            {
                // If the unsubscribe cannot be started, every caller gets Bad. The items are
                // already out of the store, so a waiting Uninitialize can go on.
                foreach (var requestInfo in pendingRemoveDataItemRequests)
                {
                    var completionCallback = requestInfo.RemoveDataItemCompletionCallback;
                    requestInfo.RemoveDataItemCompletionCallback = null;
                    completionCallback(StatusCode.Bad);
                }
                ContinueDeferredUninitialization();
            }
        }

        private void OnUnsubscribeComplete(IAsyncResult asyncResult, List<DataItemInfo> pendingDataItemRequests)
        {
            _ownerThread.BeginInvoke(((Action)(() =>
            {
                OnUnsubscribeCompleteOnDedicatedThread(asyncResult, pendingDataItemRequests);
            })));
        }

        /// <summary>
        /// Each caller receives its own result code, or Bad when the reply fails or cannot be
        /// paired. Either way, the deferred uninitialization is checked afterwards.
        /// </summary>
        private void OnUnsubscribeCompleteOnDedicatedThread(IAsyncResult asyncResult, List<DataItemInfo> pendingRemoveDataItemRequests)
        {
            FdiList<UnsubscribeResult> unsubscribeResultList;

            try
            {
                unsubscribeResultList = _deviceModel.EndUnsubscribe(asyncResult);
            }
            catch (Exception)
            {
                foreach (var requestInfo in pendingRemoveDataItemRequests)
                {
                    var completionCallback = requestInfo.RemoveDataItemCompletionCallback;
                    requestInfo.RemoveDataItemCompletionCallback = null;
                    completionCallback(StatusCode.Bad);
                }
                ContinueDeferredUninitialization();
                return;
            }

            if ((unsubscribeResultList == null) || (unsubscribeResultList.Count != pendingRemoveDataItemRequests.Count))
            {
                foreach (var requestInfo in pendingRemoveDataItemRequests)
                {
                    var completionCallback = requestInfo.RemoveDataItemCompletionCallback;
                    requestInfo.RemoveDataItemCompletionCallback = null;
                    completionCallback(StatusCode.Bad);
                }
                ContinueDeferredUninitialization();
                return;
            }

            for (var i = 0; i < pendingRemoveDataItemRequests.Count; i++)
            {
                var requestInfo = pendingRemoveDataItemRequests[i];
                var result = unsubscribeResultList[i];

                var completionCallback = requestInfo.RemoveDataItemCompletionCallback;
                requestInfo.RemoveDataItemCompletionCallback = null;
                completionCallback(result.ResultCode);
            }

            // The subscription is deleted only when no item is left, no add batch is open, and
            // Uninitialize is waiting.
            if ((_nodePathDataItemBuffer.Count == 0) && (_pendingAddDataItemRequests == null) && (_uninitializationCallback != null))
            {
                var uninitializationCallback = _uninitializationCallback;
                _uninitializationCallback = null;

                DeleteSubscription(uninitializationCallback);
            }
        }

        /// <summary>
        /// Runs the stored Uninitialize continuation at most once; it is cleared before
        /// DeleteSubscription, so a second check finds nothing to do.
        /// </summary>
        private void ContinueDeferredUninitialization()
        {
            if ((_nodePathDataItemBuffer.Count == 0) && (_pendingAddDataItemRequests == null) && (_uninitializationCallback != null))
            {
                var uninitializationCallback = _uninitializationCallback;
                _uninitializationCallback = null;

                DeleteSubscription(uninitializationCallback);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key. AddDataItem checks the path first, and handles
        /// only increase, so neither key repeats.
        /// </summary>
        private void AddDataItemInfo(DataItemInfo dataItemInfo)
        {
            _nodePathDataItemBuffer.Add(dataItemInfo.NodePath, dataItemInfo);
            _clientHadleDataItemBuffer.Add(dataItemInfo.ClientHandle, dataItemInfo);
        }

        /// <summary>
        /// Each key is checked first because RemoveDataItem may already have dropped the item while
        /// its subscribe was in flight.
        /// </summary>
        private void RemoveDataItemInfo(DataItemInfo dataItemInfo)
        {
            if (_nodePathDataItemBuffer.ContainsKey(dataItemInfo.NodePath))
            {
                _nodePathDataItemBuffer.Remove(dataItemInfo.NodePath);
            }
            if (_clientHadleDataItemBuffer.ContainsKey(dataItemInfo.ClientHandle))
            {
                _clientHadleDataItemBuffer.Remove(dataItemInfo.ClientHandle);
            }
        }

        internal DataItem this[string nodePath]
        {
            get
            {
                if (_nodePathDataItemBuffer.ContainsKey(nodePath))
                {
                    return _nodePathDataItemBuffer[nodePath].DataItem;
                }
                return null;
            }
        }

        /// <summary>
        /// After Uninitialize has been requested, values are dropped.
        /// </summary>
        private void DataChangeCallback(SubscriptionId subscriptionId, FdiList<ChangeNotificationData> values)
        {
            _ownerThread.BeginInvoke((Action)(() =>
            {
                if (_uninitializationRequested)
                {
                    return;
                }

                if ((values == null) || values.Count <= 0)
                {
                    TraceWarning("No layout udpates received in DataChaneCallback to process.");
                    return;
                }

                // Notifications for handles no longer in the store, such as late values for
                // released items, are skipped. The rest update the shared DataItem's value and
                // status.
                var validValues = values.Where(item => _clientHadleDataItemBuffer.ContainsKey(item.ClientHandle));
                foreach (var changeNotificationData in validValues)
                {
                    if (_clientHadleDataItemBuffer[changeNotificationData.ClientHandle].UnsubscribeRequested)
                    {
                        continue;
                    }

                    _clientHadleDataItemBuffer[changeNotificationData.ClientHandle].DataItem.ValueUpdatedByServer(changeNotificationData.Value, changeNotificationData.StatusCode);
                }
            }));
        }

        private void TraceWarning(string message)
        {
            if(_trace != null)
            {
                _trace.TraceEvent(TraceEventTypes.Warning, string.Empty, message);
            }
        }

        private void TraceInfo(string message)
        {
            if (_trace != null)
            {
                _trace.TraceEvent(TraceEventTypes.Information, string.Empty, message);
            }
        }
    }
}
